/*
 * Modal with two actions: one opens the pine info web view page, and one asks for a yes/no
 * confirmation before it resets the downloaded data and returns to the Title scene.
 */
using UnityEngine;



public class ModalOtherInfo : ModalBase
{
	private static System.Action tp;

	public ModalOtherInfo ()
	{
	}

	public static void Open (GameObject other = null)
	{
		ModalBase.OpenOnce<ModalOtherInfo> ("ModalOtherInfo", other);
	}



	public void TouchPineInfo ()
	{
		ModalWebView.Open (ModalWebView.Page.PineInfo, string.Empty, null);
	}




	public void TouchReloadData ()
	{
		GameStrings strings = GameStrings.GetInstance ();
		
		// The lambda passed to the confirmation dialog does the reset; it runs only from that
		// dialog, not when this method is called.
		ModalSelectYesNo.Open (strings.GetString ("RELOAD_ALL_IMAGES_TITLE"),
		                       strings.GetString ("RELOAD_ALL_IMAGES_MESSAGE"), 
		                       () => {
			GlobalData.Get ().first_download = 0;
			AssetManager.ClearAllLocalBundles ();
			AssetBundleLoad.csvString = string.Empty;
			// Title loads last, after the download flag, the local bundles and the cached CSV text
			// are cleared, so the reload starts from the reset state.
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel ("Title");
		}, null, true, null);
	}
}
