using System;
using System.Collections.Generic;

/// <summary>
/// 現在派遣中のデータ (サーバーから取得)
/// </summary>
public class DispatchUserNowData
{
	public struct Data
	{
		public int id;
		public int dispatch_list_no;	// 派遣先の番号
		public int unit_cnt;			// 派遣したキャラ数 (要求値)
		public DateTime end_date;		// 派遣終了日時
	}

	private static DispatchUserNowData sInstance = null;
	private List<Data> mList = new List<Data>();

	public static DispatchUserNowData GetInstance()
	{
		if (sInstance == null) {
			sInstance = new DispatchUserNowData();
		}
		return sInstance;
	}

	public static int Length
	{
		get { return GetInstance().mList.Count; }
	}

	public static List<Data> GetAll()
	{
		return GetInstance().mList;
	}

	/// <summary>
	/// 一番早く終わる派遣 (無ければ id:0 end_date:MaxValue)
	/// </summary>
	public static Data GetForNearestEndDate()
	{
		Data ret = new Data { end_date = DateTime.MaxValue };
		foreach (Data data in GetInstance().mList) {
			if (data.end_date < ret.end_date) {
				ret = data;
			}
		}
		return ret;
	}

	// [{ "id", "dispatch_list_no", "unit_count", "end_date" }, ...]
	public void LoadFromJson(string iJsonString)
	{
		JSONObject json = new JSONObject(iJsonString);
		mList.Clear();
		foreach (JSONObject j in json.list) {
			mList.Add(new Data {
				id = int.Parse(j.GetField("id").ToString()),
				dispatch_list_no = int.Parse(j.GetField("dispatch_list_no").ToString()),
				unit_cnt = int.Parse(j.GetField("unit_count").ToString()),
				end_date = Util.JSONObjectToDateTime(j.GetField("end_date")),
			});
		}
	}
}
