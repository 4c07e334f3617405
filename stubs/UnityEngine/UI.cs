// Stand-in for Unity's UI (UnityEngine.UI, Canvas and its kin): holds values and fires events; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public sealed class Canvas : Behaviour { }

	public sealed class CanvasGroup : Behaviour
	{
		public bool blocksRaycasts { get; set; } = true;
	}

	public sealed class CanvasRenderer : Component
	{
		Color color = Color.white;
		public void SetColor(Color c) => color = c;
		public Color GetColor() => color;
		public void SetAlpha(float alpha) => color.a = alpha;
		public float GetAlpha() => color.a;
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public virtual Material material { get; set; }
		public RectTransform rectTransform => (RectTransform)transform;
		protected virtual void Awake()
		{
			if (GetComponent<CanvasRenderer>() == null) gameObject.AddComponent<CanvasRenderer>();
		}
	}

	public class Text : Graphic
	{
		string value = "";
		public virtual string text { get => value; set => this.value = value ?? ""; }
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public void SetNativeSize()
		{
			if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
		}
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color disabledColor { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78431f, 0.78431f, 0.78431f, 0.50196f) };
		public virtual bool IsInteractable() => interactable;
	}

	// A press (a touch, or the host's "tap") calls OnPointerClick.
	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		bool on;
		public bool isOn
		{
			get => on;
			set { if (on == value) return; on = value; onValueChanged.Invoke(on); }
		}
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		float min, max = 1f, current;
		public float minValue { get => min; set { min = value; this.value = current; } }
		public float maxValue { get => max; set { max = value; this.value = current; } }
		public float value
		{
			get => current;
			set { float v = Mathf.Clamp(value, min, max); if (v == current) return; current = v; onValueChanged.Invoke(v); }
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}

	// The content is a child of the scroll view, as in the scenes; the normalized position follows the content's position.
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		RectTransform contentValue;
		public RectTransform content
		{
			get
			{
				if (contentValue == null) contentValue = (RectTransform)(transform.Find("Content") ?? Engine.Child(gameObject, "Content").transform);
				return contentValue;
			}
			set => contentValue = value;
		}
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

		public Vector2 normalizedPosition
		{
			get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
			set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
		}
		public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
		public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }

		float Min(Rect r, int axis) => axis == 0 ? r.xMin : r.yMin;
		float Size(Rect r, int axis) => axis == 0 ? r.width : r.height;
		float ContentMin(int axis) => Min(content.rect, axis) + (axis == 0 ? content.localPosition.x : content.localPosition.y);
		float GetNormalized(int axis)
		{
			float hidden = Size(content.rect, axis) - Size(viewRect.rect, axis), viewMin = Min(viewRect.rect, axis);
			if (hidden <= 0f) return viewMin > ContentMin(axis) ? 1f : 0f;
			return (viewMin - ContentMin(axis)) / hidden;
		}
		void SetNormalized(float value, int axis)
		{
			float hidden = Size(content.rect, axis) - Size(viewRect.rect, axis);
			float shift = Min(viewRect.rect, axis) - value * hidden - ContentMin(axis);
			if (Mathf.Abs(shift) < 0.01f) return;
			content.anchoredPosition += axis == 0 ? new Vector2(shift, 0f) : new Vector2(0f, shift);
			onValueChanged.Invoke(normalizedPosition);
		}

		public void StopMovement() => velocity = Vector2.zero;
		public virtual void OnBeginDrag(PointerEventData eventData) => StopMovement();
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!IsActive()) return;
			content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f);
			onValueChanged.Invoke(normalizedPosition);
		}
		public virtual void OnEndDrag(PointerEventData eventData) { }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
		public int constraintCount { get; set; } = 2;
	}

	public class HorizontalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class LayoutElement : UIBehaviour
	{
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
	}
}
