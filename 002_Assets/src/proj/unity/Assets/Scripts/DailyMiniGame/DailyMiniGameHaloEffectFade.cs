/*
 * Halo image whose alpha moves linearly from alpha_from_ to alpha_to_ after a delay.
 * RequestAnimation zeroes time_ and installs Update_Fade. Update_Fade adds GetTime until the delay
 * passes, then interpolates over duration_. On reaching the end it clears update_function_, which
 * IsFinishedAnimation reports as finished.
 */
using UnityEngine;
using UnityEngine.UI;


public class DailyMiniGameHaloEffectFade : DailyMiniGameHaloEffectBase
{
	[SerializeField]
	private Image image_target_;

	private float time_;

	[SerializeField]
	private float alpha_from_;

	[SerializeField]
	private float alpha_to_;

	[SerializeField]
	private float delay_ = 0.125f;
	public float Delay
	{
		set { this.delay_ = value; }
	}

	[SerializeField]
	private float duration_ = 1.0f;
	public float Duration
	{
		set { this.duration_ = value; }
	}

	/// <summary>
	/// フェード開始をリクエスト.
	/// </summary>
	public override void RequestAnimation()
	{
		this.time_ = 0.0f;
		this.update_function_ = Update_Fade;
	}

	/// <summary>
	/// アニメーション終了済み.
	/// </summary>
	public override bool IsFinishedAnimation()
	{
		return (null == this.update_function_);
	}

	// Local Method ----------------------------------------
	private void Update_Fade()
	{
		float deltaTime = GetTime();
		time_ += deltaTime;

		// Alpha stays untouched until the delay has passed.
		if (time_ <= delay_)
		{
			return;
		}

		float real_time = time_ - this.delay_;
		float normalized_time = Mathf.Min(real_time / duration_, 1.0f);
		Color color = this.image_target_.color;
		// Fading from 0 to 0.8 over 1 s, 0.25 s after the delay gives 0 + 0.8 × 0.25 = 0.2.
		color.a = alpha_from_ + (alpha_to_ - alpha_from_) * normalized_time;
		this.image_target_.color = color;

		if (1.0f <= normalized_time)
		{
			this.time_ = 0.0f;
			this.update_function_ = null;
		}
	}

	// MonoBehaviour Method --------------------------------------------------

	void Start()
	{
	}

}
