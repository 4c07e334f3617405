/*
 * Keeps a singleton list of background music entries, each with a zero-based id, a bgm_id and a
 * name. The list is filled from a given JSON string or from the local copy that AssetManager
 * caches. GetData looks an entry up by list position and GetByBgmID by bgm_id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class BgmData : IMasterData {
	
	public struct Data{
		public int id;
		public int bgm_id;
		public string name;
	};

	public const string FILE_NAME = "BattleBackGroundMusic";
	private static BgmData sInstance;
	private List<Data> mList = new List<Data>();

	/// <summary>
	/// 背景音楽の数を返す
	/// </summary>
	public static int Length {
		get
		{
			return GetInstance().mList.Count;
		}
	}

	// インスタンスの取得
	public static BgmData GetInstance()
	{
		if (sInstance == null){
			sInstance = new BgmData();
			UnityEngine.Debug.Log("Instance is Null " + sInstance);
		}
		return sInstance;
	}

	/// <summary>
	/// IDからデータを取得する
	/// </summary>
	/// <param name="_id">Identifier.</param>
	public static Data GetData(int _id)
	{
		// The stored id is not consulted: _id is used as a list index, which matches the record
		// only when rows arrive in id order. Past the end, a default Data is returned.
		if(sInstance.mList.Count<= _id)
		{
			return new Data();
		}
		return sInstance.mList[_id];
	}
	
	public static Data GetByBgmID(int _bgm_id)
	{
		// List.Find returns a default Data (id 0, bgm_id 0, null name) when no entry has that
		// bgm_id.
		return sInstance.mList.Find(d => d.bgm_id == _bgm_id);
	}

	

	public void LoadFromJSON(string iJsonString)
	{
		if (sInstance == null)
		{
			sInstance = new BgmData();
		}
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		
		JSONObject jsonObj = new JSONObject(iJsonString);
		sInstance.mList.Clear ();
		
		for(int i = 0; i < jsonObj.Count(); i++){
			Data data = sInstance.ParseJsonToData(jsonObj[i]);
			sInstance.mList.Add(data);
		}

		// The raw JSON is saved as UTF-8 so LoadLocalData can rebuild the list later from the
		// local copy.
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
	}	
	
	public void LoadLocalData()
	{
		if (sInstance == null)
		{
			sInstance = new BgmData();
		}
		
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		string jsonString = AssetManager.LoadLocalMasterData(FILE_NAME);
		
		JSONObject jsonObj = new JSONObject(jsonString);
		for(int i = 0; i < jsonObj.Count(); i++){
			Data setData = sInstance.ParseJsonToData(jsonObj[i]);
			sInstance.mList.Add(setData);
		}
	}

	/// <summary>
	/// JSONから構造体データを作ってくれる
	/// </summary>
	/// <returns>The json to data.</returns>
	/// <param name="j">J.</param>
	Data ParseJsonToData(JSONObject j)
	{
		Data data = new Data();
		// The JSON id is shifted down by one, so id 1 is stored as 0 and lines up with the list
		// positions GetData uses.
		data.id =  int.Parse(j.GetField("id").ToString())-1;
		data.bgm_id =  int.Parse(j.GetField("bgm_id").ToString());
		data.name = j.GetField("name").ToString().ToString().Replace("\"",string.Empty);
		return data;
	}	
	//名前の返却
	public string GetName()
	{
		return FILE_NAME;
	}
	//構造体の削除
	public void Delete()
	{
		if (mList != null)
		{
			mList.Clear();
		}
	}	
}
