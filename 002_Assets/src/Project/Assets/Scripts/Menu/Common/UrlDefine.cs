using System;

/// <summary>
/// APIのURL定義.
/// 接続先は設定 GAME_SERVER_URL (既定 http://127.0.0.1:8080/).
/// </summary>
public class UrlDefine
{
	public enum Kind
	{
		NONE,					// 接続先そのもの (debug/... は呼び出し側で付ける)
		ACTHIVE_BUFF_ITEM,
		ASSET_BUNDLE_BASE,
		ASSET_BUNDLE_LIST,
		COST_STAGE_POINT,
		DISPATCH_COMP,
		DISPATCH_GIVEUP,
		DISPATCH_START,
		EVENT_CHECK,
		EVENT_MAP_DATA,
		EVENT_STAGE_DATA,
		EVENT_STAGE_PROGRESS,
		GACHA_PLAY_EVENT,
		GACHA_PLAY_NORMAL,
		GACHA_PLAY_RARE,
		GACHA_PLAY_TICKET,
		GACHA_SETTING_USERDATA,
		GACHA_UNIT_LIST,
		GET_APP_VERSION,
		GET_EVENT_POINT,
		GET_PRESENT_BOX_INFO,
		GET_PRESENT_COUNT,
		GET_PRESENT_HISTORY,
		GOOGLE_PLAY_STORE,		// ストアのページ
		LOGIN_BONUS_TO_BOX,
		MAINTENANCE_CHECK,
		MAINTENANCE_PARTIAL,
		MASTER_VERSION_LIST,
		MINIGAME_FINISHED,
		MINIGAME_START,
		MOVIE_REWARD,
		MOVIE_REWARD_DATA,
		ODEN_DEALINGS,
		ODEN_DEALINGS_PURCHASE,
		PAYMENT_START,
		RECEIVE_PRESENT_BOX,
		SEND_PRESENT_BOX,
		SHERE_URL,				// シェア用のページ
		SNS_CHECK,
		SORTIE_MAIN_FLAG,
		STAGE_COST_POINT_HEAL,
		STORE_BONUS_DATA,
		STORY_CHAPTER,
		TAKEOVER_CONFIRM,		// 引き継ぎ確認のページ
		UNIT_DATA_VOICE,
		USER_BASE,
		USER_COIN,
		USER_HEAL,
		USER_INFO_UPDATE,
		USER_NOW_DISPATCH,
		USER_OWN,
		USER_RESUME,
		USER_ROOM_GIFT_ODEN,
		USER_ROOM_MOVIE_DATA,
		USER_ROOM_MOVIE_REWARD,
		USER_ROOM_POCKET_MONEY,
		USER_ROOM_UNLOCK_SLOT,
		USER_STAGE_PROGRESS,
		USER_TAKEOVER,			// 機種変更の引き継ぎ
		USER_UNIT,
		VOICE_FIRST_PLAY,
		VOICE_ONE,
		VOICE_UNITS,
	}

	// タイトルの読み込みで使うAPI: 失敗してもタイトルへ戻る選択肢は出さずに再送する
	private static readonly Kind[] sTitleKinds = {
		Kind.NONE, Kind.MAINTENANCE_CHECK, Kind.MAINTENANCE_PARTIAL, Kind.GET_APP_VERSION, Kind.MASTER_VERSION_LIST,
		Kind.USER_OWN, Kind.USER_COIN, Kind.USER_UNIT, Kind.USER_STAGE_PROGRESS, Kind.USER_BASE, Kind.VOICE_UNITS,
		Kind.USER_INFO_UPDATE, Kind.ACTHIVE_BUFF_ITEM, Kind.USER_NOW_DISPATCH, Kind.ODEN_DEALINGS, Kind.ASSET_BUNDLE_LIST,
		Kind.EVENT_CHECK, Kind.EVENT_STAGE_DATA, Kind.GET_EVENT_POINT, Kind.EVENT_MAP_DATA, Kind.STORY_CHAPTER,
	};

	/// <summary>
	/// URLを取得. パスは種別名を小文字にして最初の _ を / にしたもの (USER_OWN -> user/own).
	/// </summary>
	public static string Get(Kind kind)
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:8080/";
		if (!url.EndsWith("/")) url += "/";
		if (kind == Kind.NONE) return url;

		string path = kind.ToString().ToLower();
		int i = path.IndexOf('_');
		return url + path.Substring(0, i) + "/" + path.Substring(i + 1) + (kind == Kind.ASSET_BUNDLE_BASE ? "/" : "");
	}

	/// <summary>
	/// エラー表示に付けるコード (APIの番号-エラー番号).
	/// </summary>
	public static string GetErrorText(string url, int error)
	{
		return string.Format("\n(エラーコード : {0}-{1})", (int)GetKind(url), error);
	}

	/// <summary>
	/// 通信失敗時に再送かタイトルへ戻るかを選ばせるか.
	/// </summary>
	public static bool IsRetryYesNo(string url)
	{
		return Array.IndexOf(sTitleKinds, GetKind(url)) < 0;
	}

	private static Kind GetKind(string url)
	{
		url = url.Split('?')[0];
		foreach (Kind kind in Enum.GetValues(typeof(Kind))) {
			if (kind != Kind.NONE && url == Get(kind)) return kind;
		}
		return Kind.NONE;
	}
}
