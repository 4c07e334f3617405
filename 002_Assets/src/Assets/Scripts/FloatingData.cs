/*
 * Holds the Floating master table as one shared list of records, each with an id, a move_type and
 * a floating_move_type. LoadFromJSON replaces the list from a JSON array and saves the raw text
 * locally under FILE_NAME. LoadLocalData later rebuilds the list from that saved text. GetData and
 * GetDataAtIndex then read the list.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FloatingData : IMasterData
{
	//マスターデータ用の名称を定義
	public const string FILE_NAME = "Floating";
	
	//インスタンスの取得（自身のクラスのインスタンスをStaticで定義している）
	private static FloatingData sInstance = null;

	private List<Data> mList = new List<Data>();

	public struct Data
	{
		public int id;
		public int move_type;
		public int floating_move_type;
	}

	/// <summary>
	/// The constructor is private and only logs a caution, so instances come from GetInstance or
	/// from the load methods.
	/// </summary>
	private FloatingData() {
		Debug.Log("Caution Please do not New");
	}

	public int Length
	{
		get {return GetInstance().mList.Count;}
	}

	/// <summary>
	/// インスタンスを取得
	/// </summary>
	/// <returns>自身のインスタンス</returns>
	public static FloatingData GetInstance ()
	{
		if (sInstance == null)
		{
			sInstance = new FloatingData ();
			Debug.Log ("Instance is Null " + sInstance);
		}
		
		return sInstance;
	}

	/// <summary>
	/// Returns whether any record's move_type equals the argument; it reads this object's list,
	/// which is the shared one when reached through GetInstance.
	/// </summary>
	public bool GetData(int move_type){
		var ret = mList.Any(x => x.move_type == move_type);
		return ret;
	}

	/// <summary>
	/// A negative index or one at or past Count returns a zeroed Data rather than throwing, so a
	/// result with id 0 can also mean "not found".
	/// </summary>
	public Data GetDataAtIndex( int index )
	{
		if( index < 0 )
		{
			return new Data();
		}
		if (mList.Count <= index)
		{
			return new Data();
		}
		return mList[index];
	}

	public void LoadFromJSON (string iJsonString)
	{

		if (sInstance == null)			{sInstance = new FloatingData ();}
		if (sInstance.mList == null)	{sInstance.mList = new List<Data>();}
		
		JSONObject	json	= new JSONObject (iJsonString);
		
		// Clearing first makes a reload replace the table rather than add to it.
		sInstance.mList.Clear ();

		for(int i = 0, imax = json.Count(); i < imax; ++ i) {

			Data data = sInstance.ParseJsonToData(json [i]);
			
			sInstance.mList.Add (data);
		}
		
		// セーブ ------------------------------
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
	}

	public void  LoadLocalData ()
	{
		if (sInstance == null)				{sInstance = new FloatingData ();}
		if (sInstance.mList == null)		{sInstance.mList = new List<Data>();}
		
		// データロード ---------------------------
		string		jsonString	= AssetManager.LoadLocalMasterData(FILE_NAME);
		JSONObject	json		= new JSONObject (jsonString);
		
		// The list is not cleared here, so records are appended to any already held.
		for(int i = 0, imax = json.Count(); i < imax; ++ i)
		{
			Data	dat	= sInstance.ParseJsonToData (json [i]);
			
			sInstance.mList.Add (dat);
		}
	}

	/// <summary>
	/// JSONからデータ取得
	/// </summary>
	/// <returns>DATA型</returns>
	private Data ParseJsonToData (JSONObject j)
	{
		Data	dat					= new Data ();
		// Each field is parsed from its text form; a value that is not an integer makes int.Parse
		// throw.
		dat.id						= int.Parse(j.GetField("id").ToString());
		dat.move_type				= int.Parse(j.GetField("move_type").ToString());
		dat.floating_move_type				= int.Parse(j.GetField("floating_move_type").ToString());

		return dat;
	}

	//追加部分
	//インターフェースの実身をここに記述していく
	
	public string GetName()
	{
		return FILE_NAME;
	}

	//マスターデータ削除
	public void Delete()
	{
		if (mList != null)
		{
			mList.Clear ();
		}
	}
}
