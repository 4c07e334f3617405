using UnityEngine;

// 絞り込みのチェックボタン (種類ごとの値)
public class FilterButton : BaseCharaFilterCheckButton
{
	public CharaFilterType filterType;
	public CharaRareFilterValue rareValue;
	public CharaGroupFilterValue charaGroupValue;
	public CharaAttackTypeFilterValue attackTypeValue;

	public int GetValue()
	{
		switch (filterType) {
		case CharaFilterType.CHARA_GROUP:
			return (int)charaGroupValue;
		case CharaFilterType.ATTACK_TYPE:
			return (int)attackTypeValue;
		default:
			return (int)rareValue;
		}
	}
}
