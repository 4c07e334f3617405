/*
 * Highlights one tab out of a row of tab images and reports the change to a registered callback;
 * TouchChangeTab adds the button sound and the disable switch on top of ChangeTab.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class Tab : UnityEngine.MonoBehaviour
{
	public List<Image> mTabImageList;

	private int mType = -1;
	private Action<int> mAction = null;

	private bool mbDisableButton = false;
	
	public void SetAction (Action<int> action)
	{
		mAction = action;
	}

	public void SetDisableButton (bool flag)
	{
		mbDisableButton = flag;
	}
	
	public void TouchChangeTab(int type)
	{
		if(mbDisableButton)
		{
			return;
		}

		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);

		ChangeTab(type);
	}
	
	public void ChangeTab (int type)
	{
		// An out-of-range index or reselecting the current tab does nothing, so the callback fires
		// only on a real change.
		if (mTabImageList.Count <= type || mType == type)
			return;

		mType = type;
		
		for (var i = 0; i < mTabImageList.Count; ++i)
		{
			if (i == type)
				mTabImageList[i].color = UnityEngine.Color.white;
			else {
				mTabImageList[i].color = new UnityEngine.Color(0.5f, 0.5f, 0.5f);
				mTabImageList[i].transform.SetSiblingIndex(i);
			}
		}

		// The other tabs are put back at their list positions above, so this moves the chosen tab
		// to the end and it draws over them.
		mTabImageList[type].transform.SetAsLastSibling();

		if (null != mAction)
			mAction.Invoke(type);
	}
}
