/*
 * Forwards pointer-down events on this object to one delegate set through OnPointerDownDelegator.
 * Setting it replaces any earlier delegate, and with none set the event is ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DailyMiniGameTapEventHandler : MonoBehaviour, IPointerDownHandler
{
	private System.Action<PointerEventData> on_pointer_down_delegator_;

	/// <summary>
	/// タップ処理の委譲.
	/// </summary>
	public System.Action<PointerEventData> OnPointerDownDelegator
	{
		set { on_pointer_down_delegator_ = value; }
	}

	public void OnPointerDown(PointerEventData event_data)
	{
		if (null != on_pointer_down_delegator_)
		{
			on_pointer_down_delegator_(event_data);
		}
	}
}
