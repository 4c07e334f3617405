/// <summary>
/// チュートリアル (GlobalData.checkTutorialFlag のフラグ番号)
/// </summary>
public class Tutorial
{
	public enum FLAG
	{
		MESSAGE11 = 24,		// 1-1 初クリア後
		MESSAGE12 = 26,		// 1-2 初クリア後
		MESSAGE13 = 28,		// 1-3 初クリア後
	}
}
