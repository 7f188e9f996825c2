// Stand-in for the Unity UI Extensions package (UnityEngine.UI.Extensions): stacked menus, scroll snaps, line renderer, radial slider and linked text keep their state and raise their events; no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	static class MenuStack
	{
		internal static readonly List<MonoBehaviour> menus = new List<MonoBehaviour>();

		internal static void Push(MonoBehaviour menu)
		{
			menus.Remove(menu);
			if (menus.Count > 0 && menus[menus.Count - 1] != null)
				menus[menus.Count - 1].gameObject.SetActive(false);
			menus.Add(menu);
		}

		internal static bool Pop(MonoBehaviour menu)
		{
			if (menus.Count == 0 || menus[menus.Count - 1] != menu)
				return false;
			menus.RemoveAt(menus.Count - 1);
			menu.gameObject.SetActive(false);
			if (menus.Count > 0 && menus[menus.Count - 1] != null)
				menus[menus.Count - 1].gameObject.SetActive(true);
			return true;
		}
	}

	public abstract class Menu<T> : MonoBehaviour where T : Menu<T>
	{
		public static T Instance { get; private set; }

		protected virtual void Awake()
		{
			Instance = (T)this;
			if (!MenuStack.menus.Contains(this))
				MenuStack.menus.Add(this);
		}

		protected virtual void OnDestroy()
		{
			MenuStack.menus.Remove(this);
			if (Instance == this)
				Instance = null;
		}

		protected static void Open()
		{
			if (Instance == null)
			{
				T menu = Engine.AllObjects().Select(g => g.GetComponent<T>()).FirstOrDefault(m => m != null);
				if (menu == null)
					menu = new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
				Instance = menu;
			}
			Instance.gameObject.SetActive(true);
			MenuStack.Push(Instance);
		}

		protected static void Close()
		{
			if (Instance == null || !MenuStack.Pop(Instance))
				Debug.LogErrorFormat("Trying to close menu {0} but it is not the open one", typeof(T));
		}

		public virtual void OnBackPressed()
		{
			Close();
		}
	}

	public abstract class SimpleMenu<T> : Menu<T> where T : SimpleMenu<T>
	{
	}

	public class AwesomeMenu : Menu<AwesomeMenu>
	{
		public Image Background;
		public Text Title;

		protected override void Awake()
		{
			base.Awake();
			if (Background == null)
				Background = GetComponent<Image>() != null ? GetComponent<Image>() : gameObject.AddComponent<Image>();
			if (Title == null)
			{
				GameObject title = new GameObject("Title", typeof(RectTransform));
				title.transform.SetParent(transform, false);
				Title = title.AddComponent<Text>();
			}
		}

		public static void Show(float awesomeness)
		{
			Open();
			float a = Mathf.Clamp01(awesomeness);
			Instance.Background.color = new Color32((byte)(129 * a), (byte)(197 * a), (byte)(34 * a), 255);
			Instance.Title.text = string.Format("This menu is {0:P} awesome", awesomeness);
		}
	}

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
				Image image = GetComponent<Image>();
				if (image != null)
					image.fillAmount = m_value;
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
