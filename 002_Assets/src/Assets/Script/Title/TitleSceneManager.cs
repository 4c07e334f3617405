/*
 * Runs the title screen: splash and title animations first, then a state machine in Update that
 * moves on each frame according to mScene. The states run in this order: terms, start button,
 * maintenance check, app version check, master data version check, master and user data download,
 * the CheckEveryView loading coroutine, purchase restore, news, and finally the map change modal.
 * Most network steps call APIConnector.WWW with a success callback that clears the shared isWait
 * flag. The waiting code polls isWait and then tests the APIConnector error flag together with
 * mOnNetWorkError; any error returns to SCENE_START_OPEN so the player can tap start again.
 * TitleStartObject holds the scene objects and their animation coroutines, and Start drives them
 * before handing control to Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.adjust.sdk;

public class TitleSceneManager : MonoBehaviour {

	// シーン状態
	private const int SCENE_NONE = -1; 
	/// <summary>
	/// Each *_OPEN state does its work once in Update and then moves to its *_WAIT partner, which
	/// polls until that work finishes.
	/// </summary>
	private const int SCENE_TERMS_OPEN = 0;
	private const int SCENE_TERMS_WAIT = 1;
	private const int SCENE_NEWS_OPEN = 2;
	private const int SCENE_NEWS_WAIT = 3;
	private const int SCENE_START_OPEN = 4;
	private const int SCENE_START_WAIT = 5;
	private const int SCENE_RECEIPT_OPEN = 6;
	private const int SCENE_RECEIPT_WAIT = 7;
	private const int SCENE_MAINTENANCE_OPEN = 8;
	private const int SCENE_MAINTENANCE_WAIT = 9;
	private const int SCENE_MASTERVERSION_OPEN = 10;
	private const int SCENE_MASTERVERSION_WAIT = 11;
	private const int SCENE_NETWORK_OPEN = 12;
	private const int SCENE_NETWORK_WAIT = 13;
	/// <summary>
	/// Opens the map change modal once and then parks the machine in SCENE_NONE.
	/// </summary>
	private const int SCENE_CHANGE_SCENE = 14;
	/// <summary>
	/// The purchase states run in the order INIT, CHECK, WAIT. Each is bounded by timeOutInterval
	/// and ends in CheckNews.
	/// </summary>
	private const int SCENE_PURCHASE_INIT = 15;
	private const int SCENE_PURCHASE_WAIT = 16;
	private const int SCENE_PURCHASE_CHECK= 17;
	private const int SCENE_APP_VERSION_CHECK= 18;
	private const int SCENE_APP_VERSION_WAIT = 19;
	/// <summary>
	/// Update has an empty branch for this state, so the machine stops here for good once it is
	/// entered.
	/// </summary>
	private const int SCENE_NEW_APP_WAIT = 20;

	/// <summary>
	/// Seconds, measured as a running sum of Time.deltaTime. It bounds the manifest check in
	/// CheckEveryView and each purchase state.
	/// </summary>
	private const float timeOutInterval = 10.0f;

	/// <summary>
	/// Keys that SuccessLoginBonus reads from the login bonus response object.
	/// </summary>
	private static readonly string kLoginBonus = "loginbonus";
	private static readonly string kLoginBonusLap = "lap";
	private static readonly string kLoginBonusDay = "day";

	/// <summary>
	/// Keys read from the first element of the special login bonus array.
	/// </summary>
	private static readonly string kSpecialLoginBonus = "sp_loginbonus";
	private static readonly string kSpecialLoginBonusLogboId = "logbo_id";
	private static readonly string kSpecialLoginBonusMaxStep = "max_step";
	private static readonly string kSpecialLoginBonusStep = "step";

	[Serializable]
	public class TitleStartObject {
		/// <summary>
		/// FirstAnimationSequence shows these objects in turn. It only ever activates entry i+1, so
		/// entry 0 must already be active in the scene to be seen.
		/// </summary>
		public GameObject[] splashObjects;

		public GameObject leftObject;
		public GameObject rightObject;
		public GameObject logoObject;
		public GameObject startObject;
		public GameObject optionObject;
		public GameObject modelchangeObject;

		public Image bgImage;

		/// <summary>
		/// Swaps only the background sprite. Start calls it when its special-day check matches.
		/// </summary>
		public void ChangeBgApril(){
			//bgオブジェクトのスプライトを変更するだけ
			bgImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None,"title_bg_april","title_april2");
		}
		/// <summary>
		///  スプラッシュオブジェクト変更時間
		/// </summary>
		/// <returns>The animation sequence.</returns>
		public const int LOG_STATE_NONE		= -1;
		/// <summary>
		/// Per-object splash states. START waits and fades in, LOGO_01 swaps to the next object and
		/// fades out, LOGO_02 waits out the fade, and NONE ends the loop for that object.
		/// </summary>
		public const int LOG_STATE_START	= 0;
		public const int LOG_STATE_LOGO_01	= 1;
		public const int LOG_STATE_LOGO_02	= 2;
		/// <summary>
		/// Steps each splash object through the three states, checking once per frame. A mouse
		/// button press at any point ends the whole sequence.
		/// </summary>
		public IEnumerator FirstAnimationSequence(){
			//スプラッシュアニメーション
			int i = 0;
			// A single timer serves every object and every state. Each state change restarts it
			// with the next wait.
			WaitGameTimeObject wait = new WaitGameTimeObject();
			wait.startTime(1.5f);
			for (i=0; i < splashObjects.Length; i++) {
				int state = LOG_STATE_START;

				while (state != LOG_STATE_NONE) {
					// FadeOff clears any fade in progress, and yield break skips the remaining
					// splash objects, so Start goes straight on to the second sequence.
					if (Input.GetMouseButtonDown(0)) {
						FadeManager.Instance.FadeOff();
						yield break;
					}

					switch (state) {
					case LOG_STATE_START:
						if (wait.checkWaitTime()) {
							FadeManager.Instance.FadeIn(1.0f, false);
							wait.startTime(1.5f);
							state = LOG_STATE_LOGO_01;
						}
						break;
					case LOG_STATE_LOGO_01:
						if (wait.checkWaitTime()) {
							// The current object is hidden and the next one shown between FadeIn
							// and FadeOut. The last object gets a 1.0 s wait instead of 3.0 s
							// because nothing follows it.
							splashObjects [i].SetActive (false);
							if ((i + 1) < splashObjects.Length) {
								splashObjects [i + 1].SetActive (true);
								wait.startTime (3.0f);
							} else {
								wait.startTime (1.0f);
							}
							FadeManager.Instance.FadeOut (1.0f);
							state = LOG_STATE_LOGO_02;
						}
						break;
					case LOG_STATE_LOGO_02:
						if (wait.checkWaitTime()) {
							state = LOG_STATE_NONE;
						}
						break;
					}
					// Yielding once per frame means both the timer and the click test are checked
					// every frame.
					yield return null;
				}
			}
		}

		/// <summary>
		/// 	左右から画像がバンッで出てくる時間
		/// </summary>
		/// <returns>The animation sequence.</returns>
		public IEnumerator SecondAnimationSequence(MonoBehaviour mono){
			// On one fixed calendar day, the left, right and logo sprites are replaced from a
			// separate atlas before they are shown.
			DateTime time = DateTime.Now;
			if(time.Year == 2016 &&  time.Month == 4 && time.Day == 1) {
				leftObject.GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "title_picture_01", "title_april");
				rightObject.GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "title_picture_02", "title_april");
				logoObject.GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "game_title", "title_april");
			}
			// Splash objects can still be active here if FirstAnimationSequence was skipped or cut
			// short, so they are hidden explicitly.
			for (int i = 0; i < splashObjects.Length; i++)
			{
				splashObjects[i].SetActive(false);
			}
			leftObject.SetActive(true);
			rightObject.SetActive(true);
			// The sides slide with a bounce from their Init positions (-322 and 263) to 240 and
			// -250 over 1 s. The 1 s wait below matches these tweens.
			MyTween.Add(leftObject, 1.0f, 0.0f, MyTween.Loop.ONCE).Move2D(new Vector2(240, 0), new MyTween.Easing(MyTween.EaseBounceOut));
			MyTween.Add(rightObject, 1.0f, 0.0f, MyTween.Loop.ONCE).Move2D(new Vector2(-250, 0), new MyTween.Easing(MyTween.EaseBounceOut));

			// アニメ終了するまで待つ
			yield return new WaitForSeconds(1.0f);
			//logo表示
			logoObject.SetActive(true);
			// The logo scales from the 5x set in Init down to 1x with a bounce.
			MyTween.Add(logoObject, 1f, 0.0f, MyTween.Loop.ONCE).Scale(new UnityEngine.Vector3(1f, 1f), new MyTween.Easing(MyTween.EaseBounceOut));

			yield return new WaitForSeconds(0.5f);

			// Title BGM and the title call start after the logo has landed. The idle loop
			// animation starts half a second later.
			SoundManager.Instance.playBgm(14, 0.0f);
			SoundManager.Instance.PlayTitleCall();

			yield return new WaitForSeconds(0.5f);

			StartLoopAnimation(mono);
		}

		/// <summary>
		/// Special-day variant. It moves the start object down to (0,-200), hides the splash
		/// objects and starts the sounds, but slides nothing in and starts no loop animation.
		/// </summary>
		public IEnumerator SecondAnimationSequenceApril(MonoBehaviour mono){
			startObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-200);

			for (int i = 0; i < splashObjects.Length; i++)
			{
				splashObjects[i].SetActive(false);
			}

			SoundManager.Instance.playBgm(14, 0.0f);
			SoundManager.Instance.PlayTitleCall();

			yield return new WaitForSeconds(0.5f);
		}
			
		/// <summary>
		/// Each side ping-pongs 10 px beyond where the entry tween left it (240 to 250, -250 to
		/// -260). The logo coroutine runs on the passed MonoBehaviour because this class cannot
		/// host coroutines itself.
		/// </summary>
		public void StartLoopAnimation(MonoBehaviour mono){
			//左右の画像ちょっとだけ動かす
			MyTween.Add(leftObject, 1.0f, 0.0f, MyTween.Loop.PING_PONG_LOOP).Move2D(new Vector2(250, 0), MyTween.EaseLiner);
			MyTween.Add(rightObject,1.0f, 0.0f, MyTween.Loop.PING_PONG_LOOP).Move2D(new Vector2(-260, 0), MyTween.EaseLiner);

			//立絵実体化コルーチン
			mono.StartCoroutine(LogoLoopAnimation());
		}

		/// <summary>
		/// Replays the logo's Animation component every 2 s. It never exits by itself and stops
		/// only with its host.
		/// </summary>
		private IEnumerator LogoLoopAnimation(){
			while (true) {
				yield return new WaitForSeconds(2.0f);
				//2秒もMotion()がループするとデタラメな場所に戻ってくるのでどうにか！
				Animation anim = logoObject.GetComponent<Animation>();
				anim.enabled = true;
				anim.Play ();
			}
		}

		/// <summary>
		/// Shows the start, option and model change buttons. The start button's first child pulses
		/// between its current scale and 1.1x.
		/// </summary>
		public void DispStart(){
			startObject.SetActive(true);
			optionObject.SetActive(true);
			modelchangeObject.SetActive(true);

			MyTween.Add(startObject.transform.GetChild(0).gameObject, 0.75f , 0.0f, MyTween.Loop.PING_PONG_LOOP).Scale(new Vector3(1.1f, 1.1f),new MyTween.Easing(MyTween.EaseBackIn));
			//start文字のぱくぱく
		}

		/// <summary>
		/// Hides the three buttons so they cannot be tapped again while loading runs.
		/// </summary>
		public void DispEnd(){
			startObject.SetActive(false);
			optionObject.SetActive(false);
			modelchangeObject.SetActive(false);
		}

		/// <summary>
		/// Restores the pre-entry positions and scales that SecondAnimationSequence animates from,
		/// then hides the objects.
		/// </summary>
		public void Init(){
			leftObject.GetComponent<RectTransform>().anchoredPosition= new Vector2(-322 , 0);
			rightObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(263, 0);
			logoObject.GetComponent<RectTransform>().localScale = new Vector2(5 , 5);
			startObject.GetComponent<RectTransform>().localScale = new Vector2(1 , 1);
			List<GameObject> objs = new List<GameObject>();

			objs.Add(leftObject);
			objs.Add(rightObject);
			objs.Add(logoObject);
			objs.Add(startObject);

			// Destroying leftover MyTween components stops tweens from an earlier run, so they do
			// not fight the ones added later.
			for (int i=0; i<objs.Count; i++){
				objs[i].SetActive(false);
				MyTween tween = objs[i].GetComponent<MyTween>();
				if (tween != null)
					GameObject.Destroy(tween);
			}
		}

	}

	/// <summary>
	/// Holds the terms dialog opened in SCENE_TERMS_OPEN. It is destroyed and nulled once the
	/// answer has been read.
	/// </summary>
	private ModalWebViewYesNo modal;
	/// <summary>
	/// Bit flags that the master and user data callbacks merge in through Util.OrFlag. They are
	/// passed back into those calls and reset to 0 in Start.
	/// </summary>
	private uint connectMasterFlag = 0;
	private uint connectUserFlag = 0;

	public SKMCallback skmCallback;
	public TitleStartObject titleStartObj;
	public Text versionText;
	public Text userIdText;

	public GameObject specialObj;

	public GameObject gaObj;

	public AssetManager abManager;
	public GameObject titleLoading;

	/// <summary>
	/// Progress JSON handed back by the user data call. SuccessEventStageMapData consumes it once
	/// and then nulls it.
	/// </summary>
	private string event_progress;
	private bool newUser;
	/// <summary>
	/// Raw response of the event check, passed to ModalMapChange when the scene changes. It stays
	/// empty if the event check never ran.
	/// </summary>
	private string open_events_data = string.Empty;

	private int buttonCount = 1;

	// シーン状態
	public int mScene = SCENE_NONE;

	/// <summary>
	/// Set true just before a request, and cleared by that request's success callback or by the
	/// master check callback. Its waiters poll it every frame.
	/// </summary>
	private bool isWait;

	// 初期化済みフラグ
	private bool initialized = false;

	/// <summary>
	/// Set once a valid login bonus arrives. It skips the login bonus request in CheckEveryView and
	/// forces the news page in CheckNews.
	/// </summary>
	public bool  		LoginBonusFlag;
	/// <summary>
	/// Set by the event check results. It decides whether event stage data and event points are
	/// fetched.
	/// </summary>
	public bool mEventFlag = false;

	public GameObject waitingBordObj;

	/// <summary>
	/// Reset before each request and tested together with the APIConnector error flag after it.
	/// </summary>
	private bool mOnNetWorkError = false;
	/// <summary>
	/// When true, master data is downloaded before user data in SCENE_NETWORK_OPEN.
	/// </summary>
	private bool isMaster;

	public  bool isStartedDownloadMasterData = false;
	public  bool isStartedDownloadAssetBundle = false;

	/// <summary>
	/// Seconds spent in the current purchase state. It is reset on every transition between those
	/// states.
	/// </summary>
	private float timeCounter = 0f;
	/// <summary>
	/// Ensures the push token refresh in Update runs only once per manager.
	/// </summary>
	private bool tokenSend = false;

	/// <summary>
	/// Sets the volume and a 30 fps target, waits for the engine splash, and starts the Adjust SDK.
	/// It then plays the title animations and creates the analytics object. While mScene stays
	/// SCENE_NONE, Update does no state work, so the flow waits for all of this before the first
	/// real state is set.
	/// </summary>
	private IEnumerator Start(){

		SoundManager sMgr = SingletonMonoBehaviour<SoundManager>.Instance;
		sMgr.SetVolume();
		Application.targetFrameRate = 30;

		mScene = SCENE_NONE;

		if(Debug.isDebugBuild){
			BindingKeyStore.BindDebugKeyChainUser ();
		}

		// Waiting here keeps the title animations from running behind the engine's own splash
		// screen.
		while (Application.isShowingSplashScreen) {
			yield return null;
		}

		AdjustConfig adjustConfig = null;
		if(Debug.isDebugBuild){
			adjustConfig = new AdjustConfig("YOUR_ADJUST_APP_TOKEN", AdjustEnvironment.Sandbox);
		}else{
			adjustConfig = new AdjustConfig("YOUR_ADJUST_APP_TOKEN", AdjustEnvironment.Production);
		}
		// Routes the SDK's log messages to the Unity console.
		adjustConfig.setLogDelegate( (string MSG) => {
			Debug.Log(MSG); } );
		Adjust.start(adjustConfig);
		Adjust.setEnabled (true);

		BindingMetaps.setLogging (Debug.isDebugBuild);

		GlobalData.Get().eventId = 0;
		GlobalData.Get().pauseFlag = false;
		GlobalData.Get().battleBomPauseFlag = false;

		DateTime time = DateTime.Now;

		bool isApril = false;
		// The same special-day test chooses both the background sprite and the animation variant
		// below.
		if(time.Year == 2017 &&  time.Month == 4 && time.Day == 1) {
			isApril = true;
		}
		if(isApril){
			titleStartObj.ChangeBgApril();
		}

		// The splash sequence plays only when no chapter data is stored.
		if (GlobalData.Get ().chapter_data.Count <= 0) {
			yield return StartCoroutine(titleStartObj.FirstAnimationSequence());
		}

		if(isApril) {
			yield return StartCoroutine(titleStartObj.SecondAnimationSequenceApril(this));
		} else {
			yield return StartCoroutine(titleStartObj.SecondAnimationSequence(this));
		}

		connectMasterFlag = 0;
		connectUserFlag = 0;
		// ガ=アナリティクス起動
		GameObject obj = GameObject.Find(gaObj.name);
		if (null == obj) {
			obj = GameObject.Instantiate (gaObj);
			obj.name = gaObj.name;
			GlobalData.Get().gaObj = obj.GetComponent<GoogleAnalyticsV4>();
			if(Debug.isDebugBuild){
				GlobalData.Get().gaObj.androidTrackingCode = "YOUR_GA_TRACKING_CODE";
				GlobalData.Get().gaObj.IOSTrackingCode = "YOUR_GA_TRACKING_CODE";
				GlobalData.Get().gaObj.otherTrackingCode = "YOUR_GA_TRACKING_CODE";
			}
			GlobalData.Get().gaObj.bundleVersion = GlobalData.Get().app_version;
			GlobalData.Get().gaObj.Dispose();
			GlobalData.Get().gaObj.LogScreen("App Boot Up");
		}

		// The terms are shown whenever the stored agreement version is lower than the current one;
		// otherwise the flow goes straight to the start screen.
		if (GlobalData.Get().agreementCheck < GlobalData.Get().AGREEMENT_VERSION) {
			mScene = SCENE_TERMS_OPEN;
		} else {
			mScene = SCENE_START_OPEN;
		}
	}

	/// <summary>
	/// Has effect only after the start screen has been shown and while the flow waits there. It
	/// keeps the device awake during loading until CheckEveryView restores the system setting.
	/// </summary>
	public void TouchButtonStart(){
		if (!initialized) return;
		if (mScene != SCENE_START_WAIT) return;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		titleStartObj.DispEnd();
		mScene = SCENE_MAINTENANCE_OPEN;
		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
	}

	/// <summary>
	/// Unlike the start button, this works in any state once the start screen has been shown.
	/// </summary>
	public void TouchButtonOption(){
		if (!initialized) return;

		ModalTitleOption.Open();
		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
	}

	/// <summary>
	/// Does nothing unless more than two chapters exist. Otherwise it passes flag 51 when stage
	/// (0,1) is open but not cleared, or 52 for stage (0,2).
	/// </summary>
	private void TutorialCheck() {
		// チュートリアル
		if (GlobalData.Get ().chapter_data.Count <= 2) return;

		if (GlobalData.Get ().isStageOpenNotClear (0, 1) == true) {
			GlobalData.Get ().checkTutorialFlag (51);
		} else if (GlobalData.Get ().isStageOpenNotClear (0, 2) == true) {
			GlobalData.Get ().checkTutorialFlag (52);
		}
	}

	/// <summary>
	/// Requests the master version list. The callback shows the waiting board and runs
	/// CheckMasterDataVersion; success continues to ApiConnectUserData and failure returns to the
	/// start screen. In both cases need_redownload_master is cleared.
	/// </summary>
	private void ApiConnectMasterData(){
		SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.MASTER_VERSION_LIST), null/*params aParams*/,
			delegate(string aVersionListString) {
				// マスターデータ取得
				WaitingBord waiting = WaitingBord.Create(waitingBordObj);
				waiting.SetMasterView();

				StartCoroutine (MasterData.CheckMasterDataVersion
					(this, aVersionListString, connectMasterFlag, (bool isSuccess) => {
						WaitingBord.Delete();
						if (!isSuccess) {
							mScene = SCENE_START_OPEN;
						}else{
							ApiConnectUserData();

						}
                    GlobalData.Get().need_redownload_master = false;
                }, (uint flag) => { Util.OrFlag(ref connectMasterFlag, flag); }
			));

			}, null);
	}

	/// <summary>
	/// Returns true to continue, or false after showing a dialog. If the key chain is empty, the
	/// current IDs are saved into it when a user ID exists. If the key chain ID differs from a
	/// non-empty local ID, the player chooses between creating a new user and quitting.
	/// </summary>
	private bool CheckKeyChain () {
		string keyStore = BindingKeyStore.BindGetKeyChainUser();
		if (keyStore.Equals (string.Empty)) {
			if (!GlobalData.Get ().user_id.Equals (string.Empty)) {
				JSONObject j5 = new JSONObject ();
				j5.AddField("userId", GlobalData.Get().user_id);
				j5.AddField ("uuid", GlobalData.Get ().uuid);
				j5.AddField ("hash", GlobalData.Get ().uuid_check);
				BindingKeyStore.BindSetKeyChainUser (j5.ToString());
			}
			return true;
		}

		JSONObject j = new JSONObject (keyStore);
		Debug.Log ("KeyStore loaded");
		// ToString on a JSON string keeps its quotes, so they are stripped. A missing userId field
		// yields an empty ID.
		string keyStoreId = j.HasField("userId") ? j.GetField("userId").ToString().Replace("\"", string.Empty) : string.Empty;
		if (!GlobalData.Get ().user_id.Equals (string.Empty) &&
			!GlobalData.Get ().user_id.Equals(keyStoreId)) {
			GameStrings text = GameStrings.GetInstance ();
			string title = text.GetString ("ERROR_USER_ID_NOT_MATCH");
			string message = text.GetString ("ERROR_USER_ID_NOT_MATCH_MESSAGE",GlobalData.Get ().user_id, keyStoreId);
			Action ok = () => {
				StartCoroutine(GlobalData.Get().CreateNewUser(this));
			};
			Action cancel = () => {
				Application.Quit();//ゲーム終了
			};
			ModalSelectYesNo.Open2 (title, message, ok, cancel);

			return false;
		}

		// The key chain values replace the local ones, including when the local ID was empty.
		GlobalData.Get ().user_id = keyStoreId;
		GlobalData.Get ().uuid = j.GetField ("uuid").ToString ().Replace ("\"", string.Empty);
		GlobalData.Get ().uuid_check = j.GetField ("hash").ToString ().Replace ("\"", string.Empty);

		BindingMetaps.setUserProfile (BindingMetaps.PROFILE_KEY.USER_ID, GlobalData.Get().user_id);
		return true;
	}

	private void ApiConnectUserData(){

		// SCENE_NONE halts the state machine while the mismatch dialog is open; the dialog's
		// actions decide what happens next.
		if (!CheckKeyChain())
		{
			mScene = SCENE_NONE;
			return;
		}

		// UUIDチェック
		if (GlobalData.Get().uuid.Equals (string.Empty)) {
			Guid uuid = Guid.NewGuid ();
			GlobalData.Get ().uuid = uuid.ToString ();

			// 引継ぎ前に端末を変わるとこのケースが発生する可能性がある
			if(!GlobalData.Get ().user_id.Equals(string.Empty) && GlobalData.Get ().gaObj != null){
				GlobalData.Get ().gaObj.LogEvent ("CreateNewUUID", "UserIDExist", "Old : " + GlobalData.Get ().user_id + "New UUID : " + uuid.ToString (), 0);
			}

			GlobalData.Get ().uuid_check = Util.Md5Sum (GlobalData.Get ().uuid + GlobalData.Get ().CHECK_SALT);
			GlobalData.Get ().user_id = "";

			Debug.Log ("uuid created");

			GlobalData.Get ().UserDataSave ();
		}

		// The check hash is always recomputed as the MD5 of the UUID plus the salt, which
		// overwrites whatever was stored.
		GlobalData.Get().uuid_check = Util.Md5Sum (GlobalData.Get ().uuid + GlobalData.Get ().CHECK_SALT);

		// Without a take-over there is one user data call. With a take-over, _CheckUserData must
		// succeed first, and then the same call runs. Both paths map isNewApp to
		// SCENE_NEW_APP_WAIT, failure to the start screen, and success to CheckEveryView.
		if (!GlobalData.Get ().IsTakeOver ()) {

			WaitingBord waiting = WaitingBord.Create(waitingBordObj);
			waiting.SetUserView();

			// まずは新規作成から
			StartCoroutine (UserData._ApiConnectUserData (connectUserFlag, (bool isSuccess, bool isNewUser, bool isNewApp, string progress) => {
				WaitingBord.Delete();

				if(isNewApp){
					// オフラインで起動するために初期化後にメッセージを表示させるための処理
					mScene = SCENE_NEW_APP_WAIT;
				}else{
					if (!isSuccess) {
						mScene = SCENE_START_OPEN;
					} else {
						newUser = isNewUser;
						event_progress = progress;
						StartCoroutine (CheckEveryView ());
					}
				}
			}, (uint flag) => { Util.OrFlag(ref connectUserFlag, flag); }));
		} else {

			StartCoroutine (UserData._CheckUserData ((bool isSuccess) => {
				if (!isSuccess) {
					mScene = SCENE_START_OPEN;
				} else {
					WaitingBord waiting = WaitingBord.Create(waitingBordObj);
					waiting.SetUserView();

					StartCoroutine (UserData._ApiConnectUserData (connectUserFlag, (bool isSuccess2, bool isNewUser, bool isNewApp, string progress) => {
						WaitingBord.Delete();
						if(isNewApp){
							// オフラインで起動するために初期化後にメッセージを表示させるための処理
							mScene = SCENE_NEW_APP_WAIT;
						}else{
							if (!isSuccess2) {
								mScene = SCENE_START_OPEN;
							} else {
								newUser = isNewUser;
								event_progress = progress;
								StartCoroutine (CheckEveryView ());
							}
						}
					}, (uint flag) => { Util.OrFlag(ref connectUserFlag, flag); }));
				}
			}));
		}
	}

	/// <summary>
	/// Skips an empty array, or one whose first element has fewer than two fields. Otherwise every
	/// element is applied as event progress.
	/// </summary>
	private void SetEventProgress(JSONObject j)
	{
		Debug.Log ("SetEventProgress : " + j.print());
		if (j.Count () < 1) {
			return;
		}

		if(j[0].Count () < 2)
		{
			return;
		}

		for (int i = 0; i < j.Count (); i++) {
			SetChapterProgress (j[i], true);
		}
	}

	/// <summary>
	/// Event and chapter IDs arrive 1-based and are shifted to 0-based, while stage_id is compared
	/// directly with 0-based indices. For example, stage_id 3 clears stages 0 to 2, makes 3 the
	/// current open stage, and locks 4 onward.
	/// </summary>
	private void SetChapterProgress(JSONObject chapter, bool isEvent = false)
	{
		int eventId = int.Parse (chapter.GetField ("event_id").ToString ()) - 1;
		int id = int.Parse (chapter.GetField ("chapter_id").ToString ()) - 1;
		int stage = int.Parse (chapter.GetField ("stage_id").ToString ());

		// The clear times arrive as an encoded string. Removing backslashes and the outer two
		// characters turns "[{\"1\":120}]" into [{"1":120}].
		string str = chapter.GetField ("fastest_clear_time").ToString ().Replace ("\\", "");
		str = str.Remove (str.Length - 1);
		str = str.Remove (0, 1);

		JSONObject time_j = new JSONObject (str);

		// For main story rows (event_id 0 becomes -1), the previous chapter is marked cleared. For
		// example, chapter_id 3 gives id 2 and sets flag index 1; this happens only when id is
		// between 1 and Count-1.
		if (eventId < 0) {
			if (id > 0 && id < GlobalData.Get ().chapter_clear_flag.Count) {
				GlobalData.Get ().chapter_clear_flag [id - 1] = 1;
			}
		}

		// Starts from an empty chapter, which the stored one replaces if it exists.
		GlobalData.Chapter chapter_data = default(GlobalData.Chapter);
		chapter_data.Init (0);

		// 章データの取得
		int length = 0;
		if (isEvent) {
			if (GlobalData.Get ().event_stage_data.ContainsKey (eventId)) {
				chapter_data = GlobalData.Get ().event_stage_data [eventId];
			}
			length = EventStageMapData.LengthByEventId (eventId);
		} else {
			if (id < GlobalData.Get ().chapter_data.Count) {
				chapter_data = GlobalData.Get ().chapter_data [id];
			}
			// The last chapter uses STAGE_NUMBER stages; all others use STAGE_MAX.
			length = ( id != GlobalData.Get().CHAPTER_NUMBER - 1) ? GlobalData.Get().STAGE_MAX : GlobalData.Get().STAGE_NUMBER;
		}

		// ステージデータの更新
		for (int i = 0; i < length; i++) {
			if (stage == i) {
				chapter_data.stage_open_flag [i] = 1;
				chapter_data.stage_clear_counter [i] = 0;
				chapter_data.stage_clear_time [i] = 0;
				chapter_data.last_play_stage_id = i;
			} else if (stage < i) {
				chapter_data.stage_open_flag [i] = 0;
				chapter_data.stage_clear_counter [i] = 0;
				chapter_data.stage_clear_time [i] = 0;
			} else {
				// Stages before the current one count as cleared at least once. An existing count
				// is kept.
				if (chapter_data.stage_clear_counter [i] == 0) {
					chapter_data.stage_clear_counter [i] = 1;
				}

				chapter_data.stage_open_flag [i] = 1;

				// Time keys are 1-based stage numbers, and the first array element holding the key
				// wins. A stage with no entry, or a value that is not an integer, keeps its old
				// time.
				string key = (i + 1).ToString ();
				JSONObject vv = null;
				int a;
				for (a = 0; a < time_j.Count (); a++) {
					if (time_j [a].HasField (key)) {
						vv = time_j [a];
						break;
					}
				}

				if (vv == null) {
					continue;
				}

				int time;
				if (int.TryParse(vv.GetField (key).ToString (), out time)) {
					chapter_data.stage_clear_time [i] = time;
				}
			}
		}

		// 章データの設定
		if (isEvent) {
			GlobalData.Get ().event_stage_data [eventId] = chapter_data;
		} else {
			GlobalData.Get ().chapter_data [id] = chapter_data;
		}
	}

	/// <summary>
	/// Sequential loading after user data has been fetched. It covers asset bundles, the CSV list,
	/// events, receipts, login bonus, tutorial flags and presents. Every failure deletes the
	/// waiting board and returns to SCENE_START_OPEN. On success it starts the purchase states.
	/// </summary>
	private IEnumerator CheckEveryView() {
		//バトル後の通信とプレゼント受け取り後の通信が重なってめんどくさくなった
		APIConnector ac = SingletonMonoBehaviour<APIConnector>.Instance;
		MaintenancePreNotice.GetInstance().ExitTelop();

		yield return null;

		// Lets pending connections from earlier requests finish before this sequence issues its
		// own.
		while(ac.nowConnecting || SingletonMonoBehaviour<APIConnector>.Instance.waitConnectCount > 0)
		{
			yield return null;
		}

		yield return null;

		//アセットチェック
		bool _error = false;
		Debug.Log("----アセットチェック----");
		// The lookup by name keeps a single AssetManager instance across visits.
		GameObject obj = GameObject.Find(abManager.name);
		if (null == obj) {
			AssetManager _abManager = UnityEngine.Object.Instantiate<AssetManager>(abManager);
			_abManager.name = abManager.name;

			GlobalData.Get().gaObj.LogScreen("AssetBundleDownload");
		}

		yield return null;

		//AB ロードスタート
		isStartedDownloadAssetBundle = true;
		AssetManager.instance.LoadManifestToCall();

		// If the manifest is not fully checked within 10 s, the AssetManager is destroyed so the
		// next attempt creates a new one.
		float timeOutCheck = 0.0f;
		while(!AssetManager.instance.IsAllBundleChecked()){

			timeOutCheck += Time.deltaTime;
			if(timeOutCheck > timeOutInterval){
				Debug.LogWarning("===========マニフェスト読み込みエラー===========");
				WaitingBord.Delete();
				Destroy(AssetManager.instance.gameObject);
				mScene = SCENE_START_OPEN;
				yield break;
			}

			yield return null;
		}

		if(AssetManager.instance.IsNetWorkError()){
			WaitingBord.Delete();
			Destroy(AssetManager.instance.gameObject);
			mScene = SCENE_START_OPEN;
			yield break;
		}

		//アセットバンドルのロードが終わるまで待つ
		while(!AssetBundleLoad.loadAllAsset && !GlobalData.Get().need_redownload_assetbundle){
			yield return null;
		}

		AssetBundleLoad abLoad = AssetManager.instance.transform.GetComponent<AssetBundleLoad>();
		// On a first download or a forced re-download, every bundle is reloaded and the cache is
		// cleaned, then the code waits for loading again.
		if (GlobalData.Get().first_download == 0 || GlobalData.Get().need_redownload_assetbundle)
		{
			abLoad.ReloadAllBundle();

			yield return null;
			if(!Caching.CleanCache()){
				Debug.LogWarning("CACHE CLEAR NG");
			}

			while(!AssetBundleLoad.loadAllAsset){
				yield return null;
			}
		}

		//アセット更新にある.csvチェック
		Debug.Log("----CSVチェック----");
		AssetBundleLoad.csvChecked = false;
		// Appending Time.time makes each request URL different, so a cached list is not reused.
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.ASSET_BUNDLE_LIST) + "?time=" + Time.time,
			null/*params aParams*/, abLoad.OnCSVDownload);

		yield return null;
		while (!AssetBundleLoad.csvChecked) {
			yield return null;
		}

		// The bar reads n/7. Steps 1 to 3 are set only when events are open, so without events it
		// jumps from 1 to 4.
		int api_connect_count = 7;
		WaitingBord wb = WaitingBord.Create(waitingBordObj);
		wb.SetView(false);
		wb.progressSlider.maxValue = api_connect_count;
		wb.progressSlider.value = 0;
		wb.progressText.text = wb.progressSlider.value + "/" + api_connect_count;

		//イベントデータのチェック
		Debug.Log("----イベントチェック----");
		isWait = true;
		mOnNetWorkError = false;
		// Every request step below follows the same pattern: set isWait, call, poll until the
		// callback clears isWait, then check both error flags.
		EventCheckA();
		while (isWait) { yield return null; }

		_error = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag();
		if (_error || mOnNetWorkError) {
			mScene = SCENE_START_OPEN;
			WaitingBord.Delete();
			yield break;
		}
		wb.progressSlider.value = 1;
		wb.progressText.text = wb.progressSlider.value + "/" + api_connect_count;

		// Event stage data and event points are fetched only when the event check found open
		// events.
		if(mEventFlag) {
			isWait = true;
			mOnNetWorkError = false;
			EventCheckB();
			while (isWait) { yield return null; }

			_error = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag();
			if (_error || mOnNetWorkError) {
				mScene = SCENE_START_OPEN;
				WaitingBord.Delete();
				yield break;
			}
			wb.progressSlider.value = 2;
			wb.progressText.text = wb.progressSlider.value + "/" + api_connect_count;

			isWait = true;
			mOnNetWorkError = false;
			EventCheckC();
			while (isWait) { yield return null; }

			_error = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag();
			if (_error || mOnNetWorkError) {
				mScene = SCENE_START_OPEN;
				WaitingBord.Delete();
				yield break;
			}
			wb.progressSlider.value = 3;
			wb.progressText.text = wb.progressSlider.value + "/" + api_connect_count;
		}
		wb.progressSlider.value = 4;
		wb.progressText.text = wb.progressSlider.value + "/" + api_connect_count;

		//レシート走査
		Debug.Log("----レシートチェック----");
		mOnNetWorkError = false;
		// Stored receipts are sent first. Only nowConnecting is polled here, not isWait.
		if(SKMCallback.CheckeHasReceipt()){
			SKMCallback.Payment();
		}

		while(ac.nowConnecting)
		{
			yield return null;
		}

		_error = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag();
		if (_error || mOnNetWorkError) {
			mScene = SCENE_START_OPEN;
			WaitingBord.Delete();
			yield break;
		}

		wb.progressSlider.value = 5;
		wb.progressText.text = wb.progressSlider.value + "/" + api_connect_count;

		Debug.Log("----ログインボーナス----");
		// Skipped when LoginBonusFlag is already true.
		if(!LoginBonusFlag) {
			isWait = true;
			mOnNetWorkError = false;
			LoginBonus();
			while (isWait) { yield return null; }

			_error = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag();
			if (_error || mOnNetWorkError) {
				mScene = SCENE_START_OPEN;
				WaitingBord.Delete();
				yield break;
			}
		}

		// Restores the sleep setting that TouchButtonStart switched to NeverSleep.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;				// スリープタイムアウト

		// チュートリアル
		TutorialCheck();
		wb.progressSlider.value = 6;
		wb.progressText.text = wb.progressSlider.value + "/" + api_connect_count;

		Debug.Log("----プレゼントチェック----");
		isWait = true;
		mOnNetWorkError = false;
		PresentListCheck();
		while (isWait) { yield return null; }

		_error = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag();
		if (_error || mOnNetWorkError) {
			mScene = SCENE_START_OPEN;
			WaitingBord.Delete();
			yield break;
		}

		GameObject loading = GameObject.Find(titleLoading.name);
		if (null != loading)
			Destroy(loading);

		// Waits until no object named ModalPresentGet remains, which means every present popup has
		// been closed, before removing the board.
		while(true){
			GameObject ModalPresentGet = GameObject.Find("ModalPresentGet");
			if (null == ModalPresentGet) {
				WaitingBord.Delete();
				break;
			}
			yield return null;
		}
		// The board was deleted above. Unity's bool test on a destroyed object is false, so the
		// progress update is then skipped.
		if(wb){
			wb.progressSlider.value = 7;
			wb.progressText.text = wb.progressSlider.value + "/" + api_connect_count;
		}


		// From here Update takes over, starting with SCENE_PURCHASE_INIT.
		PurchaseManager.instance.init();
		mScene = SCENE_PURCHASE_INIT;
		timeCounter = 0;
	}

	private void MaintenanceCheck() {
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.MAINTENANCE_PARTIAL),
			null/*params aParams*/, SuccessMaintenanceCheck);
	}

	/// <summary>
	/// Each field is parsed with bool.Parse from its JSON text, so it must print as true or false.
	/// </summary>
	public void SuccessMaintenanceCheck(string str) {
		JSONObject j = new JSONObject (str);

		GlobalData.Get ().normal_gacha_maintenance = bool.Parse(j.GetField ("gacha").ToString ());
		GlobalData.Get ().rare_gacha_maintenance = bool.Parse(j.GetField ("rare_gacha").ToString ());
		GlobalData.Get ().ios_payment_maintenance = bool.Parse(j.GetField ("ios_payment").ToString ());
		GlobalData.Get ().android_payment_maintenance = bool.Parse(j.GetField ("android_payment").ToString ());

		isWait = false;
	}

	private void AppVersionCheck() {
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.GET_APP_VERSION),
			null/*params aParams*/, SuccessAppVersionCheck);
	}

	/// <summary>
	/// Compares major, minor and patch in order. For example, market 1.4.0 against current 1.3.9
	/// fails at b[1] &lt; a[1] and opens the update dialog. Equal or newer versions continue. Both
	/// strings need at least three numeric parts.
	/// </summary>
	public void SuccessAppVersionCheck(string str) {
		JSONObject j = new JSONObject (str);

		string marketVesion = j.GetField ("app_version").ToString ().Replace("\"", string.Empty);
		string[] m = marketVesion.Split (new string[]{ "." }, StringSplitOptions.None);
		string[] c = GlobalData.Get().app_version.Split (new string[]{ "." }, StringSplitOptions.None);

		int[] a = new int[] { int.Parse(m[0]), int.Parse(m[1]), int.Parse(m[2])};
		int[] b = new int[] { int.Parse(c[0]), int.Parse(c[1]), int.Parse(c[2])};

		if(b[0] < a[0] ||
			(b[0] == a[0] && b[1] < a[1]) ||
			(b[0] == a[0] && b[1] == a[1] && b[2] < a[2]) ){
			string message = "最新のアプリがあります。\n更新して再起動をお願いいたします。";
			Action action = () => {
				string url = UrlDefine.Get (UrlDefine.Kind.GOOGLE_PLAY_STORE);//PlayStore
				Application.OpenURL (url);
			};
			ModalShutDown.Open (message, action);
			// Halts the flow. The dialog's action only opens the store page.
			mScene = SCENE_NEW_APP_WAIT;
		}

		isWait = false;
	}

	void PresentListCheck () {
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.SEND_PRESENT_BOX),
			null/*params aParams*/, SuccessPresentList);
	}

	/// <summary>
	/// Opens one ModalPresentGet for each entry in both the all and alone lists, chaining each
	/// popup to the previous one. present_id is shifted to 0-based for ItemData.Kind, and unit_id
	/// is read only when that index is 7 or more.
	/// </summary>
	void SuccessPresentList (string str) {
		JSONObject top_j = new JSONObject (str);
		JSONObject _j = top_j.GetField ("all");
		GameObject prevCulsorGameObject =null;
		bool lastDisplay = true;
		for (int i=0; i < _j.Count(); i++) {
			JSONObject temp = _j [i];
			if (!temp.keys.Contains ("present_id"))
				continue;

			int present_id = int.Parse (temp.GetField ("present_id").ToString ()) - 1;
			int category = int.Parse(temp.GetField("item_category").ToString());
			int amount = int.Parse(temp.GetField("amount").ToString());
			int unit_id = 0;
			if(present_id >= 7){
				unit_id = int.Parse(temp.GetField("unit_id").ToString());
			}
			//コメントをプレゼントボックスから取って内容だけ改行する
			string comment = temp.GetField("comment").ToString().Replace("\"", string.Empty).Replace("\\n", "\n");
			//ModalPresentGetの表示
			ModalPresentGet prev=ModalPresentGet.Open (comment, (ItemData.Kind)present_id, unit_id, amount, category, prevCulsorGameObject, lastDisplay);
			prevCulsorGameObject =prev.gameObject;
		}

		JSONObject second_j = top_j.GetField ("alone");
		for (int i=0; i < second_j.Count(); i++) {
			JSONObject temp = second_j [i];
			if (!temp.keys.Contains ("present_id"))
				continue;

			int present_id = int.Parse (temp.GetField ("present_id").ToString ()) - 1;
			int amount = int.Parse(temp.GetField("amount").ToString());
			int category = int.Parse(temp.GetField("item_category").ToString());
			int unit_id = 0;
			if(present_id >= 7){
				unit_id = int.Parse(temp.GetField("unit_id").ToString());
			}
			//コメントをプレゼントボックスから取って内容だけ改行する
			string comment = temp.GetField("comment").ToString().Replace("\"", string.Empty).Replace("\\n", "\n");
			//ModalPresentGetの表示
			ModalPresentGet prev=ModalPresentGet.Open (comment, (ItemData.Kind)present_id, unit_id, amount, category, prevCulsorGameObject, lastDisplay);
			prevCulsorGameObject =prev.gameObject;
		}
		isWait = false;
	}

	/// <summary>
	/// Clears the flag before the request so it ends true only when this response carries a valid
	/// bonus.
	/// </summary>
	private void LoginBonus() {
		LoginBonusFlag = false;
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.LOGIN_BONUS_TO_BOX),
			null/*params aParams*/, SuccessLoginBonus);
	}

	private void SuccessLoginBonus(string str) {
		JSONObject j = new JSONObject (str);

		if (j.keys.Contains (kLoginBonus)) {
			JSONObject j_login_bonus = j.GetField (kLoginBonus);

			int login_bonus_lap = -1;
			int login_bonus_date_id = -1;

			if (j_login_bonus.keys.Contains (kLoginBonusLap)) {
				login_bonus_lap = int.Parse (j_login_bonus.GetField (kLoginBonusLap).ToString ());
			}
			if (j_login_bonus.keys.Contains (kLoginBonusDay)) {
				login_bonus_date_id = int.Parse (j_login_bonus.GetField (kLoginBonusDay).ToString ());
			}

			// Both lap and day must be present and non-negative, so -1 from a missing field
			// rejects the bonus.
			if(0 <= login_bonus_lap && 0 <= login_bonus_date_id){
				LoginBonusFlag = true;
				GlobalData.Get().login_bonus_lap = login_bonus_lap - 1;//Java側から渡ってくる値は１が最初の値になってて最後の値からの参照で判定するとバグるので、-1する
				GlobalData.Get().login_bonus_date_id = login_bonus_date_id - 1;//Java側から渡ってくる値は１が最初の値になってて最後の値からの参照で判定するとバグるので、-1する
			}

			Debug.Log ("SuccessLoginBonus=" + LoginBonusFlag + "( " + login_bonus_lap + " - " + login_bonus_date_id + " )");

			//特別ログインボーナス
			GlobalData.Get().SpecialLoginBonusFlag = false;

			if (j.keys.Contains(kSpecialLoginBonus))
			{
				// Only the first element of the special bonus array is read. logbo_id is kept as
				// its JSON text.
				JSONObject j_special_login_bonus = j.GetField(kSpecialLoginBonus)[0];

				string special_login_bonus_logbo_id = string.Empty;
				int special_login_bonus_max_step = -1;
				int special_login_bonus_step = -1;

				if (j_special_login_bonus.keys.Contains(kSpecialLoginBonusLogboId))
				{
					special_login_bonus_logbo_id = j_special_login_bonus.GetField(kSpecialLoginBonusLogboId).ToString();
				}
				if (j_special_login_bonus.keys.Contains(kSpecialLoginBonusMaxStep))
				{
					special_login_bonus_max_step = int.Parse(j_special_login_bonus.GetField(kSpecialLoginBonusMaxStep).ToString());
				}
				if (j_special_login_bonus.keys.Contains(kSpecialLoginBonusStep))
				{
					special_login_bonus_step = int.Parse(j_special_login_bonus.GetField(kSpecialLoginBonusStep).ToString());
				}

				if (special_login_bonus_logbo_id != string.Empty && 0 <= special_login_bonus_max_step && 0 <= special_login_bonus_step)
				{
					GlobalData.Get().SpecialLoginBonusFlag = true;
					GlobalData.Get().special_login_bonus_logbo_id = special_login_bonus_logbo_id;
					GlobalData.Get().special_login_bonus_max_step = special_login_bonus_max_step;
					GlobalData.Get().special_login_bonus_step = special_login_bonus_step;
				}
			}

			// When next_logbo is absent, the previous value is kept. When it is present but cannot
			// be parsed, TryParse sets it to DateTime.MinValue.
			DateTime next_logbo_time = GlobalData.Get().next_logbo_time;
			if (j.HasField("next_logbo"))
			{
				DateTime.TryParse(j.GetField("next_logbo").ToString().Replace("\"", string.Empty), out next_logbo_time);
			}
			GlobalData.Get().next_logbo_time = next_logbo_time;
		}

		// isWait is cleared even when the response has no login bonus object.
		isWait = false;
	}

	private void EventCheckA() {
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.EVENT_CHECK),
			null/*params aParams*/, SuccessEventCheck);
	}

	private void EventCheckB() {
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.EVENT_STAGE_DATA),
			null/*params aParams*/, SuccessEventStageData);
	}

	private void EventCheckC() {
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.GET_EVENT_POINT),
			null/*params aParams*/, SuccessEventPoint);
	}

	/// <summary>
	/// open_events is a comma list. If its first item is "nodata" there are no events and the step
	/// ends. Otherwise isWait stays true until the map data callback clears it.
	/// </summary>
	private void SuccessEventCheck(string str) {
		open_events_data = str;
		JSONObject jsonobject = new JSONObject (str);
		Debug.LogWarning(jsonobject);
		string[] open_event_id = jsonobject.GetField("open_events").ToString().Replace("\"",string.Empty).Split(new string[]{","}, StringSplitOptions.None);

		if(open_event_id[0].Equals("nodata")){
			mEventFlag = false;
			isWait = false;
		}else{
			SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.EVENT_MAP_DATA),
				null/*params aParams*/, SuccessEventStageMapData);
		}
	}

	/// <summary>
	/// Removes the first and last characters of each event_stage value and joins them with commas
	/// inside a new pair of brackets, so [x] and [y] become [x,y].
	/// </summary>
	private void SuccessEventStageMapData(string str1)
	{
		JSONObject jsonobject = new JSONObject (str1);
		string json_string1 = "";
		for(int i=0;i<jsonobject.Count();i++)
		{
			int id = int.Parse(jsonobject[i].GetField("event_id").ToString());
			string ss = jsonobject[i].GetField("event_stage").ToString();
			ss = ss.Remove(ss.Length-1);
			ss = ss.Remove(0, 1);
			json_string1 = json_string1 + ss + ",";
		}
		json_string1 = "[" + json_string1.Remove(json_string1.Length-1) + "]";

		EventStageMapData.GetInstance().LoadFromJSON 	(json_string1);
		Debug.Log("stage map data : " + json_string1);

		for (int i = 0; i < jsonobject.Count (); i++) {
			int eventId = int.Parse (jsonobject [i].GetField ("event_id").ToString ());
			GlobalData.Get ().EventDataLoad(eventId - 1);
		}
			
		// Story loading runs as a separate coroutine; nothing waits for it before the flow
		// continues.
		StartCoroutine (LoadEventStory (jsonobject));


		//進捗データのセット
		SetEventProgress (new JSONObject(event_progress));
		event_progress = null;

		isWait = false;
		mEventFlag = true;
	}

	/// <summary>
	/// Clears EventData and refills it from each element while merging the event_stage values the
	/// same way as the map data.
	/// </summary>
	private void SuccessEventStageData(string str2)
	{
		EventData.Instance.Clear ();
		JSONObject jsonobject = new JSONObject (str2);
		string json_string2 = "";
		for(int i=0; i<jsonobject.Count(); i++)
		{
			string ss = jsonobject[i].GetField("event_stage").ToString();
			ss = ss.Remove(ss.Length-1);
			ss = ss.Remove(0, 1);
			json_string2 = json_string2 + ss +",";

			EventData.Instance.CreateData (jsonobject [i]);
		}
		json_string2 = "[" + json_string2.Remove(json_string2.Length-1) + "]";
		Debug.Log("stage data : " + json_string2);
		EventStageData.GetInstance().LoadFromJSON 	(json_string2);
		isWait = false;
	}

	/// <summary>
	/// Points are stored under the event_id as received, without the minus one that other event
	/// tables apply.
	/// </summary>
	private void SuccessEventPoint(string str3)
	{
		JSONObject jsonobject = new JSONObject (str3);
		for(int i=0;i<jsonobject.Count();i++)
		{
			int id = int.Parse(jsonobject[i].GetField("event_id").ToString());
			uint point = uint.Parse((jsonobject[i].GetField("event_point").ToString()));
			//PC側でmaxを超えない様に調整。2を入力するとマイナスになってMaxになる
			if (point > GlobalData.Get ().EVENT_POINT_MAX) {
				point = GlobalData.Get ().EVENT_POINT_MAX;
			}

			if (GlobalData.Get ().event_point.ContainsKey (id)) {
				GlobalData.Get ().event_point [id] = point;
			} else {
				GlobalData.Get ().event_point.Add(id, point);
			}
		}
		isWait = false;
	}

	/// <summary>
	/// Sends one chapter 1 story request per event and appends each response with a leading comma
	/// after removing its outer characters. Once no connections are pending, the leading comma is
	/// dropped and the result is wrapped in brackets. The Length &gt; 2 test means nothing is
	/// loaded when no story arrived.
	/// </summary>
	private IEnumerator LoadEventStory(JSONObject j)
	{
		string event_story = "";

		for (int i = 0; i < j.Count (); i++)
		{
			int event_id = int.Parse (j [i].GetField ("event_id").ToString ());
			GlobalData.Get ().EventDataLoad (event_id - 1);

			Dictionary<string, string> param = new Dictionary<string, string> ();
			param.Add ("chapter_id", "1");
			param.Add ("event_id", event_id.ToString ());
			SingletonMonoBehaviour<APIConnector>.Instance.WWW (UrlDefine.Get (UrlDefine.Kind.STORY_CHAPTER),
					param,
					delegate(string str1) {
						if(string.IsNullOrEmpty (str1))
						{
							return;
						}
						string jsonString = str1.Remove (str1.Length - 1);
						jsonString = jsonString.Remove (0, 1);
						event_story = event_story + "," + jsonString;
					}, null/*OnError*/
				);
			yield return null;
		}

		while (SingletonMonoBehaviour<APIConnector>.Instance.waitConnectCount > 0) {
			yield return null;
		}

		if(event_story.Length > 2){
			event_story = event_story.Remove(0,1);
			event_story = "[" + event_story + "]";
			StoryData.GetInstance().LoadFromJSON_Event(event_story);
			for(int i = 0;i<GlobalData.Get().CHAPTER_NUMBER;i++){
				StoryData.GetInstance().LoadLocalData(i + 1);
			}
			GlobalData.Get().EventStoryLoad();
		}
	}

	public void TouchBackToTop(){

	}

	public void TouchEveryPlay(){

	}

	public void TouchModelChenge(){
		StartCoroutine(_TouchModelChenge());
	}

	/// <summary>
	/// Refreshes the maintenance flags first, then shows the take-over confirmation page. Yes opens
	/// the model change selection.
	/// </summary>
	private IEnumerator _TouchModelChenge(){

		// WebView
		isWait = true;
		MaintenanceCheck ();
		while (isWait) { yield return null; }

		ModalWebViewYesNo modal = ModalWebViewYesNo.Open(UrlDefine.Kind.TAKEOVER_CONFIRM, true);
		if(modal != null){
			modal.yes_action = () => {
				ModalModelChengeSelect.Open ();
			};
		}

	}

	/// <summary>
	/// The news page opens when it has not been viewed today or a login bonus arrived; in that case
	/// the flag is reset to 0. Otherwise the flow goes straight to the map change.
	/// </summary>
	private void CheckNews() {
		WaitingBord.Delete ();

		GlobalData data = GlobalData.Get ();

		if (data.today_news_view == 0 ||
			LoginBonusFlag
		) {
			data.today_news_view = 0;

			mScene = SCENE_NEWS_OPEN;
		} else {
			mScene = SCENE_CHANGE_SCENE;
		}
	}

	private void Update() {
		// Refreshes the push token once, only on reaching the map change state and only when no
		// take-over is pending.
		if( !GlobalData.Get().IsTakeOver() && !tokenSend && mScene == SCENE_CHANGE_SCENE){
			tokenSend = true;
			GameObject obj = new GameObject("GcmCallback");
			obj.AddComponent<GcmCallback>();
			GcmCallback.tokenRefresh();
		}
		
		// 利用規約開く
		if (mScene == SCENE_TERMS_OPEN) {
			modal = ModalAgreement.Open();
			mScene = SCENE_TERMS_WAIT;
		// 利用規約待機
		} else if (mScene == SCENE_TERMS_WAIT) {
			if (modal.Check()) {
				// An answer of 0 reopens the terms, and any other answer goes to the start screen.
				if (modal.GetInputEvent() == 0) {
					mScene = SCENE_TERMS_OPEN;
				} else {
					mScene = SCENE_START_OPEN;
				}
				modal.Destroy();
				modal = null;
			}
		// お知らせ開く
		} else if (mScene == SCENE_NEWS_OPEN) {
			ModalWebView.Open(ModalWebView.Page.BootNews, string.Empty);
			ModalWebView.Instance.SetDurationFlag(false);

			mScene = SCENE_NEWS_WAIT;

		// お知らせ待機
		} else if (mScene == SCENE_NEWS_WAIT) {
			if(ModalWebView.Instance.Check()){
				// Only input 0 advances to the map change.
				if(ModalWebView.Instance.GetInputEvent() == 0){
					mScene = SCENE_CHANGE_SCENE;
				}
				ModalWebView.Instance.Destroy();
			}
		} else if ( mScene == SCENE_START_OPEN ) {
			// Every error path lands here, so this is also the retry point. It removes any loading
			// overlay, shows the version and ID, shows the buttons and enables the button
			// handlers.
			GameObject loading = GameObject.Find(titleLoading.name);
			if (null != loading)
				Destroy(loading);

			versionText.text = "Ver. " + GlobalData.Get().app_version;
			userIdText.text  = "ID : " + GlobalData.Get().user_id;

			titleStartObj.DispStart();
			initialized = true;

			mScene = SCENE_START_WAIT;
		} else if(mScene == SCENE_START_WAIT){
			//何もしない　起動処理はタップ時に幾場合分け

		} else if(mScene == SCENE_MAINTENANCE_OPEN){
			mScene = SCENE_MAINTENANCE_WAIT;

			isWait = true;
			MaintenanceCheck ();
		} else if(mScene == SCENE_MAINTENANCE_WAIT){
			if (!isWait) {
				bool error = false;
				error = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag();
				if (error || mOnNetWorkError) {
					mScene = SCENE_START_OPEN;
				} else {
					// Waits while an object named ModalMaintenance exists and moves on only once
					// it is gone.
					GameObject modalMaintenance = GameObject.Find ("ModalMaintenance");
					if (null == modalMaintenance) {
						mScene = SCENE_APP_VERSION_CHECK;
					}
				}
			}
		}else if(mScene == SCENE_APP_VERSION_CHECK){
			mScene = SCENE_APP_VERSION_WAIT;
			isWait = true;
			AppVersionCheck();
		}
		else if(mScene == SCENE_APP_VERSION_WAIT){
			if (!isWait) {
				bool error = false;
				error = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag();
				if (error || mOnNetWorkError) {
					mScene = SCENE_START_OPEN;
				} else {
					mScene = SCENE_MASTERVERSION_OPEN;
				}
			}
		}else if(mScene == SCENE_MASTERVERSION_OPEN){
			mScene = SCENE_MASTERVERSION_WAIT;

			isWait = true;
			// The callback records whether master data changed and its version, then clears
			// isWait.
			MasterData.ApiConnectMasterCheck((bool isChange , int version)=>{
				isMaster = isChange;
				GlobalData.Get ().master_data_version = version.ToString();
				isWait = false;
			});

		}else if(mScene == SCENE_MASTERVERSION_WAIT){
			if (!isWait) {
				bool error = false;
				error = SingletonMonoBehaviour<APIConnector>.Instance.GetErrorFlag();
				if (error || mOnNetWorkError) {
					mScene = SCENE_START_OPEN;
				} else {
					mScene = SCENE_NETWORK_OPEN;

					// A master download is also forced when no chapter data is stored, on a first
					// download, or when a re-download is flagged.
					if(GlobalData.Get ().chapter_data.Count <= 0 || GlobalData.Get().first_download == 0 || GlobalData.Get().need_redownload_master) {
						isMaster = true;
					}
				}
			}
		} else if(mScene == SCENE_NETWORK_OPEN){
			mScene = SCENE_NETWORK_WAIT;

			// This overlay is removed either in CheckEveryView or when the start screen opens
			// again.
			GameObject loading = UnityEngine.Object.Instantiate(titleLoading) as GameObject;
			loading.name = titleLoading.name;

			isStartedDownloadMasterData = true;
			if(isMaster){
				ApiConnectMasterData();
			}else{
				ApiConnectUserData();
			}

		} else if(mScene == SCENE_NETWORK_WAIT){
			// 何もしない
		} else if(mScene == SCENE_CHANGE_SCENE){
			ModalMapChange.Open (open_events_data, LoginBonusFlag);
			mScene = SCENE_NONE;
		}else if(mScene == SCENE_PURCHASE_WAIT){
			// Leaves for CheckNews after 10 s, or earlier once NowNetWorkFlag is cleared.
			timeCounter += Time.deltaTime;
			if(timeCounter >= timeOutInterval){
				CheckNews();
				GlobalData.Get ().NowNetWorkFlag = false;
				timeCounter = 0;
			}else if(!GlobalData.Get().NowNetWorkFlag){//レシート走査中にフラグOFFになったらお知らせ画面へ移行する
				CheckNews ();
				timeCounter = 0;
			}
		}else if(mScene == SCENE_PURCHASE_CHECK){
			timeCounter += Time.deltaTime;
			if(timeCounter >= timeOutInterval){
				CheckNews();
				timeCounter  =0;
			}else if(!PurchaseManager.instance.IsConnecting()){
				if (PurchaseManager.instance.IsRestore ()) {
					GlobalData.Get ().NowNetWorkFlag = true;
					mScene = SCENE_PURCHASE_WAIT;
					PurchaseManager.instance.OnRestore ();
				} else {
					CheckNews ();
				}
				timeCounter = 0;
			}
		}else if(mScene == SCENE_PURCHASE_INIT){
			// Waits up to 10 s for the purchase manager to initialize, then starts a restore.
			timeCounter += Time.deltaTime;
			if(timeCounter >= timeOutInterval){
				CheckNews();
				timeCounter = 0;
			}else if(PurchaseManager.instance.IsInitialized()){
				PurchaseManager.instance.Restore();
				mScene = SCENE_PURCHASE_CHECK;
				timeCounter = 0;
			}
		}else if(mScene == SCENE_NEW_APP_WAIT){
			//処理停止

		}


		// Runs the maintenance notice update every frame in any state except SCENE_NONE.
		if (mScene!=SCENE_NONE) {
			MaintenancePreNotice.GetInstance().MaintenancePreNoticeUpdate();
		}



	}
}
