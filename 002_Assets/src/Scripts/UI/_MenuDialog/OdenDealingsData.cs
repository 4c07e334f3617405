/*
 * Holds the oden shop's dealings as one shared singleton list of Data objects. Each carries a
 * price, stock, sale and discount periods, and helpers that classify it. ApiConnectData drops the
 * instance and requests fresh JSON, which LoadFromJSON parses and sorts. LoadLocalData instead
 * appends rows from the saved copy without sorting. Parsing turns empty, null or zeroed fields
 * into sentinels such as uint.MaxValue, DateTime.MinValue or DateTime.MaxValue, and the helpers
 * and filters rely on them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// おでん屋さんの商品データ
/// </summary>
public class OdenDealingsData : IMasterData {
	public const string FILE_NAME = "OdenDealings";
	
	private static OdenDealingsData sInstance = null;
	private List<Data> mList = new List<Data>();

	/// <summary>
	/// Data is a class, so callers get shared references and GetDataById returns null when nothing
	/// matches.
	/// </summary>
	public class Data {
		public uint		id;					///< Dealing ID
		public string	name;				///< Dealing Name
		public string	description;		///< Dealing Description
		public int		item_category;		///< Category ID
		public uint		number_of_sales;	///< Number OF Sales
		public uint		purchase_count;		///< Purchased Count Total
		public uint		fixed_stock;		///< Fixed Stock(UINT.MaxValue is UNLIMITED)
		public uint		dekopin_flg;		///< デコピンショーキャラフラグ
		public uint		price;				///< Price
		public System.DateTime sales_start;	///< Sales Start Time
		public System.DateTime sales_end;	///< Sales End Time
		public uint		discount_price;		///< Discount Price
		public System.DateTime discount_start;	///< Discount Start Time
		public System.DateTime discount_end;	///< Discount End Time

		/// <summary>
		/// Passes the sale window to Util. After parsing, a missing start is MinValue and a missing
		/// end is MaxValue.
		/// </summary>
		public bool IsPeriodInner() {
			return Util.IsPeriodInner(this.sales_start, this.sales_end);
		}

		/// <summary>
		/// その商品が限定品かどうかを判定する(isLimitedに使用しているメソッド)
		/// </summary>
		/// <returns>Is limited item</returns>
		public bool IsLimitedItem() {
			// An empty, null or all-zero sales_end was parsed as MaxValue, so only a real end date
			// makes an item limited.
			return (this.sales_end != System.DateTime.MaxValue);
		}

		/// <summary>
		/// おでん屋さん　デコピンショーキャラフラグの判定
		/// </summary>
		/// <returns>Is Secret</returns>
		public bool IsSecret() {
			return this.dekopin_flg != 0;
		}
		
		/// <summary>
		/// おでん屋さん　デコピンのカテゴリ判定
		/// </summary>
		/// <returns>Is Categ Chara</returns>
		public bool IsCategoryChara() {
			// A category of 100000 or more counts as a character item.
			return this.item_category >= 100000;
		}
	}

	public OdenDealingsData()
	{
	}

	/// <summary>
	/// Nulling the instance first makes IsLoaded false and readers see an empty list until the
	/// callback runs. The callback then creates a fresh instance through Instance and fills it.
	/// </summary>
	public static void ApiConnectData() {
		sInstance = null;
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get (UrlDefine.Kind.ODEN_DEALINGS), null, (string json)=>{
			OdenDealingsData.Instance.LoadFromJSON(json);
		}, null);
	}

	// Masterの中のデータ数
	public static int Length{
		get {
			return OdenDealingsData.Instance.mList.Count;
		}
	}

	public static OdenDealingsData Instance{
		get {
			if (sInstance == null) {
				sInstance = new OdenDealingsData ();
				Debug.Log ("Instance is Null " + sInstance);
			} 
			return sInstance;
		}
	}

	/// <summary>
	/// Works on the singleton, not on this object. The parsed JSON is kept in memory only and is
	/// not passed to AssetManager.
	/// </summary>
	public void LoadFromJSON(string iJsonString)
	{
		OdenDealingsData me = OdenDealingsData.Instance;
		JSONObject json = new JSONObject(iJsonString);
		
		me.mList.Clear();

		for (int i = 0, iNum = json.Count(); i < iNum; ++i) {
			me.mList.Add(sInstance.ParseJsonToData(json[i]));
		}
		
		// デコ・ノーマルソート
		me.mList.Sort((Data x, Data y) => {
			bool goodsXSecret = x.IsSecret();
			bool goodsYSecret = y.IsSecret();
			if (goodsXSecret != goodsYSecret) {
				if (goodsXSecret) {
					return -1;
				}
				else if (goodsYSecret) {
					return 1;
				}
			}

			bool goodsXCategChara = x.IsCategoryChara();
			bool goodsYCategChara = y.IsCategoryChara();
			if (goodsXCategChara != goodsYCategChara) {
				if (!goodsXCategChara) {
					return -1;
				}
				else if (!goodsYCategChara) {
					return 1;
				}
			}

			if (x.price < y.price) return -1;
			if (x.price > y.price) return 1;
			// The uint difference wraps, and the cast restores the sign for nearby ids: 3 - 5
			// wraps to 4294967294, which casts to -2.
			return (int)(x.id - y.id);
		});
	}

	public void LoadLocalData()
	{
		// Appends to the current list and skips the sort, so the rows keep file order.
		OdenDealingsData me = OdenDealingsData.Instance;
		string s = AssetManager.LoadLocalMasterData( FILE_NAME );
		JSONObject json = new JSONObject(s);

		for (int i = 0, iNum = json.Count(); i < iNum; ++i) {
			Data data = me.ParseJsonToData(json[i]);
			me.mList.Add(data);
		}
	}

	/// <summary>
	/// mList is allocated with the instance and never set to null here, so the result depends only
	/// on whether an instance exists.
	/// </summary>
	public static bool IsLoaded() {
		return (sInstance != null && sInstance.mList != null);
	}
	
	
	private Data ParseJsonToData(JSONObject j) 
	{
		Data data = new Data();
		data.id = uint.Parse(j.GetField("id").ToString());
		data.name = j.GetField("name").ToString().Replace("\"", string.Empty);;
		data.description = j.GetField("description").ToString().Replace("\"", string.Empty);;
		data.item_category = int.Parse(j.GetField ("item_category").ToString());
		data.number_of_sales = uint.Parse(j.GetField("number_of_sales").ToString());
		data.purchase_count = uint.Parse (j.GetField("purchase_count").ToString());
		// An empty, null or 0 stock becomes uint.MaxValue, which means unlimited.
		string strVal = j.GetField("fixed_stock").ToString();

		if (!string.IsNullOrEmpty(strVal) && strVal.ToLower () != "null" && strVal != "0") {
			data.fixed_stock = uint.Parse(strVal);
		} else {
			data.fixed_stock = uint.MaxValue;
		}
		data.dekopin_flg = uint.Parse(j.GetField("dekopin_flg").ToString());
		data.price = uint.Parse(j.GetField("price").ToString());
		
		// Quotes are stripped only for the sentinel test, and the original field is handed to Util
		// for conversion.
		strVal = j.GetField("sales_start").ToString ().Replace ("\"", string.Empty);
		if (!string.IsNullOrEmpty (strVal) && strVal.ToLower() != "null" && strVal != "0000-00-00 00:00:00" ) {
			data.sales_start = Util.JSONObjectToDateTime (j.GetField ("sales_start"));
		} else {
			data.sales_start = System.DateTime.MinValue;
		}
		strVal = j.GetField("sales_end").ToString().Replace ("\"", string.Empty);
		if (!string.IsNullOrEmpty (strVal) && strVal.ToLower() != "null" && strVal != "0000-00-00 00:00:00" ) {
			data.sales_end = Util.JSONObjectToDateTime (j.GetField ("sales_end"));
		} else {
			data.sales_end = System.DateTime.MaxValue;
		}
		
		
		strVal = j.GetField ("discount_price").ToString();
		// Only a null value counts as absent and gives uint.MaxValue.
		if (strVal.ToLower() != "null") {
			data.discount_price = uint.Parse (j.GetField ("discount_price").ToString());
		} else {
			data.discount_price = uint.MaxValue;
		}
		

		strVal = j.GetField("discount_start").ToString().Replace ("\"", string.Empty);
		if (!string.IsNullOrEmpty (strVal) && strVal.ToLower() != "null" && strVal != "0000-00-00 00:00:00" ) {
			data.discount_start = Util.JSONObjectToDateTime (j.GetField ("discount_start"));
		} else {
			data.discount_start = System.DateTime.MinValue;
		}

		strVal = j.GetField("discount_end").ToString().Replace ("\"", string.Empty);
		if (!string.IsNullOrEmpty (strVal) && strVal.ToLower() != "null" && strVal != "0000-00-00 00:00:00" ) {
			data.discount_end = Util.JSONObjectToDateTime (j.GetField ("discount_end"));
		} else {
			data.discount_end = System.DateTime.MinValue;
		}

		return data;
	}


	public string GetName() { return FILE_NAME; }
	
	public Data GetData(int num) {
		// An index at or past the end returns a new Data with zero price and a null name.
		if (mList == null || num >= mList.Count) {
			return new Data();
		} else {
			return mList[num];
		}
	}

	public Data GetDataById(uint id) {
		return mList.Find( (Data x) => {
			return x.id == id;
		});
	}

	/// <summary>
	/// Dealing全取得
	/// </summary>
	/// <returns>The data all.</returns>
	public List<Data> GetDataAll() {
		if (mList == null) {
			return new List<Data>();
		}
		return mList;
	}

	/// <summary>
	/// Dealing全取得(限定品かどうかによるフィルターをかけて取得)
	/// </summary>
	/// <returns>The data all.</returns>
	public List<Data> GetDataAll(bool isLimited) {
		if (mList == null) {
			return new List<Data>();
		}
		// true keeps the rows that have a real sales_end; false keeps the open-ended ones.
		return mList.FindAll ( (Data x) => {
			return x.IsLimitedItem() == isLimited;
		});
	}

	
	/// <summary>
	/// 解放用
	/// </summary>
	public void Delete()
	{
		if (mList != null) {
			mList.Clear();
		}
	}
}
