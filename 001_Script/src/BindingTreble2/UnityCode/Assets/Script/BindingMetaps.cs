using UnityEngine;

/// <summary>
/// Metaps(分析)のネイティブプラグインへの橋渡し
/// </summary>
public class BindingMetaps
{
	public enum PROFILE_KEY
	{
		USER_ID,
		USER_PROFILE_USER_ID,
	}

	private static void CallStatic(string method, params object[] args)
	{
		using( AndroidJavaClass cls_BindingClass = new AndroidJavaClass("com.renlevex.pine.MetapsPlugin") )
		{
			cls_BindingClass.CallStatic(method, args);
		}
	}

	public static void setLogging(bool enable)
	{
		CallStatic("setLogging", enable);
	}

	public static void setUserProfile(PROFILE_KEY key, string value)
	{
		CallStatic("setUserProfile", (int)key, value);
	}

	public static void sendEvent(string category, string name, int value)
	{
		CallStatic("sendEvent", category, name, value);
	}

	// 通貨の消費
	public static void sendSpend(string category, string name, int value)
	{
		CallStatic("sendSpend", category, name, value);
	}
}
