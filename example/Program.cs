// The host: what the Unity player would do. It loads the scenes of the table in Scenes, runs
// frames and takes typed commands, one a line on standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main()
	{
		// Run takes any TextReader, so a file or a string can drive the game in place of the
		// console.
		Run(Console.In);
	}

	/// <summary>Starts the game in IntroScene and runs the typed commands read from input.</summary>
	public static void Run(TextReader input)
	{
		// Scenes must be registered before loading; a repeated Register returns early. One frame
		// then runs so IntroScene's components start before the first command.
		Scenes.Register();
		Engine.LoadNow("IntroScene");
		Engine.Frame();
		string line;
		// The loop ends at end of input, on a quit command, or when the game has asked to quit;
		// that last check comes before each read.
		while (!Application.quitRequested && (line = input.ReadLine()) != null)
		{
			// The split keeps at most two parts: the command and the untouched rest. For example,
			// "click Wheel 10 20" gives "click" and "Wheel 10 20". Blank lines and lines starting
			// with # are skipped.
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			string arg = words.Length > 1 ? words[1].Trim() : null;
			try
			{
				if (!Run(words[0], arg))
					break;
			}
			catch (Exception e)
			{
				// A failing command only prints an error, and reading continues. The inner
				// exception is shown because handlers called through MethodInfo.Invoke throw a
				// TargetInvocationException that wraps their own.
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
		// This shutdown runs however the loop ended, including on quit or end of input.
		Engine.Broadcast("OnApplicationQuit");
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Returns false only for quit. Most commands advance one frame so their effect is visible
	/// before the next command. hold and release do not advance a frame, so they can be combined
	/// with frames or wait.
	/// </summary>
	static bool Run(string command, string arg)
	{
		switch (command)
		{
			case "tap":
				Tap(arg);
				Engine.Frame();
				break;
			case "key":
				// The key is down for exactly one frame and up again in the next.
				Input.Press(Key(arg));
				Engine.Frame();
				Input.Release(Key(arg));
				Engine.Frame();
				break;
			case "hold":
				Input.Press(Key(arg));
				break;
			case "release":
				Input.Release(Key(arg));
				break;
			case "frames":
				Engine.Frames(int.Parse(arg));
				break;
			case "wait":
				// The invariant culture makes "0.5" parse as a half on any system locale.
				Engine.Wait(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "answer":
				Prime31.EtceteraAndroid.Answer(arg);
				Engine.Frame();
				break;
			case "click":
				Click(arg);
				Engine.Frame();
				break;
			case "tilt":
				Input.acceleration.x = float.Parse(arg, CultureInfo.InvariantCulture);
				Engine.Frame();
				break;
			case "press":
			case "drag":
			case "lift":
				Pointer(command, arg);
				Engine.Frame();
				break;
			case "gui":
				GUI.Press(arg);
				Engine.Frame();
				break;
			case "load":
				// Only these scenes can be loaded directly; every other scene is reached through
				// the game's own flow.
				if (!new[] { "DebugMenu", "SceneScripts", "UIExtensions" }.Contains(arg))
					throw new ArgumentException("not a scene to load: " + arg);
				Engine.LoadNow(arg);
				Engine.Frame();
				break;
			case "notify":
				// The argument must be a JSON object; System.Text.Json gives its values as
				// JsonElement, not as plain strings or numbers.
				Prime31.GoogleCloudMessagingManager.Deliver(JsonSerializer.Deserialize<Dictionary<string, object>>(arg));
				Engine.Frame();
				break;
			case "show":
				if (arg == null)
					Show();
				else
					Show(arg);
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("error: unknown command " + command);
				break;
		}
		return true;
	}

	static KeyCode Key(string name)
	{
		// Parsing ignores case, so "escape" and "Escape" give the same KeyCode.
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	/// <summary>
	/// The argument has the form "Type.Method [value]" and calls the handler directly, as a
	/// button's onClick would. Splitting at the last dot lets a namespaced type name through:
	/// "MenuLogic.BackToIntro" gives type MenuLogic and method BackToIntro.
	/// </summary>
	static void Tap(string arg)
	{
		string[] parts = arg.Split(' ', 2);
		int dot = parts[0].LastIndexOf('.');
		string typeName = parts[0].Substring(0, dot), methodName = parts[0].Substring(dot + 1);
		// Assembly.GetType needs the full type name; the game's assembly is searched before the
		// engine's.
		Type type = new[] { typeof(IntroSceneScript).Assembly, typeof(GameObject).Assembly }.Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
		if (type == null)
			throw new ArgumentException("no type " + typeName);
		// Only the first active object of that type is used, so with several instances the choice
		// follows FindObjectOfType.
		UnityEngine.Object target = UnityEngine.Object.FindObjectOfType(type);
		if (target == null)
			throw new ArgumentException("no active " + typeName);
		string value = parts.Length > 1 ? parts[1] : null;
		// IsSpecialName leaves out property accessors such as set_X. A value requires exactly one
		// parameter of a type ButtonArgument accepts; without a value, only a method with no
		// parameters matches.
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == methodName && !m.IsSpecialName && m.GetParameters().Length == (value == null ? 0 : 1) && (value == null || ButtonArgument(m.GetParameters()[0].ParameterType)));
		if (method == null)
			throw new ArgumentException("no handler " + arg);
		object[] args = value == null ? null : new[] { Convert(value, method.GetParameters()[0].ParameterType) };
		method.Invoke(target, args);
	}

	/// <summary>
	/// "Name" clicks at the object's own position, and "Name X Y" clicks at X Y. Any other number
	/// of words is taken as one whole name, so "Play Now" with two words names an object called
	/// "Play Now".
	/// </summary>
	static void Click(string arg)
	{
		string[] parts = arg.Split(' ');
		string name = parts.Length == 3 ? parts[0] : arg;
		GameObject go = Engine.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		if (go == null)
			throw new ArgumentException("no active object " + name);
		Vector2 at = parts.Length == 3 ? new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture)) : (Vector2)go.transform.position;
		UnityEngine.EventSystems.PointerEventData data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = at, pointerPress = go };
		// Only click handlers on that object itself answer; its parents are not searched.
		foreach (UnityEngine.EventSystems.IPointerClickHandler handler in go.GetComponents<Component>().OfType<UnityEngine.EventSystems.IPointerClickHandler>())
			handler.OnPointerClick(data);
	}

	/// <summary>
	/// The object under the finger, kept from press until lift across separate commands.
	/// </summary>
	static GameObject pressed;

	/// <summary>A finger on the screen: press puts it down at X Y on the active object of that name (its pointer-down handlers answer), drag moves it to X Y, lift takes it off (the pressed object's pointer-up handlers answer).</summary>
	static void Pointer(string command, string arg)
	{
		// The last two words are always taken as X Y. So "press Wheel 100 200" and "drag 120 210"
		// both work, and a press or drag without coordinates keeps the previous mouse position.
		string[] parts = arg == null ? new string[0] : arg.Split(' ');
		if (command == "press")
			pressed = Engine.AllObjects().FirstOrDefault(g => g.name == parts[0] && g.activeInHierarchy) ?? throw new ArgumentException("no active object " + parts[0]);
		if (pressed == null)
			throw new ArgumentException("no pointer down");
		if (parts.Length >= 2)
			Input.mousePosition = new Vector3(float.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture), float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture), 0f);
		// A drag calls no handler; it only moves Input.mousePosition, which components such as
		// Steering read in Update.
		UnityEngine.EventSystems.PointerEventData data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = (Vector2)Input.mousePosition, pointerPress = pressed };
		foreach (Component c in pressed.GetComponents<Component>())
		{
			if (command == "press" && c is UnityEngine.EventSystems.IPointerDownHandler down)
				down.OnPointerDown(data);
			if (command == "lift" && c is UnityEngine.EventSystems.IPointerUpHandler up)
				up.OnPointerUp(data);
		}
		// Clearing pressed makes a later drag or lift throw until a new press.
		if (command == "lift")
			pressed = null;
	}

	/// <summary>What a Unity UI button's onClick can hand a method: an int, float, string, bool or engine object.</summary>
	static bool ButtonArgument(Type type)
	{
		return type == typeof(int) || type == typeof(float) || type == typeof(string) || type == typeof(bool) || typeof(UnityEngine.Object).IsAssignableFrom(type);
	}

	static object Convert(string value, Type type)
	{
		// Objects are matched by name among all objects, active or not. For a component type, the
		// result is whatever GetComponent returns on the first object with that name.
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			GameObject go = Engine.AllObjects().FirstOrDefault(g => g.name == value);
			if (go == null)
				throw new ArgumentException("no object " + value);
			return type == typeof(GameObject) ? go : go.GetComponent(type);
		}
		// Other types are converted with the invariant culture; for example, "1.5" becomes a float
		// and "true" a bool.
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	static void Show()
	{
		Console.WriteLine("scene: " + Engine.ActiveScene);
		Console.WriteLine("coins: " + PlayerProfile.Instance.Coins);
		Console.WriteLine("banner: " + (RALVENIXAdHelper.BannerVisible ? "shown" : "hidden"));
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
			Console.WriteLine("text: " + Path(text.transform) + ": " + text.text.Replace("\n", " "));
		foreach (CarControl car in UnityEngine.Object.FindObjectsOfType<CarControl>())
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "car: {0}: {1:0} km/h, gear {2}, rpm {3:0}, steer {4:0.00}, at {5:0.0} {6:0.0} {7:0.0}", car.name, car.GetSpeedKMPH(), car.powertrain.gear, car.powertrain.rpm, car.ActualSteerRatio, car.transform.position.x, car.transform.position.y, car.transform.position.z) + (car.GetComponent<DriverAI>() ? string.Format(CultureInfo.InvariantCulture, ", level {0:0.00}", car.GetComponent<DriverAI>().currentLevel) : ""));
		if (Camera.main != null)
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera: at {0:0.0} {1:0.0} {2:0.0}", Camera.main.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z));
		foreach (GUIText text in UnityEngine.Object.FindObjectsOfType<GUIText>())
			Console.WriteLine("text: " + Path(text.transform) + ": " + text.text);
	}

	static void Show(string name)
	{
		// Every object with that name is listed, whether active or not.
		foreach (GameObject go in Engine.AllObjects().Where(g => g.name == name))
		{
			Console.WriteLine("object: " + Path(go.transform) + (go.activeInHierarchy ? " active" : " inactive") + " position " + go.transform.position + " scale " + go.transform.localScale + " facing " + go.transform.forward);
			foreach (Component c in go.GetComponents<Component>().Where(c => !(c is Transform)))
			{
				// Only Behaviours and Renderers have an enabled flag; other components are always
				// reported as enabled.
				Console.WriteLine("  " + c.GetType().Name + ((c as Behaviour)?.enabled ?? (c as Renderer)?.enabled ?? true ? " enabled" : " disabled"));
				// DeclaredOnly restricts the list to members of the component's own class, leaving
				// out inherited ones.
				foreach (MemberInfo m in c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					// A getter that throws leaves value null. Null matches none of the type tests
					// below, so nothing is printed for that member.
					object value = null;
					try
					{
						if (m is FieldInfo f)
							value = f.GetValue(c);
						else if (m is PropertyInfo p && p.CanRead && p.GetIndexParameters().Length == 0)
							value = p.GetValue(c);
					}
					catch (TargetInvocationException)
					{
					}
					// Only engine objects, arrays, strings and value types are printed; other
					// class instances are skipped.
					if (value is UnityEngine.Object || value is Array || value is string || value is ValueType)
						Console.WriteLine("    " + c.GetType().Name + "." + m.Name + ": " + Format(value));
				}
				if (c is Renderer r && r.sharedMaterial != null && r.sharedMaterial.mainTexture != null)
					Console.WriteLine("    Renderer.texture: " + r.sharedMaterial.mainTexture.name);
			}
		}
	}

	static string Format(object value)
	{
		// Engine objects are shown by name and arrays recursively, with null entries as "null",
		// giving for example "[Wheel null 3]".
		if (value is UnityEngine.Object o)
			return o.name;
		if (value is Array a)
			return "[" + string.Join(" ", a.Cast<object>().Select(x => x == null ? "null" : Format(x))) + "]";
		return System.Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	static string Path(Transform t)
	{
		// Builds the slash-joined path from the root, such as "Canvas/MainMenu/Back".
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}
}
