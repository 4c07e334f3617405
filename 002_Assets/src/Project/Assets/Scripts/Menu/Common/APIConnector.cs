/*
 * Runs the game's HTTP API calls one at a time from a persistent singleton. Callers enqueue a URL,
 * optional POST fields and callbacks with WWW, and Update starts the head of the queue through Get
 * or Post. Result then times the request out, reports a transport failure, or passes the body
 * through ErrorCheck before calling the success callback. Four parallel lists hold the queue, and
 * index 0 is always the active request. ClearConnect pops that entry and makes a new nonce. Retry,
 * pause and error-dialog state is shared through pauseConnect, retryCount and www, and the modal
 * callbacks either release or dequeue the stalled head request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class APIConnector : SingletonMonoBehaviour<APIConnector>
{
    /// <summary>
    /// Prefab instantiated by ShowLoadingPanel as the on-screen loading indicator.
    /// </summary>
    public GameObject waitObj = null;

	/// <summary>
	/// urls, success, failed and dic are parallel queues: entry i in each belongs to the same
	/// request, so they are only added to together (WWW) and removed from together (ClearConnect).
	/// </summary>
	List<string> urls = new List<string>();
	List<System.Action<string>> success = new List<System.Action<string>>();
	List<System.Action<string>> failed = new List<System.Action<string>>();
	List<Dictionary<string,string>> dic = new List<Dictionary<string,string>>();
	/// <summary>
	/// True from Connect until Result or ErrorCheck settles the head request.
	/// </summary>
	bool connecting = false;
	public bool nowConnecting { get { return connecting; } }

	/// <summary>
	/// Seconds Update waits on one request before Result treats it as timed out.
	/// </summary>
	public float	timeOutInterval = 20.0f;
	float			timeCounter = 0;
	/// <summary>
	/// Set when the last settled request ended in a transport or server error; WWW clears it on
	/// each new enqueue.
	/// </summary>
	bool			mOnErrorFlag = false;
	WWW				_www = null;
	/// <summary>
	/// Assigning here disposes the request being replaced, so setting www to null both cancels the
	/// running request and makes Update send the head entry again.
	/// </summary>
	WWW				www {
		get { return _www; }
		set {
			if(_www != null) {
				_www.Dispose();
			}
			_www = value;
		}
	}
	/// <summary>
	/// Counts consecutive failures; above 5, the error handlers open the shutdown dialog instead of
	/// offering a retry.
	/// </summary>
	int				retryCount = 0;
	/// <summary>
	/// Sent as the nonce header; ResetNonce replaces it after each settled request.
	/// </summary>
	string nonce = string.Empty;
	/// <summary>
	/// Records whether a loading panel is already showing, so none is added and Connect can adopt
	/// one that already exists.
	/// </summary>
	bool viewLoadingObj = false;
	string loadObjName = "NowLoadingPanel";
	/// <summary>
	/// While true, Update does nothing and Get/Post hold back their result; the error dialogs set
	/// it and their buttons or ClearConnect release it.
	/// </summary>
	bool pauseConnect = false;
	/// <summary>
	/// Per-code callbacks registered with SetErrorAction; ErrorCheck runs them ahead of every
	/// built-in error handling.
	/// </summary>
	Dictionary<int, Action> errorActionDic = new Dictionary<int, Action>();
	public enum eErrorCode : int
	{
		USER_BAN						= 403,		// BAN
		USER_NOT_FOUND					= 404,		// ユーザー未登録
		USER_ID_MISMATCH				= 409,		// ID不一致
		SERVER_MAINTENANCE				= 503,		// サーバーメンテナンス
		DB_MAINTENANCE					= 510,		// DBメンテナンス

		USER_DATA_MISMATCH				= 6000,		// ユーザーデータ不一致(過去パーティかブッキング本体API)

		GACHA_LIMIT						= 6601,		// ガチャ

		GACHA_CLOSE						= 6665,		// ガチャ
		EVENT_CLOSE						= 6666,		// イベント

		BATTLE_IRREGAL_END				= 7000,		// バトルデータ不整合

		RECEIPT_DEPLICATION				= 9000,		// 購入重複エラー
		RECEIPT_BIT						= 9002,		// 購入ビットエラー
		RECEIPT_FORM						= 21002,		// 購入レシートビットエラー

		USER_TAKE_OVER					= 10010,	// 引き継ぎによるユーザー登録解除
		TAKE_OVER_DONE					= 10011,	// 既に引き継ぎ済例
		TAKE_OVER_BAN					= 10012,	// 引き継ぎ失敗BAN予備軍
		TAKE_OVER_LOCK					= 10013,	// 未引き継ぎユーザー
		TAKE_OVER_MISS_LIMIT			= 10015,	// 引き継ぎ限度回数オーバー

		ODEN_SHOP_GOODS					= 51404,	// おでんショップ -> 商材取得失敗
		ODEN_SHOP_ITEM					= 52404,	// おでんショップ -> 商品取得失敗
		ODEN_SHOP_SALES_PERIOD			= 50503,	// おでんショップ -> 販売期間終了
        DISPATCH_COMMON = 80001,
        DISPATCH_DATE = 80002,

		COMMON							= 100500,	// エラー
		COMMON_BACK_TITLE				= 100501,	// エラ->タイトルへ
	}

	/// <summary>
	/// Keeps only the first instance across scene loads and seeds the first nonce.
	/// </summary>
	public void Awake()
	{
		if(this != APIConnector.Instance) {
			Destroy(this.gameObject);
			return;
		}
		
		DontDestroyOnLoad(this.gameObject);
		ResetNonce();
	}
	
	/// <summary>
	/// Drives the queue each frame: it either watches the active request or, when none is running,
	/// starts the next queued one.
	/// </summary>
	void Update()
	{
		if(pauseConnect == true) return;
		
		if(www != null) {
			timeCounter += Time.deltaTime;
			// After one second of waiting, shows the loading panel unless one is already up or a
			// "WaitingBord" object is present.
			if(timeCounter >= 1f && viewLoadingObj == false && GameObject.Find("WaitingBord") == null) {
				ShowLoadingPanel();
			}

			// Example: with timeOutInterval 20, Result runs on the first frame timeCounter reaches
			// 20 and takes its timeout branch, because that branch checks the same counter.
			if(timeCounter >= timeOutInterval) {
				Result();
				timeCounter = 0;
			}
		}else if(urls.Count > 0) {
			Connect();
		}
	}

	/// <summary>
	/// WWWが成功したかどうか.
	/// </summary>
	public bool GetErrorFlag()
	{
		return mOnErrorFlag;
	}


	/// <summary>
	/// 接続.
	/// </summary>
	public void WWW(string url, Dictionary<string, string> dic = null, System.Action<string> success = null, System.Action<string> failed = null)
	{
		// Queues a request; a null dic makes it a GET, otherwise its pairs are sent as POST form
		// fields. Nothing is sent until Update reaches this entry.
		mOnErrorFlag = false;
		urls.Add(url);
		this.dic.Add(dic);
		this.success.Add(success);
		this.failed.Add(failed);
		Debug.Log("WWW Connect Set : "+url);
	}
	/// <summary>
	/// Starts the head entry without removing it; it stays at index 0 until ClearConnect.
	/// </summary>
	private void Connect()
	{
		if(www != null) return;
		connecting = true;
		string url = urls[0];
		timeCounter = 0;
		if(dic[0] != null) {
			StartCoroutine( Post(url, dic[0]) );
		}else {
			StartCoroutine( Get(url) );
		}
		// If a loading panel already exists, treats it as this request's panel so Update does not
		// make a second one.
		if(GameObject.Find(loadObjName) != null) {
			viewLoadingObj = true;
		}else {
			viewLoadingObj = false;
		}
		Debug.Log("WWW Connect Start : "+url);
	}

	private IEnumerator Get(string url)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("User-id", GlobalData.Get().user_id);
		headers.Add("User-uuid", GlobalData.Get().uuid);
		headers.Add("User-hash", GlobalData.Get().uuid_check);
		headers.Add("Device-type", GlobalData.Get().device_type.ToString());
		headers.Add("App-version", GlobalData.Get().app_version);
		headers.Add("nonce", nonce);
		
		www = new WWW(url, null, headers);
		// Keeps this coroutine's own request so it can tell later if www was replaced or cleared
		// meanwhile.
		WWW request = www;
		yield return www;
		
		// Normally skipped, because yield return www already waits for completion; the loop stops
		// early once an error string appears.
		while(www != null && !www.isDone) {
			if(string.IsNullOrEmpty(www.error) == false) break;
			Debug.Log("not is done! : "+www.error.ToString());
			yield return null;
		}
		// Holds the result back while a retry or error dialog is open.
		while(pauseConnect == true) {
			yield return null;
		}

		// If a timeout, retry or ClearConnect has replaced or dropped www, this coroutine is stale
		// and must not call Result a second time.
		if(www == null || www != request) yield break;

		Result();
	}
	/// <summary>
	/// Same flow as Get, except the fields go in a form body and are logged as "key:value" pairs
	/// with the trailing ", " trimmed.
	/// </summary>
	private IEnumerator Post(string url, Dictionary<string, string> dic)
	{
		WWWForm form = new WWWForm();
		string log = "";
		foreach(KeyValuePair<string, string> pair in dic) {
			form.AddField(pair.Key, pair.Value);
			log += pair.Key+":"+pair.Value+", ";
		}
		Debug.Log("WWW PostData : "+(log.Length >= 2 ? log.Remove(log.Length-2) : log));
		//headers
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("User-id", GlobalData.Get().user_id);
		headers.Add("User-uuid", GlobalData.Get().uuid);
		headers.Add("User-hash", GlobalData.Get().uuid_check);
		headers.Add("Device-type", GlobalData.Get().device_type.ToString());
		headers.Add("App-version", GlobalData.Get().app_version);
		headers.Add("nonce", nonce);
		// A user created after a take-over marks its USER_OWN call with a Re-create header;
		// SetNewUser sets the flag this reads.
		if((GlobalData.Get().IsTakeOverNewUser() && UrlDefine.Get(UrlDefine.Kind.USER_OWN) == url)) {
			headers.Add("Re-create", "1");
		}

		www = new WWW(url, form.data, headers);
		WWW request = www;
		
		yield return www;
		
		while(www != null && !www.isDone) {
			if(string.IsNullOrEmpty(www.error) == false) break;
			Debug.Log("not is done! : "+www.error.ToString());
			yield return null;
		}
		while(pauseConnect == true) {
			yield return null;
		}


		if(www == null || www != request) yield break;

		Result();
	}
	/// <summary>
	/// Settles the head request. Paths that open a retry dialog return without dequeuing, so the
	/// same entry is sent again once www is cleared; the other paths fall through to ClearConnect.
	/// </summary>
	private void Result()
	{
		string url = urls[0];
		// A null www or a full timeCounter both count as a timeout, which is how Update's timeout
		// call lands here.
		if(www == null || timeCounter >= timeOutInterval) {
			connecting = false;
			Debug.Log("WWW Connect TimeOut : "+url);
			// A failed callback takes over the timeout, and the entry is dropped below; with no
			// callback, the entry stays queued behind the timeout dialog.
			if(failed[0] != null){
				failed[0]("WWW Connect TimeOut : "+url);
			}else{
				TimeoutModalOpen( "TimeOut." );
				return;
			}
		}else if(string.IsNullOrEmpty(www.error)) {
			connecting = false;
			// A body containing "Error" is fully handled by ErrorCheck, including any dequeue, so
			// nothing more is done here.
			if(ErrorCheck(www.text) == false) {
				mOnErrorFlag = true;
				return;
			}
			Debug.Log ( "WWW Connect Success : "+ www.text );
			
			bool existUserData = false;
			var json = new JSONObject( www.text );
			JSONObject udata_update_json = null;
			JSONObject api_result_json = null;
			// When the body has udata_update or api_result, the user data is refreshed and success
			// gets only api_result (or the whole text if that field is missing); otherwise success
			// gets the raw body.
			if( json != null )
			{
				udata_update_json	= json.GetField( "udata_update" );
				api_result_json		= json.GetField( "api_result" );
				if( udata_update_json != null || api_result_json != null )
				{
					existUserData = true;
				}
			}
			
			if( existUserData )
			{
				GlobalData.Get().APIUpdateUserData( udata_update_json );
				
				if(success[0] != null){
					success[0]( api_result_json != null ? api_result_json.ToString() : www.text );
				}
			}
			else
			{
				if(success[0] != null){
					success[0]( www.text );
				}
			}
		}else{
			Debug.Log ( "WWW Connect Failed : "+ www.error );
			connecting = false;
			mOnErrorFlag = true;
			// Transport errors go to the failed callback and the entry is dropped; without a
			// callback, FailedModalOpen keeps the entry for a retry.
			if(failed[0] != null){
				failed[0](www.error);
			}else{
				FailedModalOpen( www.error );
				return;
			}
		}

		// Reset to new nonce. nonceはＷＷＷリクエストごとに更新する必要がある。(再送時も)
		ClearConnect(true);
		
		// Removes the loading panel only once the queue is empty, so it stays up across
		// back-to-back requests.
		if(urls.Count == 0) {
			GameObject loadPanel = GameObject.Find(loadObjName);
			if(loadPanel != null)
				Destroy(loadPanel);
			viewLoadingObj = false;
			connecting = false;
		}
	}

	/// <summary>
	/// Returns false when the body holds a server error, after handling it. The check is a plain
	/// substring match on "Error", and the numeric code is read from the JSON field of the same
	/// name.
	/// </summary>
	private bool ErrorCheck(string str) {
		if(str.Contains("Error")) {
			// Cancels the request and pauses the queue, so no resend happens while a dialog is
			// showing.
			www = null;
			timeCounter = 0;
			pauseConnect = true;
			retryCount++;

			var gameStrings = GameStrings.GetInstance();

			// Example: retryCount counts up 1 to 5 across errors whose dialogs call
			// ClearConnect(false); the sixth error makes it 6 and only the shutdown dialog opens,
			// with the queue left paused.
			if(retryCount > 5) {
				ModalShutDown.Open(gameStrings.GetString("SHUTDOWN_ERROR_CONNECTION"));
				return false;
			}

			JSONObject	json	= new JSONObject( str );

			int error = int.Parse(json.GetField("Error").ToString());
			Debug.LogError("WWW Connect Error : "+error);

			string errorMsgLog = "ErrorMsg : " + error + "  Url : " + urls[0];
			if( json.HasField( "Comment" ) == true ) {
				errorMsgLog = errorMsgLog + "  Msg : " + json.GetField("Comment").ToString().Replace("\"", string.Empty).Replace("\\", string.Empty);
			}

			if(GlobalData.Get().gaObj != null) GlobalData.Get().gaObj.LogEvent("ErrorOpen", "ResponseError", errorMsgLog, 1);


			// A registered callback wins over all built-in handling: the request is dropped and
			// the retry count reset before it runs.
			if(errorActionDic.ContainsKey(error)) {
				ClearConnect(true);
				if(errorActionDic[error] != null) errorActionDic[error]();
				return false;
			}

			if(error == (int)eErrorCode.COMMON){
				ModalMessage.Open( 
						json.GetField("Title").ToString().Replace("\"", string.Empty).Replace("\\", string.Empty),
						json.GetField("Comment").ToString().Replace("\"", string.Empty).Replace("\\", string.Empty),
						delegate{//ok
							// ClearConnect(false) drops the request but keeps retryCount, so
							// repeated errors of this kind still move toward the shutdown limit.
							ClearConnect(false);
						}
				);
				return false;
			}else if(error == (int)eErrorCode.COMMON_BACK_TITLE){
				ModalMessage.Open( 
						json.GetField("Title").ToString().Replace("\"", string.Empty).Replace("\\", string.Empty),
						json.GetField("Comment").ToString().Replace("\"", string.Empty).Replace("\\", string.Empty),
						delegate{//ok
							ClearConnect(false);
							SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
						}
				);
				return false;
			}else if(error == (int)eErrorCode.USER_TAKE_OVER) {
				// Drops the request before asking; yes runs SetNewUser, and no quits the
				// application.
				ClearConnect();
				ModalSelectYesNo.Open2( 
						gameStrings.GetString("ERROR_ALREADY_TAKEOVER_TITLE"),
						gameStrings.GetString("ERROR_ALREADY_TAKEOVER_MESSAGE", GlobalData.Get().user_id),
						delegate{//yes
							StartCoroutine(SetNewUser());
						},
						delegate{//no
							Application.Quit();
						},
						false
				);
				return false;
			}else if(error == (int)eErrorCode.USER_NOT_FOUND || error == (int)eErrorCode.USER_ID_MISMATCH) {
				ClearConnect();
				string addedErrorMsg = "\nエラーID = " + error;
				ModalSelectYesNo.Open2( 
										gameStrings.GetString("ERROR_USER_NOT_FOUND_TITLE"),
										gameStrings.GetString("ERROR_USER_NOT_FOUND_MESSAGE", GlobalData.Get().user_id) + addedErrorMsg,
											delegate{//yes
												StartCoroutine(SetNewUser());
											},
											delegate{//no
												Application.Quit();
											},
											false
				);
				return false;
			}else if(error == 10000 || error == (int)eErrorCode.USER_BAN) {
				ModalShutDown.Open(json.GetField("Comment").ToString().Replace("\"", string.Empty).Replace("\\n", "\n"));
			}else if(error == (int)eErrorCode.SERVER_MAINTENANCE || error == (int)eErrorCode.DB_MAINTENANCE) {
				// Drops the request at once; the maintenance dialog is given a null callback.
				ClearConnect(true);
				ModalMaintenance.Open(
						json.GetField("Comment_2").ToString().Replace("\"", string.Empty).Replace("\\", string.Empty),
						json.GetField("Comment").ToString().Replace("\"", string.Empty).Replace("\\", string.Empty),
						null
				);
				if(GlobalData.Get().gaObj != null) GlobalData.Get().gaObj.LogScreen("Maintenance");
			}else if(error == (int)eErrorCode.TAKE_OVER_LOCK
			      || error == (int)eErrorCode.TAKE_OVER_DONE
			      || error == (int)eErrorCode.TAKE_OVER_BAN
			      || error == (int)eErrorCode.TAKE_OVER_MISS_LIMIT) {
				ModalMessage.Open( gameStrings.GetString("ERROR_TAKEOVER_FUNCTION_TITLE"),
						json.GetField("Comment").ToString().Replace("\"", string.Empty).Replace("\\n", "\n"),
						delegate{//ok
							ClearConnect(true);
						}
				);
			}else if(error == (int)eErrorCode.USER_DATA_MISMATCH) {
				ModalMessage.Open( gameStrings.GetString("ERROR_HAVE_UPDATE_TITLE"),
						gameStrings.GetString("ERROR_HAVE_UPDATE_MESSAGE"),
						delegate{//ok
							ClearConnect(true);
							SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
						}
				);
			}else if(error == (int)eErrorCode.GACHA_LIMIT) {
				ModalMessage.Open( 	gameStrings.GetString("ERROR_DEFAULT_TITLE"),
									json.GetField("Comment").ToString().Replace("\"", string.Empty).Replace("\\", string.Empty),
									delegate{//ok
				ClearConnect(true);
				// After OK, queues a GET that refreshes gacha settings, limit settings and user
				// limits, then loads the Gacha scene; this object survives the scene load, so the
				// queued request still runs there.
				WWW(UrlDefine.Get(UrlDefine.Kind.GACHA_SETTING_USERDATA), null, delegate(string str2){
					var json2 = new JSONObject(str2);
					var param = json2.GetField("gacha_settings");
					if(param != null) {
						GachaData.Load(param);
					}
					param = json2.GetField("gacha_limit_settings");
					if(param != null) {
						GachaData.LoadLimitMaster(param);
					}
					param = json2.GetField("user_limit_datas");
					if(param != null) {
						GachaData.LoadLimitUser(param);
					}
				});
				SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Gacha");
									}
				);
			}else if(error == (int)eErrorCode.GACHA_CLOSE) {
				ModalMessage.Open( 	gameStrings.GetString("GACHA_CLOSED_TITLE"),
									gameStrings.GetString("GACHA_CLOSED_MESSAGE"),
									delegate{//ok
					ClearConnect(true);
					WWW(UrlDefine.Get(UrlDefine.Kind.GACHA_SETTING_USERDATA), null, delegate(string str2){
						var json2 = new JSONObject(str2);
						var param = json2.GetField("gacha_settings");
						if(param != null) {
							GachaData.Load(param);
						}
						param = json2.GetField("gacha_limit_settings");
						if(param != null) {
							GachaData.LoadLimitMaster(param);
						}
						param = json2.GetField("user_limit_datas");
						if(param != null) {
							GachaData.LoadLimitUser(param);
						}
					});
					SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Gacha");
					}
				);
			}else if(error == (int)eErrorCode.EVENT_CLOSE) {
				ModalMessage.Open(	gameStrings.GetString("EVENT_CLOSED_TITLE"),
									gameStrings.GetString("EVENT_CLOSED_MESSAGE"),
									delegate{//ok
					ClearConnect(true);
					GlobalData.Get().deleteInterruptData();
					SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
					}
				);
			}else if(error == (int)eErrorCode.RECEIPT_DEPLICATION
			      || error == (int)eErrorCode.RECEIPT_BIT
			      || error == (int)eErrorCode.RECEIPT_FORM) {
				// For a duplicate purchase the pending product is consumed; for all three receipt
				// errors the stored receipt data is deleted straight away, not after OK.
				if(error == (int)eErrorCode.RECEIPT_DEPLICATION) PurchaseManager.instance.ConsumeProduct();
				ModalMessage.Open( gameStrings.GetString("ERROR_DEFAULT_TITLE"),
						json.GetField("Comment").ToString().Replace("\"", string.Empty).Replace("\\", string.Empty) + UrlDefine.GetErrorText(urls[0], error),
						delegate{//ok
							ClearConnect(false);
						}
				);
				GlobalData.Get().deleteReceiptData();
			}else if(error == (int)eErrorCode.BATTLE_IRREGAL_END) {
				// No dialog: the request is dropped, interrupted-battle data cleared, and the game
				// returns to Title.
				ClearConnect(true);
				GlobalData.Get().deleteInterruptData();
				SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
			}else if(error == (int)eErrorCode.ODEN_SHOP_GOODS || error == (int)eErrorCode.ODEN_SHOP_ITEM) {
				ModalMessage.Open( gameStrings.GetString("ERROR_DEFAULT_TITLE"),
						json.GetField("Comment").ToString().Replace("\"", string.Empty).Replace("\\", string.Empty) + gameStrings.GetString("ERROR_SUGGEST_APPRETRY_TEXT") + UrlDefine.GetErrorText(urls[0], error),
						delegate{//ok
							ClearConnect(false);
						}
				);
			}else if(error == (int)eErrorCode.ODEN_SHOP_SALES_PERIOD) {
				ModalMessage.Open( gameStrings.GetString("ODEN_SHOP_ERROR_TITLE"),
						gameStrings.GetString("ODEN_SHOP_ERROR_LIMIT_TIME_OVER"),
						delegate{//ok
							ClearConnect(false);
						}
				);
			}else if(failed[0] != null) {
				failed[0](str);
				ClearConnect(false);
			}else{
				ModalMessage.Open( gameStrings.GetString("ERROR_DEFAULT_TITLE"),
						json.GetField("Comment").ToString().Replace("\"", string.Empty).Replace("\\", string.Empty) + gameStrings.GetString("ERROR_SUGGEST_APPRETRY_TEXT") + UrlDefine.GetErrorText(urls[0], error),
						delegate{//ok
							ClearConnect(false);
						}
				);
			}

			// Shared cleanup for every branch that did not return early; the dialogs opened above
			// decide later whether the head entry is dropped.
			GameObject loadPanel = GameObject.Find(loadObjName);
			if(loadPanel != null)
				Destroy(loadPanel);
			viewLoadingObj = false;
			connecting = false;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Handles a transport error with no failed callback. If a ModalMessage is already open it
	/// returns at once, leaving the head request in place.
	/// </summary>
	private void FailedModalOpen(string errorMsg)
	{
		if(GameObject.Find("ModalMessage") != null) return;

		Debug.Log("===Connection Failed!!===");
		
		retryCount++;

		if(GlobalData.Get().gaObj != null) GlobalData.Get().gaObj.LogEvent("ErrorOpen", "SessionFailed", "ErrorMsg : " + errorMsg + "  Url : " + urls[0], 1);
		
		timeCounter = 0;
		string url = urls[0];
		pauseConnect = true;

		var gameStrings = GameStrings.GetInstance();

		if(retryCount > 5) {
			ModalShutDown.Open(gameStrings.GetString("SHUTDOWN_ERROR_CONNECTION"));
			return;
		}
	    // URLs not listed for a yes/no retry just get a notice whose OK unpauses the queue; www is
	    // cleared unless the message is exactly "TimeOut.", so Update sends the same request
	    // again.
	    if(UrlDefine.IsRetryYesNo(url) == false) {
			ModalMessage.Open( 	gameStrings.GetString("ERROR_CONNECTION_FAILED"),
								gameStrings.GetString("ERROR_SUGGEST_CHECK_CONNECTION") + UrlDefine.GetErrorText(url, 0),
								delegate{ pauseConnect = false; }
			);
			if(errorMsg.Equals("TimeOut.")) {
			}else{
				www = null;
			}
		}else{
	        var modal = ModalSelectYesNo.Open2(	gameStrings.GetString("ERROR_CONNECTION_FAILED"),
												gameStrings.GetString("ERROR_CONFIRM_RETRY_YESNO") + UrlDefine.GetErrorText(url, 0));	
	        modal.yesAct = delegate{ 
									// Ignores taps during the close animation; otherwise it
									// unpauses and clears www, so Update resends the head request.
									if(modal.closeAnimationNow) return;
									pauseConnect = false; www = null; 
									modal.CloseAnimation();
	        						}; 
	        // Declining drops the request and returns to Title.
	        modal.noAct = delegate{ 
										ClearConnect();
										SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
	        						};
		}
	}

	/// <summary>
	/// Handles a timeout with no failed callback, using the same single-dialog guard and retry
	/// limit as FailedModalOpen.
	/// </summary>
	private void TimeoutModalOpen(string errorMsg)
	{
		if(GameObject.Find("ModalMessage") != null) return;

		Debug.Log("===Connection Timeout!!===");
		
		retryCount++;

		if(GlobalData.Get().gaObj != null) GlobalData.Get().gaObj.LogEvent("ErrorOpen", "TimeOut", "Url : " + urls[0], 1);
		
		timeCounter = 0;
		pauseConnect = true;

		var gameStrings = GameStrings.GetInstance();

		if(retryCount > 5) {
			ModalShutDown.Open(gameStrings.GetString("SHUTDOWN_ERROR_CONNECTION"));
			return;
		}
	    // With a negative api_timeout_interval, www is left in place, so after OK the same request
	    // keeps being waited on for another interval; otherwise www is cleared and the request is
	    // sent again.
	    if(GlobalData.Get().api_timeout_interval < 0) {
			ModalMessage.Open( 	gameStrings.GetString("CONNECTING_TITLE"),
							gameStrings.GetString("CONNECTING_MESSAGE"),
							delegate{ pauseConnect = false; }
			);
		} else {
			ModalMessage.Open( 	gameStrings.GetString("ERROR_CONNECTION_FAILED"),
								gameStrings.GetString("ERROR_SUGGEST_CHECK_CONNECTION") + "\nTimeOut.",
								delegate{ pauseConnect = false; }
			);
			www = null;
		}
	}

	private void ResetNonce()
	{
		// MD5 of the current game time plus CHECK_SALT; Time.time does not change within a frame,
		// so resets in the same frame give the same nonce.
		nonce = Util.Md5Sum(Time.time.ToString() + GlobalData.Get().CHECK_SALT);
	}

	/// <summary>
	/// Pops the head entry from all four queues, so the queue must not be empty. Pass false to keep
	/// retryCount for error paths that still count toward the shutdown limit.
	/// </summary>
	private void ClearConnect(bool clearRetryCount = true)
	{
		pauseConnect = false;
		timeCounter = 0;
		if(clearRetryCount) retryCount = 0;
		www = null;
		success.RemoveAt(0);
		failed.RemoveAt(0);
		dic.RemoveAt(0);
		urls.RemoveAt(0);
		ResetNonce();
	}

	public void ShowLoadingPanel()
	{
		// Naming the copy loadObjName is what lets Connect, Result and ErrorCheck find it and
		// destroy it later.
		if(viewLoadingObj) return;
		viewLoadingObj = true;
		GameObject obj = (GameObject)GameObject.Instantiate(waitObj);
		obj.name = loadObjName;
	}

	/// <summary>
	/// Adds or replaces the callback ErrorCheck runs for this code; a null callback still drops the
	/// request but runs nothing.
	/// </summary>
	public void SetErrorAction(eErrorCode code, Action callback)
	{
		int errorNum = (int)code;
		if(errorActionDic.ContainsKey(errorNum)) {
			errorActionDic[errorNum] = callback;
		}else{
			errorActionDic.Add(errorNum, callback);
		}
	}
	public void DeleteErrorAction(eErrorCode code)
	{
		int errorNum = (int)code;
		if(errorActionDic.ContainsKey(errorNum)) {
			errorActionDic.Remove(errorNum);
		}
	}

	/// <summary>
	/// 新規ユーザー作成
	/// </summary>
	private IEnumerator SetNewUser()
	{
		// Waits for the new user to be created, then saves the take-over flag that makes Post add
		// the Re-create header.
		yield return StartCoroutine(GlobalData.Get().CreateNewUser(this));
		GlobalData.Get().takeover_new_user = 1;
		GlobalData.Get().TakeOverNewUserSave();
	}

    /// <summary>
    /// Counts queued requests, including the one in flight.
    /// </summary>
    public int waitConnectCount { get { return urls.Count; } }
}
