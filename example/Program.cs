// The host: what the Unity player would do. It loads the scenes of the table in Scenes, runs
// frames and takes typed commands, one a line on standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main()
	{
		Run(Console.In);
	}

	/// <summary>Starts the game in IntroScene and runs the typed commands read from input.</summary>
	public static void Run(TextReader input)
	{
		Scenes.Register();
		Engine.LoadNow("IntroScene");
		Engine.Frame();
		string line;
		while (!Application.quitRequested && (line = input.ReadLine()) != null)
		{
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
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
		Engine.Broadcast("OnApplicationQuit");
		PlayerPrefs.Save();
	}

	static bool Run(string command, string arg)
	{
		switch (command)
		{
			case "tap":
				Tap(arg);
				Engine.Frame();
				break;
			case "key":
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
				Engine.Wait(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "answer":
				Prime31.EtceteraAndroid.Answer(arg);
				Engine.Frame();
				break;
			case "show":
				Show();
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
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	static void Tap(string arg)
	{
		string[] parts = arg.Split(' ', 2);
		int dot = parts[0].LastIndexOf('.');
		string typeName = parts[0].Substring(0, dot), methodName = parts[0].Substring(dot + 1);
		Type type = new[] { typeof(IntroSceneScript).Assembly, typeof(GameObject).Assembly }.Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
		if (type == null)
			throw new ArgumentException("no type " + typeName);
		UnityEngine.Object target = UnityEngine.Object.FindObjectOfType(type);
		if (target == null)
			throw new ArgumentException("no active " + typeName);
		string value = parts.Length > 1 ? parts[1] : null;
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (value == null ? 0 : 1));
		if (method == null)
			throw new ArgumentException("no handler " + arg);
		object[] args = value == null ? null : new[] { Convert(value, method.GetParameters()[0].ParameterType) };
		method.Invoke(target, args);
	}

	static object Convert(string value, Type type)
	{
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			GameObject go = Engine.AllObjects().FirstOrDefault(g => g.name == value);
			if (go == null)
				throw new ArgumentException("no object " + value);
			return type == typeof(GameObject) ? go : go.GetComponent(type);
		}
		if (type.IsEnum)
			return Enum.Parse(type, value, true);
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	static void Show()
	{
		Console.WriteLine("scene: " + Engine.ActiveScene);
		Console.WriteLine("coins: " + PlayerProfile.Instance.Coins);
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
			Console.WriteLine("text: " + Path(text.transform) + ": " + text.text.Replace("\n", " "));
		foreach (ScrollRect scroll in UnityEngine.Object.FindObjectsOfType<ScrollRect>())
			Console.WriteLine("scroll: " + Path(scroll.transform) + ": " + scroll.verticalNormalizedPosition.ToString("0.00", CultureInfo.InvariantCulture));
	}

	static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}
}
