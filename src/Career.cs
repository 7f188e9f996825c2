/*
 * Drives the career event selection screen. Awake fills lookup tables, and Start restores the last
 * played event through OnCareerEventChange(0). That method wraps the event index, sets the lock,
 * unlock and next states, fills the prize and label texts, and writes the event's setup into the
 * shared GameSettings. OnUnlock confirms through a dialog before UnlockWithMoney spends coins on
 * the next stage. OnNext charges the entry prize and opens the garage, keeping the amount in
 * backPrize so OnEnable adds it back later; AnimateMapScrollview only records a scroll request
 * that Update applies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;



public class Career : MonoBehaviour
{
	
	
	private Dictionary <GameMode, string> GamemodeStrings = new Dictionary<GameMode, string> ();
	/// <summary>
	/// Keys 0, 3 and 6 match the `_Difficulty * 3` value written to GameSettings.difficulty; for
	/// example, a difficulty of 1 becomes 3.0, the NORMAL key.
	/// </summary>
	private Dictionary <float, string> DifficultyStrings = new Dictionary<float, string> ();
	private List <string> MapStrings = new List<string>();
	
	/// <summary>
	/// Maps a map name to its image slot in the scroll view. Every name returned by
	/// CareerSettings.GetMap must be one of these keys, or the indexer in OnCareerEventChange
	/// throws KeyNotFoundException.
	/// </summary>
	private Dictionary <string, int> Images = new Dictionary<string, int>();
	
	
	public Image[] GameModeIcon;
	public Text GameModeText;
	
	public Image[] LengthIcon;
	public Text LengthText;
	
	public Image[] DifficultyIcon;
	public Text DifficultyText;
	
	public Image[] OpponentIcon;
	public Text OpponentText;
	
	public RectTransform MapScrollviewContent;
	public Text MapNameText;
	
	public Image Lock;
	
	[Space (8)]
	public Text EventPrize;
	public Text RewardFirstPrize;
	public Text RewardSecondPrize;
	public Text RewardThirdPrize;
	
	[Space (8)]
	public Image Badge;
	public Image RewardPlate;
	public Image[] RewardStars;
	public Text Position;
	public Text PositionBASZ;
	
	[Space (8)]
	public Text TopLabel;
	public Text BottomLabel;
	
	[Space (8)]
	public GameObject NextButton;
	public GameObject UnlockButton;
	
	int CurrentMapIndex = 0;
	
	/// <summary>
	/// Each map image is this tall, so map index 2 gives a target of 606, and the quick scroll sets
	/// y to 606 + 151.5 = 757.5.
	/// </summary>
	float mapImageHeightOffset = 303.0f;
	float mapScrollviewtargetOffset = 0.0f;
	bool scrolling = false;
	bool quickScroll = false;
	
	int currentCareer;
	
	/// <summary>
	/// Read at 4 - rewardStatus - 1: status 3 uses entry 0, 2 uses 1, 1 uses 2, and 0 uses the
	/// black entry while the plate is hidden.
	/// </summary>
	Color[] rewardPlateColor = new Color[]{new Color(1, 0.89411765f, 0), new Color(0.8039216f, 0.8039216f, 0.8039216f), new Color(0.9019608f, 0.61960787f, 0.18431373f), new Color(0,0,0)};
	
	void Awake ()
	{
		GamemodeStrings.Add (GameMode.Freeride, "gamemode.FREERIDE");
		GamemodeStrings.Add (GameMode.Jam, "gamemode.JAM");
		GamemodeStrings.Add (GameMode.Collector, "gamemode.COLLECTOR");
		GamemodeStrings.Add (GameMode.Race, "gamemode.TRACK RACE");
		GamemodeStrings.Add (GameMode.Knockout, "gamemode.KNOCK OUT");
		GamemodeStrings.Add (GameMode.ABRace, "gamemode.AB RACE");
		
		DifficultyStrings.Add (0.0f, "difficulty.EASY");
		DifficultyStrings.Add (3.0f, "difficulty.NORMAL");
		DifficultyStrings.Add (6.0f, "difficulty.CHALLENGING");
		
		Images.Add ("Autumn", 0);
		Images.Add ("GreenFields", 1);
		Images.Add ("Hawaii", 2);
		Images.Add ("RedRock3", 3);
		Images.Add ("SandDunes", 4);
		
		
		
		for(int i = 0; i < GameSettings.Instance.AllMaps.Length; i++)
		{
			MapStrings.Add (GameSettings.Instance.AllMaps[i].Name);
		}
		
		OpponentText.text = string.Format("opponents.formats", 0);
		
		// CurrentMapIndex is still 0 here, so the first Update jumps the content to the first
		// image.
		AnimateMapScrollview(true);	
	}
	
	void Start()
	{
		
		currentCareer = PlayerProfile.Instance.LastPlayedCareerLevel;
		// A step of 0 re-applies the restored event without moving the index.
		OnCareerEventChange(0);
				
	}
	
	void Update()
	{
		if(scrolling)
		{
			if(quickScroll)
			{
				Vector3 temp = MapScrollviewContent.localPosition;
				temp.y = mapScrollviewtargetOffset + mapImageHeightOffset / 2;
				MapScrollviewContent.localPosition = temp;
				
				quickScroll =scrolling = false;
			}
			else
			{
				// On the non-quick path the request is only cleared; the content is not moved.
				quickScroll = scrolling = false;
			}
		}
	}
	
	
	public void OnCareerEventChange (int dir)
	{
		// Wrapping handles one step past either end: with 10 events, 0 stepped by -1 becomes 9,
		// and 9 stepped by +1 becomes 0.
		currentCareer += dir;
		if(currentCareer < 0)
		{
			currentCareer = CareerSettings.Instance.Career.Length-1;
		}
		if(currentCareer >= CareerSettings.Instance.Career.Length)
		{
			currentCareer = 0;
		}
		// Only the stage right after CareerStageUnlocked offers Unlock; later stages show neither
		// button. Only unlocked events are stored as LastPlayedCareerLevel.
		if(currentCareer > PlayerProfile.Instance.CareerStageUnlocked)
		{
			if(currentCareer > PlayerProfile.Instance.CareerStageUnlocked +1)
			{
				UnlockButton.SetActive(false);
				NextButton.SetActive(false);
			}
			else
			{
				UnlockButton.SetActive(true);
				NextButton.SetActive(false);
			}
			
			if(Lock != null)
			{
				Lock.gameObject.SetActive(true);
			}
		}
		else
		{
			if(Lock != null)
			{
				Lock.gameObject.SetActive(false);
			}
			UnlockButton.SetActive(false);
			NextButton.SetActive(true);
		
			PlayerProfile.Instance.LastPlayedCareerLevel = currentCareer;
		}
		
		CareerSettings.sCareerEvent currentEvent = CareerSettings.Instance.Career[currentCareer];
		
		if(currentEvent.EventPrize > 0)
		{
			EventPrize.text = "$"+currentEvent.EventPrize;
			
		}
		else
		{
			EventPrize.text = string.Empty;
		}
		RewardFirstPrize.text = "$"+currentEvent.Rewards.first;
		RewardSecondPrize.text = "$"+currentEvent.Rewards.second;
		RewardThirdPrize.text = "$"+currentEvent.Rewards.third;
		
		 TopLabel.text  = currentEvent._EventName;
		BottomLabel.text = currentEvent._EventDesc;
		// The event's mode, difficulty, drivers and track go into GameSettings whenever an event
		// is shown, locked or not.
		GameSettings.Instance.GameMode = currentEvent._GameMode;
		for(int i = 0; i < GameModeIcon.Length; i++)
		{
			// Icon slots follow the GameMode enum's integer values.
			GameModeIcon[i].gameObject.SetActive ((int)currentEvent._GameMode == i);
		}
		GameSettings.Instance.currentCareerEvent = currentCareer;
		
		GameSettings.Instance.difficulty = currentEvent._Difficulty * 3;
		for(int i = 0; i < DifficultyIcon.Length; i++)
		{
			DifficultyIcon[i].gameObject.SetActive(currentEvent._Difficulty == i);
		}
		
		GameSettings.Instance.opponents = OpponentsType.Random;
		
		// The +1 counts the player alongside the listed opponents.
		GameSettings.Instance.NumberOfDrivers = currentEvent._Opponents.Length + 1;
		
		// Race modes take a lap count; the other modes take a checkpoint count instead.
		if(GameSettings.Instance.GameMode == GameMode.Race
		   || GameSettings.Instance.GameMode == GameMode.Knockout
		   || GameSettings.Instance.GameMode == GameMode.ABRace)
		{
			GameSettings.Instance.laps = currentEvent._Laps;
		}
		else
		{
			GameSettings.Instance.checkpointAmmount = currentEvent._CheckPointAmmount;
		}
		LengthIcon[2].gameObject.SetActive(GameSettings.Instance.GameMode == GameMode.Race
		   || GameSettings.Instance.GameMode == GameMode.Knockout
		   || GameSettings.Instance.GameMode == GameMode.ABRace);
		
		LengthIcon[1].gameObject.SetActive(GameSettings.Instance.GameMode == GameMode.Collector
										   || GameSettings.Instance.GameMode == GameMode.Jam);
		
		CurrentMapIndex = Images[CareerSettings.Instance.GetMap(currentCareer)];
		
		GameSettings.Instance.mapPath = CareerSettings.Instance.GetMap(currentCareer);
		GameSettings.Instance.raceTrack = currentEvent._TrackNumber;
		
		AnimateMapScrollview(true);
				
		// With rewardStatus 3 all three stars show and Position reads "1"; with 0 no star or plate
		// shows and Position reads "4".
		int rewardStatus = PlayerProfile.Instance.GetRewardForCareerEvent(currentCareer);
		for(int i = 0; i < RewardStars.Length; i++){RewardStars[i].gameObject.SetActive(rewardStatus > i);}
		RewardPlate.gameObject.SetActive(rewardStatus > 0);
		RewardPlate.color = rewardPlateColor[4-rewardStatus-1];
		
		Position.text = ""+(4-rewardStatus);
		
		Badge.sprite = Resources.Load<Sprite>(currentEvent._EventBadge);
	}
	
	public void OnUnlock ()
	{
		CareerSettings.sCareerEvent currentEvent = CareerSettings.Instance.Career[currentCareer];
		
		// Without enough coins, nothing happens and no dialog opens.
		if ( currentEvent.UnlockPrize <= PlayerProfile.Instance.Coins )
		{
			string message = " $" + currentEvent.UnlockPrize.ToString() + "\n";
			Dialog.Instance.ShowDialog(string.Empty, message, eDialogButton.OkCancel, new Dialog.onEventOK(UnlockWithMoney));
		}
		
		
	}
	
	private void UnlockWithMoney()
	{
		// The stage is checked again so that only the stage right after the unlocked one can be
		// bought. Refreshing afterwards shows Next for it.
		if(currentCareer == PlayerProfile.Instance.CareerStageUnlocked + 1)
		{
			CareerSettings.sCareerEvent currentEvent = CareerSettings.Instance.Career[currentCareer];
			
			PlayerProfile.Instance.Coins -= currentEvent.UnlockPrize;
			PlayerProfile.Instance.CareerStageUnlocked = currentCareer;
			PlayerProfile.Instance.Save();
			
			OnCareerEventChange(0);
		}
	}
	
	void OnEnable ()
	{
		// Gives back the entry prize charged by OnNext once this component is enabled again, then
		// clears it so it is added only once.
		if(backPrize > 0)
		{
			PlayerProfile.Instance.Coins += backPrize;
			backPrize = 0;
		}
	}
	
	int backPrize = 0;
	
	public void OnNext(MenuLogic main)
	{
		
		
		GameSettings.Instance.GameType = GameType.Career;
		GameSettings.Instance.lastEvent = GameSettings.LastEvent.Career;
		
		
		// When the player cannot pay, backPrize is reset and the garage is not opened.
		backPrize = CareerSettings.Instance.Career[currentCareer].EventPrize;
		if(backPrize <= PlayerProfile.Instance.Coins)
		{
			
			PlayerProfile.Instance.Coins -= backPrize;
			PlayerProfile.Instance.Save();
			
			main.OnShowMenu(main.GarageMenu);
		}
		else
		{
			backPrize = 0;
		}
	}
	
	
	public void OnBack()
	{
		// Stores the shown event even when it is locked, unlike OnCareerEventChange.
		PlayerProfile.Instance.LastPlayedCareerLevel= currentCareer;
		PlayerProfile.Instance.Save();
		
	}
	
	private void AnimateMapScrollview(bool quick = false)
	{
		// The request is consumed by Update on the next frame.
		quickScroll = quick;
		scrolling = true;
		
		mapScrollviewtargetOffset = (CurrentMapIndex)*mapImageHeightOffset;
	}
}
