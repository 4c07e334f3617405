using System;

/// <summary>
/// サーバーメンテナンス中のモーダル。OKでタイトルからやり直す
/// </summary>
public class ModalMaintenance : ModalMessage
{
	public static ModalMaintenance Open(string title, string message, Action okAction = null)
	{
		return Setup(ModalBase.Open<ModalMaintenance>("ModalMaintenance"), title, message, okAction, null);
	}

	public override void TouchOk()
	{
		if (closeAnimationNow) {
			return;
		}
		if (okAction != null) {
			okAction();
		}
		CloseAnimation();
		SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
	}
}
