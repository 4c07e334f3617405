/*
 * Holds the pocket money reward table, one reward row (item_type, amount) per money_lv, in a
 * lazily created singleton list. LoadFromJSON fills the list from server JSON and saves the raw
 * text locally, and LoadLocalData refills it from that saved copy. GetData looks up the reward for
 * a pocket money level.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RoomPocketMoneyRewardData : IMasterData
{
	public const string FILE_NAME = "RoomPocketMoneyReward";

	public struct Data
	{
		public int id;
		public int item_type;
		public int amount;
		public int money_lv;
	}

	private static RoomPocketMoneyRewardData sInstance;

	private List<Data> mList;

	public static int Length
	{
		get { return GetInstance().mList.Count; }
	}

	public static RoomPocketMoneyRewardData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new RoomPocketMoneyRewardData();
            sInstance.mList = new List<Data>();
            Debug.Log("Instance is Null " + sInstance);
		}
		
		return sInstance;
	}

    /// <summary>
    /// List.Find returns the first row with that money_lv, or a default Data with every field 0
    /// when none matches. sInstance must already exist.
    /// </summary>
    public static Data GetData(int lv)
    {
        return sInstance.mList.Find(x => x.money_lv == lv);
    }

    public void LoadFromJSON(string iJsonString)
    {
        if (sInstance == null)
        {
            sInstance = new RoomPocketMoneyRewardData();
        }

        if (sInstance.mList == null)
        {
            sInstance.mList = new List<Data>();
        }

        JSONObject jsonObject = new JSONObject(iJsonString);
        // Clearing first makes a server load replace the table, whereas LoadLocalData appends.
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
			sInstance = new RoomPocketMoneyRewardData();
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
        d.item_type = int.Parse(j.GetField("item_type").ToString());
        d.amount = int.Parse(j.GetField("amount").ToString());

        d.money_lv = int.Parse(j.GetField("money_lv").ToString());
        return d;
    }

    public string GetName()
    {
        return FILE_NAME;
    }

    /// <summary>
    /// Clears this object's list. The static lookups read sInstance's list, so they see the change
    /// only when Delete is called on that instance.
    /// </summary>
    public void Delete()
    {
        if (mList != null)
            mList.Clear();
    }
}
