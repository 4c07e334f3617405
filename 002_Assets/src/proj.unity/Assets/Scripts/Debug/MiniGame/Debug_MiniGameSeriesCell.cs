/*
 * One row of the series picker. It shows a name and, when OnClick runs, passes its Index to the
 * delegate its owner set; index_ stays -1 until Index is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class Debug_MiniGameSeriesCell : MonoBehaviour
{
	[SerializeField]
	private Text text_series_name_;

	private int index_ = -1;
	private Action<int> on_click_delegator_;

	public int Index
	{
		set { index_ = value; }
	}
	public Action<int> OnClickDelegator
	{
		set { on_click_delegator_ = value; }
	}

	public void SetSeriesName( string series_name )
	{
		if (null != text_series_name_)
		{
			text_series_name_.text = series_name;
		}
	}

	public void OnClick()
	{
		if (null != on_click_delegator_)
		{
			on_click_delegator_( index_ );
		}
	}
}
