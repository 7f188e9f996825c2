// Stand-in for Unity's UI (UnityEngine.UI, .EventSystems, .Events) and scene management
// (UnityEngine.SceneManagement): the controls keep their state and raise their events; no drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	/// <summary>
	/// The UnityEvent types copy their listener list before invoking, so listeners added or removed
	/// during an invoke take effect on the next one. Button raises onClick only when it is
	/// interactable and active. SceneManager hands loads to Engine and reports them through
	/// sceneLoaded.
	/// </summary>
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToArray())
				a();
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			listeners.Remove(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in listeners.ToArray())
				a(arg0);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2>
	{
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public class UIBehaviour : MonoBehaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public GameObject pointerPress;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}
}

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public void SetAllDirty()
		{
		}
	}

	public class MaskableGraphic : Graphic
	{
	}

	public enum TextAnchor { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public TextAnchor alignment;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			if (interactable && isActiveAndEnabled)
				onClick.Invoke();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal string _name;
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static void Loaded(string name)
		{
			sceneLoaded?.Invoke(new Scene { _name = name }, LoadSceneMode.Single);
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene { _name = name == Engine.sceneName ? name : null };
		}

		public static bool SetActiveScene(Scene scene)
		{
			return scene._name == Engine.sceneName;
		}

		/// <summary>
		/// The mode is ignored here, unlike Unity, where Additive keeps the scenes already loaded.
		/// </summary>
		public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Engine.LoadScene(name, null);
		}

		public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Engine.LoadScene(Engine.BuildOrder[index], null);
		}

		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.LoadScene(name, op, mode == LoadSceneMode.Additive);
			return op;
		}
	}
}
