/*
 * Shows a count on a gacha screen: either the event points for an event or the number of held
 * ticket items for a gacha item category. SetData and SetTicketData choose the mode. Each hides
 * the object when the id is 0 or has no matching gacha entry, and otherwise shows the current
 * value with its own background sprite. Update polls the global dictionaries every frame and
 * rewrites the text only when the value changes. The mode shows in the fields: SetData sets
 * item_category to 0, and SetTicketData sets eventId back to 0 after use.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventPointStatus : MonoBehaviour {

	public Text eventPoint;
	public Image eventStateUnder;

	private uint drawPoint;
	private int eventId;
	private int item_category;

	public void SetData(int id){
		if (id == 0) {
			this.gameObject.SetActive(false);
			return;
		}
		GachaData.Data gacha_data = GachaData.Get(3, id);
		// Hidden only when gacha kind 3 has no entry for this id and the event is also not a
		// normal event.
		if (gacha_data.gacha_id != id && !EventData.Get(id).isNormalEvent()) {
			this.gameObject.SetActive(false);
			return;
		}
		this.gameObject.SetActive(true);
		eventId = id;
		if (GlobalData.Get ().event_point.ContainsKey (eventId)) {
			drawPoint = GlobalData.Get ().event_point [eventId];
		} else {
			drawPoint = 0;
		}
		// "#,0" adds thousands separators, so 12345 is shown as 12,345.
		eventPoint.text = drawPoint.ToString ("#,0");
		// D3 pads the id to three digits, so id 5 gives "ev_2005_pointunder".
		eventStateUnder.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Gacha, "ev_2" + eventId.ToString("D3") + "_pointunder", null);
		item_category = 0;
	}

	public void SetTicketData(int id){
		if (id == 0) {
			this.gameObject.SetActive(false);
			return;
		}
		GachaData.Data gacha_data = GachaData.Get(5, id);
		if (gacha_data.gacha_id != id) {
			this.gameObject.SetActive(false);
			return;
		}
		this.gameObject.SetActive(true);
		eventId = id;
		item_category = gacha_data.item_category;
		if (GlobalData.Get ().use_item_have_number.ContainsKey(item_category)) {
			drawPoint = (uint)GlobalData.Get ().use_item_have_number[item_category];
		} else {
			drawPoint = 0;
		}
		eventPoint.text = drawPoint.ToString ("#,0");
		eventStateUnder.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Gacha, "ti_" + item_category.ToString("D3") + "_pointunder", null);
		// Cleared after the sprite is built, so Update can only fall back to event_point key 0.
		eventId = 0;
	}

	void Update(){
		// The item count for item_category is checked first. Event points for eventId are used
		// only when that key is absent, and nothing changes if neither key exists.
		if (GlobalData.Get().use_item_have_number.ContainsKey(item_category)) {
			if (drawPoint != GlobalData.Get().use_item_have_number [item_category]) {
				drawPoint = (uint)GlobalData.Get().use_item_have_number [item_category];
				eventPoint.text = drawPoint.ToString ("#,0");
			}
		} else {
			if (GlobalData.Get().event_point.ContainsKey(eventId)) {
				if (drawPoint != GlobalData.Get().event_point [eventId]) {
					drawPoint = GlobalData.Get().event_point [eventId];
					eventPoint.text = drawPoint.ToString ("#,0");
				}
			}
		}
	}
}
