/*
 * Base for halo effects that share a game-speed hook. Each effect overrides RequestAnimation and
 * IsFinishedAnimation. GetTime returns Time.deltaTime scaled by GameSpeedDelegator's value when
 * one is set.
 */
using UnityEngine;


public class DailyMiniGameHaloEffectBase : DailyMiniGamePausableBehaviour
{
	protected System.Func<float> get_gamespeed_delegator_;

	/// <summary>
	/// ゲームスピード取得のための委譲.
	/// </summary>
	public System.Func<float> GameSpeedDelegator
	{
		set { this.get_gamespeed_delegator_ = value; }
	}

	/// <summary>
	/// アニメーション開始をリクエスト.
	/// </summary>
	public virtual void RequestAnimation()
	{

	}

	/// <summary>
	/// アニメーション終了済み.
	/// </summary>
	public virtual bool IsFinishedAnimation()
	{
		return false;
	}

	/// <summary>
	/// 1フレーム経過分の時間を取得.
	/// </summary>
	protected float GetTime()
	{
		float delta_time = Time.deltaTime;
		if (null != this.get_gamespeed_delegator_)
		{
			// E.g. 0.016 s at speed 2 gives 0.032 s, and speed 0 freezes any effect that advances
			// by this time.
			delta_time = delta_time * this.get_gamespeed_delegator_();
		}
		return delta_time;
	}
}
