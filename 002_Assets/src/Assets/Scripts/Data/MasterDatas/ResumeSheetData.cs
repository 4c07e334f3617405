/*
 * Keeps the resume sheet master table as a static list of id, sheet_id and name rows behind a
 * lazily created singleton. LoadFromJSON parses server JSON, replaces the list and writes the raw
 * text to local storage through AssetManager. LoadLocalData later rebuilds the list from that
 * saved copy. The static Get and GetBySheetId scan the list and return a row by value.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class ResumeSheetData : IMasterData
{
	public const string FILE_NAME = "ResumeSheetData";

	public struct Data
	{
		public int id;
		public int sheet_id;
		public string name;
	}

	private static ResumeSheetData sInstance = null;

    private List<Data> mList = new List<Data>();


	public static int Length { get { return GetInstance().mList.Count; } }

	public static ResumeSheetData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new ResumeSheetData();
            Debug.Log("Instance is Null " + sInstance);
		}
		return sInstance;
	}
    
    /// <summary>
    /// Reads Length first, which calls GetInstance, so sInstance exists before the loop uses it.
    /// The scan runs from the end, so with duplicate ids the last row wins. With no match it
    /// returns a default Data whose id and sheet_id are 0 and whose name is null.
    /// </summary>
    public static Data Get(int id)
    {
        Data d = new Data();
        for (int i = Length - 1; i >= 0; --i)
        {
            if (sInstance.mList[i].id != id)
            {
                continue;
            }

            d = sInstance.mList[i];

            break;
        }
        return d;
    }

    /// <summary>
    /// Same backward scan as Get, keyed on sheet_id, with the same default result on a miss.
    /// </summary>
    public static Data GetBySheetId(int sheet_id)
    {
        Data d = new Data();
        for (int i = Length - 1; i >= 0; --i)
        {
            if (sInstance.mList[i].sheet_id != sheet_id)
            {
                continue;
            }

            d = sInstance.mList[i];

            break;
        }
        return d;
    }

    public void LoadFromJSON(string iJsonString)
    {
        if (sInstance == null)
        {
            sInstance = new ResumeSheetData();
        }

        if (sInstance.mList == null)
        {
            sInstance.mList = new List<Data>();
        }

        JSONObject jsonObject = new JSONObject(iJsonString);
        // Clearing before the parse loop makes each call replace the table rather than add to it.
        // The save below runs only after every row has parsed.
        sInstance.mList.Clear();
        int count = jsonObject.Count();
        for (int i = 0; i < count; i++)
        {
            sInstance.mList.Add(sInstance.ParseJsonToData(jsonObject[i]));
        }
        
        byte[] bytes = Encoding.UTF8.GetBytes(iJsonString);
        AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
    }

    public void LoadLocalData()
    {
        if (sInstance == null)
        {
            sInstance = new ResumeSheetData();
        }

        if (sInstance.mList == null)
        {
            sInstance.mList = new List<Data>();
        }

        // Rows are appended without clearing, so the list should be empty (fresh or after Delete)
        // before this runs.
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

        d.id = int.Parse(j.GetField("id").ToString());

        d.sheet_id = int.Parse(j.GetField("sheet_id").ToString());

        // Removes every double-quote character from the field's text, not only the outer pair.
        d.name = j.GetField("name").ToString().Replace("\"", string.Empty);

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
