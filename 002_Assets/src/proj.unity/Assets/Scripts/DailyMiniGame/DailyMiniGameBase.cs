using UnityEngine;
using UnityEngine.UI;

public class DailyMiniGameBase : DailyMiniGameSprite
{
	[SerializeField]
	private Image image_shadow_;

	static readonly int kCollapseStateMax = 3;
	static readonly float kShakeDuration = 0.25f;
	static readonly float kShakeRange = 8.0f;

	private int base_id_;
	private int finish_id_;
	private int collapse_state_;

	private float shake_time_;
	private Vector2 shake_origin_;
	private System.Action callback_shake_;

	/// <summary>
	/// 拠点の種類と全壊後に現れる姿を設定.
	/// </summary>
	public void Setup(int base_id, int finish_id)
	{
		base_id_ = base_id;
		finish_id_ = finish_id;
		collapse_state_ = 0;
	}

	public void SetShadowSprite(Sprite sprite)
	{
		image_shadow_.sprite = sprite;
		image_shadow_.SetNativeSize();
	}

	/// <summary>
	/// 崩壊を1段階進める(反映は AttachSprite).
	/// </summary>
	public void IncrementCollapseState()
	{
		++collapse_state_;
	}

	public bool IsAnimating()
	{
		return null != update_function_;
	}

	/// <summary>
	/// 揺れをリクエスト.
	/// </summary>
	public void RequestShake(System.Action callback = null)
	{
		if (!IsAnimating()) shake_origin_ = RectTransformReference.anchoredPosition;
		shake_time_ = 0f;
		callback_shake_ = callback;
		update_function_ = Update_Shake;
	}

	public override void AttachSprite()
	{
		base.AttachSprite();
		image_.SetNativeSize();
	}

	protected override SpriteManager.Atlas GetAtlasType()
	{
		return SpriteManager.Atlas.DailyMiniGame;
	}

	protected override string GetSpriteName()
	{
		// 全壊すると中から松の姿が現れる.
		if (kCollapseStateMax <= collapse_state_) return "Finish" + finish_id_;
		return "Target" + (collapse_state_ + 1);
	}

	protected override string GetAtlasName()
	{
		return "/daily_minigame_target_" + base_id_;
	}

	// ローカルメソッド -----------------------------------

	void Update_Shake()
	{
		shake_time_ += Time.deltaTime;
		if (kShakeDuration <= shake_time_)
		{
			RectTransformReference.anchoredPosition = shake_origin_;
			update_function_ = null;
			if (null != callback_shake_) callback_shake_();
			return;
		}
		RectTransformReference.anchoredPosition = shake_origin_ + Random.insideUnitCircle * kShakeRange;
	}
}
