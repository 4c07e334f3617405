/*
 * Shows a tap count as a row of digit objects and pops the row with a tween whenever a digit
 * changes. A requested hyperbole swaps the next pop for a larger, longer one and blocks further
 * pops until it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TapCounter : MonoBehaviour
{
	[SerializeField] GameObject prefab_digit_;

	[SerializeField] int digit_number_ = 3;

	List<TapNumber> list_number_;

	bool is_request_hyperbole_;
	bool is_hyperbole_mode_;

	public void RequestHyperbole()
	{
		if (false == is_hyperbole_mode_)
			is_request_hyperbole_ = true;
	}

	public void SetCount(int count, bool is_play_animation = true)
	{
		bool is_need_animation = false;

		for (int i = 0, size = list_number_.Count; i < size; ++i)
		{
			TapNumber tap_num = list_number_[i];

			// Digits are peeled off from the ones place, so list index 0 is the ones digit. For
			// 305 with three digits this gives 5, then 0 (kept because 3 remains), then 3. Digits
			// past digit_number_ are dropped.
			int shaped_num = count % 10;
			count /= 10;

			if (tap_num.SetNumber(shaped_num))
			{
				if (is_play_animation)
					is_need_animation = true;
			}
			// A digit is hidden only when it is a leading zero. The ones digit always shows, so a
			// count of 0 displays as a single 0.
			if (i != 0 && shaped_num == 0 && count == 0)
			{
				tap_num.gameObject.SetActive(false);

				tap_num.SetEnableLayoutIgnoreState(false);
			}
			else
			{
				tap_num.gameObject.SetActive(true);

				tap_num.SetEnableLayoutIgnoreState(true);
			}
		}

		if (is_need_animation)
		{
			// Only the normal pop is stopped. While is_hyperbole_mode_ is set, no new pop starts
			// at all.
			StopCoroutine("AnimationRoutine");
			if (false == is_hyperbole_mode_)
			{
				if (is_request_hyperbole_)
				{
					is_hyperbole_mode_ = true;
					is_request_hyperbole_ = false;
					StartCoroutine("HyperboleAnimationRoutine");
				}
				else StartCoroutine("AnimationRoutine");
			}
		}
	}

	IEnumerator AnimationRoutine()
	{
		GlobalData gd = GlobalData.Get();

		float scale = 1.125f;

		MyTween.Add(gameObject, (0.5f / 8f) * gd.game_speed, 0f, MyTween.Loop.ONCE)
			.Scale(new Vector3(scale, scale), new MyTween.Easing(MyTween.EaseExpoIn));

		yield return new WaitForSeconds(0.125f);

		MyTween.Add(gameObject, (0.5f / 8f) * gd.game_speed, 0f, MyTween.Loop.ONCE)
			.Scale(Vector3.one, MyTween.EaseLiner);
	}

	IEnumerator HyperboleAnimationRoutine()
	{
		GlobalData gd = GlobalData.Get();

		float scale = 1.5f;

		MyTween.Add(gameObject, (0.5f / 8f) * gd.game_speed, 0f, MyTween.Loop.ONCE)
				.Scale(new Vector3(scale, scale), new MyTween.Easing(MyTween.EaseExpoIn));

		yield return new WaitForSeconds(0.1875f);

		MyTween.Add(gameObject, (1f / 8f) * gd.game_speed, 0f, MyTween.Loop.ONCE)
			.Scale(Vector3.one, MyTween.EaseLiner);

		yield return new WaitForSeconds(0.125f);

		// This is cleared after 0.3125 seconds of waits, after which SetCount may pop again.
		is_hyperbole_mode_ = false;
	}

	void Awake()
	{
		list_number_ = new List<TapNumber>();

		for (int i = 0; i < digit_number_; ++i)
		{
			GameObject obj = Instantiate<GameObject>(prefab_digit_);

			obj.transform.SetParent(transform, false);

			obj.SetActive(true);

			TapNumber comp = obj.GetComponentInChildren<TapNumber>();

			comp.SetNumber(0);

			list_number_.Add(comp);
		}
	}
}
