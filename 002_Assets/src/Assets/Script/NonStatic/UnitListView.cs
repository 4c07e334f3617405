using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 作戦のキャラ一覧の1行分 (キャラのアイコンを並べる)
public class UnitListView : MonoBehaviour
{
	public GridLayoutGroup mGridLayout;

	private float mHeight;

	public float Height {
		get { return this.mHeight; }
	}

	// lastIndex : 一覧の中でのこの行の最後のキャラの番号
	public void Init(int lastIndex, List<UnitData> units)
	{
		for (int i = 0; i < units.Count; i++) {
			UnitData ud = units[i];
			Image image = new GameObject("Unit" + (lastIndex - units.Count + 1 + i)).AddComponent<Image>();
			image.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.CharaCircle,
				"chara_" + (ud.kind + 1) + (ud.id + 1).ToString("D3") + "_c", "_" + (ud.kind + 1) + "_" + (ud.id / 100 + 1));
			image.transform.SetParent(this.mGridLayout.transform);
			image.transform.localScale = Vector3.one;
		}

		// 行数
		int rowCount = (units.Count - 1) / this.mGridLayout.constraintCount + 1;
		this.mHeight = rowCount * this.mGridLayout.cellSize.y + (rowCount - 1) * this.mGridLayout.spacing.y;
	}
}
