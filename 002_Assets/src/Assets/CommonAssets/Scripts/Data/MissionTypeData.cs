/*
 * Defines the numeric codes that identify mission types. The codes are grouped so that dividing
 * one by 10000 gives its group number; for example, 30005 / 10000 = 3, as for every base upgrade
 * member.
 */
using UnityEngine;


/// <summary>
/// Holds no state; the codes are reached as MissionTypeData.eMissionType.
/// </summary>
public class MissionTypeData
{
	/// <summary>
	/// Every member has an explicit int value, so adding or reordering members shifts no other
	/// member's code. Editing a value, however, changes which member an incoming int casts to, and
	/// an int not listed still casts, just to an unnamed value.
	/// </summary>
	public enum eMissionType
	{
		COMPLETE_DAILY_MISSION = 1,        // デイリーミッション
		GET_EVENT_POINT        = 10001,    // イベント用ポイント取得
		GET_EVENT_ID_POINT     = 11000,    // 開催しているイベントIDで取得
		CLEAR_STAGE            = 20001,    // ステージクリア BS2_RW_035
		CLEAR_STAGE_COUNT      = 21000,    // ステージクリア回数 BS2_RW_036
		GET_STAGE_SILVER       = 22000,    // ステージ銀冠取得 BS2_RW_039
		GET_STAGE_GOLD         = 23000,    // ステージ金冠取得
		BASE_ATTACK_POWER_LV   = 30001,    // 本塁パワー強化
		BASE_ATTACK_RANGE_LV   = 30002,    // 本塁打飛距離強化
		BASE_ATTACK_CHARGE_LV  = 30003,    // 本塁打貯球時間強化
		BASE_LIFE_LV           = 30004,    // 体力強化
		BASE_CHARA_COOL_LV     = 30005,    // チャクワンタイム強化
		BASE_AP_CHARGE_LV      = 30006,    // ストライカー回復強化
		BASE_AP_MAX_LV         = 30007,    // ストライカー上限強化
		/// <summary>
		/// Like 11000, 21000 and 52000, this code is a round multiple of 1000, not a step such as
		/// 30001 to 30007.
		/// </summary>
		PLAY_GACHA             = 40000,    // ガチャする（応援する）回数
		LV_UP_UNIT             = 50001,
		OVER_LIMIT_UNIT        = 51001,    // 限界突破
		GET_CHARA              = 52000,    // キャラゲット
		GET_UNIT               = 53000,    // ユニットゲット
		UNIT_ALL_LEVEL         = 54000,    // 所持ユニット全てが指定レベル以上
		GET_RARE_UNIT          = 55000,    // レアキャラ入手
		USE_ITEM               = 60001,    // アイテム使用
		GET_COIN               = 70001,
		USE_COIN               = 70002,
		FIRST_DIGIT_COIN       = 70101,    // コインの数値が指定数値の位である
		GET_RAREODEN           = 80001,
		USE_RAREODEN           = 80002,
		GET_STORE_COIN         = 90001,
		USE_STORE_COIN         = 90002,
		LV_UP_POCKET_MONEY     = 100001,   // お小遣いのレベルが指定レベルに到達した
		PLAY_WHISTLE           = 100002,   // ホイッスルが吹かれた
		SCREEN_SHOT            = 100003,
		GET_POCKET_MONEY        = 101000,  // お小遣い
		TAP_CHARA              = 102000,   // 任意のキャラをタップ
		GIVE_RAREODEN_CHARA     = 103000,  // あげたキャラ回数
		LOGIN                  = 110001,
		LOGIN_DATE             = 111000,   // ログインボーナスが任意の日になる
		PLAY_SPECIAL_BONUS     = 120001,
		HIT_SPECIAL_BONUS      = 120002,   // スペシャルボーナスが的に当たった回数
		SHOT_CANNON            = 130001,   // 大砲が発射
		TAP_CHIBITA            = 140001,   // ちびタマをタップした
		/// <summary>
		/// Motion variants follow as consecutive codes 150002 to 150006 in the same group 15.
		/// </summary>
		DISP_LIB_YONGIN        = 150001,
		DISP_LIB_YONGIN_SECOND_MOTION = 150002,
		DISP_LIB_YONGIN_THIRD_MOTION = 150003,
		DISP_LIB_YONGIN_RIGHT_MOTION = 150004,
		DISP_LIB_YONGIN_CATCHER_MOTION = 150005,
		DISP_LIB_YONGIN_PITCHER_MOTION = 150006,
		OPEN_VOICE             = 151000,   // ボイスを聞く
		DISP_CREDIT            = 160001,
		DISP_INFORMATION       = 160002,
		ON_NOTIFICATION        = 160003,
		TRANSITION_REVIEW      = 160004,
		/// <summary>
		/// At 160005, this is the highest code and fits well within int range.
		/// </summary>
		ISSUE_PASSWORD         = 160005,   // パスワード発行
	}
}
