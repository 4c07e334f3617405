using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 絵を1枚ずつ見せる説明。最後の絵で閉じる
public class ModalCommonTutorial : ModalBaseWithCallback
{
	public Image image;
	[SerializeField]
	private Button nextButton;

	private List<Sprite> sprites;
	private int page;
	private Action callbackOpened;
	private Action callbackClosed;

	public static ModalCommonTutorial OpenWithCallback(List<Sprite> sprites, Action callbackOpened, Action callbackClosed, GameObject other = null)
	{
		ModalCommonTutorial modal = Open<ModalCommonTutorial>("ModalCommonTutorial", other);
		modal.sprites = sprites;
		modal.callbackOpened = callbackOpened;
		modal.callbackClosed = callbackClosed;
		modal.image.sprite = sprites[0];
		modal.nextButton.onClick.AddListener(modal.TouchNext);
		return modal;
	}

	public void TouchNext()
	{
		if (page + 1 < sprites.Count) {
			SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
			image.sprite = sprites[++page];
			return;
		}
		closeSe = SoundManager.SE.BUTTON_OK;
		Close();
	}

	protected override void CallbackOpenedAnimation()
	{
		if (callbackOpened != null) {
			callbackOpened();
		}
	}

	protected override void CallbackClosedAnimation()
	{
		if (callbackClosed != null) {
			callbackClosed();
		}
	}
}
