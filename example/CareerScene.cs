// The menu's career and quick race screens: the career events and league races (inspector data),
// the career grid and panel, the quick race leagues, the free drive maps and the quick race set-up.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void MenuCareer(MenuLogic menu)
	{
		// Builds the CareerSettings object and fills its Career array with four events in play
		// order. The array index matters because the grid below makes one button per entry,
		// numbered from 1.
		CareerSettings settings = new GameObject("CareerSettings").AddComponent<CareerSettings>();
		settings.Career = new[]
		{
			CareerEvent("GREEN START", GameMode.Race, CareerSettings.eMaps.Greenfields, 0, 2, null),
			CareerEvent("ISLAND KNOCKOUT", GameMode.Knockout, CareerSettings.eMaps.Hawaii, 1, 3, "Hawaii"),
			CareerEvent("DUNE GATES", GameMode.Jam, CareerSettings.eMaps.SandDunes, 1, 5, "SandDunes"),
			CareerEvent("CANYON HUNT", GameMode.Collector, CareerSettings.eMaps.RedRock, 2, 5, "RedRock3"),
		};

		// The grid buttons are parented to this object's transform. CareerGridButton names each
		// button from its parent's name, so the four become CareerMenuRace1 to CareerMenuRace4.
		menu.CarrerMenu = new GameObject("CareerMenu");
		for (int i = 0; i < settings.Career.Length; i++)
			CareerGridButton(menu.CarrerMenu.transform, i + 1, GameType.Career, RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague);

		// Each league's array length sets how many buttons that league gets: two Beginner, one
		// Medium and one Pro. The same three arrays go to both menus below, so QuickRaceMenu and
		// FreeDriveMenu hold the same array instances, and a change to an element shows in both.
		QuickRaceInfo[] bl = { CareerLeagueRace(GameMode.Race, 3, 2), CareerLeagueRace(GameMode.ABRace, 3, 1) };
		QuickRaceInfo[] ml = { CareerLeagueRace(GameMode.Jam, 3, 5) };
		QuickRaceInfo[] pl = { CareerLeagueRace(GameMode.Knockout, 3, 3) };
		menu.QuickRaceMenu = CareerLeagues("QuickRaceMenu", menu, bl, ml, pl);
		menu.FreeRideMenu = CareerLeagues("FreeDriveMenu", menu, bl, ml, pl);
		menu.FreeRideMenu.SetActive(false);

		Career career = new GameObject("CareerPanel").AddComponent<Career>();
		career.LengthIcon = new Image[3];
		career.NextButton = CareerLabel(career.transform, "career.next", "NEXT");
		career.UnlockButton = CareerLabel(career.transform, "career.unlock", "UNLOCK");
		// "Back" is a bare container, because a null text adds no Text component, and it gets the
		// Button. Its BACK label is made as a child so the text sits inside the button.
		Button back = CareerLabel(career.transform, "Back", null).AddComponent<Button>();
		CareerLabel(back.transform, "menu.back", "BACK");
		// UnityEvent runs listeners in the order they were added, so the career panel's OnBack
		// runs before the menu's OnBackMenu on each click.
		back.onClick.AddListener(career.OnBack);
		back.onClick.AddListener(menu.OnBackMenu);
		career.gameObject.SetActive(false);

		QuickRace setup = new GameObject("QuickRaceSetup").AddComponent<QuickRace>();
		setup.Next = CareerLabel(setup.transform, "career.next", "NEXT").AddComponent<Button>();
		setup.Unlock = CareerLabel(setup.transform, "career.unlock", "UNLOCK").AddComponent<Button>();
		setup.GameModeImages = new GameObject[7];
		setup.LengthImages = new GameObject[3];
		setup.OpponentImages = new GameObject[3];
		setup.LengthButtons = new GameObject[2];
		setup.OpponentButtons = new GameObject[2];
		setup.DifficultyImages = new[] { CareerLabel(setup.transform, "difficulty.EASY", "EASY"), CareerLabel(setup.transform, "difficulty.NORMAL", "NORMAL"), CareerLabel(setup.transform, "difficulty.CHALLENGING", "CHALLENGING") };
		setup.gameObject.SetActive(false);
	}

	/// <summary>
	/// Turns one row of settings into an event. The description joins the map and mode enum names,
	/// so Hawaii and Knockout give "Hawaii Knockout". The badge path is "Badges/" plus the map
	/// name, and length sets both the lap count and the checkpoint count.
	/// </summary>
	static CareerSettings.sCareerEvent CareerEvent(string name, GameMode mode, CareerSettings.eMaps map, int difficulty, int length, string unlock)
	{
		CareerSettings.sCareerEvent e = new CareerSettings.sCareerEvent { _EventName = name, _EventDesc = map + " " + mode, _EventBadge = "Badges/" + map, _GameMode = mode, _Map = map, _Difficulty = difficulty, _Laps = length, _CheckPointAmmount = length };
		// Three opponents in vehicles 0, 2 and 4, all at AIDifficulty three times the event
		// difficulty, so difficulty 2 gives 6.
		e._Opponents = new[] { new OpponentPlayer { Vehicle = 0, AIDifficulty = difficulty * 3 }, new OpponentPlayer { Vehicle = 2, AIDifficulty = difficulty * 3 }, new OpponentPlayer { Vehicle = 4, AIDifficulty = difficulty * 3 } };
		// A null unlock gives an empty array rather than a one-element array holding null.
		e._Unlocks = unlock == null ? new string[0] : new[] { unlock };
		return e;
	}

	static QuickRaceInfo CareerLeagueRace(GameMode mode, int opponents, int length)
	{
		return new QuickRaceInfo { mode = mode, opponentCount = opponents, length = length };
	}

	/// <summary>
	/// Builds one league selection screen: the race arrays go to the component, and a child
	/// container per league gets one grid button per array element. MenuObject reads
	/// menu.GarageMenu at call time, so the garage screen must already be built for the field to
	/// reference it.
	/// </summary>
	static GameObject CareerLeagues(string name, MenuLogic menu, QuickRaceInfo[] bl, QuickRaceInfo[] ml, QuickRaceInfo[] pl)
	{
		RALVENIXQuickRaceSelection leagues = new GameObject(name).AddComponent<RALVENIXQuickRaceSelection>();
		leagues.BeginnerLeagueRaces = bl;
		leagues.MediumLeagueRaces = ml;
		leagues.ProLeagueRaces = pl;
		leagues.Menu = menu;
		leagues.MenuObject = menu.GarageMenu;
		leagues.mediumLeagueButton = CareerLabel(leagues.transform, "MediumLeague", null).AddComponent<Button>();
		leagues.proLeagueButton = CareerLabel(leagues.transform, "ProLeague", null).AddComponent<Button>();
		CareerLabel(leagues.mediumLeagueButton.transform, "Locked", null);
		CareerLabel(leagues.proLeagueButton.transform, "Locked", null);
		leagues.raceSelection = new GameObject("Races");
		leagues.raceSelection.transform.SetParent(leagues.transform);
		leagues.BLRaces = CareerLeagueRaces(leagues.raceSelection.transform, "BLRaces", bl.Length, RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague);
		leagues.MLRaces = CareerLeagueRaces(leagues.raceSelection.transform, "MLRaces", ml.Length, RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague);
		leagues.PLRaces = CareerLeagueRaces(leagues.raceSelection.transform, "PLRaces", pl.Length, RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague);
		return leagues.gameObject;
	}

	static GameObject CareerLeagueRaces(Transform parent, string name, int count, RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague league)
	{
		GameObject races = new GameObject(name);
		races.transform.SetParent(parent);
		for (int i = 0; i < count; i++)
			CareerGridButton(races.transform, i + 1, GameType.QUickRace, league);
		return races;
	}

	/// <summary>
	/// Every grid button starts non-interactable with its Stars group hidden. Its click calls the
	/// CareerRaceButton's StartRace, and its number label shows the one-based number passed in.
	/// </summary>
	static void CareerGridButton(Transform parent, int number, GameType type, RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague league)
	{
		// RectTransform and Button are added at creation so that GetComponent<Button> below finds
		// them.
		GameObject go = new GameObject(parent.name + "Race" + number, typeof(RectTransform), typeof(Button));
		go.transform.SetParent(parent);
		CareerRaceButton button = go.AddComponent<CareerRaceButton>();
		go.GetComponent<Button>().interactable = false;
		go.GetComponent<Button>().onClick.AddListener(button.StartRace);
		button.raceType = type;
		button.league = league;
		button.raceNum = CareerLabel(go.transform, "num.value", number.ToString()).GetComponent<Text>();
		button.raceRank = CareerLabel(go.transform, "rank.value", "").GetComponent<Text>();
		button.lockicon = CareerLabel(go.transform, "career.locked", "LOCKED");
		GameObject stars = CareerLabel(go.transform, "Stars", null);
		stars.SetActive(false);
		button.stars = new[] { CareerLabel(stars.transform, "star1.value", "*"), CareerLabel(stars.transform, "star2.value", "*"), CareerLabel(stars.transform, "star3.value", "*") };
	}

	/// <summary>
	/// Makes a UI child that keeps its local position, because SetParent is called with
	/// worldPositionStays false. A null text adds no Text component, so callers can use the result
	/// as a container or put a Button on it.
	/// </summary>
	static GameObject CareerLabel(Transform parent, string name, string text)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		if (text != null)
			go.AddComponent<Text>().text = text;
		return go;
	}
}
