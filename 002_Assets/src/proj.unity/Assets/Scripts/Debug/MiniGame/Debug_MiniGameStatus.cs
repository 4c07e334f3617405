/*
 * Carries debug launch settings into the mini-game scene. AddComponentTo is the only code here
 * that sets them: it attaches the component to the given object and copies every argument, but
 * only in custom mode. Without custom mode the defaults stand: normal mode, -1 for every index and
 * count, no possession list and both error flags off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Debug_MiniGameStatus : MonoBehaviour
{
	/// <summary>
	/// ノーマルモードか.
	/// </summary>
	public bool IsNormalMode
	{
		get { return this.is_normal_mode_; }
	}
	/// <summary>
	/// Cleared only by a custom launch, so true means every other value is a default.
	/// </summary>
	private bool is_normal_mode_ = true;

	/// <summary>
	/// シリーズID.
	/// </summary>
	public int SeriesIndex
	{
		get { return series_index_; }
	}
	private int series_index_ = -1;

	/// <summary>
	/// 所持フラグのリスト.
	/// </summary>
	public List<bool> ListPossession
	{
		get { return list_possession_; }
	}
	/// <summary>
	/// Null unless a custom launch had the unit toggle on; Debug_MiniGame then fills it with one
	/// flag per unit toggle.
	/// </summary>
	private List<bool> list_possession_;

	/// <summary>
	/// BG識別ID.
	/// </summary>
	public int BgId
	{
		get { return bg_id_; }
	}
	private int bg_id_ = -1;

	/// <summary>
	/// だ〜れだ.
	/// </summary>
	public int BreakId
	{
		get { return break_id_; }
	}
	private int break_id_ = -1;

	/// <summary>
	/// ゴール（クリア）対象おそ松何番目.
	/// </summary>
	public int FinishTargetId
	{
		get { return finish_target_id_; }
	}
	private int finish_target_id_ = -1;

	/// <summary>
	/// ログインから何日経過しているか.
	/// </summary>
	public int LoginDays
	{
		get { return login_days_; }
	}
	private int login_days_ = -1;

	/// <summary>
	/// デバック用のエラー開始通知を受け取る.
	/// </summary>
	public bool IsErrorStart
	{
		get { return is_error_start_; }
	}
	private bool is_error_start_;

	/// <summary>
	/// デバック用のエラー通知を受け取る.
	/// </summary>
	public bool IsErrorResult
	{
		get { return is_error_result_; }
	}
	private bool is_error_result_;

	public static void AddComponentTo( GameObject target, bool is_custom, int series_index, List< bool > list, int bg_id, int break_id, int finish_target_id, int login_days, bool is_error_start, bool is_error_result )
	{
		Debug_MiniGameStatus status = target.AddComponent<Debug_MiniGameStatus>();

		if (false == is_custom)
		{
			return;
		}

		status.is_normal_mode_ = false;
		status.series_index_ = series_index;
		// The list is stored by reference, not copied.
		status.list_possession_ = list;
		status.bg_id_ = bg_id;
		status.break_id_ = break_id;
		status.finish_target_id_ = finish_target_id;
		status.login_days_ = login_days;
		status.is_error_start_ = is_error_start;
		status.is_error_result_ = is_error_result;
	}
}
