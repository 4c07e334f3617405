/*
 * Voices.cs
 * Voices：ユニットのボイスのマスターデータ
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ライブラリのマスタデータクラス
/// </summary>
public class Voices : IMasterData {
    public const string FILE_NAME = "Voices";

	//ライブラリの情報のハッシュテーブル
	Dictionary<int, Data> mVoices;

	static Voices sInstance;

	/// <summary>
	/// インスタンス
	/// </summary>
	/// <returns>The instance.</returns>
	public static Voices GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new Voices();
		}

		return sInstance;
	}

	/// <summary>
	/// JOSONでサーバから送られてきた文字をデータ
	/// </summary>
	/// <param name="iJsonString">I json string.</param>
	public void LoadFromJSON(string iJsonString){

		JSONObject iJsonObject = new JSONObject(iJsonString);
		int iDataCount = iJsonObject.Count();
		sInstance.mVoices = new Dictionary<int, Data>();
		for (int i = 0; i < iDataCount; i++)
		{
			var iData = CreateData(iJsonObject[i]);
			sInstance.mVoices.Add(iData.Id, iData);
		}
        byte[] bbytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);

        AssetManager.SaveLocalMasterData(bbytes, FILE_NAME);
    }

	/// <summary>
	/// データの読み込みを行う（主にアプリを入れてきたタイミング
	/// </summary>
	public void LoadLocalData()
	{
        // ローカルにデータを読み込んで始める
        string json = AssetManager.LoadLocalMasterData(FILE_NAME);
        JSONObject json_object = new JSONObject(json);
        sInstance.mVoices = new Dictionary<int, Data>();
        int Count = json_object.Count();
        for (int i = 0; i < Count; i++)
        {
            var iData = CreateData(json_object[i]);
            sInstance.mVoices.Add(iData.Id, iData);
        }
    }

	/// <summary>
	/// データの作成
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="iJsonObject">I json object.</param>
	private static Data CreateData(JSONObject iJsonObject){
		Data iTempData = new Data ();
		iTempData.Id = iJsonObject.GetFieldAsInt ("id");
		iTempData.GroupId = iJsonObject.GetFieldAsInt ("group_id");
		iTempData.VoiceId = iJsonObject.GetFieldAsInt ("group_voice_id");
		iTempData.Rare = iJsonObject.GetFieldAsInt ("rare");
		return iTempData;
	}

	/// <summary>
	/// 取得したライブラリの対象情報の全て
	/// </summary>
	/// <returns>The all.</returns>
	public static Data[] GetAll(){
		return sInstance.mVoices.Values.ToArray ();
	}

	/// <summary>
	/// IDから引き出す
	/// </summary>
	/// <returns>The get.</returns>
	/// <param name="iId">I identifier.</param>
	public static Data Get(int iId){
		if (sInstance == null) {
			return default(Data);
		}
		if (sInstance.mVoices == null) {
			return default(Data);
		}

		if (!sInstance.mVoices.ContainsKey (iId)) {
			return default(Data);	
		}

		return sInstance.mVoices[iId];
	}


	/// <summary>
	/// ファイル名
	/// </summary>
	/// <returns>The file name.</returns>
	public string GetName()
    {
		return FILE_NAME ;
	}

	/// <summary>
	/// 削除
	/// </summary>
	public void Delete() 
	{
		if (mVoices != null)
        {
			mVoices.Clear ();
        }
	}

	/// <summary>
	/// データ構造体
	/// </summary>
	public struct Data{
		public int Id ;
		public int GroupId ;
		public int VoiceId ;
		public int Rare ;
	}
}
