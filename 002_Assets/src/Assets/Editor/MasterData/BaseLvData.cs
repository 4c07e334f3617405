/*
 * Holds a singleton list of base-level master records parsed from JSON, each with a numeric id, a
 * name and an info text. LoadFromJSON replaces the list from a given string and caches that string
 * locally through AssetManager, while LoadLocalData rebuilds the list from that cache. Get and
 * Length read the shared static instance without creating it, so one of the loads has to run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class BaseLvData : IMasterData {

    public enum Kind
    {
        BattleBomAttackUp = 1,
        BattleBomRangeUp,
        BattleBomChargeSpeedUp,
        BaseHPUp,
        SortieChargeSpeedUp,
        BCPChargeSpeedUp,
        BCPMaxUp,
    }

    public struct Data
	{
		public int id;
		
		public string name;
		public string info;
	};
	
	public const string FILE_NAME = "BaseLvData";
	private static BaseLvData sInstance;
	private List<Data> mList;
	
	public static int Length {
		get
		{
			return sInstance.mList.Count;
		}
	}
	
	public BaseLvData(){}
	
	public static BaseLvData GetInstance()
	{
		if (sInstance == null){
			sInstance = new BaseLvData();
			Debug.Log("Instance is Null " + sInstance);
		}
		return sInstance;
	}
	
	public void LoadFromJSON(string iJsonString)
	{
		if (sInstance == null)
		{
			sInstance = new BaseLvData();
		}
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		
		JSONObject jsonObj = new JSONObject(iJsonString);
		// Clearing before parsing makes each load a full replacement rather than a merge.
		sInstance.mList.Clear ();
		
		for(int i = 0; i < jsonObj.Count(); i++){
			sInstance.mList.Add(ParseJsonToData(jsonObj[i]));
		}
		// The raw string is saved only after every entry has parsed, so a parse exception leaves
		// the cached file as it was.
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
	}	
	
	public void LoadLocalData()
	{
		if (sInstance == null)
		{
			sInstance = new BaseLvData();
		}
		
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		string jsonString = AssetManager.LoadLocalMasterData(FILE_NAME);
		
		JSONObject jsonObj = new JSONObject(jsonString);
		sInstance.mList.Clear ();
		for(int i = 0; i < jsonObj.Count(); i++){
			Data setData = ParseJsonToData(jsonObj[i]);
			mList.Add(setData);
		}
	}

	private static Data ParseJsonToData(JSONObject j)
	{
		Data data = new Data();
		data.id = int.Parse(j.GetField("id").ToString());
		// GetField(...).ToString() yields JSON text, so string quotes are stripped here, and for
		// info the escaped \n sequences become real line breaks.
		data.name = j.GetField("name").ToString().Replace("\"",string.Empty);
		data.info = j.GetField("info").ToString().Replace("\"",string.Empty).Replace("\\n", "\n");
		return data;
	}	
	public static Data Get(int id){
		Data data = new Data();
		// Scanning backwards and overwriting on each match leaves the earliest matching entry;
		// with no match the default Data (id 0, null strings) is returned.
		for(int i=Length-1;i>=0;i--){
			if(sInstance.mList[i].id == id)
			{
				data= sInstance.mList[i];
			}
		}
		return data;
	}
	
	

	public string GetName()
	{
		return FILE_NAME;
	}	
	
	public void Delete()
	{
		if (mList != null)
		{
			mList.Clear();
		}
	}	
}
