/*
 * Grows its transform from zero to scale_to_ after a short delay, and reports finished once the
 * full scale is reached.
 */
using UnityEngine;

public class DailyMiniGameHaloEffectScale : DailyMiniGameHaloEffectBase
{
	float time_;

	float delay_ = 0.125f;
	float duration_ = 0.25f;

	Vector3 scale_from_ = Vector3.zero;
	Vector3 scale_to_ = new Vector3(1.5f, 1.5f);

	public Vector3 ScaleTo { set { scale_to_ = value; } }

	public override void RequestAnimation()
	{
		time_ = 0f;

		update_function_ = Update_Scale;
	}

	public override bool IsFinishedAnimation()
	{
		return null == update_function_;
	}

	void Update_Scale()
	{
		float time = GetTime();

		time_ += time;

		if (time_ <= delay_) return;

		// Example: with time_ at 0.25, time_effect is 0.125, the rate is 0.5 and the scale becomes
		// (0.75, 0.75, 0). The rate is clamped at 1, so a frame that overshoots lands exactly on
		// scale_to_.
		float time_effect = time_ - delay_;

		float scale_rate = Mathf.Min(time_effect / duration_, 1f);

		Vector3 add_scale = (scale_to_ - scale_from_) * scale_rate;

		transform.localScale = scale_from_ + add_scale;

		if (1f <= scale_rate) update_function_ = null;
	}

	// Use this for initialization
	void Start()
	{
		transform.localScale = Vector3.zero;
	}
}
