using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// ガチャ詳細の、レア度ひとつ分のユニット一覧
/// </summary>
public class GachaRareListView : MonoBehaviour
{
	private const int COLUMN_NUM = 6;			// 1行の数
	private const float CELL_WIDTH = 120f;
	private const float CELL_HEIGHT = 120f;
	private const float TITLE_HEIGHT = 50f;		// レア度の帯の高さ

	[SerializeField]
	private Image rareImage;
	[SerializeField]
	private Transform cellParent;

	/// <summary>一覧の高さ.</summary>
	public float Height { get; private set; }

	public void Init(int rare, List<UnitData> dataList)
	{
		rareImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Gacha, "gacha_rare_" + rare);
		rareImage.SetNativeSize();

		GameObject prefab = AssetManager.instance.GetPrefabFromBundle("prefabs/gacha_ab", "GachaUnitCell");
		for (int i = 0; i < dataList.Count; i++)
		{
			UnitData data = dataList[i];
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.transform.SetParent(cellParent);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3((i % COLUMN_NUM) * CELL_WIDTH, -TITLE_HEIGHT - (i / COLUMN_NUM) * CELL_HEIGHT);
			obj.GetComponent<GachaUnitCell>().SetData(data.id, data.kind, data.rare_id, false, data.attack_type);
		}
		Height = TITLE_HEIGHT + ((dataList.Count + COLUMN_NUM - 1) / COLUMN_NUM) * CELL_HEIGHT;
	}
}
