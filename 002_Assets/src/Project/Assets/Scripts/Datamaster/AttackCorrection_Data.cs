/*
 * Keeps the attack correction master table, whose rows give a rate multiplier per attack_type and
 * move_type pair. The table lives in a singleton that is reachable only through GetInstance,
 * because the constructor is private. LoadFromJSON and LoadLocalData each clear the list and
 * refill it from a JSON array. The first also saves the raw string under FILE_NAME for the second
 * to read back. Lookups go by attack type, by type pair, or by list index.
 */
#pragma warning disable 0219 //宣言しているけど使用されないことの警告
#pragma warning disable 0168 //例外変数が宣言されているが使用されない

using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Globalization;

/// <summary>
/// 攻撃補正
/// </summary>
public class AttackCorrectionData : IMasterData {
	public const string FILE_NAME = "AttackCorrection";
        
	public struct Data
	{
		public int id;            // int       0; id	// 主キー
		public int attack_type;   // int       1; attack_type	// 0:無し 1:目的地方向攻撃 自分から見て対象が前に居た場合は弾丸発射、後ろに居た場合は近接
		public int move_type;     // int       2; move_type	//1:直進 2:ゆれ動く
		public float rate;         // float     3; rate	//倍率
	};

	/// <summary>
	/// singleton用static
	/// </summary>
	private static AttackCorrectionData sInstance;
	/// <summary>
	/// master data格納のList
	/// </summary>
	private List<Data> mList = new List<Data>();
	/// <summary>
	/// constructor
	/// </summary>
	private AttackCorrectionData()
	{
		Debug.Log("Caution Please do not New");
	}

	/// <summary>
	/// dataの長さ
	/// </summary>
	public int Length
	{
		get { return mList.Count; }
	}
	/// <summary>
	/// singleton生成
	/// </summary>
	public static AttackCorrectionData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new AttackCorrectionData();
			Debug.Log("Instance is Null " + sInstance);
		}
		return sInstance;
	}
	/// <summary>
	/// attack_typeで指定したdataを返す
	/// </summary>
	/// <param name="attack_type"></param>
	public List<Data> GetData(int attack_type) {

		// Returns all rows of the attack type in list order, or an empty list when none match.
		List<Data> ret_value = mList.Where(x => x.attack_type == attack_type).ToList<Data>();

		return ret_value;
	}
	/// <summary>
	/// attack_type move_type で指定したdataを返す
	/// </summary>
	/// <param name="attack_type"></param>
	public Data GetData(int attack_type,int move_type) {

		var query = mList.Where(x => attack_type == x.attack_type && move_type == x.move_type);
		
		// A row comes back only when exactly one row matches. Both no match and duplicate pairs
		// give a default Data with id 0 and rate 0. For example, two rows for attack_type 1 and
		// move_type 2 return rate 0, not either row's rate.
		if (query.Count() == 1){
			return query.First();
		}
		
		return new Data();
    }
	//------------------------------
	/// <summary>
	/// リスト位置で指定したdataを返す
	/// </summary>
	/// <param name="index"></param>
	public Data GetDataAtIndex(int index) {
		// A negative or too-large index returns a default Data instead of throwing. Callers cannot
		// tell this apart from a real row of zeros.
		if (index < 0)
		{
			return new Data();
		}
		if (mList.Count <= index )
		{
			return new Data();
		}
			
		return mList[index];
    }
	//------------------------------
    /// <summary>
    /// attack_typeのCSVの中(List)からユニークな(重複しない)attack_typeのみ取り出す
    /// </summary>
	public List<int> GetAttackTypeList()
	{
		// Rows are sorted by attack_type before duplicates are dropped, so types 2, 0, 2, 1 give
		// 0, 1, 2.
		IEnumerable<int> query =
			from x in mList.OrderBy(x => x.attack_type)
			select x.attack_type;

		return query.Distinct().ToList();
    }

	/// <summary>
	/// JSON形式の文字列からデータを展開
	/// </summary>
	/// <param name="iJsonString"></param>
	public void LoadFromJSON(string iJsonString)
	{
		if (this.mList == null) {
			this.mList = new List<Data>();
		}
		JSONObject lJsonStrings = new JSONObject(iJsonString);
		mList.Clear();
		int lCount = lJsonStrings.Count();
		for (int i = 0; i < lCount; i++)
		{
			Data lData = this.ParseJsonToData(lJsonStrings[i]);
			mList.Add(lData);
		}
		// The unparsed string is saved so that LoadLocalData can rebuild the same list from local
		// storage.
		byte[] lSaveData = Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(lSaveData, FILE_NAME);
	}
	public void LoadLocalData(){
		if(this.mList == null) {
			this.mList = new List<Data>();
		}
		string lLocalData = AssetManager.LoadLocalMasterData(FILE_NAME);
		JSONObject lJsonStrings = new JSONObject(lLocalData);
		mList.Clear();
		int lCount = lJsonStrings.Count();
		for (int i = 0; i < lCount; i++){
			Data lData = this.ParseJsonToData(lJsonStrings[i]);
			mList.Add(lData);
		}
	}

	/// <summary>
	/// JSONからデータ生成
	/// </summary>
	/// <param name="j"></param>
	/// <returns></returns>
	private Data ParseJsonToData(JSONObject j) {
		// The rate uses the invariant culture, so "1.5" parses the same whatever the device
		// locale.
		Data ret_value = new Data {
			id = int.Parse(j.GetField("id").ToString()),
			attack_type = int.Parse(j.GetField("attack_type").ToString()),
			move_type = int.Parse(j.GetField("move_type").ToString()),
			rate = float.Parse(j.GetField("rate").ToString(), CultureInfo.InvariantCulture)              
		};
		return ret_value;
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
		// Clears only the rows; sInstance stays, so GetInstance keeps returning this emptied
		// object.
		if (this.mList != null)
		{
			this.mList.Clear();
		}
    }
}
