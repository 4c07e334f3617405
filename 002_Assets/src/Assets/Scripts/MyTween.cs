using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 簡易Tween。対象のGameObjectに付いて毎フレーム動かし、終わると自分を無効にする
/// </summary>
public class MyTween : MonoBehaviour
{
	public enum Loop {
		ONCE,			// 1回
		PING_PONG_ONCE,	// 往復1回
		PING_PONG_LOOP,	// 往復し続ける
	}

	public delegate float Easing(float t);

	public Action OnFinish;

	private float time;
	private float delay;
	private float elapsed;
	private Loop loop;
	private bool started;
	private bool reached;	// 時間に達した (終わるのは次のフレーム)
	private List<Func<Action<float>>> setups = new List<Func<Action<float>>>();
	private List<Action<float>> updates = new List<Action<float>>();

	public static MyTween Add(GameObject target, float time, float delay = 0f, Loop loop = Loop.ONCE)
	{
		MyTween tween = target.GetComponent<MyTween>();
		if (tween == null) {
			tween = target.AddComponent<MyTween>();
		}
		tween.time = time;
		tween.delay = delay;
		tween.loop = loop;
		tween.elapsed = 0f;
		tween.started = false;
		tween.reached = false;
		tween.setups.Clear();
		tween.updates.Clear();
		tween.OnFinish = null;
		tween.enabled = true;
		return tween;
	}

	// 開始時に開始値を取り、進み具合(0～1)を受け取って値を設定する処理を返す
	private MyTween Part(Easing easing, Func<Action<float>> setup)
	{
		if (easing == null) {
			easing = EaseLiner;
		}
		setups.Add(() => {
			Action<float> set = setup();
			return (float rate) => set(easing(rate));
		});
		return this;
	}

	public MyTween Move(Vector3 to, Easing easing = null)
	{
		return Part(easing, () => {
			Vector3 from = transform.localPosition;
			return (float r) => transform.localPosition = from + (to - from) * r;
		});
	}

	public MyTween Move2D(Vector2 to, Easing easing = null)
	{
		RectTransform rect = GetComponent<RectTransform>();
		return Part(easing, () => {
			Vector2 from = rect.anchoredPosition;
			return (float r) => rect.anchoredPosition = from + (to - from) * r;
		});
	}

	public MyTween Scale(Vector3 to, Easing easing = null)
	{
		return Part(easing, () => {
			Vector3 from = transform.localScale;
			return (float r) => transform.localScale = from + (to - from) * r;
		});
	}

	public MyTween FadeIn(Easing easing = null)
	{
		return Fade(1f, easing);
	}

	public MyTween FadeOut(Easing easing = null)
	{
		return Fade(0f, easing);
	}

	private MyTween Fade(float to, Easing easing)
	{
		CanvasRenderer canvasRenderer = GetComponent<CanvasRenderer>();
		if (canvasRenderer == null) {
			canvasRenderer = gameObject.AddComponent<CanvasRenderer>();
		}
		return Part(easing, () => {
			float from = canvasRenderer.GetAlpha();
			return (float r) => canvasRenderer.SetAlpha(from + (to - from) * r);
		});
	}

	public void Stop()
	{
		enabled = false;
	}

	void Update()
	{
		if (reached) {
			enabled = false;
			if (OnFinish != null) {
				OnFinish();
			}
			return;
		}
		elapsed += Time.deltaTime;
		if (elapsed < delay) {
			return;
		}
		if (!started) {
			started = true;
			foreach (var setup in setups) {
				updates.Add(setup());
			}
		}

		float t = (time > 0f) ? (elapsed - delay) / time : float.MaxValue;
		bool finish = false;
		if (loop == Loop.ONCE) {
			finish = (t >= 1f);
			t = Mathf.Min(t, 1f);
		} else {
			finish = (loop == Loop.PING_PONG_ONCE && t >= 2f);
			t = finish ? 0f : Mathf.PingPong(t, 1f);
		}
		foreach (var update in updates) {
			update(t);
		}

		reached = finish;
	}

	public static float EaseLiner(float t)
	{
		return t;
	}

	public static float EaseExpoIn(float t)
	{
		return (t <= 0f) ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
	}

	public static float EaseBackIn(float t)
	{
		const float s = 1.70158f;
		return t * t * ((s + 1f) * t - s);
	}

	public static float EaseOutCirc(float t)
	{
		return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
	}

	public static float EaseBounceOut(float t)
	{
		if (t < 1f / 2.75f) {
			return 7.5625f * t * t;
		} else if (t < 2f / 2.75f) {
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		} else if (t < 2.5f / 2.75f) {
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
