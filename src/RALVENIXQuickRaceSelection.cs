/*
 * Drives quick-race league and race selection in the menu and turns the chosen race's
 * QuickRaceInfo into GameSettings values for the next match. A Select method records the league in
 * the static LeagueSelected and shows that league's race panel; OnSelectScene then reads the race
 * from the instance arrays. The static NextLevel advances currentRace and sets up the following
 * race from the static copies that Start fills. League, race index and race tables are static, so
 * NextLevel can run after this object is gone, provided Start has run once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class RALVENIXQuickRaceSelection : MonoBehaviour {

  /// <summary>
  /// Per-league progress counters in PlayerPrefs, 0 until set; the setters do not call Save.
  /// </summary>
  public static int BLStageUnlocked
  {
    get { return PlayerPrefs.GetInt("RALVENIX_BLProgress", 0); }
    set { PlayerPrefs.SetInt("RALVENIX_BLProgress", value); }
  }
  
  public static int MLStageUnlocked
  {
    get { return PlayerPrefs.GetInt("RALVENIX_MLProgress", 0); }
    set { PlayerPrefs.SetInt("RALVENIX_MLProgress", value); }
  }

  public static int PLStageUnlocked
  {
    get { return PlayerPrefs.GetInt("RALVENIX_PLProgress", 0); }
    set { PlayerPrefs.SetInt("RALVENIX_PLProgress", value); }
  }

  public enum RALVENIXQuickRaceLeague
  {
    BeginnerLeague,
    MediumLeague,
    ProLeague
  }
  public Button mediumLeagueButton;
  public Button proLeagueButton;
  /// <summary>
  /// Holds the league from the last Select call and starts at BeginnerLeague, the enum default;
  /// NextLevel and RALVENIXHelper.GetChapterStringGA also read it.
  /// </summary>
  public static RALVENIXQuickRaceLeague LeagueSelected;

  public QuickRaceInfo[] BeginnerLeagueRaces;
  public QuickRaceInfo[] MediumLeagueRaces;
  public QuickRaceInfo[] ProLeagueRaces;
  /// <summary>
  /// Static copies of the inspector arrays, filled in Start; NextLevel reads only these.
  /// </summary>
  public static QuickRaceInfo[] BeginnerLeagueRaces_ST;
  public static QuickRaceInfo[] MediumLeagueRaces_ST;
  public static QuickRaceInfo[] ProLeagueRaces_ST;
  public GameObject raceSelection;
  public GameObject leagueSelection;
  public GameObject BLRaces;
  public GameObject MLRaces;
  public GameObject PLRaces;
  public MenuLogic Menu;
  public GameObject MenuObject;
  /// <summary>
  /// Zero-based index into the selected league's race array; OnSelectScene sets it from a one-based
  /// race number and NextLevel increments it.
  /// </summary>
  public static int currentRace;

  private void Awake()
  {
    // Every selector whose name lacks "freedrive" hides its league panels and itself here. Because
    // the object is deactivated, Start, and with it the static race arrays, waits until the object
    // is first shown.
    if (!gameObject.name.ToLower().Contains("freedrive"))
    {
      if(BLRaces != null)BLRaces.SetActive(false);
      if (MLRaces != null) MLRaces.SetActive(false);
      if (PLRaces != null) PLRaces.SetActive(false);
      this.gameObject.SetActive(false);
    }
  }

  void OnEnable(){
    // Escape handling stays suppressed while this selector is enabled, and OnDisable lifts it.
    EscapeKeyGate.ignoreEscape = true;
    leagueSelection.SetActive(true);
    if (raceSelection)
      raceSelection.SetActive(false);

    if(mediumLeagueButton)
    {
      mediumLeagueButton.interactable = RALVENIXHelper.IsQRMLUnlocked;
      // Each button needs a child named Locked; transform.Find returns null without one, and the
      // call then fails.
      mediumLeagueButton.transform.Find("Locked").gameObject.SetActive(!RALVENIXHelper.IsQRMLUnlocked);
    }

    if (proLeagueButton)
    {
      proLeagueButton.interactable = RALVENIXHelper.IsQRPLUnlocked;
      proLeagueButton.transform.Find("Locked").gameObject.SetActive(!RALVENIXHelper.IsQRPLUnlocked);
    }
  }

  private void OnDisable()
  {
    EscapeKeyGate.ignoreEscape = false;
  }

  // Use this for initialization
  void Start () {
    BeginnerLeagueRaces_ST = BeginnerLeagueRaces;
    MediumLeagueRaces_ST = MediumLeagueRaces;
    ProLeagueRaces_ST = ProLeagueRaces;
    // Max throws on an empty array, so each league needs at least one race set in the inspector.
    Debug.Log("MAX OPPONENT COUNT: " + BeginnerLeagueRaces.Max(r => r.opponentCount) + ", " + Mathf.Max(MediumLeagueRaces.Max(r => r.opponentCount)) + " ," + ProLeagueRaces.Max(r => r.opponentCount));
  }

  public void SelectBL(){
    RALVENIXAnalyticsHelper.LogEvent ("Select QR - BL");
    LeagueSelected = RALVENIXQuickRaceLeague.BeginnerLeague;
    ShowRaceSelection();
  }

  public void SelectML(){
    RALVENIXAnalyticsHelper.LogEvent ("Select QR - ML");
    LeagueSelected = RALVENIXQuickRaceLeague.MediumLeague;
    ShowRaceSelection();
  }

  public void SelectPL(){
    RALVENIXAnalyticsHelper.LogEvent ("Select QR - PL");
    LeagueSelected = RALVENIXQuickRaceLeague.ProLeague;
    ShowRaceSelection();
  }

  public void ShowLeagueSelection(){
    leagueSelection.SetActive(true);
    raceSelection.SetActive(false);
  }

  /// <summary>
  /// Hides all three race panels, then shows only the selected league's panel and sets GameSettings
  /// difficulty to 0, 3 or 6 for beginner, medium and pro.
  /// </summary>
  public void ShowRaceSelection(){
    leagueSelection.SetActive(false);
    BLRaces.SetActive(false);
    MLRaces.SetActive(false);
    PLRaces.SetActive(false);
    switch(LeagueSelected)
    {
      case RALVENIXQuickRaceLeague.BeginnerLeague:
        GameSettings.Instance.difficulty = 0f;
        BLRaces.SetActive(true);
        break;
      case RALVENIXQuickRaceLeague.MediumLeague:
        GameSettings.Instance.difficulty = 3f;
        MLRaces.SetActive(true);
        break;
      case RALVENIXQuickRaceLeague.ProLeague:
        GameSettings.Instance.difficulty = 6f;
        PLRaces.SetActive(true);
        break;
      default:
        break;
    }
    raceSelection.SetActive(true);
  }

  void ShowRaceInfo(){

  }

  public void OnSelectScene(string map,int raceNumInt)
  {
    // raceNumInt is one-based, so a button passing 3 selects index 2 of the league's array.
    RALVENIXQuickRaceSelection.currentRace = raceNumInt - 1;
    QuickRaceInfo r = null;
    string leagueStr = string.Empty;
    switch (LeagueSelected)
    {
      case RALVENIXQuickRaceLeague.BeginnerLeague:
        r = BeginnerLeagueRaces[currentRace];
        break;
      case RALVENIXQuickRaceLeague.MediumLeague:
        r = MediumLeagueRaces[currentRace];
        break;
      case RALVENIXQuickRaceLeague.ProLeague:
        r = ProLeagueRaces[currentRace];
        break;
    }

    // Laps come from the race length, except ABRace, which runs one lap. Knockout overrides this
    // with one lap per opponent: 5 opponents give 6 drivers and 5 laps. Jam and Collector also use
    // the length as the checkpoint amount.
    GameSettings.Instance.laps = r.mode != GameMode.ABRace ? r.length : 1;
    GameSettings.Instance.GameMode = r.mode;
    GameSettings.Instance.NumberOfDrivers = r.opponentCount + 1;
    if (r.mode == GameMode.Knockout){
      GameSettings.Instance.laps = GameSettings.Instance.NumberOfDrivers - 1;
    }
    if (r.mode == GameMode.Jam || r.mode == GameMode.Collector)
    {
      GameSettings.Instance.checkpointAmmount = r.length;
    }
    GameSettings.Instance.mapPath = map;
    GameSettings.Instance.GameType = GameType.QUickRace;
    GameSettings.Instance.lastEvent = GameSettings.LastEvent.QuickRace;
    
    // Stores the settings and switches the menu view; unlike NextLevel, this method loads no scene
    // itself.
    Menu.OnShowMenu(MenuObject);	
  }
  
  /// <summary>
  /// Returns false and changes nothing when currentRace is already the league's last index.
  /// Otherwise it increments the index, configures the race the same way OnSelectScene does, and
  /// loads LoadingScene.
  /// </summary>
  internal static bool NextLevel(){
    string map = "GreenLand";
    QuickRaceInfo r = null;
    string  leagueStr = string.Empty;
    switch (LeagueSelected)
    {
      case RALVENIXQuickRaceLeague.BeginnerLeague:
        if (currentRace == BeginnerLeagueRaces_ST.Length - 1) return false;
        r = BeginnerLeagueRaces_ST[++currentRace];
        break;
      case RALVENIXQuickRaceLeague.MediumLeague:
        if (currentRace == MediumLeagueRaces_ST.Length - 1) return false;
        r = MediumLeagueRaces_ST[++currentRace];
        break;
      case RALVENIXQuickRaceLeague.ProLeague:
        if (currentRace == ProLeagueRaces_ST.Length - 1) return false;
        r = ProLeagueRaces_ST[++currentRace];
        break;
    }

    // The map rotates with the index: 0 GreenLand, 1 Sahara Desert, 2 IceLand, 3 Taklimakan, so
    // index 6 gives IceLand. First throws unless AllMaps contains a map with that Name, and the
    // map's Id is what gets stored.
    switch (currentRace % 4)
    {
      case 0:
        map = "GreenLand";
        break;
      case 1:
        map = "Sahara Desert";
        break;
      case 2:
        map = "IceLand";
        break;
      case 3:
        map = "Taklimakan";
        break;
    }

    GameSettings.Instance.laps = r.mode != GameMode.ABRace ? r.length : 1;
    GameSettings.Instance.GameMode = r.mode;
    GameSettings.Instance.NumberOfDrivers = r.opponentCount + 1;
    if (r.mode == GameMode.Knockout){
      GameSettings.Instance.laps = GameSettings.Instance.NumberOfDrivers - 1;
    }
    if (r.mode == GameMode.Jam || r.mode == GameMode.Collector)
    {
      GameSettings.Instance.checkpointAmmount = r.length;
    }
    GameSettings.Instance.mapPath = GameSettings.Instance.AllMaps.First(m => m.Name == map).Id;
    GameSettings.Instance.GameType = GameType.QUickRace;
    GameSettings.Instance.lastEvent = GameSettings.LastEvent.QuickRace;
    UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
    return true;
  }

  /// <summary>
  /// Takes laps straight from the length without the ABRace and Knockout handling above, copies the
  /// length to targetScore for Jam, and saves the player profile.
  /// </summary>
  private static void SetupQR(string map, QuickRaceInfo currentRace)
  {
    GameSettings.Instance.laps = currentRace.length;
    GameSettings.Instance.GameMode = currentRace.mode;
    GameSettings.Instance.NumberOfDrivers = currentRace.opponentCount + 1;
    if (currentRace.mode == GameMode.Jam)
    {
      GameSettings.Instance.targetScore = currentRace.length;
    }
    GameSettings.Instance.mapPath = map;
    GameSettings.Instance.GameType = GameType.QUickRace;
    GameSettings.Instance.lastEvent = GameSettings.LastEvent.QuickRace;
    PlayerProfile.Instance.Save();
  }

  public void OnGameModeFreeRide(string map){
    GameSettings.Instance.mapPath = map;
    // OnSelect only sets the game type and last event, so calling it before the driver count and
    // mode are set does not change the result; free ride uses a single driver.
    OnSelect();
    GameSettings.Instance.NumberOfDrivers = 1;
    GameSettings.Instance.GameMode = GameMode.Freeride;
  }

  public void OnSelect()
  {
    GameSettings.Instance.GameType = GameType.QUickRace;
    GameSettings.Instance.lastEvent = GameSettings.LastEvent.QuickRace;
  }
}
