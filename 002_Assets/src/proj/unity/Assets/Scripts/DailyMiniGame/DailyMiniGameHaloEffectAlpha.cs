/*
 * Halo image that fades in, holds, then fades out. RequestAnimation zeroes time_ and installs
 * Update_FadeIn; each phase adds game-speed-scaled time from GetTime and hands over to the next.
 * IsFinishedAnimation is true once Update_FadeOut clears update_function_. With the defaults the
 * phases run a 0.125 s delay, 0.125 s fade-in, 1 s hold and 0.5 s fade-out.
 */
using UnityEngine;
using UnityEngine.UI;


public class DailyMiniGameHaloEffectAlpha : DailyMiniGameHaloEffectBase
{
	[SerializeField]
	private Image image_target_;

	private float time_;



	private float delay_ = 0.125f;
	public float Delay
	{
		set { this.delay_ = value; }
	}

	private float fadein_duration_ = 0.125f;
	public float FadeInDuration
	{
		set { this.fadein_duration_ = value; }
	}

	private float fadeout_duration_ = 0.500f;
	public float FadeOutDuration
	{
		set { this.fadeout_duration_ = value; }
	}

	private float wait_duration_ = 1.000f;
	public float WaitDuration
	{
		set { this.wait_duration_ = value; }
	}

	/// <summary>
	/// アニメーション開始をリクエスト.
	/// </summary>
	public override void RequestAnimation()
	{
		this.time_ = 0.0f;
		this.update_function_ = Update_FadeIn;
	}

	/// <summary>
	/// アニメーション終了済み.
	/// </summary>
	public override bool IsFinishedAnimation()
	{
		return (null == this.update_function_);
	}

	// Local Method ----------------------------------------
	private void Update_FadeIn()
	{
		float deltaTime = GetTime();
		time_ += deltaTime;

		// During the delay alpha is left as it was, not set to 0.
		if (time_ <= delay_)
		{
			return;
		}

		float real_time = time_ - this.delay_;
		// With default values, time_ 0.1875 gives 0.0625 / 0.125 = 0.5 after the delay, so alpha
		// is 0.5.
		float normalized_time = Mathf.Min(real_time / fadein_duration_, 1.0f);
		Color color = this.image_target_.color;
		color.a = normalized_time;
		this.image_target_.color = color;

		if (1.0f <= normalized_time)
		{
			// Any time past the end of the fade-in is dropped when time_ restarts for the hold.
			this.time_ = 0.0f;
			this.update_function_ = Update_Wait;
		}
	}

	private void Update_Wait()
	{
		float deltaTime = GetTime();
		time_ += deltaTime;
		if (time_ < wait_duration_)
		{
			return;
		}
		this.time_ = 0.0f;
		this.update_function_ = Update_FadeOut;
	}

	private void Update_FadeOut()
	{
		float deltaTime = GetTime();
		time_ += deltaTime;
		// Alpha falls from 1: time_ 0.25 in a 0.5 fade-out gives 1 - 0.5 = 0.5.
		float normalized_time = 1.0f - Mathf.Min(time_ / fadeout_duration_, 1.0f);
		Color color = this.image_target_.color;
		color.a = normalized_time;
		this.image_target_.color = color;

		if (0.0f >= normalized_time)
		{
			this.update_function_ = null;
		}
	}

	// MonoBehaviour Method --------------------------------------------------

	void Start()
	{
	}

}
