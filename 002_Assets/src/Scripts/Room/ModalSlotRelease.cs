using System;
using UnityEngine;
using UnityEngine.UI;

// チームの枠の解放: 左右のボタンの動作は呼び出し元が決める
public class ModalSlotRelease : ModalBase
{
	public Text titleText;
	public Text messageText;
	[SerializeField]
	private Button leftButton;
	[SerializeField]
	private Button rightButton;

	public Action mLeftButtonAction;
	public Action mRightButtonAction;

	public static ModalSlotRelease Open(string title, string message, Sprite leftSprite, Sprite rightSprite, GameObject other = null)
	{
		ModalSlotRelease modal = ModalBase.Open<ModalSlotRelease>("ModalSlotRelease", other);
		modal.titleText.text = title;
		modal.messageText.text = message;
		modal.leftButton.GetComponent<Image>().sprite = leftSprite;
		modal.rightButton.GetComponent<Image>().sprite = rightSprite;
		modal.leftButton.onClick.AddListener(() => modal.mLeftButtonAction());
		modal.rightButton.onClick.AddListener(() => modal.mRightButtonAction());
		return modal;
	}
}
