/*
 * Downloads, checks, stores on disk and opens Unity asset bundles through one persistent
 * singleton. LoadManifestToCall fetches the platform manifest first. Once isReady is true,
 * GetDownloadUrls or GetDownloadUrlsAsync compare local files with expected CRC32 values.
 * LoadBundle then starts a coroutine that either reuses a matching local file or downloads,
 * CRC-checks and saves a new one. Coroutines report only through flags (IsAllBundleChecked,
 * IsNetWorkError, IsErrorBreak, IsErrorRetry) and the loaded and downloaded name lists, so callers
 * poll them; asset lookups map a resource path to a bundle name and open that bundle synchronously
 * from persistentDataPath into a temporary cache.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetManager : MonoBehaviour
{
	/// <summary>
	/// マニフェストのダウンロードの最大試行回数.
	/// </summary>
	private const int MANIFEST_LOAD_LIMIT = 3;

	/// <summary>
	/// 通信待ち最大秒数、これを超えるとエラー表示
	/// </summary>
	private const float TIMEOUT_SECONDS =  300f;

	/// <summary>
	/// Set by the first Awake; any later AssetManager destroys its own GameObject, so this keeps
	/// pointing at the first one.
	/// </summary>
	public static AssetManager instance;

	public float progressVal = 0f;

	/// <summary>
	/// Bundles opened by GetAssetBundleTemporary, keyed by the exact name passed in; created on
	/// first use and emptied by the Clear methods, which also unload them.
	/// </summary>
	Dictionary<String, AssetBundle> mTemporaryAssetBundles;

	/// <summary>
	/// Set while BundleLoadFromCache waits on an async file load and cleared when that load ends,
	/// so ClearLoaingAssetBundle can unload a finished but unreleased request.
	/// </summary>
	public AssetBundleCreateRequest loadingAssetBundleCreateRequest = null;		// ロード中のアセットバンドル

	/// <summary>
	/// Kept from LoadSceneBundle until ClearBundles unloads it.
	/// </summary>
	AssetBundle sceneAsset;

	/// <summary>
	/// Set when the manifest hash for a requested bundle starts with zeros; reset by each
	/// LoadBundle call that starts a coroutine.
	/// </summary>
	private bool mIsErrorBreak = false;
	private bool mIsErrorRetry = false;					// エラー入りのリトライ
	/// <summary>
	/// Raised when the manifest load times out or uses up its attempts; cleared by
	/// LoadManifestToCall and by a successful load.
	/// </summary>
	private bool mIsNetWorkError = false;
	/// <summary>
	/// Result of the latest local load or download, shared by BundleLoadFromCache and
	/// LoadBundleCoroutine; loads running together overwrite it, so read it only right after one
	/// finishes.
	/// </summary>
	private bool mIsCurrentLoadSuccess = false;
	/// <summary>
	/// Despite its comment, it is set when the manifest load ends, whether it succeeds, times out
	/// or runs out of attempts.
	/// </summary>
	private bool mIsAllBundleChecked = false;			// 全てのアセットバンドルの CRC比較が終わったか
	/// <summary>
	/// Failed manifest attempts; only Awake resets it, so the three-attempt limit counts across
	/// every LoadManifestToCall on this instance.
	/// </summary>
	private int mManifestLoadRetryCount = 0;

	/// <summary>
	/// マニエストBundleがダウンロードされているか.
	/// ダウンロードされている = Bundle情報、差分データの情報を含んでいる
	/// </summary>
	public bool isReady
	{
		get
		{
			// ReferenceEquals skips Unity's overloaded == and checks only whether a manifest
			// object has been assigned.
			return !ReferenceEquals(mManifest, null);
		}
	}

	public bool IsErrorBreak()
	{
		return mIsErrorBreak;
	}

	public bool IsErrorRetry()
	{
		return mIsErrorRetry;
	}

	public bool IsNetWorkError()
	{
		return mIsNetWorkError;
	}

	public bool IsAllBundleChecked()
	{
		return mIsAllBundleChecked;
	}

	/// <summary>
	/// Server root: the manifest URL is this plus mPlatform, and each bundle URL is this plus its
	/// bundle name.
	/// </summary>
	string mBundlesURLBase;
	string mPlatform;
	/// <summary>
	/// Holds a CRC32 instance only while GetCRC32 or CreateLocalCRC32Cache is running.
	/// </summary>
	System.Security.Cryptography.HashAlgorithm mHash;
	AssetBundleManifest mManifest;
	/// <summary>
	/// Read by BundleLoadFromCache, ForceUnloadAssetBundle and OnDisable.
	/// </summary>
	Dictionary<string, AssetBundle> mBundles;
	/// <summary>
	/// Names whose local file opened in BundleLoadFromCache; IsBundleLoaded and
	/// GetAssetAllFromBundle use it.
	/// </summary>
	List<string> mLoadSuccessBundles;
	/// <summary>
	/// Names downloaded and saved by LoadBundleCoroutine; a download does not add the name to
	/// mLoadSuccessBundles.
	/// </summary>
	List<string> mDownloadSuccessBundles;

	void Awake()
	{
		mManifest = null;
		mIsErrorRetry = false;
		mIsAllBundleChecked = false;
		mIsNetWorkError = false;
		mManifestLoadRetryCount = 0;

		// The flag resets above also run on a duplicate that is about to be destroyed; they only
		// touch that duplicate's own fields.
		if (instance != null)
		{
			// 某かの理由で2回目が呼ばれることがあった場合.
			Destroy(gameObject);
			return;
		}
		instance = this;
		mPlatform = GetPlatform();
		DontDestroyOnLoad(gameObject);

		mBundlesURLBase = UrlDefine.Get(UrlDefine.Kind.ASSET_BUNDLE_BASE);
		mBundles = new Dictionary<string, AssetBundle>();
		mLoadSuccessBundles = new List<string>();
		mDownloadSuccessBundles = new List<string>();
	}

	/// <summary>
	/// マニフェスト用BundleのDL更新開始
	/// </summary>
	public void LoadManifestToCall()
	{
		mIsNetWorkError = false;
		// With GetPlatform this gives base + "Android".
		StartCoroutine(LoadManifest(mBundlesURLBase + mPlatform));
	}

	IEnumerator LoadManifest(string iManifestURL)
	{
		mManifest = null;
		// The time query makes each request URL different, so a cached HTTP response is not reused
		// for the manifest.
		using (var www = new WWW(iManifestURL + "?time=" + Time.time))
		{
			float aElapsedSeconds = 0f;

			// Elapsed time adds up Time.deltaTime, which is scaled frame time, so the 300 second
			// limit follows game time rather than the wall clock.
			while (!www.isDone)
			{
				if (TIMEOUT_SECONDS < aElapsedSeconds)
				{
					OpenConnectionErrorModalMessage();
					mIsAllBundleChecked = true;
					mIsNetWorkError = true;
					// A timeout does not retry; it ends the check with a network error straight
					// away.
					yield break;
				}

				// 待ち時間を加算
				aElapsedSeconds += Time.deltaTime;

				yield return null;
			}
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError(www.error);

				mManifestLoadRetryCount++;
				// First failure sets the count to 1 and retries, the second sets 2 and retries,
				// the third sets 3 and gives up, so there are three attempts in all; each retry is
				// a new coroutine and this one ends.
				if (mManifestLoadRetryCount < MANIFEST_LOAD_LIMIT)
				{
					// リロードする
					StartCoroutine(LoadManifest(iManifestURL));
				}
				else
				{
					// 試行回数が上限に達した
					mIsAllBundleChecked = true;
					mIsNetWorkError = true;

					OpenConnectionErrorModalMessage();
				}

				yield break;
			}
			//Manifestロード
			progressVal = www.progress;
			
			// The manifest bundle holds one asset named AssetBundleManifest; the bundle is
			// unloaded with false afterwards so the loaded manifest object stays usable.
			mManifest = (AssetBundleManifest)www.assetBundle.LoadAsset("AssetBundleManifest", typeof(AssetBundleManifest));
			yield return null;
			
			www.assetBundle.Unload(false);			
			// IsAllBundleChecked turns true on every exit except a retry, so callers wait for it
			// and then read IsNetWorkError.
			mIsAllBundleChecked = true;
			mIsNetWorkError = false;
		}
	}

	private void OpenConnectionErrorModalMessage()
	{
		ModalMessage.Open(
			"接続が不安定です",
			"再度読み込み直します。\nこのエラーが続く場合、通信環境を確かめてアプリを再起動してお試しください。",
			() =>
			{
				// The dialog's only action sends the player back to the Title scene.
				SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
			},
			null,
			null);
	}

	/// <summary>
	/// キャラクター差分のアセットバンドルをアンロードする.
	/// 共通リソースのCrowdModelのテクスチャは何もしない.
	/// 現在は現状利用されていないキャラクター差分のテクスチャは強制アンロードしている.
	/// </summary>
	public void ClearCharaMotionTemporaryAssetBundles()
	{
		if (ReferenceEquals(mTemporaryAssetBundles, null))
		{
			return;
		}

		// Keys are collected first and removed afterwards, because changing a Dictionary while its
		// Keys are being enumerated throws.
		var removeKeys = new List<string>();

		foreach (var i in mTemporaryAssetBundles.Keys)
		{
			// The shared sprites/chara_ab bundle stays loaded; every other key starting with
			// sprites/chara_, such as sprites/chara_12, is unloaded together with its loaded
			// assets.
			if (i == "sprites/chara_ab")
			{
				continue;
			}

			if (!i.StartsWith("sprites/chara_"))
			{
				continue;
			}

			mTemporaryAssetBundles[i].Unload(true);
			removeKeys.Add(i);
		}

		foreach (var i in removeKeys)
		{
			mTemporaryAssetBundles.Remove(i);
		}

		SpriteLoader.ClearCharaSprite();

        // ここで GC.Collect() は呼ばないようにしてください。
	}

	AssetBundle GetAssetBundleTemporary(string iBundleName)
	{
		if (ReferenceEquals(mTemporaryAssetBundles, null))
		{
			mTemporaryAssetBundles = new Dictionary<String, AssetBundle>();
		}

		// Repeat requests for the same name return the bundle that is already open instead of
		// opening the file again, which Unity would refuse while it is loaded.
		if (mTemporaryAssetBundles.ContainsKey(iBundleName))
		{
			// キャッシュから返す.
			return mTemporaryAssetBundles[iBundleName];
		}

		var bundle = BundleLoadFromCacheSync(iBundleName);

		// A failed open gives null and is not cached, so the next request tries the file again.
		if (bundle != null)
		{
			mTemporaryAssetBundles.Add(iBundleName, bundle);
		}
		return bundle;
	}

	/// <summary>
	/// 一時的に使用していたアセットバンドルを全て解放する
	/// </summary>
	public void ClearAllTemporaryAssetBundles()
	{
		if (ReferenceEquals(mTemporaryAssetBundles, null))
		{
			return;
		}

		foreach (var i in mTemporaryAssetBundles.Keys)
		{
			// Null entries are skipped here but still dropped by the Clear below.
			if (mTemporaryAssetBundles[i] == null) continue;
			mTemporaryAssetBundles[i].Unload(true);

		}

		mTemporaryAssetBundles.Clear();
        // Runs after the unloads so assets freed by Unload(true) and the dropped references can be
        // reclaimed in one pass.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    public GameObject GetPrefabFromBundle(string iBundleName, string iAssetName)
	{
		// Takes the bundle name exactly as given, unlike GetAssetFromBundle, which maps a resource
		// path first.
		var bundle = GetAssetBundleTemporary(iBundleName);
		FormattedLog.LogAssetBundles("RequestBundleName : {0} -> {1}", iBundleName, bundle);
		return bundle.LoadAsset<GameObject>(iAssetName);
	}
	
	public Sprite GetSpriteFromBundle(string iBundleName, string iAtlasName, string iSpriteName)
	{
		var bundle = GetAssetBundleTemporary(iBundleName);
		
		// Loads every Sprite sub-asset of the atlas and returns the first one whose name matches,
		// or null if none does.
		Sprite[] spriteArray = bundle.LoadAssetWithSubAssets<Sprite>(iAtlasName);
		foreach (var sprite in spriteArray)
		{
			if (sprite.name == iSpriteName)
			{
				return sprite;
			}
		}
		return null;
	}
	
	public bool IsBundleLoaded(string bundleName)
	{
		return mLoadSuccessBundles.Contains(bundleName);
	}
	
	public bool IsBundleDownloaded(string bundleName)
	{
		return mDownloadSuccessBundles.Contains(bundleName);
	}
	
	public T GetAssetFromBundle<T>(string bundleName) where T : UnityEngine.Object
	{
		// The asset name is the last path segment: "Sprites/Shop/icon_01" gives asset "icon_01"
		// from bundle "sprites/shop/icon_01_ab".
		string path = System.Text.RegularExpressions.Regex.Replace(bundleName, "^.*/", string.Empty);
		return GetAssetFromBundle<T>(bundleName, path);
	}
	
	public T GetAssetFromBundle<T>(string bundleName, string assetName) where T : UnityEngine.Object
	{
		string bundlePath = GetBundleNameForPath(bundleName);
		var bundle = GetAssetBundleTemporary(bundlePath);
		return bundle.LoadAsset<T>(assetName);
	}
	
	public T[] GetAssetAllFromBundle<T>(string bundleName) where T : UnityEngine.Object
	{
		string bundlePath = GetBundleNameForPath(bundleName);
		// Returns null until BundleLoadFromCache has confirmed the bundle file opens.
		if (!IsBundleLoaded(bundlePath))
		{
			return null;
		}
		var bundle = GetAssetBundleTemporary(bundlePath);
		return bundle.LoadAllAssets<T>();
	}
	
	public T[] GetAssetAllFromBundleAndPackingFile<T>(string bundleName, string assetName) where T : UnityEngine.Object
	{
		string bundlePath = GetBundleNameForPath(bundleName);
		Debug.Log("GetAssetAllFromBundleAndPackingFile.bundleName=" + bundleName + " : " + assetName + " -> " + bundlePath);
		
		// Without this, "sprites/chara_ab" would map to "sprites_ab", since stripping the last
		// segment leaves "sprites" and only the default rule applies.
		if (bundleName.EndsWith("_ab"))
		{
			// _ab で終わっているものは、_ab を付けないでください.
			bundlePath = bundleName;
		}
		
		var bundle = GetAssetBundleTemporary(bundlePath);
		if (bundle == null)
		{
			return null;
		}
		
		T[] toret = bundle.LoadAssetWithSubAssets<T>(assetName);
		return toret;
	}
	
	public void ClearBundles()
	{
		ClearAllTemporaryAssetBundles();
		if (sceneAsset != null)
		{
			sceneAsset.Unload(true);
			sceneAsset = null;
		}
		
		mLoadSuccessBundles.Clear();
		mDownloadSuccessBundles.Clear();
	}
	
	public List<string> GetDownloadUrls()
	{
		// Needs the manifest (isReady), and returns bundle names rather than full URLs; it checks
		// only that the file exists, not its CRC.
		string[] bundles = mManifest.GetAllAssetBundles();
		List<string> urls = new List<string>();
		
		for (int i = 0; i < bundles.Length; i++)
		{
			string bundleName = bundles[i];
			// prefabs_ab is never listed for download here.
			if (bundleName == "prefabs_ab") continue;

			string aLocalBundlePath = this.GetLocalBundlePath(bundleName);
			bool aLocalFileExist = System.IO.File.Exists(aLocalBundlePath);
			if (!aLocalFileExist)
			{
				urls.Add(bundleName);
			}
		}
		
		return urls;
	}

	public IEnumerator GetDownloadUrlsAsync(Dictionary<string,uint> iBundleCRCPairs, List<string> oUrls)
	{
		// Collections before and after bound the garbage left by reading and hashing many files.
		GC.Collect();

		AssetBundleLoad.Instance.SetWaitingBord(0, 1.0f, false);
		
		float i =0;
		float maxCount = iBundleCRCPairs.Count;
		DateTime startTime = DateTime.Now;
		// Each bundle whose local file is missing or has a different CRC is added to oUrls, and
		// any stale file and its _crc cache are deleted.
		foreach (string iBundleName in iBundleCRCPairs.Keys)
		{
			if (!CheckLocalBundle(iBundleName, iBundleCRCPairs[iBundleName]))
			{
				oUrls.Add(iBundleName);
				
				// 古いローカルデーターが存在していたら消す
				ClearOldBundleAndCRC(iBundleName);
			}

			i++;

			// With 3 bundles, after the first rate is 0.333 and CeilToInt shows "34%"; the last
			// always shows "100%".
			float rate = (i/maxCount);
			AssetBundleLoad.Instance.SetWaitingBordProgress
			(
				rate,
				string.Format("{0}%", Mathf.CeilToInt(rate * 100))
			);
			
			TimeSpan wkTimeSpan = DateTime.Now - startTime;
			
			// Yields one frame after each second of wall-clock work so the progress board can
			// redraw during long checks.
			if (wkTimeSpan.TotalSeconds >= 1.0f)
			{
				startTime = DateTime.Now;
				yield return null;
			}
		}
		yield return null;
		
		GC.Collect();
	}
		
	/// <summary>
	/// ローカルに保存されたアセットバンドルを読み込む
	/// </summary>
	/// <param name="bundleName">バンドル名</param>
	/// <returns>true=成功、false=coroutineを使って読み込む</returns>
	public bool LoadBundle(string bundleName, UInt32 iCRC)
	{
		// Returns true only when the bundle was already confirmed loaded; otherwise the caller
		// polls IsBundleLoaded, IsBundleDownloaded and the error flags.
		if (IsBundleLoaded(bundleName))
		{
			return true;
		}
		
		mIsErrorBreak = false;
		mIsErrorRetry = false;
		
		// ローカルのアセットバンドルをロードする.
		StartCoroutine(LoadBundleCoroutine(bundleName, iCRC));
		return false;
	}
	
	IEnumerator LoadBundleCoroutine(string iBundleName, UInt32 iExpectedCRC)
	{
		// すでにロードされていた
		if (IsBundleLoaded(iBundleName))
		{
			yield break;
		}
		
		var aHash = mManifest.GetAssetBundleHash(iBundleName);
		string url = mBundlesURLBase + iBundleName;
		
		// A manifest hash beginning with "0000" marks the bundle as unusable: the manifest's
		// bundle list is logged and the load stops with IsErrorBreak and no retry.
		if(aHash.ToString().StartsWith("0000"))
		{
			string aStr = string.Empty;
			foreach (string temp in mManifest.GetAllAssetBundles())
			{
				aStr = aStr + temp + ",\n";
			}
			Debug.Log("Error!\n" + aStr);
			
			// ダウンロードに失敗しているファイルのハッシュは、"00000000000000000000000000000000"であることが確約されているのでエラー
			mIsErrorBreak = true;
			yield break;
		}
		
		mIsCurrentLoadSuccess = false;
		// Tries the local file first; BundleLoadFromCache sets mIsCurrentLoadSuccess only if it
		// matches the CRC and opens.
		yield return BundleLoadFromCache(iBundleName, iExpectedCRC);
		
		if (mIsCurrentLoadSuccess)
		{
			// ローカルからロールできた
			yield break;
		}
		// The bundle URL has no cache-busting query, unlike the manifest URL.
		using (var www = new WWW(url))
		{
			/// <summary>
			/// 経過時間
			/// </summary>
			float aElapsedSeconds = 0f;
			
			while (!www.isDone)
			{
				// 待ち時間を加算
				aElapsedSeconds += Time.deltaTime;

				progressVal = www.progress;
				
				// ダウンロードが中断されていないか ダウンロード最大待ち時間より大きくなったら中断
				// ネットワークに接続 CRCチェック
				if (TIMEOUT_SECONDS < aElapsedSeconds)
				{
					// タイムアウトしたので、エラー画面
					mIsErrorRetry = true;
					FormattedLog.LogAssetBundles("LoadBundleCoroutine, TimeOut : {0}", iBundleName);

					// www に旧Downloadのデータが残ってしまう気がするので,Disposeを追加
					www.Dispose();

					yield break;
				}
				yield return null;

				// エラーがなければダウンロードが終わるまで繰り返し判定
				if (!string.IsNullOrEmpty(www.error))
				{
					break;
				}
			}
			if (!string.IsNullOrEmpty(www.error))
			{
				// ダウンロードエラーなので、リトライ対象
				mIsErrorRetry = true;
				FormattedLog.LogAssetBundles("LoadBundleCoroutine, Error : {0}, File : {1}", www.error, iBundleName);
				// www に旧Downloadのデータが残ってしまう気がするので,Disposeを追加
				www.Dispose();
				yield break;
			}
			
			//CRC32比較
			if (GetCRC32(www.bytes) != iExpectedCRC)
			{
				// CRC不一致なので、リトライ対象
				mIsErrorRetry = true;
				FormattedLog.LogAssetBundles("LoadBundleCoroutine, Error CRC MissMatch : {0}", iBundleName);
				// www に旧Downloadのデータが残ってしまう気がするので,Disposeを追加
				www.Dispose();
				yield break;
			}
			
			//クライアントに保存
			string aLocalBundlePath = GetLocalBundlePath(iBundleName);
			// An existing file is deleted before writing, so the saved copy is always the latest
			// verified download.
			if (System.IO.File.Exists(aLocalBundlePath))
			{
				System.IO.File.Delete(aLocalBundlePath);
			}
			FormattedLog.LogAssetBundles("LoadBundleCoroutine, Save LocalFile : {0}", aLocalBundlePath);
			System.IO.File.WriteAllBytes(aLocalBundlePath, www.bytes);
			// The _crc cache is built from the saved file so later CheckLocalBundle calls can skip
			// hashing the whole bundle.
			CreateLocalCRC32Cache(aLocalBundlePath);
		}
		GC.Collect();
		// 成功した
		mIsCurrentLoadSuccess = true;
		// This records a download, not a load; IsBundleLoaded stays false until a later
		// BundleLoadFromCache opens the file.
		mDownloadSuccessBundles.Add(iBundleName);
	}
	 
	public void ClearLoaingAssetBundle()
	{
		// Only a completed request is released; one still in progress is left alone.
		if (loadingAssetBundleCreateRequest != null && loadingAssetBundleCreateRequest.isDone)
		{
			if (loadingAssetBundleCreateRequest.assetBundle != null)
			{
				loadingAssetBundleCreateRequest.assetBundle.Unload(true);
			}
			loadingAssetBundleCreateRequest = null;
		}
	}
	
	IEnumerator BundleLoadFromCache(string iBundleName, UInt32 iExpectedCRC = 0)
	{
		// アセットバンドルファイルがローカルキャッシュ内にあるかチェック
		if (iExpectedCRC != 0 && !CheckLocalBundle(iBundleName, iExpectedCRC))
		{
			mIsCurrentLoadSuccess = false;
			yield break;
		}
		mIsCurrentLoadSuccess = false;
		AssetBundleCreateRequest aRequsest = AssetBundle.LoadFromFileAsync(GetLocalBundlePath(iBundleName));
		loadingAssetBundleCreateRequest = aRequsest;
		
		yield return new WaitUntil(() =>
		{
			return aRequsest.isDone.Equals(true);
		});
		
		if (aRequsest.assetBundle == null)
		{
			// Bundle読み込み失敗
			yield break;
		}
		
		// The bundle is opened only to prove the file is readable, then unloaded with true at
		// once; assets are later read through GetAssetBundleTemporary, which opens it again. A
		// name already in mBundles leaves the bundle open and the result false.
		if (!mBundles.ContainsKey(iBundleName))
		{
			mIsCurrentLoadSuccess = true;
			mLoadSuccessBundles.Add(iBundleName);
			aRequsest.assetBundle.Unload(true);
			aRequsest = null;
		}
		loadingAssetBundleCreateRequest = null;
	}
	
	public void LoadSceneBundle()
	{
		// Opened synchronously and kept in sceneAsset until ClearBundles.
		sceneAsset = AssetBundle.LoadFromFile(GetLocalBundlePath("scenes_ab"));
	}
	
	AssetBundle BundleLoadFromCacheSync(string iBundleName)
	{
		return AssetBundle.LoadFromFile(GetLocalBundlePath(iBundleName));
	}
	
	public bool CheckLocalBundle(string iBundleName, uint iExpectedCRC)
	{
		if (!System.IO.File.Exists(GetLocalBundlePath(iBundleName)))
		{
			// ローカルファイルが存在しない

			return false;
		}
		
		uint aLocalCRC = 0;
		// The _crc cache is used when present; otherwise the whole file is read and hashed, which
		// is slower for large bundles.
		if (HasLocalCRC32Cache(iBundleName))
		{
			aLocalCRC = LoadLocalCRC32Cache(iBundleName);
		}
		else
		{
			aLocalCRC = GetCRC32(System.IO.File.ReadAllBytes(GetLocalBundlePath(iBundleName)));
		}
		
		return (iExpectedCRC == aLocalCRC);
	}
	
	private void ClearOldBundleAndCRC(string iBundleName)
	{
		string aLocalBundlePath = GetLocalBundlePath(iBundleName);
		if (System.IO.File.Exists(aLocalBundlePath))
		{
			System.IO.File.Delete(aLocalBundlePath);
		}
		
		// The cache file is the bundle's local path plus "_crc", matching HasLocalCRC32Cache and
		// CreateLocalCRC32Cache.
		string aLocalBundleCrcPath = aLocalBundlePath + "_crc";
		if (System.IO.File.Exists(aLocalBundleCrcPath))
		{
			System.IO.File.Delete(aLocalBundleCrcPath);
		}
	}
	
	/// <summary>
	/// ローカルに保存されているアセットバンドルファイルを全て削除する
	/// </summary>
	public static void ClearAllLocalBundles()
	{
		// Deletes every top-level file in persistentDataPath, including _crc caches and master
		// data saved by SaveLocalMasterData; subfolders are not touched.
		string[] paths = System.IO.Directory.GetFiles(Application.persistentDataPath);
		foreach (string path in paths)
		{
			System.IO.File.Delete(path);
		}
	}
	
	private string GetLocalBundlePath(string iBundleName)
	{
		// アセットバンドルの名前がPATHになるので、PATHに使えない文字を置換する
		iBundleName = iBundleName.Replace("/", "___");
		return Application.persistentDataPath + "/" + iBundleName;
	}
	
	public static void SaveLocalMasterData(byte[] iData, string iMasterDataName)
	{
		// バンドルの名前がPATHになるので、PATHに使えない文字を置換する
		var aMasterDataName = iMasterDataName.Replace("/", "___");
		
		aMasterDataName = Application.persistentDataPath + "/" + aMasterDataName;
		if (System.IO.File.Exists(aMasterDataName))
		{
			System.IO.File.Delete(aMasterDataName);
		}
		System.IO.File.WriteAllBytes(aMasterDataName, iData);
	}
	
	public static string LoadLocalMasterData(string iMasterDataName)
	{
		// バンドルの名前がPATHになるので、PATHに使えない文字を置換する
		var aMasterDataName = iMasterDataName.Replace("/", "___");
		
		aMasterDataName = Application.persistentDataPath + "/" + aMasterDataName;
		
		if (!System.IO.File.Exists(aMasterDataName))
		{
			return String.Empty;
		}
		
		byte[] aTempByte = System.IO.File.ReadAllBytes(aMasterDataName);
		
		// Bytes are decoded as UTF-8; a missing file gives an empty string instead of throwing.
		string result = System.Text.Encoding.UTF8.GetString(aTempByte);
		return result;
	}
	
	uint GetCRC32(byte[] iBytes)
	{
		mHash = new Kadzus.CRC32();
		byte[] aComputeBytes = mHash.ComputeHash(iBytes);
		mHash.Clear();
		mHash = null;
		
		// The first four hash bytes are joined big-endian: 0x12, 0x34, 0x56, 0x78 give 0x12345678;
		// the int sum keeps the right 32 bits and the cast restores them as unsigned.
		return (uint)((aComputeBytes[0] << 24) + (aComputeBytes[1] << 16) + (aComputeBytes[2] << 8) + aComputeBytes[3]);
	}

	/// <summary>
	/// CRC32の比較の高速化のため、CRC32の値をキャッシュするようにした
	/// </summary>
	/// <param name="iBundleName">バンドル名</param>
	/// <returns>生成されているか否か</returns>
	bool HasLocalCRC32Cache(string iBundleName)
	{
		// バンドルの名前がPATHになるので、PATHに使えない文字を置換する
		var aBundleName = iBundleName.Replace("/", "___");
		aBundleName = Application.persistentDataPath + "/" + aBundleName + "_crc";
		return System.IO.File.Exists(aBundleName);
	}

	/// <summary>
	/// CRC32のキャッシュを取得します（高速処理用）
	/// </summary>
	/// <param name="iBundleName">バンドル名</param>
	/// <returns>作成されたCRC32のキャッシュ</returns>
	uint LoadLocalCRC32Cache(string iBundleName)
	{
		// バンドルの名前がPATHになるので、PATHに使えない文字を置換する
		var bundleName = iBundleName.Replace("/", "___");
		bundleName = Application.persistentDataPath + "/" + bundleName + "_crc";

		byte[] aTempByte = System.IO.File.ReadAllBytes(bundleName);

		// Same byte order as GetCRC32, so a cached value compares equal to a freshly computed one.
		return (uint)((aTempByte[0] << 24) + (aTempByte[1] << 16) + (aTempByte[2] << 8) + aTempByte[3]);
	}

	/// <summary>
	/// CRC32のキャッシュを生成します（高速処理用）
	/// </summary>
	/// <param name="iBundleName">バンドル名</param>
	void CreateLocalCRC32Cache(string iBundleName)
	{
		// Despite the parameter name, it takes the full local file path, as LoadBundleCoroutine
		// passes; it reads the file back and writes the raw four hash bytes next to it with a _crc
		// suffix.
		mHash = new Kadzus.CRC32();
		byte[] aComputeBytes = mHash.ComputeHash(System.IO.File.ReadAllBytes(iBundleName));

		var bundleName = iBundleName + "_crc";
		if (System.IO.File.Exists(bundleName))
		{
			System.IO.File.Delete(bundleName);
		}

		System.IO.File.WriteAllBytes(bundleName, aComputeBytes);
	}
	
	public IEnumerator ForceUnloadAssetBundle(string iBundleName, bool aIsReload)
	{
		// アセットバンドルの名前がPATHになるので、PATHに使えない文字を置換する
		var aInnerBundleName = GetLocalBundlePath(iBundleName);
		// Keys here are full local paths, so the bundle name is turned into one first.
		if (!mBundles.ContainsKey(aInnerBundleName))
			yield break;
		
		if(mBundles[aInnerBundleName] == null)
			yield break;
		
		mBundles[aInnerBundleName].Unload(true);
		GC.Collect();
		
		if (aIsReload)
			yield return BundleLoadFromCache(iBundleName);
	}
	
	void OnDisable()
	{
		Debug.Log("Unloading Bundles");
		// A disabled duplicate (instance already set by another) still has null mBundles, because
		// Awake returned before creating it.
		if (instance == null || mBundles == null) return;
		
		// アンロードできずにDictionaryに停留しているアセットの解放
		foreach (var bundle in this.mBundles)
		{
			if (bundle.Value != null)
			{
				// Unload(false) frees the bundle but keeps assets already loaded from it alive.
				bundle.Value.Unload(false);
			}
		}
		
		mBundles.Clear();
		Debug.Log("Bundles Unloaded");
	}
	
	string GetPlatform()
	{
		// Always "Android"; this string is appended to the bundle base URL to find the manifest.
		return "Android";
	}
	
	/// <summary>
	/// ファイルパスに基づき、アセットバンドルを作成してもらう際のバンドル名を作成する
	/// </summary>
	/// <param name="path">ファイルパス</param>
	/// <returns>アセットバンドル名（_abで終わる）</returns>
	string GetBundleNameForPath(string path)
	{
		string bName = path.ToLower();
		// The directory part becomes bName: "Sprites/Chara/chara_12" gives "sprites/chara".
		bName = System.Text.RegularExpressions.Regex.Replace(bName, "\\/[^\\/]*$", string.Empty);
		int num;
		//キャラクターのやつは特殊
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/chara$") && System.Text.RegularExpressions.Regex.IsMatch(path, "chara_[0-9]+$"))
		{
			Debug.Log("charaBundleName  path : " + path + "   bName : " + bName);
			// For example "Sprites/Chara/chara_12" returns "sprites/chara_12", with no _ab suffix.
			num = int.Parse(System.Text.RegularExpressions.Regex.Replace(path, ".*chara_", string.Empty));
			bName = bName + "_" + (num);
			return bName;
		}
		
		// [バトル背景]
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/battle_bg") && System.Text.RegularExpressions.Regex.IsMatch(path, "battle_bg_[_0-9]+$"))
		{
			string fileName = System.Text.RegularExpressions.Regex.Replace(path, ".*battle_bg_", string.Empty);
			// "battle_bg_3" gives "sprites/battle_bg_03"; "battle_bg_1_3" gives
			// "sprites/battle_bg_ex_01", dropping the series ID. A path in that folder that fits
			// neither pattern falls through to the sprites/battle rule further down.
			if (System.Text.RegularExpressions.Regex.IsMatch(path, "battle_bg_[0-9]+$"))
			{
				// ・バトル背景(その他) battle_bg_[通しID] の形式  (例：battle_bg_1)
				return bName + "_" + int.Parse(fileName).ToString("D2");
			}
			else
			{
				// ・バトル背景(クエスト・イベント) battle_bg_[背景種類固有ID]_[シリーズID] の形式  (例：battle_bg_1_3)
				var fileNameArray = fileName.Split('_');
				return bName + "_ex_" + int.Parse(fileNameArray[0]).ToString("D2");
			}
		}
		
		// クエストマップ
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/mapbg"))
		{
			// "mapbg_2_5" gives "sprites/mapbg_02_05"; any other name returns the path with
			// "mapbg/" removed and no _ab.
			if (System.Text.RegularExpressions.Regex.IsMatch(path, "(mapbg|mapline)_[_0-9]+$"))
			{
				string fileName = System.Text.RegularExpressions.Regex.Replace(path, ".*(mapbg|mapline)_", string.Empty);
				var fileNameArray = fileName.Split('_');
				return string.Format("{0}_{1}_{2}", bName, int.Parse(fileNameArray[0]).ToString("D2"), int.Parse(fileNameArray[1]).ToString("D2"));
			}
			else
			{
				string fileName = System.Text.RegularExpressions.Regex.Replace(path, "mapbg/", string.Empty);
				return fileName;
			}
		}
		
		// [部屋背景]
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/room_bg") && System.Text.RegularExpressions.Regex.IsMatch(path, "room_bg_[_0-9]+$"))
		{
			string fileName = System.Text.RegularExpressions.Regex.Replace(path, ".*room_bg_", string.Empty);
			
			if (System.Text.RegularExpressions.Regex.IsMatch(path, "room_bg_[0-9]+$"))
			{
				// ・部屋背景(通常) room_bg_[部屋ID] の形式  (例：room_bg_1)
				return bName + "_" + int.Parse(fileName).ToString("D2");
			}
			else
			{
				// ・部屋背景(イベント)
				// room_bg_[背景種類固有ID]_[シリーズID] の形式  (例：room_bg_1_3)
				var fileNameArray = fileName.Split('_');
				return bName + "_ex_" + int.Parse(fileNameArray[0]).ToString("D2");
			}
		}
		
		// [ログインボーナス背景]
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/loginbonus_bg"))
		{
			// Numbers are padded to four digits: "loginbonus_bg_7" gives
			// "sprites/loginbonus_bg_0007" and "loginbonus_bg_sp_1" gives
			// "sprites/loginbonus_bg_sp_0001"; a part after the prefix that is not a number makes
			// int.Parse throw.
			if (System.Text.RegularExpressions.Regex.IsMatch(GetFileName(path), "loginbonus_bg_sp_[_0-9]+$"))
			{
				// 季節実装時は  loginbonus_bg_sp_[つなぎID] の形へ変更(例：loginbonus_bg_sp_1)  デフォは loginbonus_bg_[つなぎID] のまま  (例：loginbonus_bg_1)
				string fileName = System.Text.RegularExpressions.Regex.Replace(GetFileName(path), "loginbonus_bg_sp_", string.Empty);
				var fileNameArray = fileName.Split('_');
				return string.Format("{0}_sp_{1}", bName, int.Parse(fileNameArray[0]).ToString("D4"));
			}
			else
			{
				string fileName = System.Text.RegularExpressions.Regex.Replace(GetFileName(path), "loginbonus_bg_", string.Empty);
				var fileNameArray = fileName.Split('_');
				return string.Format("{0}_{1}", bName, int.Parse(fileNameArray[0]).ToString("D4"));
			}
		}
		
		// キャラクター画像
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/chara/chara_g"))
		{
			// No slash is inserted, so a file "001" gives "sprites/chara/chara_g001_ab".
			return "sprites/chara/chara_g" + GetFileName(path) + "_ab";
		}
		
		// バトル用UI
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/battle"))
		{
			return "sprites/battle/" + GetFileName(path) + "_ab";
		}
		
		// ガチャ
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/gacha"))
		{
			return "sprites/gacha/" + GetFileName(path) + "_ab";
		}
		
		// BGM
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sounds/bgm"))
		{
			// "bgm_5" gives "sounds/bgm/bgm_05" without _ab; other names get the "sound/bgm/"
			// prefix.
			string fileName = System.Text.RegularExpressions.Regex.Replace(GetFileName(path), "bgm_", string.Empty);
			if (System.Text.RegularExpressions.Regex.IsMatch(GetFileName(path), "bgm_[0-9]+$"))
			{
				// BGM 自体は1ファイルずつ bgm_00_ab、bgm_01_ab のような用に1BGM 1ファイルとして DL する設計にしているので。
				// ただしシーン端末へ持たせるファイルなのでローカルファイル作成時は手つかず
				//・BGM(その他) bgm_[通しID] の形式  bgm_00からの通し番号(例：bgm_05)
				return bName + "/bgm_" + int.Parse(fileName).ToString("D2");
			}
			else
			{
				// シーン端末へ持たせるファイルなのでローカルファイル作成時は特殊対応を入れています
				return "sound/bgm/" + GetFileName(path);
			}
		}
		
		// Patterns are unanchored, so order matters: the earlier battle_bg, mapbg and
		// loginbonus_bg rules must stay above sprites/battle, sprites/map and sprites/loginbonus,
		// which would also match them.
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/daily_minigame"))
		{
			return "sprites/daily_minigame/" + GetFileName(path) + "_ab";
		}
		
		// クエストマップ
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/map"))
		{
			return "sprites/map/" + GetFileName(path) + "_ab";
		}
		
		// ミッションアイコン
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/mission"))
		{
			return "sprites/mission/" + GetFileName(path) + "_ab";
		}
		
		// 部隊TOPのキャラ
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/team"))
		{
			return "sprites/team/" + GetFileName(path) + "_ab";
		}
		
		// ショップ
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/shop"))
		{
			return "sprites/shop/" + GetFileName(path) + "_ab";
		}
		
		// 図鑑
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/library"))
		{
			return "sprites/library/" + GetFileName(path) + "_ab";
		}
		
		// 休憩所
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/resume"))
		{
			return "sprites/resume/" + GetFileName(path) + "_ab";
		}
		
		// ログインボーナス用
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/loginbonus"))
		{
			return "sprites/loginbonus/" + GetFileName(path) + "_ab";
		}
		
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/chara_thumbnail"))
		{
			return "sprites/chara_thumbnail/" + GetFileName(path) + "_ab";
		}
		
		// EX記事出撃直接キー表示
		if (System.Text.RegularExpressions.Regex.IsMatch(bName, "sprites/series") && System.Text.RegularExpressions.Regex.IsMatch(GetFileName(path), "series"))
		{
			// 直接キー入力時は series_ab だが、通常時は series_event_ab が呼ばれるので例外にして合わせた
			return "sprites/series/" + GetFileName(path) + "_ab";
		}
		
		// デフォルトは --> _ab
		return bName + "_ab";
	}
	
	static string GetFileName(string path)
	{
		// Removes the directories and everything from the first dot, so "a/b/icon.v2.png" gives
		// "icon".
		string aName = System.Text.RegularExpressions.Regex.Replace(path, "^.*/", string.Empty);
		aName = System.Text.RegularExpressions.Regex.Replace(aName, "\\..*$", string.Empty);
		return aName;
	}
}
