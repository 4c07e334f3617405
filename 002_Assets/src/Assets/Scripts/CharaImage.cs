/*
 * Fills a unit tile with its attack-type icon and portrait, whose name is built from kind and id.
 * It greys both images when UnitOpenFlag reports the unit as not unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using GameDataEnum;				//ゲーム用デ保存


public class CharaImage : MonoBehaviour
{
	[SerializeField]
	private Image chara_Image;
	[SerializeField]
	private Image move_Type_Image;

	public void CharaImageCreate (UnitData unit)
	{
		//引数の取得
		int index = unit.id;

		int value = unit.kind; 

		//攻撃タイプ
		move_Type_Image.sprite = SpriteManager.GetSprite
			(SpriteManager.Atlas.None, "AttackTypeIcon" + (int)unit.attack_type, "common_icon");

		//キャラ画像
		chara_Image.sprite = SpriteManager.GetSprite
			(SpriteManager.Atlas.CharaCircle, "chara_" + (value+1) + (index+1).ToString("D3") + "_c", "_" + (value+1) + "_" + ((index/100)+1));


		//キャラ開放チェック
		if( !GlobalData.Get().UnitOpenFlag(index, value) ){

			chara_Image.color = Color.gray;
			move_Type_Image.color =Color.gray;

		}

	}

}
