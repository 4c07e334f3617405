/*
 * Shows the coin shop as a single-instance modal. It fills a horizontal cell container with one
 * ShopItemCell per StoreItemData entry, adds an optional campaign button, and then sizes the
 * container to fit. Open sets the low-coin flag and campaign visibility before calling LoadData,
 * because LoadData reads both, and then logs a ShopModalOpen event with the active scene name.
 * Close runs the caller's callback before the base close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ModalStoreCoinShop : ModalBase {
	public RectTransform cellParent;
	public GameObject FewCoinText;
	private System.Action mCloseAction;
	private bool viewCampaignBtn;

    private bool mIsFewRequest = false;

	/// <summary>
	/// OpenOnce can return null, and then nothing is set up or logged. The campaign button is shown
	/// only when the caller allows it and GlobalData reports a store campaign running.
	/// </summary>
	public static void Open(bool iIsFewRequest = true, System.Action iCloseAction = null, bool viewCampaignBtn = true, GameObject other = null)
	{
		ModalStoreCoinShop modal = ModalBase.OpenOnce<ModalStoreCoinShop>("ModalStoreCoinShop", other);
		if (modal != null) {
            modal.mIsFewRequest = iIsFewRequest;
			modal.viewCampaignBtn = viewCampaignBtn && GlobalData.Get().nowStoreItemCampaign;
			modal.LoadData();
			modal.FewCoinText.SetActive(modal.mIsFewRequest);
			modal.mCloseAction = iCloseAction;

			if (GlobalData.Get ().gaObj != null) {
				GlobalData.Get ().gaObj.LogEvent ("ShopModalOpen", SceneManager.GetActiveScene ().name, string.Empty, 1);
			}

			BindingMetaps.sendEvent ("ShopModalOpen", "Scene:" + SceneManager.GetActiveScene ().name, 1);
		}
	}

	private void LoadData() {
		var ls = StoreItemData.Length;

		// on
		for (var i = 0; i < ls; i += 2) {
			var cell = Instantiate(AssetManager.instance.GetAssetFromBundle<GameObject>("Prefabs/Shop/ShopItemCell"));
			var rt = cell.transform;
            rt.GetComponent<ShopItemCell>().SetData(1, i);
            rt.GetComponent<ShopItemCell>().SetIsFromPlus(!mIsFewRequest);
			rt.SetParent(cellParent);
			rt.localScale = Vector3.one;
		}
		// off
		for (var i = 1; i < ls; i += 2) {
			var cell = Instantiate(AssetManager.instance.GetAssetFromBundle<GameObject>("Prefabs/Shop/ShopItemCell"));
			var rt = cell.transform;
            rt.GetComponent<ShopItemCell>().SetData(1, i);
            rt.GetComponent<ShopItemCell>().SetIsFromPlus(!mIsFewRequest);
			rt.SetParent(cellParent);
			rt.localScale = Vector3.one;
		}

		if (viewCampaignBtn) {
			//カウントを偶数に整形＋キャンペーンボタン
			ls += 1;

			var btnPrefab = Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Shop/CampaignBtn"));
			var rt = btnPrefab.transform;
			rt.SetParent(cellParent);
			rt.localScale = Vector3.one;

			var btn = btnPrefab.GetComponentInChildren<Button>();
			if (btn) {
				var onClick = new Button.ButtonClickedEvent();
				onClick.AddListener(() => ModalIncentiveCampaign.Open(false));
				btn.onClick = onClick;
			}

			var text = btnPrefab.GetComponentInChildren<Text>();
			if (text) {
				var ci = new System.Globalization.CultureInfo("ja-JP");
				// The end time is formatted with Japanese culture, so the weekday abbreviation is
				// Japanese, and a Japanese "until" suffix follows it.
				text.text = GlobalData.Get().campaignEndTime.ToString("M/d(ddd) HH:mm", ci) + "まで";
			}
			btnPrefab.GetComponentInChildren<SpriteReferenceSerializer> ().BindeSprite();
		}

		{	//CellParentのサイズを再算出しセット
			Vector2 sizeData = cellParent.sizeDelta;
			//整形後のアイテム列数
			var formatedItemCount = ls / 2 + (ls % 2);
			//CellのWidth
			var cellWidth = 160f;
			//Cell間のspace幅
			var spaceWidth = 30f;
			sizeData.x = formatedItemCount * cellWidth + (formatedItemCount - 1) * spaceWidth;
			cellParent.sizeDelta = sizeData;
		}
	}

	public override void Close() {

		if (mCloseAction != null) {
			mCloseAction ();
		}

		base.Close();
	}
}
