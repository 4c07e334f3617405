using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 続けられない時のモーダル (通信の失敗が続いた、新しいアプリがある…)。OKでアプリを終了する
/// </summary>
public class ModalShutDown : ModalBase
{
	public Text messageText;
	[SerializeField]
	private Button okButton;

	private Action okAction;

	/// <param name="okAction">終了する前に呼ぶ (ストアを開くなど)</param>
	public static ModalShutDown Open(string message, Action okAction = null)
	{
		ModalShutDown modal = ModalBase.Open<ModalShutDown>("ModalShutDown");
		modal.messageText.text = message;
		modal.okAction = okAction;
		modal.okButton.onClick.AddListener(modal.TouchOk);
		return modal;
	}

	public void TouchOk()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		if (okAction != null) {
			okAction();
		}
		Application.Quit();
	}
}
