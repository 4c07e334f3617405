using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトル背景の画像を画面いっぱいに覆う大きさにして、指定位置に置く
/// </summary>
[RequireComponent(typeof(Image))]
public class BattleBgAdjuster : MonoBehaviour
{
	public void Adjust(Vector2 position)
	{
		Image image = GetComponent<Image>();
		image.SetNativeSize();
		RectTransform rt = image.rectTransform;

		// 画面の大きさ (Canvas上の単位) を覆う倍率
		float rate = GlobalData.Get().screenRateBase;
		Vector2 size = rt.sizeDelta;
		rt.sizeDelta = size * Mathf.Max(Screen.width / rate / size.x, Screen.height / rate / size.y);
		rt.anchoredPosition = position;
	}
}
