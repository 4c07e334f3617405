/*
 * Supplies two ID strings, each chosen by the platform the app runs on.
 */
using UnityEngine;

public class AdfurikunAccessUtil {

	public static  string GetRetryID() {
		
		// Callers get an empty string on any platform other than Android.
		string id = "";
		
		if(Application.platform == RuntimePlatform.Android) {
			id = "YOUR_ADFURIKUN_APP_ID";
		}
		
		
		return id;
	}
	
	
	public static  string GetCoinGetID() {
		
		string id = "";
		
		if(Application.platform == RuntimePlatform.Android) {
			id = "YOUR_ADFURIKUN_APP_ID";
		}
		
		
		return id;
	}
}
