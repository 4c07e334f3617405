/*
 * Runs a timed tapping mini game as a chain of state components. Init fetches the day's setup from
 * the server and builds the background, units and breakable base, then Tutorial, BeforeStart and
 * StartEffect lead into InGame, where each tap lowers the base's HP during a ten-second countdown.
 * The killing blow starts a halo effect that detours through BonusIntervalEffect and back, and
 * Pause can interrupt play. When time runs out, FinishEffect and BaseCollapse lead to Result,
 * which posts the tap count and shows the rewards before Exit loads the map. All states share HP,
 * tap count, timer and pause flags on the outer machine through ParentMachine, and each advances
 * by sending an event that CreateTransitionTable maps to the next state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Rides;

/// <summary>
/// The nested states write and read the fields below through ParentMachine. The machine itself only
/// holds the shared state, small query helpers and the transition table.
/// </summary>
public class DailyMiniGameSceneFsm : StateMachineBehaviour {

    #region enum
    
	public enum PlayState {
		Invalid = 0,
		Playable,
		AlreadyFinished = 9,
	}

    /// <summary>
    /// Event ids sent next to StateTable values. Pause and BonusEffect drive InGame's side trips to
    /// the Pause and BonusIntervalEffect states.
    /// </summary>
    protected enum EventState {
        Finished = 0,
        Pause,
        BonusEffect,
        ConnectionError,
    }

    #endregion // enum

    #region class

    /// <summary>
    /// Holds one reward entry read from the finish reply. Each public constructor sets either the
    /// kind or the category and leaves the other at its Money default. Result uses the category
    /// form with weight 0.
    /// </summary>
    public class DestructionBonus {
        private int weight_ = 0;
        private int count_ = 0;
        private ItemData.Kind kind_ = ItemData.Kind.Money;
        private ItemData.ItemCategory category_ = ItemData.ItemCategory.Money;

        public DestructionBonus(int weight, ItemData.Kind kind, int count) {
            weight_ = weight;
            kind_ = kind;
            count_ = count;
        }

        public DestructionBonus(int weight, ItemData.ItemCategory category, int count) {
            weight_ = weight;
            category_ = category;
            count_ = count;
        }
        private DestructionBonus() {
        }

        public int Weight {
            get {
                return weight_;
            }
        }

        public ItemData.Kind Kind {
            get {
                return kind_;
            }
        }

        public ItemData.ItemCategory Category {
            get {
                return category_;
            }
        }

        public int Count {
            get {
                return count_;
            }
        }
    }

    /// <summary>
    /// Common parent of every state, giving typed access to the owning machine.
    /// </summary>
    protected class Base : StateBaseBehaviour {
        protected DailyMiniGameSceneFsm machine_ = null;

        public DailyMiniGameSceneFsm ParentMachine {
            get {
                // Casts fsm_ on first use and caches the result. It stays null while fsm_ is
                // unset, which is why each state's OnEnable checks fsm_ before relying on it.
                if( null == machine_ ) {
                    machine_ = fsm_ as DailyMiniGameSceneFsm;
                }
                return machine_;
            }
        }
    }

    /// <summary>
    /// Short hold after the finish effect so the base's collapse can show before the result. It
    /// leaves with NORMAL to Result.
    /// </summary>
    protected class BaseCollapse : Base {
        private GameObject effect_object_ = null;

	    private void OnEnable() {
            // Does nothing while fsm_ is unset, the same guard every state uses in OnEnable.
            if( null == fsm_ ) {
                return;
            }

            StartCoroutine( DelayEnable() );
	    }

        private IEnumerator DelayEnable() {
            // A destroyed base (HP below 1) waits 0.125 s more, so the delay before Result is
            // 0.375 s instead of 0.25 s.
            if( 1 > ParentMachine.base_hp_ ) {
                yield return new WaitForSeconds( 0.125f );
            }
            yield return new WaitForSeconds( 0.25f );

            ParentMachine.SendEvent( ( int )StateTable.NORMAL );
        }

        private void FinishedBaseCollapse() {
            StartCoroutine( FinishedRoutine() );
        }

        private IEnumerator FinishedRoutine() {
            MyTween.Add( effect_object_, 0.3f, 0.0f ).FadeOut();
            Destroy( effect_object_, 0.3f );

            yield return new WaitForSeconds( 0.375f );

            ParentMachine.SendEvent( ( int )StateTable.NORMAL );
        }
    }

	/// <summary>
	/// Applies the pre-game ownership bonus and plays the bonus effect sequence before the start
	/// banner.
	/// </summary>
	protected class BeforeStart : Base {
        private void OnEnable() {
            if( null == fsm_ ) {
                return;
            }
            // The back button is hidden, and pause is shown but not clickable until InGame enables
            // it.
            ParentMachine.button_back_.gameObject.SetActive( false );
			ParentMachine.button_pause_.interactable = false;
            ParentMachine.button_pause_.gameObject.SetActive( true );

            // The collapse stage is captured before the bonus damage below. InGame's first
            // UpdateBaseCollapseStage then advances the base through every stage that damage
            // crosses.
            ParentMachine.prev_collapse_stage_ = ParentMachine.GetBaseCollapseStage();

            // Each owned unit (a true entry in list_possession_) takes kDamagePerUnit off the base
            // before any tap.
            ParentMachine.base_hp_ -= DailyMiniGameBonusEffectFsm.kDamagePerUnit *
                                    ParentMachine.list_possession_.Count( x => ( bool )true == x );

            // The bonus effect gets the series name, the possession flags, the login bonus
            // truncated to int, and whether login days have reached the six-day cap. Its
            // completion callback moves on to StartEffect.
            ParentMachine.bonus_effect_fsm_.RequestEffectStart(
                ParentMachine.GetSeriesName(),
                ParentMachine.list_possession_,
                ( int )ParentMachine.bonus_login_,
                ( kLoginDaysLimit <= ParentMachine.login_days_ ),
                new Action( Callback_FinishedEffect )
            );
        }

        private void Callback_FinishedEffect() {
            ParentMachine.SendEvent( ( int )StateTable.NORMAL );
        }
    }

    /// <summary>
    /// Replays the StartEffect banner after the killing blow, with no sortie voice. It hides the
    /// bonus entry panel instead of starting unit attacks, and NORMAL returns it to InGame.
    /// </summary>
    protected class BonusIntervalEffect : StartEffect {
	    protected override void PlaySortieVoice() {
	    }

        protected override void RequestCharacterAnimation() {
            ParentMachine.bonus_enter_panel_.RequestHideAnimation();
        }

        private IEnumerator FadeBgRoutine() {
            yield return new WaitForEndOfFrame();
            int effect_frame = 16;
            Color start_color = Color.white;
            Color target_color = Color.gray;
            for( int i = 0; i < effect_frame; i++ ) {
                Color col = target_color - start_color;
                col /= ( float )effect_frame;
                col = start_color + col * i;
                ParentMachine.image_bg_.color = col;
                yield return new WaitForEndOfFrame();
            }
            ParentMachine.image_bg_.color = target_color;
        }
    }

    /// <summary>
    /// Shows a generic error dialog and moves to Exit once the dialog is dismissed.
    /// </summary>
    protected class Error : Base {
	    private void OnEnable() {
            if( null == fsm_ ) {
                return;
            }

            // Invoke finds ShowErrorDialog by its name string, so the string and the method name
            // must stay in step. The dialog opens 0.125 s after the state starts.
            Invoke( "ShowErrorDialog", 0.125f );
	    }

        private void OnDisable() {
            if( null == fsm_ ) {
                return;
            }
        }

        private void ShowErrorDialog() {
            GameStrings strs = GameStrings.GetInstance();
            ModalMessage.Open( strs.GetString( "DAILY_MINIGAME_ERROR_TITLE" ),
                                strs.GetString( "DAILY_MINIGAME_ERROR_MESSAGE" ),
                                () => 
                                {
                                    // Only the OK callback is given; it sends NORMAL, which leads
                                    // to Exit.
                                    ParentMachine.SendEvent( ( int )StateTable.NORMAL );
                                }, null, null );
        }
    }

    /// <summary>
    /// Final state: turns the coin effect off and loads the map scene.
    /// </summary>
    protected class Exit : Base {
	    private void OnEnable() {
            if( null == fsm_ ) {
                return;
            }

            ParentMachine.coin_effect_.SetEffectState( false );

            SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel( "Map" );
	    }
    }

    /// <summary>
    /// Time-up version of the StartEffect banner with its own logo, no voice and no unit animation.
    /// It waits for any grade-up effect to finish before moving to BaseCollapse.
    /// </summary>
    protected class FinishEffect : StartEffect {
        protected override void SetLogoImage() {
            ParentMachine.image_effect_logo_.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.DailyMiniGame, "game_timeup_txt", "/daily_minigame_ui" );
            ParentMachine.image_effect_logo_.SetNativeSize();
        }

        protected override void PlaySortieVoice() {
        }

        protected override void RequestCharacterAnimation() {
        }

        protected override IEnumerator WaitFunction() {
            // Polls once per frame, so the sequence stays here as long as IsEffecting reports
            // true.
            while( ParentMachine.gradeup_manager_.IsEffecting() ) {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// The playing state: counts down the timer, turns taps into damage, and starts the halo and
    /// bonus flow on the killing blow. The component persists between visits, so its fields keep
    /// their values when Pause or BonusIntervalEffect return here.
    /// </summary>
    protected class InGame : Base {
        /// <summary>
        /// Delay before the tap hint appears on the first visit.
        /// </summary>
        private static readonly float kShowTapEffectDelayTime = 0.75f;
        /// <summary>
        /// Voice path pattern with the group id padded to two digits and the voice id to three. For
        /// example, group 3 and voice 12 give Sounds/voice/03/012.
        /// </summary>
        private static readonly string kFormatSoundFileName = "Sounds/voice/{0:00}/{1:000}";
        /// <summary>
        /// Radius of the random scatter used for taps on the outer area.
        /// </summary>
        private const float kEffectCircleRange = 180.0f;

        private RectTransform trans_base_ = null;
        /// <summary>
        /// Set by the killing blow and never cleared, so every later tap also spawns a coin effect.
        /// </summary>
        private bool is_over_kill_ = false;
        /// <summary>
        /// Cleared once the hint has shown or once a tap was already counted, so the hint appears
        /// at most once.
        /// </summary>
        private bool is_need_show_tap_effect_ = true;

        private Rect rect_button_ = new Rect();


        #region MonoBehaviour
        private void Update() {
            // The timer runs only while IsPause is false. That excludes user pause, the halo
            // effect after the killing blow, and time already run out; the last case means NORMAL
            // is sent only once.
            if( false == ParentMachine.IsPause() ) {
                ParentMachine.rest_play_time_ -= Time.deltaTime;

                // rate falls from 1 to 0 over kPlayTime. For example, 2.5 s left of 10 gives 0.25
                // on both gauges.
                float rate = ParentMachine.rest_play_time_ / kPlayTime;
                ParentMachine.time_gauge_.SetGaugeRate( rate );
                ParentMachine.bonus_time_gauge_.SetGaugeRate( rate );

                // Time up sends NORMAL, moving to FinishEffect.
                if( 0.0f >= rate ) {
                    ParentMachine.SendEvent( ( int )StateTable.NORMAL );
                }
            }

            // Runs even while paused, so the base's look follows HP changes from taps and from the
            // BeforeStart bonus.
            ParentMachine.UpdateBaseCollapseStage();
        }
        #endregion // MonoBehaviour

		#region method
	    private void OnEnable() {
            if( null == fsm_ ) {
                return;
            }

            // base_ is created by Init's setup coroutine before this state is reached.
            trans_base_ = ParentMachine.base_.transform as RectTransform;

            // Taps are bound only while this state is enabled and unbound in OnDisable, so taps
            // during other states deal no damage.
            ParentMachine.tap_event_handler_.OnPointerDownDelegator = OnPointerDown;
            ParentMachine.tap_event_handler_inner_.OnPointerDownDelegator = OnPointerDownInner;
            // OnClick_Pause forwards to this delegate, which is null outside InGame.
            ParentMachine.on_click_pause_delegator_ = OnClickPause;
            ParentMachine.button_pause_.interactable = true;
            
            // The halo effect reports completion here, which sends the BonusEffect event.
            ParentMachine.effect_halo_.CallbackFunction = OnFinishedHaloEffect;

            // Returning from Pause or BonusIntervalEffect clears both pause reasons, so the timer
            // resumes.
            ParentMachine.is_pause_ = false;
            ParentMachine.is_completion_effecting_ = false;
            // Hides the effect mask that the killing blow fades in.
            ParentMachine.animator_effect_mask_.gameObject.SetActive( false );

            float screen_width = (float)Screen.width;
            float screen_height = (float)Screen.height;
            float length = Mathf.Min( screen_width * 0.125f, screen_height * 0.25f );

            rect_button_.width = length;
            rect_button_.height = length;
            rect_button_.x = 0.0f;
            rect_button_.y = ( screen_height - length ) * 0.5f;

            // Started by name so that StopCoroutine with the same string can cancel it.
            if( true == is_need_show_tap_effect_ ) {
                StartCoroutine( "ShowTapEffectRoutine" );
            }
	    }

        private void OnDisable() {
            if( null == fsm_ ) {
                return;
            }

            // Cancels a hint that hasn't appeared yet when the state is left.
            StopCoroutine( "ShowTapEffectRoutine" );

            ParentMachine.effect_halo_.CallbackFunction = null;

            ParentMachine.tap_event_handler_inner_.OnPointerDownDelegator = null;
            ParentMachine.tap_event_handler_.OnPointerDownDelegator = null;
            ParentMachine.on_click_pause_delegator_ = null;

            ParentMachine.button_pause_.interactable = false;
        }

        private void HideTapTutorialEffect() {
            // Acts only before the first counted tap. It runs before Damage increments tap_count_,
            // so the first tap hides the hint and stops its coroutine.
            if( 0 < ParentMachine.tap_count_ ) {
                return;
            }
            ParentMachine.tap_effect_.gameObject.SetActive( false );
            is_need_show_tap_effect_ = false;
            StopCoroutine( "ShowTapEffectRoutine" );
        }

        private IEnumerator ShowTapEffectRoutine() {
            // If taps were already counted, for example when coming back from Pause, the hint is
            // skipped for good.
            if( 0 < ParentMachine.tap_count_ ) {
                is_need_show_tap_effect_ = false;
                yield break;
            }

            yield return new WaitForSeconds( kShowTapEffectDelayTime );
            ParentMachine.tap_effect_.gameObject.SetActive( true );
            ParentMachine.tap_effect_.RequestPlayAnimation();
            is_need_show_tap_effect_ = false;
        }

        /// <summary>
        /// Handles taps on the outer area. The damage effect lands at a random point within
        /// kEffectCircleRange of a fixed offset, not where the finger touched.
        /// </summary>
        private void OnPointerDown( PointerEventData event_data ) {
            HideTapTutorialEffect();

            DailyMiniGameDamageEffect effect = DailyMiniGameDamageEffect.CreateObject( false );
            effect.GetIsPausedDelegator = ParentMachine.IsPauseEffect;
            effect.transform.SetParent( ParentMachine.trans_effect_root_, false );
            RectTransform rect_trans = effect.transform as RectTransform;
            // Example: the unit-circle point (0.5, 0) becomes (90, 0), then (39, -85.5) after the
            // offset. The coin, if any, then goes to (99, -25.5).
            Vector2 pos = UnityEngine.Random.insideUnitCircle * kEffectCircleRange;
            pos -= new Vector2( 51.0f, 85.5f );

            rect_trans.anchoredPosition = pos;

            // Damage runs after the effect is placed and before the coin. The killing-blow tap
            // therefore sets is_over_kill_ and already gets a coin.
            Damage();

            pos += new Vector2( 60.0f, 60.0f );
            CreateCoinEffect( pos );
        }

        /// <summary>
        /// Handles taps on the base itself, placing the effect at the touched point projected onto
        /// the base's plane.
        /// </summary>
        private void OnPointerDownInner( PointerEventData event_data ) {
            HideTapTutorialEffect();

            DailyMiniGameDamageEffect effect = DailyMiniGameDamageEffect.CreateObject( false );
            effect.GetIsPausedDelegator = ParentMachine.IsPauseEffect;
            effect.transform.SetParent( ParentMachine.trans_effect_root_, false );
            RectTransform rect_trans = effect.transform as RectTransform;

            Vector2 pos = Vector2.zero;
            Vector3 world_pos = Vector3.zero;
            // Converts the screen point to a world point on the plane of trans_base_. If that
            // fails, pos stays zero and the effect keeps its default position.
            if( true == RectTransformUtility.ScreenPointToWorldPointInRectangle(  trans_base_,
                                                                                    event_data.position,
                                                                                    event_data.pressEventCamera,
                                                                                    out world_pos ) ) {
                world_pos.z = 0.0f;
                effect.transform.position = world_pos;
                // Reads back the anchored position that the world position produced, then shifts
                // it by a fixed offset.
                pos = rect_trans.anchoredPosition;

                pos -= new Vector2( 51.0f, 60.5f );

                rect_trans.anchoredPosition = pos;
            }

            Damage();

            // After a failed conversion the coin goes to (60, 60).
            pos += new Vector2( 60.0f, 60.0f );
            CreateCoinEffect( pos );
        }

        private void CreateCoinEffect( Vector2 anchored_position ) {
            // No coins until the killing blow has happened.
            if( false == is_over_kill_ ) {
                return;
            }

            // prefab_get_coin_ is loaded by Init; if it is null, no coin is created.
            if( null == ParentMachine.prefab_get_coin_ ) {
                return;
            }

            // Coin effects share the damage effects' parent and pause only on user pause.
            DailyMiniGameGetCoinEffect effect = Instantiate( ParentMachine.prefab_get_coin_ );
            effect.GetIsPausedDelegator = ParentMachine.IsPauseEffect;
            effect.transform.SetParent( ParentMachine.trans_effect_root_, false );
            RectTransform rect_trans = effect.transform as RectTransform;
            rect_trans.anchoredPosition = anchored_position;
        }

        /// <summary>
        /// Applies one tap. It counts the tap and runs the killing-blow sequence when this tap
        /// drops HP to zero or below. It then updates the HP text and the shake, and requests a
        /// grade-up effect when the overkill stage changes.
        /// </summary>
        private void Damage() {
            SingletonMonoBehaviour<SoundManager>.Instance.playSe( SoundManager.SE.DAMAGE_ENEMY );

            // Checked before the increment, so it fires on the taps that take the count to 100,
            // 200 and so on. Once the count is capped at 999, it fires on every further tap.
            if( ParentMachine.IsHyperbole() ) {
                ParentMachine.tap_counter_.RequestHyperbole();
            }

            ParentMachine.tap_count_ ++;
            // Clamps at kTapLimitCount (999), the same cap Result applies before posting.
            if( kTapLimitCount < ParentMachine.tap_count_ ) {
                ParentMachine.tap_count_ = kTapLimitCount;
            }

            ParentMachine.tap_counter_.SetCount( ParentMachine.tap_count_ );

            // True only on the tap that moves HP from positive to zero or below. For example, HP
            // 150 with damage_ 180 qualifies, while a later tap at HP -30 doesn't, so this branch
            // runs at most once per game.
            if( 0 < ParentMachine.base_hp_ && ParentMachine.base_hp_ <= ParentMachine.damage_ ) {
                // Overkill!!
                is_over_kill_ = true;
                // Plays the finish voice the server chose, building its path from the voice's
                // group and voice ids.
                Voices.Data voice_data = Voices.Get( ParentMachine.finish_voice_id_ );
                string file_name = string.Format( kFormatSoundFileName,
                                                    voice_data.GroupId,
                                                    voice_data.VoiceId );
                SingletonMonoBehaviour<SoundManager>.Instance.playVoice( voice_data.Id, file_name );

                // Setting this makes IsPause true, which stops the timer and the units until
                // InGame is entered again after the bonus interval.
                ParentMachine.is_completion_effecting_ = true;
                // The halo's completion callback, OnFinishedHaloEffect, leaves for
                // BonusIntervalEffect.
                ParentMachine.effect_halo_.RequestAnimation();

                ParentMachine.bonus_enter_panel_.RequestAnimation();
                // Swaps the normal time gauge for the bonus gauge; Update gives both the same
                // rate.
                ParentMachine.time_gauge_.gameObject.SetActive( false );
                ParentMachine.bonus_time_gauge_.gameObject.SetActive( true );

                ParentMachine.animator_effect_mask_.gameObject.SetActive( true );
                ParentMachine.animator_effect_mask_.Play( "FadeIn", 0, 0.0f );
            }

            // Subtraction continues past zero, and GetBaseOverkillStage measures the negative HP.
            ParentMachine.base_hp_ -= ParentMachine.damage_;
            // GetBaseHpString clamps the shown value at 0.
            ParentMachine.text_hp_.text = ParentMachine.GetBaseHpString();

            // A shake that is already running isn't restarted.
            if( false == ParentMachine.base_.IsAnimating() ) {
                ParentMachine.base_.RequestShake();
            }

            // Each change of overkill stage requests one grade-up effect. A stage is each further
            // kOverkillDamage below zero, up to overkill_max_count_.
            int next_stage = ParentMachine.GetBaseOverkillStage();
            if( next_stage != ParentMachine.prev_overkill_stage_ ) {
                ParentMachine.prev_overkill_stage_ = next_stage;
                ParentMachine.gradeup_manager_.Request();
            }

            ParentMachine.unit_manager_.RequestHighOperating();
        }

        /// <summary>
        /// Fades the mask out and leaves for BonusIntervalEffect, which returns here.
        /// </summary>
        private void OnFinishedHaloEffect() {
            ParentMachine.animator_effect_mask_.Play( "FadeOut", 0, 0.0f );
            ParentMachine.SendEvent( ( int )EventState.BonusEffect );
        }

        /// <summary>
        /// Sets is_pause_ before the event so the timer and effects stop at once; InGame.OnEnable
        /// clears it on return.
        /// </summary>
        private void OnClickPause() {
            ParentMachine.is_pause_ = true;
            ParentMachine.SendEvent( ( int )EventState.Pause );
        }
		#endregion // method
    }

	/// <summary>
	/// Fetches the day's setup from the server, checks and applies it, builds the units and the
	/// base, and resets the play state. It then runs the fade manager's zoom-out and moves to
	/// Tutorial or reports an error.
	/// </summary>
	protected class Init : Base {
        /// <summary>
        /// Reference unit size: a unit's scale is its width over 50 or its height over 175,
        /// whichever is larger.
        /// </summary>
        private static readonly float kCriteriaWidth = 50.0f;
        private static readonly float kCriteriaHeight = 175.0f;

        private static readonly string kTargetId = "target_id";
        private static readonly string kUnitSeriesId = "unit_series_id";
        private static readonly string kContinuousLoginDays = "continuous_login_days";
        private static readonly string kPlayDate = "play_date";
        private static readonly string kFinishGroupId = "finish_group_id";
        private static readonly string kFinishVoiceId = "finish_voice_id";
        private static readonly string kBackgroundId = "background_id";
        private static readonly string kBgmId = "bgm_id";
        private static readonly string kSculptureTargetName = "target_name";
        private static readonly string kSculptureResultName = "result_name";
        private static readonly string kMaxOverkillCount = "max_overkill_count";

        private int bg_id_ = 0;
        private int bgm_id_ = 0;
        /// <summary>
        /// Collects every problem in the response instead of stopping at the first. ResumeZoomOut
        /// reads it to pick the next event.
        /// </summary>
        private bool is_connection_error_ = false;

        private void OnEnable() {
            if( null == fsm_ ) {
                return;
            }

            // Started by name so ResumeZoomOut can stop it with the same string.
            StartCoroutine( "FadeTweenKillerCoroutine" );

            // Requests the start data. The first callback parses the reply; the second sends
            // ConnectionError.
            SingletonMonoBehaviour<APIConnector>.Instance.WWW(
                UrlDefine.Get( UrlDefine.Kind.MINIGAME_START ),
                null,
                CallbackSucceeded_RequestGetMiniGameInfo,
                CallbackSucceeded_RequestFailed );
        }

        /// <summary>
        /// Every frame while the fade manager's ImageZoom child is active, removes any MyTween on
        /// it. Nothing animates that image until ResumeZoomOut stops this loop and starts the
        /// zoom-out.
        /// </summary>
        private IEnumerator FadeTweenKillerCoroutine() {
            FadeManager fade_manager = GameObject.FindObjectOfType<FadeManager>() as FadeManager;
            GameObject zoom_image_object = fade_manager.gameObject.transform.Find( "ImageZoom" ).gameObject;
            while( true ) {
                if( true == zoom_image_object.activeSelf ) {
                    MyTween tween = zoom_image_object.GetComponent<MyTween>();
                    if( null != tween ) {
                        Destroy( tween );
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Parses the start reply, checking each field in turn. A missing key or a bad range sets
        /// is_connection_error_ but parsing goes on, and the fallback values below keep the scene
        /// loadable.
        /// </summary>
        private void CallbackSucceeded_RequestGetMiniGameInfo( string result ) {
            JSONObject j = ( JSONObject )new JSONObject( result );
            // Resets to sentinels, so a missing key leaves a value that the fallback step
            // replaces.
            ParentMachine.base_id_ = -1;
            ParentMachine.series_id_ = -1;
            bg_id_ = 0;
            bgm_id_ = 0;
            is_connection_error_ = false;

            if( j.keys.Contains( kTargetId ) ) {
                ParentMachine.base_id_ = int.Parse( j.GetField( kTargetId ).ToString() );
                // Target ids start at 1.
                if( 1 > ParentMachine.base_id_ ) {
                    is_connection_error_ = true;
                }
            } else {
                is_connection_error_ = true;
            }

            if( j.keys.Contains( kUnitSeriesId ) ) {
                ParentMachine.series_id_ = int.Parse( j.GetField( kUnitSeriesId ).ToString() );
                // The server sends a 1-based series id, which is stored 0-based (for example, 3
                // becomes 2). A value of 0 or less is an error.
                if( 0 < ParentMachine.series_id_ ) {
                    ParentMachine.series_id_ --;
                } else {
                    is_connection_error_ = true;
                }
            } else {
                is_connection_error_ = true;
            }

            if( j.keys.Contains( kContinuousLoginDays ) ) {
                ParentMachine.login_days_ = int.Parse( j.GetField( kContinuousLoginDays ).ToString() );
                // Clamped to kLoginDaysLimit (6); for example, 10 days is stored as 6.
                if( kLoginDaysLimit < ParentMachine.login_days_ ) {
                    ParentMachine.login_days_ = kLoginDaysLimit;
                }
            } else {
                is_connection_error_ = true;
            }

            if( j.keys.Contains( kFinishGroupId ) ) {
                ParentMachine.base_finish_id_ = int.Parse( j.GetField( kFinishGroupId ).ToString() );
                // Only finish groups 1 through 6 are accepted.
                if( 1 > ParentMachine.base_finish_id_ || 6 < ParentMachine.base_finish_id_ ) {
                    is_connection_error_ = true;
                }
            } else {
                is_connection_error_ = true;
            }

            if( j.keys.Contains( kFinishVoiceId ) ) {
                ParentMachine.finish_voice_id_ = int.Parse( j.GetField( kFinishVoiceId ).ToString() );
            } else {
                is_connection_error_ = true;
            }

            if( j.keys.Contains( kBackgroundId ) ) {
                bg_id_ = int.Parse( j.GetField( kBackgroundId ).ToString() );
                if( 1 > bg_id_ ) {
                    is_connection_error_ = true;
                }
            } else {
                is_connection_error_ = true;
            }

            if( j.keys.Contains( kBgmId ) ) {
                bgm_id_ = int.Parse( j.GetField( kBgmId ).ToString() );
                if( 1 > bgm_id_ ) {
                    is_connection_error_ = true;
                }
            } else {
                is_connection_error_ = true;
            }

            if( j.keys.Contains( kPlayDate ) ) {
                // Double quotes are stripped from the JSON value's string form so plain text is
                // stored.
                ParentMachine.play_date_ = j.GetField( kPlayDate ).ToString().Replace( "\"", string.Empty );
            } else {
                is_connection_error_ = true;
            }

            if( j.keys.Contains( kMaxOverkillCount ) ) {
                ParentMachine.overkill_max_count_ = int.Parse( j.GetField( kMaxOverkillCount ).ToString() );
                // Raised to at least 1 rather than flagged; for example, 0 becomes 1.
                if( 1 > ParentMachine.overkill_max_count_ ) {
                    ParentMachine.overkill_max_count_ = 1;
                }
            } else {
                is_connection_error_ = true;
            }

            if( j.keys.Contains( kSculptureTargetName ) ) {
                ParentMachine.sculpture_target_name_ = j.GetField( kSculptureTargetName ).ToString().Replace( "\"", string.Empty );
            } else {
                is_connection_error_ = true;
            }

            if( j.keys.Contains( kSculptureResultName ) ) {
                ParentMachine.sculpture_result_name_ = j.GetField( kSculptureResultName ).ToString().Replace( "\"", string.Empty );
            } else {
                is_connection_error_ = true;
            }

            // 1 == play か否か
            if( j.keys.Contains( kPlay ) ) {
                // The play key is optional; when present, any value other than 1 is an error.
                if( 1 != int.Parse( j.GetField( kPlay ).ToString() ) ) {
                    is_connection_error_ = true;
                }
            }

            // デバッグ設定で選ばれた値はサーバーの値に代わる
            Debug_MiniGameStatus debug_status = ParentMachine.GetDebugStatus();
            // A debug status exists here only outside normal mode. Each non-negative value
            // replaces the server's, and its series index is used as-is without the 1-based shift.
            if( null != debug_status ) {
                if( 0 <= debug_status.SeriesIndex ) {
                    ParentMachine.series_id_ = debug_status.SeriesIndex;
                }
                if( 0 <= debug_status.BgId ) {
                    bg_id_ = debug_status.BgId;
                }
                if( 0 <= debug_status.BreakId ) {
                    ParentMachine.base_id_ = debug_status.BreakId;
                }
                if( 0 <= debug_status.FinishTargetId ) {
                    ParentMachine.base_finish_id_ = debug_status.FinishTargetId;
                }
                if( 0 <= debug_status.LoginDays ) {
                    ParentMachine.login_days_ = debug_status.LoginDays;
                }
                // Lets a debug setting force the error path.
                if( true == debug_status.IsErrorStart ) {
                    is_connection_error_ = true;
                }
            }

            // On error, ids are raised to the lowest valid values so the background, music, base
            // and series can still load before the error event is sent.
            if( true == is_connection_error_ ) {
                // 絵柄が選ばれていなかったら最低限のものを取ってくる
                if( 1 > bg_id_ ) {
                    bg_id_ = 1;
                }
                if( 1 > bgm_id_ ) {
                    bgm_id_ = 1;
                }
                if( 1 > ParentMachine.base_id_ ) {
                    ParentMachine.base_id_ = 1;
                }
                if( 0 > ParentMachine.series_id_ ) {
                    ParentMachine.series_id_ = 0;
                }
                if( 1 > ParentMachine.base_finish_id_ ) {
                    ParentMachine.base_finish_id_ = 1;
                }
                // A finish group above 6 is reset to 1, not clamped to 6.
                if( 6 < ParentMachine.base_finish_id_ ) {
                    ParentMachine.base_finish_id_ = 1;
                }
            }
            // Setup continues even on error, and ResumeZoomOut sends ConnectionError at its end.
            StartCoroutine( DelayCoroutine( bg_id_, ParentMachine.series_id_ ) );
        }

        /// <summary>
        /// On a transport failure no setup is built, and ConnectionError is sent at once.
        /// </summary>
        private void CallbackSucceeded_RequestFailed( string result ) {
            ParentMachine.SendEvent( ( int )EventState.ConnectionError );
        }

        /// <summary>
        /// Ends loading: stops the tween-removal loop, hides the sleep mask, zooms out over 0.5 s
        /// and starts the chosen BGM. It then sends ConnectionError if any check failed, or NORMAL
        /// to go to Tutorial.
        /// </summary>
        private void ResumeZoomOut() {
            StopCoroutine( "FadeTweenKillerCoroutine" );
            ParentMachine.object_sleep_mask_.SetActive( false );
            FadeManager fade_manager = GameObject.FindObjectOfType<FadeManager>() as FadeManager;
            fade_manager.ZoomOut( 0.5f );

            SingletonMonoBehaviour<SoundManager>.Instance.playBgm( bgm_id_, 0.0f );

            if( true == is_connection_error_ ) {
                ParentMachine.SendEvent( ( int )EventState.ConnectionError );
            } else {
                ParentMachine.SendEvent( ( int )StateTable.NORMAL );
            }
        }

        /// <summary>
        /// Builds the scene for background stage_id and series chara_group, then waits five frames
        /// before ResumeZoomOut.
        /// </summary>
        private IEnumerator DelayCoroutine( int stage_id, int chara_group ) {
            // The sprite name and bundle path both embed the id; for example, id 2 loads Bg2 from
            // /daily_minigame_bg_2.
            ParentMachine.image_bg_.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.DailyMiniGame, "Bg" + stage_id, "/daily_minigame_bg_" + stage_id );
            SeriesData.Data series_data = SeriesData.GetData( chara_group );
            // A series without units can't be built. After one frame the scene zooms out and an
            // error modal opens, whose close action returns to the map.
            if( true == string.IsNullOrEmpty( series_data.seriesUnits ) ) {
                yield return new WaitForEndOfFrame();

                ResumeZoomOut();
                ModalMiniGameError.OpenWithCallback( "エラーが発生しました。\n\nSeriesData.Data.seriesUnits is null or empty.\nchara_group=" + chara_group,
                                                    null,
                                                    () => 
                                                    {
                                                        ParentMachine.OnClick_Back();
                                                    },
                                                    null );
                yield break;
            }

            // キャラのインデックス作成
            List<int> tmp_list_index = new List<int>();
            // Six slot indices 0 to 5 are shuffled by ordering on fresh Guid keys. The k-th
            // qualifying unit goes into slot sorted_index[k].
            tmp_list_index.Add( 0 );
            tmp_list_index.Add( 1 );
            tmp_list_index.Add( 2 );
            tmp_list_index.Add( 3 );
            tmp_list_index.Add( 4 );
            tmp_list_index.Add( 5 );
            List<int> sorted_index = tmp_list_index.OrderBy(i => Guid.NewGuid()).ToList();
            
            tmp_list_index = new List<int>();
            // Only units whose group id is one of these six groups are placed; others are skipped
            // without using a slot.
            tmp_list_index.Add( kUnitGroupOsomatsu );
            tmp_list_index.Add( kUnitGroupKaramatsu );
            tmp_list_index.Add( kUnitGroupChoromatsu );
            tmp_list_index.Add( kUnitGroupIchimatsu );
            tmp_list_index.Add( kUnitGroupJucymatsu );
            tmp_list_index.Add( kUnitGroupTodomatsu );
            List<int> matsu_group = tmp_list_index;

            SeriesData.UnitData[] array_units = series_data.GetUnitsArray();
            int unit_count = array_units.Length;
            int unit_possession_count = 0;
            GlobalData global_data = GlobalData.Get();

            // list_possession_ gets one false entry per series unit. Owned placed units then set
            // their slot's entry to true.
            for( int i = 0; i < unit_count; i++ ) {
                ParentMachine.list_possession_.Add( false );
            }

            int sorted_index_index = 0;
            for( int i = 0; i < unit_count; i++ ) {
                UnitData unit_data = GlobalData.Get().GetUnitData( array_units[i].unit_id, array_units[i].kind );
                if( false == matsu_group.Contains( unit_data.group_id ) ) {
                    continue;
                }

                DailyMiniGameUnit unit = Instantiate( ParentMachine.prefab_unit_ );
                // Each unit is parented to its shuffled slot, keeping its local layout.
                unit.transform.SetParent( ParentMachine.list_trans_units_[sorted_index[sorted_index_index]], false );
                unit.UnitId = array_units[i].unit_id;
                unit.Kind = array_units[i].kind;
                unit.SortedIndex = sorted_index[sorted_index_index];

                // ユニットが空に浮いている場合
                unit.IsFloating = UnitManager.IsFloatingUnit( ( int )unit_data.move_type );

                unit.AttachSprite();
                unit.TimeAttackBefor = ( float )unit_data.attack_befor;
                unit.TimeStanceAnimeSpeed = unit_data.stance_anime_speed;
                unit.TimeAttackSpeed = ( float )unit_data.attack_speed;
                unit.TimeAttackAnimeSpeed = unit_data.attack_anime_speed;
                unit.TimeAttackWait = ( float )unit_data.attack_wait;
                unit.Id = unit_data.id;
                RectTransform rect_trans = unit.transform as RectTransform;
                // Jitters the unit within a radius of 5 inside its slot.
                rect_trans.anchoredPosition = 5.0f * UnityEngine.Random.insideUnitCircle;

                // Units pause through IsPause, so they also stop during the killing-blow effect
                // and after time up.
                unit.GetIsPausedDelegator = ParentMachine.IsPause;

                ParentMachine.unit_manager_.ListUnits.Add( unit );

                // Ownership marks the unit's slot in list_possession_, not its position in the
                // series array.
                if( global_data.UnitOpenFlag( array_units[i].unit_id, array_units[i].kind ) ) {
                    unit_possession_count ++;
                    ParentMachine.list_possession_[sorted_index[sorted_index_index]] = true;
                }

                // Example: a unit 60 wide and 140 high gives 1.2 and 0.8, so 1.2. The halo scale
                // keeps the largest value over all units and never drops below its initial 1.0.
                float scale_x = unit_data.width / kCriteriaWidth;
                float scale_y = unit_data.height / kCriteriaHeight;
                float unit_scale = Mathf.Max( scale_x, scale_y );

                ParentMachine.scale_halo_effect_ = Mathf.Max( ParentMachine.scale_halo_effect_, unit_scale );

                sorted_index_index ++;
            }

            Debug_MiniGameStatus debug_status = ParentMachine.GetDebugStatus();
            // A debug possession list replaces the computed one entirely, including its length.
            if( null != debug_status && null != debug_status.ListPossession ) {
                ParentMachine.list_possession_ = new List<bool>( debug_status.ListPossession );
            }

            // 土台作成
            ParentMachine.base_ = Instantiate( ParentMachine.prefab_base_ );
            // The base is parented to trans_base_ and set up with the target and finish ids.
            ParentMachine.base_.transform.SetParent( ParentMachine.trans_base_, false );
            ParentMachine.base_.Setup( ParentMachine.base_id_, ParentMachine.base_finish_id_ );
            ParentMachine.base_.AttachSprite();
            ParentMachine.base_.SetShadowSprite(
                SpriteManager.GetSprite( SpriteManager.Atlas.DailyMiniGame, "BreakShadow", "/daily_minigame_ui" )
            );

            // ダメージ計算
            CalcDamage();

            // 各種初期化
            ParentMachine.is_pause_ = false;
            // Per-game reset: no taps, a full kPlayTime timer and kBaseMaxHp HP. BeforeStart
            // subtracts the ownership bonus afterward.
            ParentMachine.tap_count_ = 0;
            ParentMachine.rest_play_time_ = kPlayTime;
            ParentMachine.base_hp_ = kBaseMaxHp;
            ParentMachine.tap_counter_.SetCount( ParentMachine.tap_count_ );
            ParentMachine.tap_effect_.gameObject.SetActive( false );
            ParentMachine.tap_effect_.GetIsPausedDelegator = ParentMachine.IsPauseEffect;


            // 仮対応
            SpriteManager.GetSprite( SpriteManager.Atlas.BattleEffect2, "base_effect_01" );
            SpriteManager.GetSprite( SpriteManager.Atlas.Battle, "coin_01", "/coin_effect" );


            // The coin prefab comes from an asset bundle; InGame checks prefab_get_coin_ for null
            // before using it.
            GameObject prefab = AssetManager.instance.GetAssetFromBundle<GameObject>( "Prefabs/DailyMiniGame/DailyMiniGameCoinEffect" );
            ParentMachine.prefab_get_coin_ = prefab.GetComponent<DailyMiniGameGetCoinEffect>();

            // The halo is tied to the new base and pauses only on user pause.
            ParentMachine.effect_halo_.Base = ParentMachine.base_;
            ParentMachine.effect_halo_.GetIsPausedDelegator = ParentMachine.IsPauseEffect;

            ParentMachine.bonus_enter_panel_.gameObject.SetActive( false );

            ParentMachine.text_serie_name_.text = ParentMachine.GetSeriesName();

            // Waits five frames after building before ResumeZoomOut runs.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            ResumeZoomOut();
        }

        /// <summary>
        /// The first login day gives no bonus, and each further day up to the six-day cap adds 40
        /// to a base rate of 100. For example, 3 days gives 2 × 40 = 80 and damage 100 × 180 / 100
        /// = 180; 6 or more days gives 300; 0 or 1 day gives 100.
        /// </summary>
        private void CalcDamage() {
            int login = Mathf.Min( ParentMachine.login_days_, kLoginDaysLimit );
            login = Mathf.Max( 0, login - 1 );
            ParentMachine.bonus_login_ = login * kBonusLoginRate;
            ParentMachine.damage_ = ( int )( kBaseDamage * ( kBaseRate + ParentMachine.bonus_login_ ) / kBaseRate );
        }
    }

	/// <summary>
	/// Shows the pause modal and freezes grade-up effects. Closing the modal resumes InGame or,
	/// after the retire button, loads the map directly.
	/// </summary>
	protected class Pause : Base {
        private bool is_retire_ = false;

	    private void OnEnable() {
            if( null == fsm_ ) {
                return;
            }
            ParentMachine.gradeup_manager_.Pause();

            is_retire_ = false;
            // The button callbacks only record the choice; it is acted on once the modal has
            // closed.
            ModalDailyMiniGamePause modal = ModalDailyMiniGamePause.OpenWithCallback( null, CallbackClosed, null );
            modal.OnClickCancelDelegator = Callback_Resume;
            modal.OnClickOkDelegator = Callback_Retire;
	    }

        private void OnDisable() {
            if( null == fsm_ ) {
                return;
            }
            // Grade-up effects resume whenever the state is left.
            ParentMachine.gradeup_manager_.Resume();
        }

        /// <summary>
        /// Cancel leaves is_retire_ false, so the close handler returns to InGame.
        /// </summary>
        private void Callback_Resume() {
        }
        private void Callback_Retire() {
            is_retire_ = true;
        }
        private void CallbackClosed() {
            if( true == is_retire_ ) {
                // Retiring skips Result and Exit, so no finish request is sent.
                SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel( "Map" );
            } else {
                ParentMachine.SendEvent( ( int )StateTable.NORMAL );
            }
        }
    }

    /// <summary>
    /// Posts the play date and tap count, reads the coin and clear rewards from the reply, and
    /// opens the result dialog. Closing the dialog moves to Exit.
    /// </summary>
    protected class Result : Base {
        private const string kFormatBaseName = "{0}";
        private const string kFormatSeriesName = "{0}";

        private const string kFormatPossession = "1000ダメージ×{0}キャラ";
        private const string kFormatLoginDays = "攻撃力40%×{0}日目";
        private const string kNothingBonusText = "なし";

        private static readonly string kClearReward = "clear_reward";
        private static readonly string kItemCategory = "item_type";
        private static readonly string kAmount = "amount";
        private static readonly string kTargetBonus = "target_bonus";
        private static readonly string kHitBonus = "hit_bonus";

        private int get_base_coin_ = 0;
        private int get_tap_coin_ = 0;
        private int get_total_coin_ = 0;
        private bool is_connection_error_ = false;

	    private void OnEnable() {
            if( null == fsm_ ) {
                return;
            }

            ParentMachine.coin_effect_.SetEffectState( true );
            // Caps the tap count at kTapLimitCount again before it is posted.
            if( kTapLimitCount < ParentMachine.tap_count_ ) {
                ParentMachine.tap_count_ = kTapLimitCount;
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add( "play_date", ParentMachine.play_date_ );
            dic.Add( "tap_count", ParentMachine.tap_count_.ToString() );
            // Sends the same play_date string that Init received.
            SingletonMonoBehaviour<APIConnector>.Instance.WWW(
                UrlDefine.Get( UrlDefine.Kind.MINIGAME_FINISHED ),
                dic,
                CallbackSucceeded_RequestPostResult,
                CallbackSucceeded_RequestFailed
            );
	    }

        /// <summary>
        /// Both coin keys are optional and count as 0 when absent. For example, target 300 and hit
        /// 150 give a total of 450.
        /// </summary>
        private void CallbackSucceeded_RequestPostResult( string result ) {
            JSONObject j = ( JSONObject )new JSONObject( result );
            is_connection_error_ = false;
            get_base_coin_ = 0;
            get_tap_coin_ = 0;
            get_total_coin_ = 0;
            // bonus_ stays null unless clear_reward has both item_type and amount.
            ParentMachine.bonus_ = null;

            if( true == j.keys.Contains( kTargetBonus ) ) {
                get_base_coin_ = int.Parse( j.GetField( kTargetBonus ).ToString() );
            }

            if( true == j.keys.Contains( kHitBonus ) ) {
                get_tap_coin_ = int.Parse( j.GetField( kHitBonus ).ToString() );
            }

            get_total_coin_ = get_base_coin_ + get_tap_coin_;

            if( true == j.keys.Contains( kClearReward ) ) {
                // The nested object is reparsed from its string form and becomes a category bonus
                // with weight 0.
                JSONObject clear_reward = new JSONObject( j.GetField( kClearReward ).ToString() );
                if( true == clear_reward.keys.Contains( kItemCategory ) &&
                    true == clear_reward.keys.Contains( kAmount ) ) {
                    ItemData.ItemCategory category = ( ItemData.ItemCategory )int.Parse( clear_reward.GetField( kItemCategory ).ToString() );
                    int count = int.Parse( clear_reward.GetField( kAmount ).ToString() );

                    ParentMachine.bonus_ = new DestructionBonus( 0, category, count );
                }
            }

            // 1 == play か否か
            if( j.keys.Contains( kPlay ) ) {
                // Same optional play check as in Init: when present, it must be 1.
                if( 1 != int.Parse( j.GetField( kPlay ).ToString() ) ) {
                    is_connection_error_ = true;
                }
            }

            Debug_MiniGameStatus debug_status = ParentMachine.GetDebugStatus();
            // A debug setting can force the error path here too.
            if( null != debug_status && true == debug_status.IsErrorResult ) {
                is_connection_error_ = true;
            }

            if( true == is_connection_error_ ) {
                ParentMachine.SendEvent( ( int )EventState.ConnectionError );
            } else {
                StartCoroutine( DelayEnable() );
            }
        }

        /// <summary>
        /// Stops the BGM, plays the win sound, waits 0.5 s, then fills the result dialog.
        /// </summary>
        private IEnumerator DelayEnable() {
            // BGM 止める
            SingletonMonoBehaviour<SoundManager>.Instance.stopBgm();
            SingletonMonoBehaviour<SoundManager>.Instance.playSe( SoundManager.SE.BATTLE_WIN );

            yield return new WaitForSeconds( 0.5f );

            ModalDailyMiniGameResult dialog = ModalDailyMiniGameResult.OpenWithCallback( null, CallbackCloseFinished, null );
            string base_name = string.Format( kFormatBaseName, ParentMachine.GetBaseName() );
            string base_type = string.Format( kFormatBaseName, ParentMachine.GetFinishTypeName() );
            string details_series = string.Format( kFormatSeriesName, ParentMachine.GetSeriesName() );
            string details_possession = string.Empty;
            string details_login_days = string.Empty;
            bool is_possession_max = false;
            bool is_login_days_max = false;
            // The base counts as broken at zero or negative HP.
            bool is_break = ParentMachine.base_hp_ <= 0;

            // ログイン日数
            if( 1 < ParentMachine.login_days_ ) {
                // Shows the bonus day count, one less than the login days (for example, 4 days
                // shows 3). The max flag is set from 6 days on.
                details_login_days = string.Format( kFormatLoginDays, ParentMachine.login_days_ - 1 );
                is_login_days_max = kLoginDaysLimit <= ParentMachine.login_days_;
            } else {
                // Zero or one login day means no bonus.
                details_login_days = kNothingBonusText;
            }
            // 所持数
            int possession_count = ParentMachine.list_possession_.Count( x => ( bool )true == x );
            // Counts true entries in the slot-indexed possession list; the max flag compares the
            // count with kSeriesPossessionMax.
            if( 0 < possession_count ) {
                details_possession = string.Format( kFormatPossession, possession_count );
                is_possession_max = ( DailyMiniGameBonusEffectFsm.kSeriesPossessionMax <= possession_count );
            } else {
                details_possession = kNothingBonusText;
            }

            // The overkill stage passed here comes from the final HP, capped by
            // overkill_max_count_.
            dialog.SetupLayout( base_name,
                                base_type,
                                ParentMachine.tap_count_,
                                get_base_coin_,
                                get_tap_coin_,
                                get_total_coin_,
                                details_series,
                                details_possession,
                                details_login_days,
                                ParentMachine.GetBaseOverkillStage(),
                                is_possession_max,
                                is_login_days_max,
                                is_break,
                                ParentMachine.bonus_ );
        }

        private void CallbackCloseFinished() {
            ParentMachine.SendEvent( ( int )StateTable.NORMAL );
        }

        /// <summary>
        /// Transport failure on the finish request.
        /// </summary>
        private void CallbackSucceeded_RequestFailed( string result ) {
            ParentMachine.SendEvent( ( int )EventState.ConnectionError );
        }
    }

    /// <summary>
    /// Plays a banner sequence, then calls the unit animation, voice and wait hooks, then sends
    /// NORMAL. FinishEffect and BonusIntervalEffect reuse it by overriding those hooks. Here the
    /// hooks start unit auto attacks, play nothing and wait one frame before InGame.
    /// </summary>
    protected class StartEffect : Base {
	    private void OnEnable() {
            if( null == fsm_ ) {
                return;
            }

            StartCoroutine( DelayEnable() );
	    }

        protected virtual void SetLogoImage() {
            ParentMachine.image_effect_logo_.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.DailyMiniGame, "minigame_start", "/daily_minigame_ui" );
            ParentMachine.image_effect_logo_.SetNativeSize();
        }

        protected virtual void RequestCharacterAnimation() {
            ParentMachine.unit_manager_.RequestAutoAttack();
        }

        protected virtual void PlaySortieVoice() {
        }

        protected virtual IEnumerator WaitFunction() {
            yield return new WaitForEndOfFrame();
        }

        private IEnumerator DelayEnable() {
            GlobalData gd = GlobalData.Get();
            SetLogoImage();

            // The banner background scales to full size over 0.5 × game_speed s. The fixed 0.6 s
            // wait that follows doesn't scale with game_speed.
            MyTween.Add( ParentMachine.image_effect_bg_.gameObject, 0.5f * gd.game_speed, 0.0f ).Scale( Vector3.one, new MyTween.Easing( MyTween.EaseExpoIn ) );

            yield return new WaitForSeconds( 0.6f );

            SingletonMonoBehaviour<SoundManager>.Instance.playSe( SoundManager.SE.BATTLE_START );
            ParentMachine.image_effect_logo_.gameObject.SetActive( true );

            Vector3 temp = ParentMachine.image_effect_logo_.transform.localPosition;
            // The logo starts 1.5 screen widths to the right with z reset to 0, then tweens to the
            // centre.
            ParentMachine.image_effect_logo_.transform.localPosition = new Vector3( Screen.width * 1.5f, temp.y );

            MyTween.Add( ParentMachine.image_effect_logo_.gameObject, 0.5f * gd.game_speed, 0.0f ).Move( Vector3.zero, new MyTween.Easing( MyTween.EaseExpoIn ) );

            yield return new WaitForSeconds( 1.0f );
            temp = ParentMachine.image_effect_logo_.transform.localPosition;
            // The logo then slides to 1.5 screen widths to the left, keeping its y and z.
            temp.x = -Screen.width * 1.5f;
            MyTween.Add( ParentMachine.image_effect_logo_.gameObject, 0.5f * gd.game_speed, 0.0f ).Move( temp, new MyTween.Easing( MyTween.EaseExpoIn ) );

            yield return new WaitForSeconds( 0.6f );

            // Finally the banner background collapses to zero height.
            MyTween.Add( ParentMachine.image_effect_bg_.gameObject, 0.3f * gd.game_speed, 0.0f ).Scale( new Vector3( 1.0f, 0.0f ), null );


            RequestCharacterAnimation();
            PlaySortieVoice();

            // Subclass waits run here, before NORMAL is sent.
            yield return WaitFunction();

            ParentMachine.SendEvent( ( int )StateTable.NORMAL );
        }
    }

    /// <summary>
    /// Shows the picture-story tutorial once. After the saved flag is set, later games pass
    /// straight through to BeforeStart.
    /// </summary>
    protected class Tutorial : Base {
	    private void OnEnable() {
            if( null == fsm_ ) {
                return;
            }

            StartCoroutine( DelayEnable() );
	    }

        private IEnumerator DelayEnable() {
            // チュートリアルを見たことある
            if( 0 != GlobalData.Get().daily_minigame_flag ) {
                // Already seen: waits one frame, then moves on.
                yield return new WaitForEndOfFrame();
                ParentMachine.SendEvent( ( int )StateTable.NORMAL );
                yield break;
            }

            yield return new WaitForSeconds( 0.5f );
            
            // The tutorial images are shared with the pause modal. Only the close-animation
            // callback advances the state.
            ModalPictureStoryTutorial.OpenWithCallback( ModalDailyMiniGamePause.kTutorialImageList,
                                                        null,
                                                        CallbackFinishedTutorialCloseAnimation,
                                                        true,
                                                        null );
        }

        private void CallbackFinishedTutorialCloseAnimation() {
            // Marks the tutorial as seen and saves before moving on, so the next game skips it.
            GlobalData.Get().daily_minigame_flag = 1;
            GlobalData.Get().DailyMiniGameSave();
            ParentMachine.SendEvent( ( int )StateTable.NORMAL );
        }
    }
    #endregion // class


    #region member
    /// <summary>
    /// Key that both server replies may carry; when present, it must be 1.
    /// </summary>
    public static readonly string kPlay = "play";
    /// <summary>
    /// Play time in seconds.
    /// </summary>
    private static readonly float kPlayTime = 10.0f;
    private static readonly int kBaseMaxHp = 10000;
    /// <summary>
    /// HP below zero per overkill stage. For example, -12000 is stage 2 before the
    /// overkill_max_count_ cap.
    /// </summary>
    private static readonly int kOverkillDamage = 5000;
    /// <summary>
    /// Damage is kBaseDamage × (kBaseRate + login bonus) / kBaseRate.
    /// </summary>
    private static readonly float kBaseRate = 100.0f;
    private static readonly float kBonusLoginRate = 40.0f;
    private static readonly int kBaseDamage = 100;
    private static readonly int kLoginDaysLimit = 6;
    /// <summary>
    /// HP ratio thresholds for collapse stages 1, 2 and 3.
    /// </summary>
    private static readonly float kCollapseStageLevel1 = 0.66f;
    private static readonly float kCollapseStageLevel2 = 0.33f;
    private static readonly float kCollapseStageLevel3 = 0.0f;
    private static readonly int kTapLimitCount = 999;

    private static readonly string kFormatBaseHp = "{0}/{1}";
    /// <summary>
    /// Group ids a unit must have for Init to place it.
    /// </summary>
    private static readonly int kUnitGroupOsomatsu = 1;
    private static readonly int kUnitGroupKaramatsu = 2;
    private static readonly int kUnitGroupChoromatsu = 3;
    private static readonly int kUnitGroupIchimatsu = 4;
    private static readonly int kUnitGroupJucymatsu = 5;
    private static readonly int kUnitGroupTodomatsu = 6;

    [SerializeField] private Image image_bg_ = null;
    [SerializeField] private Button button_back_ = null;
    [SerializeField] private Button button_pause_ = null;
    [SerializeField] private RectTransform trans_base_ = null;
    /// <summary>
    /// Unit slots; Init's shuffle uses indices 0 to 5.
    /// </summary>
    [SerializeField] private List<RectTransform> list_trans_units_ = null;
    [SerializeField] private RectTransform trans_effect_root_ = null;
    [SerializeField] private DailyMiniGameUnit prefab_unit_ = null;
    [SerializeField] private DailyMiniGameBase prefab_base_ = null;
    [SerializeField] private Image image_effect_bg_ = null;
    [SerializeField] private Image image_effect_logo_ = null;
    [SerializeField] private TapCounter tap_counter_ = null;
    [SerializeField] private DailyMiniGameTapEventHandler tap_event_handler_ = null;
    [SerializeField] private DailyMiniGameTapEventHandler tap_event_handler_inner_ = null;
    [SerializeField] private DailyMiniGameGaugeBase time_gauge_ = null;
    [SerializeField] private DailyMiniGameGaugeBase bonus_time_gauge_ = null;
    [SerializeField] private Text text_serie_name_ = null;
    [SerializeField] private DailyMiniGameTapEffect tap_effect_ = null;
    [SerializeField] private DailyMiniGameCoinEffect coin_effect_ = null;
    [SerializeField] private DailyMiniGameHaloEffectManager effect_halo_ = null;
    [SerializeField] private DailyMiniGameBonusEnterPanel bonus_enter_panel_ = null;
    [SerializeField] private Text text_hp_ = null;
    [SerializeField] private DailyMiniGameUnitManager unit_manager_ = null;
    [SerializeField] private DailyMiniGameBonusEffectFsm bonus_effect_fsm_ = null;
    [SerializeField] private DailyMiniGameGradeUpEffectManager gradeup_manager_ = null;
    [SerializeField] private Animator animator_effect_mask_ = null;
    [SerializeField] private GameObject object_sleep_mask_ = null;

    /// <summary>
    /// Base instance created by Init.
    /// </summary>
    private DailyMiniGameBase base_ = null;
    /// <summary>
    /// Set only while InGame is enabled.
    /// </summary>
    private Action on_click_pause_delegator_ = null;

    /// <summary>
    /// User pause; InGame.OnEnable clears it again.
    /// </summary>
    private bool is_pause_ = false;
    private int tap_count_ = 0;
    private float rest_play_time_ = 0.0f;
    /// <summary>
    /// Goes negative after the killing blow, and the overkill stage reads how far.
    /// </summary>
    private int base_hp_ = 0;
    private int damage_ = 0;
    /// <summary>
    /// Overwritten by CalcDamage before use.
    /// </summary>
    private float bonus_login_ = 100.0f;
    /// <summary>
    /// At least 1 after a start reply that contains the key.
    /// </summary>
    private int overkill_max_count_ = 0;
    private int base_id_ = 0;
    private int base_finish_id_ = 0;
    /// <summary>
    /// Zero-based series index.
    /// </summary>
    private int series_id_ = 0;
    private int login_days_ = 0;
    private string play_date_ = string.Empty;
    private string sculpture_target_name_ = string.Empty;
    private string sculpture_result_name_ = string.Empty;
    private int finish_voice_id_ = 0;
    /// <summary>
    /// Collapse and overkill stages last applied. The update code compares against them so it acts
    /// only on change.
    /// </summary>
    private int prev_collapse_stage_ = 0;
    private int prev_overkill_stage_ = 0;
    private float scale_halo_effect_ = 1.0f;
    private DestructionBonus bonus_ = null;
    /// <summary>
    /// True from the killing blow until InGame is entered again; part of IsPause.
    /// </summary>
    private bool is_completion_effecting_ = false;
    /// <summary>
    /// Ownership flags indexed by unit slot, not by series order.
    /// </summary>
    private List<bool> list_possession_ = new List<bool>();
    private DailyMiniGameGetCoinEffect prefab_get_coin_ = null;

    #endregion // member

    #region method
    /// <summary>
    /// Leaves for the map with the cancel sound. This is also the action of Init's missing-units
    /// error modal.
    /// </summary>
    public void OnClick_Back() {
        SingletonMonoBehaviour<SoundManager>.Instance.playSe( SoundManager.SE.BUTTON_CANCEL );
        SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel( "Map" );
    }
    
    public void OnClick_Pause() {
        // Forwards to the InGame handler. Outside InGame the delegate is null, so the click does
        // nothing.
        if( null != on_click_pause_delegator_ ) {
            on_click_pause_delegator_();
        }
    }

    protected void AutoAttack( DailyMiniGameUnit unit ) {
        StartCoroutine( AutoAttackRoutine( unit ) );
    }

    /// <summary>
    /// Keeps a unit attacking: after a random 0.125 to 0.5 s delay it plays the attack animation.
    /// That animation's completion callback calls AutoAttack again, so each attack schedules the
    /// next.
    /// </summary>
    private IEnumerator AutoAttackRoutine( DailyMiniGameUnit unit ) {
        yield return new WaitForSeconds( UnityEngine.Random.Range( 0.125f, 0.5f ) );
        unit.RequestAttackAnimation( () => {
            AutoAttack( unit );
        } );
    }

    /// <summary>
    /// Broad pause used by the timer and units: user pause, the killing-blow effect, or time run
    /// out.
    /// </summary>
    protected bool IsPause() {
        return ( true == is_pause_ || true == is_completion_effecting_ || 0.0f >= rest_play_time_ );
    }

    /// <summary>
    /// Narrow pause used by effects, so they keep playing during the killing-blow effect and after
    /// time up.
    /// </summary>
    protected bool IsPauseEffect() {
        return ( true == is_pause_ );
    }

    public float GetHaloEffectScale() {
        return scale_halo_effect_;
    }

    /// <summary>
    /// Moves the base forward one collapse state per stage crossed (for example, stage 0 to 2 calls
    /// IncrementCollapseState twice), then refreshes the sprite once. A lower stage runs no
    /// increments but still refreshes the sprite and the stored stage.
    /// </summary>
    public void UpdateBaseCollapseStage() {
        int new_stage = GetBaseCollapseStage();
        if( prev_collapse_stage_ != new_stage ) {
            for( int i = prev_collapse_stage_; i < new_stage; i ++ ) {
                base_.IncrementCollapseState();
            }
            base_.AttachSprite();
            prev_collapse_stage_ = new_stage;
        }
    }

    public string GetBaseHpString() {
        // Example: HP -250 shows 0/10000.
        return string.Format( kFormatBaseHp, Mathf.Max( 0, base_hp_ ), kBaseMaxHp );
    }

    protected bool IsHyperbole() {
        // True at 99, 199 and so on, and at 999 once the count is capped.
        return ( 99 == tap_count_ % 100 );
    }

    /// <summary>
    /// Maps the HP ratio to a stage: 5000 HP (0.5) gives 1, 3000 gives 2, and 0 or below gives 3.
    /// </summary>
    protected int GetBaseCollapseStage() {
        float tmp = ( float )base_hp_ / ( float )kBaseMaxHp;

        if( kCollapseStageLevel3 >= tmp ) {
            return 3;
        }

        if( kCollapseStageLevel2 >= tmp ) {
            return 2;
        }
        if( kCollapseStageLevel1 >= tmp ) {
            return 1;
        }
        return 0;
    }

    protected int GetBaseOverkillStage() {
        if( 0 > base_hp_ ) {
            // Example: HP -12000 gives 12000 / 5000 = 2 by integer division, then at most
            // overkill_max_count_. HP of 0 or above gives 0.
            int result = Mathf.Min( Mathf.Abs( base_hp_ ) / kOverkillDamage, overkill_max_count_ );
            return result;
        }
        return 0;
    }

    // デバッグシーンの設定（ノーマルモードでなければ）
    private Debug_MiniGameStatus GetDebugStatus() {
        // Finds any debug status object in the scene. If there is none, or it is in normal mode,
        // the result is null, so regular play uses server values only.
        Debug_MiniGameStatus status = GameObject.FindObjectOfType<Debug_MiniGameStatus>();
        if( null == status || true == status.IsNormalMode ) {
            return null;
        }
        return status;
    }

    /// <summary>
    /// Uses the zero-based series_id_ set by Init.
    /// </summary>
    protected string GetSeriesName() {
        return SeriesData.GetData( series_id_ ).name;
    }

    protected string GetBaseName() {
        return sculpture_target_name_;
    }

    protected string GetFinishTypeName() {
        return sculpture_result_name_;
    }

    protected int GetUnitVoice() {
        return finish_voice_id_;
    }

    /// <summary>
    /// A null bonus gives the fixed no-bonus text, and a category with no name gives an empty
    /// string. A wallet category prefixes the count, so count 500 gives 500 followed by the name.
    /// </summary>
    protected string GetBonusItemName() {
        if( null != bonus_ ) {
            int category = ( int )bonus_.Category;

            string str = ItemData.GetName( category );
            if( false == string.IsNullOrEmpty( str ) ) {
                if( true == ItemData.IsWallet( category ) ) {
                    return bonus_.Count + str;
                } else {
                    return str;
                }
            } else {
                return string.Empty;
            }
        }
        
        return "なし";
    }
    #endregion // method


    #region StateMachineBehaviour
    /// <summary>
    /// Adds every state as a component on this object, wires events between them and starts at
    /// Init. Each state advances with NORMAL; InGame also takes Pause and BonusEffect, and Init and
    /// Result have a FAILURE route to Error.
    /// </summary>
    protected override void CreateTransitionTable() {
        StateBaseBehaviour stateInit			= this.gameObject.AddComponent<Init>();
        StateBaseBehaviour stateTutorial		= this.gameObject.AddComponent<Tutorial>();
        StateBaseBehaviour stateBeforeStart = this.gameObject.AddComponent<BeforeStart>();
        StateBaseBehaviour stateStartEffect = this.gameObject.AddComponent<StartEffect>();
        StateBaseBehaviour stateInGame			= this.gameObject.AddComponent<InGame>();
        StateBaseBehaviour stateBonusEffect     = this.gameObject.AddComponent<BonusIntervalEffect>();
        StateBaseBehaviour statePause				= this.gameObject.AddComponent<Pause>();
        StateBaseBehaviour stateFinishEffect = this.gameObject.AddComponent<FinishEffect>();
        StateBaseBehaviour stateBaseCollapse = this.gameObject.AddComponent<BaseCollapse>();
        StateBaseBehaviour stateResult 			= this.gameObject.AddComponent<Result>();
        StateBaseBehaviour stateExit 			= this.gameObject.AddComponent<Exit>();
        StateBaseBehaviour stateError			= this.gameObject.AddComponent<Error>();

        AddTransition( ( int )StateTable.NORMAL, stateInit, stateTutorial );
        AddTransition( ( int )StateTable.FAILURE, stateInit, stateError );

        AddTransition( ( int )StateTable.NORMAL, stateTutorial, stateBeforeStart );

        AddTransition( ( int )StateTable.NORMAL, stateBeforeStart, stateStartEffect );

        AddTransition( ( int )StateTable.NORMAL, stateStartEffect, stateInGame );

        AddTransition( ( int )StateTable.NORMAL, stateInGame, stateFinishEffect );
        AddTransition( ( int )EventState.Pause, stateInGame, statePause );
        AddTransition( ( int )StateTable.NORMAL, statePause, stateInGame );
        AddTransition( ( int )EventState.BonusEffect, stateInGame, stateBonusEffect );
        AddTransition( ( int )StateTable.NORMAL, stateBonusEffect, stateInGame );

        AddTransition( ( int )StateTable.NORMAL, stateFinishEffect, stateBaseCollapse );
        AddTransition( ( int )StateTable.NORMAL, stateBaseCollapse, stateResult );
        AddTransition( ( int )StateTable.NORMAL, stateResult, stateExit );
        AddTransition( ( int )StateTable.FAILURE, stateResult, stateError );

        AddTransition( ( int )StateTable.NORMAL, stateError, stateExit );

        SetInitializeState( stateInit );

        base.CreateTransitionTable();
    }
    #endregion // StateMachineBehaviour
}
