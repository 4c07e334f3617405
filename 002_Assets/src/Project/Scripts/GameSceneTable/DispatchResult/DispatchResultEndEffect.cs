/*
 * Plays the dispatch result banner: EffectStart reads DispatchResultData, picks a sprite prefix
 * for success, great success, failure or the other result, and resets the word images before any
 * of them is shown. The words then appear one after another through chained Invoke calls. Update
 * cycles the flash frames, and once the last word's tween stops it starts a looping pulse on
 * success results. EffectStart must run before Update can react to wordLastTween.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 結果演出開始時のエフェクト
/// </summary>
public class DispatchResultEndEffect : MonoBehaviour
{
	/// <summary>
	/// 背景
	/// </summary>
	public RectTransform back;

	/// <summary>
	/// フラッシュ
	/// </summary>
	public Image flash;

	/// <summary>
	/// 失敗時の背景
	/// </summary>
	public GameObject loseBack;

	public float interval = 0.1f;

	private float time = 0f;

	/// <summary>
	/// フラッシュ用タイマー
	/// </summary>
	private float flashTimer = 0f;

	/// <summary>
	/// Holds 0 to 4 between ticks; it is bumped before use, so the frames loaded run 01 to 05.
	/// </summary>
	private int flashCounter = 0;

	public GameObject word1;

	public GameObject word2;

	public GameObject word3;

	/// <summary>
	/// 大失敗か大成功かどうか
	/// </summary>
	private bool isWord3 = false;

	/// <summary>
	/// Set only by Word3Animation; Update clears it after it reacts once.
	/// </summary>
	private MyTween wordLastTween = null;

	/// <summary>
	/// 開始する
	/// </summary>
	public float EffectStart()
	{
		var data = DispatchResultData.Get();
		// isWord3 must be set before Init, because Init chooses between the two-word and
		// three-word layouts from it.
		isWord3 = data.IsGreat() || data.IsWorst();
		// Init removes any MyTween components left on the words, so the pulse loops started by an
		// earlier run do not fight the new scale tweens.
		Init();
		
		// スプライトを設定
		string spriteName = string.Empty;
		float delay = 0f;
		if (data.IsSuccess())
		{
			loseBack.SetActive(false);
			spriteName = "success";
			flash.gameObject.SetActive(true);
		}
		else if (data.IsGreat())
		{
			loseBack.SetActive(false);
			spriteName = "greatsuccess";
			flash.gameObject.SetActive(true);
		}
		else if (data.IsFailure())
		{
			spriteName = "failure";
			loseBack.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 370f);
			loseBack.SetActive(true);
			// The failure background drops from y=370 to its anchor over one second, so the words
			// wait one second through delay.
			MyTween.Add(loseBack, 1.0f, 0f, MyTween.Loop.ONCE).Move2D(Vector2.zero);
			delay = 1f;
		}
		else
		{
			spriteName = "ebacle";
			loseBack.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 370f);
			loseBack.SetActive(true);
			MyTween.Add(loseBack, 1.0f, 0f, MyTween.Loop.ONCE).Move2D(Vector2.zero);
			delay = 1f;
		}

		if (isWord3)
		{
			// 三つ用
			Image im = word1.GetComponent<Image>();
			im.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Mission, spriteName + "_text_01", "/dispatch_result");
			im.SetNativeSize();
			im = word2.GetComponent<Image>();
			im.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Mission, spriteName + "_text_02", "/dispatch_result");
			im.SetNativeSize();
			im = word3.GetComponent<Image>();
			im.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Mission, spriteName + "_text_03", "/dispatch_result");
			im.SetNativeSize();
		}
		else
		{
			// The two-word layout uses word1 and word3, and word3 gets the "_text_02" sprite.
			Image im = word1.GetComponent<Image>();
			im.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Mission, spriteName + "_text_01", "/dispatch_result");
			im.SetNativeSize();
			im = word3.GetComponent<Image>();
			im.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Mission, spriteName + "_text_02", "/dispatch_result");
			im.SetNativeSize();
		}
		// Invoke calls the method by its name, so renaming Word1Animation breaks the chain without
		// a compile error.
		Invoke("Word1Animation", delay);

		// The caller gets the time until the words start plus 0.5 seconds, for example 1.5 for a
		// failure and 0.5 for a success.
		return delay + 0.5f;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		{
			var tween = word1.GetComponent<MyTween>();
			if (tween != null)
			{
				Destroy(tween);
			}
		}
		{
			var tween = word2.GetComponent<MyTween>();
			if (tween != null)
			{
				Destroy(tween);
			}
		}
		{
			var tween = word3.GetComponent<MyTween>();
			if (tween != null)
			{
				Destroy(tween);
			}
		}
		if (isWord3)
		{
			// 三つ用
			RectTransform tra = word1.transform as RectTransform;
			// The three-word layout is -76.5, 0 and 76; the two-word layout below puts word1 at
			// +20 and word3 at -20.
			tra.anchoredPosition = new Vector2(-76.5f, 0f);
			tra.localScale = Vector3.one;

			tra = word2.transform as RectTransform;
			tra.anchoredPosition = new Vector2(0, 0f);
			tra.localScale = Vector3.one;

			tra = word3.transform as RectTransform;
			tra.anchoredPosition = new Vector2(76f, 0f);
			tra.localScale = Vector3.one;
		}
		else
		{
			RectTransform tra = word1.transform as RectTransform;
			tra.anchoredPosition = new Vector2(20f, 0f);
			tra.localScale = Vector3.one;
			tra = word3.transform as RectTransform;
			tra.anchoredPosition = new Vector2(-20f, 0f);
			tra.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// ワード1
	/// </summary>
	private void Word1Animation()
	{
		Vector3 orgVec = word1.transform.localScale;
		// Each word starts at twice its size and shrinks back to its reset scale over 0.2 seconds;
		// the next word follows 0.3 seconds later.
		word1.transform.localScale = orgVec * 2f;
		word1.SetActive(true);
		MyTween.Add(word1, 0.2f, 0f, MyTween.Loop.ONCE).Scale(orgVec);
		if (isWord3)
		{
			Invoke("Word2Animation", 0.3f);
		}
		else
		{
			Invoke("Word3Animation", 0.3f);
		}
	}

	/// <summary>
	/// ワード2
	/// </summary>
	private void Word2Animation()
	{
		Vector3 orgVec = word2.transform.localScale;
		word2.transform.localScale = orgVec * 2f;
		word2.SetActive(true);
		MyTween.Add(word2, 0.2f, 0f, MyTween.Loop.ONCE).Scale(orgVec);
		Invoke("Word3Animation", 0.3f);
	}

	/// <summary>
	/// ワード3
	/// </summary>
	private void Word3Animation()
	{
		Vector3 orgVec = word3.transform.localScale;
		word3.transform.localScale = orgVec * 2f;
		word3.SetActive(true);
		wordLastTween = MyTween.Add(word3, 0.2f, 0f, MyTween.Loop.ONCE).Scale(orgVec);
	}

	private void Update()
	{
		// While effect_switch is 0, neither the flash nor the end-of-words pulse advances.
		if (GlobalData.Get().effect_switch == 0)
		{
			return;
		}
		flashTimer += Time.deltaTime;
		// The timer resets to 0 rather than subtracting 0.1, so any overshoot past 0.1 seconds is
		// dropped.
		if (flashTimer > 0.1f)
		{
			flashTimer = 0f;
			flashCounter += 1;

			flash.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.BattleEffect, "light_" + flashCounter.ToString("D2"));
			flash.SetNativeSize();

			// Trace: the counter goes from 4 to 5, light_05 loads, and the counter resets to 0, so
			// the next tick loads light_01.
			if (flashCounter >= 5)
			{
				flashCounter = 0;
			}
		}
		// A disabled tween marks the last word's shrink as finished, and clearing the field makes
		// this branch run only once per EffectStart.
		if (wordLastTween != null && wordLastTween.enabled == false)
		{
			wordLastTween = null;
			var data = DispatchResultData.Get();
			if (data.IsSuccess() || data.IsGreat())
			{
				// Only success and great success pulse between the current scale and 1.5 in a
				// ping-pong loop; failures stay still.
				MyTween.Add(word1, 0.5f, 0f, MyTween.Loop.PING_PONG_LOOP).Scale(Vector3.one * 1.5f);
				if (isWord3)
				{
					MyTween.Add(word2, 0.5f, 0f, MyTween.Loop.PING_PONG_LOOP).Scale(Vector3.one * 1.5f);
				}
				MyTween.Add(word3, 0.5f, 0f, MyTween.Loop.PING_PONG_LOOP).Scale(Vector3.one * 1.5f);
			}
		}

	}

	/// <summary>
	/// 単語をすべて消す
	/// </summary>
	public void HideWords()
	{
		// The words are hidden here, and each one is shown again by its own animation method.
		word1.SetActive(false);
		word2.SetActive(false);
		word3.SetActive(false);
	}
}
