/*
 * Loads the stage master table from a JSON array into one shared StageData instance and answers
 * lookups by stage and chapter. LoadFromJSON parses fresh text and saves it locally, and
 * LoadLocalData rebuilds the same list from that saved copy. Both go through ParseJsonToData,
 * which turns the file's 1-based ids into 0-based ones and collects up to eight enemy entries per
 * stage. The static getters read sInstance.mList, so one of the load methods must run first.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// ステージ情報の読み込み
/// </summary>
public class StageData : IMasterData
{
	
	/// <summary>
	/// Upper bound of the enemy_id_N / enemy_lv_N / delay_time_N slots that ParseJsonToData checks,
	/// with N running from 1 to this value.
	/// </summary>
	private static readonly int kEnemyAdventLimitCount = 8;	// 同時に出現する可能性のある敵の数
	
	//ステージ情報の構造体
	public struct Data
	{
		public int stage_id;
		public int chapter_id;
		public HackProofInt stage_size;
		public HackProofInt clear_money;
	    public int enemy_base_id;
	    public HackProofInt enemy_base_lv;
		public HackProofInt first_clear_bonus_id;
		public HackProofInt first_clear_bonus_num;
		public List<StageData.EnemyData> enemyData;
        // エネミー情報
		public int bgm_id;
		public string bg_img;
	}
   	//エネミー情報の構造体
	public struct EnemyData 
	{
		public HackProofInt enemy_id;
		public HackProofInt enemy_lv;
		public HackProofFloat delay_time;
	}
    
	/// <summary>
	/// インスタンスを戻します
	/// </summary>
	/// <returns>The instance.</returns>
	public static StageData GetInstance()
	{
		if(sInstance == null)
		{
			sInstance = new StageData();
			UnityEngine.Debug.Log("Instance is Null "+sInstance);
		}
		
		return sInstance;
	}
  
	public static int Length
	{
		// Reads sInstance directly, so it needs a created or loaded instance; before that
		// sInstance is null.
		get { return sInstance.mList.Count; }
	}

	/// <summary>
	/// ステージ情報を返します
	/// </summary>
	/// <returns>The position.</returns>
	/// <param name="stage_id">Stage_id (0..").</param>
	/// <param name="chapter_id">Chapter_id .</param>
	public static StageData.Data Get(int stage_id,int chapter_id)
	{
	    // Returned unchanged when nothing matches, so a miss gives zero ids, a null enemyData and
	    // a null bg_img; callers must pass 0-based ids, since parsing shifted them down by one.
	    Data d = new Data();
		foreach(StageData.Data data in sInstance.mList)
		{
			if(data.stage_id == stage_id && data.chapter_id == chapter_id)
			{
				d = data;
				break;
			}
		}
		
		return d;
	}
  
    /// <summary>
    /// エネミーデータ情報を戻します
    /// </summary>
    /// <returns>The enemy data.</returns>
    public static List<StageData.EnemyData> GetEnemyData(int stage_id,int chapter_id)
	{
		return StageData.Get(stage_id,chapter_id).enemyData;
	}

	public void LoadFromJSON(string iJsonString)
	{
		if(sInstance == null)
		{
			sInstance = new StageData();	
		}

		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		JSONObject json = new JSONObject(iJsonString);
		// Cleared before refilling so a second load replaces the table instead of appending to it.
		sInstance.mList.Clear();
		for(int i=0,max=json.Count();i<max;++i)
		{
			Data d = sInstance.ParseJsonToData(json[i]);
			sInstance.mList.Add(d);
		}

		// Runs only after every HackProofInt and HackProofFloat under this key has been built for
		// the new list.
		HackProof.UpdateHashWithTag(StageData.HACKPROOF_KEY);

		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		// The raw text is stored under the same key that LoadLocalData later reads back.
		AssetManager.SaveLocalMasterData(bytes, StageData.HACKPROOF_KEY);

	}
	
	public void LoadLocalData()
	{
		if(sInstance == null)
		{
			sInstance = new StageData();
		}

		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		// Reads the copy saved by LoadFromJSON; unlike that method, nothing is written back here.
		string s = AssetManager.LoadLocalMasterData(StageData.HACKPROOF_KEY);
		JSONObject json = new JSONObject(s);
		sInstance.mList.Clear();
		for(int i=0,max=json.Count();i<max;++i)
		{
			Data d = sInstance.ParseJsonToData(json[i]);
			sInstance.mList.Add(d);
		}

		HackProof.UpdateHashWithTag(StageData.HACKPROOF_KEY);
	}


	private StageData.Data ParseJsonToData(JSONObject j)
	{
		StageData.Data d = new StageData.Data();
		// JSON ids are 1-based, and subtracting one makes them 0-based, so stage_id 3 in the file
		// becomes 2 here; levels, sizes and amounts keep their file values.
		d.chapter_id = int.Parse(j.GetField("chapter_id").ToString()) - 1;
		d.stage_id = int.Parse(j.GetField("stage_id").ToString()) - 1;
		d.stage_size = new HackProofInt(int.Parse(j.GetField("stage_size").ToString()), StageData.HACKPROOF_KEY, false);
		d.clear_money = new HackProofInt(int.Parse(j.GetField("clear_money").ToString()), StageData.HACKPROOF_KEY, false);
		d.enemy_base_id = int.Parse(j.GetField("enemy_base_id").ToString()) - 1;
		d.enemy_base_lv = new HackProofInt(int.Parse(j.GetField("enemy_base_lv").ToString()), StageData.HACKPROOF_KEY, false);
		d.first_clear_bonus_id = new HackProofInt(int.Parse(j.GetField("first_clear_bonus_id").ToString()) - 1, StageData.HACKPROOF_KEY, false);
		d.first_clear_bonus_num = new HackProofInt(int.Parse(j.GetField("first_clear_bonus_num").ToString()), StageData.HACKPROOF_KEY, false);


        d.enemyData = new List<EnemyData>();

		for(int i=1; i<=kEnemyAdventLimitCount; ++i)
		{
			string _enemyIDFieldName = "enemy_id_" + i;
			string _enemyLvFieldName = "enemy_lv_" + i;
			string _delayFieldName = "delay_time_" + i;

			// A slot is kept only when all three of its keys exist, so with only slots 1 and 3
			// complete the list holds two entries and slot 3 lands at index 1.
			if(!j.keys.Contains(_enemyIDFieldName))
				continue;
			if(!j.keys.Contains(_enemyLvFieldName))
				continue;
			if(!j.keys.Contains(_delayFieldName))
				continue;

			StageData.EnemyData enemyData = new StageData.EnemyData();
			enemyData.enemy_id = new HackProofInt(int.Parse(j.GetField(_enemyIDFieldName).ToString())-1, StageData.HACKPROOF_KEY, false);
			enemyData.enemy_lv = new HackProofInt(int.Parse(j.GetField(_enemyLvFieldName).ToString()), StageData.HACKPROOF_KEY, false);
			// Invariant culture keeps a decimal point such as "1.5" readable on devices whose
			// locale uses a comma.
			enemyData.delay_time = new HackProofFloat(float.Parse(j.GetField(_delayFieldName).ToString(), CultureInfo.InvariantCulture), StageData.HACKPROOF_KEY, false);
			d.enemyData.Add(enemyData);
		}

		return d;
	}


	public	string	GetName()	
	{
		return "StageData";
	}
	
	public void Delete()
	{
		if(mList != null)
		{
			mList.Clear();
		}
	}



	public const string FILE_NAME = "StageData";
    private const string HACKPROOF_KEY = "StageData";

    private static StageData sInstance = null;

    private List<Data> mList;

    public StageData() { }




}
