using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// マスターデータのバージョン確認と取得.
/// バージョン一覧 (テーブル名 : バージョン) と端末に保存したバージョンを比べ、
/// 変わったテーブルはダウンロード、変わっていないテーブルはローカルから読み込む.
/// </summary>
public class MasterData
{
	private const uint CONNECT_MASTER_DATA = 0x00000001; // マスターデータ取得
	private const string VERSION_KEY = "MasterDataVersion_";

	// マスターデータ一覧 (OdenDealingsData, EventStageProgress はそれぞれのAPIで取得する)
	private static IMasterData[] GetTables()
	{
		return new IMasterData[] {
			StageData.GetInstance(), StageMapData.GetInstance(), StoreItemData.GetInstance(), StoryData.GetInstance(),
			SystemVoices.GetInstance(), TipsData.GetInstance(), UnitAbilityData.GetInstance(),
			SpecialLoginBonusData.GetInstance(), LoginBonusData.GetInstance(),
			BaseLvData.GetInstance(), BaseLvHp.GetInstance(), BaseLvProductSpeed.GetInstance(),
			BaseLvBattleBomAttack.GetInstance(), BaseLvBattleBomChargeTime.GetInstance(), BaseLvBattleBomRange.GetInstance(),
			BaseLvCostPointSize.GetInstance(), BaseLvCostPointSpeed.GetInstance(),
			BattleBackImages.GetInstance(), BattleVoices.GetInstance(), BgmData.GetInstance(),
			UnitBaseData.GetInstance(), UnitGroupData.GetInstance(), Voices.GetInstance(),
			ItemData.GetInstance(), ItemShop.GetInstance(), ResumeSheetData.GetInstance(), SeriesData.GetInstance(),
			RoomBackImageData.GetInstance(), RoomGiftOdenData.GetInstance(), RoomLvUpStoryData.GetInstance(),
			RoomLvUpWordData.GetInstance(), RoomPocketMoneyRewardData.GetInstance(),
			FloatingData.GetInstance(), AbilityData.GetInstance(), AchievementData.GetInstance(), AttackCorrectionData.GetInstance(),
			EmblemData.GetInstance(), EmblemPartsData.GetInstance(), NeedLvUpData.GetInstance(),
			RelationAttackTypeToAbility.GetInstance(), RelationMoveTypeToAbility.GetInstance(), DispatchData.GetInstance(),
			MissionBaseData.GetInstance(), MissionBattleData.GetInstance(), MissionRewardData.GetInstance(),
			MissionInformationData.GetInstance(), MissionStageData.GetInstance(), MissionUnitData.GetInstance(),
			MissionRoomData.GetInstance(), MissionShopData.GetInstance(), MissionMiniGameData.GetInstance(),
			MissionOtherData.GetInstance(), MissionEventData.GetInstance(), MissionGachaData.GetInstance(),
			MissionItemData.GetInstance(), MissionLibraryData.GetInstance(), MissionLoginData.GetInstance(),
			EventStageLimitData.GetInstance(),
		};
	}

	// 端末に保存したバージョン (未取得、または保存したファイルが無ければ -1)
	private static int GetLocalVersion(string name)
	{
		if (!System.IO.File.Exists(Application.persistentDataPath + "/" + name)) {
			return -1;
		}
		return PlayerPrefs.GetInt(VERSION_KEY + name, -1);
	}

	// バージョン一覧にあるバージョン (一覧に無ければ端末のもの)
	private static int GetServerVersion(JSONObject list, string name)
	{
		return list.HasField(name) ? int.Parse(list.GetField(name).ToString()) : GetLocalVersion(name);
	}

	/// <summary>
	/// 端末に保存したバージョンの合計.
	/// </summary>
	public static int GetVersionTotal()
	{
		int total = 0;
		foreach (IMasterData data in GetTables()) {
			total += Mathf.Max(0, GetLocalVersion(data.GetName()));
		}
		return total;
	}

	/// <summary>
	/// バージョン一覧を取得して更新があるかを返す (更新が無ければローカルから読み込む).
	/// </summary>
	public static void ApiConnectMasterCheck(Action<bool, int> callback)
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.MASTER_VERSION_LIST), null, (string txt) => {
			JSONObject list = new JSONObject(txt);
			IMasterData[] tables = GetTables();
			bool isChange = false;
			int total = 0;
			foreach (IMasterData data in tables) {
				int version = GetServerVersion(list, data.GetName());
				isChange |= version != GetLocalVersion(data.GetName());
				total += Mathf.Max(0, version);
			}
			if (!isChange) {
				foreach (IMasterData data in tables) {
					data.Delete();
					data.LoadLocalData();
				}
			}
			callback(isChange, total);
		});
	}

	/// <summary>
	/// バージョンが変わったテーブルをダウンロードし、他はローカルから読み込む.
	/// </summary>
	public static IEnumerator CheckMasterDataVersion(MonoBehaviour owner, string iVersionList, uint connectFlag, Action<bool> callback, Action<uint> flagCallback = null)
	{
		if ((connectFlag & CONNECT_MASTER_DATA) != 0) {
			callback(true);
			yield break;
		}

		APIConnector api = SingletonMonoBehaviour<APIConnector>.Instance;
		JSONObject list = new JSONObject(iVersionList);
		IMasterData[] tables = GetTables();

		// 進捗状況表示
		WaitingBord waitingBord = WaitingBord.Find();
		if (waitingBord != null) {
			waitingBord.progressText.text = "0%";
			waitingBord.progressSlider.value = 0.0f;
			waitingBord.progressSlider.maxValue = 1.0f;
		}

		for (int i = 0; i < tables.Length; i++) {
			IMasterData data = tables[i];
			string name = data.GetName();
			int version = GetServerVersion(list, name);

			data.Delete();
			if (version == GetLocalVersion(name)) {
				data.LoadLocalData();
			} else {
				bool isWait = true;
				api.WWW(UrlDefine.Get(UrlDefine.Kind.NONE) + "master/" + name, null, (string txt) => {
					data.LoadFromJSON(txt);
					PlayerPrefs.SetInt(VERSION_KEY + name, version);
					isWait = false;
				});
				while (isWait && !api.GetErrorFlag()) {
					yield return null;
				}
				if (isWait) {
					PlayerPrefs.Save();
					callback(false);
					yield break;
				}
			}

			if (waitingBord != null) {
				float rate = (float)(i + 1) / tables.Length;
				waitingBord.progressText.text = string.Format("{0}%", Mathf.CeilToInt(rate * 100));
				waitingBord.progressSlider.value = rate;
			}
		}
		PlayerPrefs.Save();

		if (flagCallback != null) {
			flagCallback(CONNECT_MASTER_DATA);
		}
		callback(true);
	}
}
