using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// ストアコインの商品1つ. 押すと課金を始める
public class ShopItemCell : MonoBehaviour {
	public Image itemImage;
	public Text coinText;
	public Text priceText;

	private StoreItemData.Data data;
	private bool mIsFromPlus;	// コイン数の＋ボタンから開いたか

	public void SetData(int type, int index) {
		data = StoreItemData.Get(index);
		gameObject.name = data.product_code;	// ストアからの購入結果はこの名前に届く
		itemImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "shop_item_" + type + (index + 1).ToString("D2"), "shop/shop");
		coinText.text = "×" + data.item_value.ToString("#,0");
		priceText.text = "¥" + data.price.ToString("#,0");
	}

	public void SetIsFromPlus(bool isFromPlus) {
		mIsFromPlus = isFromPlus;
	}

	public void TouchBuy() {
		GlobalData gd = GlobalData.Get();
		if (gd.NowNetWorkFlag) {
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		PaymentStandbyChecker.CheckScene scene;
		if (!Enum.TryParse(SceneManager.GetActiveScene().name + (mIsFromPlus ? "_Plus" : ""), out scene)) {
			scene = PaymentStandbyChecker.CheckScene.None;
		}
		if (!PaymentStandbyChecker.GetInstance().CheckPaymentStart(data.price, scene)) {
			return;
		}
		// ストアへ. 始められなければ購入は無い
		gd.NowNetWorkFlag = BindingPurchase.BindingStart(data.product_code, gameObject.name, gd.user_id);
	}

	// ストアから購入が届いた時
	public void OnPurchaseSuccessed(string jsonPurchase) {
		GlobalData gd = GlobalData.Get();
		BindingPurchase.OnPurchaseSuccessed(jsonPurchase);
		gd.store_coin = (uint)Math.Min((long)gd.store_coin + data.item_value, gd.STORE_COIN_MAX - gd.store_coin_2);
		gd.GameDataSave();
		BindingPurchase.BindingConsume(data.product_code);
		gd.NowNetWorkFlag = false;
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.LEVELUP);
	}
}
