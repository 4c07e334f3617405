/*
 * Shows one event's banner and end time in a filter dialog. Touching it stores the event id as the
 * global strategy filter and closes the child dialog through the parent, so EventImageCreate and
 * SetModalParent must be called first.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventImage : MonoBehaviour {

	[SerializeField] Image evnetImage;
	[SerializeField] Text mDateText;

	int eventId;

	ModalStrategyCharaFilter parent;

	public void EventImageCreate(int _eventId) {
		eventId = _eventId;

		evnetImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "mapselect_20"+_eventId, "title_panel");
	}

	public void SetEventDateTime(int _eventId) {
		EventData.Data data = EventData.Get(_eventId);

		System.DateTime time = data.endDate;
		// Shows the minute before endDate, so an end of 15:00 displays as 14:59.
		time = time.AddMinutes(-1);
		if( mDateText != null ) {
			mDateText.text = string.Format(GameStrings.GetInstance().GetString("EVENT_PERIOD_TEXT"),
				time.Month, time.Day, time.Hour, time.Minute);
		}
	}

	public void SetModalParent(ModalStrategyCharaFilter _p) {
		parent = _p;
	}

	public void TouchEventButton() {
		GlobalData.Get().strategy_evnet_id_filter_values = eventId;

		parent.ChildClose();
	}
}
