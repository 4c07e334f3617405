/**
 * UnitData.cs
 * ユニット1体分のデータ (マスターの値をレベルで補正したもの)
 */

/// <summary>
/// ユニットデータ
/// kind 0:味方 1:味方拡張 2:敵 3:ギミック(防御) 4:ギミック(敵に対して)
/// </summary>
public class UnitData
{
	private const string HACKPROOF_KEY = "UnitData";
	private const int EXCEED_LEVEL_MAX = 5;		// 限界突破の上限
	private const int EXCEED_LEVEL_STEP = 10;	// 限界突破1回で上がる最大レベル

	public int		id;						// ユニットID (0..)
	public int		kind;					// ユニット種別
	public int		level;
	public int		group_id;
	public int		rare_id;
	public int		boss_flag;
	public string	name;
	public string	ability_info;
	public int		width;
	public int		height;
	public float	walk_anime_speed;
	public float	stance_anime_speed;
	public float	attack_anime_speed;
	public int		popularity;				// 人気投票数
	public long		get_id;					// 入手ID (入手順)
	public bool		open_flag;				// 所持しているか

	public HackProofInt		max_lv;			// 最大レベル (限界突破込み)
	public HackProofInt		attack_type;
	public HackProofInt		move_type;
	public HackProofInt		cost;
	public HackProofInt		knock_back_number;
	public HackProofInt		knock_back_probability;
	public HackProofFloat	reproduct_speed;
	public HackProofFloat	walk_speed;
	public HackProofFloat	max_hp;
	public HackProofFloat	attack;
	public HackProofFloat	base_attack;
	public HackProofFloat	attack_befor;
	public HackProofFloat	attack_speed;
	public HackProofFloat	attack_wait;
	public HackProofFloat	weight;
	public HackProofFloat	firing_range;
	public HackProofFloat	attack_range;
	public HackProofFloat	drop_money;

	private int exceed_level = 0;			// 限界突破レベル

	public UnitData()
	{
	}

	// コピー (HackProofの値も別物にする)
	public UnitData(UnitData src)
	{
		id = src.id; kind = src.kind; level = src.level; group_id = src.group_id; rare_id = src.rare_id;
		boss_flag = src.boss_flag; name = src.name; ability_info = src.ability_info; width = src.width; height = src.height;
		walk_anime_speed = src.walk_anime_speed; stance_anime_speed = src.stance_anime_speed; attack_anime_speed = src.attack_anime_speed;
		popularity = src.popularity; get_id = src.get_id; open_flag = src.open_flag; exceed_level = src.exceed_level;
		max_lv = I(V(src.max_lv)); attack_type = I(V(src.attack_type)); move_type = I(V(src.move_type)); cost = I(V(src.cost));
		knock_back_number = I(V(src.knock_back_number)); knock_back_probability = I(V(src.knock_back_probability));
		reproduct_speed = F(V(src.reproduct_speed)); walk_speed = F(V(src.walk_speed)); max_hp = F(V(src.max_hp));
		attack = F(V(src.attack)); base_attack = F(V(src.base_attack)); attack_befor = F(V(src.attack_befor));
		attack_speed = F(V(src.attack_speed)); attack_wait = F(V(src.attack_wait)); weight = F(V(src.weight));
		firing_range = F(V(src.firing_range)); attack_range = F(V(src.attack_range)); drop_money = F(V(src.drop_money));
		updateHash();
	}

	/// <summary>
	/// マスターデータからレベル分の値を設定
	/// </summary>
	/// <param name="_max_lv">最大レベル (0以下ならマスターの値+限界突破分)</param>
	/// <param name="isUpdateHash">ハッシュ更新するか (まとめて設定する時はfalseで最後にupdateHash)</param>
	public void setData(int _id, int _kind, int _level, int _max_lv = 0, bool isUpdateHash = true)
	{
		UnitBaseData.Data m = UnitBaseData.Get(_kind, _id);
		id = _id;
		kind = _kind;
		level = _level;
		int lv = _level - 1;	// レベル1がマスターの値

		group_id = m.group_id; rare_id = m.rare_id; boss_flag = m.boss_flag; name = m.name; ability_info = m.ability_info;
		width = m.width; height = m.height;
		walk_anime_speed = m.walk_anime_speed; stance_anime_speed = m.stance_anime_speed; attack_anime_speed = m.attack_anime_speed;

		max_lv = I((0 < _max_lv) ? _max_lv : V(m.max_lv) + exceed_level * EXCEED_LEVEL_STEP);
		attack_type = I(V(m.attack_type));
		move_type = I(V(m.move_type));
		cost = I(V(m.cost) + V(m.lvup_cost) * lv);
		knock_back_number = I(V(m.knock_back_number));
		knock_back_probability = I(V(m.knock_back_probability));
		reproduct_speed = F(V(m.reproduct_speed) + V(m.lvup_reproduct_speed) * lv);
		walk_speed = F(V(m.walk_speed) + V(m.lvup_walk_speed) * lv);
		max_hp = F(V(m.max_hp) + V(m.lvup_max_hp) * lv);
		attack = F(V(m.attack) + V(m.lvup_attack) * lv);
		base_attack = F(V(m.base_attack) + V(m.lvup_base_attack) * lv);
		attack_befor = F(V(m.attack_befor));
		attack_speed = F(V(m.attack_speed));
		attack_wait = F(V(m.attack_wait));
		weight = F(V(m.weight));
		firing_range = F(V(m.firing_range) + V(m.lvup_firing_range) * lv);
		attack_range = F(V(m.attack_range));
		drop_money = F(V(m.drop_money) + V(m.lvup_drop_money) * lv);

		if (isUpdateHash) {
			updateHash();
		}
	}

	public void setOpenFlag(bool flag)
	{
		open_flag = flag;
	}

	/// <summary>
	/// 限界突破レベルを設定 (上限で止める)
	/// </summary>
	/// <returns>限界突破込みの最大レベル</returns>
	public int setExceedLevel(int exceed, bool isUpdateHash)
	{
		exceed_level = System.Math.Max(0, System.Math.Min(exceed, EXCEED_LEVEL_MAX));
		int maxLevel = V(UnitBaseData.Get(kind, id).max_lv) + exceed_level * EXCEED_LEVEL_STEP;
		max_lv = new HackProofInt(maxLevel, HACKPROOF_KEY, isUpdateHash);
		return maxLevel;
	}

	public int getExceedLevel()
	{
		return exceed_level;
	}

	public static void updateHash()
	{
		HackProof.UpdateHashWithTag(HACKPROOF_KEY);
	}

	// マスターに無いユニットは0で扱う
	private static int V(HackProofInt v) { return (v == null) ? 0 : v.GetUncheck(); }
	private static float V(HackProofFloat v) { return (v == null) ? 0f : v.GetUncheck(); }
	private static HackProofInt I(int v) { return new HackProofInt(v, HACKPROOF_KEY, false); }
	private static HackProofFloat F(float v) { return new HackProofFloat(v, HACKPROOF_KEY, false); }
}
