/// <summary>
/// 派遣結果演出の定義
/// </summary>
public class StageDispatchCS
{
	/// <summary>
	/// キャラの動き (UnitDispatch.SetState に渡す値. 演出データの ANIM も同じ値)
	/// </summary>
	public enum DISP_ANIM_ID
	{
		DISPATCH_COMPLETE_IDLE = 0,	// その場で待機
		DISPATCH_IDLE = 1,			// 歩く
		DISPATCH_MOVE = 2,			// 攻撃の構え
		DISPATCH_STOP = 3,			// 攻撃
		DISPATCH_SUCCESS = 5,		// 攻撃を受けて飛ばされる (ノックバック)
		DISPATCH_FAILURE = 6,		// やられる
	}
}
