/*
 * Loads a player's account state from the game server into GlobalData and settles which
 * credentials that account uses. _CheckUserData tries the pre-transfer identity first. Only when
 * the server answers with the transfer error code does it retry with the transfer identity and
 * persist that identity. _ApiConnectUserData is a coroutine that runs nine flag-gated request
 * steps plus an advertisement fetch, one step at a time. Each success handler parses JSON into
 * GlobalData, saves, and clears the shared isWait flag that the coroutine polls every frame. The
 * Set* helpers turn server arrays that use 1-based unit, kind and chapter ids into 0-based
 * GlobalData indices, and several of them decode nested JSON that arrives as an escaped string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A static-only class whose results leave through callbacks and GlobalData rather than through
/// instances.
/// </summary>
public class UserData : object
{
	/// <summary>
	/// Each step bit is a distinct power of two, so steps can be combined in connectFlag. A set bit
	/// makes _ApiConnectUserData skip that step, and flagCallback receives the bit once the step
	/// succeeds.
	/// </summary>
	private const uint CONNECT_USER_OWN = 0x00000001; // ユーザー基本取得
	private const uint CONNECT_USER_COIN = 0x00000002; // ゲームコイン取得
	private const uint CONNECT_USER_UNIT = 0x00000004; // ユニット情報取得
	private const uint CONNECT_USER_STAGE_PROGRESS = 0x00000008; // ステージクリア情報
	private const uint CONNECT_USER_BASE = 0x00000010; // ベースカスタム情報
	private const uint CONNECT_USER_POPULAR = 0x00000020; // ユニット人気投票情報
	private const uint CONNECT_USER_UNIT_VOICE = 0x00000040;
	private const uint CONNECT_USER_INFO_UPDATE = 0x00000080;
	private const uint CONNECT_USER_ITEM_TIME = 0x00000100;
	private const uint CONNECT_USER_NOW_DISPATCH = 0x00000200;

	/// <summary>
	/// Raw JSON text of the server's event_progress, captured by LoadUserData4 and handed to
	/// connectCallback. It is reset at the start of each _ApiConnectUserData run and cleared after
	/// a successful report.
	/// </summary>
	private static string eventProgress;
	/// <summary>
	/// Set by LoadUserData1 when the server returns a user id different from the stored one.
	/// </summary>
	private static bool newUser = false;
	/// <summary>
	/// Shared wait flag: each loop sets it before a request and yields one frame at a time until a
	/// handler clears it. In _ApiConnectUserData only the success handlers clear it, while
	/// _CheckUserData's own lambdas clear it on every outcome.
	/// </summary>
	private static bool isWait = false;
	/// <summary>
	/// Set by LoadUserData1 when the server's app_version is newer than the app's. It makes
	/// _ApiConnectUserData stop after its first step and report failure.
	/// </summary>
	private static bool isNewApp = false;
	/// <summary>
	/// Store-opening action for the update modal, created on first need and then reused.
	/// </summary>
	private static System.Action kc;
	
	/// <summary>
	/// Resolves the account identity in up to two rounds. Round one sends the takeover_pre_*
	/// credentials: success keeps them, and a plain error reports false. The USER_TAKE_OVER error
	/// action sets both bl and bl2, which moves on to round two with the takeover_* credentials.
	/// callback gets true only when a round succeeds outright.
	/// </summary>
	public static IEnumerator _CheckUserData (Action<bool> callback)
	{
		GlobalData gd = GlobalData.Get ();
		// Start from the pre-transfer identity; the request headers below are built from these
		// values.
		gd.user_id = gd.takeover_pre_user_id;
		gd.uuid = gd.takeover_pre_uuid;
		gd.uuid_check = gd.takeover_pre_uuid_check;

		Dictionary<string, string> dic = new Dictionary<string, string> ();
		dic.Add ("User-id", gd.user_id);
		dic.Add ("User-uuid", gd.uuid);
		dic.Add ("User-hash", gd.uuid_check);

		UnityEngine.Debug.Log ("user_id = " + gd.user_id);

		bool bl = false;
		bool bl2 = false;
		// isWait is raised before WWW is called, so a handler that finishes immediately still
		// clears it and the loop below cannot hang on a stale true.
		isWait = true;
		SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.USER_OWN), dic,
			// Success
		(txt) => {
			bl = true;
			bl2 = false;
			isWait = false;
		},
			// Error
		(txt) => {
			bl = false;
			bl2 = true;
			isWait = false;
		}
		);
		// This action is the only path that sets both bl and bl2, and that pair selects the retry
		// with transfer credentials. It stays registered through round two, so a second transfer
		// error lands in the bl2 branch there.
		SingletonMonoBehaviour<APIConnector>.Instance.SetErrorAction (APIConnector.eErrorCode.USER_TAKE_OVER,
			() => {
				bl = true;
				bl2 = true;
				isWait = false;
			}
		);

		while (isWait) {
			yield return null;
		}

		// bl is false only when the error handler ran. The pre-transfer identity stays in gd and
		// the caller gets false.
		if (!bl) {
			if (callback != null) {
				callback (false);
			}
			yield break;
		}

		if (bl2) {		// 引き継ぎIDを使用して取得する
			// Round two: swap in the transfer identity and rebuild the headers from it.
			gd.user_id = gd.takeover_user_id;
			gd.uuid = gd.takeover_uuid;
			gd.uuid_check = gd.takeover_uuid_check;

			dic.Clear ();
			dic.Add ("User-id", gd.user_id);
			dic.Add ("User-uuid", gd.uuid);
			dic.Add ("User-hash", gd.uuid_check);

			// Both flags are reset so the outcome is decided only by this request's handlers or
			// the still-registered transfer error action.
			bl = false;
			bl2 = false;
			isWait = true;
			SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.USER_OWN), dic,
				// Success
				(txt) => {
					bl = true;
					bl2 = false;
					isWait = false;
				},
				// Error
				(txt) => {
					bl = false;
					bl2 = true;
					isWait = false;
				}
			);

			while (isWait) {
				yield return null;
			}

			// A plain error in round two reports false and puts the pre-transfer identity back.
			if (!bl) {
				if (callback != null) {
					callback (false);
				}
				gd.user_id = gd.takeover_pre_user_id;
				gd.uuid = gd.takeover_pre_uuid;
				gd.uuid_check = gd.takeover_pre_uuid_check;
				yield break;
			}

			// A transfer error again restores the pre-transfer identity and opens a shutdown modal
			// formatted with that identity's user id. callback is not called on this path.
			if (bl2) {
				gd.user_id = gd.takeover_pre_user_id;
				gd.uuid = gd.takeover_pre_uuid;
				gd.uuid_check = gd.takeover_pre_uuid_check;

				// 引継ぎ失敗のメッセージを表示
				GameStrings gs = GameStrings.GetInstance ();
				ModalShutDown.Open (string.Format (gs.GetString("ERROR_USER_TAKEOVER_BOTH_MESSAGE"), gd.user_id), null);
			} else {
				// The transfer succeeded: drop the error action and write the new identity to the
				// key store as JSON. Then clear interrupt data, save, and only then delete the
				// stored transfer credentials.
				SingletonMonoBehaviour<APIConnector>.Instance.DeleteErrorAction (APIConnector.eErrorCode.USER_TAKE_OVER);

				JSONObject jObjUser = new JSONObject();
				jObjUser.AddField("userId", gd.user_id);
				jObjUser.AddField("uuid", gd.uuid);
				jObjUser.AddField("hash", gd.uuid_check);
				BindingKeyStore.BindSetKeyChainUser( jObjUser.ToString() );
				
				gd.deleteInterruptData ();
				gd.UserDataSave ();
				gd.TakeOverDelete ();

				if (callback != null) {
					callback (true);
				}
			}
		} else {
			// The pre-transfer identity was accepted directly, so the transfer credentials are
			// discarded and the error action removed.
			SingletonMonoBehaviour<APIConnector>.Instance.DeleteErrorAction (APIConnector.eErrorCode.USER_TAKE_OVER);
			gd.TakeOverDelete ();

			if (callback != null) {
				callback (true);
			}
		}
	}

	/// <summary>
	/// connectFlag bits mark steps to skip, and flagCallback gets the bit of each step that
	/// succeeded. connectCallback receives success, newUser, isNewApp and eventProgress. When it is
	/// supplied, it is called once per run: with false at the first failing step, or with true
	/// after the last step.
	/// </summary>
	public static IEnumerator _ApiConnectUserData (uint connectFlag, Action<bool,bool,bool,string> connectCallback, Action<uint> flagCallback = null)
	{
		// After each step, bl holds the connector's error flag; true ends the run.
		bool bl = true;
		isNewApp = false;
		newUser = false;
		eventProgress = null;
		// The headers are built once and reused by the first six steps; the info-update, buff-item
		// and dispatch steps send null instead.
		Dictionary<string, string> dic = new Dictionary<string, string> ();
		dic.Add ("User-id", GlobalData.Get ().user_id);
		dic.Add ("User-uuid", GlobalData.Get ().uuid);
		dic.Add ("User-hash", GlobalData.Get ().uuid_check);

		UnityEngine.Debug.Log ("user_id = " + GlobalData.Get ().user_id);

		// 進捗状況表示
		WaitingBord waitingBord = WaitingBord.Find ();
		waitingBord.progressText.text = "0%";
		waitingBord.progressSlider.value = 0.0f;
		waitingBord.progressSlider.maxValue = 1.0f;
		// cntMax matches the nine progress increments below, so the bar reaches 100% after the
		// last one. For example, cnt 1 gives 1/9 = 0.111, shown as CeilToInt(11.1) = 12%, and cnt
		// 2 shows 23%.
		int cnt = 0;
		int cntMax = 9;

		// ユーザー基本情報
		if (!connectFlag.IsFlag (CONNECT_USER_OWN)) {
			isWait = true;
			SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.USER_OWN), dic,
				(txt) => {
					LoadUserData1 (txt);
				},
				null);
			while (isWait) {
				yield return null;
			}
			// The error handler passed to WWW is null, so failure is detected only through
			// GetErrorFlag after the wait.
			bl = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag ();

			// ユーザー登録がなかったら
			if (bl || isNewApp) {
				// A newer server app version also ends the run here with false, after
				// LoadUserData1 has opened the update modal.
				if (connectCallback != null) {
					connectCallback (false, newUser, isNewApp, eventProgress);
				}
				yield break;
			}

			if (flagCallback != null) {
				flagCallback (CONNECT_USER_OWN);
			}
		}

		// 広告の情報取得
		OdenDealingsData.ApiConnectData ();

		// 全て並列化
		while (SingletonMonoBehaviour<APIConnector>.Instance.nowConnecting) {
			yield return null;
		}

		// This first increment counts the identity and advertisement phase, even when
		// CONNECT_USER_OWN was skipped.
		cnt++;
		float rate = (float)cnt / (float)cntMax;
		waitingBord.progressText.text = string.Format( "{0}%", Mathf.CeilToInt( rate * 100 ) );
		waitingBord.progressSlider.value = rate;

		// コイン数
		if (!connectFlag.IsFlag (CONNECT_USER_COIN)) {
			// LoadUserData2 stores coins, items and event points, each clamped to its GlobalData
			// maximum.
			isWait = true;
			SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.USER_COIN), dic,
				(txt)=>{LoadUserData2(txt);},
				null);
			while (isWait) {
				yield return null;
			}
			bl = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag ();
			if (bl) {
				if (connectCallback != null) {
					connectCallback (false, newUser, isNewApp, eventProgress);
				}
				yield break;
			}

			if (flagCallback != null) {
				flagCallback (CONNECT_USER_COIN);
			}
		}

		cnt++;
		rate = (float)cnt / (float)cntMax;
		waitingBord.progressText.text = string.Format( "{0}%", Mathf.CeilToInt( rate * 100 ) );
		waitingBord.progressSlider.value = rate;

		// ユニット情報
		if (!connectFlag.IsFlag (CONNECT_USER_UNIT)) {
			// LoadUserData3 rebuilds the open-unit lists and the sortie presets from this
			// response.
			isWait = true;
			SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.USER_UNIT), dic,
				(txt)=>{LoadUserData3(txt);},
				null);
			while (isWait) {
				yield return null;
			}
			bl = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag ();
			if (bl) {
				if (connectCallback != null) {
					connectCallback (false, newUser, isNewApp, eventProgress);
				}
				yield break;
			}

			if (flagCallback != null) {
				flagCallback (CONNECT_USER_UNIT);
			}
		}

		cnt++;
		rate = (float)cnt / (float)cntMax;
		waitingBord.progressText.text = string.Format( "{0}%", Mathf.CeilToInt( rate * 100 ) );
		waitingBord.progressSlider.value = rate;

		// ステージクリア情報
		if (!connectFlag.IsFlag (CONNECT_USER_STAGE_PROGRESS)) {
			// LoadUserData4 rebuilds chapter progress and captures eventProgress for
			// connectCallback.
			isWait = true;
			SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.USER_STAGE_PROGRESS), dic,
				(txt)=>{LoadUserData4(txt);},
				null);
			while (isWait) {
				yield return null;
			}
			bl = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag ();
			if (bl) {
				if (connectCallback != null) {
					connectCallback (false, newUser, isNewApp, eventProgress);
				}
				yield break;
			}

			if (flagCallback != null) {
				flagCallback (CONNECT_USER_STAGE_PROGRESS);
			}
		}

		cnt++;
		rate = (float)cnt / (float)cntMax;
		waitingBord.progressText.text = string.Format( "{0}%", Mathf.CeilToInt( rate * 100 ) );
		waitingBord.progressSlider.value = rate;

		// ベースカスタム情報
		if (!connectFlag.IsFlag (CONNECT_USER_BASE)) {
			isWait = true;
			SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.USER_BASE), dic,
				(txt)=>{LoadUserData5(txt);},
				null);
			while (isWait) {
				yield return null;
			}
			bl = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag ();
			if (bl) {
				if (connectCallback != null) {
					connectCallback (false, newUser, isNewApp, eventProgress);
				}
				yield break;
			}

			if (flagCallback != null) {
				flagCallback (CONNECT_USER_BASE);
			}
		}

		cnt++;
		rate = (float)cnt / (float)cntMax;
		waitingBord.progressText.text = string.Format( "{0}%", Mathf.CeilToInt( rate * 100 ) );
		waitingBord.progressSlider.value = rate;

		// ユニットボイス情報
		if (!connectFlag.IsFlag (CONNECT_USER_UNIT_VOICE)) {
			isWait = true;
			SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.VOICE_UNITS), dic,
				(txt)=>{LoadUserUnitVoice(txt);},
				null);
			while (isWait) {
				yield return null;
			}
			bl = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag ();
			if (bl) {
				if (connectCallback != null) {
					connectCallback (false, newUser, isNewApp, eventProgress);
				}
				yield break;
			}

			if (flagCallback != null) {
				flagCallback (CONNECT_USER_UNIT_VOICE);
			}
		}

		cnt++;
		rate = (float)cnt / (float)cntMax;
		waitingBord.progressText.text = string.Format( "{0}%", Mathf.CeilToInt( rate * 100 ) );
		waitingBord.progressSlider.value = rate;

		// 同期化
		if (!connectFlag.IsFlag (CONNECT_USER_INFO_UPDATE)) {
			// LoadUserData7 only clears isWait, so nothing from this response is stored; only the
			// error flag read afterwards matters.
			isWait = true;
			SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.USER_INFO_UPDATE), null,
				(txt)=>{LoadUserData7(txt);},
				null);
			while (isWait) {
				yield return null;
			}
			bl = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag ();
			if (bl) {
				if (connectCallback != null) {
					connectCallback (false, newUser, isNewApp, eventProgress);
				}
				yield break;
			}

			if (flagCallback != null) {
				flagCallback (CONNECT_USER_INFO_UPDATE);
			}
		}

		cnt++;
		rate = (float)cnt / (float)cntMax;
		waitingBord.progressText.text = string.Format( "{0}%", Mathf.CeilToInt( rate * 100 ) );
		waitingBord.progressSlider.value = rate;

		// 強化ブースト取得
		if (!connectFlag.IsFlag (CONNECT_USER_ITEM_TIME)) {
			isWait = true;
			SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.ACTHIVE_BUFF_ITEM), null,
				(txt)=>{LoadActhiveBuffItem(txt);},
				null);
			while (isWait) {
				yield return null;
			}
			bl = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag ();
			if (bl) {
				if (connectCallback != null) {
					connectCallback (false, newUser, isNewApp, eventProgress);
				}
				yield break;
			}

			if (flagCallback != null) {
				flagCallback (CONNECT_USER_ITEM_TIME);
			}
		}

		cnt++;
		rate = (float)cnt / (float)cntMax;
		waitingBord.progressText.text = string.Format( "{0}%", Mathf.CeilToInt( rate * 100 ) );
		waitingBord.progressSlider.value = rate;

		// デイリー派遣情報取得
		if (!connectFlag.IsFlag (CONNECT_USER_NOW_DISPATCH)) {
			isWait = true;
			SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.USER_NOW_DISPATCH), null,
				(txt)=>{LoadUserNowDispatch(txt);},
				null);
			while (isWait) {
				yield return null;
			}
			bl = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag ();
			if (bl) {
				if (connectCallback != null) {
					connectCallback (false, newUser, isNewApp, eventProgress);
				}
				yield break;
			}

			if (flagCallback != null) {
				flagCallback (CONNECT_USER_NOW_DISPATCH);
			}
		}

		cnt++;
		rate = (float)cnt / (float)cntMax;
		waitingBord.progressText.text = string.Format( "{0}%", Mathf.CeilToInt( rate * 100 ) );
		waitingBord.progressSlider.value = rate;

		// eventProgress is cleared only after a successful report. Failure paths leave it set
		// until the next run resets it at its start.
		if (connectCallback != null) {
			connectCallback (true, newUser, isNewApp, eventProgress);
			eventProgress = null;
		}
	}

	// MapSceneでの再送用
	public static void _ApiConnectUserDataMap ()
	{
		// Issues the coin and stamina requests back to back, without waiting and without setting
		// isWait. The handlers update GlobalData whenever the responses arrive, and LoadUserData2
		// still clears the shared isWait.
		Dictionary<string, string> dic = new Dictionary<string, string> ();
		dic.Add ("User-id", GlobalData.Get ().user_id);
		dic.Add ("User-uuid", GlobalData.Get ().uuid);
		dic.Add ("User-hash", GlobalData.Get ().uuid_check);

		UnityEngine.Debug.Log ("user_id = " + GlobalData.Get ().user_id);

		// コイン数
		SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.USER_COIN), dic,
			(txt)=>{LoadUserData2(txt);},
			null);

		// スタミナ確認
		SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.USER_HEAL), dic,
			(txt)=>{LoadUserData8(txt);},
			null);
	}

	/// <summary>
	/// Applies the USER_OWN response. JSONObject.ToString returns string fields with their
	/// surrounding quotes, hence the Replace calls. isWait is cleared only after every field is
	/// stored and saved, so the polling coroutine resumes after the save.
	/// </summary>
	private static void LoadUserData1 (string txt)
	{
		JSONObject jsonObject = new JSONObject (txt);

		// A server user_id that differs from the stored one is treated as a newly created account.
		// The new id is adopted and written to the key store with the current uuid and hash, and
		// newUser is flagged.
		if (!GlobalData.Get ().user_id.Equals (jsonObject.GetField ("user_id").ToString ().Replace ("\"", string.Empty))) {
			// The change is logged only when an old id existed and the analytics object is
			// present.
			if (!GlobalData.Get ().user_id.Equals (string.Empty) && GlobalData.Get ().gaObj != null) {
				// ユーザーIDを修正した場合
				GlobalData.Get ().gaObj.LogEvent ("CreateNewUser", "UserIDExist", "Old : " + GlobalData.Get ().user_id + "  New : " + jsonObject.GetField ("user_id").ToString ().Replace ("\"", string.Empty), 0);
			}
			GlobalData.Get ().user_id = jsonObject.GetField ("user_id").ToString ().Replace ("\"", string.Empty);

			// キーストア
			JSONObject jObjUser = new JSONObject();
			jObjUser.AddField("userId", GlobalData.Get().user_id);
			jObjUser.AddField("uuid", GlobalData.Get().uuid);
			jObjUser.AddField("hash", GlobalData.Get().uuid_check);
			BindingKeyStore.BindSetKeyChainUser( jObjUser.ToString() );
			
			newUser = true;
			GlobalData.Get ().TakeOverNewUserDelete ();

			BindingMetaps.setUserProfile(BindingMetaps.PROFILE_KEY.USER_PROFILE_USER_ID, GlobalData.Get().user_id);
		}
		string newPass = jsonObject.GetField ("password").ToString ().Replace ("\"", string.Empty);
		GlobalData.Get ().password = newPass;

		// スタミナ
		SingletonMonoBehaviour<CalcStageCostPoint>.Instance.Init ();
		GlobalData.Get ().stage_cost_point = int.Parse (jsonObject.GetField ("stage_cost_point").ToString ());
		GlobalData.Get ().max_stage_cost_point = int.Parse (jsonObject.GetField ("max_stage_cost_point").ToString ());
		GlobalData.Get ().stage_cost_point_time = Util.JSONObjectToDateTime (jsonObject.GetField ("last_heal_time"));
		// サーバーとのズレを修正
		GlobalData.Get ().sub_server_time_span = Util.JSONObjectToDateTime (jsonObject.GetField ("now")).Subtract (System.DateTime.Now);

		// ドック解放数
		GlobalData.Get ().room_slot_num = int.Parse (jsonObject.GetField ("room_slot_num").ToString ());

		// ゲームスタート日時
		GlobalData.Get ().user_game_start_time = Util.JSONObjectToDateTime (jsonObject.GetField ("create_at"));

		int loginCount = int.Parse (jsonObject.GetField ("login_count").ToString ());
		// Gives the day index within the bonus cycle and the lap count. With LOGIN_BONUS_NUMBER 7
		// and login_count 23 that is day 2 and lap 3. With LOGIN_BONUS_RAP_MAX 3, the lap is
		// clamped to 2.
		GlobalData.Get ().login_bonus_date_id = loginCount % GlobalData.Get ().LOGIN_BONUS_NUMBER;
		int lap = loginCount / GlobalData.Get().LOGIN_BONUS_NUMBER;
		int lapMax = GlobalData.Get().LOGIN_BONUS_RAP_MAX;
		if( lap >= lapMax )
		{
			lap = lapMax - 1;
		}
		GlobalData.Get().login_bonus_lap = lap;

		// アプリバージョン確認
		string serverVer = jsonObject.GetField ("app_version").ToString ().Replace ("\"", string.Empty);
		string[] serverAryVer = serverVer.Split (new string[]{ "." }, System.StringSplitOptions.None);
		string[] appAryVer = GlobalData.Get ().app_version.Split (new string[]{ "." }, System.StringSplitOptions.None);
		// Compares major, then minor, then patch. App 1.2.9 against server 1.3.0 is older by minor
		// and opens the update modal, while 2.0.0 against 1.9.9 does not. Both strings need at
		// least three dot-separated numeric parts for the indexing and int.Parse to succeed.
		if (int.Parse (appAryVer [0]) < int.Parse (serverAryVer [0]) ||
			(int.Parse (appAryVer [0]) == int.Parse (serverAryVer [0]) && int.Parse (appAryVer [1]) < int.Parse (serverAryVer [1])) ||
			(int.Parse (appAryVer [0]) == int.Parse (serverAryVer [0]) && int.Parse (appAryVer [1]) == int.Parse (serverAryVer [1]) &&
				int.Parse (appAryVer [2]) < int.Parse (serverAryVer [2]))) {
			string message = "最新のアプリがあります。\n更新して再起動をお願いいたします。";

			// The store action is built once and reused for later update prompts.
			if (kc == null) {
				kc = () => {
					string storeUrl = UrlDefine.Get (UrlDefine.Kind.GOOGLE_PLAY_STORE);
					UnityEngine.Application.OpenURL (storeUrl);
				};
			}

			ModalShutDown.Open (message, kc);
			// Makes _ApiConnectUserData end with false right after this handler returns.
			isNewApp = true;
		}

		GlobalData.Get ().Save ();

		isWait = false;
	}

	/// <summary>
	/// Applies the coin response and item counts, clamping each to its GlobalData maximum, then
	/// saves and clears isWait.
	/// </summary>
	private static void LoadUserData2 (string txt)
	{
		JSONObject jsonObject = new JSONObject (txt);

		// ゲームコイン
		GlobalData.Get ().money = uint.Parse (jsonObject.GetField ("coin").ToString ());
		if (GlobalData.Get ().money > GlobalData.Get ().MONEY_MAX) {
			GlobalData.Get ().money = GlobalData.Get ().MONEY_MAX;
		}

		// ストアコイン
		GlobalData.Get ().store_coin = uint.Parse (jsonObject.GetField ("store_coin_pay").ToString ());
		GlobalData.Get ().store_coin_2 = uint.Parse (jsonObject.GetField ("store_coin_free").ToString ());

		// When getStoreCoin exceeds STORE_COIN_MAX, paid coin is kept up to the max and free coin
		// gets only the remainder. With max 1000 and paid 700, free becomes 300. With paid 1200,
		// paid becomes 1000 and free becomes 0.
		if (GlobalData.Get ().getStoreCoin () > (long)GlobalData.Get ().STORE_COIN_MAX) {
			if (GlobalData.Get ().store_coin > GlobalData.Get ().STORE_COIN_MAX) {
				GlobalData.Get ().store_coin = GlobalData.Get ().STORE_COIN_MAX;
				GlobalData.Get ().store_coin_2 = 0;
			} else {
				GlobalData.Get ().store_coin_2 = GlobalData.Get ().STORE_COIN_MAX - GlobalData.Get ().store_coin;
			}
		}

		// レアおでん
		GlobalData.Get ().rare_oden = int.Parse (jsonObject.GetField ("oden").ToString ());
		if (GlobalData.Get ().rare_oden >= GlobalData.Get ().ODEN_MAX) {
			GlobalData.Get ().rare_oden = GlobalData.Get ().ODEN_MAX;
		}

		// アイテム情報
		SetItemData (jsonObject.GetField ("item_data"));

		// イベントP
		if (jsonObject.HasField ("event_point")) {
			JSONObject event_point = jsonObject.GetField ("event_point");
			// Event points are read only when the array is non-empty and its first entry has at
			// least two fields. Each entry overwrites or adds its event's points, capped at
			// EVENT_POINT_MAX.
			if (event_point.Count () >= 1 && event_point [0].Count () >= 2) {
				for (int i = 0; i < event_point.Count (); i++) {
					int eventId = int.Parse (event_point [i].GetField ("event_id").ToString ());
					uint point = uint.Parse (event_point [i].GetField ("event_point").ToString ());
					if (point > GlobalData.Get ().EVENT_POINT_MAX) {
						point = GlobalData.Get ().EVENT_POINT_MAX;
					}
					if (GlobalData.Get ().event_point.ContainsKey (eventId)) {
						GlobalData.Get ().event_point [eventId] = point;
					} else {
						GlobalData.Get ().event_point.Add (eventId, point);
					}
				}
			}
		}


		GlobalData.Get ().Save ();

		isWait = false;
	}

	/// <summary>
	/// The unit list feeds both SetUnitData and SetGetID, then the presets are loaded; the method
	/// saves and clears isWait.
	/// </summary>
	static public void LoadUserData3 (string txt)
	{
		JSONObject jsonObject = new JSONObject (txt);

		// ユニット情報
		SetUnitData (jsonObject.GetField ("unit_data"));
		SetGetID (jsonObject.GetField ("unit_data"));

		// プリセット情報
		SetSortieData (jsonObject.GetField ("sortie_data"));
		
		GlobalData.Get ().Save ();

		isWait = false;
	}

	private static void LoadUserData4 (string txt)
	{
		JSONObject jsonObject = new JSONObject (txt);

		SetStageProgress (jsonObject.GetField ("stage_progress"));
		if (jsonObject.HasField ("event_progress")) {
			// Kept as raw JSON text: it is not parsed here but passed through connectCallback.
			eventProgress = jsonObject.GetField ("event_progress").ToString ();
		}

		GlobalData.Get ().Save ();

		isWait = false;
	}

	private static void LoadUserData5 (string txt)
	{
		JSONObject jsonObject = new JSONObject (txt);

		SetBaseData (jsonObject.GetField ("base_data"));

		GlobalData.Get ().Save ();

		isWait = false;
	}

	private static void LoadUserData6 (string txt)
	{
		JSONObject jsonObject = new JSONObject (txt);

		SetPopularity (jsonObject.GetField ("popular_unit"));

		GlobalData.Get ().Save ();

		isWait = false;
	}

	private static void LoadUserUnitVoice (string iText)
	{
		UserUnitVoices.GetInstance ().LoadUserUnitVoice (iText);
		isWait = false;
	}

	private static void LoadUserData7 (string txt)
	{
		isWait = false;
	}

	/// <summary>
	/// Updates stamina from the heal response and refreshes its display; it does not change isWait.
	/// </summary>
	private static void LoadUserData8 (string txt)
	{
		JSONObject jsonObject = new JSONObject (txt);

		// スタミナ
		GlobalData.Get ().stage_cost_point = int.Parse (jsonObject.GetField ("stage_cost_point").ToString ());
		GlobalData.Get ().stage_cost_point_time = Util.JSONObjectToDateTime (jsonObject.GetField ("last_heal_time"));

		CalcStageCostPoint.Instance.SetText ();
	}

	private static void LoadActhiveBuffItem (string txt)
	{
		GlobalData.Get ().LoadActhiveBuffItem (txt);
		isWait = false;
	}

	private static void LoadUserNowDispatch (string txt)
	{
		DispatchUserNowData.GetInstance ().LoadFromJson (txt);
		isWait = false;
	}

	// 人気取得
	static private void SetPopularity (JSONObject j)
	{
		// Entries lacking user_id are skipped. unit_id and kind are 1-based, so kind 1 updates
		// unit_data and kind 2 updates rare_unit_data, and ids beyond either list are ignored.
		for (int i = 0; i < j.Count (); i++) {
			if (!j [i].keys.Contains ("user_id")) {
				continue;
			}

			int unitId = int.Parse (j [i].GetField ("unit_id").ToString ()) - 1;
			int kind = int.Parse (j [i].GetField ("kind").ToString ()) - 1;
			int counter = int.Parse (j [i].GetField ("counter").ToString ());

			if (kind == 0) {
				if (GlobalData.Get ().unit_data.Count <= unitId) {
					continue;
				}
				GlobalData.Get ().unit_data [unitId].popularity = counter;
			} else if (kind == 1) {
				if (GlobalData.Get ().rare_unit_data.Count <= unitId) {
					continue;
				}
				GlobalData.Get ().rare_unit_data [unitId].popularity = counter;
			}
		}
	}

	// ガチャID取得
	static private void SetGetID (JSONObject j)
	{
		// Entries without id are skipped. Each remaining entry stores its get_id by kind after the
		// 1-based unit_id and kind are converted.
		for (int i = 0; i < j.Count (); i++) {
			if (!j [i].keys.Contains ("id")) {
				continue;
			}

			int unitId = int.Parse (j [i].GetField ("unit_id").ToString ()) - 1;
			long id = long.Parse (j [i].GetField ("id").ToString ());
			int kind = int.Parse (j [i].GetField ("kind").ToString ()) - 1;

			if (kind == (int)GlobalData.UnitIndex.NORMAL) {
				GlobalData.Get ().unit_data [unitId].get_id = id;
			} else if (kind == (int)GlobalData.UnitIndex.RARE) {
				GlobalData.Get ().rare_unit_data [unitId].get_id = id;
			}
		}
	}

	// ユニット情報取得
	static public void SetUnitData (JSONObject j)
	{
		// Collects the 0-based ids opened per kind, so the loops after updateHash can close every
		// unit the response omitted. The response is thus taken as the full list of owned units.
		Dictionary<int,List<int>> openUnitIds = new Dictionary<int, List<int>> ();
		for (int i = 0; i < j.Count (); i++) {
			if (!j [i].keys.Contains ("unit_id")) {
				continue;
			}

			int unitId = int.Parse (j [i].GetField ("unit_id").ToString ()) - 1;
			int kind = int.Parse (j [i].GetField ("kind").ToString ()) - 1;
			int level = int.Parse (j [i].GetField ("level").ToString ());
			int overLimit = int.Parse (j [i].GetField ("over_limit").ToString ());

			UnitData unitData = GlobalData.Get ().GetUnitData (unitId, kind);
			// setExceedLevel derives the max level from over_limit before setData stores it.
			int maxLevel = unitData.setExceedLevel (overLimit, false);

			// The server kind is 1-based; after the -1 it is matched against GlobalData.UnitIndex
			// to pick the normal or rare arrays.
			if (kind == (int)GlobalData.UnitIndex.NORMAL) {
				GlobalData.Get ().unit_open_flag [unitId] = 1;
				GlobalData.Get ().unit_level [unitId] = level;
				GlobalData.Get ().unit_max_level [unitId] = maxLevel;

				GlobalData.Get ().unit_data [unitId].setData (unitId, 0, level, maxLevel, false);

				GlobalData.Get ().unit_data [unitId].setOpenFlag (true);
			} else if (kind == (int)GlobalData.UnitIndex.RARE) {
				GlobalData.Get ().ex_unit_open_flag [unitId] = 1;
				GlobalData.Get ().ex_unit_level [unitId] = level;
				GlobalData.Get ().ex_unit_max_level [unitId] = maxLevel;

				GlobalData.Get ().rare_unit_data [unitId].setData (unitId, 1, level, maxLevel, false);

				GlobalData.Get ().rare_unit_data [unitId].setOpenFlag (true);
			}

			if (openUnitIds.ContainsKey (kind)) {
				openUnitIds [kind].Add (unitId);
			} else {
				List<int> list = new List<int> ();
				list.Add (unitId);
				openUnitIds.Add (kind, list);
			}
		}

		UnitData.updateHash ();

		// Closes normal units 0 to NORMAL_UNIT_NUMBER-1 that are absent from the response. With 5
		// units and ids 0 and 3 returned, units 1, 2 and 4 are closed.
		int cnt = GlobalData.Get ().NORMAL_UNIT_NUMBER;
		for (int i = 0; i < cnt; i++) {
			if (openUnitIds.ContainsKey ((int)GlobalData.UnitIndex.NORMAL) && openUnitIds [(int)GlobalData.UnitIndex.NORMAL].Contains (i)) {
				continue;
			}
			GlobalData.Get ().unit_open_flag [i] = 0;
			GlobalData.Get ().unit_data [i].setOpenFlag (false);
		}

		cnt = GlobalData.Get ().RARE_UNIT_NUMBER;
		for (int i = 0; i < cnt; i++) {
			var unitData = GlobalData.Get ().GetUnitData (i, 1);
			if (openUnitIds.ContainsKey ((int)GlobalData.UnitIndex.RARE) && openUnitIds [(int)GlobalData.UnitIndex.RARE].Contains (i)) {
				continue;
			}
			GlobalData.Get ().ex_unit_open_flag [i] = 0;
			GlobalData.Get ().rare_unit_data [i].setOpenFlag (false);
		}
	}

	// アイテム情報取得
	static private void SetItemData (JSONObject j)
	{
		// Maps item_category to amount. Entries with fewer than two fields are skipped, and a
		// repeated category makes Dictionary.Add throw.
		Dictionary<int, int> itemCounts = new Dictionary<int, int> ();
		for (int i = 0; i < j.Count (); i++) {
			if (j [i].Count () < 2) {
				continue;
			}

			int itemId = int.Parse (j [i].GetField ("item_category").ToString ());
			int have = int.Parse (j [i].GetField ("amount").ToString ());
			itemCounts.Add (itemId, have);
		}

		// Fills two id ranges: with USE_ITEM_HAVE_NUMBER 5 they are 1001 to 1005 here and 1900 to
		// 1905 below. Every id in a range is written: missing ones become 0 and larger counts are
		// capped at ITEM_HAVE_MAX.
		int endId = GlobalData.Get ().USE_ITEM_HAVE_NUMBER + 1000 + 1;
		for (int i = 1001; i < endId; i++) {
			if (itemCounts.ContainsKey (i)) {
				if (itemCounts [i] <= GlobalData.Get ().ITEM_HAVE_MAX) {
					GlobalData.Get ().use_item_have_number [i] = itemCounts [i];
				} else {
					GlobalData.Get ().use_item_have_number [i] = GlobalData.Get ().ITEM_HAVE_MAX;
				}
			} else {
				GlobalData.Get ().use_item_have_number [i] = 0;
			}
		}

		endId = GlobalData.Get ().USE_ITEM_HAVE_NUMBER + 1900 + 1;
		for (int i = 1900; i < endId; i++) {
			if (itemCounts.ContainsKey (i)) {
				if (itemCounts [i] <= GlobalData.Get ().ITEM_HAVE_MAX) {
					GlobalData.Get ().use_item_have_number [i] = itemCounts [i];
				} else {
					GlobalData.Get ().use_item_have_number [i] = GlobalData.Get ().ITEM_HAVE_MAX;
				}
			} else {
				GlobalData.Get ().use_item_have_number [i] = 0;
			}
		}
	}

	// ステージ情報取得
	static private void SetStageProgress (JSONObject j)
	{
		UnityEngine.Debug.Log ("SetStageProgress : " + j.print ());
		// Nothing changes when the array is empty or its first entry has fewer than two fields.
		if (j.Count () < 1 || j [0].Count () < 2) {
			return;
		}

		// For chapter slots past the response, the previous chapter's clear flag is reset. With 3
		// entries and CHAPTER_NUMBER 5, flags 2 and 3 become 0. SetChapterProgress marks chapter
		// N-1 cleared when chapter N appears, so a chapter counts as cleared once the next one has
		// progress. The reset uses the loop index, while SetChapterProgress uses each entry's own
		// chapter_id.
		for (int i = 0; i < GlobalData.Get ().CHAPTER_NUMBER; i++) {
			if (j.Count () <= i) {
				if (i > 0) {
					GlobalData.Get ().chapter_clear_flag [i - 1] = 0;
				}
			} else {
				SetChapterProgress (j [i], false);
			}
		}
		GlobalData.Get ().restoreTutorialFlag ();
	}

	// ステージ情報取得
	static private void SetEventProgress (JSONObject j)
	{
		UnityEngine.Debug.Log ("SetEventProgress : " + j.print ());
		// Uses the same guard as SetStageProgress; each entry is written into event_stage_data
		// under its event_id.
		if (j.Count () < 1 || j [0].Count () < 2) {
			return;
		}

		for (int i = 0; i < j.Count (); i++) {
			SetChapterProgress (j [i], true);
		}
	}

	static private void SetChapterProgress (JSONObject chapter, bool isEvent = false)
	{
		// event_id and chapter_id are 1-based, so an event_id of 0 becomes -1 and marks a normal
		// chapter.
		int eventId = int.Parse (chapter.GetField ("event_id").ToString ()) - 1;
		int chapterId = int.Parse (chapter.GetField ("chapter_id").ToString ()) - 1;
		int stageId = int.Parse (chapter.GetField ("stage_id").ToString ());
		// fastest_clear_time arrives as JSON inside a string. Removing the backslashes and the
		// first and last characters (the quotes) leaves text that is parsed again.
		string fastestClearTimeText = chapter.GetField ("fastest_clear_time").ToString ().Replace ("\\", string.Empty);

		fastestClearTimeText = fastestClearTimeText.Remove (fastestClearTimeText.Length - 1);
		fastestClearTimeText = fastestClearTimeText.Remove (0, 1);
		JSONObject fastestClearTime = new JSONObject (fastestClearTimeText);

		// 通常ステージがクリア状態ならクリアフラグを立てる
		if (eventId < 0 && chapterId > 0 && chapterId < GlobalData.Get ().chapter_clear_flag.Count) {
			GlobalData.Get ().chapter_clear_flag [chapterId - 1] = 1;
		}

		// A fresh chapter is used when no stored one exists for this id.
		GlobalData.Chapter chapterInfo = new GlobalData.Chapter ();
		chapterInfo.Init (0);
		int count = 0;
		if (isEvent) {
			if (GlobalData.Get ().event_stage_data.ContainsKey (eventId)) {
				chapterInfo = GlobalData.Get ().event_stage_data [eventId];
			}
			count = EventStageMapData.LengthByEventId (eventId);
		} else {
			if (chapterId < GlobalData.Get ().chapter_data.Count) {
				chapterInfo = GlobalData.Get ().chapter_data [chapterId];
			}
			// The last chapter has STAGE_NUMBER stages and every other chapter has STAGE_MAX.
			count = (chapterId != GlobalData.Get().CHAPTER_NUMBER - 1) ? GlobalData.Get().STAGE_MAX : GlobalData.Get().STAGE_NUMBER;
		}

		// stageId is the 0-based current stage. With stageId 3, stages 0 to 2 are open and
		// cleared, and stage 3 is open with no clears and becomes last_play_stage_id. Stages 4
		// onward are locked with their counters and times zeroed.
		for (int i = 0; i < count; i++) {
			if (stageId == i) {
				chapterInfo.stage_open_flag [i] = 1;
				chapterInfo.stage_clear_counter [i] = 0;
				chapterInfo.stage_clear_time [i] = 0;
				chapterInfo.last_play_stage_id = i;
			} else if (stageId < i) {
				chapterInfo.stage_open_flag [i] = 0;
				chapterInfo.stage_clear_time [i] = 0;
				chapterInfo.stage_clear_counter [i] = 0;
			} else {
				// An existing clear count is kept; only a zero is raised to 1.
				if (chapterInfo.stage_clear_counter [i] == 0) {
					chapterInfo.stage_clear_counter [i] = 1;
				}
				chapterInfo.stage_open_flag [i] = 1;
				// クリア時間（配列になっています）
				// { "2": 2088}, { "3": 1360 }
				string key = (i + 1).ToString ();
				// Clear-time keys are 1-based stage numbers, so stage index 1 looks up key 2. A
				// stage with no key keeps its old time, and a value that fails to parse is
				// ignored.
				JSONObject clearTime = null;
				for (int j = 0; j < fastestClearTime.Count (); ++j) {
					if (fastestClearTime [j].HasField (key)) {
						clearTime = fastestClearTime [j];
						break;
					}
				}
				if (clearTime == null)
					continue;
				int time;
				if (int.TryParse (clearTime.GetField (key).ToString (), out time)) {
					chapterInfo.stage_clear_time [i] = time;
				}
			}
		}
		if (isEvent) {
			GlobalData.Get ().event_stage_data [eventId] = chapterInfo;
		} else {
			GlobalData.Get ().chapter_data [chapterId] = chapterInfo;
		}
		// clear_chapter only rises: it becomes chapterId+1 when isAllStageClear reports this
		// chapter complete.
		if (chapterId + 1 > GlobalData.Get ().clear_chapter && GlobalData.Get ().isAllStageClear (chapterId, false)) {
			GlobalData.Get ().clear_chapter = chapterId + 1;
		}
	}

	// 出撃情報取得
	static private void SetSortieData (JSONObject j)
	{
		// Skipped when the array is empty or its first entry has fewer than two fields, which
		// leaves the existing decks unchanged.
		if (j.Count () < 1 || j [0].Count () < 2) {
			return;
		}

		SortieDeckContainer container = new SortieDeckContainer ();
		// At most SORTIE_MAX decks are read. sortie_unit is a JSON string, decoded the same way as
		// fastest_clear_time.
		for (int i = 0; i < j.list.Count && i < GlobalData.Get ().SORTIE_MAX; i++) {
			JSONObject tj = j [i];
			string text = tj.GetField ("sortie_unit").ToString ().Replace ("\\", string.Empty);
			text = text.Remove (text.Length - 1, 1);
			text = text.Remove (0, 1);
			JSONObject uj = new JSONObject (text);

			SortieDeck tmp = new SortieDeck ();
			tmp.team_id = int.Parse (tj.GetField ("team_id").ToString ());
			tmp.main_flag = int.Parse (tj.GetField ("main_flag").ToString ());
			// Slots past the listed units get -1 for both id and kind; listed units are converted
			// from 1-based.
			for (int k = 0; k < GlobalData.Get ().SORTIE_UNIT_MAX; k++) {
				if (uj.Count () <= k) {
					tmp.sortie_unit_id [k] = -1;
					tmp.sortie_unit_kind [k] = -1;
				} else {
					JSONObject ttuj = uj [k];		// team test unit json
					tmp.sortie_unit_id [k] = int.Parse (ttuj.GetField ("unit_id").ToString ()) - 1;
					tmp.sortie_unit_kind [k] = int.Parse (ttuj.GetField ("kind").ToString ()) - 1;
				}
			}

			container.sortie_decks.Add (tmp);
		}

		// The built container replaces the deck data through SetSortieDeckData.
		GlobalData.Get ().SetSortieDeckData (container);
	}

	static public void AddSortieData (JSONObject j)
	{
		// Only the first entry is read, and it is added through AddSortieDeckData instead of
		// replacing the decks.
		if (j.Count () < 1) {
			return;
		}

		JSONObject tj = j [0];
		SortieDeckContainer container = new SortieDeckContainer ();
		{
			string text = tj.GetField ("sortie_unit").ToString ().Replace ("\\", string.Empty);
			text = text.Remove (text.Length - 1, 1);
			text = text.Remove (0, 1);
			JSONObject uj = new JSONObject (text);

			SortieDeck tmp = new SortieDeck ();
			tmp.team_id = int.Parse (tj.GetField ("team_id").ToString ());
			tmp.main_flag = int.Parse (tj.GetField ("main_flag").ToString ());
			for (int k = 0; k < GlobalData.Get ().SORTIE_UNIT_MAX; k++) {
				if (uj.Count () <= k) {
					tmp.sortie_unit_id [k] = -1;
					tmp.sortie_unit_kind [k] = -1;
				} else {
					JSONObject ttuj = uj [k];		// team test unit json
					tmp.sortie_unit_id [k] = int.Parse (ttuj.GetField ("unit_id").ToString ()) - 1;
					tmp.sortie_unit_kind [k] = int.Parse (ttuj.GetField ("kind").ToString ()) - 1;
				}
			}

			container.sortie_decks.Add (tmp);
		}

		GlobalData.Get ().AddSortieDeckData (container);
	}

	static public void SetRoomTeamData (JSONObject j)
	{
		// j is a single object whose members field holds the team as a JSON string. An empty
		// object yields a new SortieDeck sized room_slot_max with no slots filled here.
		int testUnitMax = GlobalData.Get ().room_slot_max;
		if (j.Count () < 1) {
			GlobalData.Get ().SetRoomDeckData (new SortieDeck (testUnitMax));
			return;
		}

		string text = j.GetField ("members").ToString ().Replace ("\\", string.Empty);
		text = text.Remove (text.Length - 1, 1);
		text = text.Remove (0, 1);
		JSONObject tj = new JSONObject (text);

		SortieDeck tmp = new SortieDeck (testUnitMax);

		// Fills room_slot_max slots, with -1 id and kind where members runs out.
		for (int k = 0; k < testUnitMax; k++) {
			if (tj.Count () <= k) {
				tmp.sortie_unit_id [k] = -1;
				tmp.sortie_unit_kind [k] = -1;
			} else {
				JSONObject ttuj = tj [k];		// team test unit json
				tmp.sortie_unit_id [k] = int.Parse (ttuj.GetField ("unit_id").ToString ()) - 1;
				tmp.sortie_unit_kind [k] = int.Parse (ttuj.GetField ("kind").ToString ()) - 1;
			}
		}

		GlobalData.Get ().SetRoomDeckData (tmp);
	}

	// ベース情報取得
	static private void SetBaseData (JSONObject j)
	{
		if (j.Count () < 1 || j [0].Count () < 2) {
			return;
		}

		JSONObject tj = j [0];

		// Only the first entry is read, and the base_lv indices do not follow field order: 0
		// attack, 1 range, 2 charge time, 3 hp, 4 product speed, 5 cost point speed, 6 cost point
		// size.
		GlobalData.Get ().base_lv [0] = int.Parse (tj.GetField ("bom_attack_lv").ToString ());
		GlobalData.Get ().base_lv [2] = int.Parse (tj.GetField ("bom_charge_time_lv").ToString ());

		GlobalData.Get ().base_lv [1] = int.Parse (tj.GetField ("bom_range_lv").ToString ());
		GlobalData.Get ().base_lv [3] = int.Parse (tj.GetField ("hp_lv").ToString ());

		GlobalData.Get ().base_lv [4] = int.Parse (tj.GetField ("product_speed_lv").ToString ());
		GlobalData.Get ().base_lv [5] = int.Parse (tj.GetField ("cost_point_speed_lv").ToString ());
		GlobalData.Get ().base_lv [6] = int.Parse (tj.GetField ("cost_point_size_lv").ToString ());
	}
}
