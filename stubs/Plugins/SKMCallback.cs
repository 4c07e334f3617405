using UnityEngine;

// A stand-in for the StoreKit billing plug-in's receiver: no purchase is ever made here, so there is no receipt left to send.
public class SKMCallback : MonoBehaviour
{
	public static bool CheckeHasReceipt() { return false; }

	public static void Payment() { Debug.Log("[SKMCallback] Payment: no receipt"); }
}
