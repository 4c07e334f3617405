using UnityEngine;

/// <summary>
/// 端末のキーストアにユーザー情報(JSON)を預ける。ネイティブ側が無い時はPlayerPrefsに預ける
/// </summary>
public class BindingKeyStore
{
	private const string PREFS_KEY = "KeyChainUser";

	private static AndroidJavaObject GetPlugin()
	{
		using( AndroidJavaClass cls_BindingClass = new AndroidJavaClass("com.renlevex.pine.PurchasePlugin") )
		{
			return cls_BindingClass.CallStatic<AndroidJavaObject>( "getInstance" );
		}
	}

	// 預けたユーザー情報を取り出す(無ければ空文字)
	public static string BindGetKeyChainUser()
	{
		AndroidJavaObject plugin = GetPlugin();
		string user = (plugin != null) ? plugin.Call<string>("getKeyChainUser") : PlayerPrefs.GetString(PREFS_KEY, string.Empty);
		return user ?? string.Empty;
	}

	public static void BindSetKeyChainUser(string user)
	{
		AndroidJavaObject plugin = GetPlugin();
		if( plugin != null ){
			plugin.Call("setKeyChainUser", user);
			return;
		}
		PlayerPrefs.SetString(PREFS_KEY, user);
		PlayerPrefs.Save();
	}

	// デバッグ用: 預けている内容を出す
	public static void BindDebugKeyChainUser()
	{
		Debug.Log("KeyChainUser : " + BindGetKeyChainUser());
	}
}
