using System;
using System.Collections.Generic;

/// <summary>
/// 開催中イベントの情報 (タイトルでイベントステージ情報と一緒に取得)
/// </summary>
public class EventData
{
	public struct Data
	{
		public int eventType;		// 0:通常(ポイント)イベント
		public string pointName;	// イベントポイントの名前
		public DateTime endDate;

		public bool isNormalEvent()
		{
			return eventType == 0;
		}
	}

	private static EventData sInstance = null;
	private Dictionary<int, Data> mList = new Dictionary<int, Data>();

	public static EventData Instance
	{
		get {
			if (sInstance == null) {
				sInstance = new EventData();
			}
			return sInstance;
		}
	}

	// 無ければ空のデータ (pointName == null)
	public static Data Get(int eventId)
	{
		Data data;
		Instance.mList.TryGetValue(eventId, out data);
		return data;
	}

	public void Clear()
	{
		mList.Clear();
	}

	// { "event_id", "event_type", "point_name", "end_date", "event_stage" }
	public void CreateData(JSONObject j)
	{
		mList[int.Parse(j.GetField("event_id").ToString())] = new Data {
			eventType = int.Parse(j.GetField("event_type").ToString()),
			pointName = j.GetField("point_name").ToString().Replace("\"", string.Empty),
			endDate = Util.JSONObjectToDateTime(j.GetField("end_date")),
		};
	}
}
