using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// A working replacement for the ScrollSnapRect plug-in: a ScrollRect whose content snaps to pages.
// The callers name it without a namespace (they import UnityEngine.UI only).
public class ScrollSnapRect : ScrollRect
{
	public float smooth = 10f;				// how fast the content eases to its page
	public float pagerPerDistance = 0.2f;	// drag, in pages, that turns the page
	public Action<int, int> onBeginDrag;
	public Action<int, int> onFinishSnap;
	public Action<int, int> onInitialize;
	public bool isDragging { get; private set; }

	int pageX = 1, pageY = 1;
	int indexX, indexY;
	Vector2 dragStart;
	Vector2 pos;	// the eased position; kept here so that a snap ends even where the content cannot move
	bool snapping;

	public void SetStatus(int horizontalPage, int verticalPage = 0)
	{
		pageX = Mathf.Max(horizontalPage, 1);
		pageY = Mathf.Max(verticalPage, 1);
		indexX = Mathf.Clamp(indexX, 0, pageX - 1);
		indexY = Mathf.Clamp(indexY, 0, pageY - 1);
		if (onInitialize != null) onInitialize(indexX, indexY);
	}

	public int GetHorizontalIndex() { return indexX; }

	// eases the content to the page; onFinishSnap when it is there
	public void SetSnapRect(int x, int y)
	{
		SetIndex(x, y);
		StopMovement();
		snapping = true;
	}

	// puts the content on the page at once
	public void SetDefaultPosition(int x, int y)
	{
		SetIndex(x, y);
		snapping = false;
		pos = Target();
		normalizedPosition = pos;
	}

	void SetIndex(int x, int y)
	{
		indexX = Mathf.Clamp(x, 0, pageX - 1);
		indexY = Mathf.Clamp(y, 0, pageY - 1);
		pos = normalizedPosition;
	}

	// vertical 1 is the top page; an axis of one page stays where it is
	Vector2 Target()
	{
		return new Vector2(pageX > 1 ? (float)indexX / (pageX - 1) : pos.x, pageY > 1 ? 1f - (float)indexY / (pageY - 1) : pos.y);
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		isDragging = true;
		snapping = false;
		dragStart = normalizedPosition;
		if (onBeginDrag != null) onBeginDrag(indexX, indexY);
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		isDragging = false;
		Vector2 moved = normalizedPosition - dragStart;
		SetSnapRect(indexX + Turn(moved.x * (pageX - 1)), indexY - Turn(moved.y * (pageY - 1)));
	}

	int Turn(float pages)
	{
		int turn = Mathf.RoundToInt(pages);
		if (turn == 0 && Mathf.Abs(pages) >= pagerPerDistance) turn = pages > 0 ? 1 : -1;
		return turn;
	}

	void Update()
	{
		if (!snapping) return;
		Vector2 target = Target();
		pos = Vector2.Lerp(pos, target, smooth * Time.deltaTime);
		bool done = Vector2.Distance(pos, target) <= 0.001f;
		if (done) pos = target;
		normalizedPosition = pos;
		if (!done) return;
		snapping = false;
		if (onFinishSnap != null) onFinishSnap(indexX, indexY);
	}
}

namespace UnityEngine.UI.Extensions
{
	// LibraryConditionWindow imports this namespace (of the UI Extensions plug-in) and uses nothing from it: it only has to exist.
	static class NamespaceMarker { }
}
