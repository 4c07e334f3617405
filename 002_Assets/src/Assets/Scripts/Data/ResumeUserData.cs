/*
 * Holds one user's resume profile: name, emblem parts, sheet, character sprite placement, and the
 * emblem and sheet ids the user has collected. SetData fills it from a server JSON object and also
 * writes the pocket money level into GlobalData. Position and scale are stored as floats but read
 * in as integers scaled by 1000, and GetPosString and GetScaleString turn them back into that
 * integer form. The sprite name has the form kind plus three-digit uid, underscore, motion; the
 * SetCharaSpriteName overloads and GetCharaSprite rely on that shape.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResumeUserData {

    public string cs_id;
    public string user_name;
    public int parts_id_1;
    public int parts_id_2;
    public int favorite_group_id;
    public int sheet_id;
    public int chara_back_id;
    public string chara_sprite_name = "2002_301";
    public Vector2 chara_sprite_pos;
    public float chara_scale_rate = 1.0f;
    /// <summary>
    /// Bounds for chara_scale_rate; SetData clamps the loaded scale into this range.
    /// </summary>
    public float min_scale_rate = 0.5f;
    public float max_scale_rate = 2.0f;
    /// <summary>
    /// Filled by SetData with the parts ids of owned emblems, each id at most once.
    /// </summary>
    public List<int> haveEmblemIds = new List<int>();
    public List<int> haveResumeSheetIds = new List<int>();
    /// <summary>
    /// Kept as a digit string so GetCoinCountText can split it into groups of four digits.
    /// </summary>
    public string getCoinCount = string.Empty;
    public string clearStageCount = string.Empty;
    public string[] motions = new string[] { "202", "201", "301", "401", "501" };

    public void SetData(JSONObject j)
    {
        getCoinCount = j.GetField("coin_all").ToString().Replace("\"", string.Empty);
        clearStageCount = j.GetField("stage_count").ToString().Replace("\"", string.Empty);
        GlobalData.Get().pocket_money_lv = j.GetFieldAsInt("money_lv");
        
        JSONObject jUser_info = j.GetField("user_info");
        cs_id = jUser_info.GetField("cs_id").ToString().Replace("\"", string.Empty);
        user_name = jUser_info.GetField("user_name").ToString().Replace("\"", string.Empty);
        // An empty name is replaced with a fixed default name.
        if (user_name.Equals(string.Empty))
            user_name = "ななし松";

        parts_id_1 = jUser_info.GetFieldAsInt("parts_id_1");
		parts_id_2 = jUser_info.GetFieldAsInt("parts_id_2");
        favorite_group_id = jUser_info.GetFieldAsInt("favorite_group_id");
        sheet_id = jUser_info.GetFieldAsInt("sheet_id");
        chara_back_id = jUser_info.GetFieldAsInt("chara_back_id");

        chara_sprite_name = jUser_info.GetField("chara_sprite_name").ToString().Replace("\"", string.Empty);
        if (chara_sprite_name.Equals(string.Empty))
            chara_sprite_name = "1001_202";

        // Example: "120_-340" splits into 120 and -340 and becomes (0.12, -0.34). Text without an
        // underscore gives a single part and falls back to zero.
        string[] posStr = jUser_info.GetField("chara_sprite_pos").ToString().Replace("\"", string.Empty).Split('_');
        if (posStr.Length > 1)
            chara_sprite_pos = new Vector2(float.Parse(posStr[0]) / 1000.0f, float.Parse(posStr[1]) / 1000.0f);
        else
            chara_sprite_pos = Vector2.zero;

        // An empty scale field means 1.0. Otherwise the value is divided by 1000 and clamped, so
        // 1500 gives 1.5 and 3000 gives 2.0.
        if (jUser_info.GetField("chara_sprite_scale").ToString().Replace("\"", string.Empty).Equals(string.Empty))
        {
            chara_scale_rate = 1.0f;
        }
        else
        {
            chara_scale_rate = Mathf.Clamp(jUser_info.GetFieldAsInt("chara_sprite_scale") / 1000.0f, min_scale_rate, max_scale_rate);
        }

        JSONObject jUser_emblem = j.GetField("user_emblem");
        haveEmblemIds.Clear();
        for (int i = 0; i < jUser_emblem.Count(); i++)
        {
	        // Each owned emblem contributes both of its parts ids. The Contains checks keep
	        // haveEmblemIds free of repeats when emblems share parts.
	        EmblemData.Data data = EmblemData.GetByEmblemId(int.Parse(jUser_emblem[i].ToString().Replace("\"", string.Empty)));
	        if (!haveEmblemIds.Contains(data.parts_id_1))
                haveEmblemIds.Add(data.parts_id_1);
			if (!haveEmblemIds.Contains(data.parts_id_2))
                haveEmblemIds.Add(data.parts_id_2);
        }

        JSONObject jYourPage = j.GetField("user_resume_sheet");
        haveResumeSheetIds.Clear();
        for (int i = 0; i < jYourPage.Count(); i++)
        {
            haveResumeSheetIds.Add(int.Parse(jYourPage[i].ToString().Replace("\"", string.Empty)));
        }

    }

    public void SetCharaSpriteName(string motion)
    {
        // Replaces the last three characters, so it expects a three-character motion suffix:
        // "1001_202" with "301" becomes "1001_301".
        chara_sprite_name = chara_sprite_name.Remove(chara_sprite_name.Length - 3) + motion;
    }

    public void SetCharaSpriteName(int uid, int kind, string motion)
    {
        // kind is joined as text, not added: uid 2, kind 1 and motion "202" give "1002_202".
        chara_sprite_name = kind + uid.ToString("D3") + "_" + motion;
    }

    public string GetEmblemText()
    {
        EmblemPartsData.Data emblemPart1 = EmblemPartsData.GetByPartsId(parts_id_1);
        EmblemPartsData.Data emblemPart2 = EmblemPartsData.GetByPartsId(parts_id_2);
        return emblemPart1.text + emblemPart2.text;
    }

    public Sprite GetCharaSprite()
    {
        // The atlas key is the part before the last underscore, so "1001_202" looks up uid "1001",
        // and a name with no underscore uses "None". If the lookup returns null, a fixed default
        // sprite is used.
        int pos = chara_sprite_name.LastIndexOf("_", System.StringComparison.Ordinal);
        string uid_ = pos >= 0 ? chara_sprite_name.Remove(pos) : "None";
        Sprite sp = SpriteManager.GetSprite(SpriteManager.Atlas.CharaMotion, "chara_" + chara_sprite_name, uid_); 
        if (sp == null)
            sp = SpriteManager.GetSprite(SpriteManager.Atlas.CharaMotion, "chara_1001_101", "1001");
        return sp;
    }

    public string GetPosString()
    {
        // Reverses the parsing in SetData. FloorToInt rounds toward negative infinity, so (0.5,
        // -0.25) gives "500_-250".
        return Mathf.FloorToInt(chara_sprite_pos.x * 1000.0f) + "_" + Mathf.FloorToInt(chara_sprite_pos.y * 1000.0f);
    }

    public string GetScaleString()
    {
        return Mathf.FloorToInt(chara_scale_rate * 1000.0f).ToString();
    }

    /// <summary>
    /// Formats the coin total with the Japanese myriad units 万, 億, 兆 and 京. Each unit takes the
    /// four-digit group just above the previous one, and groups that are zero are skipped.
    /// getCoinCount must be a non-empty digit string, since int.Parse throws otherwise.
    /// </summary>
    public string GetCoinCountText()
    {
        string ret = string.Empty;
        int length = getCoinCount.Length;
        int pos_ = 0;
        int val_ = 0;
        if (length > 16)
        {
            val_ = int.Parse(getCoinCount.Substring(pos_, length - 16));
            if (val_ > 0)
                ret += val_ + "京";
        }
        if (length > 12)
        {
            pos_ = (length <= 16) ? 0 : length - 16;
            val_ = int.Parse(getCoinCount.Substring(pos_, length - 12 - pos_));
            if (val_ > 0)
                ret += val_ + "兆";
        }
        if (length > 8)
        {
            pos_ = (length <= 12) ? 0 : length - 12;
            val_ = int.Parse(getCoinCount.Substring(pos_, length - 8 - pos_));
            if (val_ > 0)
                ret += val_ + "億";
        }
        if (length > 4)
        {
            pos_ = (length <= 8) ? 0 : length - 8;
            val_ = int.Parse(getCoinCount.Substring(pos_, length - 4 - pos_));
            if (val_ > 0)
                ret += val_ + "万";
        }
        // Example: "123456789" yields "1億", then "2345万", then "6789", giving "1億2345万6789".
        // "100000000" drops its zero groups and gives "1億". "0" has pos_ 0 and still prints "0".
        pos_ = (length <= 4) ? 0 : length - 4;
        val_ = int.Parse(getCoinCount.Substring(pos_, length - pos_));
        if (val_ > 0 || pos_ == 0)
            ret += val_;
        return ret;
    }
}
