/*
 * Runs the main menu scene. Panels are kept on a stack: OnShowMenu hides the top panel and pushes
 * the new one, and OnBackMenu pops back or falls back to the main menu. Update calls OnBackMenu on
 * escape unless EscapeKeyGate.ignoreEscape is set or a game start is under way. Awake seeds the
 * daily PlayerPrefs, adds a Localizer and enables the main panels. Start hides those panels, then
 * after 0.15 s opens the panel matching lastEvent and, when ads are on, requests them once per
 * run.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using FenleMex;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class MenuLogic : MonoBehaviour
{
	/// <summary>
	/// Set in each Awake, so it points at the newest menu.
	/// </summary>
	public static MenuLogic instance;

	public float animTime = 0.5f;
	public GameObject image;
	public GameObject MainMenu;
	public GameObject AlsoPlay;
	public GameObject LanguageSelectorMenu;
	public GameObject OptionsMenu;
	public GameObject CarrerMenu;
	public GameObject QuickRaceMenu;
	public GameObject GarageMenu;
	public GameObject CreditsMenu;

	bool animating;

	public GameObject center;
	public Image MainMenuMask;

	Stack<GameObject> MenuStack = new Stack<GameObject>();
	bool wasCareer;
	public float CameraRotationSpeed = 10;

	public float CameraHeight = 40;
	public float shakeAmount = 1f;
	bool sceneEnded;

	bool shouldstartWithLanguageSelector;
	public EscapeKeyGate dailyReward;

	public void OnClickDaily()
	{
		dailyReward.panelDR.SetActive(true);
	}

	public GameObject qrUnlockPopup;
	public Text qrLockedText;
	public ClickButtonOnBack mainMenuBackButton;

	/// <summary>
	/// Stored in PlayerPrefs as 1 or 0; a key never written reads 0, which is false.
	/// </summary>
	static bool GDPR_SHOWN
	{
		get { return PlayerPrefs.GetInt( "GDPR_SHOWN" ) == 1; }
		set { PlayerPrefs.SetInt( "GDPR_SHOWN", value ? 1 : 0 ); }
	}

	public GameObject[] dontDestroyObjects;

	IEnumerator AskForPermission()
	{
		yield return new WaitForSeconds(0.5f);
	}

	void OnEnable()
	{
	}

	/// <summary>
	/// These are static, so they survive menu scene reloads and each ad request happens once per
	/// run.
	/// </summary>
	static bool interstitRequested;
	static bool BannerCreated;
	bool gdprOpen;

	public GameObject Header;
	public GameObject FreeRideMenu;
	public GameObject shopMenu;

	public static int CanGetDays()
	{
		// Counts days since 1 January 0001, so a month's end is crossed. The same day as the stored
		// value gives 1, e.g. stored 10 and today 12 gives 3.
		return (DateTime.Today - DateTime.MinValue).Days - PlayerPrefs.GetInt("Daily", (DateTime.Today - DateTime.MinValue).Days) + 1;
	}

	public static int CanGetDays2()
	{
		return PlayerPrefs.GetInt("Daily2", 0);
	}
	void Awake()
	{
		instance = this;

		// Seeding "Daily" with today's day number makes CanGetDays return 1 on the first day.
		if (!PlayerPrefs.HasKey("Daily"))
			PlayerPrefs.SetInt( "Daily", (DateTime.Today - DateTime.MinValue).Days);

		if (!PlayerPrefs.HasKey("Daily2"))
			PlayerPrefs.SetInt("Daily2", 0);

		foreach (var obj in dontDestroyObjects)
			DontDestroyOnLoad( obj );

		RALVENIXHelper.LetterboxIFiPhoneX(Camera.main);
		
		RALVENIXAdHelper.HideBanner();
		Input.multiTouchEnabled = false;

		// The time scale persists across scene loads, so it is reset to normal speed here.
		Time.timeScale = 1;

		// Localizer.Awake runs inside AddComponent, so the string table is loaded and the labels
		// are set before the lines below run.
		gameObject.AddComponent<Localizer>();
		MainMenu.SetActive(true);
		OptionsMenu.SetActive(true);
		CarrerMenu.SetActive(true);
		QuickRaceMenu.SetActive(true);
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		// The shown flag is written at once, so the consent panel appears only on first launch,
		// even if it is never closed.
		if( !GDPR_SHOWN )
		{
			EscapeKeyGate.ignoreEscape = true;
			MainMenu.SetActive(false);
			GDPR_SHOWN = true;
			gdprOpen = true;
		}
	}

	IEnumerator Start()
	{
		// Start runs as a coroutine: the panels are hidden, then after 0.15 s of real time one is
		// opened from lastEvent; a value with no case opens none.
		GetCareerRewards();
		MainMenu.SetActive( false );
		OptionsMenu.SetActive( false );
		CarrerMenu.SetActive( false );
		QuickRaceMenu.SetActive( false );
		yield return new WaitForSecondsRealtime( 0.15f );

		wasCareer = GameSettings.Instance.lastEvent == GameSettings.LastEvent.Career;

		switch (GameSettings.Instance.lastEvent)
		{
			case GameSettings.LastEvent.Menu:
				OnShowMenu(MainMenu);
				break;

			case GameSettings.LastEvent.Career:
				OnShowMenu(CarrerMenu);
				break;

			case GameSettings.LastEvent.QuickRace:
				if (GameSettings.Instance.GameMode == GameMode.Freeride)
				{
					OnShowMenu(FreeRideMenu);
				}
				else
				{
					OnShowMenu(QuickRaceMenu);
				}
				break;

			case GameSettings.LastEvent.Credits:
				OnShowMenu(CreditsMenu);
				break;
		}

		// The menus hidden above let escape through again and the switch may show the main menu:
		// while the consent panel is open, both stay closed.
		if (gdprOpen)
		{
			MainMenu.SetActive(false);
			EscapeKeyGate.ignoreEscape = true;
		}

		if (RALVENIXHelper.IsDirectGarage)
			OnShowGarageDirect();

		// The direct-shop flag is cleared after use, so each request opens the shop only once.
		if (RALVENIXHelper.IsDirectShop)
		{
			OnShowMenu(shopMenu);
			RALVENIXHelper.IsDirectShop = false;
		}

		MainMenu.GetComponent<Animator>().SetTrigger("fadeinstart");

		SoundManager soundManager = GameObject.Find( "soundmanager" ).GetComponent<SoundManager>();

		if (soundManager != null)
		{
			// Play random menu music
			soundManager.PlayRandomMusicFromPool();
		}

		GameSettings.Instance.lastMenuImage++;

		if( PlayerProfile.Instance.FirstStart )
		{
			PlayerProfile.Instance.FirstStart = false;
		}
		else if( PlayerProfile.Instance.ShowAds > 0 )
		{
			
		}

		if (!BannerCreated && PlayerProfile.Instance.ShowAds > 0)
		{
			BannerCreated = true;
			RALVENIXAdHelper.CreateBanner();
		}

		if (!interstitRequested && PlayerProfile.Instance.ShowAds > 0)
		{
			interstitRequested = true;
			RALVENIXAdHelper.RequestInterstitial();
		}
	}

	public void GarageGA(string source)
	{
		RALVENIXAnalyticsHelper.LogEvent("Open Garage", "Source", source);
	}

	/// <summary>
	/// Copies the coin reward for each place into every career event by index, so each reward array
	/// must be at least as long as the career list.
	/// </summary>
	static void GetCareerRewards()
	{
		int[] first = RALVENIXDynamicConstants.CareerRewardCoins1stPlace, second = RALVENIXDynamicConstants.CareerRewardCoins2ndPlace, third = RALVENIXDynamicConstants.CareerRewardCoins3rdPlace;
		for (int i = 0; i < CareerSettings.Instance.Career.Length; i++)
			CareerSettings.Instance.Career[i].Rewards = new CareerSettings.sRewardedCoins(first[i], second[i], third[i]);
	}

	/// <summary>
	/// The panel on top of the stack, or null when none has been shown.
	/// </summary>
	public GameObject CurrentMenu
	{
		get
		{
			if (MenuStack.Count > 0)
			{
				return MenuStack.Peek();
			}

			return null;
		}
	}

	public void OnShowGarageDirect()
	{
		RALVENIXHelper.IsDirectGarage = true;
		OnShowMenu(GarageMenu);
	}

	/// <summary>
	/// Quick race stays locked, and shows its popup instead, while no league has progress and
	/// career wins are below the threshold. The header is hidden only for options. A panel is
	/// pushed only when it differs from the top, so showing the current panel again changes
	/// nothing.
	/// </summary>
	public void OnShowMenu( GameObject nextMenu)
	{
		if (nextMenu == null)
		{
			return;
		}

		if (nextMenu.Equals(QuickRaceMenu) &&  !HasPlayedQR() && PlayerProfile.Instance.CareerStageUnlocked < RALVENIXDynamicConstants.CareerWinsToUnlockQR)
        {
			ShowQRLockedPopup();
			return;
        }

		Header.SetActive(!nextMenu.Equals(OptionsMenu));

		if (nextMenu.Equals(MainMenu))
		{
			Invoke("ShowUpdatePopup" , 1);
		}

		if (MenuStack.Count > 0)
		{
			GameObject current = MenuStack.Peek();
			if (current != null && current != nextMenu)
			{
				current.SetActive(false);
				nextMenu.SetActive(true);
				MenuStack.Push(nextMenu);
			}
		}
		else
		{
			nextMenu.SetActive(true);
			MenuStack.Push(nextMenu);
		}
	}

	bool HasPlayedQR()
    {
		return RALVENIXQuickRaceSelection.BLStageUnlocked > 0 ||
		RALVENIXQuickRaceSelection.MLStageUnlocked > 0 ||
		RALVENIXQuickRaceSelection.PLStageUnlocked > 0;
    }

	/// <summary>
	/// Blocks escape and the back button until QRUnlockPopupOK restores both.
	/// </summary>
	void ShowQRLockedPopup()
    {
		mainMenuBackButton.enabled = false;
		EscapeKeyGate.ignoreEscape = true;
		qrLockedText.text = string.Format("YOU NEED TO WIN {0} RACES IN CAREER MODE TO UNLOCK QUICK RACE!!", RALVENIXDynamicConstants.CareerWinsToUnlockQR);
		qrUnlockPopup.SetActive(true);
    }

	public void GAforOptions()
	{
	}

	/// <summary>
	/// With two or more panels, the top is popped and the one below is shown; for example, [Main,
	/// Career, Garage] becomes [Main, Career]. A single non-main panel is replaced by the main
	/// menu, and a lone main menu or an empty stack is left as is.
	/// </summary>
	public void OnBackMenu()
	{
		image.SetActive( true );

		int count = MenuStack.Count;

		if (count > 1)
		{
			GameObject current = MenuStack.Pop();
			GameObject next = MenuStack.Peek();
			if (next != null)
			{
				current.SetActive(false);
				next.SetActive(true);

				Header.SetActive(!next.Equals(OptionsMenu));

				if (next.Equals(MainMenu))
				{
					Invoke("ShowUpdatePopup", 1);
				}
			}
		}
		else if (count == 1 && MainMenu != MenuStack.Peek())
		{
			MenuStack.Pop().SetActive(false);
			MainMenu.SetActive(true);
			Header.SetActive(true);
			MenuStack.Push(MainMenu);

			Invoke("ShowUpdatePopup", 1);
		}
	}

	void Update()
	{
		// sceneEnded is set by StartGame, after which escape is ignored.
		if (sceneEnded)
			return;

		if ( !EscapeKeyGate.ignoreEscape && Input.GetKeyUp(KeyCode.Escape) )
		{
			OnBackMenu();
		}
	}

	public void OnGetMore()
	{
		StartCoroutine(ShowMoreGames());
	}

	/// <summary>
	/// Waits 0.1 s of scaled time, starts the data download if none has finished, and shows the
	/// panel either way.
	/// </summary>
	IEnumerator ShowMoreGames()
	{
		yield return new WaitForSeconds(0.1f);

		if (!MoreGamesPanelController.Instance.isSuccessDataDonloaded())
		{
			MoreGamesPanelController.Instance.StartDataDownload();
		}

		MoreGamesPanelController.Instance.Show();
	}

	public void OnHelp()
	{
	}

	public void OnStartGame()
	{
		if (PlayerProfile.Instance.ComboPurchased)
		{
			RALVENIXAnalyticsHelper.LogEvent("All Car IAP - Car Used", string.Format("{0}-{1}", PlayerProfile.Instance.PlayerVehicleIndex + 1, GameSettings.Instance.AllVehicle[PlayerProfile.Instance.PlayerVehicleIndex].Name));
		}

		StartCoroutine(StartGame());
	}

	/// <summary>
	/// The animating flag makes a second call during the wait end at once, so only one load starts.
	/// The profile is saved before LoadingScene replaces this scene.
	/// </summary>
	IEnumerator StartGame()
	{
		if (!animating)
		{
			animating = true;

			yield return new WaitForSeconds(animTime);

			sceneEnded = true;

			// Save player profile before launching the Track
			PlayerProfile.Instance.Save();

			animating = false;
			SceneManager.LoadScene("LoadingScene");
		}
	}

	public void BackToIntro()
	{
		// Resetting lastEvent makes the next menu visit open the main menu.
		GameSettings.Instance.lastEvent = GameSettings.LastEvent.Menu;
		SceneManager.LoadScene("IntroScene");
	}

	public void GotoAlsoPlay()
	{
		AlsoPlay.gameObject.SetActive(true);
		MainMenu.gameObject.SetActive(false);
	}

	public void GotoMainMenu()
	{
		AlsoPlay.gameObject.SetActive(false);
		MainMenu.gameObject.SetActive(true);
	}

	public void SendGAEvent(string cat)
	{
		RALVENIXAnalyticsHelper.LogEvent(cat);
	}

	public void UpdateNow()
	{
		RALVENIXAnalyticsHelper.LogEvent("Update Popup", "Yes", "tap", 1);
	}

	public void ShowUpdatePopup()
	{
	}

	public void UpdatePopupButtonClicked(String obj)
	{
	}

	void ResumeEscape()
	{
		EscapeKeyGate.ignoreEscape = false;
	}

	public void UpdateLater()
	{
		RALVENIXAnalyticsHelper.LogEvent("Update Popup", "No", "tap", 1);
	}

	public GameObject map;

	public void CloseGDPR()
	{
		RALVENIXAnalyticsHelper.LogEvent("GDPR", "CLOSE" );
		MainMenu.SetActive( true );
		// Escape resumes 0.5 s later through ResumeEscape.
		Invoke( "ResumeEscape", 0.5f );
	}

	public void OnGDPRTOS()
	{
	}

	public void OnGDPRPP()
	{
	}

	public void OnSettingsGA()
	{
		RALVENIXAnalyticsHelper.LogEvent("Open Settings");
	}

	public void QRUnlockPopupOK()
    {
		qrUnlockPopup.SetActive(false);
		EscapeKeyGate.ignoreEscape = false;
		mainMenuBackButton.enabled = true;
    }
}
