using System;
using System.Collections.Generic;

/// <summary>
/// イベントの出撃制限 (攻略イベントで使えるキャラ)
/// </summary>
public class EventStageLimitData : IMasterData
{
	public const string FILE_NAME = "EventStageLimit";

	public struct Data
	{
		public int event_id;
		public int event_type;			// 0:group_idsはグループID 1:ユニット (kind*100000+unit_id)
		public List<int> group_ids;		// 出撃できるもの (0なら制限なし)
		public string limit_err_text;	// 制限外のキャラがいた時のメッセージ
		public DateTime start_date;
		public DateTime end_date;
	}

	private static EventStageLimitData sInstance = null;
	private List<Data> mList = new List<Data>();

	public static EventStageLimitData GetInstance()
	{
		if (sInstance == null) {
			sInstance = new EventStageLimitData();
		}
		return sInstance;
	}

	public static int Length
	{
		get { return GetInstance().mList.Count; }
	}

	// 無ければ空のデータ (group_ids == null)
	public static Data GetByEventID(int event_id)
	{
		return GetInstance().mList.Find(data => data.event_id == event_id);
	}

	/// <summary>
	/// 開催中のイベント
	/// </summary>
	public static List<Data> GetInSession()
	{
		return GetInstance().mList.FindAll(data => Util.IsPeriodInner(data.start_date, data.end_date));
	}

	public void LoadFromJSON(string iJsonString)
	{
		Parse(iJsonString);
		AssetManager.SaveLocalMasterData(System.Text.Encoding.UTF8.GetBytes(iJsonString), FILE_NAME);
	}

	public void LoadLocalData()
	{
		Parse(AssetManager.LoadLocalMasterData(FILE_NAME));
	}

	// [{ "event_id", "event_type", "group_ids":"1,2,3", "limit_err_text", "start_date", "end_date" }, ...]
	private void Parse(string iJsonString)
	{
		JSONObject json = new JSONObject(iJsonString);
		mList.Clear();
		foreach (JSONObject j in json.list) {
			Data d = new Data();
			d.event_id = int.Parse(j.GetField("event_id").ToString());
			d.event_type = int.Parse(j.GetField("event_type").ToString());
			d.group_ids = new List<int>();
			foreach (string id in j.GetField("group_ids").ToString().Replace("\"", string.Empty).Split(',')) {
				d.group_ids.Add(int.Parse(id));
			}
			d.limit_err_text = j.GetField("limit_err_text").ToString().Replace("\"", string.Empty).Replace("\\n", "\n");
			d.start_date = Util.JSONObjectToDateTime(j.GetField("start_date"));
			d.end_date = Util.JSONObjectToDateTime(j.GetField("end_date"));
			mList.Add(d);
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
