/*
 * Drives one level-select button for either career or quick-race mode. Awake reads the race number
 * from the button's own label, and Start calls Refresh. Refresh uses player progress to decide
 * whether the button is locked, shows the earned stars and a place label, and for quick races
 * picks the map scene name. StartRace, called on click, writes the chosen event into GameSettings.
 * It then either opens the garage menu for career or hands the map and race number to the
 * quick-race selection screen. The stored race number is 1-based, and every settings or profile
 * lookup uses raceNumInt - 1.
 */
using System;
using SgLib;
using UnityEngine;
using UnityEngine.UI;

public class CareerRaceButton : MonoBehaviour {
    #region SETTINGS

    public Sprite          Hawaii;
    public Sprite          Greenfields;
    public Sprite          SandDunes;
    public Sprite          RedRock;
    public Sprite          Locked;
    /// <summary>
    /// Star icons in order; index i is active when the earned count exceeds i, and they share the
    /// parent that Refresh switches on.
    /// </summary>
    public GameObject[]    stars;
    public Text            raceNum;
    public Text            raceRank;
    public GameObject      blackstrip;
    public Color           lockedNumColor;
    public GameObject      lockBg;
    public GameObject      lockicon;
    public GameType        raceType = GameType.Career;
    /// <summary>
    /// 1-based race number parsed from raceNum's text in Awake; button 1 maps to career event or
    /// stage index 0.
    /// </summary>
    private int            raceNumInt;
    /// <summary>
    /// Selects which quick-race league's unlock counter and star record this button reads; career
    /// mode does not use it.
    /// </summary>
    public RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague    league;
    /// <summary>
    /// Scene name picked in Refresh for quick races and passed to OnSelectScene by StartRace; it is
    /// only assigned on the unlocked path.
    /// </summary>
    private string         map;

    #endregion

    #region BUILT_IN

    private void Awake() {
        // The label must hold a plain integer (surrounding whitespace is trimmed), or int.Parse
        // throws a FormatException. Doing this in Awake ensures the number is set before Start
        // calls Refresh.
        raceNumInt = int.Parse(raceNum.text.Trim());
    }

    private void Start() {
        Refresh();
    }

    #endregion

    #region PRIVATE

    /// <summary>
    /// Shows or hides both lock visuals together; callers set the button's interactable state and
    /// number colour separately.
    /// </summary>
    private void Lock(bool locked) {
        lockBg.SetActive(locked);
        lockicon.SetActive(locked);
    }
    /// <summary>
    /// Sets lock visuals, number colour, interactability, stars and rank from PlayerProfile
    /// progress. It runs once from Start, so later progress changes are not shown until Start runs
    /// again.
    /// </summary>
    private void Refresh() {
        bool g2waChecked = false;

        if (raceType == GameType.Career) {
            // Unlocks the first race plus every race up to one past the highest unlocked career
            // stage, e.g. CareerStageUnlocked 3 opens buttons 1 to 4.
            if (g2waChecked || raceNumInt == 1 || raceNumInt <= PlayerProfile.Instance.CareerStageUnlocked + 1) {
                // All four defined maps unlock the button; only an enum value outside those four
                // reaches the default and shows the lock.
                switch (CareerSettings.Instance.Career[raceNumInt - 1]._Map) {
                case CareerSettings.eMaps.Hawaii:
                    Lock(false);
                    break;
                case CareerSettings.eMaps.Greenfields:
                    Lock(false);
                    break;
                case CareerSettings.eMaps.SandDunes:
                    Lock(false);
                    break;
                case CareerSettings.eMaps.RedRock:
                    Lock(false);
                    break;
                default:
                    Lock(true);
                    break;
                }
                raceNum.color = Color.white;
                GetComponent<Button>().interactable = true;


                // star counter
                int starFromRace = PlayerProfile.Instance.GetRewardForCareerEvent(raceNumInt - 1);
                // With zero stars the star row, strip and rank keep whatever state they have in
                // the scene.
                if (starFromRace > 0) {
                    for (int i = 0; i < stars.Length; i++) {
                        stars[i].gameObject.SetActive(starFromRace > i);
                    }
                    stars[0].transform.parent.gameObject.SetActive(true);
                    blackstrip.gameObject.SetActive(true);
                    // race rank
                    raceRank.text = (4 - starFromRace) + Locale.Get("format." + (4 - starFromRace)) + " place";
                    
                }
            } else {
                // Lock
                lockBg.SetActive(true);
                lockicon.SetActive(true);
                raceNum.color = lockedNumColor;
            }
        } else if (raceType == GameType.QUickRace) {
            // for quick race when there is nothing unlocked
            bool check = true;
            switch (league) {
                case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
                    // A stage index above the league's unlocked stage locks the button: with
                    // BLStageUnlocked 2, buttons 1 to 3 are open and button 4 (index 3) is locked.
                    check = (raceNumInt - 1) > RALVENIXQuickRaceSelection.BLStageUnlocked;
                    break;
                case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
                    check = (raceNumInt - 1) > RALVENIXQuickRaceSelection.MLStageUnlocked;
                    break;
                case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
                    check = (raceNumInt - 1) > RALVENIXQuickRaceSelection.PLStageUnlocked;
                    break;
                default:
                    break;
            }
            // lock when not played - desciding if its played through QUICK RACE or CAREER MODE UPGRADE
            if (!g2waChecked && check) {
                Lock(true);
                raceNum.color = lockedNumColor;
                GetComponent<Button>().interactable = false;
            } else {
                // Maps cycle every four races by remainder: 1 GreenFields, 2 Hawaii, 3 SandDunes,
                // 4 RedRock3, and 5 wraps back to GreenFields. These are the same scene names
                // CareerSettings stores for its maps.
                switch (raceNumInt % 4) {
                    case 0:
                        Lock(false);
                        map = "RedRock3";
                        break;
                    case 1:
                        Lock(false);
                        map = "GreenFields";
                        break;
                    case 2:
                        Lock(false);
                        map = "Hawaii";
                        break;
                    case 3:
                        Lock(false);
                        map = "SandDunes";
                        break;
                }
                raceNum.color = Color.white;
                GetComponent<Button>().interactable = true;
                
                // star counter
                int starFromRace = PlayerProfile.Instance.GetStarForQR(league, raceNumInt - 1);
                if (starFromRace > 0) {
                    for (int i = 0; i < stars.Length; i++) {
                        stars[i].gameObject.SetActive(starFromRace > i);
                    }
                    stars[0].transform.parent.gameObject.SetActive(true);
                    // The rank text object is switched on here before its text is filled.
                    raceRank.gameObject.SetActive(true);
                    blackstrip.gameObject.SetActive(true);
                    // race rank
                    raceRank.text = (4 - starFromRace) + Locale.Get("format." + (4 - starFromRace)) + " place";
                }
            }
        }
    }

    #endregion

    #region PUBLIC
    /// <summary>
    /// Click handler. Each branch returns early, before changing race settings, when the grace-play
    /// check reports the event as exhausted.
    /// </summary>
    public void StartRace() {
        
        if (raceType == GameType.Career) {
            // The key is "career-" plus the zero-based event index, e.g. button 5 checks
            // "career-4".
            if (RALVENIXHelper.HasExhaustedGracePlays("career-" + (raceNumInt - 1))) return;
            if (raceNumInt == 1) {
                RALVENIXAnalyticsHelper.LogEvent("FTUE", "Career Level 1 Tap");
            }
            GameSettings.Instance.GameType      = GameType.Career;
            GameSettings.Instance.lastEvent     = GameSettings.LastEvent.Career;
            GameSettings.Instance.lastEventForGA = GameSettings.LastEvent.Career;
            PlayerProfile.Instance.LastPlayedCareerLevel = raceNumInt - 1;

            CareerSettings.sCareerEvent careerEvent = CareerSettings.Instance.Career[raceNumInt - 1];
            GameSettings.Instance.GameMode              = careerEvent._GameMode;
            GameSettings.Instance.currentCareerEvent     = raceNumInt - 1;
            // Event difficulty 0 to 2 is scaled by 3, giving a game difficulty of 0, 3 or 6.
            GameSettings.Instance.difficulty            = careerEvent._Difficulty * 3;
            GameSettings.Instance.opponents             = OpponentsType.Random;
            // Adds one driver for the player on top of the event's listed opponents.
            GameSettings.Instance.NumberOfDrivers       = careerEvent._Opponents.Length + 1;

            // Lap-based modes take the lap count; every other mode takes the checkpoint amount,
            // and the other setting keeps its previous value.
            if (GameSettings.Instance.GameMode == GameMode.Race    ||
                GameSettings.Instance.GameMode == GameMode.Knockout||
                GameSettings.Instance.GameMode == GameMode.ABRace
                ) {
                GameSettings.Instance.laps = careerEvent._Laps;
            } else {
                GameSettings.Instance.checkpointAmmount = careerEvent._CheckPointAmmount;
            }

            // GetMap logs an error and returns an empty string for an index outside the Career
            // array.
            GameSettings.Instance.mapPath   = CareerSettings.Instance.GetMap(raceNumInt - 1);
            GameSettings.Instance.raceTrack = careerEvent._TrackNumber;

            int starCount = PlayerProfile.Instance.GetRewardForCareerEvent(raceNumInt - 1);

            // All race settings are written before the garage opens. A MenuLogic must exist in the
            // scene, or the next line throws a NullReferenceException.
            MenuLogic menulogic = FindObjectOfType<MenuLogic>();
            menulogic.OnShowMenu(menulogic.GarageMenu);
            GameLogic.startSource = "Level Select";
        }
        
        else if (raceType == GameType.QUickRace) {
            GameLogic.startSource = "Level Select";
            // If no selection screen is found, only the last-event fields and start source change
            // and no race is started.
            RALVENIXQuickRaceSelection quickrace = FindObjectOfType<RALVENIXQuickRaceSelection>();
            GameSettings.Instance.lastEvent     = GameSettings.LastEvent.QuickRace;
            GameSettings.Instance.lastEventForGA = GameSettings.LastEvent.QuickRace;
            if (quickrace != null) {
                // The grace key combines the selected league and the zero-based stage, e.g. button
                // 3 checks "qr-" + league + "-2".
                if (RALVENIXHelper.HasExhaustedGracePlays("qr-" + RALVENIXQuickRaceSelection.LeagueSelected + "-" + (raceNumInt - 1))) return;
                quickrace.OnSelectScene(map, raceNumInt);
            }
            
        }
        
    }
    
    #endregion
}
