/*
 * Keeps story records (chapter, stage, event, story number, group and text) in one shared list and
 * answers lookups against it. The LoadFromJSON variants replace the list from server JSON and
 * cache the raw text under FILE_NAME, a per-chapter key or an event key. The LoadLocalData
 * overloads read the cached text back. LoadAddFromJSON_Event appends downloaded records instead
 * and uses GetData to decide where new material starts. Chapter, stage and record ids become
 * zero-based while parsing, so the chapter and stage arguments of the lookups are zero-based.
 */
using System.Collections.Generic;


/// <summary>
/// ストーリー情報を読み込む
/// </summary>
public class StoryData : IMasterData
{
	//ストーリー情報の構造体
	public struct Data
	{
		public int id;
		public int chapter_id;
		public int stage_id;
		public int event_id;
		public int story_id;
		public int group_id;
		public string text;
	}

	public const string FILE_NAME = "Story";

	/// <summary>
	/// Shared instance that all loaders fill, whichever object they are called on, and that the
	/// static lookups read.
	/// </summary>
	private static StoryData sInstance	= null;
	private List<Data> mList;


	public StoryData() { }


	/// <summary>
	/// インスタンスを戻します
	/// </summary>
	/// <returns>The instance.</returns>
	public static StoryData GetInstance()
	{
		if(sInstance == null)
		{
			sInstance = new StoryData();
			sInstance.mList = new List<Data>();

			UnityEngine.Debug.Log("Instance is Null "+sInstance);
		}	

		return sInstance;
	}



    public static int Length
    {
        // Goes through GetInstance, so the list exists and an empty store gives 0.
        get { return GetInstance().mList.Count;  }
    }


	/// <summary>
	/// ストーリー情報を戻します
	/// </summary>
	/// <returns>The story data.</returns>
	/// <param name="stage_id">Stage_id.</param>
	/// <param name="chapter_id">Chapter_id.</param>
	/// <param name="event_id">Event_id.</param>
	public static StoryData.Data GetData(int stage_id, int chapter_id, int event_id)
	{
		StoryData.Data d = new Data();
        // d.id starts at -1 so callers can test id == -1 for "no match"; minStoryID == -1 likewise
        // means nothing found yet.
        int minStoryID = -1;
        d.id = minStoryID;
		//ストーリーデータ検索
		foreach(StoryData.Data data in sInstance.mList)
		{
			// Among records matching all three ids, the one with the smallest story_id wins
			// whatever its list position: matches with story_id 3, 1 and 2 return the one with 1.
			// sInstance is read directly, so a load or GetInstance must have run first.
			if(data.event_id == event_id && data.stage_id == stage_id && data.chapter_id == chapter_id)
            {
                //eventIDが見つかった際の処理
                if (minStoryID > data.story_id || minStoryID == -1)
                {
                    d = data;
                    minStoryID = data.story_id;
                }
            }
		}
            
		return d;
	}

    /// <summary>
    /// データ取得用メソッド（記事データ取得用）
    /// </summary>
    /// <param name="_index"></param>
    /// <returns></returns>
    public static StoryData.Data GetData(int _index)
    {
        // An out-of-range index yields a default Data whose id is 0, not the -1 used by the
        // three-id lookup.
        if(_index >= Length)
        {
            return new Data();
        }
        return GetInstance().mList[_index];
    }

    /// <summary>
    /// 次に呼び出すべきStoryDataを取得する
    /// </summary>
    /// <param name="iStage_id"></param>
    /// <param name="iChapterId"></param>
    /// <param name="iOldStoryId"></param>
    /// <param name="iEventId"></param>
    /// <returns></returns>
    public static StoryData.Data GetNextStory(int iStage_id, int iChapterId, int iOldStoryId, int iEventId)
    {
        StoryData.Data d = new Data();
        // Returns the first record in list order with a larger story_id, so it is the immediate
        // next story only when records are stored in ascending story_id order. With stored ids 1,
        // 2, 3 and iOldStoryId 1, the result is story 2. With no match the result is default Data:
        // id 0, text null.
        foreach (StoryData.Data data in sInstance.mList)
        {
            if (data.event_id == iEventId && data.stage_id == iStage_id && data.chapter_id == iChapterId && data.story_id > iOldStoryId)
            {
                d = data;
                break;
            }
        }
        return d;
    }
	/// <summary>
	/// JSONから読み込ませる
	/// </summary>
	/// <param name="iJsonString">I json string.</param>
	public void LoadFromJSON(string iJsonString)
	{
		if(sInstance == null)
		{
			sInstance = new StoryData();	
		}

		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		JSONObject json = new JSONObject(iJsonString);
		// The list is emptied first, so afterwards it holds only this JSON's records.
		sInstance.mList.Clear();
		for(int i=0,max=json.Count();i<max;++i)
		{
			Data d = sInstance.ParseJsonToData(json[i]);
			sInstance.mList.Add(d);
		}
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		// Cached under "Story", the key LoadLocalData() reads.
		AssetManager.SaveLocalMasterData(bytes, StoryData.FILE_NAME);
	}



    public void LoadFromJSON(string iJsonString,int chapter_id)
    {
        if (sInstance == null)
        {
            sInstance = new StoryData();
        }

        if (sInstance.mList == null)
        {
            sInstance.mList = new List<Data>();
        }
        JSONObject json = new JSONObject(iJsonString);
        sInstance.mList.Clear();
        for (int i = 0, max = json.Count(); i < max; ++i)
        {
            Data d = sInstance.ParseJsonToData(json[i]);
            sInstance.mList.Add(d);
        }
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
        // Same replace-and-parse as the single-argument overload, but the cache key carries the
        // chapter: chapter_id 3 gives "Story_3", which LoadLocalData(3) reads back.
        AssetManager.SaveLocalMasterData(bytes, StoryData.FILE_NAME + "_" + chapter_id);
    }

    //途中でダウンロードしたイベントJSONをローカルデータにも保存する
    public void LoadFromJSON_Event(string iJsonString)
    {
        if (sInstance == null)
        {
            sInstance = new StoryData();
        }

        if (sInstance.mList == null)
        {
            sInstance.mList = new List<Data>();
        }
        JSONObject json = new JSONObject(iJsonString);
        sInstance.mList.Clear();
        for (int i = 0, max = json.Count(); i < max; ++i)
        {
            Data d = sInstance.ParseJsonToData(json[i]);
            sInstance.mList.Add(d);
        }
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
        // Cached under "Story_Event", separate from the main and per-chapter caches.
        AssetManager.SaveLocalMasterData(bytes, FILE_NAME + "_Event");
    }

    /// <summary>
    /// ダウンロードしてきたデータをすでに入っているデータの後にくっつけて追加するメソッド
    /// </summary>
    /// <param name="iJsonString"></param>
    public void LoadAddFromJSON_Event(string iJsonString)
    {
        if (sInstance == null)
        {
            sInstance = new StoryData();
        }

        if (sInstance.mList == null)
        {
            sInstance.mList = new List<Data>();
        }
        JSONObject json = new JSONObject(iJsonString);
        // isAdding latches: once one record has no existing match, every later record is appended
        // too, even one whose ids already exist. For records A (existing), B (new) and C
        // (existing), A is skipped and B and C are added.
        bool isAdding = false;

        for (int i = 0, max = json.Count(); i < max; ++i)
        {
            Data d = sInstance.ParseJsonToData(json[i]);
            // GetData searches the list as it grows, so records added earlier in this loop count
            // as existing. This method neither clears the list nor writes a cache.
            if(GetData(d.stage_id,d.chapter_id,d.event_id).id == -1 || isAdding)
            {
                sInstance.mList.Add(d);
                isAdding = true;
            }
        }
    }


	/// <summary>
	/// ローカルのデータを読み込む
	/// </summary>
	public void LoadLocalData()
	{
		if(sInstance == null)
		{
			sInstance = new StoryData();
		}

		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		// Parses the text cached under "Story" and appends the records to the current contents.
		string s = AssetManager.LoadLocalMasterData(StoryData.FILE_NAME);
		JSONObject json = new JSONObject(s);
		for(int i=0,max=json.Count();i<max;++i)
		{
			Data d = sInstance.ParseJsonToData(json[i]);
			sInstance.mList.Add(d);
		}
	}


    public void LoadLocalData(int chapter_id)
    {
        if (sInstance == null)
        {
            sInstance = new StoryData();
        }

        if (sInstance.mList == null)
        {
            sInstance.mList = new List<Data>();
        }
        // Reads the per-chapter cache written by LoadFromJSON(string, int) and appends its records
        // to the list.
        string s = AssetManager.LoadLocalMasterData(StoryData.FILE_NAME + "_" + chapter_id);
        JSONObject json = new JSONObject(s);
        for (int i = 0, max = json.Count(); i < max; ++i)
        {
            Data d = sInstance.ParseJsonToData(json[i]);
            sInstance.mList.Add(d);
        }
    }


	/// <summary>
	/// JSONをStoryDataに変換する
	/// </summary>
	/// <returns>The json to data.</returns>
	/// <param name="j">J.</param>
	private StoryData.Data ParseJsonToData(JSONObject j)
	{
		StoryData.Data d = new StoryData.Data();
		// id, chapter_id and stage_id are stored minus one, so JSON chapter_id 1 becomes 0;
		// event_id, story_id and group_id are kept as given.
		d.id = int.Parse(j.GetField("id").ToString())-1;
		d.chapter_id = int.Parse(j.GetField("chapter_id").ToString())-1;
		d.stage_id	= int.Parse(j.GetField("stage_id").ToString())-1;
		d.event_id	= int.Parse(j.GetField("event_id").ToString());
		d.story_id	= int.Parse(j.GetField("story_id").ToString());
		d.group_id	= int.Parse(j.GetField("group_id").ToString());
		// Order matters here. Quotes go first, then each two-character backslash-n becomes a
		// newline, and only then are the remaining backslashes deleted. Deleting backslashes first
		// would leave a bare n. Afterwards, <br> tags also become newlines.
		string str = j.GetField("text").ToString().Replace("\"", string.Empty).Replace("\\n","\n").Replace("\\",string.Empty);
		d.text		= str.Replace("<br>","\n");	

	    return d;
	}

	/// <summary>
	/// データファイル名を戻します
	/// </summary>
	/// <returns>The name.</returns>
	public	string	GetName()	
	{
		return StoryData.FILE_NAME;
	}
	
	
	/// <summary>
	/// データを削除します
	/// </summary>
	public void Delete()
	{
		// Clears only the list of the object called; static lookups see it only when this is
		// sInstance.
		if(mList != null)
		{
			mList.Clear();
		}
	}
}
