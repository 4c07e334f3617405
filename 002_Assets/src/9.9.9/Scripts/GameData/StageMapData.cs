/*
 * Loads the stage map table into a shared StageMapData instance, one entry per stage with its
 * kind, cost, map position, text and medal thresholds. LoadFromJSON parses the text and saves it
 * locally, LoadLocalData reparses the saved copy, and both refill sInstance.mList through
 * ParseJsonToData. Normal stages are looked up here by kind, stage and chapter, while event
 * lookups are handed to EventStageMapData.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// ステージマップの読み込み
/// </summary>
public class StageMapData : IMasterData
{
    public const string FILE_NAME = "StageMapData";
    private const string HACKPROOF_KEY = "StageMapData";

	/// <summary>
	/// Values match the integer stage_kind read from the JSON, so a row with stage_kind 2 is an
	/// event stage.
	/// </summary>
	public enum Kind
	{ 
		Normal = 1,
		Event  = 2,
	}

	//最新のバトルデータ構造体
	public struct Data
	{
		public int id;
		public int stage_kind;
		public int stage_id;
		public int chapter_id;
		public HackProofInt stage_cost;
		public string stage_name;
		public float pos_x;
		public float pos_y;
		public string info;
		public float gold_medal_time;
		public float silver_medal_time;
		public float bronze_medal_time;
	    public int gold_medal_bonus;
	    public int silver_medal_bonus;
		public int bronze_medal_bonus;

	}

    private static StageMapData sInstance = null;

    private List<Data> mList;

    public StageMapData() { }

	/// <summary>
	/// インスタンスを戻します
	/// </summary>
	/// <returns>The instance.</returns>
	public static StageMapData GetInstance()
	{
		if(sInstance == null)
		{
			sInstance = new StageMapData();
			UnityEngine.Debug.Log("Instance is Null "+sInstance);
		}
		
		return sInstance;
	}

	public static int Length{
		// Depends on sInstance having been created by GetInstance or one of the load methods.
		get { return sInstance.mList.Count; }
	}

	/// <summary>
	/// 通常ステージの情報を取得
	/// </summary>
	public static StageMapData.Data GetNormalData(int stage_id, int chapter_id)
	{
		StageMapData.Data d = new Data();
		foreach(StageMapData.Data data in sInstance.mList)
		{ 
			// Only rows of kind Normal match, so an event row with the same stage and chapter is
			// skipped; a miss returns a zeroed Data with null strings.
			if(data.stage_kind	== (int)StageMapData.Kind.Normal &&
			   data.stage_id	== stage_id && 
			   data.chapter_id	== chapter_id)
			{
				d = data;
				break;
			}
		}
		return d;
	}
	//EventStageMapData.ccへ移転
	/// <summary>
	/// 新イベントマップデータ取得用メソッド
	/// </summary>
	public static StageMapData.Data GetEventData(int stage_id,int chapter_id)
	{
	    return EventStageMapData.Get(stage_id, chapter_id);
	}

	public void LoadFromJSON(string iJsonString)
	{
		if(sInstance == null)
		{
			sInstance = new StageMapData();	
		}

		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		JSONObject json = new JSONObject(iJsonString);
		// Cleared first so that reloading replaces the previous table rather than extending it.
		sInstance.mList.Clear();
		for(int i=0,max=json.Count();i<max;++i)
		{
			Data d = sInstance.ParseJsonToData(json[i]);
			sInstance.mList.Add(d);
		}
		HackProof.UpdateHashWithTag(StageMapData.HACKPROOF_KEY);
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		// Saved under the same key that LoadLocalData reads, so the table can be rebuilt without
		// the original JSON text.
		AssetManager.SaveLocalMasterData(bytes, StageMapData.HACKPROOF_KEY);
	}

	public void LoadLocalData()
	{
		if(sInstance == null)
		{
			sInstance = new StageMapData();
		}

		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		string s = AssetManager.LoadLocalMasterData(StageMapData.HACKPROOF_KEY);
		JSONObject json = new JSONObject(s);
		sInstance.mList.Clear();
		for(int i=0,max=json.Count();i<max;++i)
		{
			Data d = sInstance.ParseJsonToData(json[i]);
			sInstance.mList.Add(d);
		}

		HackProof.UpdateHashWithTag(StageMapData.HACKPROOF_KEY);
	}


	private StageMapData.Data ParseJsonToData(JSONObject j)
	{
		return new StageMapData.Data(){	
										
										stage_kind			  = int.Parse(j.GetField("stage_kind").ToString()),

										chapter_id 			  = int.Parse(j.GetField("stage_chapter").ToString()) - 1,
										stage_id	   		  = int.Parse(j.GetField("stage_id").ToString()) - 1,
									
										stage_cost 			  = new HackProofInt(int.Parse(j.GetField("stage_cost").ToString()), StageMapData.HACKPROOF_KEY, false),

										stage_name	   		  = j.GetField("stage_name").ToString().Replace("\"", string.Empty),
										pos_x		   		  = float.Parse(j.GetField("pos_x").ToString(), CultureInfo.InvariantCulture),
										pos_y 				  = float.Parse(j.GetField("pos_y").ToString(), CultureInfo.InvariantCulture),
										info                  = j.GetField("info").ToString().Replace("\"", string.Empty),

										gold_medal_time		  = float.Parse(j.GetField("gold_medal_time").ToString(), CultureInfo.InvariantCulture),
										silver_medal_time	  = float.Parse(j.GetField("silver_medal_time").ToString(), CultureInfo.InvariantCulture),
										bronze_medal_time	  = float.Parse(j.GetField("bronze_medal_time").ToString(), CultureInfo.InvariantCulture),

										gold_medal_bonus	  = int.Parse(j.GetField("gold_medal_bonus").ToString()),
										silver_medal_bonus	  = int.Parse(j.GetField("silver_medal_bonus").ToString()),
										bronze_medal_bonus	  = int.Parse(j.GetField("bronze_medal_bonus").ToString()),
		};
	}

	public	string	GetName()	
	{
		return "StageMapData";
	}

	public void Delete()
	{
		if(mList != null)
		{
			mList.Clear();
		}
	}
}
