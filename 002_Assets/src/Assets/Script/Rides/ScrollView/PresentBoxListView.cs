/*
 * Virtual scroll list for the present box. It supplies 128-unit rows and takes its row count from
 * ListItemIndex. It also hands the data getter and the click callback to each cell as the base
 * ScrollView creates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rides;


/// <summary>
/// 贈りものモーダルのスクロールビュー.
/// </summary>
public class PresentBoxListView : ScrollView {

	/// <summary>
	/// 表示するアイテムのインデックスリストが入っている
	/// </summary>
	private List<int> list_item_index_ = null;
	public List<int> ListItemIndex { get { return list_item_index_; } }

	/// <summary>
	/// 引数のインデックスからプレゼントデータを取得するメソッド
	/// </summary>
	private Func<int, SentPresentList.SentPresentData> func_get_present_data_;
	public System.Func<int, SentPresentList.SentPresentData> FunctionGetPresentData { set { func_get_present_data_ = value; } }

	/// <summary>
	/// ボタンが押されたときのコールバック
	/// </summary>
	private System.Action<int> callback_onclick_;
	public System.Action<int> CallbackOnClick { set { callback_onclick_ = value; } }

	public void SetButtonEnableState(bool state)
	{
		// Walks every pooled cell, including those parked off screen, so cells that scroll into
		// view later keep the same button state.
		foreach (var cache in list_cache_info_)
		{
			PresentCell cell = cache.Cell as PresentCell;
			if (null != cell)cell.SetReceiveButtonState(state);
		}
	}

	#region ScrollView
	// セルの作成
	protected override ScrollViewCell CreateOneCell()
	{
		var cell = base.CreateOneCell() as PresentCell;
		if(null != cell )
		{
			RectTransform rect = cell.transform as RectTransform;
			rect.localPosition = Vector3.zero;

			// コールバックの設定
			cell.FunctionGetPresentData = func_get_present_data_;
			cell.CallbackOnClick = callback_onclick_;
		}
			    
		return cell;
	}

	/// <summary>
	/// セルの高さ
	/// </summary>
	/// <returns>The cell size.</returns>
	protected override float GetCellSize()
	{
		return 128f;
	}

	/// <summary>
	/// セルの数
	/// </summary>
	/// <returns>The cell count.</returns>
	protected override int GetCellCount()
	{
		return list_item_index_.Count;
	}
	#endregion

	#region MonoBehaviour
	protected override void Awake()
	{
		base.Awake();

		// GetCellCount reads this list's Count, so the list must exist before the view lays out
		// any cells.
		list_item_index_ = new List<int>();
	}
	#endregion
}
