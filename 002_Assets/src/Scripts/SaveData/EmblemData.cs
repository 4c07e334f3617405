/*
 * Keeps emblem master rows as one shared singleton list and looks them up by id, by emblem_id, or
 * by the mission type and number pair. The list is filled either from a JSON array string, which
 * is also saved locally under FILE_NAME, or from that saved copy. Lookups return an all-zero Data
 * when nothing matches. The list starts null, so a load must run before Length or any lookup is
 * used.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// EmblemData
/// </summary>
public class EmblemData : IMasterData {
	public const string FILE_NAME = "EmblemData";

	private static EmblemData sInstance = null;
	/// <summary>
	/// Null until LoadFromJSON or LoadLocalData allocates it, and readers reach it only through
	/// sInstance.
	/// </summary>
	private List<Data> mList;

	public struct Data
	{
		public int id;
		public int emblem_id;
		public int parts_id_1;
		public int parts_id_2;
		public int mission_type;
		public int mission_no;
	}
	
	public EmblemData()
	{
	}
	
	// ミッション_エンブレムのデータ数
	public static int Length{
		get {
			return GetInstance ().mList.Count;
		}
	}
	
	public static EmblemData GetInstance()
	{
		if (sInstance == null) {
			sInstance = new EmblemData ();
			Debug.Log ("Instance is Null " + sInstance);
		} 
		return sInstance;
	}

	/// <summary>
	/// The scan runs from the end and stops at the first hit, so among duplicate ids the row
	/// nearest the end of the list wins. Reading Length first also creates sInstance before it is
	/// indexed.
	/// </summary>
	public static EmblemData.Data Get(int id)
	{
		EmblemData.Data data = new EmblemData.Data ();
		
		for (int i = EmblemData.Length - 1; 0 <= i; i--) {
			if (sInstance.mList[i].id == id) {
				data = sInstance.mList[i];
				break;
			}
		}
		
		return data;
	}
	
	public static EmblemData.Data GetByEmblemId(int emblem_id)
	{
		EmblemData.Data data = new EmblemData.Data ();
		
		for (int i = EmblemData.Length - 1; 0 <= i; i--) {
			if (sInstance.mList[i].emblem_id == emblem_id) {
				data = sInstance.mList[i];
				break;
			}
		}
		
		return data;
	}

	/// <summary>
	/// A row matches only when both values match: type 2 with no 3 finds only a row holding exactly
	/// 2 and 3.
	/// </summary>
	public static EmblemData.Data GetByMissionTypeNo(int type, int no)
	{
		EmblemData.Data data = new EmblemData.Data ();
		
		for (int i = EmblemData.Length - 1; 0 <= i; i--) {
			EmblemData.Data temp = sInstance.mList[i];
			if (temp.mission_type == type) {
				if (sInstance.mList[i].mission_no == no) {
					data = sInstance.mList[i];
					break;
				}
			}
		}
		
		return data;
	}

	/// <summary>
	/// Both loaders work on the static instance, whichever object they are called on. This one
	/// replaces the list with the parsed array, then saves the raw string as UTF-8 so LoadLocalData
	/// can rebuild the same rows later.
	/// </summary>
	public void LoadFromJSON(string iJsonString)
	{
		if (sInstance == null) {
			sInstance = new EmblemData();
		}
		
		if (sInstance.mList == null) {
			sInstance.mList = new List<EmblemData.Data>();
		}
		
		JSONObject json = new JSONObject(iJsonString);
		
		sInstance.mList.Clear();
		
		for (int i = 0, iNum = json.Count(); i < iNum; ++i) {
			sInstance.mList.Add(sInstance.ParseJsonToData(json[i]));
		}
		
		byte[] bBinary = Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData (bBinary, FILE_NAME);
	}
	
	/// <summary>
	/// Stored rows are appended to whatever the shared list already holds.
	/// </summary>
	public void LoadLocalData()
	{
		if (sInstance == null) {
			sInstance = new EmblemData ();
		}
		
		if (sInstance.mList == null) {
			sInstance.mList = new List<EmblemData.Data>();
		}
		
		string s = AssetManager.LoadLocalMasterData (FILE_NAME);
		JSONObject json = new JSONObject (s);
		
		for (int i = 0, iNum = json.Count(); i < iNum; ++i) {
			EmblemData.Data data = sInstance.ParseJsonToData(json[i]);
			sInstance.mList.Add(data);
		}
	}
	
	/// <summary>
	/// Each value goes through its JSON text and int.Parse, so a row with a missing key or
	/// non-integer text throws and ends the load at that row.
	/// </summary>
	private Data ParseJsonToData(JSONObject j) 
	{
		Data data = new Data {
			id = int.Parse (j.GetField ("id").ToString()),
			emblem_id = int.Parse (j.GetField ("emblem_id").ToString ()),
			parts_id_1 = int.Parse (j.GetField ("parts_id_1").ToString ()),
			parts_id_2 = int.Parse (j.GetField ("parts_id_2").ToString ()),
			mission_type = int.Parse (j.GetField ("mission_type").ToString ()),
			mission_no = int.Parse (j.GetField ("mission_no").ToString ()),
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
			mList.Clear ();
		}
	}
}
