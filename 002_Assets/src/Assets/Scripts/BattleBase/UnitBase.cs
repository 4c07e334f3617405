/*
 * Runs one battle participant on a UI canvas: a character unit (kinds 0–2) or a base object (kinds
 * 3–4). Static createObject builds the object through CreateUnit, then calls setData and then
 * Init, in that order, because Init reads the unit data and affiliation that setData stores.
 * Update runs a per-frame state machine that walks, attacks through GlobalData's uManager, is
 * knocked back or dies, while animeTime steps sprite frames from the CharaMotion atlas. Damage and
 * damage feed hit points, sounds and hit effects. getInterruptData and the JSON createObject
 * overload save and restore a unit mid-battle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rides;

/// <summary>
/// For an enemy base the component sits on a child of the instantiated root, so that kind's
/// position and size are read from transform.parent in several places.
/// </summary>
public class UnitBase : MonoBehaviour
{
    /// <summary>
    /// Damage tests state &lt; STATE_KNOCK_BACK, so the numeric order matters: wait, walk and the
    /// three attack phases must stay below knock back and dead.
    /// </summary>
    public const int STATE_WAIT = 0;
    public const int STATE_WALK = 1;
    public const int STATE_ATTACK_BEFOR = 2;
    public const int STATE_ATTACK = 3;
    public const int STATE_ATTACK_AFTER = 4;
    public const int STATE_KNOCK_BACK = 5;
    public const int STATE_DEAD = 6;
    public const int STATE_SIZE = 7;

    /// <summary>
    /// getAnimeSprite adds 1 to these ids when it builds sprite names, so ANIME_ATTACK (3) selects
    /// motion digit 4.
    /// </summary>
    public const int ANIME_WAIT = 0;
    public const int ANIME_WALK = 1;
    public const int ANIME_ATTACK_BEFOR = 2;
    public const int ANIME_ATTACK = 3;
    public const int ANIME_DAMAGE = 4;

    // unit (kind BUNDLE_PATH_CHARA)
    public const int KIND_UNIT_ALLY = 0;
    /// <summary>
    /// Code elsewhere splits kinds with "kind &lt;= 2" and "3 &lt;= kind", so the character kinds
    /// must stay numbered below both base object kinds.
    /// </summary>
    public const int KIND_UNIT_ALLY_EX = 1;
    public const int KIND_UNIT_ENEMY = 2;
    // base (kind BUNDLE_PATH_BASE_BATTLE_BG_TOP)
    public const int KIND_OBJECT_ALLY = 3;
    public const int KIND_OBJECT_ENEMY = 4;

    public const int kBattleTypeWalking = 1;
    public const int kBattleTypeFloating = 2;
    public const int kBattleTypeAntiFloating = 3;
    public const int kBattleTypeBoss = 4;

    public const int kMoveTypeWalking = 1;
    public const int kMoveTypeFloating = 2;
    public const int kMoveTypeBoss = 3;

    /// <summary>
    /// kUnitScalingRate rescales every character frame through BattleUnitResize. Divided by
    /// UnitManager.kOldUnitScalingRate, it also scales damage effects. kBaseScalingRate sizes base
    /// objects and is the fallback in GetUnitScalingRate.
    /// </summary>
    public static readonly float kUnitScalingRate = 0.55f;
    public static readonly float kBaseScalingRate = 0.73333335f;

    /// <summary>
    /// If the inspector leaves this empty, SelfRectTransform fills it from transform on first use.
    /// </summary>
    [SerializeField] protected RectTransform self_rect_transform_ = null;
    protected RectTransform image_rect_transform_ = null;

    /// <summary>
    /// Static lists shared by every unit. CreateUnit indexes them by lane, so both must be assigned
    /// before any unit with line &gt; 0 is created.
    /// </summary>
    public static List<RectTransform> ListWarkingUnitPlaceRoot
    {
        set { list_warking_unit_place_root_ = value; }
    }
    public static List<RectTransform> ListFloatingUnitPlaceRoot
    {
        set { list_floating_unit_place_root_ = value; }
    }

    public RectTransform SelfRectTransform
    {
        get
        {
            if (null == self_rect_transform_)
            {
                self_rect_transform_ = transform as RectTransform;
            }
            return self_rect_transform_;
        }
    }
    /// <summary>
    /// Reads animeSprite, so animeSprite must be set (in the inspector or in Init) before this is
    /// first read.
    /// </summary>
    public RectTransform ImageRectTransform
    {
        get
        {
            if (null == image_rect_transform_)
            {
                image_rect_transform_ = animeSprite.transform as RectTransform;
            }
            return image_rect_transform_;
        }
    }

    /// <summary>
    /// Normally changed through setState, which also starts timers and animations. The JSON restore
    /// assigns it directly and takes its timers from the saved data instead.
    /// </summary>
    public int state = 0;
    /// <summary>
    /// When true, Update only cycles animation frames and never moves or attacks. It switches to
    /// walking once animeId is negative or animeTime's wait time exceeds 10.
    /// </summary>
    public bool fixPos = false;
    /// <summary>
    /// Derived from unitData.kind in setData. Enemy kinds get AFFILIAT_ENEMY and everything else
    /// AFFILIAT_ALLY.
    /// </summary>
    public int affiliat = 0;
    public static int AFFILIAT_ALLY = 0;
    public static int AFFILIAT_ENEMY = 1;

    /// <summary>
    /// Cleared on entering knock back and set again on entering walk. IsAttackTarget reads it.
    /// </summary>
    public bool activeFlag;

    /// <summary>
    /// animeTime paces sprite frame changes, and waitTime paces the length of each attack phase.
    /// </summary>
    private WaitGameTimeObject animeTime = new WaitGameTimeObject();
    private WaitGameTimeObject waitTime = new WaitGameTimeObject();



    /// <summary>
    /// Init sets this to knock_back_number - 1, and damage lowers it by one for each threshold
    /// knock back. This raises the next hp-loss threshold.
    /// </summary>
    private int knock_back_counter = 0;
    private int levelMaxFlag = 0;
    private bool rareFlag = false;

    public int Affiliat
    {
        get { return affiliat; }
    }

    /// <summary>
    /// A unit being knocked back stays targetable while it has hp left. One being knocked back at 0
    /// hp (on its way to dying) is not.
    /// </summary>
    public bool IsAttackTarget
    {
        get { return (activeFlag || ((STATE_KNOCK_BACK == state) && (0f < hp))); }
    }

    public bool IsDamaged
    {
        get { return is_damaged_; }
        set { is_damaged_ = value; }
    }

    /// <summary>
    /// Must run after setData, because it reads unitData and getAnimeSprite depends on kind. The x
    /// position captured here is the centre the shake oscillates around. For example,
    /// knock_back_number 3 starts the counter at 2.
    /// </summary>
    public void Init()
    {
        if (animeSprite == null)
        {
            animeSprite = GetComponentInChildren<Image>();
        }
        activeFlag = true;
        shakeStartX = transform.GetComponent<RectTransform>().anchoredPosition.x;
        knock_back_counter = unitData.knock_back_number - 1;
        SetUnitSize();
    }

    /// <summary>
    /// animeId and animeCounter together pick the sprite frame. A negative animeId stops Update
    /// from advancing frames.
    /// </summary>
    private int animeId = 0;
    private int animeCounter = 0;

    [SerializeField] public Image animeSprite = null;
    [SerializeField] protected Image sprite_shadow_ = null;

    /// <summary>
    /// A 1-based lane index into the place root lists. At 0 or below, the unit is parented to the
    /// transform passed to CreateUnit instead.
    /// </summary>
    private int line = 0;
    private static List<RectTransform> list_warking_unit_place_root_ = null;
    private static List<RectTransform> list_floating_unit_place_root_ = null;

    /// <summary>
    /// Knock back slides x from its current value toward nockBackTargetX. Both values are saved in
    /// the interrupt data.
    /// </summary>
    private float nockBackTargetX;
    private float nockBackStartX;
    protected bool is_damaged_ = false;

    /// <summary>
    /// shakeCounter accumulates scaled seconds and ends the shake after 0.3. shakeDisX is the
    /// current sine offset.
    /// </summary>
    private bool shakeFlag = false;
    private float shakeStartX;
    private float shakeDisX;
    public float shakeCounter = 0f;

    /// <summary>
    /// Only reassigned by GetUnitScalingRate outside the Battle scene.
    /// </summary>
    public Size unitSize = Size.High;
    public enum Size
    {
        Low,
        Middle,
        High,
    }

    /// <summary>
    /// The code below compares unitData.boss_flag against the literals 1 and 2 instead of this
    /// enum.
    /// </summary>
    private enum BossFlagType
    {
        None = 0,
        Boss = 1,
        Ghost = 2,
    }

    /// <summary>
    /// At most one live hit effect per unit. damage replaces it, move drags it along, and Update
    /// destroys it once it turns inactive.
    /// </summary>
    private DamageEffectObject damageeffectObject = null;
    public UnitData unitData = null;

    /// <summary>
    /// Set to max_hp * hpRate in setData and clamped at 0 by damage.
    /// </summary>
    public float hp = 0;
    private float hpRate = 1f;
    /// <summary>
    /// Both rates stay 1 unless setData raises them for ally characters. attackRate is passed to
    /// uManager.Attack.
    /// </summary>
    private float attackRate = 1f;

    /// <summary>
    /// Saved as "o_id" and passed back into CreateUnit for the object name on restore.
    /// </summary>
    private int objId = 0;

    /// <summary>
    /// Holds only EffectiveAttack abilities, filled by AbilityCreate. CalcDamageScaling reads it
    /// from the attacking unit.
    /// </summary>
    private List<AbilityData.Data> list_ability_attack_ = new List<AbilityData.Data>();
    public List<AbilityData.Data> ListAbilityForAttack
    {
        get { return list_ability_attack_; }
    }

    /// <summary>
    /// Set in setData from UnitManager.IsFloatingUnit. It turns the shadow image on and shifts the
    /// death and hit effect heights.
    /// </summary>
    private bool is_floating_ = false;

    /// <summary>
    /// Each frame it returns at once while paused or after the game ends. Otherwise it runs the
    /// fixPos branch or the state machine, then cleans up effects, shakes and advances frames.
    /// loopFlag is false during the attack phases, so those animations hold their last frame
    /// instead of wrapping.
    /// </summary>
    public void Update()
    {
        // battle pause
        if (GlobalData.Get().BattlePause == true)
        {
            return;
        }

        // end battle
        if (GlobalData.Get().gameEndFlag == true)
        {
            return;
        }

        // While pinned in place, only the animation clock runs.
        if (true == fixPos)
        {
            // back to walk
            if ((0 <= animeId) && (animeTime != null) && (animeTime.checkWaitTime() == true))
            {
                animeTime.reset();
                animePlay(true);
            }
            else if (animeId < 0 || animeTime.getWaitTime() > 10)
            {
                setState(STATE_WALK);
                animePlay(true);
            }
            return;
        }

        // Cleared in STATE_ATTACK_BEFOR and STATE_ATTACK so animePlay stops at the limit instead
        // of restarting the motion.
        bool loopFlag = true;

        // Nothing happens in wait. The unit stays here until other code changes its state.
        if (state == STATE_WAIT)
        {
        }
            // walk
        else if (state == STATE_WALK)
        {
            // attak possible
            if (GlobalData.Get().uManager.IsAttackable(this))
            {
                // A target is in reach: enter the windup, whose length is attack_befor plus random
                // jitter.
                setState(STATE_ATTACK_BEFOR);
            }
            else
            {
                // Allies walk toward positive x and enemies toward negative x.
                if (affiliat == AFFILIAT_ALLY)
                {
                    move(unitData.walk_speed);
                }
                else
                {
                    move(-unitData.walk_speed);
                }

                // These objects never die from hits, because damage returns early for boss_flag 2.
                // Walking past x = -500 is the only removal path here.
                if (unitData.boss_flag == 2) // 幽霊参照用オブジェクトはここでdestroy
                {
                    if (transform.GetComponent<RectTransform>().anchoredPosition.x < -500)
                    {
                        GlobalData.Get().uManager.RequestDestoryUnit(this);
                    }
                }
            }
        }
            // attack befor
        else if (state == STATE_ATTACK_BEFOR)
        {
            // When the windup ends, Attack reports whether a hit landed. On a hit the attack voice
            // plays and the attack phase starts. Otherwise the unit goes back to walking.
            if (waitTime.checkWaitTime() == true)
            {
                // target damegw
                if (GlobalData.Get().uManager.Attack(this, attackRate) == true)
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.kind, unitData.id, BattleVoices.Pattern.ATTACK, false);
                    setState(STATE_ATTACK);
                }
                else
                {
                    setState(STATE_WALK);
                }
            }
            loopFlag = false;
        }
            // attaking
        else if (state == STATE_ATTACK)
        {
            // The attack phase lasts attack_speed plus jitter, then passes to the recovery phase.
            if (waitTime.checkWaitTime() == true)
            {
                setState(STATE_ATTACK_AFTER);
            }
            loopFlag = false;
        }
            // attack after(target rest)
        else if (state == STATE_ATTACK_AFTER)
        {
            // After recovery the unit attacks again if a target is still attackable, or resumes
            // walking.
            if (waitTime.checkWaitTime() == true)
            {
                // attack possible
                if (GlobalData.Get().uManager.IsAttackable(this))
                {
                    setState(STATE_ATTACK_BEFOR);
                }
                else
                {
                    setState(STATE_WALK);
                }
            }
        }
            // 後ろにのけぞる
        else if (STATE_KNOCK_BACK == state)
        {
            // Each frame moves x a fixed fraction of the remaining gap, which is frame-based
            // rather than time-based. With game_speed 1, start 100 and target 60, x goes to 96,
            // then 92.4, and so on. game_speed 2 halves the fraction to 0.05.
            RectTransform rectTransform = GetComponent<RectTransform>();
            Vector2 temp = rectTransform.anchoredPosition;
            temp.x = Mathf.Lerp(temp.x, nockBackTargetX, 0.1f / GlobalData.Get().game_speed);
            rectTransform.anchoredPosition = temp;

            // The slide ends within 1 unit of the target. A unit at 0 hp then dies. Otherwise it
            // attacks if it can, or walks.
            if (Mathf.Abs(temp.x - nockBackTargetX) < 1.0f)
            {
                if (hp <= 0f)
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.kind, unitData.id, BattleVoices.Pattern.DEAD, false);
                    setState(STATE_DEAD);
                }
                else if (GlobalData.Get().uManager.IsAttackable(this))
                {
                    setState(STATE_ATTACK_BEFOR);
                }
                else
                {
                    setState(STATE_WALK);
                }
            }
        }

        // damage effect object delete
        if ((null != damageeffectObject) && (false == damageeffectObject.gameObject.activeSelf))
        {
            // The effect deactivates itself when it finishes. It is destroyed here so a new one
            // can take the slot.
            Destroy(damageeffectObject.gameObject);
            damageeffectObject = null;
        }

        // shake
        if (true == shakeFlag)
        {
            // Once the counter passes 0.3 it is zeroed before shake() runs. sin(0) = 0 then puts x
            // exactly back on shakeStartX.
            shakeCounter += Time.deltaTime / GlobalData.Get().game_speed;
            if (0.3 < shakeCounter)
            {
                shakeFlag = false;
                shakeDisX = 0f;
                shakeCounter = 0f;
            }
            shake();
        }

        // anime
        if ((0 <= animeId) && (animeTime != null) && (animeTime.checkWaitTime() == true))
        {
            // Frames advance only when animeTime elapses. The reset restarts the same interval for
            // the next frame.
            animeTime.reset();
            animePlay(loopFlag);
        }
    }

    /// <summary>
    /// Base objects (kind 3 and above) never move. The step is _disX * deltaTime / game_speed:
    /// walk_speed 60 at deltaTime 0.016 and game_speed 1 moves 0.96. The hit effect is shifted by
    /// the same amount so it follows the unit.
    /// </summary>
    public void move(float _disX)
    {
        if (3 <= unitData.kind)
        {
            return;
        }

        float x;
        Vector2 v;

        v = transform.GetComponent<RectTransform>().anchoredPosition;
        x = _disX * Time.deltaTime / GlobalData.Get().game_speed;
        v.x = v.x + x;
        transform.GetComponent<RectTransform>().anchoredPosition = v;
        if (null != (damageeffectObject))
        {
            damageeffectObject.AddEffectPosition(new Vector2(x, 0));
        }
    }

    /// <summary>
    /// Sets x absolutely to shakeStartX plus 5 * sin(60 * counter). Any other x change made during
    /// a shake is overwritten.
    /// </summary>
    public void shake()
    {
        shakeDisX = Mathf.Sin((60f) * shakeCounter) * 5;
        Vector3 _v = transform.GetComponent<RectTransform>().anchoredPosition;
        _v.x = shakeStartX + shakeDisX;
        transform.GetComponent<RectTransform>().anchoredPosition = _v;
    }
    /// <summary>
    /// Each attack-phase wait gets its own random offset in [-0.3, 0.3). Wait and attack-after keep
    /// animeTime's previous interval.
    /// </summary>
    public void setState(int _state)
    {
        state = _state;
        float random = UnityEngine.Random.Range(-0.3f, 0.3f);
        if (state == STATE_WAIT)
        {
            animeStart(ANIME_WAIT);
        }
        else if (state == STATE_WALK)
        {
            animeStart(ANIME_WALK);
            animeTime.startTime(unitData.walk_anime_speed);
            activeFlag = true;
        }
        else if (state == STATE_ATTACK_BEFOR)
        {
            animeStart(ANIME_ATTACK_BEFOR);
            waitTime.startTime(unitData.attack_befor + random);
            animeTime.startTime(unitData.stance_anime_speed);
        }
        else if (state == STATE_ATTACK)
        {
            animeStart(ANIME_ATTACK);
            waitTime.startTime(unitData.attack_speed + random);
            animeTime.startTime(unitData.attack_anime_speed);
        }
        else if (state == STATE_ATTACK_AFTER)
        {
            animeStart(ANIME_WAIT);
            waitTime.startTime(unitData.attack_wait + random);
        }
            // 後ろにのけぞる
        else if (state == STATE_KNOCK_BACK)
        {
            // The long animeTime of 10 holds the damage frame for the whole slide. The target is
            // the current x plus the GetKnockBackRange offset.
            animeStart(ANIME_DAMAGE);
            animeTime.startTime(10);
            Vector2 dirVec = GetKnockBackRange();
            nockBackStartX = GetComponent<RectTransform>().anchoredPosition.x;
            nockBackTargetX = GetComponent<RectTransform>().anchoredPosition.x + dirVec.x;
            Debug.Log(" nockback  start : " + nockBackStartX + ",  target : " + nockBackTargetX);
            animeCounterBefor = -1;
            activeFlag = false;
        }
        else if (STATE_DEAD == state)
        {
            // boss_flag 2 units skip all death handling here. Base objects (kind above 2) are not
            // destroyed by this branch.
            if (unitData.boss_flag == 2)
            {
                return;
            }

            if (unitData.kind <= 2)
            {
                // The death effect starts at the horizontal centre and 75% of the image height up.
                // For floating units it is lowered by the image's pivot offset.
                Vector3 pos = GetComponent<RectTransform>().anchoredPosition;
                
                //Right
                pos.x = pos.x + GetComponent<RectTransform>().sizeDelta.x / 2;
                pos.y = pos.y + ImageRectTransform.sizeDelta.y * 0.75f;
                if (true == is_floating_)  // 浮いてる場合は碑のエフェクトの位置を浮いている位置からスタートをする
                {
                    // ShadowGameobjectのy座標の位置からやる
                    pos.y -= ImageRectTransform.sizeDelta.y * ImageRectTransform.pivot.y;
                }

                if (GlobalData.Get().effect_switch == 1)
                {
                    DeadObject.createObject(pos, GlobalData.Get().effectPanel.transform, affiliat);
                }

                // Only real enemy units add their drop_money to battle_cost_point and increase the
                // dead enemy count.
                if (affiliat == AFFILIAT_ENEMY)
                {
                    if (unitData.kind == KIND_UNIT_ENEMY) // 登場していない敵は除く
                    {
                        GlobalData.Get().battle_cost_point.Set(GlobalData.Get().battle_cost_point.Get() + unitData.drop_money.Get(), true);
                        GlobalData.Get().setDeadEnemyId(unitData.id);
                        GlobalData.Get().checkTutorialFlag(16);

                        GlobalData.Get().dead_enemy_count++;
                    }
                }
                // Removal goes through the manager rather than Destroy, so it can drop the unit
                // from its own bookkeeping.
                GlobalData.Get().uManager.RequestDestoryUnit(this);
            }
        }
    }

    /// <summary>
    /// Allies are pushed toward negative x and enemies toward positive x, away from the side they
    /// face. An ally with weight 40 gives (-40, 0).
    /// </summary>
    private Vector2 GetKnockBackRange()
    {
        Vector2 dir_vec = Vector2.zero;
        dir_vec.x = (affiliat != AFFILIAT_ENEMY) ? -unitData.weight : unitData.weight; // ノックバックの距離が長いほどのけぞる幅が大きい

        return dir_vec;
    }

    /// <summary>
    /// Spawns a fresh unit at _v. The order is CreateUnit, then position, then component lookup,
    /// then setData, then Init. line is stored before setData.
    /// </summary>
    public static UnitBase createObject(Vector2 _v, Transform _parent, UnitData _data, int id, int line)
    {
        Debug.Log("Create  kind : " + _data.kind + "  id : " + _data.id);
        GameObject ins = CreateUnit(_data, id, _parent, line);
        ins.transform.localScale = Vector3.one;
        ins.GetComponent<RectTransform>().anchoredPosition = _v;


        UnitBase unit;
        // The enemy base prefab root is a container. The component lives on its child, and the
        // position set above stays on the root.
        if (_data.kind == KIND_OBJECT_ENEMY)
        {
            unit = ins.GetComponentInChildren<UnitBase>();
        }
        else
        {
            unit = ins.GetComponent<UnitBase>();
        }

        unit.line = line;
        unit.setData(_data, id);
        unit.Init();
        return unit;
    }

    /// <summary>
    /// Rebuilds a unit from getInterruptData output. setData and Init first reset hp and other
    /// defaults. The saved state, timers, hp, frame and knock-back values then overwrite them.
    /// Affiliation is not read back, because setData derives it again from kind.
    /// </summary>
    public static UnitBase createObject(Transform _parent, JSONObject _jso)
    {
        int id = int.Parse(_jso.GetField("o_id").print());
        UnitData _data = new UnitData();
        _data.setData(int.Parse(_jso.GetField("u_id").print()), int.Parse(_jso.GetField("u_kind").print()), int.Parse(_jso.GetField("u_lv").print()), int.Parse(_jso.GetField("u_maxlv").print()), true);
        int line = int.Parse(_jso.GetField("line").print());
        GameObject ins = CreateUnit(_data, id, _parent, line);


        ins.transform.localPosition = Vector3.zero;
        ins.transform.localScale = Vector3.one;
        ins.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(float.Parse(_jso.GetField("traPosX").print()), float.Parse(_jso.GetField("traPosY").print()));

        UnitBase unit;
        if (_data.kind == KIND_OBJECT_ENEMY)
        {
            unit = ins.GetComponentInChildren<UnitBase>();
        }
        else
        {
            unit = ins.GetComponent<UnitBase>();
        }

        unit.setData(_data, id);
        unit.Init();
        // Assigned directly, so setState's side effects do not run again. The timers come from
        // "aTime" and "wTime" below.
        unit.state = int.Parse(_jso.GetField("s").print());
        unit.line = line;
        unit.animeId = int.Parse(_jso.GetField("aId").print());
        JSONObject tempJso = _jso.GetField("aTime");
        if (tempJso != null)
        {
            unit.animeTime.setInterruptData(tempJso);
        }
        tempJso = _jso.GetField("wTime");
        if (tempJso != null)
        {
            unit.waitTime.setInterruptData(tempJso);
        }


        unit.hp = float.Parse(_jso.GetField("hp").print());
        unit.animeCounter = int.Parse(_jso.GetField("ac").print());
        unit.animeCounterBefor = int.Parse(_jso.GetField("acb").print());

        unit.nockBackTargetX = float.Parse(_jso.GetField("nbtx").print());
        unit.nockBackStartX = float.Parse(_jso.GetField("nbsx").print());

        tempJso = _jso.GetField("deo");
        // The hit effect is recreated only when effects are enabled. Otherwise the saved "deo"
        // data is ignored.
        if ((tempJso != null) && (GlobalData.Get().effect_switch == 1))
        {
            unit.damageeffectObject = DamageEffectObject.createObject(unit.transform.GetComponent<RectTransform>().anchoredPosition, GlobalData.Get().effectPanel.transform, 0, 0);
            unit.damageeffectObject.setInterruptData(tempJso);
        }

        // Called again so the displayed frame and size match the restored animeId and
        // animeCounter.
        unit.SetUnitSize();


        return unit;
    }

    // ユニット生成処理
    private static GameObject CreateUnit(UnitData unit_data, int id, Transform parent, int line)
    {
        string load_path = string.Empty;
        string create_name = string.Empty;
        switch (unit_data.kind)
        { 
        case KIND_UNIT_ALLY:
        case KIND_UNIT_ALLY_EX:
            {
                load_path = "Prefabs/Chara/chara_1";
                create_name = "chara_" + id;
            }
            break;

        case KIND_UNIT_ENEMY:
            {
                load_path = "Prefabs/Chara/chara_31";
                create_name = "chara_" + id;
            }
            break;

        case KIND_OBJECT_ALLY:
            {
                load_path = "Prefabs/Battle/BasePoint";
                //ユニークなオブジェクトなので名前つけなくていい...
            }
            break;

        case KIND_OBJECT_ENEMY:
            {
                load_path = "Prefabs/Battle/EnemyPoint";
            }
            break;

        default:
            {
                if (34 < id)   // なぞだが錬成で変にデータが書き換わってしまうことがある...
                {
                    id = 31;
                }
                load_path = "Prefabs/Chara/chara_" + id;
                //ユニークなオブジェクトなので名前つけなくていい...						
            }
            break;
        }

        // Floating units go under the floating lane roots and all others under the walking roots.
        bool is_floating_object = UnitManager.IsFloatingUnit(unit_data);
        List<RectTransform> root_list = list_warking_unit_place_root_;
        if (true == is_floating_object)
        {
            root_list = list_floating_unit_place_root_;
        }

        //指定IDのプレハブを取得
        var origin = AssetManager.instance.GetAssetFromBundle<GameObject>(load_path);
        // Instantiated without a parent. SetParent below attaches it.
        GameObject ins = Instantiate(origin);
        if (false == string.IsNullOrEmpty(create_name))
        {
            ins.name = create_name;  // ユニークなオブジェクトなので名前つけなくていい...
        }

        if (0 < line)
        {
            Transform insertRoot;
            if (GlobalData.Get().effect_switch == 1)
            {
                insertRoot = root_list[line - 1];
                ins.transform.SetParent(insertRoot);
            }
            else
            {
                if (unit_data.kind == KIND_OBJECT_ENEMY || unit_data.kind == KIND_UNIT_ENEMY)
                {
                    insertRoot = root_list[0];
                }
                else
                {
                    insertRoot = root_list[1];
                }
                ins.transform.SetParent(insertRoot);
            }

            // Lane children are reordered so bases come first and the rest follow by name string
            // comparison. "chara_12" therefore sorts before "chara_3". In Unity UI later siblings
            // draw on top.
            List<Transform> templist = new List<Transform>();
            for (int i = 0; i < insertRoot.childCount; i++)
            {
                templist.Add(insertRoot.GetChild(i));
            }

            // 一度リストにいれたものをだす
            templist.Sort((Transform x, Transform y) =>
                {
                    if (-1 < x.name.IndexOf("EnemyPoint"))
                        return -1;
                    if (-1 < x.name.IndexOf("BasePoint"))
                        return -1;
                    if (-1 < y.name.IndexOf("EnemyPoint"))
                        return 1;
                    if (-1 < y.name.IndexOf("BasePoint"))
                        return 1;
                    else
                        return x.name.CompareTo(y.name);

                }
            );

            for (int i = 0; i < templist.Count; i++)
            {
                templist[i].SetSiblingIndex(i);
            }

        }
        else
        {
            // line at 0 or below: the caller's parent is used as is.
            ins.transform.SetParent(parent);
        }

        return ins;
    }

    /// <summary>
    /// Looks abilities up with 1-based id and kind (id + 1, kind + 1). Only EffectiveAttack entries
    /// are kept.
    /// </summary>
    private void AbilityCreate()
    {
        int unit_id = unitData.id + 1;
        int unit_type = unitData.kind + 1;

        List<AbilityData.Data> lisA = UnitAbilityData.GetInstance().getData(unit_id, unit_type);
        int count = lisA.Count;
        for (int i = 0; i < count; i++)
        {
            AbilityData.Data data = lisA[i];
            Ability.Type type = (Ability.Type)data.ability_type;

            // 攻撃対象
            if (type != Ability.Type.EffectiveAttack)
            {
                continue;
            }

            list_ability_attack_.Add(lisA[i]);
        }
    }

    /// <summary>
    /// Stores the data and id, sets affiliation and rates, and fills hp. For example, max_hp 200
    /// with the item flag set gives 300. It also picks base sprites and shows the shadow only for
    /// floating units.
    /// </summary>
    public void setData(UnitData _data, int id)
    {
        unitData = _data;
        objId = id;
        AbilityCreate();
        Debug.Log(" width : " + _data.width + "  height : " + _data.height);

        if (_data.kind == KIND_UNIT_ENEMY || _data.kind == KIND_OBJECT_ENEMY)
        {
            affiliat = AFFILIAT_ENEMY;
        }
        else if (_data.kind == KIND_UNIT_ALLY || _data.kind == KIND_UNIT_ALLY_EX)
        {
            affiliat = AFFILIAT_ALLY;

            // When this item flag is on, ally characters get 1.5x hp and 1.5x attack. Base objects
            // keep 1.
            if (GlobalData.Get().use_item_flag[1004])
            {
                hpRate = 1.5f;
                attackRate = 1.5f;
            }
            else
            {
                hpRate = 1f;
                attackRate = 1f;
            }
        }
        else
        {
            affiliat = AFFILIAT_ALLY;
        }
        hp = unitData.max_hp * hpRate;


        if (_data.kind == KIND_OBJECT_ENEMY)
        {
            // Enemy base sprite: id 0 gives "base_5001" in group "1", and id 10 gives "base_5011"
            // in group "2".
            animeSprite.sprite = SpriteManager.GetSprite(
                SpriteManager.Atlas.BattleBase,
                "base_5" + (_data.id + 1).ToString("D3"),
                ((_data.id / 9) + 1).ToString());
        }
        else if (unitData.kind == KIND_OBJECT_ALLY)
        {
            animeSprite.sprite = SpriteManager.GetSprite(
                SpriteManager.Atlas.BattleBase,
                "base_4001",
                ((unitData.id / 9) + 1).ToString());
        }

        is_floating_ = UnitManager.IsFloatingUnit(unitData);
        if (null != sprite_shadow_)
        {
            sprite_shadow_.gameObject.SetActive(is_floating_);
        }
        AttachTexturePivot();
    }

    /// <summary>
    /// Zero or negative damage still takes 1 hp, and hp never drops below 0. For characters, death
    /// or an hp-threshold knock back is decided here. Bases update their home hp and shake. A new
    /// hit effect then replaces the old one.
    /// </summary>
    public void damage(float _damage, int _damageEffectKind)
    {
        if (unitData.boss_flag == 2)
        {
            return;
        }

        bool isKnockBack = false;

        float temp_damage = _damage;
        if (temp_damage <= 0f)
        {
            temp_damage = 1.0f;
        }

        hp -= temp_damage;
        if (hp < 0f)
        {
            hp = 0f;
        }

        //　ノックバック確認
        if (unitData.kind <= 2)
        {
            // A non-enemy character at 0 hp lowers the manager's ally_counter. With no knock backs
            // configured it dies at once. Otherwise it is knocked back, and Update finishes the
            // death when the slide ends.
            if (hp <= 0f)
            {
                if (unitData.kind != KIND_UNIT_ENEMY)
                {
                    GlobalData.Get().uManager.ally_counter--;
                }

                if (0 == unitData.knock_back_number)
                {
                    setState(STATE_DEAD);
                }
                else
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.kind, unitData.id, BattleVoices.Pattern.KNOCK_BACK, false);
                    setState(STATE_KNOCK_BACK);
                    isKnockBack = true;
                }

                SingletonMonoBehaviour<SoundManager>.Instance.playCharaVoice(SoundManager.VOICE.DEAD, unitData.group_id);
            }
            else
            {
                // Lost percent is compared against (n - counter) * 100 / n, using integer
                // division. With n = 3 the counter starts at 2, so the first threshold is 33, then
                // 66, then 100. 100 cannot be exceeded while hp > 0, so at most n - 1 of these
                // knock backs happen before death.
                if (((0 < unitData.knock_back_number)) &&
                    ((100f - hp * 100f / (unitData.max_hp * hpRate)) > ((unitData.knock_back_number - knock_back_counter) * 100) / unitData.knock_back_number))
                {
                    Debug.LogWarning(" Damage Per : " + (100f - hp * 100f / (unitData.max_hp * hpRate)) + "   KnockBackPer : " + (((unitData.knock_back_number - knock_back_counter) * 100) / unitData.knock_back_number));
                    knock_back_counter--;
                    setState(STATE_KNOCK_BACK);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.kind, unitData.id, BattleVoices.Pattern.KNOCK_BACK, false);
                    isKnockBack = true;
                }
            }
        }

        if (unitData.kind == KIND_OBJECT_ALLY)
        {
            GlobalData.Get().home_hp_ally.Set(hp, true);
            SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.DAMAGE_ALLY);

            // A shake already running is not restarted by further hits.
            if (shakeFlag == false)
            {
                shakeFlag = true;
                shakeCounter = 0f;
            }
        }
        else if (unitData.kind == KIND_OBJECT_ENEMY)
        {
            GlobalData.Get().home_hp_enemy.Set(hp, true);
            SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.DAMAGE_ENEMY);

            if (shakeFlag == false)
            {
                shakeFlag = true;
                shakeCounter = 0f;
            }
        }
        else if (affiliat == AFFILIAT_ALLY)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.DAMAGE_ALLY);
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.DAMAGE_ENEMY);
        }

        // ダメージエフェクト
        if (damageeffectObject != null)
        {
            // The previous effect is handed to its own auto-removal and dropped. Update then no
            // longer tracks it.
            damageeffectObject.setAutoDeat(1);
            damageeffectObject = null;
        }
        if (GlobalData.Get().effect_switch == 1)
        {
            RectTransform selfRectTransform = SelfRectTransform;
            Vector2 pos = selfRectTransform.anchoredPosition;
            // Horizontal centre, corrected by the difference between the pivot base and the
            // current pivot, then jittered by ±20.
            pos.x = pos.x + selfRectTransform.sizeDelta.x * 0.5f;

            float pivotOffset = 0f;
            if ((null != ImageRectTransform) && (null != pivot_attach_image_))
            {
                Vector2 image_size = ImageRectTransform.sizeDelta;
                pivotOffset = image_size.x * (pivot_attach_image_.PivotBase.x - ImageRectTransform.pivot.x);
            }
            pos.x += pivotOffset;

            pos.x = pos.x + UnityEngine.Random.Range(-20f, 20f);
            if (true == is_floating_)
            {
                pos.y = pos.y + UnityEngine.Random.Range(0f, 20f);
                // ShadowGameobjectのy座標の位置からやる
                pos.y -= ImageRectTransform.sizeDelta.y * ImageRectTransform.pivot.y;
            }
            else
            {
                // Grounded units get a random height anywhere within their image. Floating units
                // get 0–20 above their shadow line.
                pos.y = pos.y + UnityEngine.Random.Range(0f, ImageRectTransform.sizeDelta.y);
            }

            damageeffectObject = DamageEffectObject.createObject(pos, GlobalData.Get().effectPanel.transform, _damageEffectKind, 0);

            // damageeffectObject の scalingを画面の変化に適用させる(ユニットの大きな変化と共に)
            Vector3 dmg_object_scaling = damageeffectObject.transform.localScale;
            // Effects keep their prefab scale relative to the old unit scaling, multiplied by the
            // ratio of the current to the old rate.
            float scaling_rate = kUnitScalingRate / UnitManager.kOldUnitScalingRate;
            dmg_object_scaling *= scaling_rate;

            RectTransform temp_rectTransform = damageeffectObject.transform as RectTransform;
            Vector2 dmg_anchoredPosition = temp_rectTransform.anchoredPosition;
            // Enemy hits are mirrored on x and shifted right by half the effect width. Ally hits
            // are shifted left by half.
            if (AFFILIAT_ENEMY == affiliat)
            {
                dmg_object_scaling.x = -dmg_object_scaling.x;
                // 自身の画像領域を含めていい感じ開始点をずらすべし
                dmg_anchoredPosition.x += (damageeffectObject.GetEffectSize().x * 0.5f);
            }
            else
            {
                dmg_anchoredPosition.x -= (damageeffectObject.GetEffectSize().x * 0.5f);
            }
            temp_rectTransform.anchoredPosition = dmg_anchoredPosition;
            damageeffectObject.transform.localScale = dmg_object_scaling;

            // The effect receives a zero vector unless this hit caused a knock back.
            Vector2 knock_back_pow = Vector2.zero;
            if (true == isKnockBack)
            {
                knock_back_pow = GetKnockBackRange();
            }
            damageeffectObject.SetKnockBackVector(knock_back_pow);
        }
    }

    /// <summary>
    /// Integer gap between the two hitboxes, where a hitbox is unitData.width centred in the rect.
    /// An enemy at x 300 with size 200 and width 100 has its left edge at 350. An ally at x 100
    /// with the same sizes has its right edge at 250. The gap is 100. The result is truncated
    /// toward zero.
    /// </summary>
    public int rangeCheck(UnitBase _target)
    {
        int dis = 0;
        RectTransform targetTr = _target.transform.GetComponent<RectTransform>();
        RectTransform transformTr = this.transform.GetComponent<RectTransform>();
        if (affiliat == AFFILIAT_ENEMY)
        {
            Vector2 curVector = transformTr.anchoredPosition;
            dis = (int)((curVector.x + (transformTr.sizeDelta.x - unitData.width) / 2) - (targetTr.anchoredPosition.x + targetTr.sizeDelta.x - (targetTr.sizeDelta.x - _target.unitData.width) / 2));
        }
        else
        {
            // The enemy base's position lives on its parent container, so the range uses that
            // rect.
            if (_target.unitData.kind == KIND_OBJECT_ENEMY)
            {
                targetTr = _target.transform.parent.GetComponent<RectTransform>();
            }

            Vector2 curVector = targetTr.anchoredPosition;
            dis = (int)((curVector.x + (targetTr.sizeDelta.x - _target.unitData.width) / 2) - (transformTr.anchoredPosition.x + transformTr.sizeDelta.x - (transformTr.sizeDelta.x - unitData.width) / 2));
        }
        return dis;
    }

    /// <summary>
    /// Bases take the attacker's flat base_attack with effect kind 2. Characters take (attack +
    /// addition) * multiplier * type rate. Effect kind 3 means the result rose above raw attack and
    /// 4 means it fell below. For example, attack 100 with multiplier 1.2 gives 120 and kind 3. The
    /// comparison happens before rate is applied.
    /// </summary>
    public void Damage(UnitBase attack_unit, float rate)
    {
        if (UnitManager.kBossFlagTypeGhost == unitData.boss_flag)
        {
            return;
        }

        // ダメージ計算
        DamageScaling damage_scaling = CalcDamageScaling(attack_unit, this);
        int _damageEffectKind = 0;

        float temp_damage = attack_unit.unitData.attack;
        if ((unitData.kind == KIND_OBJECT_ENEMY) || (unitData.kind == KIND_OBJECT_ALLY))
        {
            _damageEffectKind = 2;
            temp_damage = attack_unit.unitData.base_attack;
        }
        else
        {
            float total = temp_damage;
            temp_damage += damage_scaling.AdditionValue;
            temp_damage *= damage_scaling.MultiplicationValue;

            temp_damage *= UnitManager.GetAttackDamageRate(attack_unit, this);

            if (total < temp_damage)
            {
                _damageEffectKind = 3;
            }
            else if(temp_damage < total)
            {
                _damageEffectKind = 4;
            }
        }

        temp_damage *= rate;
        // Afterwards a chance knock back can follow. It needs a character target, positive damage,
        // knock_back_number > 1 and a state below knock back, so a knock back already started by
        // damage blocks it. knock_back_probability is out of 10000, so 2500 gives 25%.
        damage(temp_damage, _damageEffectKind);

        // ノックバック確認
        if ((2 >= unitData.kind) && (0f < temp_damage) && (1 < unitData.knock_back_number) && (state < STATE_KNOCK_BACK) && (UnityEngine.Random.Range(0, 10000) < attack_unit.unitData.knock_back_probability))
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.kind, unitData.id, BattleVoices.Pattern.KNOCK_BACK, false);
            setState(STATE_KNOCK_BACK);
            if (null != damageeffectObject)
            {
                damageeffectObject.SetKnockBackVector(GetKnockBackRange());
            }
        }
    }

    /// <summary>
    /// Starts at 100. Each EffectiveAttack ability adds its ability_rate only against boss_flag 1
    /// defenders. Abilities of 20 and 30 give 150, a multiplier of 1.5. AdditionValue stays 0.
    /// </summary>
    public static DamageScaling CalcDamageScaling(UnitBase unit_attack, UnitBase unit_defense)
    {
        DamageScaling scaling = new DamageScaling();

        float scaling_value = 100.0f; // 最低が100 特殊の場合は増えていく

        List<AbilityData.Data> list = unit_attack.ListAbilityForAttack;
        foreach (AbilityData.Data data in list)
        {
            Ability.Type type = (Ability.Type)data.ability_type;
            if (type != Ability.Type.EffectiveAttack)
            {
                continue;
            }

            if (unit_defense.unitData.boss_flag == 1) // ボスユニットへのダメージを増加させる
            {
                scaling_value += data.ability_rate;
            }
        }

        // deffenseは入ってくるとき%に修正してあるので必要ない
        scaling.MultiplicationValue = (scaling_value / 100.0f);

        return scaling;
    }

    /// <summary>
    /// Defaults are neutral: adding 0 and multiplying by 1 leave damage unchanged.
    /// </summary>
    public class DamageScaling
    {
        private float addition_value_ = 0.0f;
        private float multiplication_value_ = 1.0f;

        public DamageScaling()
        {
            this.addition_value_ = 0.0f;
            this.multiplication_value_ = 1.0f;
        }

        public float AdditionValue
        {
            get { return this.addition_value_; }
            set { this.addition_value_ = value; }
        }

        public float MultiplicationValue
        {
            get { return this.multiplication_value_; }
            set { this.multiplication_value_ = value; }
        }
    }

    // 汎用　左右判別あり
    public static float CalculateUnitRange(UnitBase lhs, UnitBase rhs)
    {
        float lhs_x = 0.0f;
        float rhs_x = 0.0f;

        {
            Vector2 lhs_pos = lhs.SelfRectTransform.anchoredPosition;
            lhs_x = lhs_pos.x + (lhs.SelfRectTransform.sizeDelta.x - lhs.unitData.width) * 0.5f;
        }

        {
            Vector2 rhs_pos = rhs.SelfRectTransform.anchoredPosition;
            rhs_x = rhs_pos.x + rhs.SelfRectTransform.sizeDelta.x - (rhs.SelfRectTransform.sizeDelta.x - rhs.unitData.width) * 0.5f;
        }

        return lhs_x - rhs_x;
    }

    /// <summary>
    /// The hitbox edge facing the opponent: the right edge for allies and the left edge for
    /// enemies. GetRearPoint returns the opposite edge.
    /// </summary>
    public float GetFrontPoint()
    {
        if (AFFILIAT_ALLY == affiliat)
        {
            Vector2 selfPos = SelfRectTransform.anchoredPosition;
            return selfPos.x + SelfRectTransform.sizeDelta.x - (SelfRectTransform.sizeDelta.x - unitData.width) * 0.5f;
        }
        else
        {
            Vector2 selfPos = SelfRectTransform.anchoredPosition;
            return selfPos.x + (SelfRectTransform.sizeDelta.x - unitData.width) * 0.5f;
        }
    }

    public float GetRearPoint()
    {
        if (AFFILIAT_ALLY == affiliat)
        {
            Vector2 selfPos = SelfRectTransform.anchoredPosition;
            return selfPos.x + (SelfRectTransform.sizeDelta.x - unitData.width) * 0.5f;
        }
        else
        {
            Vector2 selfPos = SelfRectTransform.anchoredPosition;
            return selfPos.x + SelfRectTransform.sizeDelta.x - (SelfRectTransform.sizeDelta.x - unitData.width) * 0.5f;
        }
    }

    /// <summary>
    /// Both branches return the rect centre. unitData.width plays no part here.
    /// </summary>
    public float GetCenterPoint()
    {
        if (AFFILIAT_ALLY == affiliat)
        {
            Vector2 selfPos = SelfRectTransform.anchoredPosition;
            return selfPos.x + SelfRectTransform.sizeDelta.x * 0.5f;
        }
        else
        {
            Vector2 selfPos = SelfRectTransform.anchoredPosition;
            return selfPos.x + SelfRectTransform.sizeDelta.x * 0.5f;
        }
    }

    /// <summary>
    /// Restarts at frame 0 and shows it immediately. The image and shadow are resized by
    /// kUnitScalingRate, and pivots are reapplied. Base objects get no sprite and stay unchanged.
    /// </summary>
    private void animeStart(int _animeId)
    {
        animeId = _animeId;
        animeCounter = 0;

        Sprite sprite = getAnimeSprite();
        if (null != sprite)
        {
            animeSprite.sprite = sprite;
            BattleUnitResize(animeSprite);

            if (true == is_floating_)
            {
                AttachShadowSprite();
                BattleUnitResize(sprite_shadow_);
            }

            AttachTexturePivot();
        }
    }

    /// <summary>
    /// Walk has 2 frames and every other motion has 1. Walk alternates frames 0 and 1. Other
    /// looping motions redraw frame 0. A non-looping motion keeps its current sprite once it
    /// reaches the limit.
    /// </summary>
    private void animePlay(bool _loopFlag)
    {
        animeCounter++;

        int motionCounterLimit = 1;
        if (animeId == ANIME_WALK)
        {
            motionCounterLimit = 2;
        }

        if (animeCounter >= motionCounterLimit)
        {
            if (false == _loopFlag)
            {
                return;
            }
            else
            {
                animeCounter = 0;
            }
        }

        Sprite sprite = getAnimeSprite();
        if (null != sprite)
        {
            animeSprite.sprite = sprite;
            BattleUnitResize(animeSprite);

            if (true == is_floating_)
            {
                AttachShadowSprite();
                BattleUnitResize(sprite_shadow_);
            }


            AttachTexturePivot();
        }
    }

    /// <summary>
    /// Base kinds have no motion sprites. Kind 0, id 4, animeId 1 and frame 0 give "chara_1005_201"
    /// in group "1005".
    /// </summary>
    private Sprite getAnimeSprite()
    {
        if (3 <= unitData.kind)
        {
            return null;
        }
        string name = "chara_"
                      + (unitData.kind + 1).ToString()
                      + (unitData.id + 1).ToString("D3")
                      + "_"
                      + (animeId + 1).ToString()
                      + (animeCounter + 1).ToString("D2");

        return SpriteManager.GetSprite(
            SpriteManager.Atlas.CharaMotion,
            name,
            (unitData.kind + 1).ToString() + (unitData.id + 1).ToString("D3"));
    }
    /// <summary>
    /// Reset to -1 on knock back and saved or restored with the interrupt data.
    /// </summary>
    int animeCounterBefor = -1;

    private Sprite GetAnimeShadowSprite()
    {
        // chara_1001_31_s

        string image_group_name = (unitData.kind + 1).ToString() + (unitData.id + 1).ToString("D3");
        // Same name as the main frame plus "_s", for example "chara_1005_201_s".
        string name = "chara_"
            + image_group_name
            + "_"
            + (animeId + 1).ToString()
            + (animeCounter + 1).ToString("D2")
            + "_s";

        return SpriteManager.GetSprite(SpriteManager.Atlas.CharaMotion, name, image_group_name);
    }

    /// <summary>
    /// Only called for floating units, which need sprite_shadow_ assigned.
    /// </summary>
    protected void AttachShadowSprite()
    {
        // 影
        if (null != animeSprite.sprite)
        {
            sprite_shadow_.sprite = GetAnimeShadowSprite();
        }
    }

    private void BattleUnitResize(Image animImage)
    {
        BattleUnitResize(animImage, kUnitScalingRate);
    }

    /// <summary>
    /// SetNativeSize runs first, so each frame is scaled from its native size and the scaling never
    /// compounds.
    /// </summary>
    private void BattleUnitResize(Image animImage, float scaling)
    {
        animImage.SetNativeSize();
        RectTransform temp = animImage.GetComponent<RectTransform>();
        Vector2 temp_size = temp.sizeDelta;
        temp_size *= scaling;
        temp.sizeDelta = temp_size;
    }

    /// <summary>
    /// Called from Init and after a restore. It sizes the image by GetUnitScalingRate. An enemy
    /// base also resizes its parent container, because positions and ranges for that kind use the
    /// parent rect.
    /// </summary>
    private void SetUnitSize()
    {
        Sprite sprite = getAnimeSprite();
        if (null != sprite)
        {
            animeSprite.sprite = sprite;
        }

        animeSprite.SetNativeSize();
        RectTransform temp = animeSprite.GetComponent<RectTransform>();
        Vector2 temp_size = temp.sizeDelta;

        float unit_scaling_rate = GetUnitScalingRate(temp_size);
        temp_size *= unit_scaling_rate;

        if (unitData.kind == KIND_OBJECT_ENEMY)
        {
            // 敵Baseは(parent)Transformの分割分大きいサイズとしなければならない

            RectTransform enemy_base_rect = transform.parent.GetComponent<RectTransform>();
            enemy_base_rect.sizeDelta = temp_size;
        }
        temp.sizeDelta = temp_size;


        if (true == is_floating_)
        {
            AttachShadowSprite();
            BattleUnitResize(sprite_shadow_, unit_scaling_rate);
        }

        // アンカーから座標を求める
        AttachTexturePivot();
    }

    /// <summary>
    /// In the "Battle" scene characters use kUnitScalingRate. Elsewhere they are sized by native
    /// width: 512 or less gives 1.2, up to 800 gives 1.1, and wider gives 0.8. A 600-wide sprite
    /// becomes 660. Base objects always use kBaseScalingRate.
    /// </summary>
    private float GetUnitScalingRate(Vector2 temp)
    {
        if (3 > unitData.kind)
        {
            if ("Battle" == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
            {
                return kUnitScalingRate;
            }
        }

        if (3 > unitData.kind)
        {
            if (512 >= temp.x)
            {
                unitSize = Size.Low;
            }
            else if (800 >= temp.x)
            {
                unitSize = Size.Middle;
            }
            else
            {
                unitSize = Size.High;
            }
            Debug.Log("==========SetSize : " + unitSize);

            if (unitSize == Size.Low)
            {
                return 1.2f;
            }
            else if (unitSize == Size.Middle)
            {
                return 1.1f;
            }
            else if (unitSize == Size.High)
            {
                return 0.8f;
            }
        }
        else if (KIND_OBJECT_ENEMY == unitData.kind)
        {
            return kBaseScalingRate;
        }
        return kBaseScalingRate;
    }

    /// <summary>
    /// Optional. damage also reads pivot_attach_image_.PivotBase to offset hit effects.
    /// </summary>
    [SerializeField]
    protected TextureAtlasPivotAttach pivot_attach_image_ = null;
    [SerializeField]
    protected TextureAtlasPivotAttach pivot_attach_shadow_ = null;

    /// <summary>
    /// Run after every sprite change so pivots match the new frame.
    /// </summary>
    private void AttachTexturePivot()
    {
        if (null != pivot_attach_image_)
        {
            pivot_attach_image_.AttachPivot();
        }

        if (null != pivot_attach_shadow_)
        {
            pivot_attach_shadow_.AttachPivot();
        }
    }

    /// <summary>
    /// Keys must match the restore overload of createObject. For an enemy base the container's
    /// position is saved, because restore positions the instantiated root.
    /// </summary>
    public JSONObject getInterruptData()
    {
        JSONObject _jso = new JSONObject();

        if (unitData.kind == KIND_OBJECT_ENEMY)
        {
            _jso.AddField("traPosX", transform.parent.GetComponent<RectTransform>().anchoredPosition.x);
            _jso.AddField("traPosY", transform.parent.GetComponent<RectTransform>().anchoredPosition.y);
        }
        else
        {
            _jso.AddField("traPosX", this.GetComponent<RectTransform>().anchoredPosition.x);
            _jso.AddField("traPosY", this.GetComponent<RectTransform>().anchoredPosition.y);
        }

        _jso.AddField("s", state);
        _jso.AddField("af", affiliat);
        _jso.AddField("o_id", objId);
        _jso.AddField("aId", animeId);
        _jso.AddField("line", line);

        if (animeTime != null)
            _jso.AddField("aTime", animeTime.getInterruptData());
        if (waitTime != null)
            _jso.AddField("wTime", waitTime.getInterruptData());


        _jso.AddField("u_id", unitData.id);
        _jso.AddField("u_kind", unitData.kind);
        _jso.AddField("u_lv", unitData.level);
        _jso.AddField("u_maxlv", (int)unitData.max_lv);

        _jso.AddField("hp", hp);
        _jso.AddField("ac", animeCounter);
        _jso.AddField("acb", animeCounterBefor);

        _jso.AddField("nbtx", nockBackTargetX);
        _jso.AddField("nbsx", nockBackStartX);

        if (damageeffectObject != null)
            _jso.AddField("deo", damageeffectObject.getInterruptData());


        return _jso;

    }
}
