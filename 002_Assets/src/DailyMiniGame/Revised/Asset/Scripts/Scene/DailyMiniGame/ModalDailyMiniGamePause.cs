using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalDailyMiniGamePause : ModalPresentBoxGet
{
	// 遊び方の絵
	public static readonly List<ModalPictureStoryTutorial.ImageInfo> kTutorialImageList = new List<ModalPictureStoryTutorial.ImageInfo>()
	{
		new ModalPictureStoryTutorial.ImageInfo("daily_minigame/daily_minigame_tutorial", "Tutorial1"),
		new ModalPictureStoryTutorial.ImageInfo("daily_minigame/daily_minigame_tutorial", "Tutorial2"),
		new ModalPictureStoryTutorial.ImageInfo("daily_minigame/daily_minigame_tutorial", "Tutorial3"),
	};

	[SerializeField] private Button button_ok_ = null;
	[SerializeField] private Button button_cancel_ = null;

	private Action on_click_cancel_delegator_ = null;
	private Action on_click_ok_delegator_ = null;

	public Action OnClickCancelDelegator { set { on_click_cancel_delegator_ = value; } }
	public Action OnClickOkDelegator { set { on_click_ok_delegator_ = value; } }

	public static ModalDailyMiniGamePause OpenWithCallback(Action callback_opened, Action callback_closed, GameObject other = null)
	{
		var modal = Open<ModalDailyMiniGamePause>("ModalDailyMiniGamePause", other);
		modal.callback_opened_ = callback_opened;
		modal.callback_closed_ = callback_closed;
		modal.button_ok_.onClick.AddListener(modal.OnClickOk);
		modal.button_cancel_.onClick.AddListener(modal.OnClickCancel);
		return modal;
	}

	// 再開
	public void OnClickCancel()
	{
		if (null != on_click_cancel_delegator_) { on_click_cancel_delegator_(); }
		Close();
	}

	// リタイア
	public void OnClickOk()
	{
		if (null != on_click_ok_delegator_) { on_click_ok_delegator_(); }
		Close();
	}
}
