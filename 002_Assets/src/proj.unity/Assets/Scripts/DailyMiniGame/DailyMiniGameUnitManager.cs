/*
 * Drives automatic attacks for the units in ListUnits. RequestAutoAttack turns on the per-frame
 * draw and gives each unit a random countdown. Update counts down each attackable unit; when its
 * countdown runs out, the unit draws a lot and starts its attack on a zero. RequestHighOperating
 * opens a 0.5 second window with shorter countdowns and better odds.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyMiniGameUnitManager : MonoBehaviour
{
	/// <summary>
	/// ユニットリストの参照.
	/// </summary>
	public List<DailyMiniGameUnit> ListUnits
	{
		get { return list_units_; }
	}
	private List<DailyMiniGameUnit> list_units_ = new List<DailyMiniGameUnit>();

	/// <summary>
	/// 全ユニットへ待機アニメーションをリクエスト.
	/// </summary>
	public void RequestWait()
	{
		foreach (DailyMiniGameUnit dailyMiniGameUnit_ in this.list_units_)
		{
			dailyMiniGameUnit_.RequestWaitAnimation();
		}
	}

	private const float kHighOperatingDuration = 0.5f;

	/// <summary>
	/// 全ユニットへ自動攻撃始動をリクエスト.
	/// </summary>
	public void RequestAutoAttack()
	{
		this.is_auto_attack_reqest_ = true;
		foreach (DailyMiniGameUnit dailyMiniGameUnit_ in this.list_units_)
		{
			// Random.Range with ints excludes the upper bound, so each countdown is 1 to 7.
			dailyMiniGameUnit_.LotFrameCounter = UnityEngine.Random.Range(1, 8);
		}
	}

	/// <summary>
	/// 全ユニットへ高速操作状態をリクエスト.
	/// </summary>
	public void RequestHighOperating()
	{
		high_operating_start_time_ = Time.time;
		foreach (DailyMiniGameUnit dailyMiniGameUnit_ in this.list_units_)
		{
			// A countdown of 0 becomes -1 on the next decrement, so each attackable unit draws at
			// once.
			dailyMiniGameUnit_.LotFrameCounter = 0;
		}
	}

	/// <summary>
	/// 高速操作状態か.
	/// </summary>
	private bool IsHighOperating()
	{
		// True while at most 0.5 seconds have passed since RequestHighOperating. Before any call
		// the start is 0, so it also holds while Time.time is at most 0.5.
		return kHighOperatingDuration >= (Time.time - high_operating_start_time_);
	}

	private float high_operating_start_time_;
	private bool is_auto_attack_reqest_;

	// MonoBehaviour Method --------------------------------

	void Update()
	{
		if (false == this.is_auto_attack_reqest_)
		{
			return;
		}
		bool high_operating = this.IsHighOperating();

		// 攻撃可能な相手がいなければ独自抽選は行わない.
		if (false == high_operating)
		{
			foreach (DailyMiniGameUnit dailyMiniGameUnit_ in this.list_units_)
			{
				if (dailyMiniGameUnit_.IsAttackable())
				{
				} else {
					return;
				}
			}
		}

		// 個別を抽選して攻撃させる.
		foreach (DailyMiniGameUnit dailyMiniGameUnit_ in this.list_units_)
		{
			if (false == dailyMiniGameUnit_.IsAttackable())
			{
				continue;
			}
			// Pre-decrement: a counter of 3 skips this frame and the next, then draws on the
			// third.
			if (0 < --dailyMiniGameUnit_.LotFrameCounter)
			{
				continue;
			}
			int lot = 0;
			if (high_operating)
			{
				dailyMiniGameUnit_.LotFrameCounter = UnityEngine.Random.Range(1, 3);
				// Inside the window a unit draws every 1 or 2 frames with odds of 1 in 30; outside
				// it, every 1 to 7 frames with odds of 1 in 300.
				lot = UnityEngine.Random.Range(0, 30);
			}
			else
			{
				dailyMiniGameUnit_.LotFrameCounter = UnityEngine.Random.Range(1, 8);
				lot = UnityEngine.Random.Range(0, 300);
			}
			if (0 == lot)
			{
				dailyMiniGameUnit_.RequestAttackAnimation();
				if (false == high_operating)
				{
					// Outside the window at most one unit starts an attack per frame, and the
					// units after it are not counted down that frame.
					break;	// アクション指定がModeによって違う部分
				}
			}
		}
	}
}
