using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// ガチャの種類(カテゴリ)を切り替えるボタン
/// </summary>
public class GachaListChangeButton : MonoBehaviour {
	[SerializeField]
	private Button button;

	private GachaData.Category category;

	public void Init(GachaData.Category category, UnityAction action)
	{
		this.category = category;
		name = category.ToString();
		button.GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Gacha, "gacha_category_" + (int)category);
		button.onClick.AddListener(action);
	}

	public bool IsMatchCategory(GachaData.Category category)
	{
		return this.category == category;
	}

	// 選んでいるカテゴリのボタンだけ明るくする
	public void Enable(bool isEnable)
	{
		button.GetComponent<Image>().color = isEnable ? Color.white : Color.grey;
	}
}
