using UnityEngine;

public class DailyMiniGameDamageEffect : DailyMiniGameSprite
{
	static readonly string kPrefabPath = "Prefabs/DailyMiniGame/DailyMiniGameDamageEffect";
	static readonly int kFrameCount = 4;
	static readonly float kFrameTime = 0.05f;

	private int frame_;
	private bool is_keep_;
	private WaitGameTimeObject wait_timer_ = new WaitGameTimeObject();

	/// <summary>
	/// 生成. is_keep なら再生後に非表示で残し、そうでなければ破棄する.
	/// </summary>
	public static DailyMiniGameDamageEffect CreateObject(bool is_keep)
	{
		GameObject prefab = AssetManager.instance.GetAssetFromBundle<GameObject>(kPrefabPath);
		DailyMiniGameDamageEffect effect = Instantiate(prefab).GetComponent<DailyMiniGameDamageEffect>();
		effect.is_keep_ = is_keep;
		return effect;
	}

	protected override SpriteManager.Atlas GetAtlasType()
	{
		return SpriteManager.Atlas.BattleEffect2;
	}

	protected override string GetSpriteName()
	{
		return "base_effect_" + (frame_ + 1).ToString("D2");
	}

	void Start()
	{
		AttachSprite();
		image_.SetNativeSize();
		wait_timer_.startTime(kFrameTime);
		update_function_ = Update_Animation;
	}

	void Update_Animation()
	{
		if (!wait_timer_.checkWaitTime()) return;
		wait_timer_.reset();

		if (kFrameCount <= ++frame_)
		{
			update_function_ = null;
			if (is_keep_) gameObject.SetActive(false);
			else Destroy(gameObject);
			return;
		}
		AttachSprite();
		image_.SetNativeSize();
	}
}
