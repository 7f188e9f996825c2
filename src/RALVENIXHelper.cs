/*
 * Static helpers for alerts and wait dialogs shown through Prime31's Android plugin, counters and
 * flags kept in PlayerPrefs, store price formatting, analytics chapter strings and an offline
 * grace-play check. Each PlayerPrefs setter here calls PlayerPrefs.Save at once, and EarnedCoins
 * is kept in P31Prefs instead. HasExhaustedGracePlays combines the stored GracePlayLevels array
 * with RALVENIXDynamicConstants.GRACEPLAYS to decide whether a level may start without a
 * connection. GetChapterStringGA reads GameSettings and the static league and race state on
 * RALVENIXQuickRaceSelection, so its result reflects the race that was last chosen.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using ProgressBar;
using System.Globalization;

public static class RALVENIXHelper {

  #region --------------------WEBLINKS----------------------
  internal const string RateUsURL = "";
  public const string InterstitialLink = "";
  public const string FEEDBACK_ID = "";
  public const string IronsourceAppKey = "";
  public const string mopubBannerPhoneID = "";
  public const string mopubBannerTabID = "";
  public const string mopubInterstitialPhoneID = "";
  public const string mopubInterstitialTabID = "";
  public const string IAP_API_KEY = "";
  public const string ACH_ROOKIE_RACER = "";
  public const string ACH_TALENTED_RACER = "";
  public const string ACH_SKILLED_RACER = "";
  public const string ACH_SEASONED_RACER = "";
  public const string ACH_EXPERT_RACER = "";
  public const ushort PNS = 122;
  private const string MoreGameUrl = "";
  private const string ComingSoonUrl = "";
  private const string FeedbackUrl = "";

  private static bool isDirectGarage = false;
  internal static bool IsDirectShop = false;

  internal static bool isURLOpened;//for not to show ads while opening a URL
  internal const string PRIVACY_POLICY_URL = "";


  #endregion

  #region ------------------UI and GLOBAL METHODS-----------------------
  public static void OpenMoreGames(){
  }

  public static void ComingSoonGames() {
  }

  public static void FeedBackUrl() {
  }

  /// <summary>
  /// Shows the alert and then logs an error; ShowAlert also logs a warning, so one call writes two
  /// log lines.
  /// </summary>
  public static void NoNetwork() {
    ShowAlert("No Internet connection", "You are not connected to the Internet. Please try again later.");
    Debug.LogError("No Internet connection");
  }

  /// <summary>
  /// Pair this with HideWaitMessage, which closes the progress dialog opened here; the dialog title
  /// is left empty.
  /// </summary>
  public static void ShowWaitMessage(string msg = "Please wait...") {
    Prime31.EtceteraAndroid.showProgressDialog(string.Empty, msg);
  }

  public static void HideWaitMessage() {
    Prime31.EtceteraAndroid.hideProgressDialog();
  }

  public static void ShowAlert(string title, string msg) {
    Debug.LogWarning(title + " - " + msg);
    Prime31.EtceteraAndroid.showAlert(title, msg, "OK");
  }

  public static int SessionCount
  {
    get
    {
      return PlayerPrefs.GetInt("RALVENIX_SESSION_COUNT", 0);
    }
    set
    {
      PlayerPrefs.SetInt("RALVENIX_SESSION_COUNT", value);
      PlayerPrefs.Save();
    }
  }

  public static string[] GracePlayLevels{
    // Passes string.Empty and 99 as the fallback value and size; filled slots hold the trimmed,
    // lower-cased level names written by HasExhaustedGracePlays.
    get { return PlayerPrefsX.GetStringArray("RALVENIX_GRACEPLAYS", string.Empty, 99); }
    set { PlayerPrefsX.SetStringArray("RALVENIX_GRACEPLAYS", value); PlayerPrefs.Save();}
  }

  public static int LaunchCount
  {
    get { return PlayerPrefs.GetInt("RALVENIX_LAUNCH_COUNT", 0); }
    set { PlayerPrefs.SetInt("RALVENIX_LAUNCH_COUNT", value); PlayerPrefs.Save(); }
  }


  public static int LevelLaunchCount
  {
    get { return PlayerPrefs.GetInt("RALVENIX_LAUNCH_COUNT_LEVEL", 0); }
    set { PlayerPrefs.SetInt("RALVENIX_LAUNCH_COUNT_LEVEL", value); PlayerPrefs.Save(); }
  }

  public static int WinCount
  {
    get { return PlayerPrefs.GetInt("RALVENIX_WinCount", 0); }
    set { PlayerPrefs.SetInt("RALVENIX_WinCount", value); PlayerPrefs.Save(); }
  }

  public static bool IsDirectGarage
  {
    get { return isDirectGarage; }
    set { isDirectGarage = value; }
  }

  public static int DAYS_SINCE_FIRST_LAUNCH {
    get {
      DateTime now = DateTime.UtcNow;
      // Needs FIRST_LAUNCHED_ON to hold a tick count set elsewhere, read against UtcNow; an unset
      // key returns an empty string, which long.Parse rejects. Days truncates, so 47 hours gives
      // 1.
      DateTime first = new DateTime(long.Parse(PlayerPrefs.GetString("FIRST_LAUNCHED_ON")));
      TimeSpan interval = now.Subtract(first);
      return interval.Days;
    }
  }

  public static void LetterboxIFiPhoneX(Camera cam = null){
  }

  /// <summary>
  /// Returns null when the list is null or no SKU matches, and SingleOrDefault throws if two SKUs
  /// share the id. Otherwise it joins the currency code and price and removes every occurrence of
  /// INR: for code USD the result is "USD " followed by the price, while for code INR only a
  /// leading space and the price remain.
  /// </summary>
  public static string GetStorePrice(List<Prime31.GoogleSkuInfo> skus,string id) {
    if(skus == null) {
      return null;
    }
    var sku = skus.SingleOrDefault(p => p.productId == id);
    if(sku == null) {
      return null;
    }
    return (sku.priceCurrencyCode + " " + sku.price).Replace("INR", string.Empty);
  }

  /// <summary>
  /// Only blocks play when there is no connection; online it returns false and records nothing.
  /// Offline, a level already in GracePlayLevels, compared trimmed and lower-cased, may replay
  /// freely. A new level is stored at the slot equal to the filled count until that count reaches
  /// GRACEPLAYS. With GRACEPLAYS at 3 and levels a, b and c stored, replaying b returns false,
  /// while a new level d shows the alert and returns true. Because the count serves as the next
  /// index, filled slots are expected to sit at the front.
  /// </summary>
  internal static bool HasExhaustedGracePlays(string levelStr)
  {
    int gracePlaysDone = GracePlayLevels.Count(g => ! string.IsNullOrEmpty(g));
    if (Application.internetReachability == NetworkReachability.NotReachable) {
      if (GracePlayLevels.Contains(levelStr.Trim().ToLower())) {
        return false;
      }
      else {
        if (gracePlaysDone == RALVENIXDynamicConstants.GRACEPLAYS) {
          RALVENIXHelper.ShowAlert("No Internet Connection", "Please switch on your internet to continue playing.");
          return true;
        }
        else {
          var gps = GracePlayLevels;
          gps[gracePlaysDone] = levelStr.ToLower().Trim();
          // Assigning through the setter persists the new slot and saves it.
          GracePlayLevels = gps;
        }
      }
    }
    return false;
  }

  public static float ApplicationVersion(){
    // The invariant culture makes a dot the decimal separator on every device locale, so
    // Application.version must be a plain number such as 1.2.
    return float.Parse(Application.version, CultureInfo.InvariantCulture.NumberFormat);
  }

  public static float LatestAppVersion{
    get { return PlayerPrefs.GetFloat("LatestAppVersion", 1.0f); }
    set { PlayerPrefs.SetFloat("LatestAppVersion", value); PlayerPrefs.Save(); }
  }

  public static int TimesUpdatePopupShown
  {
    get { return PlayerPrefs.GetInt("TimesUpdatePopupShown", 0); }
    set { PlayerPrefs.SetInt("TimesUpdatePopupShown", value); PlayerPrefs.Save(); }
  }

  public static string GetCurrentDate(){
    // Uses local time and the current culture's short date pattern, so the text differs between
    // device locales.
    return System.DateTime.Now.Date.ToShortDateString();
  }

  public static string GetEarnedBoughtStr(int cost){
    // A cost no greater than EarnedCoins counts as earned: with 3000 earned, a cost of 3000 gives
    // Earned and 3001 gives Bought.
    if(cost <= EarnedCoins) {
      return "Earned";
    }

    return "Bought";
  }
    
  public static int EarnedCoins
  {
    // Stored in Prime31's P31Prefs rather than PlayerPrefs; the setter synchronizes immediately.
    get { return  Prime31.P31Prefs.getInt("EarnedCoins", 0); }
    set { Prime31.P31Prefs.setInt("EarnedCoins", value); Prime31.P31Prefs.synchronize(); }
  }

  /// <summary>
  /// Career gives "Career:N" with the event index plus one. Quick race gives FreeDrive in free-ride
  /// mode, and otherwise "QuickRace:league:race" with the race index plus one, so ML with
  /// currentRace 2 gives "QuickRace:ML:3". Any other game type yields an empty string.
  /// </summary>
  public static string GetChapterStringGA(GameType t){
    string chapter = string.Empty;

    if(t == GameType.Career){
      chapter = "Career:" + (GameSettings.Instance.currentCareerEvent + 1);
    }else if(t == GameType.QUickRace){
      if(GameSettings.Instance.GameMode == GameMode.Freeride){
        return "FreeDrive";
      }
      string league = string.Empty;
      int race = 0;
      switch (RALVENIXQuickRaceSelection.LeagueSelected)
      {
      case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
        race = RALVENIXQuickRaceSelection.currentRace;
        league = "BL";
        break;
      case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
        race = RALVENIXQuickRaceSelection.currentRace;
        league = "ML";
        break;
      case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
        race = RALVENIXQuickRaceSelection.currentRace;
        league = "PL";
        break;
      default:
        break;
      }
      chapter = string.Format("QuickRace:{0}:{1}", league, race + 1);
    }
    return chapter;
  }

  /// <summary>
  /// QuickRace maps to the quick-race string; every other event, including Menu and Credits, which
  /// break out of the switch, falls back to the career string.
  /// </summary>
  public static string GetChapterStringGA(GameSettings.LastEvent e){
    switch(e){
    case GameSettings.LastEvent.Menu:
      break;
    case GameSettings.LastEvent.Career:
      return RALVENIXHelper.GetChapterStringGA(GameType.Career);
    case GameSettings.LastEvent.QuickRace:
      return RALVENIXHelper.GetChapterStringGA(GameType.QUickRace);
    case GameSettings.LastEvent.Credits:
      break;
    default:
      return RALVENIXHelper.GetChapterStringGA(GameType.Career);
    }

        
    return RALVENIXHelper.GetChapterStringGA(GameType.Career);
  }

  public static bool IsQRMLUnlocked
  {
    get { return true; }
    set { PlayerPrefsX.SetBool("IsQRMLUnlocked", value); PlayerPrefs.Save(); }
  }

  public static bool IsQRPLUnlocked
  {
    get { return true; }
    set { PlayerPrefsX.SetBool("IsQRPLUnlocked", value); PlayerPrefs.Save(); }
  }

  #endregion

}
