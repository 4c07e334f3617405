using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// スワイプを受け取り、始点から終点までの移動量(始点 - 終点)を知らせる
/// </summary>
public class SwipeManager : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	private Action<Vector2> onSwipe;
	private Vector2 beginPosition;

	public void SetDelegate(Action<Vector2> action)
	{
		onSwipe = action;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		beginPosition = eventData.position;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (onSwipe != null) {
			onSwipe(beginPosition - eventData.position);
		}
	}
}
