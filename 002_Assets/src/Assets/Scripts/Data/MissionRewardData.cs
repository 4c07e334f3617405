/*
 * Holds the mission reward master table as a process-wide singleton list of Data rows.
 * LoadFromJSON parses a JSON array into the list and then writes the raw text to local storage
 * under FILE_NAME. LoadLocalData later rebuilds the list from that stored copy without saving
 * again. The static lookups read the singleton, so GetInstance or one of the load methods must run
 * before Length, Get or GetByRewardId.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class MissionRewardData : IMasterData
{
	public const string FILE_NAME = "MissionReward";
	private static MissionRewardData sInstance;

	public struct Data {
		public int id;
		public int reward_id;
		public int num;
		public int item_category;
		public int amount;
	}

	private List<Data> mList = new List<Data>();
	
	public static int Length
	{
		get { return sInstance.mList.Count; }
	}
	
	public static MissionRewardData GetInstance()
	{
		if(sInstance == null)
		{
			sInstance = new MissionRewardData();
			
			Debug.Log("Instance is Null " + sInstance);
		}
		return sInstance;
	}
	
	/// <summary>
	/// Fills the static singleton, not necessarily the object it is called on, and replaces all its
	/// rows. Parsing happens before the save, so a value that int.Parse rejects throws before
	/// anything is written.
	/// </summary>
	public void LoadFromJSON( string iJsonString )
	{
		if(sInstance == null)
		{
			sInstance = new MissionRewardData();
		}

		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}

		// JSONクラスに変換
		JSONObject	json = new JSONObject(iJsonString);
		sInstance.mList.Clear();
		for(int i = 0; i < json.Count; i++)
		{
			sInstance.mList.Add(ParseJsonToData(json[i]));
		}
		
		byte[] data = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(data, FILE_NAME);
	}
	
	//キャッシュからデータ読み込み
	public void LoadLocalData()
	{
		if(sInstance == null)
		{
			sInstance = new MissionRewardData();
		}
		
		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}

		string json_string = AssetManager.LoadLocalMasterData(FILE_NAME);
		
		// JSONクラスに変換
		JSONObject	json = new JSONObject(json_string);
		sInstance.mList.Clear();
		for(int i = 0; i < json.Count; i++)
		{
			Data d = ParseJsonToData(json[i]);
			sInstance.mList.Add(d);
		}
	}

	private static Data ParseJsonToData(JSONObject j) {
		return new Data
		{
			id = int.Parse(j.GetField("id").ToString()),
			reward_id = int.Parse(j.GetField("reward_id").ToString()),
			num = int.Parse(j.GetField("num").ToString()),
			item_category = int.Parse(j.GetField("item_category").ToString()),
			amount = int.Parse(j.GetField("amount").ToString()),
		};
	}

	//--------------------------------------------------------------
	//　idからデータを持ってくる

	public static Data Get( int id )
	{
		// With no match, the all-zero default Data is returned. The loop runs backward and never
		// breaks, so the lowest-index match wins: for ids [5, 7, 5], Get(5) takes index 2 first
		// and then index 0.
		Data data = new Data();
		
		for (int i = Length; i-- > 0; ) 
		{
			if ( sInstance.mList[i].id == id) 
			{
				data = sInstance.mList[i];
			}
		}

		return data;
	}

	//--------------------------------------------------------------
	//　idからデータを持ってくる

	public static Data GetByRewardId( int id )
	{
		Data data = new Data();
		
		for (int i = Length; i-- > 0; ) 
		{
			if ( sInstance.mList[i].reward_id == id) 
			{
				data = sInstance.mList[i];
			}
		}

		return data;
	}

	public string GetName() { return FILE_NAME; }

	public void Delete()
	{
		if(mList != null)
		{
			mList.Clear();
		}
	}

}
