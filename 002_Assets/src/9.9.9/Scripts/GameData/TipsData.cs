/*
 * Keeps tips text records in one shared list. LoadFromJSON loads it from server JSON and also
 * caches the raw text; LoadLocalData loads it from that cache. Both replace the list contents. Get
 * picks a tip by event and stage or, when no event is given, by chapter and stage. GetInstance
 * creates only the object, not the list, and Length and Get read sInstance directly, so a load has
 * to run before either is used.
 */
using System.Collections.Generic;

/// <summary>
/// Tipsデータ読み込み
/// イベントIDの指定が0の場合、通常ステージのデータとなる
/// </summary>
public class TipsData : IMasterData
{
    //最新のTipsデータ構造体
    public struct Data
    {
        public int id;
        public string tips;
        public int chapter_id;
        public int stage_id;
        public int event_id;
    }

    public const string FILE_NAME = "Tips";

	private static TipsData sInstance	= null;
	private List<Data> mList;

	public TipsData() { }


	/// <summary>
	/// インスタンスを戻します
	/// </summary>
	/// <returns>The instance.</returns>
	public static TipsData GetInstance() 
	{
		if(sInstance == null)
		{
			sInstance = new TipsData();
			UnityEngine.Debug.Log("Instance is Null "+sInstance);
		}	

		return sInstance;
	}



	public static int Length
	{
		// Needs sInstance and its list, which exist only after a load.
		get { return sInstance.mList.Count; }
	}



	/// <summary>
	/// 指定のデータを返します
	/// </summary>
	/// <returns>The.</returns>
	public static string Get(int chapter_id,int stage_id, int event_id = 0)
	{
	    Data d = new Data();

	    // A positive event_id selects by event and stage and ignores chapter_id. Zero or a
	    // negative value selects by chapter and stage, matching the rule that event 0 means a
	    // normal stage. Ids are compared as stored in the JSON, with no minus-one shift.
	    if(event_id > 0 )
	    {
	        // Find returns the first match in list order, or default Data when there is none.
	        Data tempData = sInstance.mList.Find(l => l.event_id == event_id && l.stage_id == stage_id);
	        if (!tempData.Equals(d))
	        {
	            d = tempData;
	        }
	    }
	    else
	    {
	        Data tempData = sInstance.mList.Find(l => l.chapter_id == chapter_id && l.stage_id == stage_id);
            if (!tempData.Equals(d))
            {
                d = tempData;
            }
        }
        // With no match d stays default, so the result is null.
        return d.tips;
	}


	public void LoadFromJSON(string iJsonString)
	{
		if(sInstance == null)
		{
			sInstance = new TipsData();	
		}

		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		JSONObject json = new JSONObject(iJsonString);
		sInstance.mList.Clear();
		for(int i=0,max=json.Count();i<max;++i)
		{
			Data d = sInstance.ParseJsonToData(json[i]);
			sInstance.mList.Add(d);
		}
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
	}

	public void LoadLocalData()
	{
		if(sInstance == null)
		{
			sInstance = new TipsData();
		}

		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		string s = AssetManager.LoadLocalMasterData(FILE_NAME);
		JSONObject json = new JSONObject(s);
		// The list is emptied first, so a local load replaces rather than adds to the contents.
		sInstance.mList.Clear();
		for(int i=0,max=json.Count();i<max;++i)
		{
			Data d = sInstance.ParseJsonToData(json[i]);
			sInstance.mList.Add(d);
		}
	}


    private Data ParseJsonToData(JSONObject j)
	{
		// tips loses its double quotes and has each two-character backslash-n turned into a
		// newline. The numeric fields go through int.Parse, which throws on non-integer text.
		return new Data(){	id            = int.Parse(j.GetField("id").ToString()),
							tips          = j.GetField("tips").ToString().Replace("\"",string.Empty).Replace("\\n","\n"),
							chapter_id    = int.Parse(j.GetField("chapter_id").ToString()),
                            stage_id      = int.Parse(j.GetField("stage_id").ToString()),
                            event_id      = int.Parse(j.GetField("event_id").ToString()),
		};
	}

	public	string	GetName()	
	{
		return FILE_NAME;
	}
	
	public void Delete()
	{
		if(mList != null)
		{
			mList.Clear();
		}
	}
}
