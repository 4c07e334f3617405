using UnityEngine;
using UnityEngine.EventSystems;

public class DailyMiniGameBonusSkip : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private System.Action callback_down_;
	private System.Action callback_up_;

	/// <summary>
	/// 押している間は演出を早送りするための通知.
	/// </summary>
	public System.Action CallbackDown { set { callback_down_ = value; } }
	public System.Action CallbackUp { set { callback_up_ = value; } }

	public void OnPointerDown(PointerEventData event_data)
	{
		if (null != callback_down_) callback_down_();
	}

	public void OnPointerUp(PointerEventData event_data)
	{
		if (null != callback_up_) callback_up_();
	}
}
