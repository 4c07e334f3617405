/*
 * Holds the mission unit master table as a singleton list whose rows wrap MissionDataBase.Data and
 * expose its fields read-only. LoadFromJSON parses a JSON array into the static instance and saves
 * the raw text under FILE_NAME. LoadLocalData rebuilds the list from that saved text. GetAll, Get
 * and GetByType read the singleton, so a load or GetInstance must come first.
 */
using System.Collections.Generic;
using System;
using System.Text;

using UnityEngine;

public class MissionUnitData : IMasterData
{
	public const string FILE_NAME = "MissionUnitList";
	private static MissionUnitData sInstance;

	public struct Data {
		public MissionDataBase.Data data;
		public int id {
			get { return data.id; }
		}
		
		public int type {
			get { return data.type; }
		}

		public int no {
			get { return data.no; }
		}

		public int daily_flag {
			get { return data.daily_flag; }
		}

		public int show_flag {
			get { return data.show_flag; }
		}

		public int judge_app_flag {
			get { return data.judge_app_flag; }
		}

		public long amount {
			get { return data.amount; }
		}

		public int reward_id {
			get { return data.reward_id; }
		}

		/// <summary>
		/// Parsing is handed to the wrapped row, so callers build a local Data and call this on it
		/// before adding it to a list.
		/// </summary>
		public void ParseJsonToData(JSONObject j) {
			data.ParseJsonToData(j);
		}
	}

	
	private List<Data> mList = new List<Data>();
	
	public static int Length
	{
		get { return sInstance.mList.Count; }
	}
	
	public static MissionUnitData GetInstance()
	{
		if(sInstance == null)
		{
			sInstance = new MissionUnitData();
			
			Debug.Log("Instance is Null " + sInstance);
		}
		return sInstance;
	}
	
	public void LoadFromJSON( string iJsonString )
	{
		if(sInstance == null)
		{
			sInstance = new MissionUnitData();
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
			// Because d is a local variable, the call below fills it in place before it is copied
			// into the list.
			Data d = new Data();
			d.ParseJsonToData(json[i]);
			sInstance.mList.Add(d);
		}
		
		byte[] data = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(data, FILE_NAME);
	}
	
	//キャッシュからデータ読み込み
	public void LoadLocalData()
	{
		if(sInstance == null)
		{
			sInstance = new MissionUnitData();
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
			Data d = new Data();
			d.ParseJsonToData(json[i]);
			sInstance.mList.Add(d);
		}
	}

	//--------------------------------------------------------------
	//	リストを返す

	public static List<Data> GetAll()
	{
		// Builds a new list in reverse order of the stored rows, so adding to or removing from it
		// leaves the table unchanged.
		List<Data> list = new List<Data>();

		for(int i = Length; i-- >0;)
		{
			list.Add(sInstance.mList[i]);
		}
		return list;
	}
	
	//--------------------------------------------------------------
	//　idからデータを持ってくる

	public static Data Get( int id )
	{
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
	//　Type からデータを持ってくる

	public static List<Data> GetByType( int type )
	{
		// Matches are gathered from the end backward: for stored types [1, 2, 1], GetByType(1)
		// gives the rows at index 2 and then index 0.
		List<Data> list_data = new List<Data>();
		
		for (int i = Length; i-- > 0; ) 
		{
			if ( sInstance.mList[i].type == type) 
			{
				list_data.Add(sInstance.mList[i]);
			}
		}

		return list_data;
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
