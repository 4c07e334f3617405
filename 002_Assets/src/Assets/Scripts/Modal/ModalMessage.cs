using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タイトルとメッセージにOKボタンだけのモーダル
/// </summary>
public class ModalMessage : ModalBase
{
	public Text titleText;
	public Text messageText;
	[SerializeField]
	private Button okButton;

	protected Action okAction;
	private Action closeAction;

	/// <param name="okAction">OKを押した時</param>
	/// <param name="closeAction">閉じ終わった時</param>
	public static ModalMessage Open(string title, string message, Action okAction = null, Action closeAction = null, GameObject other = null)
	{
		return Setup(ModalBase.Open<ModalMessage>("ModalMessage", other), title, message, okAction, closeAction);
	}

	protected static T Setup<T>(T modal, string title, string message, Action okAction, Action closeAction) where T : ModalMessage
	{
		modal.titleText.text = title;
		modal.messageText.text = message;
		modal.okAction = okAction;
		modal.closeAction = closeAction;
		modal.okButton.onClick.AddListener(modal.TouchOk);
		return modal;
	}

	public virtual void TouchOk()
	{
		if (closeAnimationNow) {
			return;
		}
		if (okAction != null) {
			okAction();
		}
		closeSe = SoundManager.SE.BUTTON_OK;
		Close();
	}

	protected override void FinishCloseAnimation()
	{
		base.FinishCloseAnimation();
		if (closeAction != null) {
			closeAction();
		}
	}
}
