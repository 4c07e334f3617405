/*
 * Stores item missions, each being the shared MissionDataBase.Data plus an item category, parsed
 * from a JSON array into the list of a shared singleton. LoadFromJSON parses the JSON and saves
 * the raw text locally under FILE_NAME, and LoadLocalData restores from that copy; both replace
 * the whole list. GetAll, Get and GetByType read the singleton's list. MissionDataBase merges the
 * GetAll and GetByType results with those of the other mission categories.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MissionItemData : IMasterData
{
    public const string FILE_NAME = "MissionItemList";

    private List<Data> mList = new List<Data>();
    private static MissionItemData sInstance;

	//構造体
	public struct Data
	{
		/// <summary>
		/// Holds the shared fields; the read-only properties below forward to it so callers can
		/// skip going through data.
		/// </summary>
		public MissionDataBase.Data data;
		public int				  item_category;

		public int id { get { return this.data.id; } }
		public int type { get { return this.data.type; } }
		public int no { get { return this.data.no; } }
		public int  daily_flag { get { return this.data.daily_flag; } }
		public int show_flag { get { return this.data.show_flag; } }
		public int judge_app_flag { get { return this.data.judge_app_flag; } }
		public long amount { get { return this.data.amount; } }
		public int reward_id { get { return this.data.reward_id; } }

		/// <summary>
		/// Parses the base fields first, then item_category, which uses the same fallback to 0 on
		/// text that does not parse.
		/// </summary>
		public void ParseJsonToData( JSONObject j )
		{
			this.data.ParseJsonToData( j );

			string val_str = j.GetField( "item_category" ).ToString();
			if ( !int.TryParse( val_str, out this.item_category ) )
				this.item_category= 0;
		}
	}

    //プロパティ
    public static int Length
    {
        get
        {
            return sInstance.mList.Count;
        }
    }

    //関数
    public static MissionItemData GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new MissionItemData();
            Debug.Log("Instance is Null " + sInstance);
        }

        return sInstance;
    }

	public void LoadFromJSON(string iJsonString)
	{
		if( sInstance == null ){
			sInstance = new MissionItemData();
		}
		if( sInstance.mList == null ){
			sInstance.mList = new List<Data>();
		}
		JSONObject jsonObject = new JSONObject(iJsonString);
		// Clearing first makes a reload replace the previous records.
		sInstance.mList.Clear();

		int cnt = jsonObject.Count();
		for (int i = 0; i < cnt; ++i)
		{
			Data data = new Data();
			data.ParseJsonToData(jsonObject[i]);
			sInstance.mList.Add(data);
		}

		// json文字列保存
		byte[] binary = Encoding.UTF8.GetBytes( iJsonString );
		AssetManager.SaveLocalMasterData( binary, FILE_NAME );
	}

	public void LoadLocalData()
	{
		if( sInstance == null ){
			sInstance = new MissionItemData();
		}
		if( sInstance.mList == null ){
			sInstance.mList = new List<Data>();
		}
		string txt = AssetManager.LoadLocalMasterData( FILE_NAME );
		JSONObject jsonObject = new JSONObject( txt );
		sInstance.mList.Clear();
		
		int cnt = jsonObject.Count();
		for (int i = 0; i < cnt; ++i)
		{
			Data data = new Data();
			data.ParseJsonToData( jsonObject[i] );
			sInstance.mList.Add( data );
		}
	}

	/// <summary>
	/// 全てのアイテムミッションを取得
	/// </summary>
	public static List<Data> GetAll()
	{
		List<Data> list = new List<Data>();
		// Walks backwards, so the returned list is in reverse load order, and
		// MissionDataBase.GetAll keeps that reversed order inside the Item block.
		for (int index = Length - 1; index >= 0; index--)
		{
			list.Add(sInstance.mList[index]);
		}

		return list;
	}

	/// <summary>
	/// ミッションを取得
	/// </summary>
	/// <param name="id">ミッションのID</param>
	public static Data Get( int id )
	{
		Data data = new Data();
		// There is no break, so every match overwrites data while the loop moves toward index 0.
		// With duplicate ids the earliest entry wins: matches at indices 2 and 5 return index 2.
		// If nothing matches, it returns default Data with every field 0.
		for (int index = Length - 1; index >= 0; index--)
		{
			if (sInstance.mList[index].id == id)
			{
				data = sInstance.mList[index];
			}
		}

		return data;
	}
	
	/// <summary>
	/// ミッションを取得
	/// </summary>
	/// <param name="type">ミッションタイプ</param>
	public static List<Data> GetByType( int type )
	{
		List<Data> list = new List<Data>();
		// Also walks backwards, so matches come out in reverse load order.
		for (int index = Length - 1; index >= 0; index--)
		{
			if (sInstance.mList[index].type == type)
			{
				list.Add(sInstance.mList[index]);
			}
		}

		return list;
	}

	/// <summary>
	/// AssetBundle名の取得.
	/// </summary>
	public string GetName(){
		return FILE_NAME;
	}
	
	/// <summary>
	/// 破棄.
	/// </summary>
	public void Delete(){
		if( mList != null ){
			mList.Clear();
		}
	}
}
