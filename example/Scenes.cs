// The scene table: in the fewest lines, which of the game's components each scene holds and the
// few inspector values a job needs. Unset references get blank placeholders from the engine stand-in.
using UnityEngine;

public static partial class Scenes
{
	static bool registered;

	public static void Register()
	{
		if (registered)
			return;
		registered = true;
		Engine.BuildOrder.AddRange(new[] { "IntroScene", "MenuScene", "LoadingScene", "GreenFields", "Hawaii", "SandDunes", "RedRock3" });
		Engine.Scenes["IntroScene"] = IntroScene;
		Engine.Scenes["MenuScene"] = MenuScene;
		RegisterLoading();
		RegisterMaps();
		RegisterCars();
		RegisterDebug();
	}

	static partial void RegisterLoading();
	static partial void RegisterMaps();
	static partial void RegisterCars();
	static partial void RegisterDebug();
	static partial void MenuGarageAndShop(MenuLogic menu);
	static partial void MenuCareer(MenuLogic menu);

	static void IntroScene()
	{
		new GameObject("Intro").AddComponent<IntroSceneScript>();
		new GameObject("PushNotifications").AddComponent<PushNotificationService>();
	}
}
