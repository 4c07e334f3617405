/*
 * Recycles a fixed pool of cells to show a long vertical list. Setup runs once: it measures how
 * many rows fit and builds that many cells plus two under the cache root. Refresh resizes the
 * content, resets the scroll and releases every cell. Update then compares the row window around
 * scrolled_cell_index_ with the rows shown last time, parks cells whose rows have left, and moves
 * free cells onto the new rows before calling their Layout. Subclasses supply the prefab, the cell
 * height and the cell count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rides
{
	/// <summary>
	/// スクロールビュー.
	/// </summary>
	public class ScrollView : MonoBehaviour
	{
		/// <summary>
		/// 管理するプレハブ
		/// </summary>
		[SerializeField]
		protected ScrollViewCell prefab_cell_ = null;
		public ScrollViewCell PrefabCell { set { prefab_cell_ = value; } }

		/// <summary>
		/// キャッシュ保管場所
		/// </summary>
		[SerializeField]
		protected Transform trans_cache_root_ = null;

		/// <summary>
		/// スクロールコンポーネント
		/// </summary>
		[SerializeField]
		protected ScrollRect scroll_rect_ = null;
		public ScrollRect ScrollRectComponent { get { return scroll_rect_; } }

		/// <summary>
		/// セットアップ済みかどうか
		/// </summary>
		protected bool is_setuped_ = false;

		/// <summary>
		/// 表示アイテムのキャッシュ情報
		/// </summary>
		protected List<ManagedCellInfo> list_cache_info_ = null;

		/// <summary>
		/// 画面に映るセルの数
		/// </summary>
		protected int visible_cell_count_ = 0;

		/// <summary>
		/// 最後に更新されたインデックス
		/// </summary>
		protected int latest_updated_index_ = -1;

		/// <summary>
		/// 現在スクロールでどのインデックスが表示されているか
		/// </summary>
		protected int scrolled_cell_index_ = -1;

		/// <summary>
		/// 最後に更新したインデックス（ハッシュ）
		/// </summary>
		protected HashSet<int> list_latest_updated_index_ = null;
		
		/// <summary>
		/// Call Setup before Refresh, since Refresh does nothing until is_setuped_ is set. A second
		/// Setup returns at once, so the cell height must already be final.
		/// </summary>
		public void Setup()
		{
			// セットアップ済みの場合はそのまま帰る
			if (is_setuped_)
			{
				return;
			}

			if (null == list_cache_info_)
			{
				list_cache_info_ = new List<ManagedCellInfo>();
			}

			if (null == list_latest_updated_index_)
			{
				list_latest_updated_index_ = new HashSet<int>();
			}
			
			// 表示数を計算
			CalculateVisibleCount();

			// キャッシュを作る
			CreateCache();

			// セットアップ完了！
			is_setuped_ = true;
		}

		/// <summary>
		/// After Setup, scrolled_cell_index_ and latest_updated_index_ are both -1, so Update lays
		/// out nothing until this sets the scroll index to 0. Clearing the shown set makes the next
		/// Update treat every row in the window as new.
		/// </summary>
		public void Refresh()
		{
			if (!is_setuped_)
			{
				return;
			}

			// 表示系をリセット
			latest_updated_index_ = -1;
			list_latest_updated_index_.Clear();

			// コンテントの長さを再設定
			scroll_rect_.content.sizeDelta = new Vector2(0.0f, GetContentsSize());
			scroll_rect_.content.transform.localPosition = GetBasePosition();
			scroll_rect_.velocity = Vector2.zero;
		
			// 表示しているものを全て解除
			foreach (var cell_info in list_cache_info_)
			{
				ReleaseManagedCellInfo(cell_info);
			}

			// スクロール数を初期化
			scrolled_cell_index_ = 0;
		}

		/// <summary>
		/// キャッシュ作成
		/// </summary>
		private void CreateCache()
		{
			/// 表示しているセル数＋前後一つずつのパディングをした数だけ作る
			var create_count = visible_cell_count_ + 2;
			
			// With a 600-high viewport and 128-high cells, visible_cell_count_ is 7 and 9 cells
			// are made, which matches the widest window Update can ask for.
			for(int i = 0 ; i < create_count ; ++i)
			{
				var cell = CreateOneCell();
				cell.Setup();

				Transform trans = cell.transform;
				trans.SetParent(trans_cache_root_, false);

				ManagedCellInfo info = new ManagedCellInfo(cell);
				list_cache_info_.Add(info);
			}
		}

	
		/// <summary>
		/// 一つセルを作成するメソッド
		/// オーバーライドして書き換える
		/// </summary>
		/// <returns>The one cell.</returns>
		protected virtual ScrollViewCell CreateOneCell()
		{
			return Instantiate(prefab_cell_) as ScrollViewCell;
		}

		/// <summary>
		/// 表示数を計算
		/// </summary>
		private void CalculateVisibleCount()
		{
			// 画面幅
			RectTransform transform = scroll_rect_.transform as RectTransform;
			Rect screen = transform.rect;

			// Two extra rows are added to the rounded-up fit: 600/128 = 4.69 rounds up to 5,
			// giving 7.
			visible_cell_count_ = Mathf.CeilToInt(screen.height / GetCellSize()) + 2;
		}
		
		/// <summary>
		/// コンテンツの大きさを取得
		/// </summary>
		/// <returns>The contents size.</returns>
		private float GetContentsSize()
		{
			// The content is never shorter than the viewport: 3 rows of 128 give 384, so a
			// 600-high viewport keeps it at 600.
			return Mathf.Max(((scroll_rect_.transform as RectTransform).rect).height,GetCellCount() * GetCellSize());
		}

		/// <summary>
		/// スクロールのイベント
		/// </summary>
		/// <param name="v">V.</param>
		public void OnScrollChanged(Vector2 v)
		{
			// スクロールが下に行くにしたがってプラスになる
			var current_pos = GetBasePosition() - scroll_rect_.content.transform.localPosition;
			// An offset of 300 with 128-high cells gives floor(2.34) = 2.
			scrolled_cell_index_ = Mathf.Abs(Mathf.FloorToInt(current_pos.y / GetCellSize()));
		}

		/// <summary>
		/// コンテンツの一番初期位置を取得するメソッド
		/// 一番上なので符号はプラスになる
		/// </summary>
		/// <returns>The base position.</returns>
		private Vector3 GetBasePosition()
		{
			Vector2 size = ((scroll_rect_.content.transform as RectTransform).sizeDelta);
			var rect = (scroll_rect_.transform as RectTransform).rect;
			
			// 計算式を覚え書きにしたかったのであえてコンスタントではなくちゃんと計算式を使用している
			float base_y_pos = (-(size.y) + rect.height) * 0.5f;

			// For 1280-high content and a 600-high viewport, this is (-1280 + 600) * 0.5 = -340.
			return new Vector3(0.0f, base_y_pos, 0.0f);
		}

	
		/// <summary>
		/// 指定したインデックスを表示しているセルを取得する
		/// 見つからなかったらnullを返す
		/// </summary>
		/// <param name="index">Index.</param>
		private ManagedCellInfo GetManagedCellInfoAtIndex(int index)
		{
			foreach (var info in list_cache_info_)
			{
				if (index == info.ListIndex)
				{
					return info;
				}
			}

			return null;
		}

		/// <summary>
		/// 未使用のセルを返す
		/// なかったらnull
		/// </summary>
		private ManagedCellInfo GetUnusedManagedCellInfo()
		{
			foreach (var info in list_cache_info_)
			{
				if (0 > info.ListIndex)
				{
					info.Cell.transform.SetParent(scroll_rect_.content.transform, false);
					return info;
				}
			}

			return null;
		}

		/// <summary>
		/// セル情報を表示しない状態にする
		/// </summary>
		/// <param name="cell_info">Cell info.</param>
		private void ReleaseManagedCellInfo(ManagedCellInfo cell_info)
		{
			// Setting -1 frees the cell for GetUnusedManagedCellInfo, and the cell goes back to
			// the cache root, off the content.
			cell_info.ListIndex = -1;
			cell_info.Cell.transform.SetParent(trans_cache_root_.transform, false);
		}

		/// <summary>
		/// セルの位置調整
		/// </summary>
		/// <param name="cell_info">Cell info.</param>
		/// <param name="index">Index.</param>
		private void AdjustCellPosition(ManagedCellInfo cell_info, int index)
		{
			Vector2 size = ((scroll_rect_.content.transform as RectTransform).sizeDelta);
			Vector3 pos = Vector3.zero;
			float cell_size = GetCellSize();
			pos.y = size.y * 0.5f;

			// アンカー分の位置を調整する
			
			RectTransform rect = cell_info.Cell.transform as RectTransform;
			// The anchor offset is applied unless anchorMin.y exceeds anchorMax.y by at least
			// Epsilon. Example: with content 1280, anchorMin.y 0.5 and index 2, the result is 640
			// - 64 - 256 = 320, and x stays where it was.
			if (Mathf.Epsilon > rect.anchorMin.y - rect.anchorMax.y)
			{
				pos.y -= rect.anchorMin.y * cell_size;
			}
			pos.y -= cell_size * index;
			pos.x = cell_info.Cell.transform.localPosition.x;
			cell_info.Cell.transform.localPosition = pos;
		}

		/// <summary>
		/// 表示しているセル数＋指定数のをキャッシュする
		/// </summary>
		/// <returns>The cache cell count.</returns>
		protected virtual int GetCachedCellCount()
		{
			return 1;
		}

		/// <summary>
		/// セルの高さ
		/// </summary>
		/// <returns>The cell size.</returns>
		protected virtual float GetCellSize()
		{
			return 1.0f;
		}

		/// <summary>
		/// セルの数
		/// </summary>
		/// <returns>The cell count.</returns>
		protected virtual int GetCellCount()
		{
			return 0;
		}

		#region MonoBehaviour

		/// <summary>
		/// 更新
		/// </summary>
		private void Update()
		{
			// セットアップしていない場合は更新しない
			if (!is_setuped_)
			{
				return;
			}

			// 最後に更新したインデックスが、スクロールしているインデックスと異なっていたら更新する
			if (latest_updated_index_ != scrolled_cell_index_)
			{
				latest_updated_index_ = scrolled_cell_index_;
				int cell_count = GetCellCount();
				// For a visible count of 7: at index 0, head -1 pulls tail from 7 to 6, giving
				// rows 0..6. At index 3 the window is rows 2..10, nine rows, which is the most it
				// can hold.
				int head_index  = scrolled_cell_index_ - 1; // パディングを入れる
				int tail_index  = scrolled_cell_index_ + visible_cell_count_;
				if (0 > head_index)
				{
					// 先頭のパディング分を末尾に加算しておく
					tail_index += head_index;
					head_index = 0;
				}

				// はみ出ないように調整する
				if (cell_count <= tail_index)
				{
					// With only 5 rows the tail is capped at 4; with no rows it becomes -1 and the
					// window is empty.
					tail_index = cell_count - 1; // パディングをマイナスにすることでパディング分長くしてある
				}
				// 最新の更新状態を設定
				var new_updated_index_list = new HashSet<int>();
				for (int i = head_index; i <= tail_index; i++)
				{
					new_updated_index_list.Add(i);
				}

				// Rows in both windows keep their cells untouched; only rows that are leaving get
				// released and only rows that are entering get laid out.
				var released_list = new HashSet<int>(list_latest_updated_index_);
				var latest_list = new HashSet<int>(new_updated_index_list);

				released_list.ExceptWith(new_updated_index_list);
				latest_list.ExceptWith(list_latest_updated_index_);

				// 解放対象がなくなった
				foreach (var index in released_list)
				{
					// Releasing first frees cells so that the loop below can reuse them for the
					// entering rows.
					ReleaseManagedCellInfo(GetManagedCellInfoAtIndex(index));
				}

				// 新たに表示対象になるインデックスに設定を書き換える
				foreach (var index in latest_list)
				{
					var cell_info = 	GetUnusedManagedCellInfo();
					cell_info.ListIndex = index;
					// Both the pool entry and the cell learn the row, since PresentCell.Layout
					// reads Index.
					cell_info.Cell.Index = index;
					AdjustCellPosition(cell_info, index);

					// レイアウトメソッドを起動する
					cell_info.Cell.Layout();
				}

				list_latest_updated_index_ = 	new HashSet<int>(new_updated_index_list);
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		protected virtual void Awake()
		{
			is_setuped_ = false;
			list_cache_info_ = new List<ManagedCellInfo>();
			list_latest_updated_index_ = new HashSet<int>();
		}
		#endregion

		/// <summary>
		/// キャッシュ管理用クラス
		/// </summary>
		protected class ManagedCellInfo
		{
			ScrollViewCell cell_ = null;
			int list_index_ = -1;

			public ManagedCellInfo(ScrollViewCell cell)
			{
				cell_ = cell;
				list_index_ = -1;
			}

			private ManagedCellInfo()
			{
				
			}

			public ScrollViewCell Cell { get { return cell_; } }
			public int ListIndex
			{
				get { return list_index_; }
				set { list_index_ = value; }
			}
		}
	}
}
