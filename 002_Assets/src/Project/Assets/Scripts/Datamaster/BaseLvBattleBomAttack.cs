/*
 * Holds the BaseLvBattleBomAttack level table as a list of level, next_exp, attack and charge_time
 * rows behind a lazily created singleton. Loading from JSON replaces the list and saves the raw
 * text under FILE_NAME, and LoadLocalData rebuilds the list from that saved copy. Get looks up a
 * row by its level value.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class BaseLvBattleBomAttack : IMasterData
{
	public const string FILE_NAME = "BaseLvBattleBomAttack";
	public struct Data{
		public int	level;
		public int	next_exp;
		public int	attack;
		public int	charge_time; //チャージ時間
	}
	private static BaseLvBattleBomAttack sInstance;
	private List<Data> mList;

	public BaseLvBattleBomAttack(){
    }
	public static int Length{
		get { return sInstance.mList.Count; }
	}
	public static BaseLvBattleBomAttack GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new BaseLvBattleBomAttack();
			Debug.Log("Instance is Null " + sInstance);
		}
		return sInstance;
	}
	public void LoadFromJSON(string iJsonString){
		if (sInstance == null)
		{
			sInstance = new BaseLvBattleBomAttack();
		}
		if(sInstance.mList == null){
			sInstance.mList = new List<Data>();
		}
		JSONObject lJsonStrings = new JSONObject(iJsonString);

		// Cleared before parsing so a reload replaces rows instead of appending to them.
		sInstance.mList.Clear();
		int lCount = lJsonStrings.Count();
		for(int i = 0;  i < lCount; i++){
			sInstance.mList.Add(BaseLvBattleBomAttack.ParseJsonToData(lJsonStrings[i]));
		}
		byte[] lSaveData = Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(lSaveData, FILE_NAME);
	}
	public void LoadLocalData(){
		if(sInstance == null){
			sInstance = new BaseLvBattleBomAttack();
		}
		if(sInstance.mList == null){
			sInstance.mList = new List<Data>();
		}
		string lLocalData = AssetManager.LoadLocalMasterData(FILE_NAME);
		sInstance.mList.Clear();
		JSONObject lJsonStrings = new JSONObject(lLocalData);
		int lCount = lJsonStrings.Count();
		for (int i = 0; i < lCount; i++){
			Data lData = BaseLvBattleBomAttack.ParseJsonToData(lJsonStrings[i]);
			sInstance.mList.Add(lData);
		}
	}
	private static Data ParseJsonToData(JSONObject j) {
		Data ret_value = new Data {
			level            = int.Parse(j.GetField("level").ToString()),
			next_exp         = int.Parse(j.GetField("next_exp").ToString()),
			attack           = int.Parse(j.GetField("attack").ToString()),
			charge_time      = int.Parse(j.GetField("charge_time").ToString())
		};
		return ret_value;
	}
	public static Data Get(int id) {
		Data data;
		data = new Data();
		// Scans from the end and keeps overwriting, so with duplicate levels the earliest row
		// wins: with levels [1, 2, 2] and id 2 it returns index 1. No match gives an all-zero row.
		for(int i =  Length - 1; i >= 0; i--) {
			if (sInstance.mList[i].level == id){
				data = sInstance.mList[i];
			}
		}
		return data;
	}
	public string GetName()
	{
		return FILE_NAME;
	}
	/// <summary>
	/// singleton削除
	/// </summary>
	public void Delete()
	{
		// Clears the rows, after which Length reads 0 and Get returns an all-zero row.
		if (this.mList != null)
		{
			this.mList.Clear();
		}
    }
};
