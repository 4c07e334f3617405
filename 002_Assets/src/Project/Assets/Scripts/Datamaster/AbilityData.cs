/*
 * Keeps the ability master table as a singleton list of Data rows. LoadFromJSON replaces the rows
 * with those parsed from a JSON array and saves the raw string under FILE_NAME. LoadLocalData
 * reads that saved string back through AssetManager. Both loaders pass each element through
 * ParseJsonToData, and GetData filters the rows by id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using System.Globalization;
public class AbilityData : IMasterData {
	public const string FILE_NAME = "Ability";
	public struct Data {
		public int id;
		public int ability_type;
		public string ability_name;
		public string ability_description;
		public float ability_rate;
		public int ability_icon_image;
	};
	private static AbilityData sInstance;

	private List<Data> mList = new List<Data>();

	public AbilityData() { }

	public int Length {
		get { return mList.Count; }
	}

	public static AbilityData GetInstance() {
		if (sInstance == null) {
			sInstance = new AbilityData();
			Debug.Log("Instance is Null " + sInstance);
		}
		return sInstance;
	}
	/// <summary>
	/// Returns every row whose id matches, in list order; an unknown id gives an empty list, not
	/// null.
	/// </summary>
	public List<Data> GetData(int ability_id) {
		List<Data> ret_value = new List<Data>();
		ret_value = mList.Where(x => x.id == ability_id).ToList<Data>();
		return ret_value;
	}

	public void LoadFromJSON(string iJsonString) {
		if(mList == null) {
			mList = new List<Data>();
		}
		JSONObject lJsonStrings = new JSONObject(iJsonString);
		mList.Clear();
		int lCount = lJsonStrings.Count();
		for(int i = 0; i < lCount; i++) {
			Data lData = ParseJsonToData(lJsonStrings[i]);
			mList.Add(lData);
		}
		// The unparsed input string is what gets saved, so LoadLocalData parses the same text
		// again.
		byte[] lSaveData = Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(lSaveData, FILE_NAME);
	}
	public void LoadLocalData() {
		if (mList == null) {
			mList = new List<Data>();
		}
		string lLocalData = AssetManager.LoadLocalMasterData(FILE_NAME);
		JSONObject lJsonStrings = new JSONObject(lLocalData);

		int lCount = lJsonStrings.Count();
		for (int i = 0; i < lCount; i++)
		{
			Data lData = ParseJsonToData(lJsonStrings[i]);
			mList.Add(lData);
		}
	}

	private Data ParseJsonToData(JSONObject j) {
		// Each field is read from its ToString text, which for strings still carries JSON quoting.
		// The name loses every double quote and backslash. The description turns \/ into / and the
		// two characters backslash-n into a real line break. The rate uses the invariant culture,
		// so "0.5" reads as one half even on a comma-decimal locale.
		Data ret_value = new Data {
			id = int.Parse(j.GetField("id").ToString()),
			ability_type = int.Parse(j.GetField("ability_type").ToString()),
			ability_name = j.GetField("ability_name").ToString().ToString().Replace("\"",string.Empty).Replace("\\",string.Empty),
			ability_description = j.GetField("ability_description").ToString().ToString().Replace("\"",string.Empty).Replace("\\/","/").Replace("\\n","\n"),
			ability_rate = float.Parse(j.GetField("ability_rate").ToString(), CultureInfo.InvariantCulture),
			ability_icon_image = int.Parse(j.GetField("ability_icon_image").ToString()),
		};
		return ret_value;
	}

	public string GetName()
	{
		return FILE_NAME;
	}
	/// <summary>
	/// Empties the rows but keeps the singleton, so a later load refills the same instance.
	/// </summary>
	public void Delete()
	{
		if (mList != null)
		{
			mList.Clear();
		}
	}
}
