/*
 * Builds a scrollable list of the units allowed in the current event, in rows of up to six, each
 * row a UnitListView followed by a divider line. The event comes from GlobalData's eventId,
 * because both Open overloads end in the parameterless one. Rows are stacked downward by a running
 * offset that also becomes the content height. After that, the scroll view is set to its midpoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ModalStrategyUnitList : ModalBase
{
	private const float LINE_IMAGE_POS_X = 360f;
	private const float LINE_IMAGE_SPACE_Y = 30f;
	private const int UNIT_CATEGORY_NORMAL = 100000;

	public Transform mContent;
	public Transform mCharaListParent;
	public ScrollRect scroll;

	//--------------------------------------------------------------
	// <summary>
	//	デフォルトの表示
	// <para>イベントに応じたキャラクターを一覧で表示する</para>
	//</summary>
	//--------------------------------------------------------------
	public static void Open(int eventId, GameObject other = null)
	{
		Open ();
	}

	public static void Open()
	{
		ModalStrategyUnitList modal = ModalBase.OpenOnce<ModalStrategyUnitList> ("ModalStrategyUnitList", null);
		var eventMax = EventStageLimitData.Length;
		if (modal != null) {
			modal.Connect (GlobalData.Get ().eventId);
		}
	}

	//--------------------------------------------------------------
	// <summary>
	//	データ取得
	// <para>イベントIDに応じたキャラクター情報や表示画像を集計する</para>
	//</summary>
	//--------------------------------------------------------------
	public void Connect(int eventId)
	{
		SuccessConnect(eventId);
	}

	//--------------------------------------------------------------
	// <summary>
	//	キャラ一覧リストの生成
	// <para>各キャラのユニット数とキャラクリスト生成</para>
	//</summary>
	//--------------------------------------------------------------
	private void SuccessConnect(int eventId)
	{
		GameObject instance_o = AssetManager.instance.GetPrefabFromBundle ("prefabs/strategy_ab", "UnitList");

		float cnt = 0;

		// 表示データ作成
		List<UnitData> evt_c = new List<UnitData>();	// リストの基礎となるデータ
		EventStageLimitData.Data eventDataLimit = EventStageLimitData.GetByEventID(eventId);
		int evt_c_num = eventDataLimit.group_ids.Count;
		for(int j = 0; j < evt_c_num; j++)
		{
			int group_id = eventDataLimit.group_ids [j];
			// Each group_id packs a category and an id. For example, 200003 gives category 2 and
			// gid 3, and it is looked up as GetUnitData(2, 1) because both are converted to
			// zero-based.
			int unitCategory = group_id / UNIT_CATEGORY_NORMAL;
			int gid = group_id % UNIT_CATEGORY_NORMAL;
			evt_c.Add(GlobalData.Get().GetUnitData(gid - 1, unitCategory - 1));
		}

		List<UnitData> evt_cn = new List<UnitData>();
		evt_c_num = evt_c.Count;

		//一覧をキャラクター毎に作成
		for(int i = 0; i < evt_c_num; ++i )
		{
			evt_cn.Add(evt_c[i]);
			int ii = i + 1;
			// A row is flushed after every sixth unit and after the last one. With 14 units, rows
			// close at i = 5, 11 and 13, holding 6, 6 and 2 units, and Init receives the index of
			// the row's last unit.
			if(ii % 6 == 0 || ii == evt_c_num)
			{
				GameObject instance = UnityEngine.Object.Instantiate(instance_o);
				Transform rtform = instance.transform;
				rtform.SetParent(mCharaListParent);
				rtform.localPosition = new Vector3(-50, -cnt);
				rtform.localScale = Vector3.one;
				rtform.localEulerAngles = Vector3.zero;

				UnitListView clist = instance.GetComponent<UnitListView>();
				clist.Init(i, evt_cn);

				//区切り線追加
				GameObject lineObj = new GameObject("LineImage");
				var lineImage = lineObj.AddComponent<Image>();
				Transform tr = lineObj.transform;
				tr.SetParent(mCharaListParent);
				// The divider sits 30 below the bottom of the row just placed. The next row starts
				// 50 below this row's top plus its height, which leaves room for the line.
				tr.localPosition = new Vector3(LINE_IMAGE_POS_X, -(cnt + LINE_IMAGE_SPACE_Y + clist.Height));
				tr.localScale = Vector3.one;
				tr.localEulerAngles = Vector3.zero;
				lineImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Gacha, "line_01");
				lineImage.type = Image.Type.Sliced;
				lineImage.rectTransform.sizeDelta = new Vector2(800,6);

				cnt += 50 + clist.Height;
				evt_cn.Clear();
			}
		}

		RectTransform cont_r = (RectTransform)mContent as RectTransform;
		Vector2 v2 = cont_r.sizeDelta;
		// With no group_ids, no rows are built and the content height stays 0.
		v2.y = cnt;	// 1行50 + 1.4列行+行間10 + α
		cont_r.sizeDelta = v2;
		scroll.verticalNormalizedPosition = Mathf.Clamp(0.5f, 0f, 1f);
	}


}
