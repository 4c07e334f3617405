/*
 * Holds the room background image master records in a lazily created singleton. LoadFromJSON
 * replaces the list from a JSON string and saves that string locally under FILE_NAME, and
 * LoadLocalData reads the saved copy back. GetData and GetDataName pick the first record whose
 * IsShow passes. Both loaders write into sInstance, whichever object they are called on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RoomBackImageData : IMasterData
{
	public const string FILE_NAME = "RoomBackImages";

	public struct Data
	{
		public int id;
		public int show_flg;
		public string name;
		public DateTime start_date;
		public DateTime end_date;

		public bool IsShow()
		{
			// A record counts as shown only when show_flg is nonzero and the
			// Util.IsPeriodInnerByDevice check on start_date and end_date passes.
			return ((show_flg != 0) && Util.IsPeriodInnerByDevice(start_date, end_date));
		}
	}

	private static RoomBackImageData sInstance;

	private List<Data> mList;

	public static int Length
	{
		get { return GetInstance().mList.Count; }
	}

	public static RoomBackImageData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new RoomBackImageData();
            sInstance.mList = new List<Data>();
            Debug.Log("Instance is Null " + sInstance);
		}
		
		return sInstance;
	}

    public static Data GetData()
    {
        // List.Find returns default(Data) when no record is shown, so its id is 0. This reads
        // sInstance directly, so GetInstance or a loader must have run first.
        return sInstance.mList.Find(x => x.IsShow());
    }

    public static string GetDataName() {
        Data d = GetData();
        // An id of 0 or less marks that empty default, which gives string.Empty instead of its
        // null name.
        return d.id <= 0 ? string.Empty : d.name;
    }

    public void LoadFromJSON(string iJsonString)
	{
		if (sInstance == null)
		{
			sInstance = new RoomBackImageData();
		}

	    if (sInstance.mList == null)
	    {
			sInstance.mList = new List<Data>();
	    }

		JSONObject jsonObject = new JSONObject(iJsonString);
	    // Clearing first makes this a full replacement; LoadLocalData does not clear and appends
	    // to any entries already held.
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
			sInstance = new RoomBackImageData();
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

        d.show_flg = int.Parse(j.GetField("show_flg").ToString());

        d.name = j.GetField("name").ToString().Replace("\"", string.Empty);

        d.start_date = Util.JSONObjectToDateTime(j.GetField("start_date"));

        d.end_date = Util.JSONObjectToDateTime(j.GetField("end_date"));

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
