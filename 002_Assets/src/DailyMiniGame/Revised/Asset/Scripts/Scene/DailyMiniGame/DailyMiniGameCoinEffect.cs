using UnityEngine;

public class DailyMiniGameCoinEffect : MonoBehaviour
{
	/// <summary>
	/// コイン獲得演出の表示を切り替え.
	/// </summary>
	public void SetEffectState(bool state)
	{
		gameObject.SetActive(state);
	}
}
