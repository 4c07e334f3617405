using System.Collections.Generic;

/// <summary>
/// 編成1チーム分 (空きスロットは -1)
/// </summary>
public class SortieDeck
{
	public int team_id;
	public int main_flag;							// 1:メインチーム
	public List<int> sortie_unit_id = new List<int>();
	public List<int> sortie_unit_kind = new List<int>();

	public SortieDeck() : this(GlobalData.Get().SORTIE_UNIT_MAX)
	{
	}

	public SortieDeck(int unit_max)
	{
		for (int i = 0; i < unit_max; i++) {
			sortie_unit_id.Add(-1);
			sortie_unit_kind.Add(-1);
		}
	}
}
