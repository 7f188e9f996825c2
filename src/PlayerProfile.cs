/*
 * Holds the player's settings, coins, unlocks and race rewards in one lazily created shared
 * instance, and moves them to and from persistent preferences. The first read of Instance builds
 * the object and runs Load, which fills every field from stored keys or their defaults. The other
 * methods read and change those fields in memory. The purchase paths (UnlockCar and
 * UnlockPaintJob) and ResetControls call Save themselves; other changes stay in memory until Save
 * runs. The same key names must be used in Load and Save for values to round-trip, and the lists
 * must be filled by Load before Save, GetMoney or the star and reward accessors use them.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using Prime31;

public class PlayerProfile
{

    /// <summary>
    /// Created on first access to Instance and kept for the rest of the run.
    /// </summary>
    private static PlayerProfile _instance;

	int _showAds;
	bool _comboPurchased;
	QualityGame _quality;

	int _CareerStageUnlocked;
	int _LastPlayedCareerLevel;
	InputType _selectedInput;
	InputAuto _selectedAutoInput;

	bool _ShowLoadingTip;
	int _LoadingInfoCount;
	int _Coins;
	int _playerVehicle;
	bool _randomMusic;
	float _sfxVolume;
	float _musicVolume;
	float _voiceVolume;
	bool _screenTilt;
	/// <summary>
	/// Load fills six entries from a comma-separated string; UnlockCar indexes it by
	/// PlayerVehicleIndex.
	/// </summary>
	int[] _lastPainted;
	int _lastTrackIndex;
	/// <summary>
	/// Ids of unlocked vehicles, chassis, paint thumbnails and maps, matched by exact string; ids
	/// must not contain commas, since the list is saved as one comma-joined string.
	/// </summary>
	List<string> _unlockedContent;
	int _gatesCollected;
	int _pinsCollected;
	int _racesWon;
	/// <summary>
	/// Best reward per career event, indexed by event; GetMoney sums it.
	/// </summary>
	List<int> _careerRewards;
	/// <summary>
	/// Best star count per quick race in each league, indexed by race; together with the next two
	/// lists these are filled by Load.
	/// </summary>
	List<int> _qrBLStars;
	List<int> _qrMLStars;
	List<int> _qrPLStars;
	/// <summary>
	/// Set at the end of Load so that repeat calls to Load change nothing.
	/// </summary>
	bool ProfileLoaded;

	bool flipControls;

	public PlayerProfile()
	{

	}

	/// <summary>
	/// Builds and loads the profile on first use, so any read of a setting through here already
	/// sees stored values.
	/// </summary>
	public static PlayerProfile Instance {
		get {
			if (_instance == null)
            {
				_instance = new PlayerProfile();
				_instance.Load();
			}
			
			return _instance;
		}
	}

	public int ShowAds {
		get {
			return _showAds;
		}
		set {
			_showAds = value;
		}
	}

	public bool ComboPurchased {
		get {
			return _comboPurchased;
		}
		set {
			_comboPurchased = value;
		}
	}

	public QualityGame Quality {
		get {
			return QualityGame.QG_Low;
		}
		set {
			_quality = value;
			GameSettings.Instance.SetupQuality();
		}
	}

	public int CareerStageUnlocked {
		get {
			return _CareerStageUnlocked;
		}
		set {
			_CareerStageUnlocked = value;
		}
	}

	public int LastPlayedCareerLevel {
		get {
			return _LastPlayedCareerLevel;
		}
		set {
			_LastPlayedCareerLevel = value;
		}
	}

	/// <summary>
	/// Goes through the property and has no upper bound, so the caller decides whether the next
	/// level exists.
	/// </summary>
	public void SetToNextCareerLevel()
	{
		LastPlayedCareerLevel++;
	}

	string _locale = "en";
	public string Locale {
		get {
			return _locale;
		}
		set {
			_locale = value;
		}
	}

	public InputType InputType {
		get {
			return _selectedInput;
		}
		set {
			_selectedInput = value;
		}
	}

	public InputAuto InputAutoType {
		get {
			return _selectedAutoInput;
		}
		set {
			_selectedAutoInput = value;
		}
	}

	/// <summary>
	/// True only when the chosen input matches the given type and the auto mode is Auto; a matching
	/// type in Semi mode gives false.
	/// </summary>
	public bool IsThisAuto(InputType type)
	{
		return this.InputType == type && InputAutoType == InputAuto.Auto; 
	}

	int _brakeOnSteer = 1;
	public int BrakeOnSteer {
		get {
			return _brakeOnSteer;
		}
		set {
			_brakeOnSteer = value;
			Debug.Log("Setting BOS: " + value);
		}
	}

	public bool ShowLoadingTip {
		get {
			return _ShowLoadingTip;
		}
		set {
			_ShowLoadingTip = value;
		}
	}

	public int LoadingInfoCount {
		get {
			return _LoadingInfoCount;
		}
		set
        {
			_LoadingInfoCount = value;
		}
	}

	public int Coins {
		get {
			return _Coins;
		}
		set {
			_Coins = value;
		}
	}
	
	public int PlayerVehicleIndex {
		get {
			return _playerVehicle;
		}
		set {
			_playerVehicle = value;
		}
	}
	
	public bool RandomMusic {
		get {
			return _randomMusic;
		}
		set {
			_randomMusic = value;
		}
	}
	
	public float SFXVolume {
		get {
			return _sfxVolume;
		}
		set {
			_sfxVolume = value;
		}
	}
	
	public float MusicVolume {
		get {
			return _musicVolume;
		}
		set {
			_musicVolume = value;
		}
	}
	
	public float VoiceVolume {
		get {
			return _voiceVolume;
		}
		set {
			_voiceVolume = value;
		}
	}

	float _tiltSensitivity = 1.0f;
	public float TiltSensitivity {
		get {
			return _tiltSensitivity;
		}
		set {
			_tiltSensitivity = value;
		}
	}


	public bool ScreenTilt {
		get {
			return _screenTilt;
		}
		set {
			_screenTilt = value;
		}
	}

	public int[] LastPainted {
		get {
			return _lastPainted;
		}
		set {
			_lastPainted = value;
		}
	}
	
	public int LastTrackIndex {
		get {
			return _lastTrackIndex;
		}
		set {
			_lastTrackIndex = value;
		}
	}

	CarCamera.CameraType _lastCamera = CarCamera.CameraType.Chase;
	public CarCamera.CameraType LastCamera {
		get {
			return _lastCamera;
		}
		set {
			_lastCamera = value;
		}
	}

	public List<String> UnlockedContent {
		get {
			return _unlockedContent;
		}
		set {
			_unlockedContent = value;
		}
	}

	public int GatesCollected {
		get {
			return _gatesCollected;
		}
		set {
			_gatesCollected = value;
			Debug.Log(_gatesCollected * 100.0 / 10.0 + " " + _gatesCollected * 100.0 / 100.0 + " " + _gatesCollected * 100.0 / 300.0);
		}
	}

	public int PinsCollected {
		get {
			return _pinsCollected;
		}
		set {
			_pinsCollected = value;
			Debug.Log(_pinsCollected * 100.0 / 10.0 + " " + _pinsCollected * 100.0 / 100.0 + " " + _pinsCollected * 100.0 / 500.0);
		}
	}

	public int RacesWon {
		get {
			return _racesWon;
		}
		set {
			_racesWon = value;
			Debug.Log(_racesWon * 100.0 + " " + _racesWon * 100.0 / 10.0 + " " + _racesWon * 100.0 / 50.0);
		}
	}

	bool _metricSystem = true;
	public bool MetricSystem {
		get {
			return _metricSystem;
		}
		set {
			_metricSystem = value;
		}
	}

	public string GetSpeed(float speed, bool getvalue)
	{
		if(getvalue){
			return !_metricSystem ? "" + (int)(speed * 3.6f) : "" + (int)(speed * 3.6f * 0.621371f) + "";
		}
		else{
			return !_metricSystem ? "km/h" : "MPH";
		}

	}

	public string GetDistance(float distance)
	{ 
		return !_metricSystem ? "" + (int)distance + "m" : "" + (int)(distance * 3.28084)+ "ft";
	}

	public bool FlipControls {
		get {
			return flipControls;
		}
		set {
			flipControls = value;
		}
	}

	public string playerName = "Player";

	public bool FirstStart = true;

	/// <summary>
	/// Reads each setting with a fallback default, builds the reward and star lists, and ends by
	/// aligning the last played level with the unlocked stage; the guard at the top means it runs
	/// once per instance.
	/// </summary>
	public void Load()
	{
		if(ProfileLoaded) {
			return;
		}

		// Bools are stored as ints, where any value above zero reads as true; the default of 1
		// makes tips show on a fresh install.
		ShowLoadingTip = P31Prefs.getInt("ShowLoadingTip", 1) > 0 ? true : false;
		LoadingInfoCount = P31Prefs.getInt("LoadingInfoCount", 0);
		Coins = P31Prefs.getInt("Coins", 0);

		// The default "0" gives a one-entry list [0]; each piece is parsed with Convert.ToInt32,
		// which throws on text that is not a number.
		var tempStars = new List<string> (P31Prefs.getString ("careerRewards", "0").Split (','));
		_careerRewards = new List<int> ();
		_qrBLStars = new List<int> ();
		_qrMLStars = new List<int> ();
		_qrPLStars = new List<int> ();
		for (int i = 0; i < tempStars.Count; ++i)
			_careerRewards.Add(System.Convert.ToInt32(tempStars[i]));
		// The fallback arguments are 0 and the length of that league's first-place reward table,
		// so the star lists line up with the reward tables by race index.
		_qrBLStars = PlayerPrefsX.GetIntArray ("QR_BL_STARS", 0, RALVENIXDynamicConstants.QRBLRewardCoins1stPlace.Length).ToList();
		_qrMLStars = PlayerPrefsX.GetIntArray ("QR_ML_STARS", 0, RALVENIXDynamicConstants.QRMLRewardCoins1stPlace.Length).ToList();
		_qrPLStars = PlayerPrefsX.GetIntArray ("QR_PL_STARS", 0, RALVENIXDynamicConstants.QRPLRewardCoins1stPlace.Length).ToList();

		// Stored as a string through PlayerPrefs rather than P31Prefs, and parsed back here; Save
		// writes it the same way.
		CareerStageUnlocked = System.Convert.ToInt32(PlayerPrefs.GetString("CareerStageUnlocked", "0"));

		MetricSystem = P31Prefs.getInt("MetricSystem", 1) > 0 ? true : false;

		Locale = P31Prefs.getString("Locale", "undefined");
		
		InputType = (InputType)P31Prefs.getInt("InputType", 0);
		
		// A missing key reads as -1 and any value other than 1 selects Semi, so auto mode is on
		// only after it has been saved as Auto.
		InputAutoType = PlayerPrefs.GetInt("auto_1", -1) == 1 ? InputAuto.Auto : InputAuto.Semi;

		BrakeOnSteer = P31Prefs.getInt("BrakeOnSteer", 1);

		PlayerVehicleIndex = P31Prefs.getInt("PlayerVehicleIndex", 0);
		RandomMusic = P31Prefs.getInt("RandomMusic", 0) > 0 ? true : false;
		SFXVolume = P31Prefs.getFloat("SFXVolume", 0.8f);
		MusicVolume = P31Prefs.getFloat("MusicVolume", 0.8f);
		VoiceVolume = P31Prefs.getFloat("VoiceVolume", 0.8f);

		TiltSensitivity = P31Prefs.getFloat("TiltSensitivity", 1.0f);
		ScreenTilt = P31Prefs.getInt("ScreenTilt", 0) > 0 ? true : false;

		// This goes through the Quality setter, which calls GameSettings.Instance.SetupQuality, so
		// loading the profile also reaches into GameSettings.
		Quality = (QualityGame)P31Prefs.getInt("Quality", 2);
		ShowAds = P31Prefs.getInt("ShowADS", 1);
		ComboPurchased = P31Prefs.getInt("ComboPurchased", 0) == 1;

		FlipControls = P31Prefs.getInt("FlipControls", 0) == 1;

		// On a fresh install the starting content is one vehicle with its first chassis and paint,
		// plus one map.
		_unlockedContent = new List<string>(
			P31Prefs.getString("unlockedContent", "Vehicles/Beetle 1,Vehicles/Beetle/chassis_01,Vehicles/Beetle/paint_thumb01,GreenFields").Split(','))
		                   ;
		// Each saved piece goes into the six-slot array by position; with the default string all
		// six slots are 0.
		int[] paints = new int[6];
		string[] saved = P31Prefs.getString("lastPainted", "0,0,0,0,0,0").Split(',');
		for (int i = 0; i < saved.Length; ++i)
            paints[i] = System.Convert.ToInt32(saved[i]);
		_lastPainted = paints;

		// Career play resumes at the highest unlocked stage, whatever level was played last.
		LastPlayedCareerLevel = _CareerStageUnlocked;
		ProfileLoaded = true;
	}	

	/// <summary>
	/// Writes every field Load reads, under the same keys and in the same forms: bools as 0 or 1,
	/// lists as comma-joined strings.
	/// </summary>
	public void Save()
	{	     
		P31Prefs.setInt("ShowLoadingTip", ShowLoadingTip == false ? 0 : 1);
		P31Prefs.setInt("LoadingInfoCount", LoadingInfoCount);
		P31Prefs.setInt("Coins", Coins);

		// The reward list is joined with commas, for example [3,2,0] becomes "3,2,0", which Load
		// splits and parses back.
		P31Prefs.setString("careerRewards", String.Join (",", new List<int>(_careerRewards).ConvertAll<string> (delegate(int i) { return i.ToString (); } ).ToArray ()));
		PlayerPrefsX.SetIntArray ("QR_BL_STARS", _qrBLStars.ToArray());
		PlayerPrefsX.SetIntArray ("QR_ML_STARS", _qrMLStars.ToArray());
		PlayerPrefsX.SetIntArray ("QR_PL_STARS", _qrPLStars.ToArray());

		PlayerPrefs.SetString("CareerStageUnlocked", CareerStageUnlocked.ToString());

		P31Prefs.setString("unlockedContent", String.Join(",", _unlockedContent.ToArray()));

		P31Prefs.setInt("MetricSystem", MetricSystem == false ? 0 : 1);
		P31Prefs.setString("Locale", Locale);
        P31Prefs.setInt("InputType", (int)InputType);
		// Goes through PlayerPrefs to match the key Load reads with PlayerPrefs.GetInt.
		PlayerPrefs.SetInt("auto_1", InputAutoType == InputAuto.Auto ? 1 : 0);
		P31Prefs.setInt("BrakeOnSteer", BrakeOnSteer);
		P31Prefs.setInt("PlayerVehicleIndex", PlayerVehicleIndex);
		P31Prefs.setFloat("SFXVolume", SFXVolume);
		P31Prefs.setFloat("MusicVolume", MusicVolume);
		P31Prefs.setFloat("VoiceVolume", VoiceVolume);
		P31Prefs.setInt("RandomMusic", RandomMusic == false ? 0 : 1);
		P31Prefs.setFloat("TiltSensitivity", TiltSensitivity);
		P31Prefs.setInt("ScreenTilt", ScreenTilt == false ? 0 : 1);
		P31Prefs.setString("lastPainted", String.Join(",", new List<int>(_lastPainted).ConvertAll<string> (delegate(int i) { return i.ToString (); } ).ToArray ()));
		P31Prefs.setInt("Quality", (int)Quality);
		P31Prefs.setInt("ShowADS", ShowAds);		
		P31Prefs.setInt("ComboPurchased", ComboPurchased == false ? 0 : 1);

		P31Prefs.setInt("FlipControls", FlipControls == false ? 0 : 1);

		P31Prefs.synchronize();
	}
	
	public static string Encrypt(string toEncrypt)
	{
		byte[] keyArray = Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32CHR");
		
		var toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;
 
		ICryptoTransform cTransform = rDel.CreateEncryptor();
		var resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
		return Convert.ToBase64String(resultArray, 0, resultArray.Length);
	}
	
	public static string Decrypt(string toDecrypt)
	{
		byte[] keyArray = Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32CHR");
		var toEncryptArray = Convert.FromBase64String(toDecrypt);
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;
 
		ICryptoTransform cTransform = rDel.CreateDecryptor();
		var resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
		return Encoding.UTF8.GetString(resultArray);
	}

	/// <summary>
	/// Totals the best reward of every career event; for example rewards [3,2,0] give 5. Although
	/// named for money, it logs the total as collected stars.
	/// </summary>
	public int GetMoney()
	{
		var total = 0;
		for (int i = 0; i < _careerRewards.Count; ++i)
			total += _careerRewards[i];
		Debug.Log ("Collected stars: " + total);
		return total;
	}

	/// <summary>
	/// Returns the stored stars for one race in the given league; an index outside the list throws,
	/// and a league not handled by the switch gives 0.
	/// </summary>
	public int GetStarForQR(RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague l, int index)
	{
		switch (l)
		{
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
				return _qrBLStars[index];
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
				return _qrMLStars[index];
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
				return _qrPLStars[index];
		}
		return 0;
	}

	/// <summary>
	/// Keeps only the best result: a stored 2 stays 2 when 1 is reported, and becomes 3 when 3 is
	/// reported.
	/// </summary>
	public void SetStarForQR(RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague l, int index, int stars) {
		switch (l)
		{
		case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
			_qrBLStars[index] = Mathf.Max(stars, _qrBLStars[index]);
			break;
		case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
			_qrMLStars[index] = Mathf.Max(stars, _qrMLStars[index]);
			break;
		case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
			_qrPLStars[index] = Mathf.Max(stars, _qrPLStars[index]);
			break;
		}
	}

	/// <summary>
	/// Events not yet recorded read as 0 rather than throwing.
	/// </summary>
	public int GetRewardForCareerEvent(int eventIndex)
	{
		if (_careerRewards.Count > eventIndex) 
			return _careerRewards [eventIndex];
		return 0;
	}

	/// <summary>
	/// A known event keeps the higher of old and new reward, so [3,1] with event 1 and reward 2
	/// becomes [3,2]; the next event in line is appended, so event 2 with reward 1 then gives
	/// [3,2,1].
	/// </summary>
	public void SetRewardForCareerEvent(int eventIndex, int reward)
	{
		if (_careerRewards.Count > eventIndex)
			_careerRewards [eventIndex] = _careerRewards [eventIndex] <= reward ? reward : _careerRewards [eventIndex];
		else if (_careerRewards.Count == eventIndex)
			_careerRewards.Add (reward);
		else {
			Debug.LogWarning ("INVALID REWARD");
			for (int i = 0; i < eventIndex + 1; ++i) {
				if (i >= _careerRewards.Count) {
					if (i == Instance.LastPlayedCareerLevel) {
						_careerRewards.Add (reward);

					} else if (i == _careerRewards.Count)
						_careerRewards.Add (0);
				}
			}
		}
	}
	
	/// <summary>
	/// Matches each map by Id against the unlocked list, so a map is reported only the first time
	/// it unlocks; nothing is saved here, so the caller must call Save to keep the new unlocks.
	/// </summary>
	public List<KeyValuePair<string, string>> UnlockItemsForCareerEvent(int eventIndex)
	{
		//we unlock all maps upto the eventIndex
		List<KeyValuePair<string, string>> unlockedMaps = new List<KeyValuePair<string, string>>();
		foreach(MapInfo m in GameSettings.Instance.AllMaps)
		{
			if(!_unlockedContent.Contains(m.Id) && m.UnlockEvent <= eventIndex)
			{
				_unlockedContent.Add(m.Id);
				unlockedMaps.Add(new KeyValuePair<string, string>("map", m.Id));
			}
		}
		
		return unlockedMaps;
	}
	
	/// <summary>
	/// Looks up the vehicle's Id in the unlocked list; an index outside AllVehicle throws.
	/// </summary>
	public bool IsCarUnlocked(int index)
	{
		return _unlockedContent.Contains(GameSettings.Instance.AllVehicle[index].Id);
	}

	/// <summary>
	/// Returns true if the car is owned after the call and false if the player cannot pay; only a
	/// new unlock changes state and saves.
	/// </summary>
	public bool UnlockCar(int index, bool useCoins = true, bool sendGA = true)
	{
		VehicleInfo vInfo = GameSettings.Instance.AllVehicle[index];
		// An owned car returns true at once, with no charge, no analytics and no save.
		if (_unlockedContent.Contains (GameSettings.Instance.AllVehicle [index].Id))
			return true;
	
		// With useCoins false the car is unlocked for free; only the cumulative unlock event is
		// logged, and only if sendGA is set.
		if (!useCoins) {
			_unlockedContent.Add (GameSettings.Instance.AllVehicle [index].Id);
			if(sendGA)
			RALVENIXAnalyticsHelper.LogEvent ("Unlock Car-Cumulative");
			Save ();
			return true;
		} 
		else if (RALVENIXDynamicConstants.CarCoinCosts [index] <= Coins) {
			_unlockedContent.Add (GameSettings.Instance.AllVehicle [index].Id);
			Coins -= RALVENIXDynamicConstants.CarCoinCosts [index];	
			if (sendGA) 
			{
				RALVENIXAnalyticsHelper.LogEvent ("Total Spend Coins", "Car - "+RALVENIXHelper.GetEarnedBoughtStr(RALVENIXDynamicConstants.CarCoinCosts [index]), vInfo.UnlockPrice.ToString());
				RALVENIXAnalyticsHelper.LogEvent ("Unlock Car-Cumulative");
				RALVENIXAnalyticsHelper.LogEvent (	string.Format("Unlock Car {0}-{1}",(index+1) , GameSettings.Instance.AllVehicle [index].Name),
				                             		"Decal", (Instance.LastPainted [Instance.PlayerVehicleIndex] + 1));

				RALVENIXAnalyticsHelper.LogEvent (string.Format("Unlock Car {0}-{1}",(index+1) , GameSettings.Instance.AllVehicle [index].Name), 
				                             "Source",
				                             "Garage");

				RALVENIXAnalyticsHelper.LogEvent (string.Format("Unlock Car {0}-{1}",(index+1) , GameSettings.Instance.AllVehicle [index].Name), 
				                             "Coins Used-"+RALVENIXHelper.GetEarnedBoughtStr(RALVENIXDynamicConstants.CarCoinCosts [index]), 
				                             RALVENIXDynamicConstants.CarCoinCosts [index].ToString()
				                             );
				RALVENIXAnalyticsHelper.LogEvent (string.Format("Unlock Car {0}-{1}",(index+1) , GameSettings.Instance.AllVehicle [index].Name), 
				                             RALVENIXHelper.GetChapterStringGA(GameSettings.Instance.lastEventForGA),
				                             RALVENIXDynamicConstants.CarCoinCosts [index].ToString()
				                             );

				RALVENIXAnalyticsHelper.LogEvent ("Coins spent levelwise", 
				                             RALVENIXHelper.GetChapterStringGA(GameSettings.Instance.GameType)+":"+ string.Format("Car {0}-{1}" , (index+1) , GameSettings.Instance.AllVehicle [index].Name)+":"+ RALVENIXHelper.GetEarnedBoughtStr(RALVENIXDynamicConstants.CarCoinCosts [index]), 
				                             RALVENIXDynamicConstants.CarCoinCosts [index]
				                             );
			}
			// The earned-coin counter is lowered only when it covers the whole price; with 100
			// earned and a cost of 300 it stays at 100.
			if(RALVENIXDynamicConstants.CarCoinCosts [index]<=RALVENIXHelper.EarnedCoins)
			{
				RALVENIXHelper.EarnedCoins -= RALVENIXDynamicConstants.CarCoinCosts [index];
			}
			Save ();
			return true;
		}
		// Not enough coins: nothing is unlocked, spent or saved.
		return false;
	}

	/// <summary>
	/// A paint index outside the car's paint list returns false; otherwise the paint is keyed by
	/// its thumbnail path, and a paint already owned returns true without charge.
	/// </summary>
	public bool UnlockPaintJob(int carindex, int paintjob)
	{
		VehicleInfo vInfo = GameSettings.Instance.AllVehicle[carindex];
		if (!(paintjob < 0 || paintjob >= vInfo.paints.Length)) {
			VehiclePaintInfo p = vInfo.paints[paintjob];
			if (_unlockedContent.Contains(p.Thumb))
				return true;
		
			if (p.UnlockPrice <= Coins) {
				_unlockedContent.Add(p.Thumb);
				Coins -= p.UnlockPrice;
				Save();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Restores input, audio, tilt and unit settings and saves at once; coins, unlocks, quality,
	/// ads and flipped controls are left as they are. The volume, tilt, random music, screen tilt,
	/// brake-on-steer and unit values match the fallbacks in Load.
	/// </summary>
	public void ResetControls()
	{
		this.InputType = global::InputType.TouchAll;
		this.BrakeOnSteer = 1;
		this.RandomMusic = false;
		this.SFXVolume = 0.8f;
		this.MusicVolume = 0.8f;
		this.VoiceVolume = 0.8f;
		this.TiltSensitivity = 1f;
		this.ScreenTilt = false;
		this.MetricSystem = true;
		
		this.Save();
	}
}
