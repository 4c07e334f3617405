using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャ結果のユニットが持つ能力(攻撃タイプ・移動タイプ・追加能力)のアイコン
/// </summary>
public class AbilityIcon : MonoBehaviour {
	public void AttackTypeSpriteCreate(Sprite sprite)
	{
		SetSprite(sprite);
	}

	public void MoveTypeSpriteCreate(Sprite sprite)
	{
		SetSprite(sprite);
	}

	public void AbilitySpriteCreate(int sprite_type)
	{
		SetSprite(SpriteManager.GetSprite(SpriteManager.Atlas.None, "ability_icon_" + sprite_type, "team/ability_icon"));
	}

	private void SetSprite(Sprite sprite)
	{
		Image image = GetComponent<Image>();
		image.sprite = sprite;
		image.SetNativeSize();
	}
}
