/// <summary>
/// ミッションのカウント種別 (MissionUserLocalData)
/// </summary>
public static class MissionFlagKind
{
	public enum MISSION_FLAG_KIND
	{
		ROOM_1 = (int)MissionTypeData.eMissionType.GIVE_RAREODEN_CHARA,	// + グループID : レアおでんをあげた回数
	}
}
