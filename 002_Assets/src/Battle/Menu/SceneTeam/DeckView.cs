using System;
using UnityEngine;

// 1チーム分の編成 (列ごとに枠のセル)。枠へのドロップ・枠からのドラッグ・未解放の枠のタップを呼び出し元へ伝える
public class DeckView : MonoBehaviour
{
	public Transform[] sortieTeam;		// 列 (子が枠の FormationCell)
	public int LineCharaMax = 5;		// 1列の枠数

	[NonSerialized] public int index;
	[NonSerialized] public int team_id;
	[NonSerialized] public SortieDeck deck;
	[NonSerialized] public bool isEditable = true;

	public Action<GameObject, GameObject> dropCallback;
	public Action<GameObject> dragStartCallback;
	public Action<GameObject> dragEndCallback;
	public Action buttonCallback;

	private int SlotCount { get { return sortieTeam.Length * LineCharaMax; } }

	public void Draw()
	{
		for (int i = 0; i < SlotCount; i++) {
			DrawCell(i, false);
		}
	}

	// ルーム: 解放数までがチームの枠、その先の最大数までは未解放の枠
	public void DrawRoomTeam()
	{
		GlobalData gd = GlobalData.Get();
		for (int i = 0; i < SlotCount; i++) {
			DrawCell(i, i >= gd.room_slot_num);
			Cell(i).gameObject.SetActive(i < gd.room_slot_max);
		}
	}

	public void SetDetailsMode(bool isDetails)
	{
		for (int i = 0; i < SlotCount; i++) {
			Cell(i).SetDetailsMode(isDetails);
		}
	}

	private void DrawCell(int i, bool isLock)
	{
		FormationCell cell = Cell(i);
		int unitId = (!isLock && i < deck.sortie_unit_id.Count) ? deck.sortie_unit_id[i] : -1;
		if (unitId < 0) {
			cell.Clear(isLock);
		} else {
			cell.SetData(unitId, deck.sortie_unit_kind[i], null, isEditable);
		}
		cell.GetComponent<DragTeamCell>().SetData(cell.ud);
	}

	private FormationCell Cell(int i)
	{
		Transform line = sortieTeam[i / LineCharaMax];
		while (line.childCount <= i % LineCharaMax) {
			AddCell(line, i - i % LineCharaMax + line.childCount);
		}
		return line.GetChild(i % LineCharaMax).GetComponent<FormationCell>();
	}

	private void AddCell(Transform line, int slot)
	{
		GameObject obj = Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Team/FormationCell"));
		obj.name = "slot_" + slot;
		obj.transform.SetParent(line, false);
		FormationCell cell = obj.GetComponent<FormationCell>();
		cell.lockButton.onClick.AddListener(() => {
			if (buttonCallback != null) {
				buttonCallback();
			}
		});
		DragTeamCell drag = obj.GetComponent<DragTeamCell>();
		drag.SetDragStartCallback((go) => {
			if (dragStartCallback != null) {
				dragStartCallback(go);
			}
		});
		drag.SetDragEndCallback((go) => {
			if (dragEndCallback != null) {
				dragEndCallback(go);
			}
		});
		drag.SetDropCallback((drop, dragObj) => {
			if (dropCallback != null && !cell.lockButton.gameObject.activeSelf) {
				dropCallback(drop, dragObj);
			}
		});
	}
}
