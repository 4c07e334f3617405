/*
 * Merges the per-category mission master data into one flat view of the mission fields every
 * category shares. Data holds those common fields, parsed from one JSON object, and each category
 * class wraps it in its own Data struct under a data field. GetAll and GetByType query the ten
 * category classes in a fixed order (Battle, Gacha, Item, Library, Login, Other, Room, Shop,
 * Stage, Unit) and copy each wrapper's data into a new list. Results therefore run category by
 * category, with each category's own list order kept inside its block. GetByTypeNo narrows
 * GetByType down to one mission by number and daily flag.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ミッション基底マスタ
/// </summary>
public class MissionDataBase
{
    #region Structs

    /// <summary>
    /// Database内の一つのデータ
    /// </summary>
    public struct Data
    {
        public int id;           // ID
        public int type;         // ミッション種別
        public int no;           // ミッションNo
        public int daily_flag;   // 日課フラグ
        public int show_flag;    // 表示フラグ
        public int judge_app_flag; // 判定アプリフラグ
		public long amount;       // 達成回数
		public int reward_id;    // 報酬ID


		/// <summary>
		/// Each field's JSON text is parsed on its own. Text that int.TryParse or long.TryParse
		/// rejects, such as an empty or non-numeric value, leaves that field at 0 instead of
		/// throwing, so a malformed record still loads with zeros. Only amount is parsed as long,
		/// so counts above int.MaxValue (2147483647) are kept.
		/// </summary>
		public void ParseJsonToData(JSONObject j)
        {
            var val_str = j.GetField("id").ToString();
            if ( !int.TryParse(val_str, out this.id) )
                this.id = 0;
            val_str = j.GetField("type").ToString();
            if (!int.TryParse(val_str, out this.type))
                this.type = 0;
            val_str = j.GetField("no").ToString();
            if (!int.TryParse(val_str, out this.no))
                this.no = 0;
            val_str = j.GetField("daily_flag").ToString();
            if (!int.TryParse(val_str, out this.daily_flag))
                this.daily_flag = 0;
            val_str = j.GetField("show_flag").ToString();
            if ( !int.TryParse(val_str, out this.show_flag) )
                this.show_flag = 0;
            val_str = j.GetField("judge_app_flag").ToString();
            if (!int.TryParse(val_str, out this.judge_app_flag))
                this.judge_app_flag = 0;
            val_str = j.GetField("amount").ToString();
            if (!long.TryParse(val_str, out this.amount))
                this.amount = 0L;
            val_str = j.GetField("reward_id").ToString();
            if (!int.TryParse(val_str, out this.reward_id))
            {
                this.reward_id = 0;
            }
        }
    }

    #endregion

    #region Fields
    /// <summary>
    /// Created lazily by GetInstance and holding no other state, so every lookup below is static
    /// and never needs the instance.
    /// </summary>
    private static MissionDataBase       sInstance;
    #endregion

    #region Methods

    /// <summary>
    /// インスタンスを取得
    /// </summary>
    public static MissionDataBase GetInstance()
    {
        // The first call builds and logs the instance; later calls return that same object.
        if (sInstance == null)
        {
            sInstance = new MissionDataBase();
            Debug.Log("Instance is Null " + sInstance);
        }

        return sInstance;
    }

    /// <summary>
    /// A new list is built on every call and holds struct copies, so callers can change it without
    /// affecting the category lists. For example, with 3 Battle and 2 Gacha missions, indices 0-2
    /// are Battle and 3-4 are Gacha.
    /// </summary>
    public static List<Data> GetAll()
    {
        List<Data> res = new List<Data>();

        // Battle
        List<MissionBattleData.Data> tmp1 = MissionBattleData.GetAll();
        for(int i = 0; i < tmp1.Count; ++i)
        {
            // Only the shared part is kept, so category-specific fields such as MissionItemData's
            // item_category are dropped here.
            res.Add(tmp1[i].data);
        }

        // Gacha
        List<MissionGachaData.Data> tmp2 = MissionGachaData.GetAll();
        for (int i = 0; i < tmp2.Count; ++i)
        {
            res.Add(tmp2[i].data);
        }

        // Item
        List<MissionItemData.Data> tmp3 = MissionItemData.GetAll();
        for (int i = 0; i < tmp3.Count; ++i)
        {
            res.Add(tmp3[i].data);
        }

        // Library
        List<MissionLibraryData.Data> tmp4 = MissionLibraryData.GetAll();
        for (int i = 0; i < tmp4.Count; ++i)
        {
            res.Add(tmp4[i].data);
        }

        // Login
        List<MissionLoginData.Data> tmp5 = MissionLoginData.GetAll();
        for (int i = 0; i < tmp5.Count; ++i)
        {
            res.Add(tmp5[i].data);
        }

        // Other
        List<MissionOtherData.Data> tmp6 = MissionOtherData.GetAll();
        for (int i = 0; i < tmp6.Count; ++i)
        {
            res.Add(tmp6[i].data);
        }

        // Room
        List<MissionRoomData.Data> tmp7 = MissionRoomData.GetAll();
        for (int i = 0; i < tmp7.Count; ++i)
        {
            res.Add(tmp7[i].data);
        }

        // Shop
        List<MissionShopData.Data> tmp8 = MissionShopData.GetAll();
        for (int i = 0; i < tmp8.Count; ++i)
        {
            res.Add(tmp8[i].data);
        }

        // Stage
        List<MissionStageData.Data> tmp9 = MissionStageData.GetAll();
        for (int i = 0; i < tmp9.Count; ++i)
        {
            res.Add(tmp9[i].data);
        }

        // Unit
        List<MissionUnitData.Data> tmp10 = MissionUnitData.GetAll();
        for (int i = 0; i < tmp10.Count; ++i)
        {
            res.Add(tmp10[i].data);
        }

        return res;
    }

    /// <summary>
    /// Missionを取得
    /// </summary>
    public static Data GetByTypeNo(int type, int no, int daily_flag)
    {
        // List.Find returns default(Data) when nothing matches, so a missing mission comes back
        // with every field 0 rather than null. When several records match, the first one in
        // GetByType's category order wins.
        List<Data> list = GetByType(type);
        return list.Find(x => (x.type == type && x.no == no && x.daily_flag == daily_flag));
    }

    /// <summary>
    /// ミッションを取得
    /// </summary>
    /// <param name="type">ミッションタイプ</param>
    public static List<Data> GetByType(MissionTypeData.eMissionType type)
    {
        // Casts the enum to its int value and reuses the int overload.
        return GetByType((int)type);
    }

    /// <summary>
    /// ミッションを取得
    /// </summary>
    /// <param name="type">ミッションタイプ</param>
    public static List<Data> GetByType(int type)
    {
        // Uses the same category order as GetAll, but each category filters by type first. A type
        // that is absent from every category yields an empty list.
        List<Data> res = new List<Data>();

        // Battle
        List<MissionBattleData.Data> tmp1 = MissionBattleData.GetByType(type);
        for (int i = 0; i < tmp1.Count; ++i)
        {
            res.Add(tmp1[i].data);
        }

        // Gacha
        List<MissionGachaData.Data> tmp2 = MissionGachaData.GetByType(type);
        for (int i = 0; i < tmp2.Count; ++i)
        {
            res.Add(tmp2[i].data);
        }

        // Item
        List<MissionItemData.Data> tmp3 = MissionItemData.GetByType(type);
        for (int i = 0; i < tmp3.Count; ++i)
        {
            res.Add(tmp3[i].data);
        }

        // Library
        List<MissionLibraryData.Data> tmp4 = MissionLibraryData.GetByType(type);
        for (int i = 0; i < tmp4.Count; ++i)
        {
            res.Add(tmp4[i].data);
        }

        // Login
        List<MissionLoginData.Data> tmp5 = MissionLoginData.GetByType(type);
        for (int i = 0; i < tmp5.Count; ++i)
        {
            res.Add(tmp5[i].data);
        }

        // Other
        List<MissionOtherData.Data> tmp6 = MissionOtherData.GetByType(type);
        for (int i = 0; i < tmp6.Count; ++i)
        {
            res.Add(tmp6[i].data);
        }

        // Room
        List<MissionRoomData.Data> tmp7 = MissionRoomData.GetByType(type);
        for (int i = 0; i < tmp7.Count; ++i)
        {
            res.Add(tmp7[i].data);
        }

        // Shop
        List<MissionShopData.Data> tmp8 = MissionShopData.GetByType(type);
        for (int i = 0; i < tmp8.Count; ++i)
        {
            res.Add(tmp8[i].data);
        }

        // Stage
        List<MissionStageData.Data> tmp9 = MissionStageData.GetByType(type);
        for (int i = 0; i < tmp9.Count; ++i)
        {
            res.Add(tmp9[i].data);
        }

        // Unit
        List<MissionUnitData.Data> tmp10 = MissionUnitData.GetByType(type);
        for (int i = 0; i < tmp10.Count; ++i)
        {
            res.Add(tmp10[i].data);
        }

        return res;
    }

    #endregion
}
