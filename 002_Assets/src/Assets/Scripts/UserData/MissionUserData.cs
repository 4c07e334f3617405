/*
 * Keeps the player's per-mission progress as a singleton list of Data rows keyed by type, no and
 * daily_flag. LoadFromJSON reads the mission_list array and sends each entry through
 * ParseJsonToData. That method updates the row with the same key or appends a new one. Unlike the
 * master tables, nothing here is written to local storage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MissionUserData
{
	public struct Data {
		public int type;
		public int no;
		public int status;
		public int daily_flag;

		public void ParseJsonToData (JSONObject j) {
			type = j.GetFieldAsInt("type");
			no = j.GetFieldAsInt("no");
			status = j.GetFieldAsInt("status");
			daily_flag = j.GetFieldAsInt("daily_flag");
		}
	}

	public	enum	eStatus
	{
		NotAchieved,    // = 0.未達成（ミッションの条件を満たしていない）
		Achieved,       // = 1.条件達成（条件は満たしているが報酬は受け取っていない）
		Received,       // = 2.報酬受取（条件達成済みで報酬受け取り済み）
	};

	private static MissionUserData		sInstance;
	private List<Data> mList = new List<Data>();
	
	//--------------------------------------------------------------
	//	INTデータを関する

	public static int Length
	{
		get { return sInstance.mList.Count; }
	}

	//--------------------------------------------------------------
	//	インスタンスを持ってくる
	
	public static MissionUserData GetInstance()
	{
		if(sInstance == null)
		{
			sInstance = new MissionUserData();
			
			Debug.Log("Instance is Null " + sInstance);
		}
		return sInstance;
	}

	//--------------------------------------------------------------
	//	リストを返す
	
	public static List<Data> GetAll()
	{
		// Returns the live internal list, so changes the caller makes to it alter the stored
		// progress.
		return GetInstance().mList;
	}

	//--------------------------------------------------------------
	//　Type からデータを持ってくる
	public static Data GetByType (MissionTypeData.eMissionType type) {
		return GetByType((int)type);
	}

	public static Data GetByType(int type) {
		// List.Find returns default(Data) when nothing matches, which reads as status 0,
		// NotAchieved. Only the first match is returned, even if several rows share the type.
		return GetInstance().mList.Find(x => x.type == type);
	}

	public static Data GetByTypeNo(int type, int no)
	{
		return GetInstance().mList.Find(x => x.type == type && x.no == no);
	}

	public static Data GetByTypeNo(int type, int no, int daily_flag)
	{
		return GetInstance().mList.Find(x => x.type == type && x.no == no && x.daily_flag == daily_flag);
	}

	//--------------------------------------------------------------
	//　Type  からデータを全部持ってくる
	
	public static List<Data> GetAllByType(int type)
	{
		return GetInstance().mList.FindAll(x => x.type == type);
	}

	public static void Remove(int type, int no, int daily_flag)
	{
		// Uses sInstance directly, so an instance must already exist. List.Remove drops the first
		// row that is equal field by field to the one found.
		Data data = sInstance.mList.Find (x => x.type == type && x.no == no && x.daily_flag == daily_flag);	

		sInstance.mList.Remove (data);
	}

	public void LoadFromJSON( string iJsonString )
	{
		if(sInstance == null)
		{
			sInstance = new MissionUserData();
		}
		
		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		
		// JSONクラスに変換
		JSONObject	json = new JSONObject(iJsonString);
		JSONObject	mission_list = json.GetField("mission_list");
		// Clearing before the loop makes this a full replace. Duplicate keys within one payload
		// collapse into a single row holding the later entry's values.
		sInstance.mList.Clear();

		for(int i = 0; i < mission_list.Count; i++)
		{
			sInstance.ParseJsonToData (mission_list[i]);
		}	
	}
	
	public void ParseJsonToData(JSONObject j) {
		int type = j.GetFieldAsInt("type");
		int no = j.GetFieldAsInt("no");
		int daily_flag = j.GetFieldAsInt("daily_flag");

		int index =	sInstance.mList.FindIndex(x => x.type == type && x.no == no && x.daily_flag == daily_flag);
		
		if( index != -1)
		{
			// The list indexer returns a copy of the struct, so the updated copy has to be written
			// back or the change is lost.
			Data current = sInstance.mList[index];
			current.ParseJsonToData (j);
			sInstance.mList[index] = current;
		}
		else
		{
			Data d = new Data();
			d.ParseJsonToData (j);
			sInstance.mList.Add(d);
		}

	}
}
