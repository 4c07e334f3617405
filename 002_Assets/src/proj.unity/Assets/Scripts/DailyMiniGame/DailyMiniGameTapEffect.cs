/*
 * Tap marker that alternates between two sprite frames. Start shows the first frame and starts
 * wait_timer_ with 0.75. RequestPlayAnimation resets the timer and installs Update_Animation in
 * update_function_. Each time that step finds the wait over, it advances frame_ and reattaches the
 * sprite.
 */
using UnityEngine;

public class DailyMiniGameTapEffect : DailyMiniGameSprite
{
	static readonly float kTapEffectDuration = 0.75f;

	/// <summary>
	/// アニメーションを再生.
	/// </summary>
	public void RequestPlayAnimation()
	{
		wait_timer_.reset();
		update_function_ = Update_Animation;
	}

	/// <summary>
	/// アトラスタイプを取得.
	/// </summary>
	/// <returns>アトラスのタイプを返す.</returns>
	protected override SpriteManager.Atlas GetAtlasType()
	{
		return SpriteManager.Atlas.DailyMiniGame;
	}

	/// <summary>
	/// スプライト名を取得.
	/// </summary>
	/// <returns>スプライトの名前を返す.</returns>
	protected override string GetSpriteName()
	{
		// frame_ modulo 2 plus 1 cycles the name: frame_ 0 gives LeadTap1, 1 gives LeadTap2, 2
		// gives LeadTap1 again.
		int frame = this.frame_ % 2 + 1;
		return "LeadTap" + frame.ToString();
	}

	/// <summary>
	/// アトラス名を取得.
	/// </summary>
	/// <returns>アトラスの名前を返す.</returns>
	protected override string GetAtlasName()
	{
		return "/daily_minigame_ui";
	}

	// ローカルメンバ -------------------------------------------------------

	private int frame_;

	// 一時オブジェクト
	private WaitGameTimeObject wait_timer_ = new WaitGameTimeObject();

	// MonoBehaviour Method --------------------------------------------------

	void Start()
	{
		AttachSprite();
		// Resizes the image to the attached frame's sprite size, as is done again after every
		// frame change.
		image_.SetNativeSize();

		wait_timer_.startTime(kTapEffectDuration);
	}

	// ローカルメソッド ----------------------------------------------------

	void Update_Animation()
	{
		if (wait_timer_.checkWaitTime())
		{
			wait_timer_.reset();
			++frame_;
			AttachSprite();
			image_.SetNativeSize();
		}
	}
}
