using UnityEngine;
using System.Collections.Generic;

public class DailyMiniGameBonusEffectHaloManager : MonoBehaviour
{
	[SerializeField]
	private List<DailyMiniGameHaloEffectBase> list_halo_effect_;

	private DailyMiniGameUnit unit_;
	private Transform trans_unit_from_;

	/// <summary>
	/// ユニットを後光の前へ移して後光を開始.
	/// </summary>
	public void RequestStart(DailyMiniGameUnit unit, float scale, System.Func<float> speed)
	{
		unit_ = unit;
		trans_unit_from_ = unit.transform.parent;
		unit.transform.SetParent(transform, false);
		gameObject.SetActive(true);

		foreach (DailyMiniGameHaloEffectBase halo in list_halo_effect_)
		{
			DailyMiniGameHaloEffectScale halo_scale = halo as DailyMiniGameHaloEffectScale;
			if (null != halo_scale) halo_scale.ScaleTo = new Vector3(scale, scale, 1f);
			halo.GameSpeedDelegator = speed;
			halo.RequestAnimation();
		}
	}

	/// <summary>
	/// ユニットを元へ戻して後光を終了.
	/// </summary>
	public void RequestEnd()
	{
		unit_.transform.SetParent(trans_unit_from_, false);
		gameObject.SetActive(false);
	}
}
