// Stand-in for Unity's UI controls (UnityEngine.UI) beyond the basic graphics and buttons: slider, scrollbar, scroll view, input field and horizontal layout keep their state and raise their events; no drawing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Slider clamps its value to its range and raises onValueChanged only on a change, mapping a
	/// press linearly across its rect. ScrollRect sizes and places its scrollbar in LateUpdate from
	/// the content's corners seen in the view's space. HorizontalLayoutGroup also works in
	/// LateUpdate, laying active children left to right with the set spacing.
	/// </summary>
	public class Slider : Selectable, IPointerDownHandler
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;

		public SliderEvent onValueChanged = new SliderEvent();

		public float value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		void Set(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v)
				return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}

		/// <summary>A press moves the value to the pressed point along the slider's width.</summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			RectTransform rt = (RectTransform)transform;
			Set(Mathf.Lerp(m_MinValue, m_MaxValue, (rt.InverseTransformPoint(eventData.position).x - rt.rect.xMin) / rt.rect.width));
		}
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;

		public float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}

		public float size
		{
			get { return m_Size; }
			set { m_Size = Mathf.Clamp01(value); }
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public RectTransform viewport;
		public Scrollbar verticalScrollbar;

		RectTransform viewRect
		{
			get { return viewport != null ? viewport : transform as RectTransform; }
		}

		void VerticalBounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize)
		{
			RectTransform view = viewRect;
			Rect r = view.rect;
			viewMin = r.yMin;
			viewSize = r.height;
			Vector3[] corners = new Vector3[4];
			content.GetWorldCorners(corners);
			float min = float.MaxValue;
			float max = float.MinValue;
			foreach (Vector3 c in corners)
			{
				float y = view.InverseTransformPoint(c).y;
				min = Mathf.Min(min, y);
				max = Mathf.Max(max, y);
			}
			contentMin = min;
			contentSize = max - min;
		}

		public float verticalNormalizedPosition
		{
			get
			{
				if (content == null || viewRect == null)
					return 0f;
				VerticalBounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize);
				if (contentSize <= viewSize)
					return viewMin > contentMin ? 1f : 0f;
				return (viewMin - contentMin) / (contentSize - viewSize);
			}
		}

		void LateUpdate()
		{
			if (content == null || viewRect == null || verticalScrollbar == null)
				return;
			VerticalBounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize);
			verticalScrollbar.size = contentSize > 0f ? Mathf.Clamp01(viewSize / contentSize) : 1f;
			verticalScrollbar.value = verticalNormalizedPosition;
		}
	}

	public class InputField : Selectable
	{
		public string text = "";
	}

	public class HorizontalLayoutGroup : UIBehaviour
	{
		public float spacing;

		void LateUpdate()
		{
			RectTransform rt = transform as RectTransform;
			if (rt == null)
				return;
			float x = rt.rect.xMin;
			foreach (Transform child in transform)
			{
				if (!(child is RectTransform c) || !c.gameObject.activeSelf)
					continue;
				float w = c.rect.width;
				c.localPosition = new Vector3(x + w * c.pivot.x, c.localPosition.y, c.localPosition.z);
				x += w + spacing;
			}
		}
	}
}
