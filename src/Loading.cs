/*
 * Runs the loading screen between the menu and a track. Start fills the race summary from
 * GameSettings, chooses the menu or game panel, then starts StartLoad. StartLoad either loads the
 * menu scene outright, or loads the track additively beside this scene while AnimateLoading blinks
 * the dots. Once the track is in, ActivateScene runs and the next button appears, except in free
 * ride, which continues at once. The next button shows a one-time intro per mode, recorded in
 * PlayerPrefs, or loads the track as a single scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;

public class Loading : MonoBehaviour
{
	public Image Jam;
	public Image ABRace;
	public Image Collector;
	public Image Knockout;
	public Image Race;
	public Image Freeride;
	public GameObject MenuLoad;
	public GameObject GameLoad;
	public Text Info;
	public LoadingQuotes quotes;
	public Text quote;
	public GameObject[] dots;
	public GameObject nextButton;
	public GameObject loadingText;

	public Text txtLevel;
	public Text txtGameMode;
	public Text txtDifficulty;
	public Text txtOpponents;
	public Text txtLaps;
	public Text FirstPlaceRewardText;
	public Text SecondPlaceRewardText;
	public Text ThirdPlaceRewardText;
	public Text lblLaps;

	readonly Dictionary<float, string> DifficultyStrings = new Dictionary<float, string>();
	
	/// <summary>
	/// Index of the dot AnimateLoading flips next; it runs from 0 to dots.Length - 1 and then wraps
	/// to 0.
	/// </summary>
	int currentDotIndex;
	/// <summary>
	/// Display name for each mode. It is built in Start and read by IntroduceRace, so Start must
	/// have run first.
	/// </summary>
	public Dictionary<GameMode, string> gameModeNames;

	public Camera cam;

	void Start()
	{		
		DifficultyStrings.Add( 0f, "difficulty.EASY");
		DifficultyStrings.Add( 3f, "difficulty.NORMAL" );
		DifficultyStrings.Add( 6f, "difficulty.CHALLENGING" );

		RALVENIXHelper.LetterboxIFiPhoneX(cam);

		gameModeNames = new Dictionary<GameMode, string>();
		gameModeNames.Add(GameMode.ABRace, "Dash to Finish");
		gameModeNames.Add(GameMode.Collector, "Checkpoint Collector");
		gameModeNames.Add(GameMode.Freeride, "Free Drive");
		gameModeNames.Add(GameMode.Jam, "Gate Hunter");
		gameModeNames.Add(GameMode.Knockout, "Knockout Race");
		gameModeNames.Add(GameMode.Race, "Track Race");

		// MenuLogic.Awake switches multi-touch off, and the setting is global, so it is turned
		// back on here and stays on into the track.
		Input.multiTouchEnabled = true;

		if (!GameSettings.Instance.loadmenu)
		{
			txtLevel.text = GameSettings.Instance.mapPath;
			// The map path is matched by lowercase substring, in this order, and the first hit
			// wins; for example, a path containing "sand" shows ICELAND. A path matching none
			// keeps the raw path as the label.
			if (txtLevel.text.ToLower().Contains("red"))
				txtLevel.text = "Taklimakan".ToUpper();
			else if (txtLevel.text.ToLower().Contains("sand"))
				txtLevel.text = "IceLand".ToUpper();
			else if (txtLevel.text.ToLower().Contains("green"))
				txtLevel.text = "GreenLand".ToUpper();
			else if (txtLevel.text.ToLower().Contains("haw"))
				txtLevel.text = "Sahara Desert".ToUpper();

			txtGameMode.text = gameModeNames[GameSettings.Instance.GameMode].ToUpper();
			// Opponents exclude the player, so 6 drivers show 5.
			txtOpponents.text = (GameSettings.Instance.NumberOfDrivers - 1).ToString();

			// Knockout shows one lap per opponent, which fits the intro text where the last driver
			// of each lap is eliminated: 6 drivers give 5 laps and leave one.
			if (GameSettings.Instance.GameMode == GameMode.Knockout)
				txtLaps.text = (GameSettings.Instance.NumberOfDrivers - 1).ToString();
			else if (GameSettings.Instance.GameMode == GameMode.Jam || GameSettings.Instance.GameMode == GameMode.Collector)
			{
				// Gate Hunter and Checkpoint Collector reuse the laps row to show how many
				// checkpoints are needed.
				lblLaps.text = "Target";
				txtLaps.text = GameSettings.Instance.checkpointAmmount.ToString();
			}
			else
				txtLaps.text = GameSettings.Instance.laps.ToString();

			// The third-place reward row is the text's parent object; it is hidden when fewer than
			// three cars start.
			ThirdPlaceRewardText.transform.parent.gameObject.SetActive( GameSettings.Instance.NumberOfDrivers >=3 );

			if (GameSettings.Instance.GameType == GameType.Career)
			{
				FirstPlaceRewardText.text = RALVENIXDynamicConstants.CareerRewardCoins1stPlace[GameSettings.Instance.currentCareerEvent].ToString();
				SecondPlaceRewardText.text = RALVENIXDynamicConstants.CareerRewardCoins2ndPlace[GameSettings.Instance.currentCareerEvent].ToString();
				ThirdPlaceRewardText.text = RALVENIXDynamicConstants.CareerRewardCoins3rdPlace[GameSettings.Instance.currentCareerEvent].ToString();
			}
			else if (GameSettings.Instance.GameType == GameType.QUickRace)
			{
				int firstReward, secondReward, thirdReward;
				// Quick race rewards come from the selected league's arrays, indexed by the
				// current race. Any other league value shows 0 for all three places.
				switch (RALVENIXQuickRaceSelection.LeagueSelected)
				{
					case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
						firstReward = RALVENIXDynamicConstants.QRBLRewardCoins1stPlace[RALVENIXQuickRaceSelection.currentRace];
						secondReward = RALVENIXDynamicConstants.QRBLRewardCoins2ndPlace[RALVENIXQuickRaceSelection.currentRace];
						thirdReward = RALVENIXDynamicConstants.QRBLRewardCoins3rdPlace[RALVENIXQuickRaceSelection.currentRace];
						break;
					case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
						firstReward = RALVENIXDynamicConstants.QRMLRewardCoins1stPlace[RALVENIXQuickRaceSelection.currentRace];
						secondReward = RALVENIXDynamicConstants.QRMLRewardCoins2ndPlace[RALVENIXQuickRaceSelection.currentRace];
						thirdReward = RALVENIXDynamicConstants.QRMLRewardCoins3rdPlace[RALVENIXQuickRaceSelection.currentRace];
						break;
					case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
						firstReward = RALVENIXDynamicConstants.QRPLRewardCoins1stPlace[RALVENIXQuickRaceSelection.currentRace];
						secondReward = RALVENIXDynamicConstants.QRPLRewardCoins2ndPlace[RALVENIXQuickRaceSelection.currentRace];
						thirdReward = RALVENIXDynamicConstants.QRPLRewardCoins3rdPlace[RALVENIXQuickRaceSelection.currentRace];
						break;
					default:
						firstReward = secondReward = thirdReward = 0;
						break;
				}	

				FirstPlaceRewardText.text = firstReward.ToString();
				SecondPlaceRewardText.text = secondReward.ToString();
				ThirdPlaceRewardText.text = thirdReward.ToString();
			}

			MenuLoad.gameObject.SetActive(false);
			GameLoad.gameObject.SetActive(true);
			
			if (PlayerProfile.Instance.ShowLoadingTip){
				// The count is read before it is incremented. The tip is hidden when the count is
				// 0, 3, 6 and so on, which is the 1st, 4th and 7th load, and stays visible
				// otherwise. The profile is saved only on those hiding loads.
				if (PlayerProfile.Instance.LoadingInfoCount++ % 3 == 0)
				{
					PlayerProfile.Instance.Save();
					Info.gameObject.SetActive(false);
				}
			}

			// Free ride overrides the choice above and shows the menu-style panel instead of the
			// race summary.
			if (GameSettings.Instance.GameMode == GameMode.Freeride)
			{
				MenuLoad.gameObject.SetActive(true);
				GameLoad.gameObject.SetActive(false);
			}			
		}
		else
		{
			MenuLoad.gameObject.SetActive(true);
			GameLoad.gameObject.SetActive(false);
		}

		StartCoroutine(StartLoad());
	}

	/// <summary>
	/// Fills the intro popup for a mode and marks the mode as introduced under a PlayerPrefs key
	/// built from the enum name, e.g. "INTRODUCED_Race"; OnNextClicked reads the same key. Free
	/// ride skips the popup and only sets the key.
	/// </summary>
	void IntroduceRace(GameMode gameMode)
	{
		string title = string.Empty;
		string description = string.Empty;

		switch (gameMode)
		{
			case GameMode.Undefined:
				break;

			case GameMode.Freeride:
				introPopup.SetActive(false);
				PlayerPrefs.SetInt("INTRODUCED_" + GameSettings.Instance.GameMode, 1);
				return;

			case GameMode.Jam:
				description = "Go past all the green smoke gates before opponents do and cross the required number of the gates to win the race.";
				imgGate.SetActive(true);
				break;

			case GameMode.Collector:
				description = "Collect the given number of checkpoints before the opponents do.";
				imgCheckpoint.SetActive(true);
				break;

			case GameMode.Race:
				description = "Race to the finish line.Finish in either 1st, 2nd and 3rd position to win the race.";
				imgRace.SetActive(true);
				break;

			case GameMode.Knockout:
				description = "Player finishing the lap at the last position gets eliminated. Finish in either 1st, 2nd and 3rd position to win the race.";
				imgRace.SetActive(true);
				break;

			case GameMode.ABRace:
				description = "Sprint. Finish in either 1st, 2nd and 3rd position to win the race.";
				imgRace.SetActive(true);
				break;

			default:
				imgRace.SetActive(true);
				break;
		}
		
		// The title comes from the current mode in GameSettings, which is the same mode
		// OnNextClicked passes in.
		title = gameModeNames[GameSettings.Instance.GameMode];
		
		introPopupTitle.text = title.ToUpper();
		introPopupDesc.text = description.ToUpper();
		introPopup.SetActive(true);
		commonBG2.SetActive(true);
		TutsUI.SetActive(true);
		TutsFader.SetActive(true);
		PlayerPrefs.SetInt("INTRODUCED_" + GameSettings.Instance.GameMode, 1);
	}

	/// <summary>
	/// When going to the menu, loadmenu is cleared first so the next visit here loads a track, and
	/// the menu then replaces this scene. When going to a track, the track loads additively so this
	/// screen stays alive, and control passes to ActivateScene and ShowNextButton once the load
	/// completes.
	/// </summary>
	IEnumerator StartLoad()
	{
		if (GameSettings.Instance.loadmenu)
		{
			GameSettings.Instance.loadmenu = false;

			async = SceneManager.LoadSceneAsync( "MenuScene" );
			StartCoroutine("AnimateLoading");
			yield return async;
		}
		else
		{
			async = SceneManager.LoadSceneAsync(!GameSettings.Instance.loadmenu? GameSettings.Instance.mapPath : "MenuScene", LoadSceneMode.Additive);
			
			StartCoroutine("AnimateLoading");
				
			yield return async;
			ActivateScene();
			Debug.Log("Loading complete");
			ShowNextButton();
		}
	}

	/// <summary>
	/// Every 0.1 s of real time, one dot is flipped and the index moves on, so the animation keeps
	/// running even with the time scale at 0. With 3 dots the order is 0, 1, 2, 0, so each dot
	/// flips once every 0.3 s.
	/// </summary>
	IEnumerator AnimateLoading()
	{
		for(;;)
		{
			yield return new WaitForSecondsRealtime(0.1f);
			dots[currentDotIndex].SetActive(!dots[currentDotIndex].activeSelf);
			currentDotIndex = currentDotIndex+1 != dots.Length ? currentDotIndex+1 : 0;
		}
	}

	AsyncOperation async;
	bool shouldPause;
	public GameObject h2pPanel;
	public GameObject controlsPanel;

	/// <summary>
	/// Free ride skips the button and the intro check and goes straight to the single-scene track
	/// load.
	/// </summary>
	void ShowNextButton()
	{
		Debug.Log("MODE: " + Time.timeScale);
		
		if (GameSettings.Instance.GameMode == GameMode.Freeride)
		{
			ClickNextFreeRide();
			return;
		}

		nextButton.SetActive(true);
		loadingText.SetActive(false);
	}

	void ClickNextFreeRide()
	{
		Debug.Log("NEXT FREERIDE");
		OnHowToPlayOk();
	}

	public void OnNextClicked()
	{		
		// First time user plays this type of track, we show an intro about the track
		if (PlayerPrefs.GetInt("INTRODUCED_" + GameSettings.Instance.GameMode) == 0)
		{
			IntroduceRace(GameSettings.Instance.GameMode);		
		}
		else
		{
			// A single-mode load unloads every open scene, including this one and the additively
			// loaded track, and opens the track fresh.
			SceneManager.LoadSceneAsync(GameSettings.Instance.mapPath);
		}
	}

	void ActivateScene()
	{
		// When the map contains a G2WLoadingSceneObject, its "Container" child is hidden and LoadingScene is
		// kept as the active scene. transform.Find returns null if there is no such child.
		G2WLoadingSceneObject loadingSceneObject = FindObjectOfType<G2WLoadingSceneObject>();
		if( loadingSceneObject != null)
		{
			loadingSceneObject.transform.Find("Container").gameObject.SetActive(false);
            GameLogic gameLogic = FindObjectOfType<GameLogic>();
            Debug.Log("Pausing the Game for HTP");

            SceneManager.SetActiveScene(SceneManager.GetSceneByName("LoadingScene"));
		}
		Invoke("CleanUp", 0.5f);
	}

	void CleanUp()
	{
	}

	/// <summary>
	/// Shows the how-to-play panel and resets controls to full touch with the unflipped layout,
	/// which matches OnLeftHandSelect.
	/// </summary>
	void ShowHowToPlay()
	{
		RALVENIXAnalyticsHelper.LogEvent( "How to Play Screen before Level Start" );
		h2pPanel.SetActive(true);
		PlayerProfile.Instance.InputType = InputType.TouchAll;
		PlayerProfile.Instance.FlipControls = false;
	}

	public void OnHowToPlayOk()
	{
		SceneManager.LoadSceneAsync(GameSettings.Instance.mapPath);
	}

	public void OnControlselectNext()
	{
		ActivateScene();
	}

	/// <summary>
	/// Highlights the left-hand images with activeColor, whitens the right-hand ones and stores the
	/// unflipped layout. OnRightHandSelect is the mirror image, with FlipControls set to true.
	/// </summary>
	public void OnLeftHandSelect()
	{
		foreach (var image in righthandimages)
		{
			image.color = Color.white;
		}

		foreach (var image in lefthandimages)
		{
			image.color = activeColor;
		}

		PlayerProfile.Instance.FlipControls = false;
	}

	public void OnRightHandSelect()
	{
		foreach (var image in righthandimages)
		{
			image.color = activeColor;
		}

		foreach (var image in lefthandimages)
		{
			image.color = Color.white;
		}

		PlayerProfile.Instance.FlipControls = true;
	}

	public Image blackFader;


	public Image[] lefthandimages;
	public Image[] righthandimages;
	public Color activeColor;
	public GameObject introPopup;

	public Text introPopupTitle;

	public Text introPopupDesc;
	public GameObject imgCheckpoint;
	public GameObject imgRace;
	public GameObject imgGate;
	public GameObject commonBG;
	public GameObject commonBG2;
	public GameObject TutsUI;
	public GameObject TutsFader;
	public GameObject sprintPopup;
	public GameObject racePopup;
	public GameObject gatePopup;
	public GameObject collectorPopup;
	public GameObject firstPopup;

	/// <summary>
	/// Raises the shared tutorial backgrounds, closes the first popup and opens the current mode's
	/// popup. Free ride and knockout have no popup: they hide the outer background again and load
	/// the track at once. A mode with no case keeps the backgrounds up with no popup shown.
	/// </summary>
	public void IntroPopupLetsRace()
	{
		commonBG.SetActive(true);
		commonBG2.SetActive(true);
		TutsUI.SetActive(true);
		TutsFader.SetActive(true);
		firstPopup.SetActive(false);

		switch (GameSettings.Instance.GameMode)
		{
			case GameMode.Freeride:
				commonBG.SetActive(false);
				OnHowToPlayOk();
				break;
			case GameMode.Jam:
				gatePopup.SetActive(true);
				break;
			case GameMode.Collector:
				collectorPopup.SetActive(true);
				break;
			case GameMode.Race:
				racePopup.SetActive(true);
				break;
			case GameMode.Knockout:
				commonBG.SetActive(false);
				OnHowToPlayOk();
				break;
			case GameMode.ABRace:
				sprintPopup.SetActive(true);
				break;
		}
	}
}
