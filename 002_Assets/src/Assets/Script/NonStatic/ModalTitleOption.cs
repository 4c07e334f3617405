/*
 * Title-screen options modal that offers a help page in a web view and a full asset reload. After
 * a yes/no confirmation, the reload discards locally cached bundles and CSV data and restarts at
 * the Title scene.
 */
using UnityEngine;


/// <summary>
/// タイトル画面のオプションモーダル
/// </summary>
public class ModalTitleOption : ModalBase
{
	public static void Open( GameObject other = null )
	{
		ModalTitleOption modal = ModalBase.Open<ModalTitleOption> ("ModalTitleOption", other);
	}

	//--------------------------------------------------------------
    // <summary>
    //	ヘルプページの表示
    // <para> </para>
    //</summary>
	//--------------------------------------------------------------
	public void TouchHelpButton()
	{
		ModalWebView.Open( ModalWebView.Page.Help, string.Empty );
	}

	//--------------------------------------------------------------
	// <summary>
	//	アセットキャッシュの削除 強制DL
	// <para> </para>
	//</summary>
	//--------------------------------------------------------------
	public void TouchReloadCache()
	{
		GameStrings strings = GameStrings.GetInstance();
		ModalSelectYesNo.Open(
			strings.GetString("RELOAD_ALL_IMAGES_TITLE"), strings.GetString("RELOAD_ALL_IMAGES_MESSAGE"),
			() =>
			{
				// DL動作
				GlobalData.Get().first_download = 0;	// 漢字リソースの最終DLフラグ 消さないと初回のみの判断で弾かれるため
				// The resets happen before the Title load, so that scene starts with the download
				// flag cleared and no cached bundles or CSV text.
				AssetManager.ClearAllLocalBundles();	// ローカルキャッシュ情報削除
				AssetBundleLoad.csvString = string.Empty;// csvファイル情報も削除
				SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
			},
			null, true
		);
	}
}
