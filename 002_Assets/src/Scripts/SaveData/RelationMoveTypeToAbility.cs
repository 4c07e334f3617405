/*
 * Maps move types to ability ids from a master JSON array. Loading and lookup work on the list of
 * the object they are called on, so callers share the table only through GetInstance().
 * LoadFromJSON replaces the list and saves the raw string under FILE_NAME. LoadLocalData appends
 * the saved copy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// RelationMoveTypeToAbility.
/// </summary>
public class RelationMoveTypeToAbility : IMasterData {
	public const string FILE_NAME = "RelationMoveTypeToAbility";
	
	private static RelationMoveTypeToAbility sInstance = null;
	/// <summary>
	/// Allocated with the object, so Length is 0 and GetData returns a zeroed row until a load
	/// runs.
	/// </summary>
	private List<Data> mList = new List<Data>();

	public struct Data
	{
		public int id;
		public int move_type;
		public int ability_id;
	}

	public RelationMoveTypeToAbility()
	{
	}

	// Masterの中のデータ数
	public int Length{
		get {
			return mList.Count;
		}
	}

	public static RelationMoveTypeToAbility GetInstance()
	{
		if (sInstance == null) {
			sInstance = new RelationMoveTypeToAbility ();
			Debug.Log ("Instance is Null " + sInstance);
		} 
		return sInstance;
	}

	/// <summary>
	/// Returns the first row in list order with that move_type, or a zeroed Data (ability_id 0)
	/// when there is none. Count() walks the whole filter, and First() then walks it again from the
	/// start.
	/// </summary>
	public RelationMoveTypeToAbility.Data GetData(int move_type)
	{
		IEnumerable<Data> enumerable =
			from x in mList
			where x.move_type == move_type
				select x;
		if (0 < enumerable.Count()) {
			return enumerable.First();
		} else {
			return new RelationMoveTypeToAbility.Data ();
		}
	}

	public void LoadFromJSON(string iJsonString)
	{
		if (mList == null) {
			mList = new List<Data>();
		}
		
		JSONObject json = new JSONObject(iJsonString);
		
		mList.Clear();

		for (int i = 0, iNum = json.Count(); i < iNum; ++i) {
			Data data = ParseJsonToData(json[i]);
			mList.Add(data);
		}
		
		byte[] bBinary = Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData( bBinary, FILE_NAME );
	}

	/// <summary>
	/// Saved rows are appended without clearing, so the rows already in the list stay.
	/// </summary>
	public void LoadLocalData()
	{
		if (mList == null) {
			mList = new List<Data>();
		}
		
		string s = AssetManager.LoadLocalMasterData( FILE_NAME );
		JSONObject json = new JSONObject(s);
		
		for (int i = 0, iNum = json.Count(); i < iNum; ++i) {
			Data data = ParseJsonToData(json[i]);
			mList.Add(data);
		}
	}
	
	/// <summary>
	/// A row that lacks id, move_type or ability_id, or holds non-integer text there, makes
	/// int.Parse throw.
	/// </summary>
	private Data ParseJsonToData(JSONObject j) 
	{
		Data data = new Data {
			id = int.Parse(j.GetField("id").ToString()),
			move_type = int.Parse(j.GetField("move_type").ToString()),
			ability_id = int.Parse(j.GetField("ability_id").ToString()),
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
