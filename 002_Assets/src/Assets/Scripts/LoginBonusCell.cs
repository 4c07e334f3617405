using UnityEngine;
using UnityEngine.UI;

// ログインボーナス1日分のセル.
public class LoginBonusCell : MonoBehaviour
{
	public Text numText;		// 日数.
	public Text valueText;		// 個数.
	public Image itemImage;
	public GameObject stamp;
	public Image under;
	public Image numUnder;

	public void SetData(int lap, int day)
	{
		var data = LoginBonusData.Get(lap, day);
		// 1000未満はKind、それ以外はカテゴリ (LoginBonusScene.TouchViewと同じ).
		int kind = (data.item_category < 1000) ? data.effect_id : data.item_category;
		this.itemImage.sprite = ItemData.GetLoginBonusSprite(kind, data.effect_value);
		this.valueText.text = ItemData.IsChara(kind) ? string.Empty : "×" + data.effect_value;
		this.stamp.SetActive(false);
	}

	public void StampAnimation()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.LEVELUP);
		this.stamp.SetActive(true);
		Vector3 localScale = this.stamp.transform.localScale;
		this.stamp.transform.localScale = localScale * 2f;
		MyTween.Add(this.stamp, 0.5f, 0f, MyTween.Loop.ONCE).Scale(localScale, null);
	}

	public void SetUnderImage(bool rare)
	{
		string no = rare ? "02" : "01";
		this.under.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.LoginBonus, "login_under_" + no, null);
		this.numUnder.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.LoginBonus, "loginnum_under_" + no, null);
	}
}
