using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// おでん屋さんのデコピンショー. 押すと隠しキャラの商品も並ぶ
/// </summary>
public class Dekopin : MonoBehaviour
{
	public Button mButton;

	private bool mIsDekopin;
	private Action mAction;

	public void SetAction(Action action) { mAction = action; }

	public bool IsDekopin() { return mIsDekopin; }

	public void DisabledButton() { mButton.interactable = false; }

	public void TouchDekopin()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		mIsDekopin = true;
		DisabledButton();
		if (mAction != null) {
			mAction();
		}
	}
}
