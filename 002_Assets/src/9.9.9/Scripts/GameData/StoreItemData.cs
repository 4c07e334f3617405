/*
 * Holds the purchasable store entries (id, product code, item amount, price) in one shared list.
 * LoadFromJSON fills the list from server JSON, skipping entries whose store_type is 1, and caches
 * the raw text locally. LoadLocalData reads that cached text back with the same filter. The static
 * accessors Length, Get and GetByProductID read the list of the single shared instance that
 * GetInstance creates on first use. A version string for the cache is stored and read under a
 * separate key.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// 課金データを読み込む
/// </summary>
public class StoreItemData : IMasterData
{
	//課金データの構造体
	public struct Data
	{
		public int id;
		public string product_code;
		public int item_value;
		public int price;
	}

	public const string FILE_NAME = "StoreItem";

	/// <summary>
	/// Shared instance. Both load methods fill it and every static accessor reads it, whichever
	/// object the load is called on.
	/// </summary>
	private static StoreItemData sInstance	= null;
	private List<Data> mList;
	
	public StoreItemData() { }
	
	/// <summary>
	/// インスタンスを戻します
	/// </summary>
	/// <returns>The instance.</returns>
	public static StoreItemData GetInstance()
	{
		if(sInstance == null)
		{
			sInstance = new StoreItemData();
			sInstance.mList = new List<Data>();

			UnityEngine.Debug.Log("Instance is Null "+sInstance);
		}

		return sInstance;
	}

	public static int Length{
		get 
		{
		    // GetInstance runs first, so sInstance exists here, and a null list counts as 0
		    // entries.
		    if(GetInstance().mList==null)
		    {
		        return 0;
		    }
			return sInstance.mList.Count; 
		}
	}

	/// <summary>
	/// 指定のデータを返します
	/// </summary>
	/// <returns>The.</returns>
	/// <param name="i">index.</param>
	public static Data Get(int i)
	{
		// Any index at or past the end returns a default Data: id, item_value and price are 0 and
		// product_code is null.
		if(i>=Length){
			return new Data();
		}

		return sInstance.mList[i];
	}


	/// <summary>
	/// 指定ProductIDから商品データを検索する
	/// </summary>
	/// <returns>The by product I.</returns>
	/// <param name="pID">P I.</param>
	public static StoreItemData.Data GetByProductID(string pID)
	{
		// List.Find returns default(Data) when nothing matches, so an unknown product gives id 0
		// and a null product_code rather than an exception.
		return GetInstance().mList.Find(d => d.product_code.Equals(pID));
	}


	/// <summary>
	/// JSONを読み込む
	/// </summary>
	/// <param name="iJsonString">I json string.</param>
	public void LoadFromJSON(string iJsonString)
	{
		// Although this is an instance method, it fills the shared sInstance, so the object it is
		// called on does not decide where the data goes.
		if(sInstance == null)
		{
			sInstance = new StoreItemData();	
		}
		
		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		JSONObject json = new JSONObject(iJsonString);
		// Earlier records are removed so the list reflects only this JSON.
		sInstance.mList.Clear();

		for(int i=0,max=json.Count();i<max;++i)
		{
			// Entries with store_type 1 are left out, while store_type 2, for example, is parsed
			// and kept. int.Parse throws if the field text is not an integer.
			if( int.Parse(json[i].GetField("store_type").ToString()) == 1 )
			{
				continue;
			}
			
			Data d = sInstance.ParseJsonToData(json[i]);

			sInstance.mList.Add(d);
		}
		// The unfiltered text is cached under FILE_NAME, so the store_type filter has to be
		// applied again on every local load, as LoadLocalData does.
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(bytes, StoreItemData.FILE_NAME);
	}
	
	/// <summary>
	/// ローカルのJSONファイルからデータを読み込む
	/// </summary>
	public void LoadLocalData()
	{
		if(sInstance == null)
		{
			sInstance = new StoreItemData();
		}
		
		if(sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		// Reads the text cached by LoadFromJSON and appends the parsed records to whatever the
		// list already holds.
		string s = AssetManager.LoadLocalMasterData(StoreItemData.FILE_NAME);
		JSONObject json = new JSONObject(s);

		for(int i=0,max=json.Count();i<max;++i)
		{
			if( int.Parse(json[i].GetField("store_type").ToString()) == 1 )
			{
				continue;
			}

			Data d = sInstance.ParseJsonToData(json[i]);

			sInstance.mList.Add(d);
		}
	}


	/// <summary>
	/// データバージョンを保存する
	/// </summary>
	public void SaveDataVersion(string iVersion)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iVersion);
		// Stored under "StoreItem_Version", the same key GetDataVersion reads back.
		AssetManager.SaveLocalMasterData(bytes, FILE_NAME+"_Version");
	}
	
	/// <summary>
	/// ローカルのデータバージョンを取得する
	/// </summary>
	/// <returns>The data version.</returns>
	public string GetDataVersion()
	{
		return AssetManager.LoadLocalMasterData(FILE_NAME+"_Version");
	}


	/// <summary>
	/// JSONをデータに変換する
	/// </summary>
	/// <returns>The json to data.</returns>
	/// <param name="j">J.</param>
	private StoreItemData.Data ParseJsonToData(JSONObject j)
	{
		// Every double quote is removed from product_code's text, so a quoted "abc" becomes abc.
		// The JSON fields store_coin and pay_cost fill item_value and price, and int.Parse throws
		// on non-integer text.
		return new StoreItemData.Data(){	id = int.Parse(j.GetField("id").ToString()),
			product_code  = j.GetField("product_code").ToString().Replace("\"", string.Empty),
			item_value = int.Parse(j.GetField("store_coin").ToString()),
			price = int.Parse(j.GetField("pay_cost").ToString())
		};
	}

	/// <summary>
	/// データファイル名を戻します
	/// </summary>
	/// <returns>The name.</returns>
	public	string	GetName()	
	{
		return StoreItemData.FILE_NAME;
	}
	
	
	/// <summary>
	/// データを削除します
	/// </summary>
	public void Delete()
	{
		// Clears only the list of the object it is called on; the static accessors see the change
		// only when this is sInstance.
		if(mList != null)
		{
			mList.Clear();
		}
	}
}
