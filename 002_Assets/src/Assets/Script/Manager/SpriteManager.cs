/*
 * Maps each Atlas value to a sprite path under Sprites/ and loads or fetches sprites through
 * SpriteLoader. When the direct lookup fails, it falls back to asset bundles using the lowercased
 * path. The persistent singleton instance only records the names of atlases that have to come from
 * bundles.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteManager : SingletonMonoBehaviour<SpriteManager>
{
	public enum Atlas {
		None = 0,	//通常はこれを指定
		CharaCircle,	//原則table.luaで定義していないので使われない
		CharaSqueare,	//利用中だが、原則table.LuaEventTable
		CharaGacha,
		CharaMotion,	//キャラリソースのみ固有
		CharaList,	//原則table.lua
		CharaGroup,	//原則table.lua MEMO：未使用
		SDPerson,	//アトラスとしては未使用
		MapMedal,	//アトラスとしては未使用
		MapTitle,	//原則table.lua
		Map,		//原則table.lua
		MapBg,		//リソースのみ固有	各マップ画面のBGで使うのだと思われる
		Team,		//原則table.lua
		TeamNew,	//原則table.lua
		Detail,		//原則table.lua
		Item,		//原則table.lua
		Battle,		//ファイル名から自動で作られる
		BattleBattle,	//ファイル名から自動で作られる
		BattleEffect,	//ファイル名から自動で作られる
		BattleEffect2,	//ファイル名から自動で作られる
		BattleBase,	//リソースのみ固有
		BattleBG,	//リソースのみ固有	原則各マップのレイド1,2の背景に使う
		Gacha,		//ファイル名から自動で作られる
		GachaCurtain,	//ファイル名から自動で作られる
		GachaEffect,	//リソースのみ固有
		GachaBack,	//ファイル名から自動で作られる
		GachaBanner,	//ファイル名から自動で作られる
		LoginBonus,	//ファイル名から自動で作られる
		LoginBonusBg,	//リソースのみ固有
		Librlary,	//ファイル名から自動で作られる
		DailyMiniGame,	//ファイル名から自動で作られる
		Room,		//リソースのみ固有
		RoomBG,		//リソースのみ固有	部屋の背景画像フォルダ
		CommonEffect,	//リソースのみ固有	
		Mission,	//ファイル名から自動で作られる
	};

	//現在リリースされているアトラスデータはここに即して記述する
	static string[] atlasPaths = {
		string.Empty,
		"chara_thumbnail/chara_c",
		"chara/chara_s",
		"chara/chara_g/",
		"chara/chara_",
		"chara_thumbnail/chara_l",
		"library/library_chara_group",
		"map/sd_persons",
		"map/map_medal",
		"map/map_title",
		"map/map",
		"mapbg/",
		"team/team",
		"team/team_new",
		"chara_thumbnail/detail",
		"shop/item",
		"battle",
		"battle/battle",
		"battle/battle_effect",
		"battle/battle_effect_2",
		"battle/battle_base_",
		"battle_bg/battle_bg_",
		"gacha/gacha",
		"gacha/gacha_curtain",
		"gacha/gacha_effect",
		"gacha/gacha_bg_",
		"gacha/gacha_banner",
		"loginbonus/login_bonus",
		"loginbonus_bg/loginbonus_bg_",
		"library/library",
		"daily_minigame",		
		"room",
		"room_bg/room_bg_",
		"effect",
		"mission",
	};
	
	/// <summary>
	/// Lowercased names of atlases that SpriteLoader.loadSprite could not load, each stored once.
	/// </summary>
	private List<string> atlasList = new List<string>();

	/// <summary>
	/// Keeps only the first instance alive across scene loads; any later copy destroys its own
	/// GameObject.
	/// </summary>
	void Awake ()
	{
		if (this != Instance) {
			Destroy (this.gameObject);
			return;
		}

		DontDestroyOnLoad (this.gameObject);
	}
	
	public static Sprite GetSprite (SpriteManager.Atlas atlas, string spriteName, string atlasSuffix = null)
	{
		// The fallback recomputes the same atlas name but lowercases it for the bundle lookup.
		Sprite spr = SpriteLoader.getSprite(GetAtlasName(atlas, atlasSuffix), spriteName);
		if(spr == null)	// フォルダがなかった場合はファイル名からabを検索して見に行く。
		{
			spr = SpriteLoader.getSpriteFromAB(GetAtlasName(atlas, atlasSuffix).ToLower(), spriteName);
		}
		return spr;
	}

	public static void LoadAtlas (SpriteManager.Atlas atlas, string suffix = null)
	{
		SpriteManager.Instance.loadAtlas (GetAtlasName (atlas, suffix));
	}

	private void loadAtlas (string atlasName)
	{
		if (!SpriteLoader.loadSprite (atlasName)) {
			loadABAtlas (atlasName);
		}
	}
	
	public void loadABAtlas (string atlasName)
	{
		// Compared and stored in lower case, so names that differ only in case count as one entry.
		if (!atlasList.Contains (atlasName.ToLower ())) {
			atlasList.Add (atlasName.ToLower ());
		}
	}

	private static string GetAtlasName (SpriteManager.Atlas atlas, string suffix)
	{
		int iAtlas = (int)atlas;
		// For example, BattleBG with suffix 3 gives Sprites/battle_bg/battle_bg_3, and None with
		// no suffix gives Sprites/.
		string atlasName = "Sprites/" + atlasPaths[iAtlas];
		if (suffix != null) {
			atlasName += suffix;
		}
		return atlasName;
	}
}
