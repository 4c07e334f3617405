/*
 * Plays a two-phase bonus cutscene. In the first phase, damage is counted up once per owned unit
 * while halos light on those units; in the second, a login bonus percentage is shown, and then a
 * completion callback runs. RequestEffectStart stores the inputs and sends EffectStart, which
 * moves the machine from Init to PossessionBonus. Each phase state sends Finished when its
 * coroutine ends, advancing to LoginBonus and then Exit. The states share the parent's fields:
 * callback_anime_function_ forwards relayed animation events to the possession state, and
 * callback_effect_skip_change_ lets skip-button presses re-apply effect_speed_ to the active
 * state's animators. Init must be enabled first so the animation relays and skip-button callbacks
 * are wired.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using Rides;
public class DailyMiniGameBonusEffectFsm : Rides.StateMachineBehaviour
{
	#region serialize
	[SerializeField]
	Animator animator_fade_;
	[SerializeField]
	Animator animator_series_;
	[SerializeField]
	Text text_series_;

	[SerializeField]
	Animator animator_possession_bonus_;
	[SerializeField]
	Animator animator_possession_bonus_number_;
	[SerializeField]
	Animator animator_possession_bonus_number_effect_;

	[SerializeField]
	Animator animator_login_bonus_;
	#endregion //serialize

	#region field

	/// <summary>
	/// Forwarding target for events relayed through OnAnimationEvent; PossessionBonus sets it on
	/// enable and clears it on disable, so relayed events arriving in any other state are dropped.
	/// </summary>
	System.Action<string> callback_anime_function_;

	/// <summary>
	/// Assigned as NumberFileName to digit widgets when a bonus is at its maximum, switching those
	/// digits to the max-style number images.
	/// </summary>
	public static readonly string kMaxBonusNumberFileName = "MaxBonusNumber";
	public static readonly int kDamagePerUnit = 1000;
	/// <summary>
	/// Possession count at or above which DamageEffectRoutine switches the damage digits and label
	/// to the max style; with all six slots owned, a count of 6 triggers it.
	/// </summary>
	public static readonly int kSeriesPossessionMax = 6;
	#endregion //field

	[SerializeField]
	List<DailyMiniGameBonusEffectAnimeFunction> list_anime_func_;
	[SerializeField]
	Image image_possession_bonus_bg_;

	/// <summary>
	/// DamageEffectRoutine writes the possession count into the thousands digit; the lower three
	/// digits are written only in the max case, as zeros.
	/// </summary>
	[SerializeField]
	private DailyMiniGameBonusEffectNumber possession_damage_1000_;
	[SerializeField]
	private DailyMiniGameBonusEffectNumber possession_damage_100_;
	[SerializeField]
	private DailyMiniGameBonusEffectNumber possession_damage_10_;
	[SerializeField]
	private DailyMiniGameBonusEffectNumber possession_damage_1_;
	[SerializeField]
	private Image image_possession_damage_;

	[SerializeField]
	private DailyMiniGameBonusEffectNumber possession_damage_effect_1000_;
	[SerializeField]
	private DailyMiniGameBonusEffectNumber possession_damage_effect_100_;
	[SerializeField]
	private DailyMiniGameBonusEffectNumber possession_damage_effect_10_;
	[SerializeField]
	private DailyMiniGameBonusEffectNumber possession_damage_effect_1_;
	[SerializeField]
	private Image image_possession_damage_effect_;
	[SerializeField]
	private Image image_possession_none_;

	[SerializeField]
	private DailyMiniGameBonusEffectNumber login_number_100_;
	[SerializeField]
	private DailyMiniGameBonusEffectNumber login_number_10_;
	[SerializeField]
	private DailyMiniGameBonusEffectNumber login_number_1_;
	[SerializeField]
	private Image image_login_percent_;

	[SerializeField]
	private DailyMiniGameBonusEffectNumber login_number_effect_100_;
	[SerializeField]
	private DailyMiniGameBonusEffectNumber login_number_effect_10_;
	[SerializeField]
	private DailyMiniGameBonusEffectNumber login_number_effect_1_;
	[SerializeField]
	private Image image_login_effect_percent_;
	/// <summary>
	/// ShowDamageRate1 and ShowDamageRate2 index this list at 0 and 1, so it needs at least two
	/// entries.
	/// </summary>
	[SerializeField]
	private List<Animator> list_login_number_;
	[SerializeField]
	private List<Animator> list_login_attacck_up_;
	[SerializeField]
	private DailyMiniGameUnitManager unit_manager_;
	/// <summary>
	/// Slots indexed by a unit's SortedIndex; LoginBonus moves each unit into its slot for the
	/// effect and returns it to its old parent afterwards.
	/// </summary>
	[SerializeField]
	private List<RectTransform> list_trans_units_;
	/// <summary>
	/// Halo effects indexed by slot, in parallel with list_possession_.
	/// </summary>
	[SerializeField]
	private List<DailyMiniGameBonusEffectHaloManager> list_unit_halo_effet_;
	/// <summary>
	/// Animator speed shared by all phases: 1 normally, 2.5 while the skip button is held down.
	/// </summary>
	private float effect_speed_ = 1f;
	[SerializeField]
	private RectTransform trans_base_;
	/// <summary>
	/// trans_base_from_ and trans_base_balloon_ are moved under trans_base_ during the possession
	/// phase and restored to their original parents when it ends.
	/// </summary>
	[SerializeField]
	private RectTransform trans_base_from_;
	[SerializeField]
	private RectTransform trans_base_balloon_;
	[SerializeField]
	private Text text_hp_;

	[SerializeField]
	private DailyMiniGameSceneFsm minigame_scene_fsm_;
	[SerializeField]
	private DailyMiniGameBonusSkip bonus_skip_;

	/// <summary>
	/// Per-slot ownership flags; the number of true entries is the possession count. MoveMatsu
	/// reads slots through a fixed six-entry order, so six units need six entries here.
	/// </summary>
	private System.Collections.Generic.List<bool> list_possession_;
	/// <summary>
	/// Login bonus percentage, displayed as three digits; a value of zero or less skips the login
	/// phase entirely.
	/// </summary>
	private int login_bonus_rate_;
	private bool is_login_max_;
	/// <summary>
	/// Set by the active phase state so that skip presses push effect_speed_ onto its animators;
	/// null whenever no phase state is active.
	/// </summary>
	System.Action callback_effect_skip_change_;
	private System.Action callback_;

	#region function

	/// <summary>
	/// Inputs are stored before EffectStart is sent because the phase states read them once the
	/// transition happens. The list is kept by reference, not copied. Only Init has an EffectStart
	/// transition, so a call in any other state changes the stored values without restarting the
	/// effect.
	/// </summary>
	public void RequestEffectStart(string series_name, System.Collections.Generic.List<bool> list, int rate, bool is_login_max, System.Action callback = null){
		callback_ = callback;
		text_series_.text = series_name;
		list_possession_ = list;
		login_bonus_rate_ = rate;
		is_login_max_ = is_login_max;
		SendEvent((int)EventState.EffectStart);
	}

	//--- Summary: 
	//--- アニメーションイベント受信
	//--- Parameters: イベント名
	//---------------------------------------
	void OnAnimationEvent(string event_name){
		if(callback_anime_function_ != null){
			callback_anime_function_(event_name);
		}
	}

	//--- Summary: 
	//--- 演出のスキップの状態通知
	//---------------------------------------
	void OnCallbackSkipDown(){
		// The active state's callback applies the new speed to its animators at once, not on its
		// next animation.
		effect_speed_ = 2.5f;
		if(callback_effect_skip_change_ != null){
			callback_effect_skip_change_();
		}
	}

	//--- Summary: 
	//--- 演出のスキップの状態通知
	//---------------------------------------
	void OnCallbackSkipUp(){
		effect_speed_ = 1f;
		if(callback_effect_skip_change_ != null){
			callback_effect_skip_change_();
		}
	}

	/// <summary>
	/// Halo effects receive this as a method rather than a number, so they can query the speed at
	/// the time they need it.
	/// </summary>
	float GetEffectSpeed(){
		return effect_speed_;
	}
	#endregion //function

	#region creation_method

	//--- Summary: 
	//--- ステートマシンの処理を作成
	//---------------------------------------
	protected override void CreateTransitionTable()
	{
		// Each state is a component on this GameObject. Init goes to PossessionBonus on
		// EffectStart, or straight to Exit on Finished; PossessionBonus goes to LoginBonus, and
		// LoginBonus goes to Exit, on Finished.
		StateBaseBehaviour init_state = gameObject.AddComponent<Init>();
		StateBaseBehaviour possession_state = gameObject.AddComponent<PossessionBonus>();
		StateBaseBehaviour login_state = gameObject.AddComponent<LoginBonus>();
		StateBaseBehaviour exit_state = gameObject.AddComponent<Exit>();

		AddTransition((int)EventState.Finished,     init_state,	exit_state);
		AddTransition((int)EventState.EffectStart,  init_state,	possession_state);
		AddTransition((int)EventState.Finished,     possession_state, login_state);
		AddTransition((int)EventState.Finished,     login_state,	exit_state);

		SetInitializeState(init_state);
		base.CreateTransitionTable();
	}
	#endregion //creation_method

	#region inner_state_class

	//--- Summary: 
	//--- ステート基底クラス
	//---------------------------------------
	protected class Base : StateBaseBehaviour
	{
		#region properties
		/// <summary>
		/// Casts fsm_ to this machine type on first use and caches the result.
		/// </summary>
		public DailyMiniGameBonusEffectFsm ParentMachine{
			get{
				if(null == machine_){
					machine_ = fsm_ as DailyMiniGameBonusEffectFsm;
				}
				return machine_;
			}
		}
		#endregion //properties

		protected DailyMiniGameBonusEffectFsm machine_;
	}
	protected class Exit : Base
	{
		#region functions

		void OnEnable()
		{
			// Skips the work while fsm_ is not yet assigned.
			if(null == fsm_){
				return;
			}
			ParentMachine.bonus_skip_.gameObject.SetActive(false);
			// The completion callback runs 1/16 s after entering Exit. Invoke finds the method by
			// name, so renaming DelayEnableRoutine breaks it silently.
			Invoke("DelayEnableRoutine",1.0f/16);
		}
		#endregion //functions

		void DelayEnableRoutine(){
			if(ParentMachine.callback_ != null){
				ParentMachine.callback_();
			}
		}
	}
	protected class Init : Base
	{
		#region functions

		void OnEnable()
		{
			if(null == fsm_){
				return;
			}

			// Routes every relay's events through OnAnimationEvent and the skip button's down/up
			// events to the speed handlers, before any phase starts.
			foreach (var anime_func in ParentMachine.list_anime_func_) {
				anime_func.Callback = ParentMachine.OnAnimationEvent;
			}
			ParentMachine.bonus_skip_.CallbackDown = ParentMachine.OnCallbackSkipDown;
			ParentMachine.bonus_skip_.CallbackUp = ParentMachine.OnCallbackSkipUp;
		}
		#endregion //functions
	}
	protected class LoginBonus : Base
	{
		#region functions

		#region fields
		Dictionary<string, System.Action> dict_function_ = new Dictionary<string, System.Action>();
		#endregion //fields

		void OnEnable()
		{
			if(null == fsm_){
				return;
			}

			// With no login bonus, Finished is sent through a 1/32 s Invoke instead of directly
			// from inside OnEnable.
			if(0 >= ParentMachine.login_bonus_rate_){
				Invoke("SkipRoutine",1.0f/32);
				return;
			}
				
			// Registers this state's speed handler and applies the current speed at once, so a
			// skip already being held carries into this phase.
			ParentMachine.callback_effect_skip_change_ = OnChangeEffectSpeed;
			OnChangeEffectSpeed();
			CreateFunctionList();
			// The login animator's relay is pointed straight at this state's handler, bypassing
			// callback_anime_function_.
			var anime_func = ParentMachine.animator_login_bonus_.gameObject.GetComponent<DailyMiniGameBonusEffectAnimeFunction>();
			anime_func.Callback = OnAnimationEvent;

			StartCoroutine("DelayEnableRoutine");
		}

		private void OnDisable()
		{
			if(null == fsm_){
				return;
			}

			ParentMachine.callback_effect_skip_change_ = null;
		}

		private void SkipRoutine(){
			ParentMachine.SendEvent((int) EventState.Finished);
		}

		private void CreateFunctionList(){
			dict_function_.Add("Show.LoginBonus.Number1",ShowDamageRate1);
			dict_function_.Add("Show.LoginBonus.Number2",ShowDamageRate2);
			dict_function_.Add("Show.LoginBonus.DamageUpTxt",ShowAttackUpEffect);
		}

		/// <summary>
		/// Splits the rate into decimal digits: 125 gives n_1=5, n_10=2, n_100=1; 45 gives n_100=0,
		/// which hides the hundreds digits; 1234 would display as 234.
		/// </summary>
		private IEnumerator DelayEnableRoutine(){
			int rate = ParentMachine.login_bonus_rate_;
			int n_1 = rate % 10;
			rate /= 10;
			int n_10 = rate % 10;
			rate /= 10;
			int n_100 = rate % 10;

			// At the max rate, all six digit widgets and both percent labels switch to max-style
			// images before any number is set.
			if(ParentMachine.is_login_max_){
				ParentMachine.login_number_100_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.login_number_10_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.login_number_1_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.login_number_effect_100_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.login_number_effect_10_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.login_number_effect_1_.NumberFileName = kMaxBonusNumberFileName;

				ParentMachine.image_login_percent_.sprite = SpriteManager.GetSprite(
					SpriteManager.Atlas.DailyMiniGame,"MaxFactorTxt","/daily_minigame_effect_number"
				);
				ParentMachine.image_login_effect_percent_.sprite = SpriteManager.GetSprite(
					SpriteManager.Atlas.DailyMiniGame,"MaxFactorTxt","/daily_minigame_effect_number"
				);
			}

			ParentMachine.login_number_1_.SetNumber(n_1);
			ParentMachine.login_number_effect_1_.SetNumber(n_1);
			ParentMachine.login_number_10_.SetNumber(n_10);
			ParentMachine.login_number_effect_10_.SetNumber(n_10);

			if(0 < n_100){
				ParentMachine.login_number_100_.SetNumber(n_100);
				ParentMachine.login_number_effect_100_.SetNumber(n_100);
			}else{
				ParentMachine.login_number_100_.gameObject.SetActive(false);
				ParentMachine.login_number_effect_100_.gameObject.SetActive(false);
			}

			ParentMachine.animator_fade_.gameObject.SetActive(true);
			ParentMachine.animator_fade_.Play("FadeIn",0,0.0f);

			// Filled with nulls so that entries can be assigned by sorted index, in any order.
			List<Transform> list_unit_transform = new List<Transform>();
			var unit_count = ParentMachine.unit_manager_.ListUnits.Count;
			for(int index = 0; index < unit_count; ++index){
				list_unit_transform.Add(null);
			}

			// Saves each unit's parent under its SortedIndex and moves the unit into the matching
			// slot, keeping local coordinates. SortedIndex values must be distinct, within
			// 0..unit_count-1, and covered by list_trans_units_.
			for(int index = 0; index < unit_count; ++index){
				var sorted_index = ParentMachine.unit_manager_.ListUnits[index].SortedIndex;
				list_unit_transform[sorted_index] = ParentMachine.unit_manager_.ListUnits[index].transform.parent;
				ParentMachine.unit_manager_.ListUnits[index].transform.SetParent(
					ParentMachine.list_trans_units_[sorted_index]
				, false);

			}

			yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(0.3f);
			ParentMachine.animator_login_bonus_.gameObject.SetActive(true);

			yield return new WaitForEndOfFrame();
			// Waits until layer 0 of the login animation reports normalizedTime of at least 1.
			while(true){
				AnimatorStateInfo state_info = ParentMachine.animator_login_bonus_.GetCurrentAnimatorStateInfo(0);
				if(state_info.normalizedTime >= 1.0f){
					break;
				}
				yield return new WaitForEndOfFrame();
			}

			ParentMachine.animator_fade_.Play("FadeOut",0,0.0f);
			yield return new WaitForSeconds(0.3f);
			ParentMachine.animator_fade_.gameObject.SetActive(false);

			// Puts each unit back under the parent saved for its sorted index.
			for(int index = 0; index < unit_count; ++index){
				var sorted_index = ParentMachine.unit_manager_.ListUnits[index].SortedIndex;
				ParentMachine.unit_manager_.ListUnits[index].transform.SetParent(
					list_unit_transform[sorted_index]
				, false);

			}

			// Sends Finished, which moves the machine to Exit.
			SkipRoutine();
		}

		/// <summary>
		/// Event names not registered in CreateFunctionList are ignored.
		/// </summary>
		void OnAnimationEvent(string event_name){
			if(dict_function_.ContainsKey(event_name)){
				dict_function_[event_name]();
			}
		}

		void ShowDamageRate1(){
			ParentMachine.list_login_number_[0].gameObject.SetActive(true);
		}
		void ShowDamageRate2(){
			ParentMachine.list_login_number_[1].gameObject.SetActive(true);
		}

		void ShowAttackUpEffect(){
			foreach (var effect in ParentMachine.list_login_attacck_up_) {
				effect.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Applies the shared speed to every animator used in this phase, including both login
		/// number and attack-up lists.
		/// </summary>
		void OnChangeEffectSpeed(){
			ParentMachine.animator_fade_.speed = ParentMachine.effect_speed_;
			ParentMachine.animator_login_bonus_.speed = ParentMachine.effect_speed_;
			foreach (var animator in ParentMachine.list_login_number_) {
				animator.speed = ParentMachine.effect_speed_;
			}
			foreach (var animator in ParentMachine.list_login_attacck_up_) {
				animator.speed = ParentMachine.effect_speed_;
			}
		}
		#endregion //functions
	}
	protected class PossessionBonus : Base
	{
		#region functions

		#region const
		   /// <summary>
		   /// State names played on the number animators; the spelling must match the animator's
		   /// state exactly.
		   /// </summary>
		   static readonly string kNormalStateName = "Nomal";
		   static readonly string kMaxStateName = "Max";

		   /// <summary>
		   /// Minimum halo scale; MoveMatsu uses this or the scene's halo scale, whichever is
		   /// larger.
		   /// </summary>
		   static readonly float kHaloEffectDefaultScale = 1.5f;
		#endregion //const

		#region fields
		Dictionary<string, System.Action> dict_function_ = new Dictionary<string, System.Action>();

		private int possession_count_;
		DailyMiniGameBase base_;
		#endregion //fields
   
		void OnEnable()
		{
			if(null == fsm_){
				return;
			}

			// Number of owned slots; it decides between the no-damage branch and the count-up
			// branch.
			possession_count_ = ParentMachine.list_possession_.Count(x => x == true);

			// The skip button is visible only during the possession and login phases; Exit hides
			// it.
			ParentMachine.bonus_skip_.gameObject.SetActive(true);

			CreateFunctionList();
			ParentMachine.callback_effect_skip_change_ = OnChangeEffectSpeed;
			ParentMachine.callback_anime_function_ = OnAnimationEvent;

			// The base under trans_base_from_ is the object that ChangeHitEffectStep1 shakes.
			base_ = ParentMachine.trans_base_from_.gameObject.GetComponentInChildren<DailyMiniGameBase>();

			StartCoroutine("DelayEnableRoutine");
		}

		private void OnDisable()
		{
			if(null == fsm_){
				return;
			}
			ParentMachine.callback_anime_function_ = null;
			ParentMachine.callback_effect_skip_change_ = null;
		}

		
		void OnAnimationEvent(string event_name){
			if(dict_function_.ContainsKey(event_name)){
				dict_function_[event_name]();
			}
		}

		private void CreateFunctionList(){
			dict_function_.Add("Hit.Bonus",ChangeHitEffectStep1);
			dict_function_.Add("Effect.Bonus",ChangeHitEffectStep2);
			dict_function_.Add("Effect.Bonus.Hide",ChangeHitEffectStep3);
		}

		private void SkipRoutine(){
			ParentMachine.SendEvent((int) EventState.Finished);
		}

		private IEnumerator DelayEnableRoutine(){
			ParentMachine.animator_fade_.gameObject.SetActive(true);
			ParentMachine.animator_fade_.Play("FadeIn",0,0.0f);

			int unit_count = ParentMachine.list_possession_.Count;

			// Original parents are saved so the two panels can be moved back after the phase.
			var parent_from = ParentMachine.trans_base_from_.parent;
			var parent_baloon = ParentMachine.trans_base_balloon_.parent;
			ParentMachine.trans_base_from_.SetParent(ParentMachine.trans_base_, false);
			ParentMachine.trans_base_balloon_.SetParent(ParentMachine.trans_base_, false);

			yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(0.3f);

			// The series panel animates alongside the possession panel; only the possession
			// panel's Show is awaited.
			StartCoroutine(SeriesPanelEffectRoutine());
			yield return PossessionBonusEffectRoutine();

			// With no owned units, the "none" image shows for 0.5 s, and the damage panel then
			// hides alongside the series panel. Otherwise the damage counts up, the Attack
			// animation plays, and the series panel hides.
			if(1 > possession_count_){
				yield return NoDamageEffectRoutine();
				StartCoroutine(DamagePanelRemoveEffectRoutine());
				yield return SeriesPanelRemoveEffectRoutine();
			}else{
				// 順次ダメージの数字をインクリメント & アニメーション再生 
				yield return DamageEffectRoutine();
				yield return PossessionBonusDamageRoutine();
				yield return SeriesPanelRemoveEffectRoutine();
			}

			ParentMachine.animator_fade_.Play("FadeOut",0,0.0f);
			// Ends the halo on each owned slot. This loop uses list_possession_.Count, not the
			// unit manager's count.
			for(int index = 0; index < unit_count; ++index){
				if(ParentMachine.list_possession_[index]){
					ParentMachine.list_unit_halo_effet_[index].RequestEnd();
				}
			}
			yield return new WaitForSeconds(0.3f);
			ParentMachine.animator_fade_.gameObject.SetActive(false);

			ParentMachine.trans_base_from_.SetParent(parent_from, false);
			ParentMachine.trans_base_balloon_.SetParent(parent_baloon,false);

			SkipRoutine();
		}

		private IEnumerator SeriesPanelEffectRoutine(){
			// The panel starts at zero scale before activation. The frame waited after each Play
			// keeps WaitAnimationRoutine from reading the previous state's normalizedTime.
			ParentMachine.animator_series_.transform.localScale = Vector3.zero;
			ParentMachine.animator_series_.gameObject.SetActive(true);
			yield return new WaitForEndOfFrame();
			ParentMachine.animator_series_.Play("Show",0,0);
			yield return new WaitForEndOfFrame();
			yield return WaitAnimationRoutine(ParentMachine.animator_series_);
			// Move starts without being awaited, so the panel keeps animating while the possession
			// effect runs.
			ParentMachine.animator_series_.Play("Move",0,0);
		}

		private IEnumerator SeriesPanelRemoveEffectRoutine(){
			yield return new WaitForEndOfFrame();
			ParentMachine.animator_series_.Play("Hide",0,0);
			yield return new WaitForEndOfFrame();
			yield return WaitAnimationRoutine(ParentMachine.animator_series_);
		}

		private IEnumerator PossessionBonusEffectRoutine(){
			ParentMachine.animator_possession_bonus_.transform.localScale = Vector3.zero;
			ParentMachine.animator_possession_bonus_.gameObject.SetActive(true);
			yield return new WaitForEndOfFrame();
			ParentMachine.animator_possession_bonus_.Play("Show",0,0);
			yield return new WaitForEndOfFrame();
			yield return WaitAnimationRoutine(ParentMachine.animator_possession_bonus_);
		}

		private IEnumerator PossessionBonusDamageRoutine(){
			yield return new WaitForEndOfFrame();
			ParentMachine.animator_possession_bonus_.Play("Attack",0,0);
			yield return new WaitForEndOfFrame();
			yield return WaitAnimationRoutine(ParentMachine.animator_possession_bonus_);
		}

		/// <summary>
		/// Runs on the "Hit.Bonus" event: hides the damage numbers, swaps in the first hit image at
		/// native size and double scale, shakes the base, refreshes the HP text and collapse stage,
		/// and plays the damage sound.
		/// </summary>
		private void ChangeHitEffectStep1(){
			ParentMachine.animator_possession_bonus_number_.gameObject.SetActive(false);
			ParentMachine.animator_possession_bonus_number_effect_.gameObject.SetActive(false);
			ParentMachine.image_possession_bonus_bg_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame,"DamageEffect1","/daily_minigame_effect");
			ParentMachine.image_possession_bonus_bg_.SetNativeSize();
			ParentMachine.image_possession_bonus_bg_.transform.localScale = new Vector3(2.0f,2.0f,1.0f);
			base_.RequestShake(() => {
				Debug.Log("Finished Shake");
			});
			ParentMachine.text_hp_.text = ParentMachine.minigame_scene_fsm_.GetBaseHpString();
			ParentMachine.minigame_scene_fsm_.UpdateBaseCollapseStage();
			SoundManager.Instance.playSe(SoundManager.SE.DAMAGE_ENEMY);
		}

		private void ChangeHitEffectStep2(){
			ParentMachine.image_possession_bonus_bg_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame,"DamageEffect2","/daily_minigame_effect");
			ParentMachine.image_possession_bonus_bg_.SetNativeSize();
		}

		/// <summary>
		/// Runs on "Effect.Bonus.Hide" and turns off the hit image.
		/// </summary>
		private void ChangeHitEffectStep3(){
			ParentMachine.image_possession_bonus_bg_.enabled = false;
		}

		/// <summary>
		/// Counts up one owned unit at a time. For a count of 3, the loop shows 1 and 2 with the
		/// Normal state, each with a halo on the matching owned unit; then 3 is shown with the Max
		/// state and a halo on the third unit. For a count of 1, the loop is skipped.
		/// </summary>
		private IEnumerator DamageEffectRoutine(){
			ParentMachine.animator_possession_bonus_number_.gameObject.SetActive(true);
			ParentMachine.animator_possession_bonus_number_effect_.gameObject.SetActive(true);
			yield return new WaitForEndOfFrame();

			for(int i = 0; i < possession_count_ - 1; ++i){
				SoundManager.Instance.playSe(SoundManager.SE.LEVELUP);
				MoveMatsu(i);
				ParentMachine.possession_damage_1000_.SetNumber(i + 1);
				ParentMachine.possession_damage_effect_1000_.SetNumber(i + 1);
				ParentMachine.animator_possession_bonus_number_.Play(kNormalStateName, 0, 0.0f);
				ParentMachine.animator_possession_bonus_number_effect_.Play(kNormalStateName, 0, 0.0f);

				yield return new WaitForEndOfFrame();
 				yield return WaitAnimationRoutine(ParentMachine.animator_possession_bonus_number_);
			}

			// Only the max case writes the lower digits and swaps the damage label image.
			if(kSeriesPossessionMax <= possession_count_){
				ParentMachine.possession_damage_1000_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.possession_damage_100_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.possession_damage_10_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.possession_damage_1_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.possession_damage_effect_1000_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.possession_damage_effect_100_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.possession_damage_effect_10_.NumberFileName = kMaxBonusNumberFileName;
				ParentMachine.possession_damage_effect_1_.NumberFileName = kMaxBonusNumberFileName;

				ParentMachine.possession_damage_100_.SetNumber(0);
				ParentMachine.possession_damage_10_.SetNumber(0);
				ParentMachine.possession_damage_1_.SetNumber(0);
				ParentMachine.possession_damage_effect_100_.SetNumber(0);
				ParentMachine.possession_damage_effect_10_.SetNumber(0);
				ParentMachine.possession_damage_effect_1_.SetNumber(0);

				ParentMachine.image_possession_damage_.sprite = SpriteManager.GetSprite(
					SpriteManager.Atlas.DailyMiniGame,"MaxdamageTxt","/daily_minigame_effect_number"
				);
				ParentMachine.image_possession_damage_effect_.sprite = SpriteManager.GetSprite(
					SpriteManager.Atlas.DailyMiniGame,"MaxdamageTxt","/daily_minigame_effect_number"
				);
			}

			MoveMatsu(possession_count_ - 1);
			ParentMachine.possession_damage_1000_.SetNumber(possession_count_);
			ParentMachine.possession_damage_effect_1000_.SetNumber(possession_count_);
			SoundManager.Instance.playSe(SoundManager.SE.LEVELUP);
			ParentMachine.animator_possession_bonus_number_.Play(kMaxStateName, 0, 0.0f);
			ParentMachine.animator_possession_bonus_number_effect_.Play(kMaxStateName, 0, 0.0f);

		yield return new WaitForEndOfFrame();
			yield return WaitAnimationRoutine(ParentMachine.animator_possession_bonus_number_);
		}

		/// <summary>
		/// Walks slots in the fixed order 3,4,5,2,1,0, counting only owned ones, and starts the
		/// halo on the target_index-th owned slot. With slots 0 and 4 owned, slot 4 is found first
		/// (index 0) and slot 0 second, so target 1 picks slot 0. First throws if no unit has that
		/// SortedIndex; if the target is never reached, nothing starts.
		/// </summary>
		private void MoveMatsu(int target_index){
			var scale = Mathf.Max(kHaloEffectDefaultScale, ParentMachine.minigame_scene_fsm_.GetHaloEffectScale());
			System.Collections.Generic.List<int> list_effect = new System.Collections.Generic.List<int>(){ 3,4,5,2,1,0 };
			int index_effect = 0;
			int unit_count = ParentMachine.unit_manager_.ListUnits.Count;
			for(int i = 0; i < unit_count; ++i){
				if(ParentMachine.list_possession_[list_effect[i]]){
					if(index_effect == target_index){
						var unit = ParentMachine.unit_manager_.ListUnits.Where(x => list_effect[i] == x.SortedIndex).First();
						ParentMachine.list_unit_halo_effet_[list_effect[i]].RequestStart(
							unit, scale, ParentMachine.GetEffectSpeed
						);
						return;
					}
					++index_effect;
				}
			}
		}

		/// <summary>
		/// Shows the "no damage" image and holds for 0.5 s.
		/// </summary>
		private IEnumerator NoDamageEffectRoutine(){
			ParentMachine.image_possession_none_.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
		}

		private IEnumerator DamagePanelRemoveEffectRoutine(){
			yield return new WaitForEndOfFrame();
			ParentMachine.animator_possession_bonus_.Play("Hide",0,0);
			yield return new WaitForEndOfFrame();
			yield return WaitAnimationRoutine(ParentMachine.animator_possession_bonus_);
		}


		/// <summary>
		/// Polls layer 0 once per frame until normalizedTime reaches 1, so it returns after one
		/// pass even for a looping state.
		/// </summary>
		private IEnumerator WaitAnimationRoutine(Animator animator){
			while(true){
				AnimatorStateInfo state_info = animator.GetCurrentAnimatorStateInfo(0);
				if(state_info.normalizedTime >= 1.0f){
					break;
				}
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Applies the shared speed to each animator this phase drives; the halo effects read speed
		/// separately through GetEffectSpeed.
		/// </summary>
		private void OnChangeEffectSpeed(){
			ParentMachine.animator_fade_.speed = ParentMachine.effect_speed_;
			ParentMachine.animator_series_.speed = ParentMachine.effect_speed_;
			ParentMachine.animator_possession_bonus_.speed = ParentMachine.effect_speed_;
			ParentMachine.animator_possession_bonus_number_.speed = ParentMachine.effect_speed_;
			ParentMachine.animator_possession_bonus_number_effect_.speed = ParentMachine.effect_speed_;
		}
		#endregion //functions
	}
	#endregion //inner_state_class

	#region enum

	//--- Summary: 
	//--- イベントの種類
	//---------------------------------------
	protected enum EventState
	{
		/// <summary>
		/// Sent by both phase states, and by Init, to move to the next state.
		/// </summary>
		Finished = 0,		//!< イベント終了
		EffectStart,		//!< Effect 開始
	}

	#endregion //enum
}
