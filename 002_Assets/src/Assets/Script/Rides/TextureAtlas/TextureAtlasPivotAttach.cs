using UnityEngine;
using UnityEngine.UI;

namespace Rides
{
	/// <summary>
	/// アトラスから切り出したスプライトのピボットをRectTransformに当てる.
	/// </summary>
	public class TextureAtlasPivotAttach : MonoBehaviour
	{
		/// <summary>
		/// 基準のピボット(足元)
		/// </summary>
		[SerializeField]
		protected Vector2 pivot_base_ = new Vector2(0.5f, 0f);
		public Vector2 PivotBase { get { return pivot_base_; } }

		public virtual void AttachPivot()
		{
			Image image = GetComponent<Image>();
			if (image == null || image.sprite == null) {
				return;
			}
			Sprite sprite = image.sprite;
			((RectTransform)transform).pivot = new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);
		}
	}
}
