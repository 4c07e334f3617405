/*
 * Debug launcher for the daily mini-game scene. Start builds one selectable series cell per
 * SeriesData entry, spread over successive frames; picking a cell writes its name into
 * text_series_name_. OnClick_PlayStart turns each setting whose toggle is on into a value, using
 * -1 or null for the others. It stores them on a new Debug_MiniGameStatus object that is kept
 * across scene loads, then loads the DailyMiniGame scene.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class Debug_MiniGame : MonoBehaviour
{
	[SerializeField] private GameObject object_series_select_;
	[SerializeField] private Debug_MiniGameSeriesCell prefab_series_cell_;
	[SerializeField] private RectTransform trans_contents_root_;

	private bool is_finished_build_;

	[SerializeField] private Toggle toggle_custom_;

	[SerializeField] private Toggle toggle_series_;
	[SerializeField] private Text text_series_name_;

	[SerializeField] private Toggle toggle_units_;
	[SerializeField] private List<Toggle> list_toggle_units_;

	[SerializeField] private Toggle toggle_bg_;
	[SerializeField] private List<Toggle> list_toggle_bg_;

	[SerializeField] private Toggle toggle_break_;
	[SerializeField] private Slider slider_break_;

	[SerializeField] private Toggle toggle_finish_target_;
	[SerializeField] private Slider slider_finish_target_;

	[SerializeField] private Toggle toggle_login_days_;
	[SerializeField] private Slider slider_login_days_;

	[SerializeField] private Toggle toggle_error_check_;
	[SerializeField] private Toggle toggle_error_start_;
	[SerializeField] private Toggle toggle_error_result_;


	public void OnClick_PlayStart()
	{
		// With no series data the button does nothing.
		if (0 < SeriesData.Length)
		{
			// 次のシーンへ値を受け渡すために、クイックでコンポーネント確保と値の設定を行って、シーン遷移.
			// ※Singletonモジュールのオブジェクトを再利用も有りだが、別に分けた方が良いだろうと判断

			// デバック用の状態をシーンを跨いで保持するオブジェクトが存在したら消す.
			Debug_MiniGameStatus status = GameObject.FindObjectOfType<Debug_MiniGameStatus>();
			if (null != status)
			{
				// A status from an earlier launch survives scene loads, so it is destroyed before
				// the new one is created.
				GameObject.Destroy(status.gameObject);
			}

			// シリーズIDを検索.
			int series_index = -1;
			if (toggle_series_.isOn)
			{
				for (int i = 0; i < SeriesData.Length; ++i)
				{
					SeriesData.Data data = SeriesData.GetData(i);
					// The series is found by its displayed name, so the index stays -1 if the
					// toggle is off or no name matches; with duplicate names the first one wins.
					if (text_series_name_.text == data.name)
					{
						series_index = i;
						break;
					}
				}
			}
			// 所持状態のリストを生成.
			List<bool> list_possession = null;
			if (toggle_units_.isOn)
			{
				list_possession = new List<bool>();

				foreach (Toggle toggle in list_toggle_units_)
				{
					// One flag per unit toggle, in list_toggle_units_ order.
					list_possession.Add(toggle.isOn);
				}
			}

			// BG番号をリスト生成.
			int bg_id = -1;
			if (toggle_bg_.isOn)
			{
				int index = 0;
				foreach (Toggle toggle in list_toggle_bg_)
				{
					// bg_id is the position of the first toggle that is on, e.g. 2 when only the
					// third is on, or -1 when none is.
					if (toggle.isOn)
					{
						bg_id = index;
						break;
					}
					index++;
				}
			}

			// だ〜れだ.
			int break_id = -1;
			if (toggle_break_.isOn)
			{
				// Slider values are truncated to int, e.g. 3.9 becomes 3.
				break_id = (int)(slider_break_.value);
			}

			// TARGET.
			int finish_target_id = -1;
			if (toggle_finish_target_.isOn)
			{
				finish_target_id = (int)(slider_finish_target_.value);
			}

			// ログイン経過日数.
			int login_days = -1;
			if (toggle_login_days_.isOn)
			{
				login_days = (int)(slider_login_days_.value);
			}

			bool is_error_start = false;
			bool is_error_result = false;
			// Both error flags stay false unless the error-check toggle is on.
			if (toggle_error_check_.isOn)
			{
				is_error_start = toggle_error_start_.isOn;
				is_error_result = toggle_error_result_.isOn;
			}

			// デバック用の状態を保持するオブジェクトを作成.
			GameObject target = new GameObject("Debug_MiniGameStatus");
			GameObject.DontDestroyOnLoad(target);
			// If toggle_custom_ is off, AddComponentTo ignores every value and the status keeps
			// its defaults.
			Debug_MiniGameStatus.AddComponentTo(target, toggle_custom_.isOn, series_index, list_possession, bg_id, break_id, finish_target_id, login_days, is_error_start, is_error_result);

			// シーン遷移.
			SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("DailyMiniGame");
		}
	}

	public void OnClick_SelectSeries()
	{
		// Blocked until BuildSeriesCellRoutine has created every cell.
		if (!is_finished_build_)
		{
			return;
		}
		object_series_select_.SetActive(true);
	}

	public void OnClick_Cell( int index )
	{
		SeriesData.Data data = SeriesData.GetData( index );
		text_series_name_.text = data.name;
		object_series_select_.SetActive(false);
	}
	public void OnClick_CloseCell()
	{
		object_series_select_.SetActive(false);
	}

	// MonoBehaviour Method --------------------------------------------------

	void Start()
	{
		if (null != object_series_select_)
		{
			object_series_select_.SetActive(false);
		}

		is_finished_build_ = false;
		this.StartCoroutine("BuildSeriesCellRoutine");
	}

	IEnumerator BuildSeriesCellRoutine()
	{
		for( int i = 0; i<SeriesData.Length; ++i )
		{
			SeriesData.Data data = SeriesData.GetData(i);

			Debug_MiniGameSeriesCell cell = (Debug_MiniGameSeriesCell)Debug_MiniGameSeriesCell.Instantiate(prefab_series_cell_);
			cell.transform.SetParent(trans_contents_root_, false);
			cell.Index = i;
			cell.SetSeriesName(data.name);
			cell.OnClickDelegator = OnClick_Cell;
			cell.gameObject.SetActive(true);
			// One cell is created per frame, so N series take N frames before the picker can open.
			yield return new WaitForEndOfFrame();
		}

		is_finished_build_ = true;
	}
}
