using UnityEngine;

/// <summary>
/// 開閉アニメーションの終わりを継承先へ知らせるモーダル
/// </summary>
public class ModalBaseWithCallback : ModalBase
{
	public override void FinishOpenAnimation()
	{
		base.FinishOpenAnimation();
		CallbackOpenedAnimation();
	}

	protected override void FinishCloseAnimation()
	{
		CallbackClosedAnimation();
		base.FinishCloseAnimation();
	}

	protected virtual void CallbackOpenedAnimation()
	{
	}

	protected virtual void CallbackClosedAnimation()
	{
	}
}
