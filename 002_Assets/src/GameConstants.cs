/// <summary>
/// ゲーム共通の定数
/// </summary>
public static class GameConstants
{
	// BattleVoices の種別 (ユニット種別 kind と同じ)
	public enum BattleVoiceKind
	{
		ENEMY = UnitBaseData.KIND_UNIT_ENEMY,
	}
}
