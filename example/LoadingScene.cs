// The loading screen: race info, rewards and the first-time mode intro, then the map (or the menu).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void RegisterLoading()
	{
		Engine.Scenes["LoadingScene"] = LoadingScene;
	}

	static void LoadingScene()
	{
		Loading loading = new GameObject("Loading").AddComponent<Loading>();
		loading.quotes = loading.gameObject.AddComponent<LoadingQuotes>();
		loading.dots = new GameObject[3];
		// GameLoad is a bare container, since its text is null, and it parents every race info and
		// reward label below; MenuLoad shows "LOADING".
		loading.GameLoad = CareerLabel(loading.transform, "GameLoad", null);
		loading.MenuLoad = CareerLabel(loading.transform, "MenuLoad", "LOADING");
		Transform info = loading.GameLoad.transform;
		loading.txtLevel = CareerLabel(info, "Track value", "").GetComponent<Text>();
		loading.txtGameMode = CareerLabel(info, "Mode value", "").GetComponent<Text>();
		loading.txtOpponents = CareerLabel(info, "Opponents value", "").GetComponent<Text>();
		// The laps row has two texts: a label preset to "Laps" and an empty value.
		loading.lblLaps = CareerLabel(info, "LapsLabel value", "Laps").GetComponent<Text>();
		loading.txtLaps = CareerLabel(info, "Laps value", "").GetComponent<Text>();
		loading.FirstPlaceRewardText = CareerLabel(info, "Reward1st value", "").GetComponent<Text>();
		loading.SecondPlaceRewardText = CareerLabel(info, "Reward2nd value", "").GetComponent<Text>();
		// The third-place reward sits one level deeper than the first and second, under its own
		// Third container.
		loading.ThirdPlaceRewardText = CareerLabel(CareerLabel(info, "Third", null).transform, "Reward3rd value", "").GetComponent<Text>();
		// The intro popup holds its title and description labels and starts inactive.
		loading.introPopup = CareerLabel(loading.transform, "IntroPopup", null);
		loading.introPopupTitle = CareerLabel(loading.introPopup.transform, "Title value", "").GetComponent<Text>();
		loading.introPopupDesc = CareerLabel(loading.introPopup.transform, "Desc value", "").GetComponent<Text>();
		loading.introPopup.SetActive(false);
	}
}
