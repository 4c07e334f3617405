using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// サーバーメンテナンス中のモーダル。OKでタイトルからやり直す
/// </summary>
public class ModalMaintenance : ModalBase
{
	public Text titleText;
	public Text messageText;
	[SerializeField]
	private Button okButton;

	private Action okAction;

	public static ModalMaintenance Open(string title, string message, Action okAction = null)
	{
		ModalMaintenance modal = ModalBase.Open<ModalMaintenance>("ModalMaintenance");
		modal.titleText.text = title;
		modal.messageText.text = message;
		modal.okAction = okAction;
		modal.okButton.onClick.AddListener(modal.TouchOk);
		return modal;
	}

	public void TouchOk()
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
