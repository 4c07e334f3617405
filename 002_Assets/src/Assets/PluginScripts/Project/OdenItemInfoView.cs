using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// おでん屋さんの一覧の商品1つ. 押すと詳細
/// </summary>
public class OdenItemInfoView : MonoBehaviour
{
	public Image mItemImage;
	public Text mTitle;
	public Text mPrice;

	private OdenItemInfo mInfo;
	private Action<OdenItemInfo> mTouchAction;

	public void SetInfoView(OdenItemInfo info)
	{
		mInfo = info;
		mItemImage.sprite = info.GetGachaSprite();
		mTitle.text = info.Title;
		mPrice.text = (info.IsDiscountPeriod() ? info.DiscountPrice : info.Price).ToString("#,0");
	}

	public void SetTouchAction(Action<OdenItemInfo> action)
	{
		mTouchAction = action;
	}

	public void TouchItem()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		if (mTouchAction != null) {
			mTouchAction(mInfo);
		}
	}
}
