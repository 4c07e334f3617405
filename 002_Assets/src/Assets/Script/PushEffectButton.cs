using UnityEngine;
using UnityEngine.EventSystems;

// 押している間だけ少し縮むボタンの演出
public class PushEffectButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private const float PUSH_SCALE = 0.9f;

	private Vector3 baseScale;

	public void OnPointerDown(PointerEventData eventData)
	{
		baseScale = transform.localScale;
		transform.localScale = baseScale * PUSH_SCALE;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		transform.localScale = baseScale;
	}
}
