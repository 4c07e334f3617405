/*
 * Moves this object to a source RectTransform's world position on each value-change event, and
 * lets the head image be shown or hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressHeadSynchronizer : MonoBehaviour
{
	[SerializeField]
	RectTransform rect_transform_synchronize_from_;

	[SerializeField]
	Image image_head_;

	RectTransform self_rect_transform_;
	protected RectTransform SelfRectTransform
	{
		get
		{
			// The cache stays null and is retried on each access if the transform is not a
			// RectTransform.
			if (null == self_rect_transform_)
			{
				self_rect_transform_ = transform as RectTransform;
			}
			return self_rect_transform_;
		}
	}

	public void SetVisibleState(bool state)
	{
		if (null != image_head_)
		{
			image_head_.enabled = state;
		}
	}

	/// <summary>
	/// The value is ignored, and only the source's current position is copied.
	/// </summary>
	public void OnValueChanged(float value)
	{
		if (null != rect_transform_synchronize_from_)
		{
			SelfRectTransform.position = rect_transform_synchronize_from_.position;
		}
	}
}
