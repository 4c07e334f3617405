/*
 * Relays named animation events to an optional callback set through Callback, and plays a sound
 * effect by casting an int id to SoundManager.SE.
 */
using UnityEngine;

public class DailyMiniGameBonusEffectAnimeFunction : MonoBehaviour
{
	private System.Action<string> callback_;
	public System.Action<string> Callback { set { callback_ = value; } }
	public void OnAnimationEvent(string event_name)
	{
		if (callback_ != null)
		{
			callback_(event_name);
		}
	}

	public void OnPlaySe(int sound_id)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe((SoundManager.SE)sound_id);
	}
}
