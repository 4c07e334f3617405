/// <summary>
/// チュートリアルのフラグ番号 (GlobalData.checkTutorialFlag)
/// </summary>
public static class TutorialFlag
{
	public const int OWN_SORTIE2 = 12;	// 2体目の出撃
	public const int OWN_SORTIE3 = 13;	// 3体目の出撃
}
