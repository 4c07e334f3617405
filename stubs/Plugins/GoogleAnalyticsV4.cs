using UnityEngine;

// A stand-in for the Google Analytics v4 plug-in: no hit is sent; each call is logged.
public class GoogleAnalyticsV4 : MonoBehaviour
{
	public string androidTrackingCode;
	public string IOSTrackingCode;
	public string otherTrackingCode;
	public string bundleVersion;

	public void Dispose() { Debug.Log("[GoogleAnalyticsV4] Dispose"); }

	public void LogScreen(string title) { Debug.Log("[GoogleAnalyticsV4] LogScreen " + title); }

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("[GoogleAnalyticsV4] LogEvent " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
	}
}
