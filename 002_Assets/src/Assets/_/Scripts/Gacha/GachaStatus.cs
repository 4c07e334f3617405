/*
 * Shows the result details for one drawn entry: an item's name and info, or a unit's name, ability
 * text and a row of ability icons. SetStatus picks the path from status_type; on the unit path it
 * adds an attack-type icon and then one icon per ability, all parented under abilityIconObects.
 * This code never removes icons added by an earlier call.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class GachaStatus : MonoBehaviour {
	public Text charaName;
	public Text description;
	public GameObject newIcon;

	[SerializeField]
	private GameObject abilityIconObects;

	public void SetStatus(int item_category, int unit_id, bool isNew, int status_type)
	{
		newIcon.SetActive(isNew);
		// A status_type of 2 takes the item path, keyed by item_category; any other value is
		// passed on to GetUnitData together with unit_id.
		if (status_type == 2)
		{
			description.gameObject.SetActive(true);
			ItemData.Data data = ItemData.GetByItemCategory(item_category);
			description.text = data.info;
			charaName.text = data.name;
		}
		else
		{
			UnitData data = GlobalData.Get().GetUnitData(unit_id, status_type);
			description.text = data.ability_info;
			charaName.text = data.name;
			// The ability lookup takes values one higher than the unit record's id and kind, for
			// example id 4 and kind 0 become 5 and 1.
			int id = data.id + 1;
			int kind = data.kind + 1;
			AttacTypeIconCreate((int)data.attack_type);
			List<AbilityData.Data> abilityDatas = UnitAbilityData.GetInstance().getData(id, kind);

			foreach(AbilityData.Data abilityData in abilityDatas) {
				AbilityIconCreate(abilityData.ability_icon_image);
			}
		}
	}

	private void AttacTypeIconCreate(int attack_type)
	{
		RelationAttackTypeToAbility.Data data = RelationAttackTypeToAbility.GetInstance().GetData(attack_type);
		Sprite sprite;
		GameObject prefab;
		// An id above zero is the only check that a row was found for this attack type.
		if (0 < data.id)
		{
			List<AbilityData.Data> getData = AbilityData.GetInstance().GetData(data.ability_id);
			// An icon is made only when the ability id resolves to exactly one row; zero or
			// several rows add nothing.
			if(getData.Count == 1){
				// The sprite name is built from the row's image number, for example image 3 gives
				// "ability_icon_3".
				sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "ability_icon_" + getData[0].ability_icon_image, "team/ability_icon");
				prefab = AssetManager.instance.GetAssetFromBundle<GameObject>("Prefabs/Gacha/AbilityIcon");
				GameObject obj = Instantiate(prefab) as GameObject;
				obj.transform.SetParent(abilityIconObects.transform);
				// SetParent keeps the world transform by default, so the local position and scale
				// are reset to sit the icon cleanly inside the container.
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				obj.gameObject.GetComponent<AbilityIcon>().AttackTypeSpriteCreate(sprite);
			}

		}
	}

	private void MoveTypeIconCreate(int move_type)
	{
		RelationMoveTypeToAbility.Data data = RelationMoveTypeToAbility.GetInstance().GetData(move_type);
		if (0 < data.id)
		{
			List<AbilityData.Data> getData = AbilityData.GetInstance().GetData(data.ability_id);
			if(getData.Count == 1){
				Sprite sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "ability_icon_" + getData[0].ability_icon_image, "team/ability_icon");
				GameObject prefab = AssetManager.instance.GetAssetFromBundle<GameObject>("Prefabs/Gacha/AbilityIcon");
				GameObject obj = Instantiate(prefab) as GameObject;
				obj.transform.SetParent(abilityIconObects.transform);
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				obj.gameObject.GetComponent<AbilityIcon>().MoveTypeSpriteCreate(sprite);
			}
		}
	}


	/// <summary>
	/// ユニットが持つ追加能力のアイコン生成
	/// </summary>
	/// <param name="sprite_type">Sprite type.</param>
	private void AbilityIconCreate(int sprite_type)
	{
		GameObject prefab = AssetManager.instance.GetAssetFromBundle<GameObject>("Prefabs/Gacha/AbilityIcon");
		GameObject obj = Instantiate(prefab) as GameObject;
		obj.transform.SetParent(abilityIconObects.transform);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		// Only the image number is passed here; AbilityIcon turns it into a sprite, unlike the two
		// type-icon methods, which resolve the sprite themselves.
		obj.gameObject.GetComponent<AbilityIcon>().AbilitySpriteCreate(sprite_type);
	}
}
