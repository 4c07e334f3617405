/// <summary>
/// 派遣結果 (サーバーから取得)
/// </summary>
public class DispatchResultData
{
	// 結果 (演出データの番号と同じ)
	public const int SUCCESS = 1;	// 成功
	public const int GREAT = 2;		// 大成功
	public const int FAILURE = 3;	// 失敗
	public const int WORST = 4;		// 大失敗

	public struct Data
	{
		public int result;
		public int base_item_category;	// 報酬の種別
		public int base_amount;			// 基本の報酬量
		public int amount;				// ボーナス・ペナルティ込みの報酬量

		public bool IsSuccess() { return result == SUCCESS; }
		public bool IsGreat() { return result == GREAT; }
		public bool IsFailure() { return result == FAILURE; }
		public bool IsWorst() { return result == WORST; }
	}

	private static DispatchResultData sInstance = null;
	private Data mData;

	public static DispatchResultData GetInstance()
	{
		if (sInstance == null) {
			sInstance = new DispatchResultData();
		}
		return sInstance;
	}

	public static Data Get()
	{
		return GetInstance().mData;
	}

	// { "result", "base_item_category", "base_amount", "amount" }
	public void LoadFromJson(string iJsonString)
	{
		JSONObject j = new JSONObject(iJsonString);
		mData = new Data {
			result = int.Parse(j.GetField("result").ToString()),
			base_item_category = int.Parse(j.GetField("base_item_category").ToString()),
			base_amount = int.Parse(j.GetField("base_amount").ToString()),
			amount = int.Parse(j.GetField("amount").ToString()),
		};
	}
}
