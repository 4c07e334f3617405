using System;
using UnityEngine;

// A stand-in for the Adjust SDK: nothing is sent anywhere; each call is logged.
// AdjustEnvironment is the game's own copy of the SDK's enum (002_Assets/src/AdjustEnvironment.cs), so it comes in as an Enum here.
namespace com.adjust.sdk
{
	public class AdjustConfig
	{
		public readonly string appToken;
		public readonly Enum environment;
		public Action<string> logDelegate;

		public AdjustConfig(string appToken, Enum environment)
		{
			this.appToken = appToken;
			this.environment = environment;
		}

		public void setLogDelegate(Action<string> logDelegate) { this.logDelegate = logDelegate; }
	}

	public class AdjustEvent
	{
		public readonly string eventToken;

		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
	}

	public static class Adjust
	{
		static AdjustConfig config;
		static bool enabled;

		public static void start(AdjustConfig adjustConfig)
		{
			config = adjustConfig;
			enabled = true;
			Log("start " + config.appToken + " (" + config.environment + ")");
		}

		public static void setEnabled(bool enabled)
		{
			Adjust.enabled = enabled;
			Log("setEnabled " + enabled);
		}

		public static bool isEnabled() { return enabled; }

		public static void trackEvent(AdjustEvent adjustEvent) { Log("trackEvent " + adjustEvent.eventToken); }

		static void Log(string message)
		{
			message = "[Adjust] " + message;
			if (config != null && config.logDelegate != null) config.logDelegate(message);
			else Debug.Log(message);
		}
	}
}
