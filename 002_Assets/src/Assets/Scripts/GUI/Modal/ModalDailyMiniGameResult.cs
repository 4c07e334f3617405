/*
 * Shows the daily mini-game result with numbers that count up one after another. SetupLayout loads
 * sprites, fills the texts, stores the counts, resets the counters to zero and locks the buttons.
 * After the open animation, CallbackOpenedAnimation starts one count-up coroutine per value and
 * staggers the next start by one second only when a value is positive. It then unlocks the buttons
 * after the summed delay. Tapping the skip panel stops every count-up, writes the final strings
 * recorded in list_skip_info_ and unlocks at once. SetupLayout has to run before the open
 * animation ends, because the count-ups read the stored fields when they start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalDailyMiniGameResult : ModalPresentBoxGet {
    [SerializeField] private Image image_title_bg_ = null;
    [SerializeField] private Image image_ok_ = null;
    [SerializeField] private Image image_bonus_list_ = null;
    [SerializeField] private Image image_modal_inside_ = null;
    [SerializeField] private Image image_dot_line_ = null;
    [SerializeField] private Image image_straight_line_ = null;
    [SerializeField] private Image image_frame_hit_ = null;
    [SerializeField] private Image image_frame_bonus_ = null;
    [SerializeField] private Image image_frame_reward_ = null;
    [SerializeField] private Image image_reward_dot_line_ = null;
    [SerializeField] private Image image_reward_balloon_bg_ = null;
    [SerializeField] private Image image_reward_balloon_ = null;
    [SerializeField] private Image image_details_bg_ = null;
    [SerializeField] private Image image_details_frame_series_ = null;
    [SerializeField] private Image image_details_frame_possession_ = null;
    [SerializeField] private Image image_details_frame_login_days_ = null;
    [SerializeField] private Image image_details_icon_max_possession_ = null;
    [SerializeField] private Image image_details_icon_max_login_days_ = null;
    [SerializeField] private Text text_base_name_ = null;
    [SerializeField] private Text text_hit_count_ = null;
    [SerializeField] private Text text_name_ = null;
    [SerializeField] private Text text_break_coin_ = null;
    [SerializeField] private Text text_tap_coin_ = null;
    [SerializeField] private Text text_coin_count_ = null;
    [SerializeField] private GameObject object_reward_root_ = null;
    [SerializeField] private Text text_bonus_ = null;
    [SerializeField] private Text text_gradeup_count_ = null;
    [SerializeField] private GameObject object_bonus_list_root_ = null;
    [SerializeField] private Text text_details_series_name_ = null;
    [SerializeField] private Text text_details_possession_ = null;
    [SerializeField] private Text text_details_login_days_ = null;
    [SerializeField] private RectTransform trans_window_ = null;
    [SerializeField] private Button button_skip_pannel_ = null;

    /// <summary>
    /// Stored by SetupLayout and read when CallbackOpenedAnimation builds the count-ups; they stay
    /// zero until SetupLayout has run.
    /// </summary>
    private int tap_count_ = 0;
    private int get_base_coin_ = 0;
    private int get_tap_coin_ = 0;
    private int get_total_coin_ = 0;
    private int over_kill_count_ = 0;
    /// <summary>
    /// A wallet-category bonus is counted up after the other values; any other category is shown at
    /// once as name×count by SetupLayout.
    /// </summary>
    private DailyMiniGameSceneFsm.DestructionBonus bonus_ = null;

    /// <summary>
    /// "{0:#,0}" adds thousands separators, so 12345 becomes "12,345"; the size tags shrink the
    /// unit text after the number.
    /// </summary>
    private static readonly string kFormatHitCount = "{0:#,0}<size=30>HIT</size>";
    private static readonly string kFormatCoinCount = "{0:#,0}<size=36>コイン</size>";
    private static readonly string kFormatCoinDetailsCount = "+{0:#,0}<size=26>コイン</size>";
    private static readonly string kFormatGradeUp = "{0}";

    /// <summary>
    /// Pop effect on each finished number: a PING_PONG_ONCE scale tween toward 1.5x lasting 0.2
    /// seconds.
    /// </summary>
    private static readonly float kNumberScaleEffectSize = 1.5f;
    private static readonly float kNumberScaleEffectDuration = 0.2f;

    /// <summary>
    /// Height taken off both the inside panel and the window when the reward section is hidden.
    /// </summary>
    private static readonly float kReduceHeight = 50.0f;

    /// <summary>
    /// Gates OK, Cancel and Details; set false by SetupLayout and true again only by
    /// EnableButtonRoutine or SkipRoutine.
    /// </summary>
    private bool is_enable_button_ = false;

    /// <summary>
    /// is_enable_details_ blocks a second Details tap while the scale tween runs;
    /// is_visible_details_ holds the state the last tween heads toward.
    /// </summary>
    private bool is_enable_details_ = true;
    private bool is_visible_details_ = false;

    private System.Action on_click_cancel_delegator_ = null;
    private System.Action on_click_ok_delegator_ = null;

    public System.Action OnClickCancelDelegator { set { on_click_cancel_delegator_ = value; } }
    public System.Action OnClickOkDelegator { set { on_click_ok_delegator_ = value; } }

    /// <summary>
    /// Pairs a text with its final formatted string so a skip can jump straight to the end value;
    /// the private parameterless constructor allows no instance without a target.
    /// </summary>
    private class EffectSkipInfo
    {
        UnityEngine.UI.Text text_ = null;
        string value_ = string.Empty;
        public EffectSkipInfo(UnityEngine.UI.Text text, string value)
        {
            text_ = text;
            value_ = value;
        }
        private EffectSkipInfo() { }
        public UnityEngine.UI.Text TargetText { get { return text_; } }
        public void AttachTextValue() { text_.text = value_; }
    }
    /// <summary>
    /// list_skip_info_ holds entries only for positive values plus a wallet bonus; list_coroutine_
    /// keeps every started IEnumerator so StopCoroutine can be given the same instance.
    /// </summary>
    private List<EffectSkipInfo> list_skip_info_ = new List<EffectSkipInfo>();
    private List<IEnumerator> list_coroutine_ = new List<IEnumerator>();
    
    /// <summary>
    /// Opens the prefab by name and stores both callbacks on the base fields; callback_closed_ is
    /// later fired by the CloseAnimation override below.
    /// </summary>
    public static ModalDailyMiniGameResult OpenWithCallback(System.Action callback_opened, System.Action callback_closed, GameObject other = null)
    {
        var modal = Open<ModalDailyMiniGameResult>("ModalDailyMiniGameResult", other);
        modal.callback_opened_ = callback_opened;
        modal.callback_closed_ = callback_closed;
        return modal;
    }

    /// <summary>
    /// Taps are ignored until counting finishes or is skipped; the optional delegate runs before
    /// Close.
    /// </summary>
    public void OnClickCancel()
    {
        if (false == is_enable_button_) { return; }
        if (null != on_click_cancel_delegator_) { on_click_cancel_delegator_(); }
        this.Close();
    }

    public void OnClickOk()
    {
        if (false == is_enable_button_) { return; }
        if (null != on_click_ok_delegator_) { on_click_ok_delegator_(); }
        this.Close();
    }

    protected override void CallbackOpenedAnimation()
    {
        base.CallbackOpenedAnimation();

        // Trace with tap 30, base coin 0, tap coin 10, total 40, over kill 0 and no bonus: hit
        // starts at 0 s, break coin and tap coin at 1 s, total at 2 s, grade-up at 3 s, and the
        // buttons unlock at 3 s.
        var delay_each_time = 1.0f;
        var delay = 0.0f;
        IEnumerator routine = null;

        // A zero value still gets a routine, which waits, writes the value and pops, but it adds
        // no delay and no skip entry.
        routine = CountupRoutine(text_hit_count_, kFormatHitCount, tap_count_, delay_each_time, delay);
        list_coroutine_.Add(routine);
        StartCoroutine(routine);
        if (0 < tap_count_) 
        { 
            delay += delay_each_time;
            list_skip_info_.Add(new EffectSkipInfo(text_hit_count_, string.Format(kFormatHitCount, tap_count_)));
        }
        routine = CountupRoutine(text_break_coin_, kFormatCoinDetailsCount, get_base_coin_, delay_each_time, delay);
        list_coroutine_.Add(routine);
        StartCoroutine(routine);
        if (0 < get_base_coin_) 
        { 
            delay += delay_each_time;
            list_skip_info_.Add(new EffectSkipInfo(text_break_coin_, string.Format(kFormatCoinDetailsCount, get_base_coin_)));
        }
        routine = CountupRoutine(text_tap_coin_, kFormatCoinDetailsCount, get_tap_coin_, delay_each_time, delay);
        list_coroutine_.Add(routine);
        StartCoroutine(routine);
        if (0 < get_tap_coin_) 
        { 
            delay += delay_each_time;
            list_skip_info_.Add(new EffectSkipInfo(text_tap_coin_, string.Format(kFormatCoinDetailsCount, get_tap_coin_)));
        }
        routine = CountupRoutine(text_coin_count_, kFormatCoinCount, get_total_coin_, delay_each_time, delay);
        list_coroutine_.Add(routine);
        StartCoroutine(routine);
        if (0 < get_total_coin_) 
        { 
            delay += delay_each_time;
            list_skip_info_.Add(new EffectSkipInfo(text_coin_count_, string.Format(kFormatCoinCount, get_total_coin_)));
        }
        routine = CountupRoutine(text_gradeup_count_, kFormatGradeUp, over_kill_count_, delay_each_time, delay);
        list_coroutine_.Add(routine);
        StartCoroutine(routine);
        if (0 < over_kill_count_) 
        { 
            delay += delay_each_time;
            list_skip_info_.Add(new EffectSkipInfo(text_gradeup_count_, string.Format(kFormatGradeUp, over_kill_count_)));
        }
        // Only a wallet bonus is counted up, with the item name appended to the format; unlike the
        // values above, it adds delay and a skip entry without checking Count.
        if (null != bonus_) 
        {
            var category = (int)bonus_.Category;
            if (ItemData.IsWallet(category))
            {
                var format = "{0:#,0}" + ItemData.GetName(category);
                routine = CountupRoutine(text_bonus_, format, bonus_.Count, delay_each_time, delay);
                list_coroutine_.Add(routine);
                StartCoroutine(routine);
                delay += delay_each_time;
                list_skip_info_.Add(new EffectSkipInfo(text_bonus_, string.Format(format, bonus_.Count)));
            }
        }

        // Each count-up lasts delay_each_time, so this fires once the last positive count-up has
        // finished; the skip panel stays up until then.
        StartCoroutine(EnableButtonRoutine(delay));

        button_skip_pannel_.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hiding the panel right away keeps a second tap from starting another SkipRoutine.
    /// </summary>
    public void OnTapSkipPanel()
    {
        StartCoroutine(SkipRoutine());
        button_skip_pannel_.gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles the details list between full and zero scale with EaseOutCirc; the flag flips after
    /// the tween starts, and taps stay blocked for the same 0.25 s given to the tween.
    /// </summary>
    public void OnClickDetails()
    {
        if (false == is_enable_button_) { return; }
        if (false == is_enable_details_) { return; }
        is_enable_details_ = false;
        var delay = 0.25f;
        MyTween.Add(
            object_bonus_list_root_, 
            delay,
            0.0f,
            MyTween.Loop.ONCE)
                .Scale(
                    !is_visible_details_ ? Vector3.one : Vector3.zero, 
                    new MyTween.Easing(MyTween.EaseOutCirc));
        is_visible_details_ = !is_visible_details_;
        StartCoroutine(EnableDetailsRoutine(delay));
    }

    private IEnumerator EnableDetailsRoutine(float delay_time)
    {
        yield return new WaitForSeconds(delay_time);
        is_enable_details_ = true;
    }

    /// <summary>
    /// Must be called after opening and before the open animation ends. The sprites come from the
    /// DailyMiniGame atlas, base_type goes to text_name_, and the details strings are shown exactly
    /// as given.
    /// </summary>
    public void SetupLayout(string base_name, string base_type, int tap_count, int get_base_coin, int get_tap_coin, int get_total_coin, string details_series, string details_possession, string details_login_days, int over_kill_count, bool is_possession_max, bool is_login_days_max, bool is_break, DailyMiniGameSceneFsm.DestructionBonus bonus)
    {
        image_title_bg_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "area_title_under", "/daily_minigame_ui");
        image_ok_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "ok_bt", "/daily_minigame_ui");
        image_bonus_list_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "BonusListBtn", "/daily_minigame_ui");
        image_modal_inside_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "ModalInside1", "/daily_minigame_ui");
        image_dot_line_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "LineDot1", "/daily_minigame_ui");
        image_straight_line_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "LineStraight1", "/daily_minigame_ui");
        image_frame_hit_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "Article1", "/daily_minigame_ui");
        image_frame_bonus_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "Article1", "/daily_minigame_ui");
        image_frame_reward_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "Article1", "/daily_minigame_ui");
        image_reward_dot_line_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "LineDot1", "/daily_minigame_ui");
        image_reward_balloon_bg_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "BalloonBg1", "/daily_minigame_ui");
        image_reward_balloon_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "BalloonFrame1", "/daily_minigame_ui");
        image_details_bg_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "MiniModalFrame", "/daily_minigame_ui");
        image_details_frame_series_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "Article1", "/daily_minigame_ui");
        image_details_frame_possession_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "Article1", "/daily_minigame_ui");
        image_details_frame_login_days_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "Article1", "/daily_minigame_ui");

        // Each max icon is active only when its flag is set, and its sprite is loaded only in that
        // case.
        image_details_icon_max_possession_.gameObject.SetActive(is_possession_max);
        if (image_details_icon_max_possession_.gameObject.activeSelf) 
        {
            image_details_icon_max_possession_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "MaxIcon", "/daily_minigame_ui");
        }
        image_details_icon_max_login_days_.gameObject.SetActive(is_login_days_max);
        if (image_details_icon_max_login_days_.gameObject.activeSelf) 
        {
            image_details_icon_max_login_days_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "MaxIcon", "/daily_minigame_ui");
        }

        text_base_name_.text = base_name;
        text_name_.text = base_type;
        text_gradeup_count_.text = string.Empty;
        text_details_series_name_.text = details_series;
        text_details_possession_.text = details_possession;
        text_details_login_days_.text = details_login_days;

        // Without a break the reward section hides, and the inside panel and window each lose
        // kReduceHeight; the subtraction repeats on every such call rather than setting a fixed
        // size.
        object_reward_root_.SetActive(is_break);
        if (false == object_reward_root_.activeSelf) {
            var rect_inside = image_modal_inside_.transform as RectTransform;
            var inside_size = rect_inside.sizeDelta;
            inside_size.y -= kReduceHeight;
            rect_inside.sizeDelta = inside_size;
            var window_size = trans_window_.sizeDelta;
            window_size.y -= kReduceHeight;
            trans_window_.sizeDelta = window_size;
        }

        // A wallet bonus text stays empty here so that CallbackOpenedAnimation can count it up.
        bonus_ = bonus;
        text_bonus_.text = string.Empty;
        if (null != bonus_) 
        {
            var category = (int)bonus_.Category;
            if (false == ItemData.IsWallet(category))
            {
                var gift_name = ItemData.GetName(category) + "×" + bonus_.Count;
                text_bonus_.text = gift_name;
            }
        }

        // Collapsed by zero scale but left active, so the Details tween can grow it.
        object_bonus_list_root_.transform.localScale = Vector3.zero;
        object_bonus_list_root_.SetActive(true);
        is_visible_details_ = false;

        // Starting values the count-ups begin from; they also remain as shown for zero values when
        // a skip stops those routines.
        text_hit_count_.text = string.Format(kFormatHitCount, 0);
        text_coin_count_.text = string.Format(kFormatCoinCount, 0);
        text_break_coin_.text = string.Format(kFormatCoinDetailsCount, 0);
        text_tap_coin_.text = string.Format(kFormatCoinDetailsCount, 0);
        text_gradeup_count_.text = "0";

        tap_count_ = tap_count;
        get_base_coin_ = get_base_coin;
        get_tap_coin_ = get_tap_coin;
        get_total_coin_ = get_total_coin;
        over_kill_count_ = over_kill_count;

        is_enable_button_ = false;
    }

    /// <summary>
    /// After delay_time, each frame of a positive number shows floor(number × elapsed ÷ duration):
    /// number 40 with duration 1 shows 20 at 0.5 s. The loop exits once elapsed reaches duration,
    /// so the exact final value is always written below. Zero or negative numbers jump straight to
    /// it.
    /// </summary>
    private IEnumerator CountupRoutine(Text target_text, string format, int number, float duration, float delay_time)
    {
        yield return new WaitForSeconds(delay_time);
        if (0 < number) 
        {
            var start_time = Time.time;
            while (true)
            {
                var now_time = Time.time;
                if (duration <= (now_time - start_time)) { break; }
                var rate = Mathf.Min((now_time - start_time) / duration, 1.0f);
                target_text.text = string.Format(format, Mathf.FloorToInt(number * rate));
                yield return new WaitForEndOfFrame();
            }
        }
        target_text.text = string.Format(format, number);
        MyTween.Add(
            target_text.gameObject, 
            kNumberScaleEffectDuration,
            0.0f, 
            MyTween.Loop.PING_PONG_ONCE)
                .Scale(
                    Vector3.one * kNumberScaleEffectSize, 
                    null);
    }

    /// <summary>
    /// Also hides the skip panel, since nothing remains to skip.
    /// </summary>
    private IEnumerator EnableButtonRoutine(float delay_time)
    {
        yield return new WaitForSeconds(delay_time);
        is_enable_button_ = true;
        button_skip_pannel_.gameObject.SetActive(false);
    }

    /// <summary>
    /// Writes only the recorded final strings and destroys any MyTween on those texts so a running
    /// pop stops. After one frame it resets each scale to one and replays the pop before unlocking.
    /// </summary>
    private IEnumerator SkipRoutine()
    {
        foreach (var coroutine in list_coroutine_)
        {
            StopCoroutine(coroutine);
        }
        foreach (var info in list_skip_info_)
        {
            info.AttachTextValue();
            var tween = info.TargetText.gameObject.GetComponent<MyTween>() as MyTween;
            if (null != tween)
            {
                Destroy(tween);
            }
        }

        // なぜか1フレーム待たないと表示されないので仕方なく…
        yield return new WaitForEndOfFrame();
        foreach (var info in list_skip_info_)
        {
            info.TargetText.transform.localScale = Vector3.one;
            MyTween.Add(
                info.TargetText.gameObject, 
                kNumberScaleEffectDuration,
                0.0f, 
                MyTween.Loop.PING_PONG_ONCE)
                    .Scale(
                        Vector3.one * kNumberScaleEffectSize, 
                        null);
        }
        is_enable_button_ = true;
    }

    // override 継承先でのCloseAnimation専用
    public override void CloseAnimation() {
        if (null != callback_closed_) { callback_closed_(); }
    }

}
