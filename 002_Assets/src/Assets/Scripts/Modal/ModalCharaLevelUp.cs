using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユニットの詳細とレベル。ガチャ結果から開いた時は見るだけ
/// </summary>
public class ModalCharaLevelUp : ModalBase
{
	public Image charaImage;
	public Image rareImage;
	public Text nameText;
	public Text levelText;
	public Text abilityText;

	/// <summary>
	/// ガチャ結果のユニットを見る
	/// </summary>
	public static ModalCharaLevelUp OpenGachaResultMode(int unitId, int kind, GameObject other = null)
	{
		ModalCharaLevelUp modal = ModalBase.Open<ModalCharaLevelUp>("ModalCharaLevelUp", other);
		UnitData unit = GlobalData.Get().GetUnitData(unitId, kind);
		string ss = "chara_" + (kind + 1) + (unitId + 1).ToString("D3") + "_g";
		modal.charaImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.CharaGacha, ss, ss);
		modal.rareImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Team, "raritystar_" + unit.rare_id.ToString("D2"));
		modal.nameText.text = unit.name;
		modal.levelText.text = "Lv." + unit.level + "/" + unit.max_lv.GetUncheck();
		modal.abilityText.text = unit.ability_info;
		return modal;
	}
}
