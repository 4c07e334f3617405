/*
 * Keeps special login bonus master rows in one static list shared through sInstance. The list is
 * filled either from a JSON array string, which is also saved locally, or from that saved copy.
 * Get and Length read sInstance directly, so a load method must run first to create the list. Rows
 * are plain structs, one per bonus id and day pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class SpecialLoginBonusData : IMasterData
{
	public const string FILE_NAME = "SpLoginBonusData";
	/// <summary>
	/// Load methods write into this shared instance, not into the instance they are called on.
	/// </summary>
	private static SpecialLoginBonusData sInstance;
	private List<SpecialLoginBonusData.Data> mList;

	public static int Length
	{
		get
		{
			return SpecialLoginBonusData.sInstance.mList.Count;
		}
	}

	public static SpecialLoginBonusData GetInstance()
	{
		if (SpecialLoginBonusData.sInstance == null)
		{
			SpecialLoginBonusData.sInstance = new SpecialLoginBonusData();
			global::Debug.Log("Instance is Null " + SpecialLoginBonusData.sInstance);
		}
		return SpecialLoginBonusData.sInstance;
	}

	/// <summary>
	/// Linear scan that returns the first row matching both id and day, or a zeroed struct if none
	/// does.
	/// </summary>
	public static SpecialLoginBonusData.Data Get(int logbo_id, int day)
	{
		SpecialLoginBonusData.Data result = default(SpecialLoginBonusData.Data);
		for (int i = 0; i < SpecialLoginBonusData.sInstance.mList.Count; i++)
		{
			SpecialLoginBonusData.Data candidate = SpecialLoginBonusData.sInstance.mList[i];
			if (candidate.logbo_id == logbo_id && candidate.day == day)
			{
				result = candidate;
				break;
			}
		}
		return result;
	}

	public void LoadFromJSON(string iJsonString)
	{
		if (SpecialLoginBonusData.sInstance == null)
		{
			SpecialLoginBonusData.sInstance = new SpecialLoginBonusData();
		}
		if (SpecialLoginBonusData.sInstance.mList == null)
		{
			SpecialLoginBonusData.sInstance.mList = new List<SpecialLoginBonusData.Data>();
		}
		JSONObject root = new JSONObject(iJsonString);
		// Clearing first makes a reload replace the rows instead of appending to them.
		SpecialLoginBonusData.sInstance.mList.Clear();
		int i = 0;
		int count = root.Count();
		while (i < count)
		{
			SpecialLoginBonusData.sInstance.mList.Add(SpecialLoginBonusData.sInstance.ParseJsonToData(root[i]));
			i++;
		}
		// The raw string is stored as UTF-8 under the same name LoadLocalData reads, so the next
		// local load sees these rows.
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(bytes, "SpLoginBonusData");
	}

	public void LoadLocalData()
	{
		if (SpecialLoginBonusData.sInstance == null)
		{
			SpecialLoginBonusData.sInstance = new SpecialLoginBonusData();
		}
		if (SpecialLoginBonusData.sInstance.mList == null)
		{
			SpecialLoginBonusData.sInstance.mList = new List<SpecialLoginBonusData.Data>();
		}
		string jsonString = AssetManager.LoadLocalMasterData("SpLoginBonusData");
		JSONObject root = new JSONObject(jsonString);
		// Unlike LoadFromJSON, this does not clear the list, so rows are appended to any already
		// loaded.
		int i = 0;
		int count = root.Count();
		while (i < count)
		{
			SpecialLoginBonusData.Data item = SpecialLoginBonusData.sInstance.ParseJsonToData(root[i]);
			SpecialLoginBonusData.sInstance.mList.Add(item);
			i++;
		}
	}

	/// <summary>
	/// Each field is converted to text and parsed, so int.Parse throws if that text is not a plain
	/// integer.
	/// </summary>
	private SpecialLoginBonusData.Data ParseJsonToData(JSONObject j)
	{
		return new SpecialLoginBonusData.Data
		{
			logbo_id = int.Parse(j.GetField("logbo_id").ToString()),
			day = int.Parse(j.GetField("day").ToString()),
			item_category = int.Parse(j.GetField("item_category").ToString()),
			amount = int.Parse(j.GetField("amount").ToString())
		};
	}

	public string GetName()
	{
		return "SpLoginBonusData";
	}

	/// <summary>
	/// Clears only this instance's list, which is the shared one only when called on sInstance.
	/// </summary>
	public void Delete()
	{
		if (this.mList != null)
		{
			this.mList.Clear();
		}
	}

	public struct Data
	{
		public int logbo_id;

		public int day;

		public int item_category;

		public int amount;
	}
}
