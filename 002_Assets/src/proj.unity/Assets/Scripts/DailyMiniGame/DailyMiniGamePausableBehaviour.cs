using UnityEngine;

public class DailyMiniGamePausableBehaviour : MonoBehaviour
{
	protected System.Action update_function_;
	protected System.Func<bool> get_is_paused_delegator_;

	/// <summary>
	/// 一時停止中かを取得するための委譲.
	/// </summary>
	public System.Func<bool> GetIsPausedDelegator
	{
		set { get_is_paused_delegator_ = value; }
	}

	// MonoBehaviour Method --------------------------------------------------

	void Update()
	{
		if (null == update_function_) return;

		// 一時停止中は処理を進めない(ゲーム内の時間も止まる).
		if (null != get_is_paused_delegator_ && get_is_paused_delegator_()) return;

		update_function_();
	}
}
