using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アセットバンドル一覧(csv: 1行に「バンドル名,CRC32」)を取得し、
/// 変わったバンドルをAssetManagerでダウンロードする。AssetManagerと同じGameObjectに付く
/// </summary>
public class AssetBundleLoad : SingletonMonoBehaviour<AssetBundleLoad>
{
	private const int RETRY_LIMIT = 3;

	public static bool loadAllAsset = false;	// 全バンドルの読み込みが終わったか
	public static bool csvChecked = false;		// 一覧の更新チェックが終わったか
	public static string csvString = string.Empty;	// 取得済みの一覧

	public GameObject waitingBordObj;

	IEnumerator Start()
	{
		loadAllAsset = false;
		while (!AssetManager.instance.IsAllBundleChecked()) {
			yield return null;
		}
		if (!AssetManager.instance.IsNetWorkError()) {
			yield return StartCoroutine(LoadAllBundle());
		}
	}

	/// <summary>
	/// 全バンドルを読み直す
	/// </summary>
	public void ReloadAllBundle()
	{
		StopAllCoroutines();
		AssetManager.instance.ClearBundles();
		StartCoroutine(LoadAllBundle());
	}

	/// <summary>
	/// 一覧を受け取り、変わっていれば読み直す
	/// </summary>
	public void OnCSVDownload(string text)
	{
		StartCoroutine(CheckCSV(text));
	}

	private IEnumerator CheckCSV(string text)
	{
		if (text != csvString) {
			csvString = text;
			yield return StartCoroutine(LoadAllBundle());
		}
		csvChecked = true;
	}

	private IEnumerator LoadAllBundle()
	{
		loadAllAsset = false;
		AssetManager manager = AssetManager.instance;
		if (string.IsNullOrEmpty(csvString)) {
			bool isWait = true;
			SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.ASSET_BUNDLE_LIST) + "?time=" + Time.time, null,
				(string text) => { csvString = text; isWait = false; });
			while (isWait) {
				yield return null;
			}
		}

		var crcPairs = ParseCSV(csvString);
		var urls = new List<string>();
		yield return StartCoroutine(manager.GetDownloadUrlsAsync(crcPairs, urls));

		SetWaitingBord(0, urls.Count, true);
		for (int i = 0; i < urls.Count; i++) {
			string bundleName = urls[i];
			int retry = 0;
			bool downloaded = manager.IsBundleDownloaded(bundleName);
			while (!manager.LoadBundle(bundleName, crcPairs[bundleName])) {
				while (!manager.IsBundleLoaded(bundleName) && manager.IsBundleDownloaded(bundleName) == downloaded
					&& !manager.IsErrorRetry() && !manager.IsErrorBreak()) {
					yield return null;
				}
				if (manager.IsErrorBreak() || (manager.IsErrorRetry() && ++retry >= RETRY_LIMIT)) {
					OpenErrorModal();
					yield break;
				}
				downloaded = manager.IsBundleDownloaded(bundleName);
			}
			SetWaitingBordProgress(i + 1, string.Format("{0}/{1}", i + 1, urls.Count));
		}
		WaitingBord.Delete();

		GlobalData.Get().first_download = 1;
		GlobalData.Get().need_redownload_assetbundle = false;
		loadAllAsset = true;
	}

	private static Dictionary<string, uint> ParseCSV(string csv)
	{
		var crcPairs = new Dictionary<string, uint>();
		foreach (string line in csv.Split('\n')) {
			string[] cols = line.Trim().Split(',');
			uint crc;
			if (cols.Length >= 2 && uint.TryParse(cols[1], out crc)) {
				crcPairs[cols[0]] = crc;
			}
		}
		return crcPairs;
	}

	private void OpenErrorModal()
	{
		WaitingBord.Delete();
		GameStrings strings = GameStrings.GetInstance();
		ModalMessage.Open(strings.GetString("ERROR_CONNECTION_FAILED"), strings.GetString("ERROR_SUGGEST_CHECK_CONNECTION"),
			() => SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title"));
	}

	/// <summary>
	/// 待機ボードを出す
	/// </summary>
	/// <param name="isDownload">ダウンロード表示か(falseは読み込み表示)</param>
	public void SetWaitingBord(int value, float maxValue, bool isDownload)
	{
		WaitingBord wb = WaitingBord.Find();
		if (wb == null) {
			wb = WaitingBord.Create(waitingBordObj);
		}
		wb.SetView(isDownload);
		wb.progressSlider.maxValue = maxValue;
		wb.progressSlider.value = value;
	}

	public void SetWaitingBordProgress(float value, string text)
	{
		WaitingBord wb = WaitingBord.Find();
		if (wb != null) {
			wb.progressSlider.value = value;
			wb.progressText.text = text;
		}
	}
}
