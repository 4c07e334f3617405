using UnityEngine;

// A stand-in for the SocialConnector plug-in (sharing to SNS apps): there is no app to share to; a post is logged.
public static class SocialConnector
{
	public enum ServiceType { Facebook, Twitter, Line }

	public static void PostMessage(ServiceType type, string message, string url, string imagePath)
	{
		Debug.Log("[SocialConnector] PostMessage " + type + ": " + message + " " + url + " " + imagePath);
	}
}
