using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// はい/いいえを選ぶモーダル。いいえは閉じる。はいで閉じるのはisYesCloseの時だけ
/// </summary>
public class ModalSelectYesNo : ModalBase
{
	public Text titleText;
	public Text messageText;
	[SerializeField]
	private Button yesButton;
	[SerializeField]
	private Button noButton;

	public Action yesAct;
	public Action noAct;

	private bool isYesClose;

	public static ModalSelectYesNo Open(string title, string message, Action yesAction = null, Action noAction = null, bool isYesClose = false, GameObject other = null)
	{
		return Setup(ModalBase.Open<ModalSelectYesNo>("ModalSelectYesNo", other), title, message, yesAction, noAction, isYesClose);
	}

	/// <summary>
	/// 通信エラーなどシステムからの確認用
	/// </summary>
	public static ModalSelectYesNo Open2(string title, string message, Action yesAction = null, Action noAction = null, bool isYesClose = false, GameObject other = null)
	{
		return Setup(ModalBase.Open<ModalSelectYesNo>("ModalSelectYesNo2", other), title, message, yesAction, noAction, isYesClose);
	}

	private static ModalSelectYesNo Setup(ModalSelectYesNo modal, string title, string message, Action yesAction, Action noAction, bool isYesClose)
	{
		modal.titleText.text = title;
		modal.messageText.text = message;
		modal.yesAct = yesAction;
		modal.noAct = noAction;
		modal.isYesClose = isYesClose;
		modal.yesButton.onClick.AddListener(modal.TouchYes);
		modal.noButton.onClick.AddListener(modal.TouchNo);
		return modal;
	}

	public void TouchYes()
	{
		if (closeAnimationNow) {
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		if (yesAct != null) {
			yesAct();
		}
		if (isYesClose) {
			CloseAnimation();
		}
	}

	public void TouchNo()
	{
		if (closeAnimationNow) {
			return;
		}
		if (noAct != null) {
			noAct();
		}
		Close();
	}
}
