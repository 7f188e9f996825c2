/*
 * Drives a quick-race setup screen. Each option has a stepper that takes -1 or +1 to cycle through
 * its choices with wraparound, or 0 to redisplay the current one, and writes the result into the
 * GameSettings.Instance singleton. Awake builds the label key lists and finds the map matching
 * GameSettings' mapPath. Start then calls every stepper with 0 so the screen matches the stored
 * settings. Changing the game mode re-runs the length and opponent steppers, because their allowed
 * values depend on the mode. The map stepper also shows a lock for maps missing from the player's
 * unlocked content.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class QuickRace : MonoBehaviour
{
    public Image Lock;
    public Image LockEventImage;
    public Button Next;
    public Button Unlock;


    public Text GameModeText;
    public Text LengthText;
    public Text DifficultyText;
    public Text OpponentText;

    public RectTransform MapScrollviewContent;
    public Text MapNameText;

    [Space(8)]
    public Text TopLabel;
    public Text BottomLabel;

    public GameObject[] DifficultyImages;
    public GameObject[] OpponentImages;
    public GameObject[] GameModeImages;
    public GameObject[] LengthImages;

    /// <summary>
    /// Index into GameSettings.Instance.AllMaps and MapStrings, which list maps in the same order.
    /// </summary>
    private int CurrentMapIndex;
    /// <summary>
    /// Content y target: (CurrentMapIndex + 1) * mapImageHeightOffset; Update adds half an image
    /// height.
    /// </summary>
    private float mapScrollviewtargetOffset = 0;
    private bool scrolling = false;
    private bool quickScroll = false;
    [Space(8)]
    private Dictionary<GameMode, string> GamemodeStrings = new Dictionary<GameMode, string>();
    private List<string> LengthStrings = new List<string>();
    private List<string> LapStrings = new List<string>();
    /// <summary>
    /// Keyed by the 0, 3 and 6 difficulty values that OnDifficultyChange cycles through.
    /// </summary>
    private Dictionary<float, string> DifficultyStrings = new Dictionary<float, string>();
    /// <summary>
    /// OpponentStrings and OpponentCount are parallel. Index 0 is none, then come same-car entries
    /// for 1 to 3 (or 5) opponents, then random entries for the same counts. With MaxOpponents 3
    /// that is 0, then 1-3 same, then 4-6 random.
    /// </summary>
    private List<string> OpponentStrings = new List<string>();
    private List<int> OpponentCount = new List<int>();
    private List<string> MapStrings = new List<string>();

    [Space(16)]
    public GameObject DifficultyHolder;
    public GameObject DifficultyIcon;
    public GameObject OpponentsHolder;
    public GameObject OpponentsIcon;
    public GameObject LengthHolder;
    public GameObject LengthIcon;

    public GameObject[] LengthButtons;
    public GameObject[] OpponentButtons;

    float mapImageHeightOffset = 303;

    private void Awake()
    {
        //Gamemodes
        GamemodeStrings.Add(GameMode.Freeride, "gamemode.FREERIDE");
        GamemodeStrings.Add(GameMode.Jam, "gamemode.JAM");
        GamemodeStrings.Add(GameMode.Collector, "gamemode.COLLECTOR");
        GamemodeStrings.Add(GameMode.Race, "gamemode.TRACK RACE");
        GamemodeStrings.Add(GameMode.Knockout, "gamemode.KNOCK OUT");
		GamemodeStrings.Add(GameMode.ABRace, "gamemode.AB RACE");
        //Difficulty
        DifficultyStrings.Add(0f, "difficulty.EASY");
        DifficultyStrings.Add(3f, "difficulty.NORMAL");
        DifficultyStrings.Add(6f, "difficulty.CHALLENGING");

        OpponentStrings.Add("opponents.NONE");
        OpponentStrings.Add("opponents.1 OPPONENT (SAME CAR)");
        OpponentStrings.Add("opponents.2 OPPONENTS (SAME CAR)");
        OpponentStrings.Add("opponents.3 OPPONENTS (SAME CAR)");
        // The 4 and 5 entries exist only when MaxOpponents exceeds 3, which shifts the indices of
        // the random entries.
        if (GameSettings.Instance.MaxOpponents > 3)
        {
            OpponentStrings.Add("opponents.4 OPPONENTS (SAME CAR)");
            OpponentStrings.Add("opponents.5 OPPONENTS (SAME CAR)");
        }
        OpponentStrings.Add("opponents.1 OPPONENT");
        OpponentStrings.Add("opponents.2 OPPONENTS");
        OpponentStrings.Add("opponents.3 OPPONENTS");
        if (GameSettings.Instance.MaxOpponents > 3)
        {
            OpponentStrings.Add("opponents.4 OPPONENTS");
            OpponentStrings.Add("opponents.5 OPPONENTS");
        }

        OpponentCount.Add(0);
        OpponentCount.Add(1);
        OpponentCount.Add(2);
        OpponentCount.Add(3);
        if (GameSettings.Instance.MaxOpponents > 3)
        {
            OpponentCount.Add(4);
            OpponentCount.Add(5);
        }
        OpponentCount.Add(1);
        OpponentCount.Add(2);
        OpponentCount.Add(3);
        if (GameSettings.Instance.MaxOpponents > 3)
        {
            OpponentCount.Add(4);
            OpponentCount.Add(5);
        }

        //Length
        LengthStrings.Add("NO TIME LIMIT");
        LengthStrings.Add("3 MINUTES");
        LengthStrings.Add("4 MINUTES");
        LengthStrings.Add("5 MINUTES");
        LapStrings.Add("1 LAP");
        LapStrings.Add("2 LAPS");
        LapStrings.Add("3 LAPS");

        //Maps
        for (int i = 0; i < GameSettings.Instance.AllMaps.Length; i++)
        {
            MapStrings.Add(GameSettings.Instance.AllMaps[i].Name);
        }

        //Init
        AnimateMapScrollview(true);
        Lock.gameObject.SetActive(false);

        // Falls back to the first map when no map's Id matches mapPath.
        int curMap = 0;
        for (int i = 0; i < GameSettings.Instance.AllMaps.Length; i++)
        {
            if (GameSettings.Instance.AllMaps[i].Id == GameSettings.Instance.mapPath)
            {
                curMap = i;
                break;
            }
        }
        CurrentMapIndex = curMap;
    }

    void Start()
    {
        // Zero steps mostly just refresh. In Knockout and AB race, though, OnLengthChange forces
        // laps and scoring, and OnOpponentsChange may rewrite the driver count and opponent type.
        OnChangeMap(0);
        OnDifficultyChange(0);
        OnGameModeChange(0);
        OnLengthChange(0);
        OnOpponentsChange(0);
    }

    void Update()
    {
        // Only the quick path moves anything: it snaps the content to the target plus half an
        // image height in one frame. E.g. index 2 gives 3 * 303 + 151.5 = 1060.5. A non-quick
        // request just clears the flags.
        if (scrolling)
        {
            if (quickScroll)
            {
                Vector3 position = MapScrollviewContent.localPosition;
                position.y = mapScrollviewtargetOffset + (mapImageHeightOffset / 2);
                MapScrollviewContent.localPosition = position;
                quickScroll = false;
                scrolling = quickScroll;
            }
            else
            {
                quickScroll = false;
                scrolling = quickScroll;
            }
            
        }
    }

    /// <summary>
    /// Rebuilds the map list, reselects the stored map, marks the quick race as selected and sets
    /// Freeride, without refreshing the displayed options.
    /// </summary>
    public void OnGameModeFreeRide()
    {
        MapStrings = new List<string>();
        //Maps
        for (int i = 0; i < GameSettings.Instance.AllMaps.Length; i++)
        {
            MapStrings.Add(GameSettings.Instance.AllMaps[i].Name);
        }

        int curMap = 0;
        for (int i = 0; i < GameSettings.Instance.AllMaps.Length; i++)
        {
            if (GameSettings.Instance.AllMaps[i].Id == GameSettings.Instance.mapPath)
            {
                curMap = i;
                break;
            }
        }
        CurrentMapIndex = curMap;
        OnSelect();
        GameSettings.Instance.GameMode = GameMode.Freeride;
    }

    public void OnGameModeChange(int dir)
    {
        // Wraps between Freeride and ABRace at the ends; any other step adds dir to the enum
        // value.
        if (dir > 0)
        {
            if (GameSettings.Instance.GameMode == GameMode.ABRace)
            {
                GameSettings.Instance.GameMode = GameMode.Freeride;
            }
            else
            {
                GameSettings.Instance.GameMode += dir;
            }
        }
        else if (dir != 0)
        {
            if (GameSettings.Instance.GameMode == GameMode.Freeride)
            {
                GameSettings.Instance.GameMode = GameMode.ABRace;
            }
            else
            {
                GameSettings.Instance.GameMode += dir;
            }
        }

        // Freeride hides difficulty and opponents; length is also hidden for AB race, whose length
        // is fixed.
        DifficultyHolder.SetActive(GameSettings.Instance.GameMode != GameMode.Freeride);
        DifficultyIcon.SetActive(GameSettings.Instance.GameMode != GameMode.Freeride);
        OpponentsHolder.SetActive(GameSettings.Instance.GameMode != GameMode.Freeride);
        OpponentsIcon.SetActive(GameSettings.Instance.GameMode != GameMode.Freeride);
        LengthHolder.SetActive(GameSettings.Instance.GameMode != GameMode.Freeride && GameSettings.Instance.GameMode != GameMode.ABRace);
        LengthIcon.SetActive(GameSettings.Instance.GameMode != GameMode.Freeride && GameSettings.Instance.GameMode != GameMode.ABRace);

        // Knockout keeps the length panel but hides its first two buttons.
        LengthButtons[0].SetActive(GameSettings.Instance.GameMode != GameMode.Knockout);
        LengthButtons[1].SetActive(GameSettings.Instance.GameMode != GameMode.Knockout);
        OpponentButtons[0].SetActive(true);
        OpponentButtons[1].SetActive(true);

        OnLengthChange(0);
        OnOpponentsChange(0);

        // Clears GameModeImages 0 to 6, so the array needs at least seven entries, then shows the
        // one at the mode's enum value.
        for (int i = 0; i <= 6; i++)
        {
            GameModeImages[i].SetActive(false);
        }

        GameModeImages[(int)GameSettings.Instance.GameMode].SetActive(true);
    }

    public void OnLengthChange(int dir)
    {
        for (int i = 0; i < LengthImages.Length; i++)
        {
            LengthImages[i].SetActive(false);
        }
        // Knockout and AB race ignore dir and fix laps at 3 and 1 with raceLength 0.
        if (GameSettings.Instance.GameMode == GameMode.Knockout)
        {
            GameSettings.Instance.checkpointScore = 1;

            GameSettings.Instance.laps = 3;
            GameSettings.Instance.raceLength = 0;
            LengthImages[2].SetActive(true);
        }
        else if (GameSettings.Instance.GameMode == GameMode.ABRace)
        {
            GameSettings.Instance.checkpointScore = 1;

            GameSettings.Instance.laps = 1;
            GameSettings.Instance.raceLength = 0;
            LengthImages[2].SetActive(true);
        }
        else if (GameSettings.Instance.GameMode == GameMode.Race)
        {
            GameSettings.Instance.checkpointScore = 1;

            // Laps become a 0-based index over LapStrings. E.g. laps 1 with dir -1 gives index 2,
            // so laps becomes 3; laps 3 with dir +1 wraps to 1.
            int lap = GameSettings.Instance.laps - 1;
            if (dir != 0)
            {
                if (lap + dir < 0)
                {
                    lap = LapStrings.Count - 1;
                }
                else if (lap + dir == LapStrings.Count)
                {
                    lap = 0;
                }
                else
                {
                    lap += dir;
                }
            }
            GameSettings.Instance.laps = lap + 1;
            GameSettings.Instance.raceLength = 0;
            LengthImages[2].SetActive(true);
        }
        else if (GameSettings.Instance.GameMode == GameMode.Freeride)
        {
            LengthImages[0].SetActive(true);
        }
        else
        {
            // The remaining modes step checkpointAmmount by 5 within 5 to 25 with wraparound: 25 +
            // 5 goes to 5, and 5 - 5 goes to 25.
            int target = GameSettings.Instance.checkpointAmmount;
            if (target + (dir * 5) <= 0)
            {
                target = 25;
            }
            else if (target + (dir * 5) > 25)
            {
                target = 5;
            }
            else
            {
                target += (dir * 5);
            }
            GameSettings.Instance.checkpointAmmount = target;
            LengthImages[1].SetActive(true);
        }
    }

    public void OnDifficultyChange(int dir)
    {
        // Difficulty cycles 0, 3, 6 with wraparound; images 0, 1 and 2 match those values, and any
        // other value shows image 0.
        if (dir != 0)
        {
            if (dir > 0)
            {
                if (GameSettings.Instance.difficulty == 6)
                {
                    GameSettings.Instance.difficulty = 0;
                }
                else
                {
                    GameSettings.Instance.difficulty += 3;
                }
            }
            else if (dir != 0)
            {
                if (GameSettings.Instance.difficulty == 0)
                {
                    GameSettings.Instance.difficulty = 6;
                }
                else
                {
                    GameSettings.Instance.difficulty -= 3;
                }
            }
        }
        for (int i = 0; i < DifficultyImages.Length; i++)
        {
            DifficultyImages[i].SetActive(false);
        }

        DifficultyImages[GameSettings.Instance.difficulty == 6 ? 2 : GameSettings.Instance.difficulty == 3 ? 1 : 0].SetActive(true);
        
    }

    public void OnOpponentsChange(int dir)
    {
        for (int i = 0; i < OpponentImages.Length; i++)
        {
            OpponentImages[i].SetActive(false);
        }
        if (GameSettings.Instance.GameMode == GameMode.Knockout)
        {
            // Knockout always has 4 drivers. A nonzero step toggles Same and Random; a zero step
            // keeps Random and turns anything else into Same.
            GameSettings.Instance.NumberOfDrivers = 4;
            if (GameSettings.Instance.opponents == OpponentsType.Same && dir != 0 || GameSettings.Instance.opponents == OpponentsType.Random && dir == 0)
            {
                GameSettings.Instance.opponents = OpponentsType.Random;
                OpponentImages[1].SetActive(true);
                // Index 6 (or 8 with the longer list) is the random three-opponent entry, and
                // index 3 the same-car one, matching 4 drivers.
                if (GameSettings.Instance.MaxOpponents == 3)
                {
                    OpponentText.text = OpponentStrings[6];
                }
                else
                {
                    OpponentText.text = OpponentStrings[8];
                }

            }
            else
            {
                GameSettings.Instance.opponents = OpponentsType.Same;
                OpponentImages[0].SetActive(true);
                OpponentText.text = OpponentStrings[3];
            }
            return;
        }
        // Rebuilds the list index from settings: the opponent count, plus MaxOpponents for Random.
        // Example with MaxOpponents 3: 3 drivers and Random give 2 + 3 = 5, the random
        // two-opponent entry.
        int opponents = GameSettings.Instance.NumberOfDrivers - 1;
        
        opponents += GameSettings.Instance.opponents == OpponentsType.Random ? GameSettings.Instance.MaxOpponents : 0;
        opponents += dir;
        // Wraps around the list; index 0 means None, indices up to MaxOpponents mean Same, and the
        // rest mean Random.
        if (opponents >= OpponentStrings.Count)
        {
            opponents = 0;
        }
        else if (opponents < 0)
        {
            opponents = OpponentStrings.Count - 1;
        }
        if (opponents == 0)
        {
            GameSettings.Instance.opponents = OpponentsType.None;
        }
        else
        {
            GameSettings.Instance.opponents = opponents <= GameSettings.Instance.MaxOpponents ? OpponentsType.Same : OpponentsType.Random;
        }
    
        // OpponentCount turns the index back into a count, so the driver count is opponents + 1 in
        // either half.
        GameSettings.Instance.NumberOfDrivers = OpponentCount[opponents] + 1;

        Debug.Log("drivers: " + GameSettings.Instance.NumberOfDrivers + " " + GameSettings.Instance.opponents);

        OpponentText.text = OpponentStrings[opponents];

        if (opponents > 0 && opponents <= GameSettings.Instance.MaxOpponents)
        {
            OpponentImages[0].SetActive(true);
        }
        else if (opponents > GameSettings.Instance.MaxOpponents)
        {
            OpponentImages[1].SetActive(true);
        }
        else if (opponents == 0)
        {
            OpponentImages[2].SetActive(true);
        }

        // Freeride always runs with a single driver, whatever the opponent label shows.
        if (GameSettings.Instance.GameMode == GameMode.Freeride)
        {
            GameSettings.Instance.NumberOfDrivers = 1;
        }
        

    }

    public void OnBack()
    {
        PlayerProfile.Instance.Save();
    }

    public void OnInfo()
    {
    }

    public void OnSelect()
    {
        // Records quick race as both the game type and the last event.
        GameSettings.Instance.GameType = GameType.QUickRace;
        GameSettings.Instance.lastEvent = GameSettings.LastEvent.QuickRace;
    }

    public void OnChangeMap(int dir)
    {
        // Wraps by one step; dir 0 only refreshes the labels, lock state and badge.
        if (CurrentMapIndex + dir < 0)
        {
            CurrentMapIndex = MapStrings.Count - 1;
        }
        else if (CurrentMapIndex + dir == MapStrings.Count)
        {
            CurrentMapIndex = 0;
        }
        else
        {
            CurrentMapIndex += dir;
        }
        AnimateMapScrollview(true);

        TopLabel.text = GameSettings.Instance.AllMaps[CurrentMapIndex].InfoTop;
        BottomLabel.text = GameSettings.Instance.AllMaps[CurrentMapIndex].InfoBottom;

        // A map is locked when its Id is not in the profile's UnlockedContent; Next is then hidden
        // and Unlock shown.
        bool locked = !PlayerProfile.Instance.UnlockedContent.Contains(GameSettings.Instance.AllMaps[CurrentMapIndex].Id);
        Lock.gameObject.SetActive(locked);
        Unlock.gameObject.SetActive(locked);

        Next.gameObject.SetActive(!locked);

        // The badge sprite is loaded from Resources by the path stored on the career event that
        // unlocks this map.
        LockEventImage.sprite = Resources.Load<Sprite>(CareerSettings.Instance.Career[GameSettings.Instance.AllMaps[CurrentMapIndex].UnlockEvent]._EventBadge);

        // mapPath changes only for unlocked maps, so stepping onto a locked map keeps the last
        // unlocked selection.
        if (!locked)
        {
            GameSettings.Instance.mapPath = GameSettings.Instance.AllMaps[CurrentMapIndex].Id;
        }
    }

    private void AnimateMapScrollview(bool quick = false)
    {
        quickScroll = quick;
        scrolling = true;
        mapScrollviewtargetOffset = (CurrentMapIndex + 1) * mapImageHeightOffset;
    }
}
/// <summary>
/// Serializable record of a quick race's mode, opponent count and length.
/// </summary>
[System.Serializable]
public class QuickRaceInfo
{
    [SerializeField] public GameMode mode;
    [SerializeField] public int opponentCount;
    [SerializeField] public int length;

}
