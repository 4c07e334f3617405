/**
 * UserUnitVoice.cs
 * ユーザーが開放したボイスのデータ
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ユーザーが開放したライブラリのデータクラス
/// </summary>
public class UserUnitVoices
{
	
	/// <summary>
	/// PlayerPrefs key for the highest unlock count already announced to the player.
	/// </summary>
	const string	RELEASE_RECORD_COUNTER = "RELEASE_RECORD_COUNTER";
	const string	IS_NEXT_LIBRARY_OPEN_MESSAGE = "IS_NEXT_LIBRARY_OPEN_MESSAGE";
	/// <summary>
	/// Number of voice_lock_N fields read per entry, from voice_lock_1 to voice_lock_7.
	/// </summary>
	const int		VOICE_PATERN		= 7 ;											// ボイスの個数


	//データのハッシュテーブル
	Dictionary<int, Data> mUserUnitVoices;
	static UserUnitVoices sInstance;

	//ローカルに保存してある条件
	int mRecordCounter = 0 ;															// 開放したボイスをインクリメント
	/// <summary>
	/// Persisted high-water mark of mRecordCounter; a message is raised only when a fresh count
	/// exceeds it.
	/// </summary>
	int mReleaseRecordCounter = 0 ;

	/// <summary>
	/// 1 while an unlock message is pending, else 0; mirrored to PlayerPrefs under
	/// IS_NEXT_LIBRARY_OPEN_MESSAGE.
	/// </summary>
	int IsNextLibraryOpenMessage = 0 ;													//開放したメッセージがあるかない（おみくじを引いた消す）

	/// <summary>
	/// 初期化 ローカルのデータを参照しないとだめ
	/// </summary>
	UserUnitVoices()
	{
		// Both values come back from PlayerPrefs, defaulting to 0, so the comparison in
		// UpdateReleaseVoice spans app restarts.
		IsNextLibraryOpenMessage = PlayerPrefs.GetInt (IS_NEXT_LIBRARY_OPEN_MESSAGE, 0);
		mReleaseRecordCounter = PlayerPrefs.GetInt (RELEASE_RECORD_COUNTER, 0);
	}




	/// <summary>
	/// Jsonのデータから一時データを作成
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="iJSonObject">JSONObject</param>
	private Data CreateData(JSONObject iJSonObject)
	{
		Data iTempData = new Data();
		int[] iTempVoice = new int[VOICE_PATERN];

		iTempData.Id = int.Parse(iJSonObject.GetField("id").ToString());

		// Kind and unit_id arrive 1-based and are stored 0-based; for example, unit_id 3 and kind
		// 2 become UnitId 2, Kind 1 and Key 31.
		iTempData.Kind = int.Parse(iJSonObject.GetField("kind").ToString())-1;

		iTempData.UnitId = int.Parse(iJSonObject.GetField("unit_id").ToString())-1 ;

		iTempData.Key = ConversionKeyFlomID (iTempData.UnitId,iTempData.Kind);

		for (int i = 0; i < VOICE_PATERN; i++) {
			iTempVoice [i] = int.Parse (iJSonObject.GetField ("voice_lock_" + (i+1)).ToString ());

			// Every lock value other than 1 adds one to mRecordCounter, so the counter totals
			// these across all entries parsed since the last reset.
			if(iTempVoice[i] != 1)	mRecordCounter++;
		}

		iTempData.VoiceLocks = iTempVoice;

		return iTempData;
	}

	/// <summary>
	///  主にサーバーから送られてきたデータで更新するために、使われる書き換え
	/// </summary>
	/// <param name="iString">サーバーから送られてきたJOSN文字列</param>
	public void UpdateData(string iString){
		mRecordCounter = 0;
		// The dictionary is created by LoadUserUnitVoice, so that method has to run before this
		// call; a duplicate Key in the payload makes Dictionary.Add throw.
		sInstance.mUserUnitVoices.Clear ();
		JSONObject json_object = new JSONObject(iString);
		int iDataCount = json_object.Count();
		for (int i = 0; i < iDataCount; i++)
		{
			var iData = GetInstance().CreateData(json_object[i]);
			sInstance.mUserUnitVoices.Add(iData.Key, iData);
		}
		// 開放したレコードが増減したら開放したよのメッセージを出す
		UpdateReleaseVoice ();
	}

	public static bool CheckReleaseVoice()
	{
		// 実績解除のメッセージ
		if (GetInstance ().IsNextLibraryOpenMessage == 1) {
			GetInstance ().IsNextLibraryOpenMessage = 0;
			PlayerPrefs.SetInt (IS_NEXT_LIBRARY_OPEN_MESSAGE, GetInstance ().IsNextLibraryOpenMessage);
			return true;
		}
		return false;
	}

	/// <summary>
	/// ボイスのレコードを増えたらコメントを開放した事を知らせる（おみくじとかを引いた事）
	/// </summary>
	public static void UpdateReleaseVoice()
	{
		// 開放したレコードが増減したら開放したよのメッセージを出す
		if (GetInstance ().mReleaseRecordCounter < GetInstance ().mRecordCounter) {
			GetInstance ().mReleaseRecordCounter = GetInstance ().mRecordCounter;

			GetInstance ().IsNextLibraryOpenMessage = 1;
			PlayerPrefs.SetInt (IS_NEXT_LIBRARY_OPEN_MESSAGE, GetInstance ().IsNextLibraryOpenMessage);
			PlayerPrefs.SetInt (RELEASE_RECORD_COUNTER, GetInstance ().mReleaseRecordCounter);
		}
	}
	/// <summary>
	/// シングルトンの宣言
	/// </summary>
	/// <returns>The instance.</returns>
	public static UserUnitVoices GetInstance(){
		if (sInstance == null) {
			sInstance = new UserUnitVoices ();
		}
		return sInstance;
	}

	/// <summary>
	/// 取得したライブラリの対象情報の全て
	/// </summary>
	/// <returns>The all.</returns>
	public static Data[] GetAll(){
		// Returns null until LoadUserUnitVoice has built the dictionary.
		if (sInstance.mUserUnitVoices == null) {
			return null;
		}
		return sInstance.mUserUnitVoices.Values.ToArray ();
	}

	/// <summary>
	/// ユーザーが開放したデータの取得
	/// </summary>
	/// <param name="iId">I identifier.</param>
	public static Data Get(int iId)
	{
		if (sInstance == null) {
			// Each miss yields default(Data), with Key 0 and VoiceLocks null.
			return default(Data);
		}
		if (sInstance.mUserUnitVoices == null) {
			return default(Data);
		}
		if (!sInstance.mUserUnitVoices.ContainsKey (iId)) {
			return default(Data);
		}
		Data container;
		container = new Data ();
		sInstance.mUserUnitVoices.TryGetValue (iId, out container);
		return container;
	}

	public static Data Get(int iUnitId,int iKind)
	{
		// Expects the 0-based UnitId and Kind stored in Data: Get(2, 1) looks up key 31.
		int key = ConversionKeyFlomID (iUnitId, iKind);

		Data data = UserUnitVoices.Get (key);

		return data;
	}

	/// <summary>
	/// ユーザーがライブラリを開放した時に対象のデータを追加
	/// </summary>
	public static void Add(Data iData){

		// A duplicate keeps the existing entry and only logs; the unlock counters are not touched
		// here.
		if (sInstance.mUserUnitVoices.ContainsKey (iData.Key)) {
			Debug.LogError ("Dupulicate Key");
			return;
		}
		sInstance.mUserUnitVoices.Add(iData.Key, iData);
	}

	private static int ConversionKeyFlomID(int iUnitId , int iKind){
		// ユニットIDは、王様でも、1からスタートです
		return ((iUnitId+1) *10 ) +iKind;
	}


	/// <summary>
	/// ユーザーの解除したボイス開放データをセットアップ
	/// </summary>
	/// <param name="iStringData">I string data.</param>
	public void LoadUserUnitVoice(string iStringData)
	{
		JSONObject json_object = new JSONObject(iStringData);
		int iDataCount = json_object.Count();
		// A new dictionary replaces any previous one, and the counter restarts from 0 before
		// parsing.
		sInstance.mUserUnitVoices = new Dictionary<int, Data>();
		mRecordCounter = 0;
		for (int i = 0; i < iDataCount; i++)
		{
			var iData = CreateData(json_object[i]);
			sInstance.mUserUnitVoices.Add(iData.Key, iData);
		}
		// 開放したレコードが増減したら開放したよのメッセージを出す
		UpdateReleaseVoice ();
	}



	/// <summary>
	/// 取得したライブラリのデータ
	/// </summary>
	public struct Data
	{
		public int Id;
		public int UserId ;
		public int Kind ;
		public int UnitId;
		public int[] VoiceLocks;
		public int Key ;
	}
}
