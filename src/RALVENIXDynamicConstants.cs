/*
 * Holds tunable economy and gameplay values: per-place coin rewards for career and quick-race
 * events, car prices in coins and money, coin-pack sizes and costs, and several timing and count
 * settings. Each value is kept in PlayerPrefs under a key that matches its property name. Every
 * getter returns the stored value when one exists and otherwise falls back to a default written in
 * the getter, so a value set at runtime overrides the built-in one. Array properties go through
 * PlayerPrefsX and scalar ones through PlayerPrefs directly. No setter here calls
 * PlayerPrefs.Save, so a write stays in memory until a save runs elsewhere or Unity writes prefs
 * on quit.
 */
using UnityEngine;

public class RALVENIXDynamicConstants {

  /// <summary>
  /// Fifty first-place career rewards in five bands of ten: indexes 0 to 9 pay 500, 10 to 19 pay
  /// 750, and so on up to 1500 for 40 to 49, so index 23 falls in the third band and pays 1000. The
  /// literal is rebuilt on every read and passed to PlayerPrefsX with its own length as the
  /// fallback, so a stored array replaces the whole table.
  /// </summary>
  public static int[] CareerRewardCoins1stPlace {
    get {
      int[] rewardIntArr = {
        500, 500, 500, 500, 500, 500, 500, 500, 500, 500,
        750, 750, 750, 750, 750, 750, 750, 750, 750, 750,
        1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000,
        1250, 1250, 1250, 1250, 1250, 1250, 1250, 1250, 1250, 1250,
        1500, 1500, 1500, 1500, 1500, 1500, 1500, 1500, 1500, 1500,
      };

      return PlayerPrefsX.GetIntArray ("CareerRewardCoins1stPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("CareerRewardCoins1stPlace", value); }
  }

  /// <summary>
  /// Second-place counterpart with the same fifty-slot, ten-per-band layout; each band is 60
  /// percent of first place, so index 23 pays 600 against 1000.
  /// </summary>
  public static int[] CareerRewardCoins2ndPlace {
    get {
      int[] rewardIntArr = {
        300, 300, 300, 300, 300, 300, 300, 300, 300, 300,
        450, 450, 450, 450, 450, 450, 450, 450, 450, 450,
        600, 600, 600, 600, 600, 600, 600, 600, 600, 600,
        750, 750, 750, 750, 750, 750, 750, 750, 750, 750,
        900, 900, 900, 900, 900, 900, 900, 900, 900, 900,
      };

      return PlayerPrefsX.GetIntArray ("CareerRewardCoins2ndPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("CareerRewardCoins2ndPlace", value); }
  }

  /// <summary>
  /// Third-place table with the same layout; each band is a fifth of first place, so index 23 pays
  /// 200.
  /// </summary>
  public static int[] CareerRewardCoins3rdPlace {
    get {
      int[] rewardIntArr = {
        100,100,100,100,100,100,100,100,100,100,
        150,150,150,150,150,150,150,150,150,150,
        200,200,200,200,200,200,200,200,200,200,
        250,250,250,250,250,250,250,250,250,250,
        300,300,300,300,300,300,300,300,300,300,
      };

      return PlayerPrefsX.GetIntArray ("CareerRewardCoins3rdPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("CareerRewardCoins3rdPlace", value); }
  }

  /// <summary>
  /// The quick-race sets differ in length: this set has eight slots, the QRML set twelve and the
  /// QRPL set eleven. An index that is valid in one set need not be valid in another.
  /// </summary>
  public static int[] QRBLRewardCoins1stPlace {
    get {
      int[] rewardIntArr = {
        1000, 1000, 1000, 1000, 1000,
        1000, 1000, 1000
      };

      return PlayerPrefsX.GetIntArray ("QRBLRewardCoins1stPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("QRBLRewardCoins1stPlace", value); }
  }

  public static int[] QRBLRewardCoins2ndPlace {
    get {
      int[] rewardIntArr = {
        600, 600, 600, 600, 600,
        600, 600, 600
      };

      return PlayerPrefsX.GetIntArray ("QRBLRewardCoins2ndPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("QRBLRewardCoins2ndPlace", value); }
  }

  /// <summary>
  /// In this set, third place pays nothing by default, while first and second pay 1000 and 600.
  /// </summary>
  public static int[] QRBLRewardCoins3rdPlace {
    get {
      int[] rewardIntArr = {
        0, 0, 0, 0, 0,
        0, 0, 0
      };

      return PlayerPrefsX.GetIntArray ("QRBLRewardCoins3rdPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("QRBLRewardCoins3rdPlace", value); }
  }

  /// <summary>
  /// Twelve slots; by default first, second and third place pay 2000, 1200 and 400, a 5:3:1 split.
  /// </summary>
  public static int[] QRMLRewardCoins1stPlace {
    get {
      int[] rewardIntArr = {
        2000, 2000, 2000, 
        2000, 2000, 2000, 
        2000, 2000, 2000, 
        2000, 2000, 2000
      };

      return PlayerPrefsX.GetIntArray ("QRMLRewardCoins1stPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("QRMLRewardCoins1stPlace", value); }
  }

  public static int[] QRMLRewardCoins2ndPlace {
    get {
      int[] rewardIntArr = {
        1200, 1200, 1200, 
        1200, 1200, 1200, 
        1200, 1200, 1200, 
        1200, 1200, 1200
      };

      return PlayerPrefsX.GetIntArray ("QRMLRewardCoins2ndPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("QRMLRewardCoins2ndPlace", value); }
  }

  public static int[] QRMLRewardCoins3rdPlace {
    get {
      int[] rewardIntArr = {
        400, 400, 400, 
        400, 400, 400, 
        400, 400, 400, 
        400, 400, 400
      };

      return PlayerPrefsX.GetIntArray ("QRMLRewardCoins3rdPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("QRMLRewardCoins3rdPlace", value); }
  }

  /// <summary>
  /// Eleven slots paying 3000, 1800 and 600 across first to third place, which keeps the same 5:3:1
  /// split as the QRML set.
  /// </summary>
  public static int[] QRPLRewardCoins1stPlace {
    get {
      int[] rewardIntArr = {
        3000, 3000, 3000, 
        3000, 3000, 3000, 
        3000, 3000, 3000, 
        3000, 3000
      };

      return PlayerPrefsX.GetIntArray ("QRPLRewardCoins1stPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("QRPLRewardCoins1stPlace", value); }
  }

  public static int[] QRPLRewardCoins2ndPlace {
    get {
      int[] rewardIntArr = {
        1800, 1800, 1800, 
        1800, 1800, 1800, 
        1800, 1800, 1800, 
        1800, 1800
      };

      return PlayerPrefsX.GetIntArray ("QRPLRewardCoins2ndPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("QRPLRewardCoins2ndPlace", value); }
  }

  public static int[] QRPLRewardCoins3rdPlace {
    get {
      int[] rewardIntArr = {
        600, 600, 600, 
        600, 600, 600, 
        600, 600, 600, 
        600, 600
      };

      return PlayerPrefsX.GetIntArray ("QRPLRewardCoins3rdPlace", rewardIntArr, rewardIntArr.Length);
    }
    set{ PlayerPrefsX.SetIntArray ("QRPLRewardCoins3rdPlace", value); }
  }

  /// <summary>
  /// Six entries, the same length and layout as CarDollarCosts; index 0 is free in both, and index
  /// 2, for example, costs 15000 coins or 1.99.
  /// </summary>
  public static int[] CarCoinCosts {
    get {
      int[] carCoins = { 0, 5000, 15000, 15000, 30000, 30000 };
      return PlayerPrefsX.GetIntArray("CarCoinCosts", carCoins, carCoins.Length);
    }

    set {
      PlayerPrefsX.SetIntArray("CarCoinCosts", value);
    }
  }

  public static float[] CarDollarCosts {
    get {
      float[] carDollar = { 0, 0.99f, 1.99f, 1.99f, 2.99f, 2.99f };
      return PlayerPrefsX.GetFloatArray("CarDollarCosts", carDollar, carDollar.Length);
    }

    set {
      PlayerPrefsX.SetFloatArray("CarDollarCosts", value);
    }
  }

  public static float RemoveAdsDollarCost
  {
    get { return PlayerPrefs.GetFloat("RemoveAdsDollarCost", 0.99f); }
    set { PlayerPrefs.SetFloat("RemoveAdsDollarCost", value); }
  }
  //SINGLE COMBO
  public static float ComboDollarCost
  {
    get { return PlayerPrefs.GetFloat("ComboDollarCost", 9.99f); }
    set { PlayerPrefs.SetFloat("ComboDollarCost", value); }
  }

  #region  --- COIN PACKS ---

  /// <summary>
  /// Pack sizes pair by number with the dollar costs below: by default pack 1 is 5000 coins for
  /// 0.99, pack 2 is 25000 for 2.99 and pack 3 is 75000 for 4.99.
  /// </summary>
  public static int Coinpack1Value
  {
    get { return PlayerPrefs.GetInt("Coinpack1Value", 5000); }
    set { PlayerPrefs.SetInt("Coinpack1Value", value); }
  }
  public static int Coinpack2Value
  {
    get { return PlayerPrefs.GetInt("Coinpack2Value", 25000); }
    set { PlayerPrefs.SetInt("Coinpack2Value", value); }
  }
  public static int Coinpack3Value
  {
    get { return PlayerPrefs.GetInt("Coinpack3Value", 75000); }
    set { PlayerPrefs.SetInt("Coinpack3Value", value); }
  }

  public static float Coinpack1DollarCost
  {
    get { return PlayerPrefs.GetFloat("Coinpack1DollarCost", 0.99f); }
    set { PlayerPrefs.SetFloat("Coinpack1DollarCost", value); }
  }
  public static float Coinpack2DollarCost
  {
    get { return PlayerPrefs.GetFloat("Coinpack2DollarCost", 2.99f); }
    set { PlayerPrefs.SetFloat("Coinpack2DollarCost", value); }
  }
  public static float Coinpack3DollarCost
  {
    get { return PlayerPrefs.GetFloat("Coinpack3DollarCost", 4.99f); }
    set { PlayerPrefs.SetFloat("Coinpack3DollarCost", value); }
  }
  #endregion

  public static string StoreOrderJSON
  {
    // The Resources fallback is loaded and cast on every read, even when a stored string exists,
    // because C# evaluates the default argument before GetString runs. A TextAsset named
    // store-order must sit under a Resources folder for this read to succeed.
    get { return PlayerPrefs.GetString("StoreOrderJSON", ((TextAsset)Resources.Load("store-order")).text); }
    set { PlayerPrefs.SetString("StoreOrderJSON", value); }
  }
  public static int BaseDR
  {
    get { return PlayerPrefs.GetInt("BaseDR", 500); }
    set { PlayerPrefs.SetInt("BaseDR", value); }
  }
  public static int DRIncrement {
    get { return PlayerPrefs.GetInt("DRIncrement", 250); }
    set { PlayerPrefs.SetInt("DRIncrement", value); }
  }
  public static int InterstitialTimerSeconds {
    get { return PlayerPrefs.GetInt("InterstitialTimerSeconds", 60); }
    set { PlayerPrefs.SetInt("InterstitialTimerSeconds", value); }
  }
  public static bool InGameBannerEnabled
  {
    // The bool goes through PlayerPrefsX because PlayerPrefs has no bool type; the default is
    // true.
    get { return PlayerPrefsX.GetBool("InGameBannerEnabled", true); }
    set { PlayerPrefsX.SetBool("InGameBannerEnabled", value); }
  }
  public static int GRACEPLAYS {
    // RALVENIXHelper.HasExhaustedGracePlays compares the count of recorded offline levels against
    // this value; it defaults to 3.
    get { return PlayerPrefs.GetInt("GRACEPLAYS", 3); }
    set { PlayerPrefs.SetInt("GRACEPLAYS", value);}
  }
  public static int CareerWinsToUnlockQR {
    get { return PlayerPrefs.GetInt("CareerWinsToUnlockQR", 15); }
    set { PlayerPrefs.SetInt("CareerWinsToUnlockQR", value);}
  }

}
