/*
 * Spins its transform at a constant rate, in local Euler degrees per second, once the accumulated
 * time passes delay_. It reports itself finished at once, so a manager never waits on it.
 */
using UnityEngine;

public class DailyMiniGameHaloEffectRotate : DailyMiniGameHaloEffectBase
{
	float time_;
	float delay_;

	[SerializeField] Vector3 rotation_euler_per_seconds_ = Vector3.zero;

	public override void RequestAnimation()
	{
		time_ = 0f;

		update_function_ = Update_Rotate;
	}

	public override bool IsFinishedAnimation()
	{
		return true;
	}

	void Update_Rotate()
	{
		float time = GetTime();

		time_ += time;

		if (time_ <= delay_) return;

		Vector3 rot = transform.localRotation.eulerAngles;

		rot += rotation_euler_per_seconds_ * time;

		transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z);
	}

	// Use this for initialization
	void Start()
	{

	}
}
