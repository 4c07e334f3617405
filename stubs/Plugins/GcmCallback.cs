using UnityEngine;

// A stand-in for the push-notification plug-in's receiver (GCM): there is no push service; a token refresh is logged and returns.
public class GcmCallback : MonoBehaviour
{
	public static void tokenRefresh() { Debug.Log("[GcmCallback] tokenRefresh"); }
}
