// The scene table: in the fewest lines, which of the game's components each scene holds and the
// few inspector values a job needs. Unset references get blank placeholders from the engine stand-in.
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.BuildOrder.AddRange(new[] { "IntroScene", "MenuScene", "LoadingScene", "GreenFields", "Hawaii", "SandDunes", "RedRock3" });
		Engine.Scenes["IntroScene"] = IntroScene;
		Engine.Scenes["MenuScene"] = MenuScene;
	}

	static void IntroScene()
	{
		new GameObject("Intro").AddComponent<IntroSceneScript>();
	}

	static void MenuScene()
	{
		new GameObject("Menu");
	}
}
