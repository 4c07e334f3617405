using System;
using UnityEngine;
using UnityEngine.UI;

public class ModalMiniGameError : ModalPresentBoxGet
{
	[SerializeField] private Text text_message_ = null;
	[SerializeField] private Button button_ok_ = null;

	public static ModalMiniGameError OpenWithCallback(string message, Action callback_opened, Action callback_closed, GameObject other = null)
	{
		var modal = Open<ModalMiniGameError>("ModalMiniGameError", other);
		modal.callback_opened_ = callback_opened;
		modal.callback_closed_ = callback_closed;
		modal.text_message_.text = message;
		modal.button_ok_.onClick.AddListener(modal.Close);
		return modal;
	}
}
