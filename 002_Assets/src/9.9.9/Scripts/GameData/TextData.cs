/// <summary>
/// Text data.
/// インスペクター上で実装
/// </summary>
public class TextData {
	
	static TextData instance;
	
	private static TextData Instance {
		get {
			if(instance == null)
			{
				instance = new TextData();
				instance.Load();
			}
			return instance;
		}
	}
	
	private void Load()
	{
	}
	
	
	public static string TextGet(int i)
	{
		// The index is zero-padded to at least three digits: 7 gives TEXTDATA_007 and 1234 gives
		// TEXTDATA_1234.
		return GameStrings.GetInstance().GetString(string.Format("TEXTDATA_{0:000}",i));
	}
}
