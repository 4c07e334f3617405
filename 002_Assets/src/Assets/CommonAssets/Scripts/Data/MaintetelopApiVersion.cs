/*
 * Decides from a server JSON response whether the player must be sent back to the title scene,
 * either to refetch master data or asset bundles or because the next login-bonus time has passed.
 * Check passes the JSON to CheckUpdatedServer, which compares the server versions with the local
 * ones and sets redownload flags in GlobalData. If any condition holds, it stops the title scene's
 * loading coroutines and opens a message whose callback loads "Title". Otherwise it clears
 * GlobalData.pauseFlag.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MaintetelopApiVersion
{
	private enum eUpdateType
	{
		None,
		Master,
		AssetBundle,
		NextDay
	}

	static System.Action mc = null;    // 入っていたら呼び出す

	public void Check(JSONObject aJSONObject)
	{
		CheckUpdatedServer(aJSONObject);
	}

	// サーバー上にアップデートがあれば、強制的にタイトルに戻してデータを取得させ直す
	void CheckUpdatedServer(JSONObject iJSONObject)
	{
		if (iJSONObject == null)
			return;

		bool isUpdated      = false;
		bool isTitle       = (SceneManager.GetActiveScene().name == "Title");
		// Later checks overwrite earlier ones, so AssetBundle replaces Master and NextDay replaces
		// both; only NextDay changes the message shown.
		eUpdateType updateType = eUpdateType.None;
		TitleSceneManager titleSceneManager = null;

		// TitleSceneManager取得処理
		if (isTitle)
			titleSceneManager = SerachTitleSceneManager();

		// マスターのチェック
		if (IsUpdatedMaster(iJSONObject))
		{
			GlobalData.Get().need_redownload_master = true;    // タイトルシーンでマスターを再DLさせる
			isUpdated           = true;
			updateType          = eUpdateType.Master;
		}

		// アセットバンドルのチェック
		if (IsUpdatedAssetbundle(iJSONObject, isTitle, titleSceneManager))
		{
			GlobalData.Get().need_redownload_assetbundle = true;    // アセットバンドルをDLさせる
			isUpdated               = true;
			updateType              = eUpdateType.AssetBundle;
		}

		// ログインボーナスの時間が経過していないかチェック
		if (!isTitle && DateTime.Compare(GlobalData.Get().next_logbo_time, GlobalData.Get().NowDateTime) < 0)
		{
			// Compare below zero means next_logbo_time is earlier than NowDateTime; this check is
			// skipped on the title scene.
			isUpdated = true;
			updateType = eUpdateType.NextDay;
		}

		// タイトルへ戻すかの判定・実行
		if (isUpdated)
		{
			// Outside the title scene an update always forces the return. On the title scene it
			// happens only when a flagged download has already started; otherwise control falls
			// through to the pause reset.
			if (!isTitle || IsLoadTitle(titleSceneManager))
			{
				StopLoadingProcessOfTitleScene(titleSceneManager);
				LoadSceneTitle(updateType, isTitle);
				return;
			}
		}

		// オンラインのアップデートが無いか、ロード中でなければポーズ解除
		GlobalData.Get().pauseFlag = false;
	}
	
	// TitleSceneManager取得
	TitleSceneManager SerachTitleSceneManager()
	{
		GameObject instance = GameObject.Find("TitleSceneManager");
		if (!instance)
			return null;
		
		return instance.GetComponent<TitleSceneManager>();
	}
	
	// マスターの更新チェック
	bool IsUpdatedMaster(JSONObject iJSONObject)
	{
		string serverVersion = GetJSONField(iJSONObject, "master_version");
		// A missing field or "-1" counts as no update.
		if (serverVersion == string.Empty || serverVersion == "-1")
			return false;

		return MasterData.GetVersionTotal().ToString() != serverVersion;
	}
	
	// アセットバンドルの更新チェック
	bool IsUpdatedAssetbundle(JSONObject iJSONObject, bool iIsTitleSceneNow, TitleSceneManager iTitleSceneManager)
	{
		string serverVersion = GetJSONField(iJSONObject, "asset_version");
		if (serverVersion == string.Empty || serverVersion == "-1")
			return false;

		bool isUpdated = (GlobalData.Get().assetbundle_version != serverVersion);
		if (!isUpdated)
			return false;
		
		if (!iIsTitleSceneNow)
			return true;
		
		// On the title scene with no AssetBundleLoad instance, the server version is adopted
		// locally and no redownload is flagged.
		if (!AssetBundleLoad.Instance)
		{
			GlobalData.Get().assetbundle_version = serverVersion;
			return false;
		}
		
		// ダウンロード開始してしまっていたら、titleへ戻す
		if (iTitleSceneManager.isStartedDownloadAssetBundle)
			return true;
		
		// ダウンロード開始する前のタイミングならば、次回Titleへ戻った時にアセットバンドル更新を開始する
		GlobalData.Get().assetbundle_version = serverVersion;
		// The version is stored before any download starts, so the next check compares equal.
		// Returning true still sets need_redownload_assetbundle.
		return true;
	}
	
	// JSONのフィールド情報取得
	string GetJSONField(JSONObject iJSONObject, string iFieldKey, string iDefault = "")
	{
		// A null object or an absent key yields iDefault, which is empty unless given, and callers
		// read that as no update.
		if (iJSONObject == null || !iJSONObject.HasField(iFieldKey))
			return iDefault;
		
		return iJSONObject.GetField(iFieldKey).ToString();
	}

	// アップデートを促す為にTitleへ戻すか
	bool IsLoadTitle(TitleSceneManager aTitleSceneManager)
	{
		if (!aTitleSceneManager)
			return false;

		// Both the redownload flag and a started download of that same kind are required.
		if (GlobalData.Get().need_redownload_master &&
			aTitleSceneManager.isStartedDownloadMasterData)
		    return true;

		if (GlobalData.Get().need_redownload_assetbundle &&
		    aTitleSceneManager.isStartedDownloadAssetBundle)
		    return true;

		return false;
	}

	// エラー表示を防ぐ為にタイトル読み込みの処理を止める
	void StopLoadingProcessOfTitleScene(TitleSceneManager aTitleSceneManager)
	{
		if (!aTitleSceneManager)
			return;

		aTitleSceneManager.StopAllCoroutines();

		if (!AssetManager.instance)
			return;

		if (AssetBundleLoad.Instance)
			AssetBundleLoad.Instance.StopAllCoroutines();
		AssetManager.instance.StopAllCoroutines();

		// When loadAllAsset is set, the loaded state is kept. Otherwise partially loaded bundles
		// are cleared and a full redownload is flagged.
		if (AssetBundleLoad.loadAllAsset)
			return;

		GlobalData.Get().need_redownload_assetbundle = true;
		AssetManager.instance.ClearLoaingAssetBundle();
	}
	
	// シーンロード処理
	void LoadSceneTitle(eUpdateType updateType, bool isTitle)
	{
		// Leaving a battle first records interrupt data.
		if (SceneManager.GetActiveScene().name == "Battle")
		{
			GlobalData.Get().createInterruptData();
		}

		if (ModalWebView.Instance)
			ModalWebView.Instance.Close();
		if (ModalWebViewYesNo.Instance)
			ModalWebViewYesNo.Instance.Close();
		
		GameStrings gameString = GameStrings.GetInstance();

		string title = string.Empty;
		string message = string.Empty;
		// The "2" message variants are used when the player is already on the title scene.
		if (updateType == eUpdateType.NextDay)
		{
			title = gameString.GetString("LOGIN_BONUS_TIME_TITLE");
			message = isTitle ? gameString.GetString("LOGIN_BONUS_TIME_MESSAGE2") : gameString.GetString("LOGIN_BONUS_TIME_MESSAGE");
		}
		else
		{
			title = gameString.GetString("UPDATE_DATA_TITLE");
			message = isTitle ? gameString.GetString("UPDATE_DATA_MESSAGE2") : gameString.GetString("UPDATE_DATA_MESSAGE");
		}

		// The title load is deferred until the message's callback runs.
		ModalMessage.Open(title, message, () =>
		{
			SceneTransition.Instance.LoadLevel("Title");
		});
	}
}
