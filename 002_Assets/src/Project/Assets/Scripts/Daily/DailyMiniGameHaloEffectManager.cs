/*
 * Plays a set of halo effect children as one animation. Every child starts together, and the
 * assigned base object sits under trans_base_ meanwhile. Once each child reports finished, the
 * base goes back to its former parent and the callback fires.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyMiniGameHaloEffectManager : DailyMiniGameHaloEffectBase
{
	[SerializeField] List<DailyMiniGameHaloEffectBase> list_halo_effect_;

	[SerializeField] Transform trans_base_from_;
	[SerializeField] Transform trans_base_;

	DailyMiniGameBase base_;
	System.Action callback_;

	public DailyMiniGameBase Base { set { base_ = value; } }
	public System.Action CallbackFunction { set { callback_ = value; } }

	public override void RequestAnimation()
	{
		foreach (DailyMiniGameHaloEffectBase itr_particle in list_halo_effect_)
		{
			itr_particle.GetIsPausedDelegator = get_is_paused_delegator_;

			itr_particle.RequestAnimation();
		}

		// The former parent is saved first so Update_Manager can restore it. Base must be set
		// before this call.
		trans_base_from_ = base_.transform.parent;

		base_.transform.SetParent(trans_base_, false);

		update_function_ = Update_Manager;
	}

	void Update_Manager()
	{
		foreach (DailyMiniGameHaloEffectBase itr_particle in list_halo_effect_)
		{
			if (!itr_particle.IsFinishedAnimation()) return;
		}

		base_.transform.SetParent(trans_base_from_, false);

		update_function_ = null;

		if (callback_ != null) callback_();
	}

	// Use this for initialization
	void Start()
	{

	}
}
