using UnityEngine;

public static partial class Scenes
{
	static void MenuScene()
	{
		new GameObject("Menu");
	}
}
