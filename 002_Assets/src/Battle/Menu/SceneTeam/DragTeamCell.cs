using System;
using UnityEngine;
using UnityEngine.EventSystems;

// 編成セルのドラッグ元とドロップ先 (データの無いセルはドラッグしない)
public class DragTeamCell : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
{
	private object data;
	private GameObject dragObj;		// 指に付いて動くセルの写し
	private Action<GameObject> dragStartCallback;
	private Action<GameObject> dragEndCallback;
	private Action<GameObject, GameObject> dropCallback;

	public void SetData(object data) { this.data = data; }
	public T GetData<T>() where T : class { return data as T; }
	public void SetDragStartCallback(Action<GameObject> callback) { dragStartCallback = callback; }
	public void SetDragEndCallback(Action<GameObject> callback) { dragEndCallback = callback; }
	public void SetDropCallback(Action<GameObject, GameObject> callback) { dropCallback = callback; }

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (data == null) {
			return;
		}
		dragObj = Instantiate(gameObject, transform.root);
		dragObj.AddComponent<CanvasGroup>().blocksRaycasts = false;	// ドロップ先に届くように
		OnDrag(eventData);
		if (dragStartCallback != null) {
			dragStartCallback(gameObject);
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		Vector3 pos;
		if (dragObj != null && RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform)dragObj.transform, eventData.position, eventData.pressEventCamera, out pos)) {
			dragObj.transform.position = pos;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (dragObj == null) {
			return;
		}
		Destroy(dragObj);
		if (dragEndCallback != null) {
			dragEndCallback(gameObject);
		}
	}

	public void OnDrop(PointerEventData eventData)
	{
		if (dropCallback != null && eventData.pointerDrag != null) {
			dropCallback(gameObject, eventData.pointerDrag);
		}
	}
}
