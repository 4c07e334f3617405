using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// イベントステージマップ (StageMapDataと同じ形 + event_id)
/// </summary>
public class EventStageMapData
{
	private const string HACKPROOF_KEY = "EventStageMapData";

	private static EventStageMapData sInstance = null;

	private List<KeyValuePair<int, StageMapData.Data>> mList = new List<KeyValuePair<int, StageMapData.Data>>();	// event_id(0..), データ

	public static EventStageMapData GetInstance()
	{
		if (sInstance == null) {
			sInstance = new EventStageMapData();
		}
		return sInstance;
	}

	/// <summary>
	/// 開いているイベント (GlobalData.eventId) のステージマップ
	/// </summary>
	public static StageMapData.Data Get(int stage_id, int chapter_id)
	{
		int event_id = GlobalData.Get().eventId - 1;
		foreach (KeyValuePair<int, StageMapData.Data> data in GetInstance().mList) {
			if (data.Key == event_id && data.Value.stage_id == stage_id && data.Value.chapter_id == chapter_id) {
				return data.Value;
			}
		}
		return new StageMapData.Data();
	}

	/// <summary>
	/// イベントのステージ数
	/// </summary>
	/// <param name="event_id">イベントID (0..)</param>
	public static int LengthByEventId(int event_id)
	{
		return GetInstance().mList.FindAll(data => data.Key == event_id).Count;
	}

	public void LoadFromJSON(string iJsonString)
	{
		JSONObject json = new JSONObject(iJsonString);
		mList.Clear();
		foreach (JSONObject j in json.list) {
			mList.Add(new KeyValuePair<int, StageMapData.Data>(int.Parse(j.GetField("event_id").ToString()) - 1, ParseJsonToData(j)));
		}
		HackProof.UpdateHashWithTag(HACKPROOF_KEY);
	}

	private StageMapData.Data ParseJsonToData(JSONObject j)
	{
		return new StageMapData.Data() {
			stage_kind = int.Parse(j.GetField("stage_kind").ToString()),
			chapter_id = int.Parse(j.GetField("stage_chapter").ToString()) - 1,
			stage_id = int.Parse(j.GetField("stage_id").ToString()) - 1,
			stage_cost = new HackProofInt(int.Parse(j.GetField("stage_cost").ToString()), HACKPROOF_KEY, false),
			stage_name = j.GetField("stage_name").ToString().Replace("\"", string.Empty),
			pos_x = float.Parse(j.GetField("pos_x").ToString(), CultureInfo.InvariantCulture),
			pos_y = float.Parse(j.GetField("pos_y").ToString(), CultureInfo.InvariantCulture),
			info = j.GetField("info").ToString().Replace("\"", string.Empty),
			gold_medal_time = float.Parse(j.GetField("gold_medal_time").ToString(), CultureInfo.InvariantCulture),
			silver_medal_time = float.Parse(j.GetField("silver_medal_time").ToString(), CultureInfo.InvariantCulture),
			bronze_medal_time = float.Parse(j.GetField("bronze_medal_time").ToString(), CultureInfo.InvariantCulture),
			gold_medal_bonus = int.Parse(j.GetField("gold_medal_bonus").ToString()),
			silver_medal_bonus = int.Parse(j.GetField("silver_medal_bonus").ToString()),
			bronze_medal_bonus = int.Parse(j.GetField("bronze_medal_bonus").ToString()),
		};
	}
}
