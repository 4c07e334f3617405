/**
 *  UnitGroupData.cs
 *	UnitGroup：グループのマスターデータ
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UnitGroupData : IMasterData
{
    public const string FILE_NAME = "UnitGroup";
    //Singleton
    static UnitGroupData sInstance;
    List<Data> mList = null;     //グループリスト

	// 選出のグループID
	public enum eType
	{
		OSOMATSU				= 1,			// おそ松
		KARAMATSU				= 2,			// カラ松
		CHOROMATSU				= 3,			// チョロ松
		ICHIMATSU				= 4,			// 一松
		JUSHIMATSU				= 5,			// 十四松
		TODOMATSU				= 6,			// トド松
		FATHER					= 7,			// 父
		MOTHER					= 8,			// 母
		HIJIRISAWA	 			= 9,			// ヒジリサワ
		CHIBITA					= 10,			// チビ太
		ESPER_NYANKO			= 11,			// エスパーニャンコ
		HATABOU					= 12,			// ハタボウ
		DEKAPAN		 			= 13,			// デカパン
		DAYON		 			= 14,			// ダヨン
		TOTOKO		 			= 15,			// トト子
		IYAMI		 			= 16,			// イヤミ
		KAMIMATSU	 			= 17,			// カミマツ
		IYAMETALDA	 			= 18,			// イヤメタルダ
		HASHIMOTONYA 			= 19,			// ハシモトニャー
		SYAORIN		 			= 20,			// シャオリン
		ROBOT_KOUGYOU 			= 21,			// ロボ工業
		FLAG_JITSUGYOU 			= 22,			// フラッグ実業
		BLACK_KOUGYOU 			= 23,			// ブラック工業
		YONGIN_SECOND 			= 24,			// 容疑者 ヨンイチダス
		YONGIN_THIRD 			= 25,			// 容疑者 サンシロー
		YONGIN_RIGHT 			= 26,			// 容疑者 ライト
		YONGIN_CATCHER 			= 27,			// 容疑者 キッチャー
		YONGIN_PITCHER 			= 28,			// 容疑者 ピッチャー
		GHOST 					= 29,			// ゴースト
		AKUMATSU 				= 30,			// おにすぎ松
		/// <summary>
		/// Max follows AKUMATSU and so equals 31, one past the highest group ID; it is not itself a
		/// group.
		/// </summary>
		Max						
	};

    // 容疑者のユニットタイプのグループID
    public static bool IsYongin(int groupId)
    {
        // True only for the five suspect IDs 24 through 28: IsYongin(26) is true, IsYongin(29) is
        // false.
        return (groupId == (int)UnitGroupData.eType.YONGIN_SECOND ||
                groupId == (int)UnitGroupData.eType.YONGIN_THIRD ||
                groupId == (int)UnitGroupData.eType.YONGIN_RIGHT ||
                groupId == (int)UnitGroupData.eType.YONGIN_CATCHER ||
                groupId == (int)UnitGroupData.eType.YONGIN_PITCHER);
    }

	public static int Length
	{
        //マスターデータのサイズを計測
		get { return sInstance.mList.Count; }
	}

	public static UnitGroupData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new UnitGroupData();
			Debug.Log("Instance is Null "  + sInstance );
		}
		return sInstance;
	}

	public static Data Get(int id)
	{
		Data ret;
		ret = new Data();
        // Scans from the last entry back, so if two rows share an id the one loaded later wins;
        // with no match the caller gets a fresh Data whose id and group_id are 0 and whose name is
        // null.
        for(int loopCount = Length - 1; loopCount >= 0; loopCount --)
		{
			if (sInstance.mList[loopCount].id == id)
			{
				ret = sInstance.mList[loopCount];
				break;
			}
		}
		return ret;
	}

    public static Data GetByGroupId(int groupId)
    {
        Data ret;
        ret = new Data();
        // Same backward scan as Get but on group_id; when several rows share a group, the last
        // loaded one is returned.
        for (int loopCount = Length - 1; loopCount >= 0; loopCount--)
        {
            if (sInstance.mList[loopCount].group_id == groupId)
            {
                ret = sInstance.mList[loopCount];
                break;
            }
        }
        return ret;
    }

    public void LoadFromJSON(string iJsonString)
	{
		if (sInstance == null)
		{ 
			sInstance = new UnitGroupData();
        }
        
		if (sInstance.mList == null) {
			sInstance.mList = new List<Data>();
		}

		JSONObject json_object = new JSONObject(iJsonString);
        // The list is emptied before refilling, so a fresh server payload replaces the old rows
        // instead of adding to them.
        sInstance.mList.Clear();
		int Count = json_object.Count();

		for (int i = 0; i < Count; i++)
		{
			var iData = sInstance.ParseJsonToData(json_object[i]);
			sInstance.mList.Add(iData);
		}
        
        // The raw JSON text is stored as UTF-8 under FILE_NAME, which is what LoadLocalData later
        // reads back.
        byte[] bbytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);

        AssetManager.SaveLocalMasterData(bbytes, FILE_NAME);
    }

	public void LoadLocalData()
	{
		if (sInstance == null) { sInstance = new UnitGroupData(); }
		if (sInstance.mList == null) {
			sInstance.mList = new List<Data>();
        }
        

		string json = AssetManager.LoadLocalMasterData(FILE_NAME);
		JSONObject json_object = new JSONObject(json);
		// No Clear happens here, so the rows are appended to whatever mList already holds.
		int Count = json_object.Count();

		for (int i = 0; i < Count; i++) 
        {
            Data iData = sInstance.ParseJsonToData (json_object [i]);
			sInstance.mList.Add(iData);
		}
    }

    //マスターデータの更新
	private Data ParseJsonToData(JSONObject j)
	{
		var data = new Data();
		// Each numeric field is serialized with ToString and parsed by int.Parse, which throws
		// FormatException on non-numeric text.
		data.id = int.Parse(j.GetField("id").ToString());
		data.group_id = int.Parse(j.GetField("group_id").ToString());
		data.show_flg = int.Parse(j.GetField("show_flg").ToString());
		// Every double quote is removed from the serialized name, so a value written as "abc"
		// becomes abc.
		data.name = j.GetField("name").ToString().Replace("\"",string.Empty);

		return data;
	}

    public string GetName()
    {
        return FILE_NAME;
    }

	public void Delete() 
	{
		// Empties this instance's list rather than sInstance's; a null list is left as it is.
		if (mList != null) {
			mList.Clear ();
        }
	}

	public struct Data
	{
		public int		id;							// ID
		public int		group_id;					// グループID
		public int		show_flg ;
		public string	name;						// 名前
	}
}
