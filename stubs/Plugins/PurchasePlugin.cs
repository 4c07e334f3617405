using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

// A stand-in for the Android billing plug-in (Java class com.renlevex.pine.PurchasePlugin): there is no store, so it never
// completes a purchase by itself. Only a test's own calls install it (Install) and complete a started purchase (Complete);
// the game hears of it through OnPurchaseSuccessed(json) sent to the object named by the product, as from the real plug-in.
public static class PurchasePlugin
{
	public const string ClassName = "com.renlevex.pine.PurchasePlugin";
	// product → developer payload of each purchase started and not completed
	public static readonly Dictionary<string, string> Pending = new Dictionary<string, string>();
	// the purchase data (purchaseInfo) of each consumeProduct
	public static readonly List<string> Consumed = new List<string>();
	static string keyChainUser;

	public static void Install()
	{
		Pending.Clear();
		Consumed.Clear();
		keyChainUser = null;
		AndroidJavaObject.JavaClasses[ClassName] = Answer;
	}

	static object Answer(string method, object[] args)
	{
		switch (method) {
			case "getInstance": return new AndroidJavaObject(ClassName);
			case "purchaseStart": Pending[(string)args[1]] = (string)args[0]; break;
			case "consumeProduct": Consumed.Add((string)args[0]); break;
			case "getKeyChainUser": return keyChainUser;
			case "setKeyChainUser": keyChainUser = (string)args[0]; break;
		}
		return null;
	}

	// for tests: the store completes the started purchase of productId; false if none was started or no object receives it
	public static bool Complete(string productId)
	{
		string payload;
		GameObject receiver = GameObject.Find(productId);
		if (receiver == null || !Pending.Remove(productId, out payload)) return false;
		string info = JsonSerializer.Serialize(new Dictionary<string, object> {
			["orderId"] = "GPA." + Guid.NewGuid().ToString("N"), ["packageName"] = "jp.game", ["productId"] = productId,
			["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["purchaseState"] = 0,
			["developerPayload"] = payload, ["purchaseToken"] = Guid.NewGuid().ToString("N"),
		});
		receiver.SendMessage("OnPurchaseSuccessed", JsonSerializer.Serialize(new Dictionary<string, string> { ["purchaseInfo"] = info, ["signature"] = "" }));
		return true;
	}
}
