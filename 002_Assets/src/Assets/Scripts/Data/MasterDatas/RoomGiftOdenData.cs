/*
 * Holds the room gift level table, one row per lv with need_oden and cost_oden, in a lazily
 * created singleton list. Loading follows the same pattern as the other master tables:
 * LoadFromJSON replaces the rows and saves the raw JSON, and LoadLocalData appends rows read back
 * from that saved file. GetDataByLevel picks a row by level, and the Data helpers compare a
 * running total against its need_oden.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RoomGiftOdenData : IMasterData
{
	public const string FILE_NAME = "RoomGiftOden";

	public struct Data
	{
		public int id;
		public int need_oden;
		public int cost_oden;
		public int lv;

	    /// <summary>
	    /// An id of -1 marks the not-found row from GetDataByLevel and always yields false.
	    /// Example: need_oden 100 with total 120 gives true, and total 99 gives false.
	    /// </summary>
	    public bool IsOverNeedOden(int total)
	    {
	        if (id == -1)
	            return false;

            return total >= need_oden;
	    }

	    /// <summary>
	    /// Returns how much of need_oden is still missing, never a negative number. Example:
	    /// need_oden 100 and total 70 give 30, total 120 gives 0, and the not-found row gives 0.
	    /// </summary>
	    public int GetOverNeedOden(int total)
	    {
	        if (id == -1) 
                return 0;

            int n = need_oden - total;
	        if (n <= 0) 
                return 0;

            return n;
	    }
	}

	private static RoomGiftOdenData sInstance;

	private List<Data> mList;

	public static int Length
	{
		get { return GetInstance().mList.Count; }
	}

	public static RoomGiftOdenData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new RoomGiftOdenData();
            sInstance.mList = new List<Data>();
            Debug.Log("Instance is Null " + sInstance);
		}
		
		return sInstance;
	}

    /// <summary>
    /// Reads sInstance directly, so GetInstance or a load must have run first. Returns the first
    /// matching row in list order. On a miss it returns a default row with id set to -1, so the
    /// Data helpers treat it as absent.
    /// </summary>
    public static Data GetDataByLevel(int lv)
    {
        Data ret = new Data();
        ret.id = -1;
        foreach (var x in sInstance.mList)
        {
            if (x.lv == lv)
            {
                ret = x;
                break;
            }
        }
        return ret;
    }

    public void LoadFromJSON(string iJsonString)
    {
        if (sInstance == null)
        {
            sInstance = new RoomGiftOdenData();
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
			sInstance = new RoomGiftOdenData();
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

        d.need_oden = int.Parse(j.GetField("need_oden").ToString());

        d.cost_oden = int.Parse(j.GetField("cost_oden").ToString());

        d.lv = int.Parse(j.GetField("lv").ToString());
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
