/*
 * Fills one shop campaign cell from a list of JSON bonus entries, one row per entry under iParent.
 * The first entry reuses the row already under iParent and each later one gets a new copy of iObj,
 * with name, amount and remaining-count texts set. If every entry has the same remaining count,
 * the per-row counts are hidden and one shared count is shown; otherwise the shared count is
 * hidden. Last, the row grid and the cell are resized and the store title sprite is chosen from
 * the store id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IncentiveCell : MonoBehaviour {
	public Image backImage;					// バックイメージ.
	public GameObject iObj;					// ウィンドウのオブジェクト.
	public RectTransform iParent;			// インセンティブウィンドウの親.
	public Image storeItem;					// ストアタイトル.
	public Text countText;					// アイテム受け取り回数.

	private List<GameObject> incentives = new List<GameObject>();	// インセンティブ.

	public float cellHeight {
		get {
			return GetComponent<RectTransform>().sizeDelta.y;
		}
	}

	// インセンティブデータを表示に反映.
	public void SetData(string product_code, List<JSONObject> jList) {
		backImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "campaign_under", "shop/campaign");

		// jList needs at least one entry. This count is taken before any clamping, so the
		// comparison below uses raw values, e.g. max_count 3 and user_count 1 give 2.
		var defaultCount = jList[0].GetFieldAsInt("max_count") - jList[0].GetFieldAsInt("user_count");

		var isSameCount = true;
		for (int i = 0; i < jList.Count; ++i) {
			var data = jList[i];
			var getCount = data.GetFieldAsInt("max_count") - data.GetFieldAsInt("user_count");
			if (isSameCount && getCount != defaultCount) {
				isSameCount = false;
			}
			// Clamping affects only the per-row text, not defaultCount or the same-count check
			// above.
			if (getCount < 0) {
				getCount = 0;
			}

			GameObject child = null;
			if (i > 0) {
				child = Instantiate(iObj);
				child.transform.SetParent(iParent);
				child.transform.localScale = Vector3.one;
			} else {
				// Entry 0 uses the row already at child index 0, so iParent must hold that
				// template row before the call.
				child = iParent.GetChild(0).gameObject;
			}
			var textName = child.transform.FindChild("TextName").GetComponent<Text>();
			var textNum = child.transform.FindChild("TextNum").GetComponent<Text>();
			var textGetCount = child.transform.FindChild("TextGetCount").GetComponent<Text>();

			var isMoney = ItemData.IsMoney(data.GetFieldAsInt("item_category"));
			if (isMoney) {
				textName.text = data.GetFieldAsInt("amount").ToString("#,0") + ItemData.GetNameByCategory(data.GetFieldAsInt("item_category"), 0);
				textNum.text = string.Empty;
			} else {
				textName.text = ItemData.GetNameByCategory(data.GetFieldAsInt("item_category"), 0);
				textNum.text = "×" + data.GetFieldAsInt("amount").ToString("#,0");
			}
			if (getCount == 0) {
				textGetCount.text = "おまけ終了";
			}
			else {
				textGetCount.text = "おまけはあと" + getCount + "回";
			}
			incentives.Add(child);
		}

		if (isSameCount) {
			incentives.ForEach((obj) => {
				obj.transform.FindChild("TextGetCount").gameObject.SetActive(false);
			});
			if (defaultCount == 0) {
				countText.text = "おまけ終了";
			}
			else {
				countText.text = "おまけはあと<size=38>" + defaultCount + "</size>回";
			}
		}
		else {
			countText.gameObject.SetActive(false);
		}

		var gridLayout = iParent.GetComponent<GridLayoutGroup>();
		// Height is top and bottom padding plus childCount rows of cell plus spacing, minus one
		// spacing. With padding 10+10, cell 100, spacing 10 and 3 children this is 20 + 330 - 10 =
		// 340.
		iParent.sizeDelta = new Vector2(iParent.sizeDelta.x, gridLayout.padding.top + gridLayout.padding.bottom + (gridLayout.cellSize.y + gridLayout.spacing.y) * iParent.childCount - gridLayout.spacing.y);

		// ストアIDからストアタイトルに付いているタグを設定.
		var storeID = StoreItemData.GetByProductID(product_code).id;
		// The offset id picks the title sprite, formatted to two digits, e.g. 1 gives
		// "campaign_buy_01".
		storeID -= StoreItemData.Length;
		var height = 130;
		if (storeID == 1) {
			height = 120;
			var pos = storeItem.GetComponent<RectTransform>().anchoredPosition;
			pos.y = 0;
			storeItem.GetComponent<RectTransform>().anchoredPosition = pos;
		}

		var size = GetComponent<RectTransform>().sizeDelta;
		// The cell is at least 130 high (120 for store 1), or taller if the grid needs it.
		size.y = iParent.sizeDelta.y < height ? height : iParent.sizeDelta.y;
		GetComponent<RectTransform>().sizeDelta = size;

		storeItem.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "campaign_buy_" + storeID.ToString("D2"), "shop/campaign");
		storeItem.SetNativeSize();
	}
}
