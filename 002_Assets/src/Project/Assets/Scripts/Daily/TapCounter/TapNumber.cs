/*
 * One digit image of the tap counter, which loads the sprite for a number and sizes its layout
 * element to fit it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TapNumber : MonoBehaviour
{
	[SerializeField] LayoutElement layout_element_;
	[SerializeField] Image image_;

	private static readonly float kMinimumWidth = 50f;
	private static readonly float kMinimumHeight = 65f;

	/// <summary>
	/// Starts at -1 so the first SetNumber call, even with 0, loads a sprite and returns true.
	/// </summary>
	int last_attached_number_ = -1;

	public bool SetNumber(int num)
	{
		// Returning false tells TapCounter the digit did not change, so no pop is needed.
		if (last_attached_number_ == num) return false;

		last_attached_number_ = num;

		image_.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "HitNumber" + num, "/daily_minigame_effect_number");

		image_.SetNativeSize();

		layout_element_.minWidth = kMinimumWidth;
		layout_element_.minHeight = image_.sprite.rect.height;

		return true;
	}

	public void SetColor(Color col)
	{
		image_.color = col;
	}

	public void SetEnableLayoutIgnoreState(bool state)
	{
		if (state)
		{
			layout_element_.minWidth = kMinimumWidth;
			// This overrides the sprite height set by SetNumber with the fixed 65.
			layout_element_.minHeight = kMinimumHeight;
		}
		else
		{
			layout_element_.minWidth = 0f;
			layout_element_.minHeight = 0f;
		}
	}

	public void PlayAnimation()
	{
		StopCoroutine("AnimationRoutine");
		StartCoroutine("AnimationRoutine");
	}

	IEnumerator AnimationRoutine()
	{
		GlobalData gd = GlobalData.Get();

		float scale = 1.125f;

		// Rises to 1.125 over 0.0625 times game_speed seconds, then settles back over twice that
		// time.
		MyTween.Add(gameObject, (0.5f / 8f) * gd.game_speed, 0f, MyTween.Loop.ONCE)
			.Scale(new Vector3(scale, scale), new MyTween.Easing(MyTween.EaseExpoIn));

		yield return new WaitForSeconds(0.125f);

		MyTween.Add(gameObject, (1f / 8f) * gd.game_speed, 0f, MyTween.Loop.ONCE)
			.Scale(Vector3.one, MyTween.EaseLiner);
	}
}
