using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 課金の管理。未消費の購入の復元と消費はBindingPurchaseと同じくPurchasePluginを通す
/// </summary>
public class PurchaseManager
{
	public static readonly PurchaseManager instance = new PurchaseManager();

	private bool initialized = false;
	private bool connecting = false;
	private string restoreProductId = null;	// 復元した未消費の購入

	public void init()
	{
		BindingPurchase.init();
		initialized = true;
	}

	public bool IsInitialized()
	{
		return initialized;
	}

	public bool IsConnecting()
	{
		return connecting;
	}

	// 未消費の購入を問い合わせる
	public void Restore()
	{
		connecting = true;
		using( AndroidJavaClass cls_BindingClass = new AndroidJavaClass("com.renlevex.pine.PurchasePlugin") )
		{
			AndroidJavaObject iab = cls_BindingClass.CallStatic<AndroidJavaObject>( "getInstance" );
			string json = (iab != null) ? iab.Call<string>("restorePurchase") : null;
			if( !string.IsNullOrEmpty(json) ){
				BindingPurchase.OnPurchaseSuccessed(json);
				var info = MyMiniJSON.jsonDecode(Convert.ToString((MyMiniJSON.jsonDecode(json) as Hashtable)["purchaseInfo"])) as Hashtable;
				restoreProductId = Convert.ToString(info["productId"]);
			}
		}
		connecting = false;
	}

	public bool IsRestore()
	{
		return restoreProductId != null;
	}

	public void OnRestore()
	{
		ConsumeProduct();
		GlobalData.Get().NowNetWorkFlag = false;
	}

	public void ConsumeProduct()
	{
		if( restoreProductId == null ) return;
		BindingPurchase.BindingConsume(restoreProductId);
		restoreProductId = null;
	}
}
