// Stand-in for the Unity UI Extensions package's stacked menus (UnityEngine.UI.Extensions): Menu<T> over the package's Menu base in src/, opened and closed on one stack as the package's menu manager does; built into the game's assembly beside that base.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI.Extensions
{
	static class MenuStack
	{
		internal static readonly List<Menu> menus = new List<Menu>();

		internal static void Push(Menu menu)
		{
			menus.Remove(menu);
			for (int i = menus.Count - 1; i >= 0 && menu.DisableMenusUnderneath; i--)
			{
				menus[i].gameObject.SetActive(false);
				if (menus[i].DisableMenusUnderneath)
					break;
			}
			menus.Add(menu);
		}

		internal static bool Pop(Menu menu)
		{
			if (menus.Count == 0 || menus[menus.Count - 1] != menu)
				return false;
			menus.RemoveAt(menus.Count - 1);
			if (menu.DestroyWhenClosed)
				Object.Destroy(menu.gameObject);
			else
				menu.gameObject.SetActive(false);
			for (int i = menus.Count - 1; i >= 0; i--)
			{
				menus[i].gameObject.SetActive(true);
				if (menus[i].DisableMenusUnderneath)
					break;
			}
			return true;
		}
	}

	public abstract class Menu<T> : Menu where T : Menu<T>
	{
		public static T Instance { get; private set; }

		protected virtual void Awake()
		{
			Instance = (T)this;
			// Unlike the package's Awake, which only sets Instance, this also stacks the menu.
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
			// With no instance this takes the first loaded T, where the package creates one from a
			// prefab.
			if (Instance == null)
				Instance = Engine.AllObjects().Select(g => g.GetComponent<T>()).FirstOrDefault(m => m != null);
			Instance.gameObject.SetActive(true);
			MenuStack.Push(Instance);
		}

		protected static void Close()
		{
			if (Instance == null || !MenuStack.Pop(Instance))
				Debug.LogErrorFormat("Trying to close menu {0} but it is not the open one", typeof(T));
		}

		public override void OnBackPressed()
		{
			Close();
		}
	}

	public abstract class SimpleMenu<T> : Menu<T> where T : SimpleMenu<T>
	{
	}

	public class AwesomeMenu : Menu<AwesomeMenu>
	{
		public Text Title;

		public static void Show(float awesomeness)
		{
			Open();
			Instance.Title.text = string.Format("This menu is {0:P} awesome", awesomeness);
		}
	}
}
