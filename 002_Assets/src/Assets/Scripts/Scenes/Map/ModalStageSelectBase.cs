/*
 * Fills a stage info panel shared by the stage selection dialogs. SetupStageInfoImages loads fixed
 * sprites, builds one icon per attack type that has a small icon sprite, and then hides them all.
 * SetupStageInfoData then shows the stage name, reveals the icons for the enemies' attack types,
 * and shows the best clear time with its medal. The second call reads dict_attack_type_, which
 * only the first call creates, so images must be set up before data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalStageSelectBase : ModalBase
{
	[SerializeField]
	protected Image image_stage_bg_;

	[SerializeField]
	protected Image image_base_icon_;

	[SerializeField]
	protected Text text_stage_name_;

	[SerializeField]
	protected List<Image> list_image_enemmy_attack_type_;

	[SerializeField]
	protected Image image_separator_;

	[SerializeField]
	protected Image image_clear_medal_;

	[SerializeField]
	protected Text text_clear_time_;

	/// <summary>
	/// Maps an attack type id to the icon Image that shows it; built by SetupStageInfoImages and
	/// read by SetupStageInfoData.
	/// </summary>
	protected Dictionary<int, Image> dict_attack_type_;

	protected virtual void SetupStageInfoImages()
	{
		this.image_stage_bg_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "BaseTitleBg", "map/map_dialog");
		this.image_base_icon_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "EnemyIcon", "map/map_dialog");
		this.image_separator_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "LineDot1", "map/map_dialog");
		this.image_clear_medal_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.MapMedal, "map_medal_0", null);
		// Every template icon is blanked first, so any slot left without an attack type shows
		// nothing.
		foreach (Image current in this.list_image_enemmy_attack_type_)
		{
			current.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "transparency", "transparency");
		}
		this.dict_attack_type_ = new Dictionary<int, Image>();
		int num = 0;
		List<int> attackTypeList = AttackCorrectionData.GetInstance().GetAttackTypeList();
		foreach (int current2 in attackTypeList)
		{
			Sprite sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "AttackTypeIcon" + current2 + "_s", "common_icon");
			if (null != sprite)
			{
				// When there are more typed icons than serialized slots, element 0 is cloned under
				// the same parent, so the list needs at least one element whenever a sprite is
				// found.
				if (num >= this.list_image_enemmy_attack_type_.Count)
				{
					Image image = UnityEngine.Object.Instantiate<Image>(this.list_image_enemmy_attack_type_[0]);
					this.list_image_enemmy_attack_type_.Add(image);
					image.transform.SetParent(this.list_image_enemmy_attack_type_[0].transform.parent, false);
				}
				this.list_image_enemmy_attack_type_[num].sprite = sprite;
				// Types whose sprite is missing get no slot, so num counts only the shown types; a
				// repeated type id would make Add throw.
				this.dict_attack_type_.Add(current2, this.list_image_enemmy_attack_type_[num]);
				num++;
			}
		}
		// All icons, clones included, start hidden; SetupStageInfoData turns on only those
		// matching an enemy.
		foreach (Image current3 in this.list_image_enemmy_attack_type_)
		{
			current3.SetNativeSize();
			current3.gameObject.SetActive(false);
		}
	}

	protected virtual void SetupStageInfoData(StageMapData.Data map_data, StageData.Data stage_data)
	{
		this.text_stage_name_.text = map_data.stage_name;
		int count = stage_data.enemyData.Count;
		for (int i = 0; i < count; i++)
		{
			StageData.EnemyData enemyData = stage_data.enemyData[i];
			// Negative enemy ids are skipped.
			if (0 > enemyData.enemy_id)
			{
				continue;
			}
			UnitBaseData.Data data = UnitBaseData.Get(2, (int)enemyData.enemy_id);
			// Attack types that have no icon entry are ignored.
			if (this.dict_attack_type_.ContainsKey((int)data.attack_type))
			{
				this.dict_attack_type_[(int)data.attack_type].gameObject.SetActive(true);
			}
		}
		int num = GlobalData.Get().getStageClearTime(map_data.stage_id, map_data.chapter_id);
		// Seconds become MM:SS; for example, 125 gives 125/60=2 and 125%60=5, so the label reads
		// 02:05.
		this.text_clear_time_.text = Mathf.FloorToInt((float)(num / 60)).ToString("D2") + ":" + Mathf.FloorToInt((float)(num % 60)).ToString("D2");
		int medalIDwithTime = GlobalData.Get().getMedalIDwithTime(num);
		this.image_clear_medal_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.MapMedal, "map_medal_" + medalIDwithTime, null);
	}
}
