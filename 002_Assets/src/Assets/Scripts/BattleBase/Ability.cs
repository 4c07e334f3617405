/// <summary>
/// 特殊能力 (AbilityData.ability_type の種類)
/// </summary>
public class Ability
{
	public enum Type
	{
		None = 0,
		EffectiveAttack = 1,	// 特定の相手(ボス)に攻撃力アップ
	}
}
