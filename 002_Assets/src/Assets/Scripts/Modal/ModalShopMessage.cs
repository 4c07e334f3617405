using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// マネーが足りない時のメッセージ
/// </summary>
public class ModalShopMessage : ModalBase
{
	public Text titleText;
	public Text messageText;
	[SerializeField]
	private Button okButton;

	private Action okAction;

	public static ModalShopMessage Open(Action okAction, GameObject other = null)
	{
		ModalShopMessage modal = ModalBase.Open<ModalShopMessage>("ModalShopMessage", other);
		modal.titleText.text = "マネー不足";
		modal.messageText.text = "マネーが足りません";
		modal.okAction = okAction;
		modal.okButton.onClick.AddListener(modal.TouchOk);
		return modal;
	}

	public void TouchOk()
	{
		if (okAction != null) {
			okAction();
		}
		closeSe = SoundManager.SE.BUTTON_OK;
		Close();
	}
}
