/*
 * Opens a single-instance filter modal that lists the events currently in session. The list UI is
 * handed to TeamEditEventListView, which receives the in-session event ids and this modal.
 * ChildClose plays the OK sound and fires the stored callback before closing. A plain Close plays
 * the cancel sound and fires no callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ModalStrategyCharaFilter : ModalBase
{
	public Transform mContent;
	public Transform mCharaListParent;

	Action onFilterButton;

	public static void Open(Action onFilterButton, GameObject other = null) {
		ModalStrategyCharaFilter modal = ModalBase.OpenOnce<ModalStrategyCharaFilter>("ModalStrategyCharaFilter", other);
		if (modal != null) {
			modal.onFilterButton = onFilterButton;
			modal.SetEventList();
		}
	}

	/// <summary>
	/// 現在開催中のイベントを取得してリスト表示
	/// </summary>
	private void SetEventList() {

		var eventCellObject = AssetManager.instance.GetPrefabFromBundle ("prefabs/team_ab", "EditEventList");
		GameObject instance = UnityEngine.Object.Instantiate (eventCellObject);
		Transform rtform = instance.transform;
		rtform.SetParent(mCharaListParent);
		rtform.localPosition = new Vector3(0, 0);
		rtform.localScale = Vector3.one;
		rtform.localEulerAngles = Vector3.zero;

		List<int> stage_list = new List<int>();

		var eventList = EventStageLimitData.GetInSession ();
		for (int i = 0, imax = eventList.Count; i < imax; i++) {
			stage_list.Add(eventList[i].event_id);
		}

		TeamEditEventListView event_list = instance.GetComponent<TeamEditEventListView> ();
		event_list.Init (stage_list, this);
	}

	public void ChildClose()
	{
		closeSe = SoundManager.SE.BUTTON_OK;

		if (onFilterButton != null) {
			onFilterButton ();
		}

		// Calls base.Close directly, which bypasses this class's Close override, so the cancel
		// sound does not replace the OK sound.
		base.Close ();
	}

	public override void Close() {
		closeSe = SoundManager.SE.BUTTON_CANCEL;
		base.Close();
	}
}
