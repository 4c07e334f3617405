/*
 * Lets a UI element be dragged out as a copy while still letting an enclosing scroll view scroll.
 * Pointer events go to the scroll view first, if one is set. Once the pointer has moved far enough
 * vertically from where the drag began, a clone of the element is made under the canvas panel and
 * follows the pointer, and the source image is dimmed. Ending the drag destroys the clone,
 * restores the source image and runs the end callback. Start must have run before the first drag,
 * because the clone is parented to the transform it finds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;

public class DragObject : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Threshold in unscaled units; OnDrag multiplies it by screenRateBase, so 30 with a rate of 2
	/// needs 60 pixels of vertical movement.
	/// </summary>
	private float dragStartSub = 30.0f;

	// ドラッグ開始判定感度
	public float DragStartSub {
		get { return dragStartSub; }
		set { dragStartSub = value; }
	}

	private Transform canvasTran;

	// ドラッグ用オブジェクト
	protected GameObject draggingObject;

	/// <summary>
	/// Null unless a subclass sets it. When set, begin and end events are always passed on to it,
	/// and drag events only until a clone exists, so the list stops scrolling once an item is
	/// picked up.
	/// </summary>
	protected ScrollRect scrollRect;
	private Vector2 dragStartPos;
	private bool isDrag = false;

	/// <summary>
	/// Scale applied to the source image's sizeDelta when sizing the clone's image.
	/// </summary>
	protected float sizeRate = 1.0f;

	// ドラッグ開始処理（ドラッグ開始が確定した際に行われる）
	private Action<GameObject> dragStartCallback;
	// ドラッグ終了処理（何も起こらなくてもカードを握っている場合も含む）
	private Action<GameObject> dragEndCallback;

	/// <summary>
	/// Half the difference between the real screen size and the GlobalData screen size along one
	/// axis, subtracted from pointer positions. For example, a screen width of 1280 and a
	/// screenWidth of 1136 give x = 72.
	/// </summary>
	private Vector2 screenSub = Vector2.zero;
	/// <summary>
	/// Picks which of two formulas in OnDrag turns a pointer position into the clone's anchored
	/// position.
	/// </summary>
	private bool isOldDragProcess = false;

	private object dataObj;

	//--------------------------------------------------------------

	public void SetData(System.Object obj)
	{
		dataObj = obj;
	}

	/// <summary>
	/// Returns null when nothing is stored or when the stored object is not a T.
	/// </summary>
	public T GetData<T>() where T : class
	{
		if (dataObj is T)
			return dataObj as T;

		return null;
	}

	private void Awake()
	{
		bool isNeo = true;
		// Dragging is enabled by default; SetDrag can turn it off.
		isDrag = true;

		GlobalData gd = GlobalData.Get();
		if (gd.screenRateKind == GlobalData.ScreenRateKind.Width) {
			screenSub = new Vector2((Screen.width - gd.screenWidth) * 0.5f, 0.0f);
		}
		else if (gd.screenRateKind == GlobalData.ScreenRateKind.Height) {
			screenSub = new Vector2(0.0f, (Screen.height - gd.screenHeight) * 0.5f);
		}

		// Because isNeo is true, this flag simply copies gd.isIOS7.
		isOldDragProcess = (gd.isIOS7 == isNeo);
	}

	// Use this for initialization
	protected virtual void Start()
	{
		canvasTran = GameObject.Find("Canvas/Panel").transform;
	}

	protected virtual bool IsDraggable()
	{
		return true;
	}

	// ドラッグ開始
	public virtual void OnBeginDrag(PointerEventData pointerEventData)
	{
		if (!IsDraggable())
			return;
		
		if (scrollRect != null) {
			scrollRect.OnBeginDrag(pointerEventData);
		}

		// The start is recorded only while dragging is enabled, and it is measured against in
		// OnDrag.
		if (isDrag == true) {
			dragStartPos = pointerEventData.position;
		}
	}

	// ドラッグ中
	public virtual void OnDrag(PointerEventData pointerEventData)
	{
		if (!IsDraggable())
			return;
		
		if (draggingObject == null && scrollRect != null) {
			scrollRect.OnDrag(pointerEventData);
		}

		if (isDrag == true) {
			if (draggingObject == null) {
				float sub = DragStartSub * GlobalData.Get().screenRateBase;

				// Only vertical distance counts, so sideways movement keeps scrolling. With a
				// threshold of 60, moving from y = 100 to y = 165 (65 units) creates the clone.
				if (Mathf.Abs(pointerEventData.position.y - dragStartPos.y) >= sub) {
					CreateDragObject();
					// The first formula divides the whole position by screenRate. The second
					// removes screenSub and then divides by screenRateBase: x = 400, screenSub.x =
					// 72 and a rate of 2 give 164.
					if (isOldDragProcess == true)
						(draggingObject.transform as RectTransform).anchoredPosition = pointerEventData.position / GlobalData.Get().screenRate;
					else
						(draggingObject.transform as RectTransform).anchoredPosition = new Vector2((pointerEventData.position.x - screenSub.x) / GlobalData.Get().screenRateBase, (pointerEventData.position.y - screenSub.y) / GlobalData.Get().screenRateBase);

					// Fires once per drag, right after the clone is created.
					if (dragStartCallback != null) {
						dragStartCallback(this.gameObject);
					}
				}
			}
			else {
				// 実体を移動させる
				if (isOldDragProcess == true)
					(draggingObject.transform as RectTransform).anchoredPosition = pointerEventData.position / GlobalData.Get().screenRate;
				else
					(draggingObject.transform as RectTransform).anchoredPosition = new Vector2((pointerEventData.position.x - screenSub.x) / GlobalData.Get().screenRateBase, (pointerEventData.position.y - screenSub.y) / GlobalData.Get().screenRateBase);
			}
		}
	}

	// ドラッグ終了
	public virtual void OnEndDrag(PointerEventData pointerEventData)
	{
		if (!IsDraggable())
			return;

		if (scrollRect != null) {
			scrollRect.OnEndDrag(pointerEventData);
		}

		if (isDrag == true) {
			// 見た目のために表示してたドラッグオブジェクトを削除する
			Image mI = this.gameObject.GetComponent<Image>();
			if( mI == null ) mI = this.gameObject.GetComponentInChildren<Image>();
			// Resets the source to opaque white and makes it hit-testable again, undoing the
			// dimming done in CreateDragObject. This also runs when the threshold was never
			// reached.
			mI.color = Vector4.one;
			mI.raycastTarget = true;

			Destroy(draggingObject);
			// Clearing the field makes the next drag test the threshold again.
			draggingObject = null;

			if (dragEndCallback != null) {
				dragEndCallback(this.gameObject);
			}
		}
	}

	// ドラッグ用のオブジェクトを作る
	private void CreateDragObject()
	{
		// GetDragObject returns a clone with its drag and drop components removed. Its "(Clone)"
		// suffix is replaced by the prefix.
		draggingObject = GetDragObject();
		draggingObject.name = GetPrefixName() + draggingObject.name.Replace("(Clone)", string.Empty);
		draggingObject.transform.SetParent(canvasTran);
		// Setting it as the last sibling draws the clone above the panel's other children.
		draggingObject.transform.SetAsLastSibling();
		draggingObject.transform.localScale = Vector3.one;

		CanvasGroup canvasGroup = draggingObject.AddComponent<CanvasGroup>();
		// ドラッグ中のオブジェクトが下にあるオブジェクトへのレイキャストを遮らないようにする
		canvasGroup.blocksRaycasts = false;

		Image dragImage = draggingObject.GetComponent<Image>();
		if( dragImage == null ) dragImage = draggingObject.GetComponentInChildren<Image>();
		Image dstImage = this.gameObject.GetComponent<Image>();
		if( dstImage == null ) dstImage = this.gameObject.GetComponentInChildren<Image>();
		// The clone takes the source's sprite, colour and material, with its size scaled by
		// sizeRate. The source is then greyed to 0.6 and stops receiving raycasts, so drops reach
		// the objects under the pointer.
		dragImage.sprite = dstImage.sprite;
		dragImage.rectTransform.sizeDelta = dstImage.rectTransform.sizeDelta * sizeRate;
		dragImage.color = dstImage.color;
		dragImage.material = dstImage.material;
		dstImage.color = Vector4.one * 0.6f;
		dstImage.raycastTarget = false;
	}

	protected virtual GameObject GetDragObject()
	{
		// Removing the copied DragObject and DropObject keeps the clone from reacting to drag or
		// drop events itself.
		GameObject obj = Instantiate<GameObject>(this.gameObject);

        DragObject drag = obj.GetComponent<DragObject>();
        if (drag != null)
			Destroy(drag);

        DropObject drop = obj.GetComponent<DropObject>();
		if (drop != null)
			Destroy(drop);

        return obj;
    }

	// ドラッグ中につける名前
	protected string GetPrefixName()
	{
		return "Drag";
	}

	public void SetStartCallback(Action<GameObject> callback)
	{
		dragStartCallback = callback;
	}

	public void SetEndCallback(Action<GameObject> callback)
	{
		dragEndCallback = callback;
	}

	/// <summary>
	/// Turning this off stops threshold checks, clone movement and the end-of-drag restore, but
	/// events are still passed on to the scroll view.
	/// </summary>
	public void SetDrag(bool flag) {
		isDrag = flag;
	}

	public bool IsDrag() {
		return isDrag;
	}

	public void SetRaycastTarget(bool flag) {
		Image mI = this.GetComponent<Image>();
		if( mI == null ) mI = this.GetComponentInChildren<Image>();
		mI.raycastTarget = flag;
	}
}
