/*
 * Stores the per-level cost point size table, where each row has an integer initial size and a
 * float level-up amount. Rows come either from LoadFromJSON, which also caches the raw JSON
 * locally under FILE_NAME, or from LoadLocalData, which parses that cached text. Both loaders work
 * on the static sInstance, and Get and Length read its list afterward.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class BaseLvCostPointSize : IMasterData {

	public struct Data{
		public int level;
		public int next_exp;
		public int cost_point_size_init;
		public float cost_point_size_levelup;
	};
	
	public const string FILE_NAME = "BaseLvCostPointSize";
	private static BaseLvCostPointSize sInstance;
	private List<Data> mList;
	
	/// <summary>
	/// Reads sInstance directly, so it throws until a loader has created the list; GetInstance
	/// alone leaves mList null.
	/// </summary>
	public static int Length {
		get
		{
			return sInstance.mList.Count;
		}
	}
	
	public BaseLvCostPointSize(){}
	
	public static BaseLvCostPointSize GetInstance()
	{
		if (sInstance == null){
			sInstance = new BaseLvCostPointSize();
			Debug.Log("Instance is Null " + sInstance);
		}
		return sInstance;
	}
	
	public void LoadFromJSON(string iJsonString)
	{
		if (sInstance == null)
		{
			sInstance = new BaseLvCostPointSize();
		}
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		
		JSONObject jsonObj = new JSONObject(iJsonString);
		sInstance.mList.Clear ();
		
		for(int i = 0; i < jsonObj.Count(); i++){
			sInstance.mList.Add(ParseJsonToData(jsonObj[i]));
		}
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
	}
	
	public void LoadLocalData()
	{
		if (sInstance == null)
		{
			sInstance = new BaseLvCostPointSize();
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
		data.level = int.Parse(j.GetField("level").ToString());
		data.next_exp = int.Parse(j.GetField("next_exp").ToString());
		data.cost_point_size_init = int.Parse(j.GetField("cost_point_size_init").ToString());
		// InvariantCulture makes text like "1.5" parse as 1.5 even on devices whose locale uses a
		// comma as the decimal separator.
		data.cost_point_size_levelup = float.Parse(j.GetField("cost_point_size_levelup").ToString(), System.Globalization.CultureInfo.InvariantCulture);
		return data;
	}	
	/// <summary>
	/// The result is the earliest row with a matching level, because the loop runs backward and the
	/// last assignment wins. For a missing level it returns zeros for both ints and 0f for the
	/// float.
	/// </summary>
	public static Data Get(int id){
		Data data = new Data();
		for(int i=Length-1;i>=0;i--){
			if(sInstance.mList[i].level == id)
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

	
	/// <summary>
	/// Empties the rows of the instance it is called on; a later load refills them.
	/// </summary>
	public void Delete()
	{
		if (mList != null)
		{
			mList.Clear();
		}
	}

	
}
