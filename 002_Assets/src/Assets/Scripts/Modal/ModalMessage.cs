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

	private Action okAction;
	private Action closeAction;

	/// <param name="okAction">OKを押した時</param>
	/// <param name="closeAction">閉じ終わった時</param>
	public static ModalMessage Open(string title, string message, Action okAction = null, Action closeAction = null, GameObject other = null)
	{
		ModalMessage modal = ModalBase.Open<ModalMessage>("ModalMessage", other);
		modal.titleText.text = title;
		modal.messageText.text = message;
		modal.okAction = okAction;
		modal.closeAction = closeAction;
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
