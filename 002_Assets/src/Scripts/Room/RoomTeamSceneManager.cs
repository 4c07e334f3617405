using System;
using System.Collections.Generic;
using UnityEngine;

// ルームのチーム編成シーン (シーンはこのコードには無い)。RoomFormationView が使う分
public class RoomTeamSceneManager : MonoBehaviour
{
	public bool ChangeSortieUnit;	// 編成を変えた

	public SortieDeck RoomDeck { get { return GlobalData.Get().GetRoomDeckData(); } }

	// 一覧のセルに編成中の番号を出す
	public void SetFormationNumbers(List<FormationCell> cells)
	{
		SortieDeck deck = RoomDeck;
		foreach (FormationCell cell in cells) {
			if (cell.ud == null) {
				continue;
			}
			int no = deck.sortie_unit_id.Count - 1;
			while (no >= 0 && (deck.sortie_unit_id[no] != cell.ud.id || deck.sortie_unit_kind[no] != cell.ud.kind)) {
				no--;
			}
			cell.SetFormationNumber(no);
		}
	}

	// ModalCharaFilter の絞り込みと並び順 (GlobalData.sort_id)
	public void SortAndFilterList(ref List<UnitView> uvs)
	{
		GlobalData gd = GlobalData.Get();
		foreach (UnitView uv in uvs) {
			int rare = uv.ud.rare_id, group = uv.ud.group_id, type = (int)uv.ud.attack_type;
			if (type == (int)CharaAttackTypeFilterValue.Dual) {
				type = (int)CharaAttackTypeFilterValue.Normal;
			} else if (type == (int)CharaAttackTypeFilterValue.DualFly) {
				type = (int)CharaAttackTypeFilterValue.Flying;
			}
			uv.isShow = gd.rare_filter_values.Contains((rare == 1 || rare == 2) ? (int)CharaRareFilterValue.ONE_TWO : rare - 2)
				&& gd.chara_group_filter_values.Contains((group >= 1 && group <= 6) ? group - 1 : (int)CharaGroupFilterValue.OTHER)
				&& gd.attack_type_filter_values.Contains(type);
		}
		Comparison<UnitData> compare = GetComparison((TeamSceneManager.Sort)gd.sort_id);
		uvs = MergeSort.Sort(uvs, (a, b) => compare(a.ud, b.ud));
	}

	private Comparison<UnitData> GetComparison(TeamSceneManager.Sort sort)
	{
		switch (sort) {
		case TeamSceneManager.Sort.Rare:		return ByNum(u => u.rare_id);
		case TeamSceneManager.Sort.Level:		return ByNum(u => u.level);
		case TeamSceneManager.Sort.Speed:		return ByNum(u => (int)u.walk_speed);
		case TeamSceneManager.Sort.Cost:		return ByNum(u => -(int)u.cost);
		case TeamSceneManager.Sort.Popularity:	return ByNum(u => u.popularity);
		case TeamSceneManager.Sort.Attack:		return ByNum(u => (int)u.attack);
		case TeamSceneManager.Sort.Hp:			return ByNum(u => (int)u.max_hp);
		case TeamSceneManager.Sort.CharaGroup:	return ByNum(u => -u.group_id);
		case TeamSceneManager.Sort.Get:			return (a, b) => GetOrder(a.get_id).CompareTo(GetOrder(b.get_id));
		}
		// シリーズの大きい順、グループ、IDの小さい順
		List<SeriesData.UnitData[]> series = new List<SeriesData.UnitData[]>();
		for (int i = 0; i < SeriesData.Length; i++) {
			series.Add(SeriesData.GetData(i).GetUnitsArray());
		}
		Func<UnitData, int> seriesId = u => series.FindIndex(s => Array.Exists(s, d => d.unit_id == u.id && d.kind == u.kind));
		return (a, b) => (seriesId(a) != seriesId(b)) ? seriesId(b) - seriesId(a) : (a.group_id != b.group_id) ? a.group_id - b.group_id : a.id - b.id;
	}

	// 値の大きい順 (同じなら種別、IDの大きい順)
	private static Comparison<UnitData> ByNum(Func<UnitData, int> num)
	{
		return (a, b) => (num(a) != num(b)) ? num(b) - num(a) : (a.kind != b.kind) ? b.kind - a.kind : b.id - a.id;
	}

	// 入手順: 通信前に入手した仮のID(負)が先、あとは新しい順
	private static long GetOrder(long get_id)
	{
		return (get_id < 0) ? long.MinValue / 2 + get_id : -get_id;
	}
}
