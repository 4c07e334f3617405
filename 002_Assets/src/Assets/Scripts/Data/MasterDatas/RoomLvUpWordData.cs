/*
 * Holds level-up word lines for rooms, grouped by group_id and tagged with the lv they unlock at,
 * in a lazily created singleton list loaded like the other master tables. GetData picks one random
 * line for a level and group. It steers away from lines already recorded as played in GlobalData,
 * and it resets that record once it holds as many entries as there are candidate lines. Parsing
 * normalises the word text the same way as RoomLvUpStoryData.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RoomLvUpWordData : IMasterData
{
	public const string FILE_NAME = "RoomLvUpWord";

	public struct Data
	{
		public int id;
		public int lv;
		public int story_id;
		public int group_id;
		public string word;
    }

	private static RoomLvUpWordData sInstance;

	private List<Data> mList;
    
	public static int Length
	{
		get { return GetInstance().mList.Count; }
	}

	public static RoomLvUpWordData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new RoomLvUpWordData();
            sInstance.mList = new List<Data>();
            Debug.Log("Instance is Null " + sInstance);
		}
		
		return sInstance;
	}

    /// <summary>
    /// Candidates are every row of the group with lv at or below the given level, so lines from
    /// earlier levels stay eligible. With no candidates it returns a row with id -1 and the other
    /// fields at their defaults.
    /// </summary>
    public static Data GetData(int lv, int groupId)
    {
        List<Data> datas = sInstance.mList.FindAll(x => x.lv <= lv && x.group_id == groupId);
        int length = datas.Count;
        if (length == 0)
        {
            return new Data { id = -1 };
        }

        var playedIdList = GlobalData.Get().GetRoomPlayedWords(groupId);
        // Example: candidates with ids 5, 6 and 7 and a played list of [5] leave 6 and 7 to choose
        // from. Once the played list holds 3 ids it is cleared, and all three lines are eligible
        // again.
        if (playedIdList.Count < length)
        {
            datas = datas.FindAll(x => playedIdList.FindIndex(y => y == x.id) == -1);
            length = datas.Count;
        }
        else
        {
            GlobalData.Get().ClearRoomPlayedWords(groupId);
        }
        // The int overload of Random.Range excludes the upper bound, so rand lies between 0 and
        // length-1. The clamp below keeps the index in range in any case.
        int rand = UnityEngine.Random.Range(0, length);
        if (rand >= length)
            rand = length - 1;
        return datas[rand];
    }

    public void LoadFromJSON(string iJsonString)
    {
        if (sInstance == null)
        {
            sInstance = new RoomLvUpWordData();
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
			sInstance = new RoomLvUpWordData();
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

        d.group_id = int.Parse(j.GetField("group_id").ToString());
        
        // Same cleanup order as in RoomLvUpStoryData: quotes, then escaped newlines, then stray
        // backslashes, then br tags.
        var text = j.GetField("word").ToString().Replace("\"", string.Empty).Replace("\\n", "\n").Replace("\\", string.Empty);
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
