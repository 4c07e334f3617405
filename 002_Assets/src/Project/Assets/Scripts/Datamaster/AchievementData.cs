/*
 * Holds the achievement master table as a dictionary keyed by id, reachable through a lazily
 * created singleton. LoadFromJSON parses a JSON array into the table and saves the raw text
 * locally under FILE_NAME, so LoadLocalData can rebuild the table later. The static Get and Length
 * read the singleton's table, and Get returns an all-zero entry when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;

public class AchievementData : IMasterData
{
	public const string FILE_NAME = "Achievement";

	public struct Data
	{
		public int Id;
		public int ConditionType;
		//Master
		public int Kind;
		public int UnitId;
		public int GroupID;
		public int ChapterId;
		public int StageId;
		public int EventId;
		public int ItemId;
		public int GachaId;
		//データ
		public int Amount;
		public int Unlock;
	};

	/// <summary>
	/// master data格納のDictionarry
	/// </summary>
	private Dictionary<int, Data> mAchievements;
	/// <summary>
	/// singleton用static
	/// </summary>
	private static AchievementData sInstance;

	/// <summary>
	/// constructor
	/// </summary>
	public AchievementData() { }

	/// <summary>
	/// JSON形式の文字列からデータを展開
	/// </summary>
	/// <param name="iJsonStrings"></param>
	public void LoadFromJSON(string iJsonStrings)
	{
		JSONObject lJsonStrings = new JSONObject(iJsonStrings);
		int lCount = lJsonStrings.Count();
		// The table is filled on the singleton rather than on this object, so GetInstance must
		// have created the singleton first. A repeated call replaces the whole table.
		sInstance.mAchievements = new Dictionary<int, Data>();
		for (int i = 0; i < lCount; i++){
			Data lData = CreateData(lJsonStrings[i]);
			// Dictionary.Add throws on a duplicate id in the JSON.
			sInstance.mAchievements.Add(lData.Id, lData);
		}
		// The raw text, not the parsed table, is stored as UTF-8 bytes.
		byte[] lSaveData = Encoding.UTF8.GetBytes(iJsonStrings);
		AssetManager.SaveLocalMasterData(lSaveData, FILE_NAME);
	}
	public void LoadLocalData(){
		string lLocalData = AssetManager.LoadLocalMasterData(FILE_NAME);
		JSONObject lJsonStrings = new JSONObject(lLocalData);
		// The table is filled on this instance; reached through GetInstance, that is the object
		// the static Get reads.
		this.mAchievements = new Dictionary<int, Data>();
		int lCount = lJsonStrings.Count();
		for (int i = 0; i < lCount; i++){
			Data lData = CreateData(lJsonStrings[i]);
			this.mAchievements.Add(lData.Id, lData);
		}
	}

	/// <summary>
	/// IDからデータ生成
	/// </summary>
	/// <param name="iData"></param>
	/// <returns></returns>
	/// <note>デバック用</note>
	private Data CreateData(int iData)
	{
		// Builds a synthetic entry: for 25, ConditionType is 25 % 21 = 4 and Amount is 26. Every
		// other id field is set to 1.
		return new Data {
			Id = iData,
			ConditionType = iData % 21,
			Kind = 1,
			UnitId = 1, 
			GroupID = 1, 
			ChapterId = 1,
			StageId = 1, 
			EventId = 1,
			ItemId = 1,
			GachaId = 1,
			Amount = iData + 1,
		};
	}
	public static Data CreateData(JSONObject iJSonObject)
	{
		Data lRetValue ;
		lRetValue = new Data();

		// Each field falls back to 0 when its text does not parse as an integer. GroupID, GachaId
		// and Unlock are not read and stay 0.
		int lOutInt = 0;

		if (int.TryParse(iJSonObject.GetField("id").ToString(), out lOutInt)) {
			lRetValue.Id = lOutInt;
		} else {
			lRetValue.Id = 0;
		}

		if (int.TryParse(iJSonObject.GetField("type").ToString(), out lOutInt)) {
			lRetValue.ConditionType = lOutInt;
		} else {
			lRetValue.ConditionType = 0;
		}
		if (int.TryParse(iJSonObject.GetField("kind").ToString(), out lOutInt)) {
			lRetValue.Kind = lOutInt;
		} else {
			lRetValue.Kind = 0;
		}
		if (int.TryParse(iJSonObject.GetField("unit_id").ToString(), out lOutInt)) {
			lRetValue.UnitId = lOutInt;
		} else {
			lRetValue.UnitId = 0;
		}

		if (int.TryParse(iJSonObject.GetField("chapter_id").ToString(), out lOutInt)) {
			lRetValue.ChapterId = lOutInt;
		} else {
			lRetValue.ChapterId = 0;
		}

		if (int.TryParse(iJSonObject.GetField("stage_id").ToString(), out lOutInt)) {
			lRetValue.StageId = lOutInt;
		} else {
			lRetValue.StageId = 0;
		}

		if (int.TryParse(iJSonObject.GetField("event_id").ToString(), out lOutInt)) {
			lRetValue.EventId = lOutInt;
		} else {
			lRetValue.EventId = 0;
		}
		if (int.TryParse(iJSonObject.GetField("item_id").ToString(), out lOutInt)) {
			lRetValue.ItemId = lOutInt;
		} else {
			lRetValue.ItemId = 0;
		}

		if (int.TryParse(iJSonObject.GetField("amount").ToString(), out lOutInt)) {
			lRetValue.Amount = lOutInt;
		} else {
			lRetValue.Amount = 0;
		}
		return lRetValue;
	}
	/// <summary>
	/// 判定
	/// </summary>
	/// <param name="iType"></param>
	/// <param name="iFromVulue"></param>
	/// <param name="iToVulue"></param>
	/// <returns></returns>
	/// <note>ハードコーティングやめてほしす</note>
	public static bool ComparisionVulue(ComparisionType iType, int iFromVulue, int iToVulue)
	{
		// MORE and BELOW include equality: MORE with 5 and 3 is true, and so is MORE with 3 and 3.
		// Any other type gives false.
		switch (iType) {
			case ComparisionType.MATCH:
				return iFromVulue == iToVulue; ;
			case ComparisionType.MORE:
				return iFromVulue >= iToVulue; ;
			case ComparisionType.BELOW:
				return iFromVulue <= iToVulue;
		}
		return false;
	}

	/// <summary>
	/// シリアルは未実装集計処理
	/// </summary>
	public static void MedalCounter()
	{
		//ステージ集計
		GlobalData gd = GlobalData.Get();
		int[] s_medal = new int[3];
		s_medal[0] = s_medal[1] = s_medal[2] = 0;
		float lClearTime = 0f;
		int lMedalId = 0;
		// Walks chapters 0 through chapterId, taking the stage count from
		// chapter_data[clear_chapter] for each chapter.
		for (int i = 0; i < gd.chapterId + 1; i++) {

			for(int j = 0; j < gd.chapter_data[gd.clear_chapter].stage_clear_counter.Count; j++) {

				lClearTime = GlobalData.Get().getStageClearTime(j, i);
				lMedalId = GlobalData.Get().getMedalIDwithTime(lClearTime);
				// A medal id m from 1 to 3 adds one to each of the first m counters, so a 2
				// increments s_medal[0] and s_medal[1]. A medal id of 0 adds nothing.
				for (int k = 1; k < 4; k++) {
					if (lMedalId == 0) continue;
					if (k <= lMedalId) {
						s_medal[k-1]++;
					}
				}
			}
		}
	}

	/// <summary>
	/// singleton生成
	/// </summary>
	public static AchievementData GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new AchievementData();
		}
		return sInstance;
	}

	/// <summary>
	/// idで指定したdataを返す
	/// </summary>
	/// <param name="iId"></param>
	public static AchievementData.Data Get(int iId)
	{
		// Returning a default struct means a missing id reads as Id 0 with all fields zero.
		if (sInstance == null) {
			return (new AchievementData.Data());
		}
		if (sInstance.mAchievements == null) {
			return (new AchievementData.Data());
		}
		if (!sInstance.mAchievements.ContainsKey(iId)) {
			return (new AchievementData.Data());
		}
		return sInstance.mAchievements[iId];
	}
	/// <summary>
	/// dataの長さ
	/// </summary>
	public static int Length
	{
		// Needs the singleton and its table to exist; after Delete this is 0.
		get { return sInstance.mAchievements.Count; }
	}

	public string GetName()
	{
		return FILE_NAME;
	}
	public void Delete()
	{
		// Clears the dictionary but keeps it, so later Get calls find no entry instead of reaching
		// the null checks.
		if (this.mAchievements != null)
		{
			this.mAchievements.Clear();
		}
	}
};
