/**
 * UnitBaseData.cs
 * UnitBase：ユニットなどの素体のマスターデータ
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

/// <summary>
/// マスターデータのユニットデータクラス
/// ユニットに必要な情報を管理します、味方ユニットと
/// 拡張ユニットと敵ユニットとギミック
/// </summary>
public class UnitBaseData : IMasterData
{
    /// <summary>
    /// These kind constants match Data.kind after ParseJsonToData subtracts 1 from the master
    /// value. For example, a master kind of 1 is stored under KIND_UNIT_ALLY (0), and a master kind
    /// of 3 is stored under KIND_UNIT_ENEMY (2).
    /// </summary>
    public const int KIND_UNIT_ALLY = 0;
    public const int KIND_UNIT_ALLY_EX = 1;
    public const int KIND_UNIT_ENEMY = 2;
    public const int KIND_OBJECT_ALLY = 3;
    public const int KIND_OBJECT_ENEMY = 4;

    /// <summary>
    /// Tag passed to every HackProofInt and HackProofFloat built in ParseJsonToData, and to
    /// HackProof.UpdateHashWithTag after each load.
    /// </summary>
    private const string HACKPROOF_KEY = "UnitBaseData" ;

    /// <summary>
    /// Base name of the locally saved master file. The per-kind overloads add "_" and the kind, so
    /// kind 2 is saved and read as "Unit_2".
    /// </summary>
    public const string FILE_NAME = "Unit" ;

	/// <summary>
	/// Shared instance that every load method fills, even when the method is called on another
	/// UnitBaseData object.
	/// </summary>
	static UnitBaseData sInstance;
	/// <summary>
	/// Outer key is the 0-based kind and inner key is the 0-based unit_id, both as produced by
	/// ParseJsonToData.
	/// </summary>
	Dictionary<int, Dictionary<int, Data>> mList = null;     //ユニットリスト:マスター情報


    //マスターリストのサイズを取得します
    public static int GetLength(int kind)
    {
        // A kind with no loaded entries reports a length of 0 rather than throwing.
        if (!sInstance.mList.ContainsKey(kind))
        {
            return 0;
        }
        return sInstance.mList[kind].Count;
    }


    //シングルトンインスタンスを取得
    public static UnitBaseData GetInstance()
    {
        if (sInstance == null)
        {
            // Lazily creates the singleton with an empty map, so lookups made before any load fall
            // through to Get's fallback instead of failing on a null list.
            sInstance = new UnitBaseData();
            sInstance.mList = new Dictionary<int, Dictionary<int, Data>>();
        }
        return sInstance;
    }

    //ユニットデータを取得
    //戻り値：ユニットデータ
    //kind:ユニット種別
    //ID:取得したユニットマスターのid 
    public static Data Get(int kind, int id)
    {
        
        // Going through GetInstance guarantees sInstance and mList exist. The second check runs
        // only when the kind is present, thanks to the short-circuit.
        if (!GetInstance().mList.ContainsKey(kind)||!GetInstance().mList[kind].ContainsKey(id)  )
        {
            // An unknown kind or id yields a default Data: int and float fields are 0 and strings
            // are null. Callers cannot tell this apart from a real entry by kind alone, because
            // kind 0 is also KIND_UNIT_ALLY.
            Data err = new Data();
            return err;
        }
        return sInstance.mList[kind][id];
    }


    /// <summary>
    /// Scans every kind's dictionary and collects units whose group_id matches. The result is an
    /// empty list when nothing matches, and its order follows dictionary enumeration.
    /// </summary>
    public static List<UnitBaseData.Data> GetListByGroupID(int group_id)
    {
        List<UnitBaseData.Data> resultUnitData = new List<UnitBaseData.Data>();
        foreach (Dictionary<int, UnitBaseData.Data> folderData in sInstance.mList.Values)
        {
            foreach (UnitBaseData.Data unit in folderData.Values)
            {
                if (unit.group_id == group_id)
                {
                    resultUnitData.Add(unit);
                }
            }
        }
        return resultUnitData;
    }

    /// <summary>
    /// Expects a top-level JSON array of unit records. Entries are appended to whatever is already
    /// loaded, so call Delete first to replace the data.
    /// </summary>
    public void LoadFromJSON(string iJsonString)
    {
        if (sInstance == null)
        { 
			sInstance = new UnitBaseData();
		}

		if (sInstance.mList == null) {
			sInstance.mList = new Dictionary<int, Dictionary<int, Data>>();
		}
	
		// Count and the index accessor walk the array elements one by one; each element becomes
		// one Data.
		JSONObject json_object = new JSONObject(iJsonString);
        int Count = json_object.Count();
		for (int i = 0; i < Count; i++)
        {
			var iData = sInstance.ParseJsonToData(json_object[i]);

			// Creates the inner dictionary the first time a kind is seen.
			if(sInstance.mList.ContainsKey(iData.kind) == false ) {
				sInstance.mList.Add(iData.kind,new Dictionary<int, Data>());
			}

			// Dictionary.Add throws ArgumentException when the same kind and unit_id pair appears
			// twice, either within the input or against data already loaded.
			sInstance.mList[iData.kind].Add(iData.unit_id, iData);
		}

		// Runs only after every HackProof value for this tag has been created by the loop above.
		HackProof.UpdateHashWithTag (HACKPROOF_KEY);
        byte[] bbytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);

        // Saves the raw input unchanged so LoadLocalData can rebuild the same lists later without
        // the server.
        AssetManager.SaveLocalMasterData(bbytes, FILE_NAME);
    }

    /// <summary>
    /// Takes a JSON object whose "Unit" member holds the array. Records are still grouped by their
    /// own kind field; the kind argument only names the saved file.
    /// </summary>
    public void LoadFromJSON(string iJsonString, int kind)
    {
        if (sInstance == null)
        {
            sInstance = new UnitBaseData();
        }

        if (sInstance.mList == null) {
            sInstance.mList = new Dictionary<int, Dictionary<int, Data>>();
        }

        JSONObject json_object = new JSONObject(iJsonString);
        // Replaces the wrapper with its "Unit" member, so the loop below iterates the array
        // itself.
        json_object = json_object.GetField(FILE_NAME);

        int Count = json_object.Count();
        for (int i = 0; i < Count; i++)
        {
            var iData = sInstance.ParseJsonToData(json_object[i]);

            if (sInstance.mList.ContainsKey(iData.kind) == false)
            {
                sInstance.mList.Add(iData.kind, new Dictionary<int, Data>());
            }

            sInstance.mList[iData.kind].Add(iData.unit_id, iData);
        }

        HackProof.UpdateHashWithTag(HACKPROOF_KEY);
        // Only the extracted array is saved, not the wrapper. This lets LoadLocalData(int) parse
        // the file directly as an array with no GetField step.
        byte[] bbytes = System.Text.Encoding.UTF8.GetBytes(json_object.ToString());

        AssetManager.SaveLocalMasterData(bbytes, FILE_NAME + "_" + kind);
    }

	/// <summary>
	/// Rebuilds the lists from the file written by LoadFromJSON(string). It appends like the other
	/// loads and does not write the file back.
	/// </summary>
	public void LoadLocalData()
    {
        if (sInstance == null)
        { 
			sInstance = new UnitBaseData();
        }
        if (sInstance.mList == null)
        {
            sInstance.mList = new Dictionary<int, Dictionary<int, Data>>();
        }

        //ローカルにデータを読み込んで始める
        string json = AssetManager.LoadLocalMasterData(FILE_NAME);
        // The saved text has the same array shape as the server input, so it is parsed the same
        // way.
        JSONObject json_object = new JSONObject(json);
        int Count = json_object.Count();
        for (int i = 0; i < Count; i++)
        {
            var iData = sInstance.ParseJsonToData(json_object[i]);

            if (sInstance.mList.ContainsKey(iData.kind) == false)
            {
                sInstance.mList.Add(iData.kind, new Dictionary<int, Data>());
            }

            // Loading the same file twice without Delete hits duplicate keys here and throws.
            sInstance.mList[iData.kind].Add(iData.unit_id, iData);
        }

		HackProof.UpdateHashWithTag (HACKPROOF_KEY);
	}

    public void LoadLocalData(int kind)
    {
        if (sInstance == null)
        {
            sInstance = new UnitBaseData();
        }
        if (sInstance.mList == null)
        {
            sInstance.mList = new Dictionary<int, Dictionary<int, Data>>();
        }

        //ローカルにデータを読み込んで始める
        string json = AssetManager.LoadLocalMasterData(FILE_NAME + "_" + kind);
        // The "Unit_<kind>" file already holds the bare array saved by LoadFromJSON(string, int).
        JSONObject json_object = new JSONObject(json);
        int Count = json_object.Count();
        for (int i = 0; i < Count; i++)
        {
            var iData = sInstance.ParseJsonToData(json_object[i]);

            if (sInstance.mList.ContainsKey(iData.kind) == false)
            {
                sInstance.mList.Add(iData.kind, new Dictionary<int, Data>());
            }

            sInstance.mList[iData.kind].Add(iData.unit_id, iData);
        }

        HackProof.UpdateHashWithTag(HACKPROOF_KEY);
    }

    //ユニットマスターデータの随時更新をします
    //j:ユニットマスターのJSONObject情報
    private Data ParseJsonToData(JSONObject j)
    {
		// Each field is read by converting the JSON value to text and parsing it. String fields
		// keep their JSON quotes after ToString, so the quotes are stripped, and the escaped "\n"
		// text in info and ability_info becomes a real newline. Floats use InvariantCulture, so
		// "1.5" parses the same on any device locale. unit_id and kind are shifted from 1-based to
		// 0-based, so unit_id 10 is stored as 9. The master's "rare" field fills rare_id.
		// int.Parse or float.Parse throws if a field is not numeric text.
		return new Data{ 
			id = int.Parse (j.GetField("id").ToString()),
			unit_id = (int.Parse (j.GetField("unit_id").ToString()) - 1),
			group_id = int.Parse (j.GetField("group_id").ToString()),
			kind = (int.Parse (j.GetField("kind").ToString()) - 1),
			name = j.GetField("name").ToString().Replace("\"",string.Empty),
			info = j.GetField("info").ToString().Replace("\"",string.Empty).Replace("\\n","\n"),
			ability_info = j.GetField("ability_info").ToString().Replace("\"",string.Empty).Replace("\\n","\n"),
			boss_flag = int.Parse(j.GetField("boss_flag").ToString()),
			attack_type = new HackProofInt(int.Parse(j.GetField("attack_type").ToString()),HACKPROOF_KEY,false),
			cost = new HackProofInt(int.Parse(j.GetField("cost").ToString()),HACKPROOF_KEY,false),
			reproduct_speed = new HackProofFloat(float.Parse(j.GetField("reproduct_speed").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			walk_speed = new HackProofFloat(float.Parse(j.GetField("walk_speed").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			max_hp = new HackProofFloat(float.Parse(j.GetField("max_hp").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			attack = new HackProofFloat(float.Parse(j.GetField("attack").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			base_attack = new HackProofFloat(float.Parse(j.GetField("base_attack").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			attack_befor = new HackProofFloat(float.Parse(j.GetField("attack_befor").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			attack_speed = new HackProofFloat(float.Parse(j.GetField("attack_speed").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			attack_wait = new HackProofFloat(float.Parse(j.GetField("attack_wait").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			weight = new HackProofFloat(float.Parse(j.GetField("weight").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			knock_back_number = new HackProofInt(int.Parse(j.GetField("knock_back_number").ToString()),HACKPROOF_KEY,false),
			knock_back_probability = new HackProofInt(int.Parse(j.GetField("knock_back_probability").ToString()),HACKPROOF_KEY,false),
			firing_range = new HackProofFloat(float.Parse(j.GetField("firing_range").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			attack_range = new HackProofFloat(float.Parse(j.GetField("attack_range").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			move_attribute = new HackProofInt(int.Parse(j.GetField("move_attribute").ToString()),HACKPROOF_KEY,false),
			attribute = new HackProofInt(int.Parse(j.GetField("attribute").ToString()),HACKPROOF_KEY,false),
			walk_anime_speed = float.Parse(j.GetField("walk_anime_speed").ToString(), CultureInfo.InvariantCulture),
			stance_anime_speed = float.Parse(j.GetField("stance_anime_speed").ToString(), CultureInfo.InvariantCulture),
			attack_anime_speed = float.Parse(j.GetField("attack_anime_speed").ToString(), CultureInfo.InvariantCulture),
			width = int.Parse(j.GetField("width").ToString()),
			height = int.Parse(j.GetField("height").ToString()),
			max_lv = new HackProofInt(int.Parse (j.GetField ("max_lv").ToString()),HACKPROOF_KEY,false),
			exp_table_id = new HackProofInt(int.Parse (j.GetField ("exp_table_id").ToString()),HACKPROOF_KEY,false),
			drop_money = new HackProofFloat(float.Parse (j.GetField ("drop_money").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			lvup_cost = new HackProofInt(int.Parse (j.GetField ("lvup_cost").ToString()),HACKPROOF_KEY,false),
			lvup_reproduct_speed = new HackProofFloat(float.Parse (j.GetField ("lvup_reproduct_speed").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			lvup_walk_speed = new HackProofFloat(float.Parse (j.GetField ("lvup_walk_speed").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			lvup_max_hp = new HackProofFloat(float.Parse (j.GetField ("lvup_max_hp").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			lvup_attack = new HackProofFloat(float.Parse (j.GetField ("lvup_attack").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			lvup_base_attack = new HackProofFloat(float.Parse (j.GetField ("lvup_base_attack").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			lvup_firing_range = new HackProofFloat(float.Parse (j.GetField ("lvup_firing_range").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			lvup_drop_money = new HackProofFloat(float.Parse (j.GetField ("lvup_drop_money").ToString(), CultureInfo.InvariantCulture),HACKPROOF_KEY,false),
			hp_star = int.Parse (j.GetField ("hp_star").ToString()),
			attack_star = int.Parse (j.GetField ("attack_star").ToString()),
			speed_star = int.Parse (j.GetField ("speed_star").ToString()),
			rare_id = int.Parse (j.GetField ("rare").ToString()),
			show_flg = int.Parse (j.GetField ("show_flg").ToString()),
			move_type = new HackProofInt(int.Parse (j.GetField ("move_type").ToString()),HACKPROOF_KEY,false),
		};
    }

    /// <summary>
    /// Returns only the base name; per-kind files use FILE_NAME plus "_" and the kind.
    /// </summary>
    public string GetName()
    {
        return FILE_NAME;
    }
    
	/// <summary>
	/// Empties the map but keeps it allocated, so GetLength returns 0 and later loads can refill
	/// it.
	/// </summary>
	public void Delete() 
	{
		if (mList != null)
        {
			mList.Clear ();
        }
	}

	/// <summary>
	///  ユニットのマスターデータ
	/// </summary>
    public struct Data
	{
		/// <summary>
		/// Master-side id, kept as read from the JSON without the 1-based shift applied to unit_id
		/// and kind.
		/// </summary>
		public int		id;							// ユニットID( マスター側)
		/// <summary>
		/// Stored 0-based: the master value minus 1. This is the inner key of mList.
		/// </summary>
		public int		unit_id;					// ユニットID
		public int		group_id;					// グループID
		/// <summary>
		/// Stored 0-based after subtracting 1 from the master value. This is the outer key of
		/// mList.
		/// </summary>
		public int		kind;						// ユニット種別 0:味方 1:味方拡張 2:敵 3:ギミック(防御) 4:ギミック(敵に対して)
		public string 	name;						// ユニット名
		public string	info; 						// 説明
		public string	ability_info; 				// アビリティー説明
		public int		boss_flag;					// ボスか
		public HackProofInt 	attack_type;				// 攻撃タイプ 0 単発 1 連射(縦) 2 連射(横)

		public HackProofInt 	cost;						// 生産コスト
		public HackProofFloat 	reproduct_speed;			// 生産スピード
		public HackProofFloat 	walk_speed;					// 移動スピード
		public HackProofFloat 	max_hp;						// 最大体力
        public HackProofFloat 	attack;						// 攻撃力
		public HackProofFloat 	base_attack;				// 攻撃ベース力(レベル1の力)
		public HackProofFloat 	attack_befor;				// 発生時間（アニメーションの腕を降ろし始めてからのタイミング）
		public HackProofFloat 	attack_speed;				// 攻撃スピード（数字が小さいほど速い）
		public HackProofFloat 	attack_wait;				// 攻撃待機時間（アニメーションが終了してから次モーションに入るまでの時間）
		public HackProofFloat 	weight;						// 重さ
		public HackProofInt 	knock_back_number;			// 敵ユニットのノックバック回数
		/// <summary>
		/// Stored as read, with no conversion to a fraction.
		/// </summary>
		public HackProofInt 	knock_back_probability;		// 敵ノックバック確率（パーセンテージなので、80%なら80と記入）
		public HackProofFloat 	firing_range;				// 視界数
		public HackProofFloat 	attack_range;				// 攻撃範囲
		public HackProofInt 	move_attribute;				// 移動属性（地上=１、水中=２、空中=３）
		public HackProofInt 	attribute;					//属性ID（炎=１、樹=２、水=３、土=４）
		
		// 表示関連
		public float	walk_anime_speed ;			// 移動モーションの速度
		public float 	stance_anime_speed ;		// 立ちモーションの速度
		public float 	attack_anime_speed ;		// 攻撃モーションの速度
		public int 		width ;						// 描画幅
		public int 		height;						// 描画高

		//味方仕様
		public HackProofInt 	max_lv ;					// 最大レベル
		public HackProofInt 	exp_table_id ;				// 経験値テーブルID
		public HackProofFloat 	drop_money ;				// ドロップ所持金
		public HackProofInt 	lvup_cost ;					// レベルアップした時のコスト
		public HackProofFloat 	lvup_reproduct_speed ;		// レベルアップした時の生産スピード
		public HackProofFloat 	lvup_walk_speed ;			// レベルアップした時の移動スピード
		public HackProofFloat 	lvup_max_hp ;				// レベルアップした時の最大体力
        public HackProofFloat 	lvup_attack ;				// レベルアップした時の攻撃力
		public HackProofFloat 	lvup_base_attack ;			// レベルアップした時の攻撃力ベース
		public HackProofFloat 	lvup_firing_range ;			// レベルアップした時の視界
		/// <summary>
		/// Not read by ParseJsonToData, so it keeps its default value after loading.
		/// </summary>
		public HackProofFloat 	lvup_next_need_coin ;
		public HackProofFloat 	lvup_drop_money ;			// レベルアップした時のドロップ所持金

		public int 		hp_star;							// 体力表示の★
		public int 		attack_star;						// 攻撃力表示の★
		public int 		speed_star;							// 速度表示の★

		/// <summary>
		/// Filled from the master's "rare" field.
		/// </summary>
		public int 		rare_id;							// レア度のID
		public int 		show_flg;							// 作業用の表示フラグ
		/// <summary>
		/// Wrapped in HackProofInt under the same tag as the other protected stats.
		/// </summary>
		public HackProofInt 	move_type;							// 移動タイプ
	}
}
