/*
 * Fills a grid with one event image per event id and computes the grid's total height from its row
 * count. Init must run first: it records the grid's transform and the modal each image reports to,
 * and only then is Height valid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeamEditEventListView : MonoBehaviour {

	public GridLayoutGroup mGridLayout;
	private Transform mEventListParent;

	private float mHeight;

	private ModalStrategyCharaFilter parent;

	public float Height{
		get { return this.mHeight; }
	}

	public void Init(List<int> eventList,ModalStrategyCharaFilter _p){
		this.mEventListParent = this.mGridLayout.transform;
		this.parent = _p;
		this.SetEventList (eventList);
	}

	private void SetEventList(List<int> eventList)
	{
		for (int i=0; i<eventList.Count; i++){
			int id = eventList [i];

			var resource = AssetManager.instance.GetAssetFromBundle<GameObject>("Prefabs/Team/TeamEditEventImage");

			GameObject obj = GameObject.Instantiate<GameObject>(resource);
			Transform objTransform = obj.transform;
			// Parented while keeping world position, so local position, scale and rotation are
			// reset right after for the grid layout.
			objTransform.SetParent (this.mEventListParent);
			objTransform.localPosition = Vector3.zero;
			objTransform.localScale = Vector3.one;
			objTransform.localEulerAngles = Vector3.zero;

			obj.GetComponent<EventImage> ().SetModalParent (this.parent);
			obj.GetComponent<EventImage> ().EventImageCreate (eventList [i]);
			obj.GetComponent<EventImage> ().SetEventDateTime (eventList [i]);
		}
         
        // 行数
		var rowCount = (eventList.Count - 1) / this.mGridLayout.constraintCount + 1;
        var cellSize = this.mGridLayout.cellSize.y;
        var spacing = this.mGridLayout.spacing.y;
		// Rows use ceiling division: 7 events in 3 columns give 6/3 + 1 = 3 rows, and with cells
		// 100 high and spacing 10 the height is 320. An empty list gives -1/3 + 1 = 1 row, since
		// integer division truncates toward zero, so Height is one cell.
		this.mHeight = rowCount * cellSize + (rowCount - 1) * spacing;
	}
}
