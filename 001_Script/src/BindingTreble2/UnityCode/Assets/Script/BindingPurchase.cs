using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BindingPurchase
{
	private static AndroidJavaObject iab;
	private static Dictionary<string,Purchase> purchases;

	// 初期化
	public static void init()
	{
		if( iab == null ){
			using( AndroidJavaClass cls_BindingClass = new AndroidJavaClass("com.renlevex.pine.PurchasePlugin") )
			{
				if(cls_BindingClass == null){
					Debug.Log("BindingStart Error java Obj null");
				}
				iab = cls_BindingClass.CallStatic<AndroidJavaObject>( "getInstance" );
				if(iab == null){
					Debug.Log("BindingStart Error iab null");
					return;
				}
				if( purchases == null ) purchases = new Dictionary<string,Purchase>();
				iab.Call("Init");
			}
		}
	}

	
	// 課金
	public static bool BindingStart(string productId, string objectName, string payload)
	{
		if( iab == null ) return false;
			
		// 課金リクエストを投げる
		iab.Call("purchaseStart",payload,productId);
		return true;
	}

	// 購入成功し、コンシュームすると呼ばれる　ここで初めて購入したことになる
	public static void OnPurchaseSuccessed(string jsonPurchase){
		Purchase purchase = new Purchase(jsonPurchase);
		string sku = purchase.getSku();
		purchases[sku] = purchase; 
	}

	// コンシュームする
	public static void BindingConsume(string productId)
	{
		if( iab != null ){
			Purchase purchase = purchases[productId];
			iab.Call( "consumeProduct", purchase.getOriginalJson() );
		}
	}


	class Purchase{
		private string mOriginalJson;	// 購入情報
		private string mSignature;	// 署名
		private string mOrderId;
		private string mPackageName;
		private string mSku;
		private long mPurchaseTime;	// 購入日時（UNIXタイムスタンプ)
		private int mPurchaseState;	// 購入状態
		private string mDeveloperPayload;
		private string mToken;	// トークン

		public Purchase(string jsonPurchase) {
			var dict2 = MyMiniJSON.jsonDecode(jsonPurchase) as Hashtable;
			mOriginalJson = Convert.ToString(dict2["purchaseInfo"]);
			mSignature = Convert.ToString(dict2["signature"]);
			var dict = MyMiniJSON.jsonDecode(mOriginalJson) as Hashtable;
			mOrderId = Convert.ToString(dict["orderId"]);
			mPackageName = Convert.ToString(dict["packageName"]);
			mSku = Convert.ToString(dict["productId"]);
			mPurchaseTime = Convert.ToInt64(dict["purchaseTime"]);
			mPurchaseState = Convert.ToInt32(dict["purchaseState"]);
			mDeveloperPayload = Convert.ToString(dict["developerPayload"]);
			if( dict.ContainsKey("token") ){
				mToken = Convert.ToString(dict["token"]);
			}else{
				mToken = Convert.ToString(dict["purchaseToken"]);
			}
		}
		public string getOrderId() {
			return mOrderId;
		}
		public string getPackageName() {
			return mPackageName;
		}
		public string getSku() {
			return mSku;
		}
		public long getPurchaseTime() {
			return mPurchaseTime;
		}
		public int getPurchaseState() {
			return mPurchaseState;
		}
		public string getDeveloperPayload() {
			return mDeveloperPayload;
		}
		public string getToken() {
			return mToken;
		}
		public string getOriginalJson() {
			return mOriginalJson;
		}
		public string getSignature() {
			return mSignature;
		}
	}
}
