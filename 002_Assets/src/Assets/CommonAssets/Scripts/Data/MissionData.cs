/*
 * Holds two mission master tables, a base list and a battle list. Each table lives in its own
 * static singleton with the same load and lookup code but a different local file name. Every row
 * wraps a MissionDataBase.Data and exposes its fields through read-only properties, leaving JSON
 * parsing to that wrapped type. A load method fills the list, either from a downloaded JSON array,
 * whose raw text is then saved locally, or from the saved copy. A load has to run before the
 * static lookups, which read the singleton's list directly and walk it from its end.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using MasterDataTable;

/// <summary>
/// AppApi.MISSION_BASE_LISTを初回実行時に入手するデータ
/// </summary>
public class MissionBaseData : IMasterData
{
	public const string FILE_NAME = "MissionBaseList";

	private static MissionBaseData sInstance = null;

	public struct Data
	{
		public MissionDataBase.Data data;

		public int id { get { return data.id; } } // 番号上位Index MissionID
		public int type { get {return data.type; } } // type
		public int no { get {return data.no; } } // No MissionNo
		public int daily_flag { get {return data.daily_flag; } } // daily_flag デイリーフラグ
		public int show_flag { get {return data.show_flag; } } // show_flag
		public int judge_app_flag { get {return data.judge_app_flag; } } // judge_app_flag
		
		public long amount { get {return data.amount; } } // amount
		public int reward_id { get {return data.reward_id; } } // reward_id 

		/// <summary>
		/// Data is a struct, so this writes only into the copy it is called on. The loaders call it
		/// on a local and add that local to the list afterwards; calling it on a list element read
		/// out by index would change only a temporary copy.
		/// </summary>
		public void ParseJsonToData(JSONObject j)
		{
			data.ParseJsonToData(j);
		}
	}

	private List<Data> mList = new List<Data>();

	// プロパティ
	public static int Length
	{
		get { return sInstance.mList.Count; }
	}

	public static MissionBaseData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new MissionBaseData();
			Debug.Log("Instance is Null "+sInstance);
		}
		return sInstance;
	}

	/// <summary>
	/// オンラインデータ上書きセーブ用
	/// </summary>
	/// <param name="iJsonString">Json文字列</param>
	public void LoadFromJSON(string iJsonString)
	{
		Debug.LogWarning ("1 : " + iJsonString);
		if (sInstance == null)
		{
			sInstance = new MissionBaseData();
		}
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}

		JSONObject kJsonObj = new JSONObject(iJsonString);

		// The list is cleared before refilling so that a repeated download replaces the rows
		// instead of appending to them.
		sInstance.mList.Clear();
		int kJsonObjCount = kJsonObj.Count();
        for (int i = 0; i < kJsonObjCount; ++i)
		{
			Data d = new Data();
			d.ParseJsonToData(kJsonObj[i]);
			sInstance.mList.Add(d);
		}
		
		// JsonをDataに変換してローカルにセーブ
		byte[] byteArray = Encoding.UTF8.GetBytes(iJsonString);
		// The raw string, not the parsed rows, is stored, so LoadLocalData later parses it again
		// in the same way.
		AssetManager.SaveLocalMasterData(byteArray, FILE_NAME);
		Debug.LogWarning ("2 : " + iJsonString);
	}

	public void LoadLocalData()
	{
		if (sInstance == null)
		{
			sInstance = new MissionBaseData();
		}
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		string __Json = AssetManager.LoadLocalMasterData(FILE_NAME);
		
		JSONObject __JsonObj = new JSONObject(__Json);
		sInstance.mList.Clear();
		int kJsonObjCount = __JsonObj.Count();
        for (int i = 0; i < kJsonObjCount; ++i)
		{
			Data d = new Data();
			d.ParseJsonToData(__JsonObj[i]);
			sInstance.mList.Add(d);
		}
	}

	/// <summary>
	/// Returns a new list holding the rows in the reverse of their stored order; changing that list
	/// does not touch the table.
	/// </summary>
	public static List<Data> GetAll()
	{
		List<Data> result = new List<Data>();

        for (int i = Length - 1; i >= 0; i--)
		{
			result.Add(sInstance.mList[i]);
        }

		return result;
	}

    /// <summary>
    /// Walks from the last index down and overwrites the result on each match, so among rows
    /// sharing an id the earliest stored one wins. With matches at indices 5 and 2, index 5 is
    /// taken first and then replaced by index 2. When nothing matches, a default Data is returned.
    /// </summary>
    public static Data Get(int id)
    {

		Data tmpData = new Data();

        for (int i = Length - 1; i >= 0; i--)
		{
            if (sInstance.mList[i].id == id)
            {
				tmpData = sInstance.mList[i];
            }
        }

        return tmpData;
    }

	/// <summary>
	/// Collects every row of the given type, highest index first, into a new list, which is empty
	/// when none match.
	/// </summary>
	public static List<Data> GetByType(int type)
	{

		List<Data> tmpData = new List<Data>();
		
		for (int i = Length - 1; i >= 0; i--)
		{
			if (sInstance.mList[i].type == type)
			{
				tmpData.Add(sInstance.mList[i]);
			}
		}
		
		return tmpData;
	}

	/// <summary>
	/// IMasterDataのインターフェースメソッド
	/// </summary>
	/// <returns></returns>
	public string GetName()
	{
		return FILE_NAME;
	}

	/// <summary>
	/// IMasterDataのインターフェースメソッド
	/// </summary>
	public void Delete()
	{
		if (mList != null)
		{
			mList.Clear();
		}
	}
}


/// <summary>
/// Has the same structure and behaviour as MissionBaseData, but is kept in a separate singleton and
/// saved under its own file name, so the two tables load and clear independently.
/// </summary>
public class MissionBattleData : IMasterData
{
	public const string FILE_NAME = "MissionBattleList";

	private static MissionBattleData sInstance = null;
	
	public struct Data
	{
		public MissionDataBase.Data data;
		
		public int id { get { return data.id; } } // 番号上位Index MissionID
		public int type { get {return data.type; } } // type
		public int no { get {return data.no; } } // No MissionNo
		public int daily_flag { get {return data.daily_flag; } } // daily_flag デイリーフラグ
		public int show_flag { get {return data.show_flag; } } // show_flag
		public int judge_app_flag { get {return data.judge_app_flag; } } // judge_app_flag
		
		public long amount { get {return data.amount; } } // amount
		public int reward_id { get {return data.reward_id; } } // reward_id 
		
		public void ParseJsonToData(JSONObject j)
		{
			data.ParseJsonToData(j);
		}
	}
	
	private List<Data> mList = new List<Data>();
	
	// プロパティ
	public static int Length
	{
		get { return sInstance.mList.Count; }
	}

	public static MissionBattleData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new MissionBattleData();
			Debug.Log("Instance is Null "+sInstance);
		}
		return sInstance;
	}
	
	/// <summary>
	/// オンラインデータ上書きセーブ用
	/// </summary>
	/// <param name="iJsonString">Json文字列</param>
	public void LoadFromJSON(string iJsonString)
	{
		if (sInstance == null)
		{
			sInstance = new MissionBattleData();
		}
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		JSONObject kJsonObj = new JSONObject(iJsonString);
		
		sInstance.mList.Clear();
		int kJsonObjCount = kJsonObj.Count();
        for (int i = 0; i < kJsonObjCount; ++i)
		{
			Data d = new Data();
			d.ParseJsonToData(kJsonObj[i]);
			sInstance.mList.Add(d);
		}
		
		// JsonをDataに変換してローカルにセーブ
		byte[] byteArray = Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(byteArray, FILE_NAME);
	}
	
	public void LoadLocalData()
	{
		if (sInstance == null)
		{
			sInstance = new MissionBattleData();
		}
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		string __Json = AssetManager.LoadLocalMasterData(FILE_NAME);
		
		JSONObject __JsonObj = new JSONObject(__Json);
		sInstance.mList.Clear();
		int kJsonObjCount = __JsonObj.Count();
        for (int i = 0; i < kJsonObjCount; ++i)
		{
			Data d = new Data();
			d.ParseJsonToData(__JsonObj[i]);
			sInstance.mList.Add(d);
		}
	}
	
	public static List<Data> GetAll()
	{
		List<Data> result = new List<Data>();

        for (int i = Length - 1; i >= 0; i--)
		{
			result.Add(sInstance.mList[i]);
        }

		return result;
	}
	
	/// <summary>
	/// As in MissionBaseData.Get, the earliest stored row with the id wins, because the reverse
	/// walk has no break.
	/// </summary>
	public static Data Get(int id)
	{

		Data tmpData = new Data ();

        for (int i = Length - 1; i >= 0; i--)
		{
            if (sInstance.mList[i].id == id)
            {
				tmpData = sInstance.mList[i];
            }
        }

        return tmpData;
	}
	
	
	public static List<Data> GetByType(int type)
	{

		List<Data> tmpData = new List<Data>();
		
		for (int i = Length - 1; i >= 0; i--)
		{
			if (sInstance.mList[i].type == type)
			{
				tmpData.Add(sInstance.mList[i]);
			}
		}
		
		return tmpData;
	}
	
	/// <summary>
	/// IMasterDataのインターフェースメソッド
	/// </summary>
	/// <returns></returns>
	public string GetName()
	{
		return FILE_NAME;
	}
	
	/// <summary>
	/// IMasterDataのインターフェースメソッド
	/// </summary>
	public void Delete()
	{
		if (mList != null)
		{
			mList.Clear();
		}
	}
}
