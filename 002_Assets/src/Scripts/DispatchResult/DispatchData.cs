using System.Collections.Generic;

/// <summary>
/// 派遣先マスターデータ
/// </summary>
public class DispatchData : IMasterData
{
	public struct Data
	{
		public int id;
		public string name;			// 派遣先
		public string description;	// 説明
		public int time;			// 派遣にかかる時間 (分)
		public int indication;		// 要求値 (派遣できるキャラ数)
		public int item_category;	// 報酬の種別
		public int amount;			// 報酬の量
		public int store_coin;		// すぐ完了させるのに使うストアコイン
	}

	public const string FILE_NAME = "Dispatch";

	private static DispatchData sInstance = null;
	private List<Data> mList = new List<Data>();

	public static DispatchData GetInstance()
	{
		if (sInstance == null) {
			sInstance = new DispatchData();
		}
		return sInstance;
	}

	/// <summary>
	/// 指定IDのデータ (無ければ id:0)
	/// </summary>
	public static Data GetData(int id)
	{
		return GetInstance().mList.Find(d => d.id == id);
	}

	public void LoadFromJSON(string iJsonString)
	{
		Load(iJsonString);
		AssetManager.SaveLocalMasterData(System.Text.Encoding.UTF8.GetBytes(iJsonString), FILE_NAME);
	}

	public void LoadLocalData()
	{
		Load(AssetManager.LoadLocalMasterData(FILE_NAME));
	}

	private void Load(string iJsonString)
	{
		JSONObject json = new JSONObject(iJsonString);
		mList.Clear();
		for (int i = 0; i < json.Count; i++) {
			JSONObject j = json[i];
			mList.Add(new Data {
				id = int.Parse(j.GetField("id").ToString()),
				name = j.GetField("name").ToString().Replace("\"", string.Empty),
				description = j.GetField("description").ToString().Replace("\"", string.Empty).Replace("\\n", "\n"),
				time = int.Parse(j.GetField("time").ToString()),
				indication = int.Parse(j.GetField("indication").ToString()),
				item_category = int.Parse(j.GetField("item_category").ToString()),
				amount = int.Parse(j.GetField("amount").ToString()),
				store_coin = int.Parse(j.GetField("store_coin").ToString()),
			});
		}
	}

	public string GetName()
	{
		return FILE_NAME;
	}

	public void Delete()
	{
		mList.Clear();
	}
}
