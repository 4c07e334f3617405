/*
 * Base for mini-game images. AttachSprite asks SpriteManager for a sprite using the atlas type,
 * sprite name and atlas name from three virtual methods, and puts it on image_. Subclasses
 * override those methods to choose the frame; the base versions return None and null.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyMiniGameSprite : DailyMiniGamePausableBehaviour
{
	[SerializeField]
	protected Image image_;

	/// <summary>
	/// RectTransformの取得.
	/// </summary>
	protected virtual RectTransform RectTransformReference
	{
		get
		{
			// Looked up on first use and then cached; if image_'s transform is not a
			// RectTransform, the cast yields null and the lookup repeats on every access.
			if (null == rect_transform_)
			{
				rect_transform_ = image_.transform as RectTransform;
			}
			return rect_transform_;
		}
	}

	/// <summary>
	/// スプライトを割り当て.
	/// </summary>
	public virtual void AttachSprite()
	{
		image_.sprite = SpriteManager.GetSprite(GetAtlasType(), GetSpriteName(), GetAtlasName());
	}

	/// <summary>
	/// アトラスタイプを取得.
	/// </summary>
	/// <returns>アトラスのタイプを返す.</returns>
	protected virtual SpriteManager.Atlas GetAtlasType()
	{
		return SpriteManager.Atlas.None;
	}

	/// <summary>
	/// スプライト名を取得.
	/// </summary>
	/// <returns>スプライトの名前を返す.</returns>
	protected virtual string GetSpriteName()
	{
		return null;
	}

	/// <summary>
	/// アトラス名を取得.
	/// </summary>
	/// <returns>アトラスの名前を返す.</returns>
	protected virtual string GetAtlasName()
	{
		return null;
	}

	// ローカルメンバ -------------------------------------------------------

	// キャッシュ化
	protected RectTransform rect_transform_;
}
