/*
 * Records a purchase tap and announces a payment start to the server. CheckPaymentStart stores the
 * scene, logs a "TapPurchaseItem" event to gaObj and BindingMetaps, then sends the amount and the
 * scene number to the PAYMENT_START URL. The returned flag starts true and is cleared by the
 * request callback when the response contains "Error". The scene set by SetCheckScene is used for
 * any later call that passes None.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PaymentStandbyChecker
{
	[Serializable]
	public enum CheckScene
	{
		Shop,
		Gacha,
		Map,
		Battle,
		Title,
		Map_Plus,
		Shop_Plus,
		Team_Plus,
		Gacha_Plus,
		/// <summary>
		/// None marks no scene; passing it to CheckPaymentStart keeps the stored scene.
		/// </summary>
		None = 99
	}

	private static PaymentStandbyChecker mInstance;

	/// <summary>
	/// Shared across calls on the single instance.
	/// </summary>
	private PaymentStandbyChecker.CheckScene mNowCheckScene = PaymentStandbyChecker.CheckScene.None;

	public void SetCheckScene(PaymentStandbyChecker.CheckScene iCheckScene)
	{
		this.mNowCheckScene = iCheckScene;
	}

	public static PaymentStandbyChecker GetInstance()
	{
		if (PaymentStandbyChecker.mInstance == null)
		{
			PaymentStandbyChecker.mInstance = new PaymentStandbyChecker();
		}
		return PaymentStandbyChecker.mInstance;
	}

	public bool CheckPaymentStart(int iPaymetValue, string iCheckSceneName)
	{
		// Enum.Parse is case-sensitive and throws ArgumentException for a name outside CheckScene;
		// "Gacha_Plus" parses to Gacha_Plus.
		PaymentStandbyChecker.CheckScene iChechScene = (PaymentStandbyChecker.CheckScene)Enum.Parse(typeof(PaymentStandbyChecker.CheckScene), iCheckSceneName);
		return this.CheckPaymentStart(iPaymetValue, iChechScene);
	}

	public bool CheckPaymentStart(int iPaymetValue, PaymentStandbyChecker.CheckScene iChechScene = PaymentStandbyChecker.CheckScene.None)
	{
		bool aIsPaymentStart = true;
		if (iChechScene != PaymentStandbyChecker.CheckScene.None)
		{
			this.mNowCheckScene = iChechScene;
		}
		if (GlobalData.Get().gaObj != null)
		{
			// The scene is logged as its number, so Shop_Plus appears as "SceneID:6".
			GlobalData.Get().gaObj.LogEvent("TapPurchaseItem", "SceneID:" + (int)this.mNowCheckScene, "PurchaseItem : " + iPaymetValue, 1L);
		}
		BindingMetaps.sendEvent("TapPurchaseItem", "SceneID:" + (int)this.mNowCheckScene + "-PurchaseItem:" + iPaymetValue, 1);
		Dictionary<string, string> arg = new Dictionary<string, string>
		{

			{
				"amount",
				iPaymetValue.ToString()
			},

			{
				"scene",
				((int)this.mNowCheckScene).ToString()
			}
		};
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.PAYMENT_START), arg, delegate(string str)
		{
			// Any response containing "Error" marks the payment start as refused.
			if (str.Contains("Error"))
			{
				aIsPaymentStart = false;
			}
		}, null);
		return aIsPaymentStart;
	}
}
