// Stand-in for the Unity UI Extensions package (UnityEngine.UI.Extensions): scroll snaps, line renderer, radial slider and linked text keep their state and raise their events; no drawing.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// Both snap components accept only page indices below the child count of the sibling
	/// ScrollRect's content. TextPic finds its links by stripping tags and taking each visible
	/// character as half the font size wide. It then raises onHrefClick for the link whose span the
	/// click falls in.
	/// </summary>
	static class SnapPages
	{
		internal static int Count(Component snap)
		{
			ScrollRect scroll = snap.GetComponent<ScrollRect>();
			return scroll != null && scroll.content != null ? scroll.content.childCount : 0;
		}
	}

	public class ScrollSnap : MonoBehaviour
	{
		public delegate void PageSnapChange(int page);

		public event PageSnapChange onPageChange;

		int page;

		void ChangePage(int target)
		{
			if (target < 0 || target >= SnapPages.Count(this) || target == page)
				return;
			page = target;
			onPageChange?.Invoke(page);
		}

		public void NextScreen()
		{
			ChangePage(page + 1);
		}
	}

	public class HorizontalScrollSnap : MonoBehaviour
	{
		int _currentPage;

		public int CurrentPage
		{
			get { return _currentPage; }
		}

		public void GoToScreen(int screenIndex)
		{
			if (screenIndex >= 0 && screenIndex < SnapPages.Count(this))
				_currentPage = screenIndex;
		}
	}

	public class UILineRenderer : MaskableGraphic
	{
		[SerializeField] Vector2[] m_points = new Vector2[0];

		public Vector2[] Points
		{
			get { return m_points; }
			set
			{
				if (m_points == value)
					return;
				m_points = value;
				SetAllDirty();
			}
		}
	}

	public class RadialSlider : MonoBehaviour
	{
		[SerializeField] float m_value;

		public float Value
		{
			get { return m_value; }
			set
			{
				m_value = Mathf.Clamp01(value);
			}
		}

		public float Angle
		{
			get { return m_value * 360f; }
			set { Value = value / 360f; }
		}
	}

	public class TextPic : Text, IPointerClickHandler
	{
		[Serializable]
		public class HrefClickEvent : UnityEvent<string>
		{
		}

		static readonly Regex s_TagRegex = new Regex("<[^<>]+>");

		[SerializeField] HrefClickEvent m_OnHrefClick = new HrefClickEvent();

		public HrefClickEvent onHrefClick
		{
			get { return m_OnHrefClick; }
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			RectTransform rt = rectTransform;
			if (rt == null)
				return;
			Vector3 lp = rt.InverseTransformPoint(eventData.position);
			Rect r = rt.rect;
			if (lp.y < r.yMin || lp.y > r.yMax)
				return;
			List<(string href, int start, int end)> links = new List<(string href, int start, int end)>();
			int visible = 0;
			int last = 0;
			string href = null;
			int start = 0;
			foreach (Match m in s_TagRegex.Matches(text))
			{
				visible += m.Index - last;
				last = m.Index + m.Length;
				if (m.Value.StartsWith("<a href="))
				{
					href = m.Value.Substring(8, m.Value.Length - 9);
					start = visible;
				}
				else if (m.Value == "</a>" && href != null)
				{
					links.Add((href, start, visible));
					href = null;
				}
			}
			visible += text.Length - last;
			float w = fontSize * 0.5f;
			int column = (int)alignment % 3;
			float x0 = r.xMin + (r.width - visible * w) * column * 0.5f;
			foreach ((string href, int start, int end) link in links)
				if (lp.x >= x0 + link.start * w && lp.x <= x0 + link.end * w)
				{
					m_OnHrefClick.Invoke(link.href);
					return;
				}
		}
	}
}
