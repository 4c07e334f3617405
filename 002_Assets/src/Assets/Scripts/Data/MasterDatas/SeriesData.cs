/*
 * Holds the series master records in a lazily created singleton. LoadFromJSON replaces the list
 * and saves the JSON locally under FILE_NAME, while LoadLocalData appends records read from that
 * saved copy. Each record keeps its unit layout as raw JSON text, and GetUnitsArray turns it into
 * UnitData values on every call. GetData looks records up by list position and reads sInstance
 * directly.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Globalization;

public class SeriesData : IMasterData
{
	public const string FILE_NAME = "Series";

	public struct UnitData
	{
		public int unit_id;
		public int kind;
		public Vector2 pos;
	}

	public struct Data
	{
	    public int id;                          //positionで代用
		public string seriesUnits;				//アニメーションのユニットデータ(pos)
		public string seriesBGImageName;		//ステージ背景画像名
		public int bgmID;						//BGMのID
		public string name;						//シリーズ名
		public int event_id;					// イベントで開放する場合は event.id が入る

	    //jsonで入ってきたやつをUnitData配列に変換するだけ
	    public UnitData[] GetUnitsArray()
	    {
			JSONObject jsonArray = new JSONObject(seriesUnits);
            UnitData[] uArray = new UnitData[jsonArray.Count()];
            for (int i = 0; i < jsonArray.Count(); ++i)
            {
                UnitData ju = new UnitData();
                // Subtracting one turns the JSON values into 0-based ones, e.g. a unit_id of 3
                // becomes 2; kind is shifted the same way.
                ju.unit_id = int.Parse(jsonArray[i].GetField("unit_id").ToString()) - 1;
                ju.kind = int.Parse(jsonArray[i].GetField("kind").ToString()) - 1;
                // pos arrives as a quoted string holding an array. Removing the quotes lets it
                // parse as a JSON array whose elements 0 and 1 become x and y.
                JSONObject jsonPosV2 = new JSONObject(jsonArray[i].GetField("pos").ToString().Replace("\"", string.Empty));
                // Invariant culture keeps the period as the decimal separator on any device
                // locale.
                float x = float.Parse(jsonPosV2[0].ToString(), CultureInfo.InvariantCulture);
				float y = float.Parse(jsonPosV2[1].ToString(), CultureInfo.InvariantCulture);
                ju.pos = new Vector2(x, y);
                uArray[i] = ju;
            }
            return uArray;
        }
	}

	private static SeriesData sInstance = null;   //IMasterData共通

    private List<Data> mList = new List<Data>();

	public static int Length { get { return GetInstance().mList.Count; } }

	public static SeriesData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new SeriesData();
            Debug.Log("Instance is Null " + sInstance);
		}
		return sInstance;
	}

    public static Data GetData(int series_id)
    {
        // Looks up by list position, not by the id field. A series_id at or past Count yields a
        // default Data with null strings and zero numbers.
        if (sInstance.mList.Count <= series_id) return new Data();
        return sInstance.mList[series_id];
    } 

    public void LoadFromJSON(string iJsonString)
    {
        if (sInstance == null)
        {
            sInstance = new SeriesData();
        }

        if (sInstance.mList == null)
        {
            sInstance.mList = new List<Data>();
        }

        JSONObject jsonObject = new JSONObject(iJsonString);
        sInstance.mList.Clear();
        int count = jsonObject.Count();
        for (int i = 0; i < count; i++)
        {
            Data d = sInstance.ParseJsonToData(jsonObject[i]);
            sInstance.mList.Add(d);
        }

        byte[] bytes = Encoding.UTF8.GetBytes(iJsonString);
        AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
    }

    public void LoadLocalData()
    {
        if (sInstance == null)
        {
            sInstance = new SeriesData();
        }

        if (sInstance.mList == null)
        {
            sInstance.mList = new List<Data>();
        }

        string json = AssetManager.LoadLocalMasterData(FILE_NAME);
        JSONObject jsonObject = new JSONObject(json);

        int count = jsonObject.Count();
        for (int i = 0; i < count; i++)
        {
            Data d = sInstance.ParseJsonToData(jsonObject[i]);
            
            sInstance.mList.Add(d);
        }
    }

    private Data ParseJsonToData(JSONObject j)
    {
        Data d = new Data();

        // Stored minus one, so an id of 1 becomes 0, which matches list position when records
        // arrive in id order.
        d.id = int.Parse(j.GetField("id").ToString()) - 1;

        // Removing backslashes and then the first and last characters, the enclosing quotes, turns
        // the escaped, quoted array into bare array text that GetUnitsArray can parse.
        string charaStr = j.GetField("charas").ToString().Replace("\\", string.Empty);
        d.seriesUnits = charaStr.Substring(1, charaStr.Length - 2);

        d.seriesBGImageName = j.GetField("bg_img_name").ToString().ToString().Replace("\"", string.Empty);
        d.bgmID = int.Parse(j.GetField("bgm_id").ToString());

        d.name = j.GetField("name").ToString().Replace("\"", string.Empty);

        d.event_id = int.Parse(j.GetField("event_id").ToString());

        return d;
    }

    public string GetName()
    {
        return FILE_NAME;
    }

    public void Delete()
    {
        if (mList != null)
            mList.Clear();
    }
}
