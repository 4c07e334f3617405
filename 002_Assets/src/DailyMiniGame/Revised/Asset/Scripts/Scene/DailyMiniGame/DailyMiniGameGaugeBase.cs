using UnityEngine;

public class DailyMiniGameGaugeBase : MonoBehaviour
{
	[SerializeField]
	private RectTransform trans_gauge_;

	/// <summary>
	/// 割合(0~1)でゲージの長さを設定.
	/// </summary>
	public void SetGaugeRate(float rate)
	{
		trans_gauge_.localScale = new Vector3(Mathf.Clamp01(rate), 1f, 1f);
	}
}
