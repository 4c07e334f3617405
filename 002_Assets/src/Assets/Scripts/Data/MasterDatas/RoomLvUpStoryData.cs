/*
 * Holds the story lines played on room level-ups, keyed by lv, in a lazily created singleton list.
 * The list is loaded from server JSON or from the locally saved copy, like the other master
 * tables. HasData tells whether a level has any rows, and GetDataAll returns that level's rows in
 * story_id order. Word text is normalised at parse time so callers get real newlines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RoomLvUpStoryData : IMasterData
{
	public const string FILE_NAME = "RoomLvUpStory";

	public struct Data
	{
		public int id;
		public int lv;
		public int story_id;
		public int group_id;
		public string word;
    }

	private static RoomLvUpStoryData sInstance;

	private List<Data> mList;
    
	public static int Length
	{
		get { return GetInstance().mList.Count; }
	}

	public static RoomLvUpStoryData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new RoomLvUpStoryData();
            sInstance.mList = new List<Data>();
            Debug.Log("Instance is Null " + sInstance);
		}
		
		return sInstance;
	}

    /// <summary>
    /// Reads sInstance directly, so the instance must have been created or loaded first.
    /// </summary>
    public static bool HasData(int lv)
    {
        return sInstance.mList.FindIndex(x => x.lv == lv) != -1;
    }

    public static List<Data> GetDataAll(int lv)
    {
        List<Data> ret = sInstance.mList.FindAll(x => x.lv == lv);
        // The comparison subtracts story_id values, giving ascending order: story_ids 3, 1, 2 come
        // back as 1, 2, 3. FindAll returns a new list, so sorting it leaves mList unchanged.
        ret.Sort((x, y) => x.story_id - y.story_id);
        return ret;
    }

    public void LoadFromJSON(string iJsonString)
    {
        if (sInstance == null)
        {
            sInstance = new RoomLvUpStoryData();
        }

        if (sInstance.mList == null)
        {
            sInstance.mList = new List<Data>();
        }

        JSONObject jsonObject = new JSONObject(iJsonString);
        sInstance.mList.Clear();
        int count = jsonObject.Count();
        for (int i = 0; i < count; i++)
        {
            Data d = sInstance.ParseJsonToData(jsonObject[i]);
            sInstance.mList.Add(d);
        }

        byte[] bytes = Encoding.UTF8.GetBytes(iJsonString);
        AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
    }

	public void LoadLocalData()
	{
		if (sInstance == null)
		{
			sInstance = new RoomLvUpStoryData();
		}

        if (sInstance.mList == null)
        {
            sInstance.mList = new List<Data>();
        }

		string json = AssetManager.LoadLocalMasterData(FILE_NAME);
		JSONObject jsonObject = new JSONObject(json);

		int count = jsonObject.Count();
		for (int i = 0; i < count; i++)
		{
			Data d = sInstance.ParseJsonToData(jsonObject[i]);

			sInstance.mList.Add(d);
		}
	}

    private Data ParseJsonToData(JSONObject j)
    {
        Data d = new Data();

        d.id = int.Parse(j.GetField("id").ToString());

        d.lv = int.Parse(j.GetField("lv").ToString());

        d.story_id = int.Parse(j.GetField("story_id").ToString());
        
        d.group_id = int.Parse(j.GetField("group_id").ToString());

        // Order matters: quotes are stripped first, then the two-character escape backslash-n
        // becomes a newline, and only then are leftover backslashes dropped. Dropping backslashes
        // first would leave a plain n.
        var text = j.GetField("word").ToString().Replace("\"", string.Empty).Replace("\\n", "\n").Replace("\\", string.Empty);
        // br tags also become newlines, so a field reading a\nb<br>c ends up as three lines.
        d.word = text.Replace("<br>", "\n");
        return d;
    }

    public string GetName()
    {
        return FILE_NAME;
    }

    public void Delete()
    {
        if (mList != null)
            mList.Clear();
    }
}
