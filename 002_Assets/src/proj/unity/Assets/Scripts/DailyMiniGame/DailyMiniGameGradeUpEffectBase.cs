/*
 * Grade-up effect driven by an Animator and switched on and off by activating its object. Pause
 * and Resume set the Animator speed to 0 and 1. PlaySe casts an int to a SoundManager SE value and
 * plays it. IsFinishedAnimation is true once the current state of layer 0 reaches normalized time
 * 1, the end of its first pass.
 */
using UnityEngine;


public class DailyMiniGameGradeUpEffectBase : DailyMiniGamePausableBehaviour
{
	[SerializeField]
	private Animator animator_;

	/// <summary>
	/// モーション停止.
	/// </summary>
	public void Pause()
	{
		this.animator_.speed = 0.0f;
	}

	/// <summary>
	/// モーション再開.
	/// </summary>
	public void Resume()
	{
		this.animator_.speed = 1.0f;
	}

	public void Play()
	{
		this.gameObject.SetActive(true);
	}

	public void Stop()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// SEを再生.
	/// </summary>
	/// <param name="se_id">Se identifier.</param>
	public void PlaySe(int se_id)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe( (SoundManager.SE)se_id );
	}

	/// <summary>
	/// アニメーション終了.
	/// </summary>
	public bool IsFinishedAnimation()
	{
		return this.animator_.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
	}
}
