/*
 * Holds the shop item master table in a static singleton list, loaded either from a downloaded
 * JSON array, whose raw text is also saved locally, or from that saved copy. Items are found by id
 * or by item category, and GetMaxID derives a next id from the last stored row. The table's
 * version string is kept in a separate local entry. The static lookups read the singleton's list
 * directly, so a load has to run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using TownData;
using MasterDataTable;

/// <summary>
/// AppApi.SHOP_ITEM_LISTを初回実行時に入手するデータ
/// </summary>
public class ItemShop : IMasterData
{
	public const string FILE_NAME = "ShopItem";
	private static ItemShop sInstance = null;

	public struct Data
	{
		public int id;                // 番号上位Index
		public string name;            // name
		public string info;            // info
		public int price;            // price
		public int effect_kind;            // effect_kind
		public int amount;    // amount
		public int item_category; // 引換券等アイテム種別
	}

	private List<Data> mList = null;

	// プロパティ
	public static int Length
	{
		get { return sInstance.mList.Count; }
	}

	public static ItemShop GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new ItemShop();
			Debug.Log("Instance is Null "+sInstance);
		}
		return sInstance;
	}

	/// <summary>
	/// ショップアイテムデータの取得
	/// </summary>
	/// <returns>The item data.</returns>
	/// <param name="id">アイテムID.</param>
	public static Data Get(int id){

		// The reverse walk has no break, so it leaves the earliest stored match. Ids are the
		// zero-based values made by ParseJsonToData, and a default Data comes back when nothing
		// matches.
		Data tmpData = new Data();

		for (int i = Length - 1; i >= 0; i--) {
			if (sInstance.mList[i].id == id) {
				tmpData = sInstance.mList [i];
			}//if
		}//for

		return tmpData;
	}//Get()

	/// <summary>
	/// アイテム種別からショップアイテムデータの取得
	/// </summary>
	/// <returns>The item data.</returns>
	/// <param name="item_category">アイテム種別.</param>
	public static Data GetByItemCategory(int item_category){

		// As in Get, this returns the earliest stored item of the category, or a default Data when
		// none matches.
		Data tmpData = new Data();

		for (int i = Length - 1; i >= 0; i--) {
			if (sInstance.mList[i].item_category == item_category) {
				tmpData = sInstance.mList [i];
			}//if
		}//for

		return tmpData;
	}//GetByItemCategory()

	/// <summary>
	/// マスターデータ上位テーブルの最大値取得
	/// </summary>
	/// <returns>最後のデータのID+1。存在しない場合、0。</returns>
	public static int GetMaxID(){
		// Because ids are stored one lower than sent, this returns the last row's JSON id. For
		// example, a last JSON id of 12 is stored as 11 and gives 12. The result equals the
		// highest id plus one only when the last row holds the highest id.
		if (Length == 0) {
			return 0;
		}
		return GetInstance().mList[Length-1].id + 1;
	}//GetMaxID()

	/// <summary>
	/// オンラインデータ上書きセーブ用
	/// </summary>
	/// <param name="iJsonString">Json文字列</param>
	public void LoadFromJSON(string iJsonString)
	{
		if (sInstance == null)
		{
			sInstance = new ItemShop();
		}
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		JSONObject kJsonObj = new JSONObject(iJsonString);

		sInstance.mList.Clear();
		int kJsonObjCount = kJsonObj.Count();
        for (int i = 0; i < kJsonObjCount; ++i)
		{
			sInstance.mList.Add(sInstance.ParseJsonToData(kJsonObj[i]));
		}
		
		// JsonをDataに変換してローカルにセーブ
		byte[] byteArray = Encoding.UTF8.GetBytes(iJsonString);
		// The local copy is saved after all rows have parsed, so a bad number throws before the
		// saved file changes.
		AssetManager.SaveLocalMasterData(byteArray, FILE_NAME);
	}

	public void LoadLocalData()
	{
		if (sInstance == null)
		{
			sInstance = new ItemShop();
		}
		if (sInstance.mList == null)
		{
			sInstance.mList = new List<Data>();
		}
		string __Json = AssetManager.LoadLocalMasterData(FILE_NAME);
		
		JSONObject __JsonObj = new JSONObject(__Json);
		int kJsonObjCount = __JsonObj.Count();
        for (int i = 0; i < kJsonObjCount; ++i)
		{
			Data d = sInstance.ParseJsonToData(__JsonObj[i]);
			sInstance.mList.Add(d);
		}
	}

	// マスターデータバージョン保存
	public void SaveDataVersion(string iVersion)
	{
		byte[] byteArray = Encoding.UTF8.GetBytes(iVersion);
		// The version is stored under its own key, apart from the table file, and GetDataVersion
		// reads it back.
		AssetManager.SaveLocalMasterData(byteArray, "ItemShop_Version");
	}

	public static string GetDataVersion()
	{
		return AssetManager.LoadLocalMasterData("ItemShop_Version");
	}

	private Data ParseJsonToData(JSONObject j)
	{
		// The id is shifted down to zero-based. String fields come back from ToString with their
		// JSON quotes, and every double quote is stripped, including any inside the text. info
		// also turns each two-character \n escape into a real line break.
		return new Data
		{
			id						= int.Parse(j.GetField("id").ToString())- 1,
			name					= j.GetField("name").ToString().Replace("\"",string.Empty),
			info					= j.GetField("info").ToString().Replace("\"",string.Empty).Replace("\\n", "\n"),
			price					= int.Parse(j.GetField("price").ToString()),
			amount					= int.Parse(j.GetField("amount").ToString()),
			item_category			= int.Parse(j.GetField("item_category").ToString())
		};
	}

	/// <summary>
	/// IMasterDataのインターフェースメソッド
	/// </summary>
	/// <returns></returns>
	public string GetName()
	{
		return FILE_NAME;
	}

	/// <summary>
	/// IMasterDataのインターフェースメソッド
	/// </summary>
	public void Delete()
	{
		if (mList != null)
		{
			mList.Clear();
		}
	}
}
