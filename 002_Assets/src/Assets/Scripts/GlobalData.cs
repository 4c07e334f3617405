using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// ゲーム全体で共有するデータ (GlobalData.Get())
/// 保存するものはフィールド名をキーに JSON で PlayerPrefs へ書き、次の起動の最初の Get() で読み戻す
/// </summary>
public class GlobalData
{
	public enum UnitIndex { NORMAL, RARE }
	public enum ScreenRateKind { Width, Height }

	// 章(イベント)ごとのステージ進行
	public struct Chapter
	{
		public List<int> stage_open_flag;
		public List<int> stage_clear_counter;
		public List<int> stage_clear_time;		// 最速クリア時間(秒)
		public int last_play_stage_id;

		// 全ステージを value で作る
		public void Init(int value)
		{
			stage_open_flag = NewList(STAGE_SLOT, value);
			stage_clear_counter = NewList(STAGE_SLOT, value);
			stage_clear_time = NewList(STAGE_SLOT, value);
			last_play_stage_id = 0;
		}
	}

	public class RoomMovieData { public int user_count, day_limit; }
	// バトル画面(このコードには無い)が設定する
	public class GameMain { public bool firstLineIsAbove = true; }

	const int STAGE_SLOT = 50;							// 1章のステージ枠
	const float BASE_WIDTH = 1136f, BASE_HEIGHT = 640f;	// 画面の基準サイズ
	const string HACKPROOF_KEY = "GlobalData", INTERRUPT_KEY = "interrupt_data", RECEIPT_KEY = "receipt_data";
	static readonly JsonSerializerOptions JSON_OPT = new JsonSerializerOptions { IncludeFields = true };
	static readonly string[] USER_KEYS = { "user_id", "uuid", "uuid_check", "password", "agreementCheck", "first_download", "today_news_view",
		"assetbundle_version", "master_data_version", "sound_bgm_val", "sound_se_val", "sound_voice_val", "effect_switch", "video_switch", "push_switch",
		"stage_cost_point", "max_stage_cost_point", "stage_cost_point_time", "infinite_scp_time", "infinite_scp_time_flg", "coin_ep_double_time",
		"coin_ep_double_time_flg", "battle_item_remember", "auto_button_remember", "battle_item_on_list", "resume_tutorial_flag", "sort_id",
		"rare_filter_values", "chara_group_filter_values", "attack_type_filter_values" };
	static readonly string[] GAME_KEYS = { "money", "store_coin", "store_coin_2", "rare_oden", "use_item_have_number", "event_point",
		"unit_open_flag", "unit_level", "unit_max_level", "unit_exceed", "ex_unit_open_flag", "ex_unit_level", "ex_unit_max_level", "ex_unit_exceed",
		"sortie_deck_data", "room_deck", "room_slot_num", "room_slot_max", "room_slot_unlock_cost", "pocket_money_lv", "pocket_money_exp", "base_lv",
		"login_bonus_lap", "login_bonus_date_id", "story_open_flag", "enemy_zukan_open_flag", "dead_enemy_ids", "tutorial_flag" };
	static readonly string[] STAGE_KEYS = { "chapter_data", "event_stage_data", "chapter_clear_flag", "clear_chapter" };
	static readonly string[] OTHER_KEYS = { "daily_minigame_flag", "room_tutorial_flag", "takeover_new_user", "room_played_words" };
	// 引き継ぎ画面が書くもの
	static readonly string[] TAKEOVER_KEYS = { "takeover_user_id", "takeover_uuid", "takeover_uuid_check",
		"takeover_pre_user_id", "takeover_pre_uuid", "takeover_pre_uuid_check" };

	static GlobalData sInstance;

	public readonly uint MONEY_MAX = 99999999, STORE_COIN_MAX = 999999, EVENT_POINT_MAX = 9999999;
	public readonly int ODEN_MAX = 99999, ITEM_HAVE_MAX = 999, ITEM_NUMBER = 10, USE_ITEM_HAVE_NUMBER = 10, HEAL_HP_COST = 5,
		CHAPTER_NUMBER = 5, STAGE_MAX = 10, STAGE_NUMBER = 10, CHARA_GROUP_NUMBER = 30, LOGIN_BONUS_NUMBER = 7, LOGIN_BONUS_RAP_MAX = 4,
		SORTIE_MAX = 10, SORTIE_UNIT_MAX = 10, AGREEMENT_VERSION = 1;
	public readonly string CHECK_SALT = "YOUR_CHECK_SALT", app_version = Application.version;
	public readonly int device_type = (Application.platform == RuntimePlatform.IPhonePlayer) ? 1 : 2;

	// ユーザー・通信
	public string user_id = "", uuid = "", uuid_check = "", password = "", assetbundle_version = "", master_data_version = "";
	public string takeover_user_id = "", takeover_uuid = "", takeover_uuid_check = "", takeover_pre_user_id = "", takeover_pre_uuid = "", takeover_pre_uuid_check = "";
	public int takeover_new_user, agreementCheck, first_download, today_news_view;
	public bool need_redownload_master, need_redownload_assetbundle, NowNetWorkFlag;
	public bool normal_gacha_maintenance, rare_gacha_maintenance, ios_payment_maintenance, android_payment_maintenance, nowStoreItemCampaign;
	public float api_timeout_interval = 30f;
	public GoogleAnalyticsV4 gaObj;
	public TimeSpan sub_server_time_span;				// サーバー時刻 - 端末時刻
	public DateTime user_game_start_time, campaignEndTime, next_logbo_time = DateTime.MaxValue;
	// 設定
	public float sound_bgm_val = 1f, sound_se_val = 1f, sound_voice_val = 1f;
	public int effect_switch = 1, video_switch, push_switch;	// push_switch 0:通知する
	// 所持品
	public uint money, store_coin, store_coin_2;		// store_coin:有償 store_coin_2:無償
	public int rare_oden;
	public Dictionary<int, int> use_item_have_number = new Dictionary<int, int>(), use_item_counter = new Dictionary<int, int>();
	public Dictionary<int, bool> use_item_flag = new Dictionary<int, bool>();
	public Dictionary<int, uint> event_point = new Dictionary<int, uint>();
	public List<int> battle_item_on_list = new List<int>();
	bool battle_item_remember, auto_button_remember;
	public DateTime infinite_scp_time, coin_ep_double_time;
	public bool infinite_scp_time_flg, coin_ep_double_time_flg;
	public int stage_cost_point, max_stage_cost_point;
	public DateTime stage_cost_point_time;
	// ユニット (unit_:通常 ex_unit_:レア)
	public List<int> unit_open_flag = new List<int>(), unit_level = new List<int>(), unit_max_level = new List<int>();
	public List<int> ex_unit_open_flag = new List<int>(), ex_unit_level = new List<int>(), ex_unit_max_level = new List<int>();
	List<int> unit_exceed = new List<int>(), ex_unit_exceed = new List<int>();
	Dictionary<int, List<UnitData>> units = new Dictionary<int, List<UnitData>>();
	public long DummyGetID = -1;						// 通信前に入手したユニットの仮の入手ID
	public List<int> enemy_zukan_open_flag = new List<int>();
	List<int> dead_enemy_ids = new List<int>();
	public int dead_enemy_count, debugEnemyPlus;
	// 編成
	SortieDeckContainer sortie_deck_data = new SortieDeckContainer();
	SortieDeck room_deck;
	public int room_slot_num, room_slot_max, room_slot_unlock_cost, sort_id, strategy_evnet_id_filter_values;
	public List<int> rare_filter_values = new List<int> { 0, 1, 2 }, chara_group_filter_values = new List<int> { -1, 0, 1, 2, 3, 4, 5 }, attack_type_filter_values = new List<int> { 1, 2, 3 };	// 初めは全部
	public bool teamEditFlag;
	// ステージ
	public List<Chapter> chapter_data = new List<Chapter>();
	public Dictionary<int, Chapter> event_stage_data = new Dictionary<int, Chapter>();	// キー: event_id - 1
	public List<int> chapter_clear_flag = new List<int>();
	public int clear_chapter, chapterId, stageId, eventId;
	public Dictionary<int, int> story_open_flag = new Dictionary<int, int>();
	List<int> tutorial_flag = new List<int>();
	int mMedalStage, mMedalChapter;
	public int room_tutorial_flag, resume_tutorial_flag, daily_minigame_flag;
	// ログインボーナス
	public int login_bonus_lap, login_bonus_date_id, special_login_bonus_max_step, special_login_bonus_step;
	public string special_login_bonus_logbo_id = "";
	public bool SpecialLoginBonusFlag;
	// ルーム
	public int pocket_money_lv, pocket_money_exp, movie_reward_user_count, movie_reward_day_limit;
	public bool is_receive_pocket_money;
	Dictionary<int, List<int>> room_played_words = new Dictionary<int, List<int>>();
	public RoomMovieData room_movie_data = new RoomMovieData();
	public int[] base_lv = { 1, 1, 1, 1, 1, 1, 1 };
	public ResumeUserData resumeData = new ResumeUserData();
	public MissionUserLocalData mission_user_local_data = new MissionUserLocalData();
	// バトル・派遣
	public UnitManager uManager;
	public GameMain gameMain;
	public Transform effectPanel;
	public float game_speed = 1f;
	public bool BattlePause, pauseFlag, battleBomPauseFlag, gameEndFlag, dispatchResultFlag, dispatchResultEndFlag;
	public int game_result_flag, gacha_type, dispatchResultId;
	public HackProofFloat battle_cost_point = new HackProofFloat(HACKPROOF_KEY), home_hp_ally = new HackProofFloat(HACKPROOF_KEY), home_hp_enemy = new HackProofFloat(HACKPROOF_KEY);
	// 画面 (基準サイズとの比率)
	public float screenRate, screenRateBase, screenWidth, screenHeight;
	public ScreenRateKind screenRateKind;
	public bool isIOS7;

	public static GlobalData Get()
	{
		if (sInstance == null) {
			sInstance = new GlobalData();
			sInstance.Load();
		}
		return sInstance;
	}

	GlobalData()
	{
		for (int i = 0; i <= USE_ITEM_HAVE_NUMBER; i++) {
			if (i > 0) use_item_have_number[1000 + i] = 0;
			use_item_have_number[1900 + i] = 0;
		}
		for (int i = 1001; i <= 1000 + ITEM_NUMBER; i++) {
			use_item_flag[i] = false;
			use_item_counter[i] = 0;
		}
		float w = Screen.width / BASE_WIDTH, h = Screen.height / BASE_HEIGHT;
		screenRate = screenRateBase = Mathf.Min(w, h);
		screenRateKind = (w > h) ? ScreenRateKind.Width : ScreenRateKind.Height;	// 余る方向
		screenWidth = BASE_WIDTH * screenRateBase;
		screenHeight = BASE_HEIGHT * screenRateBase;
	}

	//==================== 保存
	void Load()
	{
		foreach (string[] keys in new[] { USER_KEYS, GAME_KEYS, STAGE_KEYS, OTHER_KEYS, TAKEOVER_KEYS }) {
			foreach (string key in keys) {
				if (PlayerPrefs.HasKey(key)) {
					FieldInfo f = Field(key);
					f.SetValue(this, JsonSerializer.Deserialize(PlayerPrefs.GetString(key), f.FieldType, JSON_OPT));
				}
			}
		}
		mission_user_local_data.LoadGameData();
	}

	void Write(params string[] keys)
	{
		foreach (string key in keys) {
			FieldInfo f = Field(key);
			PlayerPrefs.SetString(key, JsonSerializer.Serialize(f.GetValue(this), f.FieldType, JSON_OPT));
		}
		PlayerPrefs.Save();
	}

	static FieldInfo Field(string key)
	{
		return typeof(GlobalData).GetField(key, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
	}

	// 章データなど、無いものを作る
	void EnsureData()
	{
		while (chapter_data.Count < CHAPTER_NUMBER) {
			Chapter c = new Chapter();
			c.Init(0);
			chapter_data.Add(c);
		}
		Pad(chapter_clear_flag, CHAPTER_NUMBER, 0);
		EventStoryLoad();
	}

	public void Save() { UserDataSave(); GameDataSave(); }
	public void UserDataSave() { Write(USER_KEYS); }
	public void GameDataSave() { EnsureData(); Write(GAME_KEYS); Write(STAGE_KEYS); mission_user_local_data.SaveGameData(); }
	public void StageDataSave() { EnsureData(); Write(STAGE_KEYS); }
	public void DailyMiniGameSave() { Write("daily_minigame_flag"); }
	public void RoomTutorialSave() { Write("room_tutorial_flag"); }
	public void TakeOverNewUserSave() { Write("takeover_new_user"); }
	public void TakeOverSave() { Write(TAKEOVER_KEYS); }
	public void SaveRoomPlayedWords() { Write("room_played_words"); }

	// 全データを消して新規ユーザーとしてタイトルからやり直す
	public IEnumerator CreateNewUser(MonoBehaviour owner)
	{
		GoogleAnalyticsV4 ga = gaObj;
		PlayerPrefs.DeleteAll();
		sInstance = new GlobalData();
		sInstance.gaObj = ga;
		yield return null;
		SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
	}

	public bool IsTakeOver() { return !string.IsNullOrEmpty(takeover_user_id); }
	public bool IsTakeOverNewUser() { return takeover_new_user == 1; }

	public void TakeOverDelete()
	{
		foreach (string key in TAKEOVER_KEYS) {
			Field(key).SetValue(this, "");
			PlayerPrefs.DeleteKey(key);
		}
	}

	public void TakeOverNewUserDelete()
	{
		takeover_new_user = 0;
		PlayerPrefs.DeleteKey("takeover_new_user");
	}

	// バトル中断データ
	public void createInterruptData()
	{
		PlayerPrefs.SetString(INTERRUPT_KEY, JsonSerializer.Serialize(new Dictionary<string, int> { { "event_id", eventId }, { "chapter_id", chapterId }, { "stage_id", stageId } }));
		PlayerPrefs.Save();
	}
	public void deleteInterruptData() { PlayerPrefs.DeleteKey(INTERRUPT_KEY); }
	public void deleteReceiptData() { PlayerPrefs.DeleteKey(RECEIPT_KEY); }

	// APIの udata_update: { GlobalDataのフィールド名: 値, ... }
	public void APIUpdateUserData(JSONObject j)
	{
		if (j == null || j.keys.Count == 0) {
			return;
		}
		SetFields(this, j);
		money = Math.Min(money, MONEY_MAX);
		store_coin = Math.Min(store_coin, STORE_COIN_MAX);
		store_coin_2 = Math.Min(store_coin_2, STORE_COIN_MAX - store_coin);
		rare_oden = Math.Min(rare_oden, ODEN_MAX);
		foreach (int key in new List<int>(use_item_have_number.Keys)) use_item_have_number[key] = Math.Min(use_item_have_number[key], ITEM_HAVE_MAX);
		foreach (int key in new List<int>(event_point.Keys)) event_point[key] = Math.Min(event_point[key], EVENT_POINT_MAX);
		Save();
	}

	static void SetFields(object o, JSONObject j)
	{
		for (int i = 0; i < j.keys.Count; i++) {
			FieldInfo f = o.GetType().GetField(j.keys[i]);
			if (f == null || f.IsInitOnly) {
				continue;
			}
			JSONObject v = j.list[i];
			Type t = f.FieldType;
			object cur = f.GetValue(o);
			if (t == typeof(DateTime)) {
				f.SetValue(o, Util.JSONObjectToDateTime(v));
			} else if (t.IsPrimitive || t == typeof(string)) {
				f.SetValue(o, Value(v, t));
			} else if (cur is IDictionary) {
				for (int k = 0; k < v.keys.Count; k++) ((IDictionary)cur)[int.Parse(v.keys[k])] = Value(v.list[k], t.GetGenericArguments()[1]);
			} else if (cur is IList<int>) {
				List<int> values = v.list.ConvertAll(x => (int)Value(x, typeof(int)));
				if (t.IsArray) {
					f.SetValue(o, values.ToArray());
				} else {
					((List<int>)cur).Clear();
					((List<int>)cur).AddRange(values);
				}
			} else if (cur != null && t.IsClass) {
				SetFields(cur, v);
			}
		}
	}

	static object Value(JSONObject v, Type t)
	{
		return Convert.ChangeType(v.ToString().Trim('"'), t, CultureInfo.InvariantCulture);
	}

	// 発動中の強化アイテム: [{ "item_category": 1006, "end_time": "yyyy-MM-dd HH:mm:ss" }, ...]
	public void LoadActhiveBuffItem(string txt)
	{
		foreach (JSONObject e in new JSONObject(txt).list) {
			if (!e.HasField("item_category")) {
				continue;
			}
			DateTime end = Util.JSONObjectToDateTime(e.GetField("end_time"));
			int category = e.GetFieldAsInt("item_category");
			if (category == (int)ItemData.ItemCategory.BattleNoCost_30) {
				infinite_scp_time = end;
				infinite_scp_time_flg = end > NowDateTime;
			} else if (category == (int)ItemData.ItemCategory.BattleRewardx2_30) {
				coin_ep_double_time = end;
				coin_ep_double_time_flg = end > NowDateTime;
			}
		}
		UserDataSave();
	}

	public DateTime NowDateTime { get { return DateTime.Now.Add(sub_server_time_span); } }

	//==================== 所持品
	public long getStoreCoin() { return (long)store_coin + store_coin_2; }
	public int getOden() { return rare_oden; }
	public void addMoney(int value) { money = (uint)Clamp((long)money + value, MONEY_MAX); }
	public void addStoreCoin_2(int value) { store_coin_2 = (uint)Clamp((long)store_coin_2 + value, (long)STORE_COIN_MAX - store_coin); }
	public void addOden(int value) { rare_oden = (int)Clamp((long)rare_oden + value, ODEN_MAX); }
	public void AddRareOden(int value) { addOden(value); }

	public void addItem(int category, int value)
	{
		if (category < (int)ItemData.ItemCategory.Items) {
			category += (int)ItemData.ItemCategory.BattleBomMax;	// ItemData.Kind で来た時
		}
		int have;
		use_item_have_number.TryGetValue(category, out have);
		use_item_have_number[category] = (int)Clamp(have + value, ITEM_HAVE_MAX);
	}

	// 無償分から使う
	public bool payStoreCoin(int cost)
	{
		if (cost < 0 || getStoreCoin() < cost) {
			return false;
		}
		uint free = Math.Min(store_coin_2, (uint)cost);
		store_coin_2 -= free;
		store_coin -= (uint)cost - free;
		return true;
	}

	static long Clamp(long value, long max) { return Math.Max(0L, Math.Min(value, max)); }

	public bool getBattleItemRememberFlag() { return battle_item_remember; }
	public bool getAutoButtonRememberFlag() { return auto_button_remember; }
	public void setBattleItemRememberFlag(bool flag) { battle_item_remember = flag; Write("battle_item_remember", "battle_item_on_list"); }
	public void setAutoButtonRememberFlag(bool flag) { auto_button_remember = flag; Write("auto_button_remember"); }
	public void resetBattleItemRememberList() { battle_item_on_list.Clear(); }

	// 使うバトルアイテムの一覧 "[1001,1004]"
	public string GetUseBattleItemList()
	{
		List<int> list = new List<int>();
		foreach (KeyValuePair<int, bool> p in use_item_flag) {
			if (p.Value) list.Add(p.Key);
		}
		return JsonSerializer.Serialize(list);
	}

	//==================== ユニット
	public List<UnitData> unit_data { get { return Units(0); } }
	public List<UnitData> rare_unit_data { get { return Units(1); } }
	public int NORMAL_UNIT_NUMBER { get { return unit_data.Count; } }
	public int RARE_UNIT_NUMBER { get { return rare_unit_data.Count; } }

	// 所持, レベル, 最大レベル, 限界突破
	List<int>[] UnitLists(int kind)
	{
		return (kind == 0) ? new[] { unit_open_flag, unit_level, unit_max_level, unit_exceed }
			: new[] { ex_unit_open_flag, ex_unit_level, ex_unit_max_level, ex_unit_exceed };
	}

	// マスターから kind の全ユニットを作り、保存してある所持状態を反映する
	List<UnitData> Units(int kind)
	{
		List<UnitData> list;
		if (!units.TryGetValue(kind, out list)) {
			units[kind] = list = new List<UnitData>();
		}
		UnitBaseData.GetInstance();
		int n = UnitBaseData.GetLength(kind);
		if (list.Count == n) {
			return list;
		}
		list.Clear();
		List<int>[] s = (kind == 0 || kind == 1) ? UnitLists(kind) : null;
		if (s != null) {
			foreach (List<int> l in s) Pad(l, n, 0);
		}
		for (int i = 0; i < n; i++) {
			UnitData u = new UnitData();
			u.setData(i, kind, (s != null) ? Math.Max(1, s[1][i]) : 1, (s != null) ? s[2][i] : 0, false);
			if (s != null) {
				if (s[3][i] > 0) u.setExceedLevel(s[3][i], false);
				u.setOpenFlag(s[0][i] == 1);
			}
			list.Add(u);
		}
		UnitData.updateHash();
		return list;
	}

	public UnitData GetUnitData(int id, int kind)
	{
		List<UnitData> list = Units(kind);
		if (0 <= id && id < list.Count) {
			return list[id];
		}
		UnitData u = new UnitData();
		u.setData(id, kind, 1);
		return u;
	}

	public bool UnitOpenFlag(int id, int kind)
	{
		return (kind == 0 || kind == 1) && 0 <= id && id < Units(kind).Count && UnitLists(kind)[0][id] == 1;
	}

	// 100000:通常 200000:レア + ユニット番号(1~) (value が 0 以外ならそれが番号)
	public bool UnitOpenFlagByItemCategory(int value, int category)
	{
		if (category < (int)ItemData.ItemCategory.NormalUnit) {
			return false;
		}
		int no = (value != 0) ? value : category % (int)ItemData.ItemCategory.NormalUnit;
		return UnitOpenFlag(no - 1, category / (int)ItemData.ItemCategory.NormalUnit - 1);
	}

	public void UnitOpen(int id, int kind, bool isSave)
	{
		UnitData u = GetUnitData(id, kind);
		List<int>[] s = UnitLists(kind);
		s[0][id] = 1;
		s[1][id] = Math.Max(1, s[1][id]);
		u.setData(id, kind, s[1][id], s[2][id]);
		u.setOpenFlag(true);
		s[2][id] = u.max_lv.GetUncheck();
		if (isSave) GameDataSave();
	}

	// 重なった時: 限界突破を1つ上げる (上がったら true)
	public bool OverLevelUp(int id, int kind, bool isSave)
	{
		UnitData u = GetUnitData(id, kind);
		int before = u.getExceedLevel();
		int maxLevel = u.setExceedLevel(before + 1, true);
		if (u.getExceedLevel() == before) {
			return false;
		}
		List<int>[] s = UnitLists(kind);
		s[2][id] = maxLevel;
		s[3][id] = u.getExceedLevel();
		if (isSave) GameDataSave();
		return true;
	}

	public void setDeadEnemyId(int id)
	{
		if (!dead_enemy_ids.Contains(id)) dead_enemy_ids.Add(id);
	}

	// 倒した敵を図鑑に載せる
	public void updateEnemyLibrary()
	{
		UnitBaseData.GetInstance();
		Pad(enemy_zukan_open_flag, UnitBaseData.GetLength(UnitBaseData.KIND_UNIT_ENEMY), 0);
		foreach (int id in dead_enemy_ids) {
			Pad(enemy_zukan_open_flag, id + 1, 0);
			enemy_zukan_open_flag[id] = 1;
		}
		dead_enemy_ids.Clear();
		Write("enemy_zukan_open_flag", "dead_enemy_ids");
	}

	//==================== 編成
	public List<SortieDeck> sortie_decks { get { return sortie_deck_data.sortie_decks; } }
	public List<int> sortie_unit_id { get { return MainDeck().sortie_unit_id; } }
	public List<int> sortie_unit_kind { get { return MainDeck().sortie_unit_kind; } }

	SortieDeck MainDeck()
	{
		return sortie_deck_data.sortie_decks.Find(deck => deck.main_flag == 1) ?? new SortieDeck();
	}

	public SortieDeckContainer GetSortieDeckData() { return sortie_deck_data; }
	public void SetSortieDeckData(SortieDeckContainer container) { sortie_deck_data = container; }

	// 同じチームIDは置き換える
	public void AddSortieDeckData(SortieDeckContainer container)
	{
		foreach (SortieDeck deck in container.sortie_decks) {
			sortie_deck_data.sortie_decks.RemoveAll(d => d.team_id == deck.team_id);
			sortie_deck_data.sortie_decks.Add(deck);
		}
	}

	public SortieDeck GetRoomDeckData() { return room_deck ?? (room_deck = new SortieDeck(room_slot_max)); }
	public void SetRoomDeckData(SortieDeck deck) { room_deck = deck; }

	//==================== ステージ
	Chapter ChapterOf(int chapter)
	{
		Chapter c;
		if (eventId > 0) {
			if (event_stage_data.TryGetValue(eventId - 1, out c)) return c;
		} else if (0 <= chapter && chapter < chapter_data.Count) {
			return chapter_data[chapter];
		}
		c = new Chapter();
		c.Init(0);
		return c;
	}

	public int getStageClearTime(int stage, int chapter)
	{
		mMedalStage = stage;
		mMedalChapter = chapter;
		List<int> times = ChapterOf(chapter).stage_clear_time;
		return (0 <= stage && stage < times.Count) ? times[stage] : 0;
	}

	// 直前に getStageClearTime したステージのメダル時間で判定 (3:金 2:銀 1:銅 0:なし)
	public int getMedalIDwithTime(float time)
	{
		StageMapData.Data d = (eventId > 0) ? StageMapData.GetEventData(mMedalStage, mMedalChapter) : StageMapData.GetNormalData(mMedalStage, mMedalChapter);
		if (time <= 0f) return 0;
		if (time <= d.gold_medal_time) return 3;
		if (time <= d.silver_medal_time) return 2;
		return (time <= d.bronze_medal_time) ? 1 : 0;
	}

	public bool isAllStageClear(int chapter, bool isEvent)
	{
		Chapter c;
		int count;
		if (isEvent) {
			if (!event_stage_data.TryGetValue(chapter, out c)) return false;
			count = EventStageMapData.LengthByEventId(chapter);
		} else {
			if (chapter < 0 || chapter_data.Count <= chapter) return false;
			c = chapter_data[chapter];
			count = (chapter != CHAPTER_NUMBER - 1) ? STAGE_MAX : STAGE_NUMBER;
		}
		for (int i = 0; i < count; i++) {
			if (c.stage_clear_counter[i] == 0) return false;
		}
		return true;
	}

	public bool isStageOpenNotClear(int chapter, int stage)
	{
		if (chapter < 0 || chapter_data.Count <= chapter) {
			return false;
		}
		Chapter c = chapter_data[chapter];
		return c.stage_open_flag[stage] == 1 && c.stage_clear_counter[stage] == 0;
	}

	// イベントの進行データを用意する (event_id - 1)
	public void EventDataLoad(int eventIndex)
	{
		if (!event_stage_data.ContainsKey(eventIndex)) {
			Chapter c = new Chapter();
			c.Init(0);
			event_stage_data[eventIndex] = c;
		}
	}

	// 読み込んだストーリーの確認フラグを用意する
	public void EventStoryLoad()
	{
		for (int i = 0; i < StoryData.Length; i++) {
			int id = StoryData.GetData(i).id;
			if (!story_open_flag.ContainsKey(id)) story_open_flag[id] = 0;
		}
	}

	// 初めてならフラグを立てて true
	public bool checkTutorialFlag(int no)
	{
		if (tutorial_flag.Contains(no)) {
			return false;
		}
		tutorial_flag.Add(no);
		Write("tutorial_flag");
		return true;
	}

	// 進行から済んだチュートリアルを戻す (チュートリアルのステージ(1章の3つ目まで)をクリア済みなら全部済み)
	public void restoreTutorialFlag()
	{
		if (chapter_data.Count == 0 || chapter_data[0].stage_clear_counter[2] == 0) {
			return;
		}
		foreach (int no in Enum.GetValues(typeof(Tutorial.FLAG))) {
			if (!tutorial_flag.Contains(no)) tutorial_flag.Add(no);
		}
		Write("tutorial_flag");
	}

	//==================== ルーム
	public List<int> GetRoomPlayedWords(int groupId)
	{
		List<int> list;
		if (!room_played_words.TryGetValue(groupId, out list)) {
			room_played_words[groupId] = list = new List<int>();
		}
		return list;
	}
	public void AddRoomPlayedWords(int groupId, int id) { GetRoomPlayedWords(groupId).Add(id); }
	public void ClearRoomPlayedWords(int groupId) { GetRoomPlayedWords(groupId).Clear(); }
	public void DeleteRoomPlayedWords() { room_played_words.Clear(); PlayerPrefs.DeleteKey("room_played_words"); }

	//==================== 共通
	static List<int> NewList(int n, int value)
	{
		List<int> list = new List<int>();
		Pad(list, n, value);
		return list;
	}

	static void Pad(List<int> list, int n, int value)
	{
		while (list.Count < n) list.Add(value);
	}
}
