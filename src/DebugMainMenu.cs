/*
 * Builds a debug menu with one cloned button per map in GameSettings, a driver count kept between
 * 1 and 8, and highlight rows for input type and game mode. Clicking a map button stores the
 * driver count in GameSettings and loads the scene named by that map's Id. Start also forces Jam
 * mode and vehicle index 0 before drawing the highlights.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugMainMenu : MonoBehaviour
{
	public Canvas canvas;

	public Text playerCountLabel;

	public Button templateB;

	public Button[] controlButtons;
	public Button[] gamemodeButtons;

	public Slider BrakeOnSteerSlider;

	private int playerCount = 8;

	void Start()
	{
		// Buttons go three to a row: x runs 128, 384, 640, then reaches 896, which is at least
		// 768, so x resets to 128 and the row drops 128 pixels, starting 64 below the top.
		float posX = 128;
		float posY = Screen.height - 64;

		foreach(MapInfo map in GameSettings.Instance.AllMaps)
		{
			Button bt = Instantiate(templateB);
			bt.transform.parent = canvas.transform;
			bt.GetComponent<RectTransform>().position = new Vector3(posX, posY, 0);
			// The button's name carries the map Id that StartMap later hands to LoadLevel.
			bt.name = map.Id;
			
			bt.transform.GetComponentInChildren<Text>().text = map.Name;
			
			bt.onClick.RemoveAllListeners();
			UnityEngine.Events.UnityAction action = delegate() {
				StartMap(bt.gameObject);
			};
			bt.onClick.AddListener(action);
			
			posX += 256;
			
			if(posX >=768)
			{
				posX = 128;
				posY -= 128;
			}
		}

		Application.targetFrameRate = 60;

		playerCount = GameSettings.Instance.NumberOfDrivers;
		playerCountLabel.text = "Drivers: " + playerCount;

		GameSettings.Instance.GameMode = GameMode.Jam;
		PlayerProfile.Instance.PlayerVehicleIndex = 0;

		RefreshControls();
		RefreshGameModes();

		BrakeOnSteerSlider.value = PlayerProfile.Instance.BrakeOnSteer;
	}
	
	void Update()
	{
	}

	public void OnLessPlayer()
	{
		// Keeps the count from falling below 1, e.g. at 1 it stays 1; OnMoarPlayer caps it at 8
		// the same way.
		playerCount = playerCount -1 >= 1 ? playerCount -1 : 1;
		playerCountLabel.text = "Drivers: " + playerCount;
	}

	public void OnMoarPlayer()
	{
		playerCount = playerCount +1 <= 8 ? playerCount + 1 : 8;
		playerCountLabel.text = "Drivers: " + playerCount;
	}

	public void StartMap(GameObject go)
	{
		GameSettings.Instance.NumberOfDrivers = playerCount;
		Application.LoadLevel(go.name);
	}

	public void SwitchControl(int type)
	{
		PlayerProfile.Instance.InputType = (InputType) type;
		RefreshControls();
	}

	public void SwitchGameMode(int gm)
	{
		GameSettings.Instance.GameMode = (GameMode) gm;
		RefreshGameModes();
	}

	void RefreshControls()
	{
		// Only the button whose index equals the InputType's integer value shows its "sel" child,
		// so the button order must match the enum order; RefreshGameModes works the same way for
		// GameMode.
		for(int i=0; i< controlButtons.Length; ++i)
		{
			controlButtons[i].transform.Find("sel").GetComponent<Image>().gameObject.SetActive(i == (int) PlayerProfile.Instance.InputType);
		}
	}

	void RefreshGameModes()
	{
		for(int i=0; i< gamemodeButtons.Length; ++i)
		{
			gamemodeButtons[i].transform.Find("sel").GetComponent<Image>().gameObject.SetActive(i == (int) GameSettings.Instance.GameMode);
		}
	}

	public void OnBoSChanged()
	{
	}

	public void OnBack()
	{
		Application.LoadLevel(0);
	}
}
