/*
 * Swaps two stacked lists when the attached button is clicked: each tweens to the other's position
 * over half a second, the line image's sprite changes, and the list moving down is dimmed while
 * the list moving up is drawn at full brightness. A flag records which list is on top, and clicks
 * are ignored while the previous swap's tween is still enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListChangeButton : MonoBehaviour
{
	public Transform[] changeList;
	public Image lineImage;

	private MyTween changeTween;
	private bool firstLineIsAbove = true;

	// Use this for initialization
	void Start ()
	{
		// Assigning a new event replaces any onClick listeners set on the Button beforehand, so
		// this method is the only click handler.
		Button.ButtonClickedEvent buttonEvent = new Button.ButtonClickedEvent();

		buttonEvent.AddListener(delegate() {
			this.TouchFormationListChange();
		});
		this.GetComponent<Button>().onClick = buttonEvent;
	}

	/// <summary>
	/// on touched formation button
	/// </summary>
	public void TouchFormationListChange()
	{
		// Only the upper list's tween is kept; both tweens share the same 0.5 s duration, so
		// checking one is enough.
		if(this.changeTween != null && this.changeTween.enabled == true) return;

		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		Transform aboveList;
		Transform belowList;
		if (firstLineIsAbove) {
			aboveList = changeList[0];
			belowList = changeList[1];
			lineImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Team, "team_squad_02");
		} else {
			aboveList = changeList[1];
			belowList = changeList[0];
			lineImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Team, "team_squad_01");
		}
		belowList.SetSiblingIndex(1); // 一番後ろへ

		Vector3 aboveTargetPos = aboveList.localPosition;
		Vector3 belowTargetPos = belowList.localPosition;
		this.changeTween = MyTween.Add(aboveList.gameObject, 0.5F, 0, MyTween.Loop.ONCE).
			Move(belowTargetPos, new MyTween.Easing(MyTween.EaseBackIn));
		MyTween.Add(belowList.gameObject, 0.5F, 0, MyTween.Loop.ONCE).
			Move(aboveTargetPos, new MyTween.Easing(MyTween.EaseBackIn));

		// Assumes each list has at least five children; the list ending in the upper position is
		// lit and the other dimmed.
		for (int i = 0; i < 5; i++) {
			SetLine(aboveList.GetChild(i).gameObject, false);
			SetLine(belowList.GetChild(i).gameObject, true);
		}

		this.firstLineIsAbove = !this.firstLineIsAbove;
	}

	private void SetLine(GameObject obj, bool front)
	{
		Color color = Color.white;
		// Halving white also halves alpha to 0.5, so alpha is reset to 1 to darken without making
		// the images translucent.
		if (!front) {
			color = color / 2;
			color.a = 1;
		}

		Image[] arrImage = obj.GetComponentsInChildren<Image> ();
		foreach (Image image in arrImage) {
			image.color = color;
		}
	}
}
