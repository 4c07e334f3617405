// ======================================================================== //
// 属性（ユニットの取得条件などを合成・換装・学習条件などに流用する）
// ======================================================================== //

public enum ConditionType
{
    /// <summary>
    /// Zero, so an unassigned ConditionType field reads as NONE.
    /// </summary>
    NONE                        = 0,     // 条件なんてないぜ。

    /// <summary>
    /// 99999 lies inside the 70001–99999 range declared at the bottom for game progress.
    /// </summary>
    LOCK                        = 99999, // ロック（ゲーム開始時）

    //イベント系 10001 ~ 19999
    GET_EVENT_POINT             = 10001, // マップ報酬のポイント獲得

    //マップ系 20001 ~ 29999
    CLEAR_MAIN_STAGE            = 20001, // メインストーリーの第xxxステージをクリアした状態か
    /// <summary>
    /// Numbered 1000 above CLEAR_MAIN_STAGE, still within the map range.
    /// </summary>
    TOTAL_CLEAR_STAGE           = 21001, // 累計ステージクリア数

    //オソマツ君育成系 30001 ~ 39999
    LEVEL_UP_BASE_ENDURANCE     = 30004, // 基地防御力の育成レベル
    LEVEL_UP_BASE_COOL_DOWN     = 30005, // 基地のAPクールダウン時間の育成レベル
    LEVEL_UP_BASE_AP_SPEED      = 30006, // 基地のAP貯蓄速度の育成レベル
    LEVEL_UP_BASE_AP_LIMIT      = 30007, // 基地の上限APの育成レベル
    /// <summary>
    /// The bomb values 30001–30003 are lower than the base values above; the explicit numbers, not
    /// the declaration order, decide each value.
    /// </summary>
    LEVEL_UP_BOM_POWER          = 30001, // ボムのダメージの育成レベル
    LEVEL_UP_BOM_RANGE          = 30002, // ボムのダメージ範囲
    LEVEL_UP_BOM_COOLDOWN       = 30003, // ボムのクールダウン時間

    //ガチャ系 40001 ~ 49999
    PLAY_NORMAL_GACHA           = 40001, // 通常ガチャを引いている
    PLAY_RARE_GACHA             = 40002, // レアガチャを引いている
    PLAY_EVENT_GACHA            = 40003, // イベントガチャを引いている

    //ユニット系 50001 ~ 59999
    LEVEL_UP_UNIT               = 50001, // ユニット育成レベルが第x.y以上
    /// <summary>
    /// 51001 opens a thousand block separate from LEVEL_UP_UNIT at 50001 and from the character
    /// block at 52001.
    /// </summary>
    OVER_LIMIT_UNIT             = 51001, // 第x回目のリミットオーバー以上のユニットが存在する。
    /// <summary>
    /// The GET_*_KIND members run consecutively from 52001 to 52016, one per character.
    /// </summary>
    GET_OSOMATSU_KIND           = 52001, // x種類の「おそ松」を獲得している
    GET_KARAMATSU_KIND          = 52002, // x種類の「カラ松」を獲得している
    GET_CHOROMATSU_KIND         = 52003, // x種類の「チョロ松」を獲得している
    GET_ICHIMATSU_KIND          = 52004, // x種類の「一松」を獲得している
    GET_JUSHIMATSU_KIND         = 52005, // x種類の「十四松」を獲得している
    GET_TODOMATSU_KIND          = 52006, // x種類の「トド松」を獲得している
    GET_MATSUZOU_KIND           = 52007, // x種類の「松造」を獲得している
    GET_MATSUYO_KIND            = 52008, // x種類の「松代」を獲得している
    GET_SHONOSUKE_KIND          = 52009, // x種類の「祥之助」を獲得している
    GET_CHIBITA_KIND            = 52010, // x種類の「チビ太」を獲得している
    GET_ESPER_NYANKO_KIND       = 52011, // x種類の「エスパーニャンコ」を獲得している
    GET_DEKAPAN_KIND            = 52012, // x種類の「デカパン」を獲得している
    GET_HATABOU_KIND            = 52013, // x種類の「ハタ坊」を獲得している
    GET_DAYON_KIND              = 52014, // x種類の「ダヨーン」を獲得している
    GET_TOTOKO_KIND             = 52015, // x種類の「トト子」を獲得している
    GET_IYAMI_KIND              = 52016, // x種類の「イヤミ」を獲得している

    //アイテム系 60001 ~ 69999
    USE_ITEM                    = 60001, // アイテムを使用した

    //ゲームの進行系 70001 ~ 99999
    TOTAL_GET_COIN              = 70001, // 累計入手コイン数
    /// <summary>
    /// 80001 also falls in the game progress range, ten thousand above TOTAL_GET_COIN.
    /// </summary>
    TOTAL_GET_ODEN              = 80001, // 累計入手おでん数

    /// <summary>
    /// 52017 is one above GET_IYAMI_KIND, the last member of the 52001–52016 block.
    /// </summary>
    MAX                         = 52017,
}
