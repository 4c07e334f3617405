/*
 * Keeps emblem part rows, each an id, a parts_id and a text, in one shared singleton list and
 * finds them by id or by parts_id. LoadFromJSON replaces the list and saves the raw string under
 * FILE_NAME. LoadLocalData reads that copy back and appends it to the current list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// EmblemPartsData
/// </summary>
public class EmblemPartsData : IMasterData {
	public const string FILE_NAME = "EmblemPartsData";
	
	private static EmblemPartsData sInstance = null;
	/// <summary>
	/// The list is allocated with the instance, so before any load Length is 0 and the lookups
	/// return defaults.
	/// </summary>
	private List<Data> mList = new List<Data>();
	
	public struct Data
	{
		public int id;
		public int parts_id;
		public string text;
	}
	
	public EmblemPartsData()
	{
	}
	
	// ミッション_エンブレムのデータ数
	public static int Length{
		get {
			return GetInstance ().mList.Count;
		}
	}
	
	public static EmblemPartsData GetInstance()
	{
		if (sInstance == null) {
			sInstance = new EmblemPartsData ();
			Debug.Log ("Instance is Null " + sInstance);
		} 
		return sInstance;
	}

	public static EmblemPartsData.Data Get(int id)
	{
		EmblemPartsData.Data data = new EmblemPartsData.Data ();
		
		for (int i = EmblemPartsData.Length - 1; 0 <= i; i--) {
			if (sInstance.mList[i].id == id) {
				data = sInstance.mList[i];
				break;
			}
		}
		
		return data;
	}
	
	/// <summary>
	/// The backward scan exits early, so the last row in list order with that parts_id is returned.
	/// When none matches, the result is a default Data whose text is null.
	/// </summary>
	public static EmblemPartsData.Data GetByPartsId(int parts_id)
	{
		EmblemPartsData.Data data = new EmblemPartsData.Data ();
		
		for (int i = EmblemPartsData.Length - 1; 0 <= i; i--) {
			if (sInstance.mList[i].parts_id == parts_id) {
				data = sInstance.mList[i];
				break;
			}
		}
		
		return data;
	}
	
	/// <summary>
	/// This loader acts on sInstance, not on this object, and replaces the list before adding the
	/// parsed rows.
	/// </summary>
	public void LoadFromJSON(string iJsonString)
	{
		if (sInstance == null) {
			sInstance = new EmblemPartsData();
		}
		
		if (sInstance.mList == null) {
			sInstance.mList = new List<EmblemPartsData.Data>();
		}
		
		JSONObject json = new JSONObject(iJsonString);
		
		sInstance.mList.Clear();
		
		for (int i = 0, iNum = json.Count(); i < iNum; ++i) {
			sInstance.mList.Add(sInstance.ParseJsonToData(json[i]));
		}
		
		byte[] bBinary = Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData (bBinary, FILE_NAME);
	}
	
	public void LoadLocalData()
	{
		if (sInstance == null) {
			sInstance = new EmblemPartsData ();
		}
		
		if (sInstance.mList == null) {
			sInstance.mList = new List<EmblemPartsData.Data>();
		}
		
		string s = AssetManager.LoadLocalMasterData (FILE_NAME);
		JSONObject json = new JSONObject (s);
		
		for (int i = 0, iNum = json.Count(); i < iNum; ++i) {
			EmblemPartsData.Data data = sInstance.ParseJsonToData(json[i]);
			sInstance.mList.Add(data);
		}
	}
	
	/// <summary>
	/// Every double quote in the text field's rendered value is removed, both the ones wrapping the
	/// string and any inside it.
	/// </summary>
	private Data ParseJsonToData(JSONObject j) 
	{
		Data data = new Data {
			id = int.Parse (j.GetField ("id").ToString()),
			parts_id = int.Parse (j.GetField ("parts_id").ToString ()),
			text = j.GetField ("text").ToString ().Replace ("\"", string.Empty),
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
