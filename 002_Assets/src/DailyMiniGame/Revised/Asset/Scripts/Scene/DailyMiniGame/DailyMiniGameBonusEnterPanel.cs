using UnityEngine;

public class DailyMiniGameBonusEnterPanel : MonoBehaviour
{
	static readonly float kDuration = 0.25f;

	/// <summary>
	/// ボーナスタイム突入の表示.
	/// </summary>
	public void RequestAnimation()
	{
		gameObject.SetActive(true);
		transform.localScale = Vector3.zero;
		MyTween.Add(gameObject, kDuration).Scale(Vector3.one, MyTween.EaseBackIn);
	}

	public void RequestHideAnimation()
	{
		MyTween.Add(gameObject, kDuration).Scale(Vector3.zero).OnFinish = () => gameObject.SetActive(false);
	}
}
