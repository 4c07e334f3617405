/*
 * Holds, as one shared singleton list, the coins needed at each level, grouped by need_lvup_id.
 * The list is filled from a JSON array, which is also saved locally under FILE_NAME, or from that
 * saved copy. GetNextExp returns the coin amount for a table id and a level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// レベルアップに必要なコインのデータ
/// </summary>
public class NeedLvUpData : IMasterData {
	public const string FILE_NAME = "NeedLvUpData";
	
	private static NeedLvUpData sInstance = null;
	/// <summary>
	/// Null until a load runs. Length and GetNextExp read it through sInstance directly, so a load
	/// must come first.
	/// </summary>
	private List<Data> mList;

	public struct Data
	{
		public int need_lvup_id;
		public int level;
		public int need_lvup_coin;
	}

	public NeedLvUpData()
	{
	}

	// Masterの中のデータ数
	public static int Length{
		get {
			return sInstance.mList.Count;
		}
	}

	public static NeedLvUpData GetInstance()
	{
		if (sInstance == null) {
			sInstance = new NeedLvUpData ();
			Debug.Log ("Instance is Null " + sInstance);
		} 
		return sInstance;
	}

	/// <summary>
	/// There is no break, so the backward scan keeps overwriting and the match nearest the start of
	/// the list wins. Rows (1,5,300) then (1,5,350) give 300. The result is 0 when no row has both
	/// the id and the level.
	/// </summary>
	public static int GetNextExp(int exp_table_id, int level)
	{
		int nextExp = 0;
		
		for (int i = sInstance.mList.Count - 1; 0 <= i; i--) {
			if (sInstance.mList[i].need_lvup_id == exp_table_id) {
				if (sInstance.mList[i].level == level) {
					nextExp = sInstance.mList[i].need_lvup_coin;
				}
			}
		}

		return nextExp;
	}

	/// <summary>
	/// Works on sInstance, whichever object it is called on. It clears the list before parsing,
	/// then saves the raw string as UTF-8.
	/// </summary>
	public void LoadFromJSON(string iJsonString)
	{
		if (sInstance == null) {
			sInstance = new NeedLvUpData();
		}

		if (sInstance.mList == null) {
			sInstance.mList = new List<Data>();
		}
		
		JSONObject json = new JSONObject(iJsonString);
		
		sInstance.mList.Clear();

		for (int i = 0, iNum = json.Count(); i < iNum; ++i) {
			sInstance.mList.Add(sInstance.ParseJsonToData(json[i]));
		}

		byte[] bBinary = Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData( bBinary, FILE_NAME );
	}

	public void LoadLocalData()
	{
		if (sInstance == null) {
			sInstance = new NeedLvUpData();
		}
		
		if (sInstance.mList == null) {
			sInstance.mList = new List<Data>();
		}
		
		string s = AssetManager.LoadLocalMasterData( FILE_NAME );
		JSONObject json = new JSONObject(s);
		
		// Clearing first means repeated local loads do not duplicate rows.
		sInstance.mList.Clear();
		for (int i = 0, iNum = json.Count(); i < iNum; ++i) {
			Data data = ParseJsonToData(json[i]);
			sInstance.mList.Add(data);
		}
	}
	
	/// <summary>
	/// The level comes from the JSON key lv.
	/// </summary>
	private Data ParseJsonToData(JSONObject j) 
	{
		Data data = new Data {
			level = int.Parse(j.GetField("lv").ToString()),
			need_lvup_id = int.Parse(j.GetField("need_lvup_id").ToString()),
			need_lvup_coin = int.Parse(j.GetField("need_lvup_coin").ToString()),
		};
		return data;
	}

	public string GetName() { return FILE_NAME; }
	
	/// <summary>
	/// 解放用
	/// </summary>
	public void Delete()
	{
		if (mList != null) {
			mList.Clear();
		}
	}
}
