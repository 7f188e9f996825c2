// Stand-in for the Unity engine's player loop: lifecycle messages, fixed steps, coroutines,
// Invoke, destruction and scene loading, driven by the host (the example or a test).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal object waitFor;
		internal float resumeAt;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;

		public WaitForSecondsRealtime(float time)
		{
			until = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < until; }
		}
	}

	/// <summary>The engine's loop, run by the host one frame at a time.</summary>
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		/// <summary>The scene table: what each scene holds, built by the host.</summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly List<string> BuildOrder = new List<string>();
		/// <summary>Exceptions thrown by the game's messages; the frame goes on, as in Unity.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		/// <summary>Called once each fixed step after FixedUpdate (the physics step).</summary>
		public static event Action PhysicsStep;
		/// <summary>Called for each behaviour with an OnGUI message, each frame.</summary>
		public static event Action<MonoBehaviour> GuiFrame;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly List<GameObject> deferred = new List<GameObject>();
		static int deferDepth;
		static float fixedAccumulator;
		static string pendingScene;
		static AsyncOperation pendingOperation;
		static int pendingFrame;
		static bool pendingAdditive;
		static bool inFrame;
		internal static string sceneName = "";

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
			public float repeat;
		}

		public static string ActiveScene
		{
			get { return sceneName; }
		}

		internal static void Register(GameObject go)
		{
			if (deferDepth > 0)
				deferred.Add(go);
			objects.Add(go);
		}

		/// <summary>Every object of the scene, active or not.</summary>
		public static IEnumerable<GameObject> AllObjects()
		{
			return SceneObjects();
		}

		/// <summary>Sends a message to every running behaviour (e.g. OnApplicationQuit).</summary>
		public static void Broadcast(string message)
		{
			Call(message);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return objects.Where(g => !g.destroyed && !g.isAsset).ToArray();
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type == typeof(GameObject))
					yield return go;
				foreach (Component c in go.components.ToArray())
					if (type.IsInstanceOfType(c) && !c.destroyed && (!(c is Behaviour b) || b.enabled))
						yield return c;
			}
		}

		/// <summary>Marks an object built by the host as an asset (a prefab): it takes no part in the loop.</summary>
		public static T Asset<T>(T obj) where T : Object
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null)
			{
				foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
				{
					t.gameObject.isAsset = true;
					objects.Remove(t.gameObject);
					deferred.Remove(t.gameObject);
					foreach (Component c in t.gameObject.components.ToArray())
						FillDefaults(c, true);
				}
			}
			return obj;
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				if (deferDepth == 0)
					RefreshBehaviour(mb);
			}
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.gameObject.activeInHierarchy && !mb.gameObject.isAsset;
		}

		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			if (deferDepth > 0 && deferred.Contains(mb.gameObject))
				return;
			bool runs = Runs(mb);
			if (runs && !mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake", null);
				runs = Runs(mb);
			}
			if (runs && mb._enabled && !mb.onEnabled && !mb.destroyed)
			{
				mb.onEnabled = true;
				Send(mb, "OnEnable", null);
			}
			else if ((!runs || !mb._enabled) && mb.onEnabled)
			{
				mb.onEnabled = false;
				Send(mb, "OnDisable", null);
			}
			if (!mb.gameObject.activeInHierarchy)
				StopCoroutines(mb, c => true);
		}

		internal static void RefreshActive(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb)
					RefreshBehaviour(mb);
			foreach (Transform child in go.transform.children.ToArray())
				RefreshActive(child.gameObject);
		}

		static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			methods[(type, name)] = m;
			return m;
		}

		internal static bool Has(MonoBehaviour mb, string name)
		{
			return Method(mb.GetType(), name) != null;
		}

		/// <summary>Calls a message on a behaviour; an IEnumerator result is returned (Start runs it as a coroutine).</summary>
		public static object Send(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Method(mb.GetType(), name);
			if (m == null)
				return null;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new object[] { arg };
				if (ps.Length > 1)
					args = ps.Select((p, i) => i == 0 ? arg : p.DefaultValue).ToArray();
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
				return null;
			}
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogException(e);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { routine = routine, owner = owner, methodName = methodName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToArray())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		static void Step(Coroutine c)
		{
			c.waitFor = null;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Report(e);
				more = false;
			}
			if (!more || c.done)
			{
				c.done = true;
				coroutines.Remove(c);
				return;
			}
			object y = c.routine.Current;
			if (y is WaitForSeconds w)
				c.resumeAt = Time.time + w.seconds;
			else if (y is IEnumerator e && !(y is CustomYieldInstruction))
				y = StartCoroutine(c.owner, e, null);
			c.waitFor = y ?? new object();
		}

		static bool Ready(Coroutine c, string phase)
		{
			object w = c.waitFor;
			switch (w)
			{
				case WaitForSeconds _:
					return phase == "update" && Time.time >= c.resumeAt - 1e-5f;
				case WaitForEndOfFrame _:
					return phase == "end";
				case WaitForFixedUpdate _:
					return phase == "fixed";
				case Coroutine other:
					return phase == "update" && other.done;
				case CustomYieldInstruction cy:
					return phase == "update" && !cy.keepWaiting;
				case AsyncOperation op:
					return phase == "update" && op.isDone;
				case WWW www:
					if (phase == "update")
						www.WaitDone();
					return phase == "update" && www.isDone;
				default:
					return phase == "update";
			}
		}

		static void RunCoroutines(string phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.waitFor != null && Ready(c, phase) && !c.owner.destroyed)
					Step(c);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.OrderBy(i => i.at).ToArray())
			{
				if (Time.time < i.at - 1e-5f || !invokes.Contains(i))
					continue;
				if (i.owner.destroyed)
				{
					invokes.Remove(i);
					continue;
				}
				if (i.repeat > 0f)
					i.at += i.repeat;
				else
					invokes.Remove(i);
				if (i.owner.gameObject.activeInHierarchy)
					Send(i.owner, i.method, null);
			}
		}

		static void Call(string message, Func<MonoBehaviour, bool> filter = null)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (Runs(mb) && mb._enabled && (filter == null || filter(mb)))
					Send(mb, message, null);
		}

		/// <summary>Runs one frame of 1/60 s of game time.</summary>
		public static void Frame()
		{
			Time.Advance(FrameTime);
			inFrame = true;
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (Runs(mb) && mb._enabled && mb.awoken && !mb.started)
				{
					mb.started = true;
					object r = Send(mb, "Start", null);
					if (r is IEnumerator e)
						StartCoroutine(mb, e, "Start");
				}
			}
			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Time.fixedTime += Time.fixedDeltaTime;
				Call("FixedUpdate", mb => mb.started);
				PhysicsStep?.Invoke();
				RunCoroutines("fixed");
				Time.inFixedStep = false;
			}
			Call("Update", mb => mb.started);
			RunInvokes();
			RunCoroutines("update");
			Call("LateUpdate", mb => mb.started);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (Runs(mb) && mb._enabled && Has(mb, "OnGUI"))
				{
					GuiFrame?.Invoke(mb);
					Send(mb, "OnGUI", null);
				}
			RunCoroutines("end");
			foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
				if (Time.time >= d.Value - 1e-5f)
				{
					toDestroy.Remove(d);
					DestroyNow(d.Key);
				}
			if (pendingScene != null && (pendingOperation == null || (pendingOperation.allowSceneActivation && Time.frameCount > pendingFrame)))
				LoadNow();
			Input.EndFrame();
			inFrame = false;
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		/// <summary>Runs frames until the given seconds of real (unscaled) time have passed.</summary>
		public static void Wait(float seconds)
		{
			Frames(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4)));
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj is null)
				return;
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c);
				go.destroyed = true;
				go.transform._parent?.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses
				// to destroy a Transform component and logs an error instead.
				if (c is Transform)
					DestroyNow(c.gameObject);
				else
					DestroyComponent(c);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.onEnabled)
				{
					mb.onEnabled = false;
					Send(mb, "OnDisable", null);
				}
				if (mb.awoken)
					Send(mb, "OnDestroy", null);
				behaviours.Remove(mb);
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
			}
			c.destroyed = true;
			if (!(c is Transform))
				c.gameObject.components.Remove(c);
		}

		/// <summary>Builds objects with their Awake held back until all of them are built, as a scene or a prefab loads.</summary>
		public static void Build(Action build, bool fill = true)
		{
			int from = objects.Count;
			deferDepth++;
			try
			{
				build();
			}
			finally
			{
				deferDepth--;
			}
			List<GameObject> made = deferred.ToList();
			if (deferDepth == 0)
				deferred.Clear();
			if (fill)
				foreach (GameObject go in made.Where(g => !g.destroyed && !g.isAsset))
					foreach (Component c in go.components.ToArray())
						FillDefaults(c, true);
			if (deferDepth == 0)
				foreach (GameObject go in made.Where(g => !g.destroyed && !g.isAsset && g.transform.parent == null))
					RefreshActive(go);
		}

		internal static void LoadScene(string name, AsyncOperation op, bool additive = false)
		{
			// An unknown scene name throws here, whereas Unity's SceneManager.LoadScene logs an
			// error and loads nothing.
			if (!Scenes.ContainsKey(name))
				throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			pendingScene = name;
			pendingOperation = op;
			pendingAdditive = additive;
			pendingFrame = Time.frameCount + (inFrame ? 0 : 1);
		}

		/// <summary>Loads a scene at once (the host's start).</summary>
		public static void LoadNow(string name)
		{
			LoadScene(name, null);
			LoadNow();
		}

		static void LoadNow()
		{
			string name = pendingScene;
			AsyncOperation op = pendingOperation;
			bool additive = pendingAdditive;
			pendingScene = null;
			pendingOperation = null;
			pendingAdditive = false;
			if (!additive)
			{
				foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null && !g.persistent).ToArray())
					DestroyNow(go);
				sceneName = name;
				Time.timeSinceLevelLoadStart = Time.time;
			}
			Build(Scenes[name]);
			if (op != null)
				op.isDone = true;
			// An additive load returns before any loaded notice is sent, while Unity raises
			// SceneManager.sceneLoaded for additive loads as well.
			if (additive)
				return;
			SceneManagement.SceneManager.Loaded(name);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (Runs(mb) && Has(mb, "OnLevelWasLoaded"))
					Send(mb, "OnLevelWasLoaded", BuildOrder.IndexOf(name));
		}

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
		{
			if (original is null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// Anything that is neither a GameObject nor a component is copied with a shallow
				// MemberwiseClone, so its arrays, lists and referenced objects stay shared with
				// the original and its unserialized fields are copied too; Unity's Instantiate
				// gives the copy its own serialized data.
				Object copy = (Object)typeof(Object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = null;
			Build(() =>
			{
				clone = CloneTree(source, map);
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform))
						CopyFields(c, (Component)pair.Value, map);
				clone.name = source.name + "(Clone)";
				if (parent != null)
					clone.transform.SetParent(parent, worldPositionStays);
				if (position.HasValue)
					clone.transform.position = position.Value;
				if (rotation.HasValue)
					clone.transform.rotation = rotation.Value;
			}, false);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go._activeSelf = source._activeSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			if (source.transform is RectTransform rt)
			{
				go.ReplaceTransform(new RectTransform());
				RectTransform crt = (RectTransform)go.transform;
				crt.anchorMin = rt.anchorMin;
				crt.anchorMax = rt.anchorMax;
				crt.pivot = rt.pivot;
				crt.sizeDelta = rt.sizeDelta;
			}
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
				if (c is Behaviour b)
					((Behaviour)copy)._enabled = b._enabled;
				ComponentAdded(copy);
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform._parent = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type, bool all)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (all)
					{
						yield return f;
						continue;
					}
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
						yield return f;
				}
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			bool all = IsEngineType(from.GetType());
			foreach (FieldInfo f in SerializedFields(from.GetType(), all))
			{
				if (f.IsInitOnly && !all)
					continue;
				f.SetValue(to, CopyValue(f.GetValue(from), map, all));
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool shallow)
		{
			switch (v)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object m) ? m : o;
				case string _:
					return v;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++)
						na.SetValue(CopyValue(a.GetValue(i), map, false), i);
					return na;
				case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					IList nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (object x in l)
						nl.Add(CopyValue(x, map, false));
					return nl;
			}
			Type t = v.GetType();
			// A serializable class from the engine's own assembly comes back as a new blank
			// instance, so its contents never reach the clone, whereas Unity's Instantiate copies
			// such serialized data.
			if (IsEngineType(t) && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false))
				return Activator.CreateInstance(t, true);
			if (t.IsPrimitive || t.IsEnum || shallow || !t.IsDefined(typeof(SerializableAttribute), false) || t.IsGenericType)
				return v;
			object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				f.SetValue(copy, CopyValue(f.GetValue(v), map, false));
			return copy;
		}

		/// <summary>
		/// Gives unset serialized fields the values Unity's serialization gives them: "" for strings,
		/// empty arrays and lists, new serializable classes; with placeholders, a blank engine object
		/// for an unset reference to an engine type (missing art or a scene object not built).
		/// </summary>
		internal static void FillDefaults(Component c, bool placeholders)
		{
			if (IsEngineType(c.GetType()))
				return;
			Fill(c, c.GetType(), placeholders ? c.gameObject : null, 0);
		}

		static void Fill(object target, Type type, GameObject owner, int depth)
		{
			// Filling stops below depth 4 here, while Unity's serializer goes down to ten levels
			// of nested serializable classes.
			if (depth > 4)
				return;
			foreach (FieldInfo f in SerializedFields(type, false).ToArray())
			{
				if (f.GetValue(target) != null)
				{
					// Null entries of an array of engine objects get placeholders named by the
					// field name plus the index, where Unity keeps them null.
					if (owner != null && f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						Array a = (Array)f.GetValue(target);
						for (int i = 0; i < a.Length; i++)
							if (a.GetValue(i) == null)
								a.SetValue(Placeholder(f.FieldType.GetElementType(), f.Name + i, owner), i);
					}
					continue;
				}
				Type ft = f.FieldType;
				object v = null;
				if (ft == typeof(string))
					v = "";
				else if (ft.IsArray)
					v = Array.CreateInstance(ft.GetElementType(), 0);
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					v = Activator.CreateInstance(ft);
				else if (typeof(Object).IsAssignableFrom(ft))
					v = owner != null ? Placeholder(ft, f.Name, owner) : null;
				else if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsAbstract && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				{
					v = Activator.CreateInstance(ft, true);
					Fill(v, ft, owner, depth + 1);
				}
				if (v != null)
					f.SetValue(target, v);
			}
		}

		/// <summary>
		/// A GameObject or component type becomes a new child GameObject under the owner, with a
		/// RectTransform for RectTransform or UI types, and is marked as an asset when the owner is
		/// one; other engine types become blank instances, and non-engine, abstract or base types
		/// give null.
		/// </summary>
		internal static Object Placeholder(Type type, string name, GameObject owner)
		{
			if (!IsEngineType(type) || type.IsAbstract || type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour))
				return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name, type == typeof(RectTransform) || (type.Namespace ?? "").StartsWith("UnityEngine.UI") ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
				go.transform.SetParent(owner.transform, false);
				if (owner.isAsset)
					Asset(go);
				if (type == typeof(GameObject))
					return go;
				if (typeof(Transform).IsAssignableFrom(type))
					return go.transform;
				return go.AddComponent(type);
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}
