/*
 * Defines two numbering schemes for items and keeps the Item master table as a static shared list.
 * Kind codes are below 1000. ItemCategory codes run from 1000 up, and multiples of 100000 encode a
 * unit set plus a unit id. Static predicates classify a code, the sprite getters turn a code into
 * a sprite name, and GetName routes to GetNameByKind or GetNameByCategory, which read localized
 * strings, unit data or master rows. The lookups go through sInstance, so LoadFromJSON or
 * LoadLocalData must run first.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class ItemData : IMasterData
{
	//マスターデータ用の名称を定義
	public const	string		FILE_NAME = "Item";
	
	/// <summary>
	/// Values run from 0 through 5 in declaration order.
	/// </summary>
	public enum		AcuireType
	{
		LoginBonus = 0,
		Present,
		ClearBonus,
		FirstClearBonus,
		Gacha,
		ItemShop,
	}
	
	/// <summary>
	/// Codes 2000, 3000 to 3002 and 4000 are single currencies. The helpers below read 5000 and
	/// 7000 as range bases, covering 5001–5999 and 7001–7999. Codes of 100000 and up hold a set
	/// number times 100000 plus a unit id, so 200015 is set 2, unit 15.
	/// </summary>
	public enum		ItemCategory
	{
		Items           	    = 1000,         // デフォアイテム
		BattleBomMax	        = 1001,         // 爆弾最大本数引上げ
		BattleApLvMax	        = 1002,         // APレベルMAX（キャラの挙動メーター最大値をAPレベルではなくアイテムで）
		BattleNoCostStart	    = 1003,         // 戦闘開始時のコスト消費なし
		BattleAllyAtackHpUp	    = 1004,         // 奇数番目のカードにHP上乗せ
		BattleSpeedx2	        = 1005,         // 順調バトルが早送りできるように
		BattleNoCost_30         = 1006,         // N秒間コスト消費なし
		BattleRewardx2_30 	    = 1007,         // N秒間報酬２倍
        StaminaLimitUp          = 1008,         // 本数上限
        RoomSlotUp              = 1009,         // 見送り人数上限
        DeckLimitUp             = 1010,         // デッキ周上限

		GachaTicket				= 1900,			// ガチャチケット

		Money				= 2000,				// ラビはここのアイテムIDだが それぞれ別にある
		StoreCoin			= 3000,				// ラビはここのアイテムIDだが それぞれ別にある
		PaymentStoreCoin	= 3001,				//購入したクリスタル分
		FreeStoreCoin		= 3002,				//プレゼント配布に配られた分
		Oden				= 4000,
		
		EventPoint			= 5000,
		Emblem				= 7000,
		NormalUnit			= 100000,		// Kind(7)とユニットID(番号)
		RareUnit			= 200000,		// Kind(8)とユニットID(番号)		
	}
	
	// ゲーム独自のアイテムはKindで判定する
	// 今後多くなるようならカテゴリを考えた方がいいかもしれない
	public enum		Kind
	{
		// アイテム(Kind = 0 ~ 6)
		Item					= 0,
		/// <summary>
		/// Each battle Kind is its category minus 1001, e.g. 1003 − 1000 − 1 = 2. BattleBomMax
		/// therefore comes out as 0, the same value as Item, and the five battle kinds span 0–4.
		/// </summary>
		BattleBomMax			= ItemCategory.BattleBomMax		- ItemCategory.Items - 1, // 爆弾最大本数引上げ
		BattleApLvMax			= ItemCategory.BattleApLvMax		- ItemCategory.Items - 1, // APレベルMAX
		BattleNoCostStart		= ItemCategory.BattleNoCostStart	- ItemCategory.Items - 1, // 戦闘開始時のコスト消費なし
		BattleAllyAtackHpUp		= ItemCategory.BattleAllyAtackHpUp	- ItemCategory.Items - 1, // 奇数番目のカードにHP上乗せ
		BattleSpeedx2			= ItemCategory.BattleSpeedx2		- ItemCategory.Items - 1, // 順調バトルが早送りできるように

		Money					= 5, // 通貨
		StoreCoin				= 6, // ストアコイン
		// パッシブスキル用カードユニット
		NormalUnit				= 7,	// Kind(7)とユニットID(番号)
		RareUnit				= 8,	// Kind(8)とユニットID(番号)		
        /// <summary>
        /// This equals ItemCategory.GachaTicket plus one, 1901, which lies in the 1900–1999 range
        /// that IsGachaTicket accepts.
        /// </summary>
        GachaTicket             = 1901,			// ガチャチケット

    }

    public enum LostType
    {
        Gacha,				// ItemIDLostGacha
        ItemShop,			// ItemIDLostItemShop
        CharaLvUp,			// ItemIDLostUnitLevelUp
        BaseLvUp,			// ItemIDLostBaseLevelUp
        Conitue,			// ItemIDLostContinue
		StageCostPointHeal,	// ItemIDLostCostPointHeal
    }

    public struct Data
    {
		public int	id;
		public string name;
		public string info;
		public int	price;
		public int 	effect_kind;
		public int 	item_category;
	}

	/// <summary>
	/// sInstance stays null until GetInstance or a load runs, and mList stays null until a load;
	/// the static lookups below dereference both.
	/// </summary>
	private static ItemData			sInstance = null;
	private List<Data>				mList	  = null;

	public ItemData()
	{
	}


	/// <summary>
	/// True for Kind 7 or 8, or for any code at or above 100000, which covers both set-based unit
	/// ranges.
	/// </summary>
	public static bool IsChara(int _kind)
	{
		bool spcharaunit = false;
		if( _kind >= (int)ItemData.ItemCategory.NormalUnit )
		{
			spcharaunit = true;
		}
		return (_kind == (int)ItemData.Kind.NormalUnit || _kind == (int)ItemData.Kind.RareUnit || spcharaunit);
	}

	public static bool IsItem( int _kind )
	{
		// Accepts Kind 0–4 and categories 1001–1010. Item passes because it shares 0 with
		// BattleBomMax, while category 1000 itself does not.
		return (_kind >= (int)ItemData.Kind.BattleBomMax && _kind <= (int)ItemData.Kind.BattleSpeedx2) 
				|| (_kind >= (int)ItemData.ItemCategory.BattleBomMax && _kind <= (int)ItemData.ItemCategory.DeckLimitUp);
	}

	public static bool IsGachaTicket( int _kind )
	{
		return ( _kind >= (int)ItemData.ItemCategory.GachaTicket && _kind < (int)ItemData.ItemCategory.GachaTicket + 100 );
	}

	public static bool IsMoney( int _kind )
	{
		return (_kind == (int)ItemData.Kind.Money || _kind == (int)ItemData.ItemCategory.Money);
	}

	public static bool IsStoreCoin( int _kind )
	{
		return (_kind == (int)ItemData.Kind.StoreCoin || _kind == (int)ItemData.ItemCategory.StoreCoin || _kind == (int)ItemData.ItemCategory.PaymentStoreCoin || _kind == (int)ItemData.ItemCategory.FreeStoreCoin);
	}
	
	public static bool IsOden( int _kind )
	{
		return (_kind == (int)ItemData.ItemCategory.Oden);
	}
	
	public static bool IsEventPoint( int _kind )
	{
		// The lower bound is strict, so 5000 itself is not an event point and 5001–5999 are.
		return (_kind > (int)ItemData.ItemCategory.EventPoint && _kind < (int)ItemData.ItemCategory.EventPoint + 1000);
	}

	/// <summary>
	/// 通貨種別か調べる
	/// </summary>
	public static bool IsWallet(int _kind)
	{
		return (ItemData.IsMoney(_kind) || ItemData.IsStoreCoin(_kind) || ItemData.IsOden(_kind) || ItemData.IsEventPoint(_kind));
	}

	/// <summary>
	/// Kinds below 1000 shift up by one, e.g. Money 5 gives "item_06". Other codes use their own
	/// number, except emblems 7001–7999 and event points 5001–5999, which share the base image;
	/// 7012 gives "item_7000". D2 pads only to two digits, so 1005 gives "item_1005".
	/// </summary>
	public static Sprite GetItemSprite( int _kind )
	{
		int		_spriteNo	= 0;
		if( _kind < (int)ItemCategory.Items )
		{
			_spriteNo	= _kind + 1;
		}
		else
		{
			_spriteNo	= _kind;

			if( _kind > (int)ItemCategory.Emblem && _kind < (int)ItemCategory.Emblem + (int)ItemCategory.Items )
			{
				_spriteNo	= (int)ItemCategory.Emblem;
			}
			else if(  _kind > (int)ItemCategory.EventPoint && _kind < (int)ItemCategory.EventPoint + (int)ItemCategory.Items  )
			{
				_spriteNo	= (int)ItemCategory.EventPoint;
			}
		}
        return SpriteManager.GetSprite(SpriteManager.Atlas.Item, "item_" + _spriteNo.ToString("D2"));
	}
	
	public static Sprite GetDetailSprite( int _kind, int _id )
	{
		Sprite		sprite	= null;
		if( _kind == (int)ItemData.Kind.NormalUnit || _kind == (int)ItemData.Kind.RareUnit )
		{
			// Kind 7 or 8 maps to set 1 or 2. Id 12 in set 1 gives "chara_1012" and extra argument
			// "_1_1", since (12 − 1) / 70 + 1 = 1; ids 71–140 give "_1_2".
			int		set_no	= _kind - (int)ItemData.Kind.NormalUnit + 1;
			int		id_no	= _id;
			
			string		sprite_name	= "chara_" + set_no + id_no.ToString("D3");
			sprite	= SpriteManager.GetSprite(SpriteManager.Atlas.Detail, sprite_name, "_" + set_no + "_" + ((id_no - 1) / 70 + 1));
		}
		else if( _kind >= (int)ItemCategory.NormalUnit )
		{
			// For category codes the set is the code divided by 100000. When _id is 0, the unit id
			// is the remainder, so 200015 gives set 2, unit 15 and "chara_2015".
			int		set_no	= _kind / (int)ItemCategory.NormalUnit;
			int		id_no	= _id;
			if( _id == 0 )
			{
				id_no	= _kind % (int)ItemCategory.NormalUnit;
			}
			
			string	sprite_name	= "chara_" + set_no + id_no.ToString("D3");
			sprite	= SpriteManager.GetSprite(SpriteManager.Atlas.Detail, sprite_name, "_" + set_no + "_" + ((id_no - 1) / 70 + 1));
		}
		else
		{
			// Every other code falls back to the plain item icon.
			sprite	= GetItemSprite( _kind );
		}
		return sprite;
	}

    public static Sprite GetAttackTypeSprite(int _kind, int _id)
    {
        Sprite sprite = null;
        // Set and unit are both shifted to zero-based for GetUnitData, so kind 100000 with id 3
        // asks for (2, 0). The icon name ends with the unit's attack type as an integer.
        int set_no = _kind / (int)ItemCategory.NormalUnit;
        UnitData unit = GlobalData.Get().GetUnitData(_id - 1, set_no - 1);
        sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "AttackTypeIcon" + ((int)unit.attack_type).ToString(), "common_icon");
        return sprite;
    }

	public static Sprite GetCharaMotionSprite( int _kind, int _id )
	{
		Sprite		sprite	= null;
		if( _kind == (int)ItemData.Kind.NormalUnit || _kind == (int)ItemData.Kind.RareUnit )
		{
			int		set_no	= _kind - (int)ItemData.Kind.NormalUnit + 1;
			int		id_no	= _id;
			// Same decoding as GetDetailSprite, with a "_201" suffix; the extra argument is set
			// plus padded id, e.g. "1012".
			string		sprite_name	= "chara_" + set_no + id_no.ToString("D3") + "_201";
			sprite	= SpriteManager.GetSprite(SpriteManager.Atlas.CharaMotion, sprite_name, set_no + id_no.ToString("D3"));
		}
		else if( _kind >= (int)ItemCategory.NormalUnit )
		{
			int		set_no	= _kind / (int)ItemCategory.NormalUnit;
			int		id_no	= _id;
			if( _id == 0 )
			{
				id_no	= _kind % (int)ItemCategory.NormalUnit;
			}
			string	sprite_name	= "chara_" + set_no + id_no.ToString("D3") + "_201";
			sprite	= SpriteManager.GetSprite(SpriteManager.Atlas.CharaMotion, sprite_name, set_no + id_no.ToString("D3"));
		}	
		else
		{
			sprite	= GetItemSprite( _kind );
		}
		return sprite;
	}

	public static Sprite GetLoginBonusSprite( int _kind, int _id )
	{
		Sprite		sprite	= null;
		if( _kind == (int)ItemData.Kind.NormalUnit || _kind == (int)ItemData.Kind.RareUnit )
		{
			int		set_no	= _kind - (int)ItemData.Kind.NormalUnit + 1;
			int		id_no	= _id;
			// Same decoding again, with a "_b" suffix and no extra argument.
			string		sprite_name	= "chara_" + set_no + id_no.ToString("D3") + "_b";
			sprite	= SpriteManager.GetSprite(SpriteManager.Atlas.LoginBonus, sprite_name);
		}
		else if( _kind >= (int)ItemCategory.NormalUnit )
		{
			int		set_no	= _kind / (int)ItemCategory.NormalUnit;
			int		id_no	= _id;
			if( _id == 0 )
			{
				id_no	= _kind % (int)ItemCategory.NormalUnit;
			}
			string	sprite_name	= "chara_" + set_no + id_no.ToString("D3") + "_b";
			sprite	= SpriteManager.GetSprite(SpriteManager.Atlas.LoginBonus, sprite_name);
		}	
		else
		{
			sprite	= GetItemSprite( _kind );
		}
		return sprite;
	}

	/// <summary>
	/// イベント用で別フォルダから抜いた画像を使う
	/// </summary>
	/// <returns>The special login bonus sprite.</returns>
	/// <param name="item_category">Item category.</param>
	public static Sprite GetSpecialLoginBonusSprite( int item_category )
	{
		Sprite		sprite	= null;
		if( item_category >= (int)ItemCategory.NormalUnit )
		{
			int		set_no	= item_category / (int)ItemCategory.NormalUnit;
			int		id_no	= 0;
			// The unit id comes from subtracting the set base, so 200015 gives 15, and exactly
			// 100000 or 200000 leaves 0. The extra argument groups ids by id / 100 + 1: 15 gives
			// "_2_1" and 100–199 give page 2.
			if( item_category > (int)ItemData.ItemCategory.RareUnit )
			{
				id_no = item_category - (int)ItemData.ItemCategory.RareUnit;
			}
			else if( item_category > (int)ItemData.ItemCategory.NormalUnit )
			{
				id_no = item_category - (int)ItemData.ItemCategory.NormalUnit;
			}

			string sprite_name	= "chara_" + set_no + id_no.ToString("D3") + "_c";
			sprite	= SpriteManager.GetSprite(SpriteManager.Atlas.CharaCircle, sprite_name, "_" + set_no + "_" + (id_no / 100 + 1));
		}	
		else
		{
			sprite = GetItemSprite( item_category );
		}

		return sprite;
	}


	public static string GetName( int _kind, int _unit_id = 0 )
	{
		string		wk_name	= string.Empty;
		
		// Codes below 1000 are read as Kind and the rest as category; the result is empty when
		// neither resolves. _unit_id is consulted only for units.
		if( _kind < 1000 )
		{
			wk_name	= GetNameByKind( _kind, _unit_id );
		}
		else
		{
			wk_name	= GetNameByCategory( _kind, _unit_id );
		}

		return wk_name;
	}

	public static string GetNameByKind( int _kind, int _unit_id )
	{
		string		wk_name	= string.Empty;
		
		// Kind 0 lands on the BattleBomMax case because Item has the same value; battle kinds take
		// their name from the master row found by GetByEffectKind.
		switch( _kind )
		{
		case       (int)ItemData.Kind.Money:
			wk_name	= GameStrings.GetInstance().GetString("ITEM_06");
			break;
		case  (int)ItemData.Kind.StoreCoin:
			wk_name	= GameStrings.GetInstance().GetString("ITEM_07");
			break;
		case  (int)ItemData.Kind.BattleBomMax:
		case  (int)ItemData.Kind.BattleApLvMax:
		case  (int)ItemData.Kind.BattleNoCostStart:
		case  (int)ItemData.Kind.BattleAllyAtackHpUp:
		case  (int)ItemData.Kind.BattleSpeedx2:
			wk_name	= ItemData.GetByEffectKind( _kind ).name;
			break;
		}
		if( _kind == (int)ItemData.Kind.NormalUnit || _kind == (int)ItemData.Kind.RareUnit )
		{
			// The set here is 0 or 1 and is passed without subtracting one, which matches the
			// zero-based set index that the category path computes as set_no − 1.
			int		set_no	= _kind - (int)ItemData.Kind.NormalUnit;
			int		id_no	= _unit_id;
			wk_name	= GlobalData.Get().GetUnitData(id_no - 1, set_no).name;
		}

		return wk_name;
	}

    public static string GetNameByCategory(int _kind, int _unit_id)
    {
        string wk_name = string.Empty;

        // The outer switch handles the coin variants and the ten consumable categories, whose
        // names come from master rows; every other code falls into the nested switch.
        switch (_kind)
        {
            case (int)ItemData.ItemCategory.StoreCoin:
            case (int)ItemData.ItemCategory.PaymentStoreCoin:
            case (int)ItemData.ItemCategory.FreeStoreCoin:
                wk_name = GameStrings.GetInstance().GetString("ITEM_07");
                break;
            case (int)ItemData.ItemCategory.BattleBomMax:
            case (int)ItemData.ItemCategory.BattleApLvMax:
            case (int)ItemData.ItemCategory.BattleNoCostStart:
            case (int)ItemData.ItemCategory.BattleAllyAtackHpUp:
            case (int)ItemData.ItemCategory.BattleSpeedx2:
            case (int)ItemData.ItemCategory.BattleNoCost_30:
            case (int)ItemData.ItemCategory.BattleRewardx2_30:
            case (int)ItemData.ItemCategory.StaminaLimitUp:
			case (int)ItemData.ItemCategory.RoomSlotUp:
			case (int)ItemData.ItemCategory.DeckLimitUp:
            {
                ItemData.Data data = GetByItemCategory( _kind );
                wk_name	= data.name;
            }
            break;
            default:
                switch (_kind)
                {
                    case (int)ItemData.ItemCategory.Money:
                        wk_name = GameStrings.GetInstance().GetString("ITEM_06");
                        break;
                    case (int)ItemData.ItemCategory.Oden:
                        wk_name = GameStrings.GetInstance().GetString("ITEM_08");
                        break;
                    default:
                        if (_kind >= (int)ItemData.ItemCategory.NormalUnit)
					    {
						    int		set_no	= _kind / (int)ItemData.ItemCategory.NormalUnit;
						    int		id_no	= _unit_id;
						    if( _unit_id == 0 )
						    {
							    id_no	= _kind % (int)ItemData.ItemCategory.NormalUnit;
						    }
						    // Decoded as in GetDetailSprite, then shifted to zero-based, so 100003
						    // with no unit id reads GetUnitData(2, 0).
						    wk_name	= GlobalData.Get().GetUnitData(id_no - 1, set_no - 1).name;
					    }
					    else if( _kind > (int)ItemData.ItemCategory.Emblem && _kind < (int)ItemData.ItemCategory.Emblem + (int)ItemData.ItemCategory.Items )
				    	{
						    // The emblem id is the remainder after 7000, so 7012 gives 12. The
						    // name fills the "ITEM_7000" string with the texts of the emblem's two
						    // parts.
						    int				emblem_id	= _kind % (int)ItemData.ItemCategory.Emblem;
						    EmblemData.Data	data		= EmblemData.GetByEmblemId( emblem_id );
						    wk_name	= string.Format( GameStrings.GetInstance().GetString("ITEM_" + (int)ItemData.ItemCategory.Emblem),
						       	EmblemPartsData.GetByPartsId(data.parts_id_1).text,
						       	EmblemPartsData.GetByPartsId(data.parts_id_2).text );
					    }

					    else if(  _kind > (int)ItemData.ItemCategory.EventPoint && _kind < (int)ItemData.ItemCategory.EventPoint + (int)ItemData.ItemCategory.Items  )
					    {
						    // Every code from 5001 to 5999 shares the single "ITEM_5000" name.
						    wk_name	= GameStrings.GetInstance().GetString("ITEM_" + (int)ItemData.ItemCategory.EventPoint);
						}
                        else if (_kind >= (int)ItemData.ItemCategory.GachaTicket
                            && _kind < (int)ItemData.ItemCategory.GachaTicket + 100)
                        {
                            wk_name = GetByItemCategory(_kind).name;
                        }
                        break;
                }

                break;
        }

        return wk_name;
    }

	public static int Length
	{
		// Reads sInstance directly rather than through GetInstance.
		get {return sInstance.mList.Count;}
	}
	
	public static ItemData GetInstance ()
	{
		if (sInstance == null)
		{
			sInstance = new ItemData ();
			Debug.Log ("Instance is Null " + sInstance);
		}

		return sInstance;
	}

    public static Data Get(int id)
    {
        Data data = new Data();

        // Scans backward and overwrites on each match, so the match with the lowest index wins.
        // With no match it returns a zeroed Data whose name is null. Stored ids are the JSON id
        // minus one.
        for (int i = Length - 1; i >= 0; --i)
        {
            if (sInstance.mList[i].id == id)
            {
                data = sInstance.mList[i];
            }
        }
        return data;
    }

    public static Data GetByEffectKind( int id )
	{
		Data	data	= new Data ();
		
		// Battle Kind values are zero-based while effect_kind in the master data is searched one
		// higher, so Kind.BattleApLvMax (1) finds effect_kind 2.
		id++;
		for(int i = Length - 1; i>=0; --i)
		{
			if (sInstance.mList [i].effect_kind == id)
			{
				data = sInstance.mList [i];
			}
		}
		
		return data;
	}

    public static Data GetByItemCategory(int item_category)
    {
        Data data = new Data();

        // Uses the same backward scan, so the match with the lowest index wins and a miss returns
        // a zeroed Data.
        for (int i = Length - 1; i >= 0; --i)
        {
            if (sInstance.mList[i].item_category == item_category)
            {
                data = sInstance.mList[i];
            }
        }
        return data;
    }



    public static int GetMaxID()
	{
		// Returns 0 when empty, otherwise the last row's stored id plus one. Because parsing
		// subtracts one, this equals that row's JSON id: JSON 10 is stored as 9, and the method
		// returns 10.
		if (Length == 0) {return 0;}
		return GetInstance ().mList [Length - 1].id + 1;
	}

	public void LoadFromJSON (string iJsonString)
	{
		// Works on the shared sInstance rather than on this object. It clears and refills the
		// list, then saves the raw text as UTF-8 under FILE_NAME for LoadLocalData.
		if (sInstance == null)			{sInstance = new ItemData ();}
		if (sInstance.mList == null)	{sInstance.mList = new List<Data>();}

		JSONObject	json	= new JSONObject (iJsonString);

		sInstance.mList.Clear ();
		for(int i = 0, imax = json.Count(); i < imax; ++ i)
		{
			sInstance.mList.Add (sInstance.ParseJsonToData (json [i]));
		}

		// セーブ ------------------------------
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iJsonString);
		AssetManager.SaveLocalMasterData(bytes, FILE_NAME);
	}
	public void  LoadLocalData ()
	{
		if (sInstance == null)				{sInstance = new ItemData ();}
		if (sInstance.mList == null)		{sInstance.mList = new List<Data>();}

		// データロード ---------------------------
		string		jsonString	= AssetManager.LoadLocalMasterData(FILE_NAME);
		JSONObject	json		= new JSONObject (jsonString);
		
		// The list is not cleared here, so parsed rows are appended to any already held.
		for(int i = 0, imax = json.Count(); i < imax; ++ i)
		{
			Data	dat	= sInstance.ParseJsonToData (json [i]);
			
			sInstance.mList.Add (dat);
		}
	}

	/// <summary>
	/// The version string is stored and read under its own key, "ItemData_Version", in the same
	/// local master storage.
	/// </summary>
	public void SaveDataVersion( string iVersion )
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(iVersion);
		AssetManager.SaveLocalMasterData(bytes, "ItemData_Version");
	} 

	public static string GetDataVersion()
	{
		return AssetManager.LoadLocalMasterData("ItemData_Version");
	} 
	
	private Data ParseJsonToData (JSONObject j)
	{
		Data	dat					= new Data ();

		// The stored id is the JSON id minus one, so JSON id 1 becomes 0.
		dat.id						= int.Parse(j.GetField("id").ToString()) - 1;
		// Quotation marks are stripped from the text form of each string field; info also turns
		// each two-character backslash-n sequence into a real newline.
		dat.name					= j.GetField("name").ToString().Replace("\"", string.Empty);
		dat.info					= j.GetField("info").ToString().Replace("\"", string.Empty).Replace("\\n", "\n");
		dat.price					= int.Parse(j.GetField("price").ToString());
		dat.effect_kind				= int.Parse(j.GetField("effect_kind").ToString());
		dat.item_category			= int.Parse(j.GetField("item_category").ToString());

		return dat;
	}

	//追加部分
	//インターフェースの実身をここに記述していく
	
	public string GetName()
	{
		return FILE_NAME;
	}
	
	//マスターデータ削除
	public void Delete()
	{
		// Only the rows are cleared; the saved JSON stays, so LoadLocalData can fill the list
		// again.
		if (mList != null)
		{
			mList.Clear ();
		}
	}
}
