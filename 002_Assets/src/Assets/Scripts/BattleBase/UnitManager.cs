using UnityEngine;

/// <summary>
/// バトルのユニット管理 (出撃・攻撃対象の判定・攻撃・破棄)
/// </summary>
public class UnitManager : MonoBehaviour
{
	public const int kBossFlagTypeGhost = 2;					// 幽霊参照用オブジェクト
	public static readonly float kOldUnitScalingRate = 0.75f;	// 旧ユニット拡縮率 (UnitBase.kBaseScalingRate = kUnitScalingRate / これ)
	private const int kAllyCounterMax = 20;						// 同時に出撃できる味方の数

	public GameObject textSortieLimit;							// 出撃上限の表示
	[SerializeField] private Transform unitRoot = null;			// 出撃したユニットの親
	[SerializeField] private Vector2 allyBornPosition = Vector2.zero;

	public int ally_counter = 0;
	private int obj_id_ = 0;

	void Awake()
	{
		GlobalData.Get().uManager = this;
	}

	public static bool IsFloatingUnit(UnitData unit_data)
	{
		return IsFloatingUnit((int)unit_data.move_type);
	}

	public static bool IsFloatingUnit(int move_type)
	{
		return move_type == UnitBase.kMoveTypeFloating;
	}

	// 攻撃タイプと移動タイプの相性 (0なら攻撃が当たらない)
	public static float GetAttackDamageRate(UnitBase attack_unit, UnitBase defense_unit)
	{
		return GetAttackDamageRate((int)attack_unit.unitData.attack_type, (int)defense_unit.unitData.move_type);
	}

	public static float GetAttackDamageRate(int attack_type, int move_type)
	{
		return AttackCorrectionData.GetInstance().GetData(attack_type, move_type).rate;
	}

	public bool IsAllyCounterLimit()
	{
		return ally_counter >= kAllyCounterMax;
	}

	public void addUnitAlly(int unit_id, int kind, int sortie_id)
	{
		UnitBase.createObject(allyBornPosition, unitRoot, GlobalData.Get().GetUnitData(unit_id, kind), ++obj_id_, 0).setState(UnitBase.STATE_WALK);
	}

	public bool IsAttackable(UnitBase unit)
	{
		return FindTarget(unit) != null;
	}

	/// <summary>
	/// 一番近い相手とその後ろ攻撃範囲内の相手にダメージ
	/// </summary>
	/// <returns>攻撃したか</returns>
	public bool Attack(UnitBase unit, float rate)
	{
		UnitBase nearest = FindTarget(unit);
		if (nearest == null) {
			return false;
		}
		float reach = unit.rangeCheck(nearest) + unit.unitData.attack_range;
		foreach (UnitBase target in FindObjectsOfType<UnitBase>()) {
			if (IsTarget(unit, target) && unit.rangeCheck(target) <= reach) {
				target.Damage(unit, rate);
			}
		}
		return true;
	}

	public void RequestDestoryUnit(UnitBase unit)
	{
		Destroy(unit.gameObject);
	}

	// 視界内で一番近い相手
	private UnitBase FindTarget(UnitBase unit)
	{
		UnitBase nearest = null;
		foreach (UnitBase target in FindObjectsOfType<UnitBase>()) {
			if (IsTarget(unit, target) && unit.rangeCheck(target) <= unit.unitData.firing_range
				&& (nearest == null || unit.rangeCheck(target) < unit.rangeCheck(nearest))) {
				nearest = target;
			}
		}
		return nearest;
	}

	// 幽霊参照用オブジェクトは攻撃もされもしない (歩いて画面外で消える)
	private static bool IsTarget(UnitBase unit, UnitBase target)
	{
		return target.Affiliat != unit.Affiliat && target.IsAttackTarget && target.unitData.boss_flag != kBossFlagTypeGhost && unit.unitData.boss_flag != kBossFlagTypeGhost
			&& (UnitBase.KIND_OBJECT_ALLY <= target.unitData.kind || 0f < GetAttackDamageRate(unit, target));
	}
}
