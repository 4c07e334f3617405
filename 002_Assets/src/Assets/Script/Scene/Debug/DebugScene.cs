/*
 * Debug scene controller whose UI buttons and input fields adjust the player's progress,
 * currencies, units, stories, missions and dispatch lists. Most handlers build a form dictionary
 * from input fields and send it to a debug server endpoint through the APIConnector singleton,
 * then on success update GlobalData locally or reload the Map or Title scene so that fresh data is
 * fetched. Local edits such as stage clear status and story flags write straight into the
 * GlobalData singleton. The story tools share four cursor fields (index, stage, chapter, event),
 * which the Next/Prev handlers move and two private refresh methods render into the Text labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DebugScene : MonoBehaviour
{

	public InputField chapter;
	public InputField stage;
	public InputField UnitIdField;
	public InputField UnitKindField;
	public InputField EventIdField;
	public InputField EventPointField;
	public InputField PushSecondField;
	public InputField EnemyPlusField;
	public Text EnemyPlusText;
	public InputField LoginBonusField;
	public InputField PocketMoneyLvField;
	public InputField EventStageResetEventId;
	public InputField EventStageResetStageId;
	public InputField MissionTypeField;
	public InputField EmblemId;
	public InputField DispatchNoField;
	public InputField DispatchEndMinutes;
	public InputField DispatchStagingType;

	public Text EventStoryID;
	public Text LoadedEventStory;
	public Text StageID;
	public Text ChapterID;
	public Text EventID;
	public Text StoryText;
	public Text StoryIndex;
	public Text StoryOpened;

	/// <summary>
	/// Fixed amounts granted by the coin, diamond and oden buttons; the same value goes into the
	/// request and, for coins and diamonds, into the local total on success.
	/// </summary>
	int DEBUG_GET_MONEY = 100000;
	int DEBUG_GET_DIAMOND = 1000;
	int DEBUG_GET_ODEN = 10000;

	public Text versionText;

	/// <summary>
	/// Native plugin instance, filled by AndroidInit half a second after Start; it stays null until
	/// then, or if the lookup fails.
	/// </summary>
	AndroidJavaObject ajObj;

	/// <summary>
	/// Last unit id and kind read from the unit fields by TouchCharaGet.
	/// </summary>
	int mSelectCharID;
	int mSelectCharKind;

	/// <summary>
	/// Story cursors: mStoryIndex selects a story by position, and the other three hold the stage,
	/// chapter and event ids used for id-based lookups and for choosing a chapter in getChapter.
	/// </summary>
	int mStoryIndex;
	int mStoryStageId;
	int mStoryChapterId;
	int mStoryEventId;

	void Awake()
	{
		// An empty chapter list means game data has not been loaded, so the scene sends the user
		// to Title instead of running with empty GlobalData.
		if(GlobalData.Get ().chapter_data.Count<=0)
		{
			SceneManager.LoadScene ("Title");
			return;
		}
	}

	// Use this for initialization
	void Start()
	{
		// The native object is fetched with a delay rather than during Start, so TouchNativeTest
		// must tolerate ajObj still being null.
		base.Invoke("AndroidInit", 0.5f);

		this.versionText.text = "ver. " + GlobalData.Get().app_version;

		//	debugEnemyPlus
		this.EnemyPlusText.text = "敵キャラ\nプラス数：" + GlobalData.Get().debugEnemyPlus;

		// Starting at index 0 fills the story cursors and labels from the first story entry.
		mStoryIndex = 0;
      onUpdateStoryIndex();
   }

   // レベルマップへ
	public void Back()
	{
		SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Map");
	}

	// 全データリセット!
   public void AllDataReset()
	{
		StartCoroutine(GlobalData.Get().CreateNewUser(this));
	}

	// 指定したステージまでクリアしたことにする
	public void ChangeStageClearStatus()
	{
		// Both fields are parsed with int.Parse, so empty or non-numeric text throws before any
		// data changes.
		int viewChapterIndex = int.Parse (chapter.text);
		int stageIndex = int.Parse (stage.text);

		// Example with chapter 2 and stage 3: clear_chapter becomes 1, chapters 0 and 1 get clear
		// flag 1, and every later chapter gets 0.
		GlobalData.Get ().clear_chapter = viewChapterIndex - 1;
		for (int chapterIndex = 0; chapterIndex < GlobalData.Get ().CHAPTER_NUMBER; chapterIndex++) {
			if (chapterIndex < viewChapterIndex) {
				GlobalData.Get ().chapter_clear_flag [chapterIndex] = 1;
			} else {
				GlobalData.Get ().chapter_clear_flag [chapterIndex] = 0;
			}

			GlobalData.Chapter data = GlobalData.Get ().chapter_data [chapterIndex];
			// Every chapter but the last is walked up to STAGE_MAX stages, while the last chapter
			// uses STAGE_NUMBER.
			int MAX = ((chapterIndex != GlobalData.Get ().CHAPTER_NUMBER - 1) ? GlobalData.Get ().STAGE_MAX : GlobalData.Get ().STAGE_NUMBER);
			for (int i = 0; i < MAX; i++) {
				// With chapter 2 and stage 3, all stages of chapter index 0 open, stages 0 to 2 of
				// chapter index 1 open, and every other stage closes and has its clear counter set
				// to 0.
				if (chapterIndex < viewChapterIndex - 1 || (chapterIndex == viewChapterIndex - 1 && i < stageIndex)) {
					data.stage_open_flag [i] = 1;
				} else {
					data.stage_open_flag [i] = 0;
					data.stage_clear_counter [i] = 0;
				}
			}

			// The modified entry is stored back into the list so the list holds the change even
			// when Chapter is a value type.
			GlobalData.Get ().chapter_data [chapterIndex] = data;
		}

		// Progress is saved before the Map scene loads, so the map reads the new flags.
		GlobalData.Get ().StageDataSave ();

		SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Map");
	}


	/// <summary>
	/// JavaのプラグインのAPI確認用
	/// </summary>
	public void TouchNativeTest()
	{
		// ajObj is null until AndroidInit has run, so the test call is skipped before that.
		if (ajObj != null) {
			string testString1 = string.Empty;
			string testString2 = string.Empty;
			ajObj.Call ("purchaseStart",testString1,testString2);
		}
	}

	/// <summary>
	/// Android初期化
	/// </summary>
	public void AndroidInit()
	{
		// The Java class is disposed after getInstance returns; only the returned instance is kept
		// in ajObj.
		using (var ajc = new AndroidJavaClass ("com.renlevex.pine.PurchasePlugin")) {
			ajObj = ajc.CallStatic<AndroidJavaObject> ("getInstance");
		}
	}

	/// <summary>
	/// お金を取得する
	/// </summary>
	public void TouchCoinGet()
	{
		// The sum is compared against the cap only to show a limit message; control still goes on
		// to the request below.
		if (this.DEBUG_GET_MONEY + GlobalData.Get().money > (long)GlobalData.Get().MONEY_MAX)
		{
			ModalMessage.Open("上限です", "これ以上はコインを増やせません", null, null, null);
		}
		ItemData.AcuireType present = ItemData.AcuireType.Present;
		// item_data is a JSON array with one entry built by string concatenation, e.g.
		// [{"item_id":6,"amount":100000}].
		string value = "[{\"item_id\":" + 6 + ",\"amount\":" + this.DEBUG_GET_MONEY.ToString() + "}]";
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("item_data", value);
		dictionary.Add("type", ((int)present).ToString());
		dictionary.Add("coin", "0");
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/item/item_get_history", dictionary, delegate (string str)
		{
			// Local money changes only inside the success callback, so a failed request leaves the
			// client total unchanged.
			GlobalData.Get().addMoney(this.DEBUG_GET_MONEY);
		}, null);
	}

	/// <summary>
	/// ダイヤを取得する
	/// </summary>
	public void TouchStoreCointGet()
	{
		// Same pattern as TouchCoinGet with the diamond amount; the message does not stop the
		// request.
		if (this.DEBUG_GET_DIAMOND + GlobalData.Get().getStoreCoin() > (long)GlobalData.Get().STORE_COIN_MAX)
		{
			ModalMessage.Open("上限です", "これ以上はダイヤを増やせません", null, null, null);
		}
		ItemData.AcuireType present = ItemData.AcuireType.Present;
		string value = "[{\"item_id\":" + 7 + ",\"amount\":" + this.DEBUG_GET_DIAMOND.ToString() + "}]";
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("item_data", value);
		dictionary.Add("coin", "0");
		dictionary.Add("type", ((int)present).ToString());
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/item/item_get_history", dictionary, delegate (string str)
		{
			// On success the local diamond total grows by the same 1000 that was sent.
			GlobalData.Get().addStoreCoin_2(this.DEBUG_GET_DIAMOND);
		}, null);
	}

	/// <summary>
	/// おでんの取得する
	/// </summary>
	public void TouchOdenGet()
	{
		// Oden uses a separate endpoint that takes only an amount, and no callback updates the
		// local oden count.
		if (this.DEBUG_GET_ODEN + GlobalData.Get().getOden() > GlobalData.Get().ODEN_MAX)
		{
			ModalMessage.Open("上限です", "これ以上はおでんを増やせません", null, null, null);
		}
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("amount", this.DEBUG_GET_ODEN.ToString());
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/add_oden", dictionary, null, null);
	}

	/// <summary>
	/// バンドルの読み込み済みキャッシュをクリアする
	/// </summary>
	public void TouchBundleCacheClear()
	{
		// The bundles are reloaded only when the cache clear reports success.
		if (Caching.CleanCache()) {
			AssetBundleLoad bundleLoad = AssetManager.instance.transform.GetComponent<AssetBundleLoad>();
			bundleLoad.ReloadAllBundle();
		}
	}

	/// <summary>
	/// 動画視聴リワード#    設定
	/// </summary>
	// ----------------------------------------------------------------------------------------------
	public void TouchMovie()
	{
		// Looks up the reward utility by object name, registers this object as the reward source
		// for the retry id, and then plays the movie for that same id.
		GameObject utilityObject = GameObject.Find("AdfurikunMovieRewardUtility");
		AdfurikunMovieRewardUtility movieRewardUtility = utilityObject.GetComponent<AdfurikunMovieRewardUtility>();
		movieRewardUtility.setMovieRewardSrcObject(this.gameObject, AdfurikunAccessUtil.GetRetryID());

		Debug.Log("ViewMovieAd");
		movieRewardUtility.playMovieReward(AdfurikunAccessUtil.GetRetryID());
	}
	// ----------------------------------------------------------------------------------------------
	void MovieRewardCallback(ArrayList vars)
	{
		// vars[0] carries the status as an int, which is cast to the utility's status enum;
		// prepare and start events are only logged, while finish and failure also show a localized
		// message.
		int movieSts = (int) vars[0];

		GameStrings gs = GameStrings.GetInstance();

		AdfurikunMovieRewardUtility.ADF_MovieStatus movieStatus = (AdfurikunMovieRewardUtility.ADF_MovieStatus) movieSts;
		switch(movieStatus)
		{
			case AdfurikunMovieRewardUtility.ADF_MovieStatus.PrepareSuccess:	// 動画準備完了
				Debug.Log("PrepareSuccess");
				break;

			case AdfurikunMovieRewardUtility.ADF_MovieStatus.StartPlaying:		// 動画再生開始
				Debug.Log("StartPlaying");
				break;

			case AdfurikunMovieRewardUtility.ADF_MovieStatus.FinishedPlaying:	// 動画再生終了（動画再生終了なので常に成功）
				Debug.Log("FinishedPlaying");
				ModalMessage.Open (gs.GetString("DEBUG_MOVIE_AD_SUCCESS_TITLE"), gs.GetString("DEBUG_MOVIE_AD_SUCCESS_MESSAGE"),null,null,null);
				break;

			case AdfurikunMovieRewardUtility.ADF_MovieStatus.FailedPlaying:		// 動画再生失敗
				Debug.Log("FailedPlaying");
				ModalMessage.Open (gs.GetString("DEBUG_MOVIE_AD_FAIL_TITLE"), gs.GetString("DEBUG_MOVIE_AD_FAIL_MESSAGE"),null,null,null);
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// キャラ全開放
	/// </summary>
	public void TouchAllCharaGet()
	{
		// Every encyclopedia flag is set to 1 locally before the request; the Title reload after
		// success then brings in the server's unit data.
		for (int i = 0; i < GlobalData.Get().enemy_zukan_open_flag.Count; i++) {
			GlobalData.Get().enemy_zukan_open_flag[i] = 1;
		}

		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// bool.ToString gives "False", so the server receives that capitalized text as
		// voice_unlock.
		dictionary.Add("voice_unlock", false.ToString());

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/unit/unit_data_all", dictionary, delegate (string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
		}, null);
	}

	/// <summary>
	/// ボイス開放
	/// </summary>
	public void TouchVoiceRelease()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/unit/unit_voice_all_unlock", null, delegate(string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
		}, null);
	}

	/// <summary>
	/// ときめきポイント200取得
	/// </summary>
	public void TouchPresentLimitGet()
	{
		// Fire-and-forget request with no callback, so nothing local changes.
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/present/twohandred", null);
	}

	/// <summary>
	/// 所持アイテム上限値
	/// </summary>
	public void TouchItemMax()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/item/itemmax", null);
	}

	/// <summary>
	/// イベントポイント取得
	/// </summary>
	public void TouchEventPointGet()
	{
		string eventIdStr = this.EventIdField.text;
		string point = this.EventPointField.text;
		int eventId;
		// The event id must parse and already be a key in event_point; otherwise the method
		// returns without a message or request.
		if (int.TryParse(eventIdStr, out eventId))
		{
			if (!GlobalData.Get().event_point.ContainsKey(eventId))
			{
				return;
			}
		}
		else
		{
			return;
		}
		// The point text goes through int.Parse here and uint.Parse in the callback, so
		// non-numeric input throws before any request is sent.
		if (int.Parse(point) + GlobalData.Get().event_point[eventId] > GlobalData.Get().EVENT_POINT_MAX)
		{
			ModalMessage.Open("上限です", "これ以上はイベントポイントを増やせません", null, null, null);
		}
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("event_id", eventIdStr);
		dictionary.Add("event_point", point);
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/event/add_eventpoint", dictionary, delegate (string str)
		{
			// The local point total grows only after the server accepts the request.
			GlobalData.Get().event_point[eventId] += uint.Parse(point);
		}, null);
	}

	/// <summary>
	/// エネミーのプラスされる数を設定する（スクリプト駆動）
	/// </summary>
	public void EnemyPlus()
	{
		int enemyPlus = Int32.Parse (EnemyPlusField.text);
		// Zero or negative values leave the stored count as it was, but the label is refreshed
		// either way.
		if (enemyPlus > 0) {
			GlobalData.Get ().debugEnemyPlus = enemyPlus;
		}

		//　表示を更新
		this.EnemyPlusText.text = "敵キャラ\nプラス数：" + GlobalData.Get().debugEnemyPlus;
	}
		


	/// <summary>
	/// キャラクターを取得
	/// </summary>
	public void TouchCharaGet()
	{
		mSelectCharID = int.Parse(UnitIdField.text);
		mSelectCharKind = int.Parse(UnitKindField.text);

		//　キャラクター取得処理
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("kind", mSelectCharKind.ToString());
		dictionary.Add("unit_id", mSelectCharID.ToString());

		// The server response is handed to UpdateUnitStatus, which mirrors the granted unit into
		// local data.
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/unit/unit_data", dictionary, new Action<string>(UpdateUnitStatus), null);
	}
	private void UpdateUnitStatus(string iJsonString)
	{
		JSONObject jsonObject = new JSONObject(iJsonString);
		// The response's kind and value fields are reduced by one before use; e.g. kind 2 and
		// value 5 become kind 1 and unit id 4.
		int kind = jsonObject.GetFieldAsInt("kind") - 1;
		int unit_id = jsonObject.GetFieldAsInt("value") - 1;
		int oden = jsonObject.GetFieldAsInt("oden");

		UserUnitVoices.Data voiesLock =	UserUnitVoices.Get(unit_id, kind);
		// A missing or empty voice record is created with seven lock slots and registered; e.g.
		// unit id 4 with kind 1 gets Key (4 + 1) * 10 + 1 = 51.
		if (voiesLock.VoiceLocks == null || voiesLock.VoiceLocks.Length == 0) {
			voiesLock.VoiceLocks = new int[7];
			voiesLock.Id = 0;
			voiesLock.Kind = kind;
			voiesLock.UnitId = unit_id;
			voiesLock.Key = (voiesLock.UnitId + 1) * 10 + voiesLock.Kind;
			UserUnitVoices.Add(voiesLock);
		}
		// voice_lock_1 to voice_lock_7 are copied into slots 0 to 6, overwriting any earlier
		// values.
		for (int i = 1; i <= 7; i++)
		{
			voiesLock.VoiceLocks[i-1] = jsonObject.GetFieldAsInt("voice_lock_"+i);
		}

		GlobalData.Get().AddRareOden(oden);

		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// After the local updates, the user unit list is fetched again with the stored identity
		// headers, and UserData.LoadUserData3 handles the result.
		dictionary.Add("User-id", GlobalData.Get().user_id);
		dictionary.Add("User-uuid", GlobalData.Get().uuid);
		dictionary.Add("User-hash", GlobalData.Get().uuid_check);

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.USER_UNIT), dictionary, new Action<string>(UserData.LoadUserData3));
	}


	/// <summary>
	/// ミニゲーム関連のリセット
	/// </summary>
	public void TouchMiniGameReset()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/reset_minigame", null, delegate(string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Map");
		}, null);
	}

	/// <summary>
	/// ローカルプッシュ
	/// </summary>
	public void TouchLocalPush()
	{
		// The delay text is parsed with Int32.Parse and passed as-is to register all local pushes.
		int setime = Int32.Parse (PushSecondField.text);
		Util.RegistLocalPushAll (setime);
	}
	
	public void TouchStaminaLimitReset()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/reset_stamina", null, delegate(string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
		}, null);
	}

	public void TouchPocketMoneyReset()
	{
		// The empty callback means nothing local is refreshed after the reset; the same holds for
		// the room slot and gift count resets below.
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/room/reset_today_pocket_money", null, delegate(string str)
		{
		}, null);
	}

	public void TouchRoomSlotReset()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/room/reset_room_slot", null, delegate(string str)
		{
		}, null);
	}

	public void TouchPocketMoneyLvReset()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/room/reset_oden_gift_count", null, delegate(string str)
		{
		}, null);
	}

	public void TouchPocketMoneyLvSelect()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("money_lv", PocketMoneyLvField.text);
		// group_id is always sent as "1"; only the money level comes from the field.
		dictionary.Add("group_id", "1");

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/room/choose_money_lv", dictionary, delegate(string str)
		{
		}, null);
	}

	// 無限SCP時間”1分”or”1時間”
	public void TouchInfiniteSCPTimeReset(int time_type)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// The category code selects which timed item the shared reset endpoint acts on, and
		// time_type comes from the button's argument.
		dictionary.Add("item_category", "1006");
		dictionary.Add("time_type", time_type.ToString());

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/item/reset_time_items", dictionary, delegate(string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
		}, null);
	}

	// コイン・EP2倍”1分”or”1時間”
	public void TouchCoinEpDoubleTimeReset(int time_type)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// Same endpoint as TouchInfiniteSCPTimeReset with a different item category.
		dictionary.Add("item_category", "1007");
		dictionary.Add("time_type", time_type.ToString());

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/item/reset_time_items", dictionary, delegate(string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
		}, null);
	}

	// 出撃人数追加
	public void TouchSortieCountReset()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/team/reset_add_sortie", null, delegate(string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
		}, null);
	}

	// ログインボーナス
	public void TouchLoginBonusReset()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// The field holds a 1-based step and the server receives it 0-based for both step and
		// sp_step; e.g. typing 3 sends "2".
		dictionary.Add("step", (int.Parse(LoginBonusField.text) - 1).ToString());
		dictionary.Add("sp_step", (int.Parse(LoginBonusField.text) - 1).ToString());

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/logbo/reset_step", dictionary, delegate(string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
		}, null);

	}

   /// <summary>
   /// デバック用の利用するストーリーのインデックスを1つ進める
   /// </summary>
   public void TouchEventStoryNext()
   {
      var maxStoryIndex = StoryData.Length - 1;
      // Clamps the index to the last story; e.g. with 10 stories, pressing Next at index 9 keeps
      // it at 9.
      mStoryIndex = Mathf.Min(mStoryIndex = mStoryIndex + 1, maxStoryIndex);

      onUpdateStoryIndex();
   }

   /// <summary>
   /// デバック用の利用するストーリーのインデックスを1つ戻す
   /// </summary>
   public void TouchEventStoryPrev()
   {
      // Clamps at 0 so Prev never yields a negative index.
      mStoryIndex = Mathf.Max(mStoryIndex = mStoryIndex - 1, 0);

      onUpdateStoryIndex();
   }

   public void TouchStoryLoaded()
   {
      // Looks the story up by the stage, chapter and event cursors rather than by index; id -1
      // means no match, and the method then does nothing.
      var targetStory = StoryData.GetData(mStoryStageId, mStoryChapterId, mStoryEventId);
      if (targetStory.id == -1) { return; }

      //　開放したイベントフラグを利用した形にしておく
      GlobalData.Get().story_open_flag[targetStory.id] = 1;

      updateStoryParameter();
   }

   public void TouchStoryUnLoaded()
   {
      var targetStory = StoryData.GetData(mStoryStageId, mStoryChapterId, mStoryEventId);
      if (targetStory.id == -1) { return; }

      //　開放したイベントフラグを未使用の形に戻す
      GlobalData.Get().story_open_flag[targetStory.id] = 0;

      // The clear counter is reset only when the stage cursor is inside the chapter's counter
      // list.
      if (mStoryStageId < getChapter().stage_clear_counter.Count) {
      	getChapter().stage_clear_counter[mStoryStageId] = 0;
      }

      updateStoryParameter();
   }

   public void TouchStoryUnloadedAll()
	{
		// Walks every story by position, skipping ids with no entry in story_open_flag, and for
		// the rest clears the open flag and the matching stage clear counter.
		for (int i = 0; i < StoryData.Length; i++)
		{
			var story = StoryData.GetData(i);
			if (!GlobalData.Get().story_open_flag.ContainsKey(story.id)){
				continue;
			}
			GlobalData.Get().story_open_flag[story.id] = 0;
			// Picks the chapter the same way as getChapter, with the story's own ids in place of
			// the cursors.
			GlobalData.Chapter storyChapter = GlobalData.Get().event_stage_data.ContainsKey(story.event_id - 1)
				? GlobalData.Get().event_stage_data[story.event_id - 1]
				: GlobalData.Get().chapter_data[story.chapter_id];
			if (story.stage_id < storyChapter.stage_clear_counter.Count)
			{
				storyChapter.stage_clear_counter[story.stage_id] = 0;
			}
		}
	}

   public void TouchOpenModalStory()
   {
      var targetStory = StoryData.GetData(mStoryStageId, mStoryChapterId, mStoryEventId);
      // Opens the story viewer only for a matched story; a negative id means no match.
      if (targetStory.id < 0) { return; }

      ModalStory.Open(targetStory.chapter_id,
           targetStory.stage_id,
           targetStory.event_id,
           null,
           false);
   }

   public void TouchStageIDNext()
   {
      // The Next handlers have no upper bound, so the cursors can move past any existing story,
      // and the labels then show "---".
      mStoryStageId++;
      updateStoryParameter();
   }

   public void TouchStageIDPrev()
   {
      mStoryStageId = Mathf.Max(mStoryStageId = mStoryStageId - 1, 0);
      updateStoryParameter();
   }

   public void TouchChapterIDNext()
   {
      mStoryChapterId++;
      updateStoryParameter();
   }

   public void TouchChapterIDPrev()
   {
      mStoryChapterId = Mathf.Max(mStoryChapterId = mStoryChapterId - 1, 0);
      updateStoryParameter();
   }

   public void TouchEventIDNext()
   {
      mStoryEventId++;
      updateStoryParameter();
   }

   public void TouchEventIDPrev()
   {
      mStoryEventId = Mathf.Max(mStoryEventId = mStoryEventId - 1, 0);
      updateStoryParameter();
   }

	/// <summary>
	/// リセット対象のイベントステージリセット
	/// </summary>
	public void TouchEventStageReset()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// Sends stage_id -1 to the same endpoint that TouchEventStageSetProgress uses with a typed
		// stage id.
		dictionary.Add("event_id", EventStageResetEventId.text);
		dictionary.Add("stage_id", "-1");

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/event/reset_stage", dictionary, delegate(string str)
		{
		}, null);
	}

	/// <summary>
	/// リセット対象のイベントステージ進捗設定
	/// </summary>
	public void TouchEventStageSetProgress()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("event_id", EventStageResetEventId.text);
		dictionary.Add("stage_id", EventStageResetStageId.text);

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/event/reset_stage", dictionary, delegate(string str)
		{
		}, null);
	}

   public void TouchResumeButton()
   {
      // The resume data from the server is stored in GlobalData before the Resume scene loads,
      // since that scene reads it.
      SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.USER_RESUME), null, delegate(string str)
      {
         GlobalData.Get().resumeData.SetData(new JSONObject(str));
         SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Resume");
      });
   }

   /// <summary>
   /// Selects a story by mStoryIndex and copies its chapter, stage and event ids into the cursors,
   /// so the id-based handlers act on it afterwards.
   /// </summary>
   private void onUpdateStoryIndex()
   {
      StoryIndex.text = mStoryIndex.ToString();

      var targetStory = StoryData.GetData(mStoryIndex);
      // With no story at the index, the stage, text and loaded labels show "---" and the cursors
      // keep their previous values.
      if (targetStory.id == -1) {
         StageID.text = "---";
         StoryText.text = "---";
         LoadedEventStory.text = "---";
         return;
      }

      mStoryChapterId = targetStory.chapter_id;
      mStoryStageId = targetStory.stage_id;
      mStoryEventId = targetStory.event_id;

      //　ストーリー情報を更新
      StageID.text = mStoryStageId.ToString();
      ChapterID.text = mStoryChapterId.ToString();
      EventID.text = mStoryEventId.ToString();
      StoryText.text = targetStory.text;
      EventStoryID.text = targetStory.id.ToString();
      bool isLoaded = GlobalData.Get().story_open_flag[targetStory.id] == 1;
      LoadedEventStory.text = isLoaded.ToString().ToUpper();
      
      var targetChapter = getChapter();

      int clearCount = 0;
		// The bounds check leaves clearCount at 0 for stage ids outside the chapter's counter
		// list.
		if (mStoryStageId < getChapter().stage_clear_counter.Count) {
			clearCount = getChapter().stage_clear_counter[mStoryStageId];
		}

      // A story counts as opened when its flag is 1 or its stage has been cleared at least once;
      // e.g. flag 0 with clear count 2 shows TRUE.
      bool isOpened = GlobalData.Get().story_open_flag[targetStory.id] == 1 ||
                 clearCount > 0;
      StoryOpened.text = isOpened.ToString().ToUpper();
   }

   /// <summary>
   /// Unlike onUpdateStoryIndex, this keeps the cursors as they are and looks the story up from
   /// them, so it runs after a cursor moves or a flag changes.
   /// </summary>
   private void updateStoryParameter()
   {
      StageID.text = mStoryStageId.ToString();
      ChapterID.text = mStoryChapterId.ToString();
      EventID.text = mStoryEventId.ToString();

      var targetStory = StoryData.GetData(mStoryStageId, mStoryChapterId, mStoryEventId);
      if (targetStory.id == -1) {
         StoryText.text = "---";
         LoadedEventStory.text = "---";
         EventStoryID.text = "---";
         StoryOpened.text = "---";
         return;
      }

      StoryText.text = targetStory.text;
      EventStoryID.text = targetStory.id.ToString();
      bool isLoaded = GlobalData.Get().story_open_flag[targetStory.id] == 1;
      LoadedEventStory.text = isLoaded.ToString().ToUpper();
      
      var targetChapter = getChapter();

      int clearCount = 0;
		if (mStoryStageId < getChapter().stage_clear_counter.Count) {
			clearCount = getChapter().stage_clear_counter[mStoryStageId];
		}

      bool isOpened = GlobalData.Get().story_open_flag[targetStory.id] == 1 ||
                 clearCount > 0;

      StoryOpened.text = isOpened.ToString().ToUpper();
   }

   /// <summary>
   /// Event ids are 1-based against 0-based event_stage_data keys; e.g. event 3 looks up key 2, and
   /// when no such key exists the main chapter at mStoryChapterId is used.
   /// </summary>
   private GlobalData.Chapter getChapter() {
      GlobalData.Chapter chapter;
      if (GlobalData.Get().event_stage_data.ContainsKey(mStoryEventId-1)) {
         chapter = GlobalData.Get().event_stage_data[mStoryEventId-1];
      }
      else {
         chapter = GlobalData.Get().chapter_data[mStoryChapterId];
      }

      return chapter;
   }

	/// <summary>
	/// 指定したミッションをクリア
	/// </summary>
	public void TouchMissionClear()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("mission_type", MissionTypeField.text);

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/mission/complete", dictionary, delegate(string str)
		{
		}, null);
	}

	/// <summary>
	/// ミッションを全てクリア
	/// </summary>
	public void TouchMissionClearAll()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/mission/all_complete", null, delegate(string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Map");
		}, null);
	}

	/// <summary>
	/// 指定したミッションをリセット
	/// </summary>
	public void TouchMissionReset()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("mission_type", MissionTypeField.text);

		// Both mission resets and the all-complete handler reload the Map scene on success, while
		// single completion stays in this scene.
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/mission/reset", dictionary, delegate(string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Map");
		}, null);
	}

	/// <summary>
	/// ミッションを全てリセット
	/// </summary>
	public void TouchMissionResetAll()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/mission/all_reset", null, delegate(string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Map");
		}, null);
	}

	/// <summary>
	/// エンブレムをIDで取得
	/// </summary>
	public void EmblemGetByID()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("emblem_id", EmblemId.text);

		// No callback is given, so the single emblem grant does not change the scene.
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/emblem/add_emblem", dictionary);
	}

	/// <summary>
	/// エンブレムを全て取得
	/// </summary>
	public void EmblemGetAll()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/emblem/add_emblem_all", null, delegate(string str)
		{
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Map");
		}, null);
	}

    /// <summary>
    /// 派遣リストの設定時間をシフトさせる
    /// </summary>
    public void DispatchSetTime()
    {
        // Unparsable text becomes 0, which fails the range check, so no request is sent.
        var dispatchListNo = 0;
        if (!int.TryParse(DispatchNoField.text, out dispatchListNo)) 
        {
            dispatchListNo = 0;
        }

        var plusTime = 0;
        if (!int.TryParse(DispatchEndMinutes.text, out plusTime))
        {
            plusTime = 0;
        }

        // The request goes out only for list numbers 1 to 10 and a positive minute count; the raw
        // field text, not the parsed value, is sent.
        if (dispatchListNo >= 1 && dispatchListNo <= 10 &&
                 plusTime > 0)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("dispatch_list_no", DispatchNoField.text);
            dictionary.Add("plus_time", DispatchEndMinutes.text);

            SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/dispatch/time_set", dictionary);
        }
    }

    /// <summary>
    /// 派遣リストを完了にしておく
    /// </summary>
    public void DispatchComp()
    {
        var dispatchListNo = 0;
        if (!int.TryParse(DispatchNoField.text, out dispatchListNo))
        {
            dispatchListNo = 0;
        }

        // Same 1 to 10 list range check as DispatchSetTime, without the minutes field.
        if (dispatchListNo >= 1 && dispatchListNo <= 10)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("dispatch_list_no", DispatchNoField.text);

            SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/dispatch/time_comp", dictionary);
        }
    }

    /// <summary>
    /// 全ての派遣リストを完了にしておく
    /// </summary>
    public void DispatchCompAll()
    {
        SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/dispatch/time_comp_all", null);
    }

    /// <summary>
    /// 派遣リストを更新する
    /// </summary>
    public void DispatchListUpdate()
    {
        var dispatchListNo = 0;
        if (!int.TryParse(DispatchNoField.text, out dispatchListNo))
        {
            dispatchListNo = 0;
        }

        if (dispatchListNo >= 1 && dispatchListNo <= 10)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("dispatch_list_no", DispatchNoField.text);

            SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/dispatch/list_update", dictionary);
        }
    }

    /// <summary>
    /// 全ての派遣リストを更新する
    /// </summary>
    public void DispatchListUpdateAll()
    {
        SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/dispatch/list_update_all", null);
    }

    /// <summary>
    /// 派遣リストを指定した設定へ強制セットする
    /// </summary>
    public void DispatchListSet()
    {
        var dispatchListNo = 0;
        if (!int.TryParse(DispatchNoField.text, out dispatchListNo))
        {
            dispatchListNo = 0;
        }

        var setDispatchId = 0;
        // The minutes field is read here as the dispatch id to force onto the list.
        if (!int.TryParse(DispatchEndMinutes.text, out setDispatchId))
        {
            setDispatchId = 0;
        }


        if (dispatchListNo >= 1 && dispatchListNo <= 10 &&
            setDispatchId > 0)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("dispatch_list_no", DispatchNoField.text);
            dictionary.Add("dispatch_id", DispatchEndMinutes.text);

            SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/dispatch/list_set", dictionary);
        }
    }

    /// <summary>
    /// 派遣リストをリセットする
    /// </summary>
    public void DispatchListReset()
    {
        SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "debug/dispatch/list_reset", null);
    }


    /// <summary>
    /// 演出タイプを設定する
    /// </summary>
    public void SetDispatchStagingType()
    {
        var setStagingType = 0;
        if (!int.TryParse(DispatchStagingType.text, out setStagingType))
        {
            setStagingType = 0;
        }

        var setMessage = string.Empty;
        // Only maps the number to a label and shows a message; nothing is sent or stored, and
        // values outside 0 to 4 show the same label as 1.
        switch (setStagingType)
        {
        case 0:
            setMessage = "デフォルト";
            break;
        case 1:
            setMessage = "成功";
            break;
        case 2:
            setMessage = "大成功";
            break;
        case 3:
            setMessage = "失敗";
            break;
        case 4:
            setMessage = "大失敗";
            break;
        default:
            setMessage = "成功";
            break;
        }

        ModalMessage.Open(string.Empty, string.Format("演出タイプを{0}に変更しました", setMessage));
    }

    /// <summary>
    /// 演出番号を設定する
    /// </summary>
    public void SetDispatchStagingNo()
    {
        var setStagingType = 0;
        if (!int.TryParse(DispatchStagingType.text, out setStagingType))
        {
            setStagingType = 0;
        }

        // Only echoes the parsed number in a message, with unparsable text shown as 0; nothing is
        // sent or stored.
        ModalMessage.Open(string.Empty, string.Format("演出番号を{0}に変更しました", setStagingType));
    }
}
