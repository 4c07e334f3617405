using UnityEngine;

public class DailyMiniGameGetCoinEffect : DailyMiniGameSprite
{
	static readonly float kDuration = 0.5f;
	static readonly float kRiseSpeed = 120.0f;

	private float time_;

	protected override SpriteManager.Atlas GetAtlasType()
	{
		return SpriteManager.Atlas.Battle;
	}

	protected override string GetSpriteName()
	{
		return "coin_01";
	}

	protected override string GetAtlasName()
	{
		return "/coin_effect";
	}

	void Start()
	{
		AttachSprite();
		image_.SetNativeSize();
		update_function_ = Update_Rise;
	}

	// 浮き上がって消える.
	void Update_Rise()
	{
		time_ += Time.deltaTime;
		RectTransform rect_trans = transform as RectTransform;
		rect_trans.anchoredPosition += new Vector2(0f, kRiseSpeed * Time.deltaTime);
		if (kDuration <= time_) Destroy(gameObject);
	}
}
