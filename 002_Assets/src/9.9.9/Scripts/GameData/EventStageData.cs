using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// イベントステージ情報 (StageDataと同じ形 + event_id)
/// </summary>
public class EventStageData
{
	private const string HACKPROOF_KEY = "EventStageData";

	private static EventStageData sInstance = null;

	private List<KeyValuePair<int, StageData.Data>> mList = new List<KeyValuePair<int, StageData.Data>>();	// event_id(0..), データ

	public static EventStageData GetInstance()
	{
		if (sInstance == null) {
			sInstance = new EventStageData();
		}
		return sInstance;
	}

	/// <summary>
	/// 開いているイベント (GlobalData.eventId) のステージ情報
	/// </summary>
	public static StageData.Data Get(int stage_id, int chapter_id)
	{
		int event_id = GlobalData.Get().eventId - 1;
		foreach (KeyValuePair<int, StageData.Data> data in GetInstance().mList) {
			if (data.Key == event_id && data.Value.stage_id == stage_id && data.Value.chapter_id == chapter_id) {
				return data.Value;
			}
		}
		return new StageData.Data();
	}

	public void LoadFromJSON(string iJsonString)
	{
		JSONObject json = new JSONObject(iJsonString);
		mList.Clear();
		foreach (JSONObject j in json.list) {
			mList.Add(new KeyValuePair<int, StageData.Data>(int.Parse(j.GetField("event_id").ToString()) - 1, ParseJsonToData(j)));
		}
		HackProof.UpdateHashWithTag(HACKPROOF_KEY);
	}

	private StageData.Data ParseJsonToData(JSONObject j)
	{
		StageData.Data d = new StageData.Data();
		d.chapter_id = int.Parse(j.GetField("chapter_id").ToString()) - 1;
		d.stage_id = int.Parse(j.GetField("stage_id").ToString()) - 1;
		d.stage_size = new HackProofInt(int.Parse(j.GetField("stage_size").ToString()), HACKPROOF_KEY, false);
		d.clear_money = new HackProofInt(int.Parse(j.GetField("clear_money").ToString()), HACKPROOF_KEY, false);
		d.enemy_base_id = int.Parse(j.GetField("enemy_base_id").ToString()) - 1;
		d.enemy_base_lv = new HackProofInt(int.Parse(j.GetField("enemy_base_lv").ToString()), HACKPROOF_KEY, false);
		d.first_clear_bonus_id = new HackProofInt(int.Parse(j.GetField("first_clear_bonus_id").ToString()) - 1, HACKPROOF_KEY, false);
		d.first_clear_bonus_num = new HackProofInt(int.Parse(j.GetField("first_clear_bonus_num").ToString()), HACKPROOF_KEY, false);

		d.enemyData = new List<StageData.EnemyData>();
		for (int i = 1; j.HasField("enemy_id_" + i); ++i) {
			StageData.EnemyData enemyData = new StageData.EnemyData();
			enemyData.enemy_id = new HackProofInt(int.Parse(j.GetField("enemy_id_" + i).ToString()) - 1, HACKPROOF_KEY, false);
			enemyData.enemy_lv = new HackProofInt(int.Parse(j.GetField("enemy_lv_" + i).ToString()), HACKPROOF_KEY, false);
			enemyData.delay_time = new HackProofFloat(float.Parse(j.GetField("delay_time_" + i).ToString(), CultureInfo.InvariantCulture), HACKPROOF_KEY, false);
			d.enemyData.Add(enemyData);
		}
		return d;
	}
}
