/*
 * Keeps login bonus master rows in one static list. The list is filled either from a downloaded
 * JSON array, whose raw text is then also saved locally as UTF-8, or from that saved copy. Rows
 * are looked up by lap and day. Length and Get read the singleton's list directly, so one of the
 * load methods has to run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class LoginBonusData : IMasterData
{
	public const string FILE_NAME = "LoginBonusData";
	private static LoginBonusData sInstance = null;

	public struct Data
	{
		public int	day;
		public int	lap;
		public int	effect_id;
		public int	item_category;
		public int	effect_value;
	}

	private List<Data> mList = null;

	// プロパティ
	public static int Length
	{
		get { return sInstance.mList.Count; }
	}

	public static LoginBonusData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new LoginBonusData();
			Debug.Log("Instance is Null "+sInstance);
		}
		return sInstance;
	}

    /// <summary>
    /// Scans in list order and returns the first row whose lap and day both match, or a zeroed Data
    /// when none does. Both keys are zero-based, so JSON lap 1, day 3 is found with Get(0, 2).
    /// </summary>
    public static Data Get(int _lap, int day)
    {

		Data tsData = new Data();

        int Max = sInstance.mList.Count;
		for (int i = 0 ; i < Max ; i++ )
        {
            Data d = sInstance.mList[i];
			if (d.lap == _lap && d.day == day)
			{
				tsData = d;
				break;
			}
        }
        return tsData;
    }

	/// <summary>
	/// オンラインデータ上書きセーブ用
	/// </summary>
	/// <param name="iJsonString">Json文字列</param>
	public void LoadFromJSON(string iJsonString)
	{
		if (sInstance == null)
		{
			sInstance = new LoginBonusData();
		}
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		JSONObject kJsonObj = new JSONObject(iJsonString);

		// The list is cleared first so that a new download replaces the rows instead of extending
		// them.
		sInstance.mList.Clear();
		int kJsonObjCount = kJsonObj.Count();
        for (int i = 0; i < kJsonObjCount; ++i)
		{
			sInstance.mList.Add(sInstance.ParseJsonToData(kJsonObj[i]));
		}
		
		// JsonをDataに変換してローカルにセーブ
		byte[] byteArray = Encoding.UTF8.GetBytes(iJsonString);
		// The local copy is saved only after every row has parsed, so a failing int.Parse throws
		// before the saved file changes.
		AssetManager.SaveLocalMasterData(byteArray, FILE_NAME);
	}

	public void LoadLocalData()
	{
		if (sInstance == null)
		{
			sInstance = new LoginBonusData();
		}
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		string __Json = AssetManager.LoadLocalMasterData(FILE_NAME);
		
		JSONObject __JsonObj = new JSONObject(__Json);
		int kJsonObjCount = __JsonObj.Count();
        for (int i = 0; i < kJsonObjCount; ++i)
		{
			Data d = sInstance.ParseJsonToData(__JsonObj[i]);
			sInstance.mList.Add(d);
		}
	}

	/// <summary>
	/// day, lap and effect_id are shifted down by one to zero-based values, while item_category and
	/// effect_value are kept as sent.
	/// </summary>
	private Data ParseJsonToData(JSONObject j)
	{
		return new Data
		{
			day					= int.Parse(j.GetField("day").ToString())-1,
			lap					= int.Parse(j.GetField("lap").ToString())-1,
			effect_id			= int.Parse(j.GetField("effect_id").ToString())-1,
			item_category			= int.Parse(j.GetField("item_category").ToString()),
			effect_value		= int.Parse(j.GetField("effect_value").ToString())
		};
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
