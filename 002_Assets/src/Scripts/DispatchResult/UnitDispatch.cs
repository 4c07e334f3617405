using UnityEngine;

/// <summary>
/// 派遣結果演出のキャラ (状態は StageDispatchCS.DISP_ANIM_ID)
/// </summary>
public class UnitDispatch : UnitBaseSimple
{
	const string RESOURCE_PATH = "Prefabs/Chara/UnitDispatch";
	const float EMOTION_TIME = 2f;		// エモーション表示時間
	const float KNOCK_BACK_TIME = 0.5f;	// 重さ(weight)の距離を飛ばされる時間

	/// <summary>変更する歩く速さ (0なら変えない).</summary>
	public float iSpeed;

	private float mKnockBackTimer;

	public static new UnitDispatch CreateObjectInit(Vector2 _v, Transform _parent, UnitData _data, bool _isReverse)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>(RESOURCE_PATH));
		obj.transform.SetParent(_parent);
		obj.transform.localScale = Vector3.one;
		obj.GetComponent<RectTransform>().anchoredPosition = _v;

		UnitDispatch unit = obj.GetComponent<UnitDispatch>();
		unit.SetData(_data, _isReverse);
		unit.Init();
		return unit;
	}

	public void SetEmotion(Emotion.eType type)
	{
		SetEmotion(type, EMOTION_TIME);
	}

	public override void SetState(int _state)
	{
		if (0 < iSpeed) {
			unitData.walk_speed.Set(iSpeed, true);
		}
		if (_state == (int)StageDispatchCS.DISP_ANIM_ID.DISPATCH_SUCCESS || _state == (int)StageDispatchCS.DISP_ANIM_ID.DISPATCH_FAILURE) {
			state = _state;
			mKnockBackTimer = 0f;
			AnimeStart(ANIME_DAMAGE);
			return;
		}
		base.SetState(_state);
	}

	protected override void UpdateAnimation()
	{
		// ノックバック: 歩く向きと逆へ飛ばされ、止まったら待機
		if (state == (int)StageDispatchCS.DISP_ANIM_ID.DISPATCH_SUCCESS || state == (int)StageDispatchCS.DISP_ANIM_ID.DISPATCH_FAILURE) {
			Move(-unitData.weight / KNOCK_BACK_TIME);
			mKnockBackTimer += Time.deltaTime;
			if (KNOCK_BACK_TIME <= mKnockBackTimer) {
				SetState(STATE_WAIT);
			}
			return;
		}
		base.UpdateAnimation();
	}
}
