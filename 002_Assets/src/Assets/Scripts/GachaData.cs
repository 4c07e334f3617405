/*
 * Keeps gacha master rows in one shared, sorted list and layers per-gacha draw limits on top of
 * them. Load(string) or Load(JSONObject) parses rows with ParseJsonToData, with every limit
 * counter zeroed, and sorts them by sort_number, then id, both descending. The string overload
 * also saves the raw text under "GachaData", which the instance Load() later reads back.
 * LoadLimitMaster, LoadLimitUser and LoadLimitUserOne then write limits and per-user counts into
 * existing rows: Data is a struct, so each change is made on a copy from Get and written back with
 * Set. IsLimit reads those counters to decide whether another draw is allowed.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class GachaData
{
    public enum Type
    {
        Normal = 1, // ガチャA
        Rare = 2, // ガチャB
        Event = 3, // ガチャ添え付け・イベント景品
        Dummy1 = 4, // 現状使用していない、時空のガチャと被っているため
        Ticket = 5, // チケットガチャ
    }

    /// <summary>
    /// These values line up with the literals 0, 1 and 2 that IsBoth, IsSingle and IsMulti pass to
    /// IsButtonType.
    /// </summary>
    public enum ButtonDispType
    {
        Both = 0,
        Single,
        Multi,
    }

	/// <summary>
	/// @要注意@
	/// サーバー上のガチャ種別と連動しているので、この番号は弄るな
	/// </summary>
	public enum Category
	{
		Normal = 1,
		Rare,
		Event,
		Limited,
		Favourite,
		Request,
		Ticket,
	}

    public struct Data
    {
        public int id;
        public int gacha_type;
        public int gacha_id;
        public int gacha_category;
        public int coin;
        public int diamond;
        public int event_point;
        public int item_category;
        public int amount;
        public int sort_number;
        public int button_type;
        public int exec_count;
        public int exec_limit;
        public int reset_count_user;
        public int reset_count;
        public string info;
        public string label;

		public limitType limit_type;

		public bool IsButtonType(int buttonType)
		{
			return this.button_type == buttonType;
		}

        public bool IsBoth()
        {
            return IsButtonType(0);
        }

        public bool IsSingle()
        {
            return IsButtonType(1);
        }

        public bool IsMulti()
        {
            return IsButtonType(2);
        }

		public bool IsGachaCategory(int category)
		{
			return this.gacha_category == category;
		}

		///<summary>
		/// 引くと既に上限限度に達しているか
		/// trueだったらもう引けません
		/// </summary>
		public bool IsLimit()
		{
			// The checks run in order, and each branch also stores its outcome in limit_type. With
			// exec_limit 3, exec_count 3, reset_count 1 and reset_count_user 0, the second test
			// passes, so the row is within limit and this returns false; with reset_count_user 1
			// it falls through to exceedLimit. Because Data is a struct, the stored type lives
			// only in the copy IsLimit was called on.
			if(exec_limit == 0)		//ガチャが引き続けられるく場合
			{
				limit_type = limitType.none;
				return false;
			}
			else if(reset_count_user < reset_count)
			{
				limit_type = limitType.withinLimit;
				return false;
			}
			else if(exec_count < exec_limit)			//制限回数内なら引けます
			{
				limit_type = limitType.withinLimit;
				return false;
			}
			
			limit_type = limitType.exceedLimit;			//制限回数を越えた
			return true;
		}

		/// <summary>
		/// Reports what the last IsLimit call on this same copy decided; before any call it is
		/// none.
		/// </summary>
		public limitType getLimitType()
		{
			return limit_type;
		}

		/// <summary>
		/// Gives the draws left: exec_limit 5 and exec_count 2 give 3. An unlimited row with
		/// exec_limit 0 gives 0 minus exec_count.
		/// </summary>
		public int getLimitedGachaStockNum()
		{
			return exec_limit - exec_count;
		}

		public enum limitType
		{
			none = 0,			//制限無しのパターン
			withinLimit = 1,	//制限ありで制限内に収まっている
			exceedLimit = 2,	//制限ありで制限内に収まっていない
		}
    }

    /// <summary>
    /// Keyed by id and filled only by the instance Load(); the static lookups read mList instead.
    /// </summary>
    private static Dictionary<int, Data> mGachaData;
    private static GachaData sInstance = null;
	private List<Data> mList = null;

	public GachaData()
	{
	}

    public static int Length
    {
        get { return Instance.mList.Count; }
    }

    /// <summary>
    /// Lazily creates the shared instance with an empty list, so Length and the lookups work before
    /// any load and simply find nothing.
    /// </summary>
    private static GachaData Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new GachaData ();
				sInstance.mList = new List<Data>();
				Debug.Log ("Instance is Null " + sInstance);
			}

			return sInstance;
		}
	}
	
    /// <summary>
    /// Scans from the end for the row with this gacha_type and gacha_id; with no match it returns a
    /// default Data with zeros and null strings.
    /// </summary>
    public static Data Get(int id, int gacha_id)
	{
		Data data = new Data ();

		for (int i = Length - 1; i >= 0; --i)
		{
            Data d = Instance.mList[i];
            if (d.gacha_type == id)
            {
                if (Instance.mList[i].gacha_id == gacha_id)
                {
                    data = Instance.mList[i];
                    break;
                }
            }
		}

		return data;
	}

	public static Data Get(Type type, int gacha_id)
	{
		int id = (int)type;
		Data data = new Data ();
		
		for (int i = Length - 1; i >= 0; --i)
		{
            Data d = Instance.mList[i];
            if (d.gacha_type == id)
            {
                if (Instance.mList[i].gacha_id == gacha_id)
                {
                    data = Instance.mList[i];
                    break;
                }
            }
        }
		
		return data;
	}

	/// <summary>
	/// Writes a modified copy back over the matching row. The structs in mList are values, so
	/// changes made to a copy from Get are lost without this step. If no row matches, the list is
	/// left unchanged.
	/// </summary>
	private static void Set(Data data)
	{
		for (int i = Length - 1; i >= 0; --i)
		{
            Data d = Instance.mList[i];
            if (d.gacha_type == data.gacha_type)
            {
                if (Instance.mList[i].gacha_id == data.gacha_id)
                {
                    Instance.mList[i] = data;
                    break;
                }
            }
        }
	}

	public static List<Data> GetAll(int id)
	{
		List<Data> list = new List<Data>();
		// Walking backwards returns the rows in ascending sort_number, the reverse of mList's
		// order, unlike the Category overload, which keeps mList's order.
		for (int i = Length - 1; i >= 0; --i)
		{
            if (Instance.mList[i].gacha_type == id)
            {
                var data = new Data();
                data = Instance.mList[i];
                list.Add(data);
            }
		}

		return list;
	}

	/// <summary>
	/// カテゴリごとのガチャデータを取得
	/// </summary>
	public static List<Data> GetAll(Category category)
	{
		return Instance.mList.FindAll(x => x.gacha_category == (int)category);
	}


    public static void Load(string iJsonString)
    {
        if (sInstance == null) { sInstance = new GachaData(); }
        if (sInstance.mList == null) { sInstance.mList = new List<Data>(); }

        JSONObject json = new JSONObject(iJsonString);

        sInstance.mList.Clear();
        for (int i = 0, imax = json.Count(); i < imax; ++i)
        {
            sInstance.mList.Add(sInstance.ParseJsonToData(json[i]));
        }

        // Subtracting x from y sorts in descending order: sort_number 10 comes before 3, and rows
        // with equal sort_numbers put the higher id first.
        sInstance.mList.Sort((x, y) => {
            if (x.sort_number != y.sort_number)
            {
                return y.sort_number - x.sort_number;
            }
            else
            {
                return y.id - x.id;
            }
        });

        // セーブ ------------------------------
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
        AssetManager.SaveLocalMasterData(bytes, "GachaData");

    }

	public static void Load( JSONObject aJsonObject )
	{
		if (sInstance == null)			{sInstance = new GachaData ();}
		if (sInstance.mList == null)	{sInstance.mList = new List<Data>();}
		
		sInstance.mList.Clear ();
		for(int i = 0, imax = aJsonObject.Count(); i < imax; ++ i)
		{
			sInstance.mList.Add (sInstance.ParseJsonToData (aJsonObject [i]));
		}

		sInstance.mList.Sort((x, y) => {
			if (x.sort_number != y.sort_number)
			{
				return y.sort_number - x.sort_number;
			}
			else
			{
				return y.id - x.id;
			}
		});
	}

    public void Load()
    {
        // データロード ---------------------------
        string jsonString = AssetManager.LoadLocalMasterData("GachaData");
        JSONObject json = new JSONObject(jsonString);

        int length = json.Count();
        // A fresh dictionary is built on each call; Dictionary.Add throws if two rows share an id.
        mGachaData = new Dictionary<int, Data>();
        for (int i = 0; i < length; ++i)
        {
            Data data = ParseJsonToData(json[i]);
            mGachaData.Add(data.id, data);
        }

        // Hands the same parsed JSON to the static overload, which fills the sorted list without
        // saving it again.
        Load(json);
    }

	/// <summary>
	/// ガチャ限定マスターをセットする（全ユーザー共通）
	/// </summary>
	/// <param name="jObj">Json object.</param>
	public static void LoadLimitMaster( JSONObject jObj )
	{
		if (jObj == null)				{return;}
		if (sInstance == null)			{return;}
		if (sInstance.mList == null)	{return;}

		for(int i = 0, imax = jObj.Count(); i < imax; ++ i)
		{
			int gacha_id = int.Parse(jObj[i].GetField("gacha_id").ToString());
			// Limits are looked up among Type.Rare rows, so rows of other gacha types are not
			// matched here.
			Data data = GachaData.Get(GachaData.Type.Rare, gacha_id);
			data.exec_limit = int.Parse(jObj[i].GetField("exec_limit").ToString());
			data.reset_count = int.Parse(jObj[i].GetField("reset_count").ToString());

			Set(data);
		}
	}

	/// <summary>
	/// ユーザー限定マスターの利用実績をセットする（ユーザー個別）
	/// </summary>
	/// <param name="jObj">Json object.</param>
	public static void LoadLimitUser( JSONObject jObj )
	{
		if (jObj == null)				{return;}
		if (sInstance == null)			{return;}
		if (sInstance.mList == null)	{return;}

		for(int i = 0, imax = jObj.Count(); i < imax; ++ i)
		{
			int gacha_id = int.Parse(jObj[i].GetField("gacha_id").ToString());
			Data data = GachaData.Get(GachaData.Type.Rare, gacha_id);
			data.exec_count = int.Parse(jObj[i].GetField("exec_count").ToString());
			// The server's reset_count goes into reset_count_user here, while LoadLimitMaster puts
			// it in reset_count; IsLimit compares the two.
			data.reset_count_user = int.Parse(jObj[i].GetField("reset_count").ToString());

			Set(data);
		}
	}

	/// <summary>
	/// ガチャ引いた後にgacha_idが返ってくるのでユーザーマスターだけを更新する
	/// @1個用
	/// </summary>
	/// <param name="jObj">Json object.</param>
	public static void LoadLimitUserOne( JSONObject jObj )
	{
		if (jObj == null)				{return;}
		if (sInstance == null)			{return;}
		if (sInstance.mList == null)	{return;}
		

		// If any of the three fields is missing, the call returns without changing anything.
		if(!jObj.HasField("gacha_id"))
		{
			return;
		}
		
		if(!jObj.HasField("exec_count"))
		{
			return;
		}

		if(!jObj.HasField("reset_count"))
		{
			return;
		}
		int gacha_id = int.Parse(jObj.GetField("gacha_id").ToString());
		Data data = GachaData.Get(GachaData.Type.Rare, gacha_id);
		data.exec_count = int.Parse(jObj.GetField("exec_count").ToString());
		data.reset_count_user = int.Parse(jObj.GetField("reset_count").ToString());

		Set(data);

	}

    private Data ParseJsonToData(JSONObject j)
    {
        Data dat = new Data();
        // Ids become zero-based, so 5 in the JSON is stored as 4.
        dat.id = int.Parse(j.GetField("id").ToString()) - 1;
        dat.gacha_type = int.Parse(j.GetField("gacha_type").ToString());
        dat.gacha_id = int.Parse(j.GetField("gacha_id").ToString());
		dat.gacha_category = int.Parse(j.GetField("gacha_category").ToString());
		dat.sort_number = int.Parse(j.GetField("sort_number").ToString());
        dat.button_type = int.Parse(j.GetField("button_type").ToString());
        dat.exec_count = 0;			//マスター読み込み時は何もセットしない
        dat.exec_limit = 0;
        dat.reset_count_user = 0;
        dat.reset_count = 0;

        // Strips quotes, turns each escaped \n into a real line break, then drops any leftover
        // backslashes. The order matters, since removing backslashes first would leave a plain n.
        dat.info = j.GetField("info").ToString().Replace("\"", string.Empty).Replace("\\n", "\n").Replace("\\", string.Empty);
        dat.label = j.GetField("label").ToString().Replace("\"", string.Empty);
		dat.coin = j.GetFieldAsInt("coin");
		dat.diamond = j.GetFieldAsInt("diamond");
		dat.event_point = j.GetFieldAsInt("event_point");
		dat.item_category = j.GetFieldAsInt("item_category");
		dat.amount = j.GetFieldAsInt("amount");

        return dat;
    }
}
