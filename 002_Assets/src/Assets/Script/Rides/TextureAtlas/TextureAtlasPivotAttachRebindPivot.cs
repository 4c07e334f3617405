using UnityEngine;

namespace Rides
{
	/// <summary>
	/// ピボットを当てても画像が動かないよう位置を付け直す.
	/// </summary>
	public class TextureAtlasPivotAttachRebindPivot : TextureAtlasPivotAttach
	{
		public override void AttachPivot()
		{
			RectTransform rect = (RectTransform)transform;
			Vector2 before = rect.pivot;
			base.AttachPivot();
			rect.anchoredPosition += Vector2.Scale(rect.pivot - before, rect.sizeDelta);
		}
	}
}
