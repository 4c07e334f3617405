/*
 * Shows one day's reward in a special login bonus view. SetData first calls BindeSprite on every
 * SpriteReferenceSerializer under the cell, including inactive ones. It then looks up the row for
 * the bonus id and day, and fills the amount text and category sprite. StampAnimation and
 * SetUnderImage only change visuals, and SetData needs SpecialLoginBonusData loaded beforehand.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialLoginBonusCell : MonoBehaviour
{
	public Text numText;

	public Image itemImage;

	public GameObject stamp;

	public Image under;

	public Image numUnder;

	private SpecialLoginBonusData.Data data;

	public void SetData(int logbo_id, int day)
	{
		SpriteReferenceSerializer[] componentsInChildren = base.GetComponentsInChildren<SpriteReferenceSerializer>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			SpriteReferenceSerializer spriteReferenceSerializer = componentsInChildren[i];
			spriteReferenceSerializer.BindeSprite();
		}
		// When no row matches, Get returns a zeroed struct, so the cell shows "✕0" and category
		// 0's sprite.
		this.data = SpecialLoginBonusData.Get(logbo_id, day);
		this.numText.text = "✕" + this.data.amount;
		Sprite specialLoginBonusSprite = ItemData.GetSpecialLoginBonusSprite(this.data.item_category);
		this.itemImage.sprite = specialLoginBonusSprite;
		int item_category = this.data.item_category;
		// Categories of 100000 or more get a fixed 100x100 size; others keep their existing size.
		if (item_category >= 100000)
		{
			this.itemImage.rectTransform.sizeDelta = new Vector2(100f, 100f);
		}
	}

	public void StampAnimation()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.LEVELUP);
		this.stamp.SetActive(true);
		// The current scale is captured before doubling so the tween shrinks the stamp back to it
		// over 0.5 seconds.
		Vector3 localScale = this.stamp.transform.localScale;
		this.stamp.transform.localScale = localScale * 2f;
		MyTween.Add(this.stamp, 0.5f, 0f, MyTween.Loop.ONCE).Scale(localScale, null);
	}

	public void SetUnderImage(bool rare)
	{
		if (rare)
		{
			this.under.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.LoginBonus, "login_under_02", null);
			this.numUnder.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.LoginBonus, "loginnum_under_02", null);
		}
		else
		{
			this.under.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.LoginBonus, "login_under_01", null);
			this.numUnder.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.LoginBonus, "loginnum_under_01", null);
		}
	}
}
