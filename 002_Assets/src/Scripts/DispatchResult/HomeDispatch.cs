using System;
using UnityEngine;

/// <summary>
/// 派遣結果演出の拠点
/// </summary>
public class HomeDispatch : MonoBehaviour
{
	const float BOUND_TIME = 0.2f;		// 弾む時間
	const float BOUND_SCALE = 1.1f;		// 弾む大きさ
	const float SHAKE_WIDTH = 5f;		// 揺れ幅
	const float EMOTION_TIME = 2f;		// エモーション表示時間

	public Emotion emotion;

	/// <summary>毎フレーム呼ぶ処理 (揺れている間だけ).</summary>
	public Action update_function_;

	private float mScale = 1f;

	public void Init(float scale)
	{
		mScale = scale;
		transform.localScale = Vector3.one * scale;
		update_function_ = null;
	}

	/// <summary>
	/// 弾む
	/// </summary>
	public void Animation()
	{
		transform.localScale = Vector3.one * mScale;
		MyTween.Add(gameObject, BOUND_TIME, 0f, MyTween.Loop.PING_PONG_ONCE).Scale(Vector3.one * mScale * BOUND_SCALE);
	}

	/// <summary>
	/// 指定時間揺れる
	/// </summary>
	public void AnimationShake(float time)
	{
		RectTransform rt = transform as RectTransform;
		Vector2 pos = rt.anchoredPosition;
		float timer = 0f;
		update_function_ = () => {
			timer += Time.deltaTime;
			if (time <= timer) {
				rt.anchoredPosition = pos;
				update_function_ = null;
				return;
			}
			rt.anchoredPosition = pos + new Vector2(UnityEngine.Random.Range(-SHAKE_WIDTH, SHAKE_WIDTH), 0f);
		};
	}

	public void SetEmotion(Emotion.eType type)
	{
		emotion.SetEmotion(type, EMOTION_TIME);
	}
}
