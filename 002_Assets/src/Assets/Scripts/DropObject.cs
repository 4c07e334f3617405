/*
 * Reports a drop on this object to a callback that only subclasses can set, passing this object
 * and the object the drag started from; the enter and exit hooks do nothing here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class DropObject : MonoBehaviour, IEventSystemHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
	private Action<GameObject, GameObject> dropCallback;

	// ドロップされた時に呼ばれる
	public virtual void OnDrop(PointerEventData pointerEventData)
	{
		// pointerDrag is the object that received the drag events, such as the DragObject source,
		// not its visual clone.
		GameObject obj = pointerEventData.pointerDrag;

		if (dropCallback != null) {
			dropCallback(this.gameObject, obj);
		}
	}

	// ドラッグ中のオブジェクトが入ったら呼ばれる
	public virtual void OnPointerEnter(PointerEventData pointerEventData)
	{
	}
	
	// ドラッグ中のオブジェクトが離れたら呼ばれる
	public virtual void OnPointerExit(PointerEventData pointerEventData)
	{
	}

	protected void SetCallback(Action<GameObject, GameObject> callback) {
		dropCallback = callback;
	}
}
