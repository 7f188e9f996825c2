/*
 * Runs the intro screen and hands off to the menu. Awake counts the launch, loads strings for the
 * saved locale and, once per process through the static sessionCounted flag, logs the session,
 * stores the first-launch time and starts in-app purchases. GotoMenuScene logs analytics and
 * starts two coroutines: one animates the label's dots while the other loads MenuScene in the
 * background. Each frame, Update hides the banner and, on Escape, shows an exit alert whose two
 * handlers both unsubscribe and reset isPopupShown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
public class IntroSceneScript : MonoBehaviour {

	/// <summary>
	/// Static, so it keeps its value when this scene loads again; the session block in Awake then
	/// runs only on the first load in a process.
	/// </summary>
	public static bool sessionCounted = false;
	public Text lblTapToContinue;
	private string loading ="LOADING..";
	private bool isLoading = false;

	private int counter = 0;

	private bool isPopupShown = false;

	void Awake(){

		RALVENIXHelper.LaunchCount ++;
		string locale = PlayerProfile.Instance.Locale;
		// A stored locale of "undefined" falls back to "en".
		Locale.Load (locale.Equals("undefined") ? "en" : locale);

		if(!sessionCounted){
			sessionCounted = true;
			RALVENIXAnalyticsHelper.LogEvent("Session Count", "Session Count", (++RALVENIXHelper.SessionCount).ToString());

			if(!PlayerPrefs.HasKey("FIRST_LAUNCHED_ON"))
			{
				// Set only when the key is absent, so later launches keep the first value, stored
				// as UTC ticks in text form.
				PlayerPrefs.SetString("FIRST_LAUNCHED_ON", DateTime.UtcNow.Ticks.ToString());
			}
			InAppManager.Instance.Init(ref Shop.SkusAndroid);
		}

		// Update also hides the banner on every frame while this scene is active.
		RALVENIXAdHelper.HideBanner();
	}
	
	// Use this for initialization
	void Start () {
		

	}

	public void GotoMenuScene(){
	
		lblTapToContinue.text = loading;
		RALVENIXAnalyticsHelper.LogEvent("FTUE", "Intro Screen");

		if(Application.internetReachability == NetworkReachability.NotReachable)
			RALVENIXAnalyticsHelper.LogEvent("Internet Off");
		else
			RALVENIXAnalyticsHelper.LogEvent("Internet On");

		RALVENIXAnalyticsHelper.LogEvent("Start Game");
		StartCoroutine("AnimateLoading");
		// Both are started by name, so they can also be stopped by name; the loop in
		// AnimateLoading ends only when the coroutine is stopped or this object is destroyed.
		StartCoroutine("LoadMenu");
	}

	IEnumerator AnimateLoading() {
		while (true) {
			loading += ".";
			// Keeps one to three dots: "LOADING..." becomes "LOADING....", the Replace turns that
			// into "LOADING.", and the cycle repeats.
			loading=loading.Replace("....",".");
			lblTapToContinue.text = loading;
			// Real-time wait, so the animation still runs when Time.timeScale is zero.
			yield return new WaitForSecondsRealtime(0.15f);
		}
	}

	IEnumerator LoadMenu() {
		
		AsyncOperation async = SceneManager.LoadSceneAsync("MenuScene");

		yield return async;

	}

	// Update is called once per frame
	void Update () {

		RALVENIXAdHelper.HideBanner();
		// isPopupShown stops a second alert and a second set of subscriptions while one alert is
		// open.
		if(!isPopupShown&&Input.GetKeyUp(KeyCode.Escape)){
			isPopupShown = true;
			RALVENIXAnalyticsHelper.LogEvent("Exit Popup","Shown");
			Prime31.EtceteraAndroidManager.alertButtonClickedEvent+=this.EtceteraAndroidManager_AlertButtonClickedEvent;
			Prime31.EtceteraAndroidManager.alertCancelledEvent +=this.EtceteraAndroidManager_alertCancelledEvent;
			Prime31.EtceteraAndroid.showAlert("Exit?","Are you sure you want to exit the game?","Yes","No");


		}
	}

	void EtceteraAndroidManager_alertCancelledEvent ()
	{
		Prime31.EtceteraAndroidManager.alertCancelledEvent -=this.EtceteraAndroidManager_alertCancelledEvent;
		Prime31.EtceteraAndroidManager.alertButtonClickedEvent -=this.EtceteraAndroidManager_AlertButtonClickedEvent;
		isPopupShown = false;
		
		
	}

	void EtceteraAndroidManager_AlertButtonClickedEvent (string button)
	{
		isPopupShown = false;
		// Both subscriptions are removed whichever handler fires, so the next Escape starts with
		// no handlers attached.
		Prime31.EtceteraAndroidManager.alertButtonClickedEvent -=this.EtceteraAndroidManager_AlertButtonClickedEvent;
		Prime31.EtceteraAndroidManager.alertCancelledEvent -=this.EtceteraAndroidManager_alertCancelledEvent;
		RALVENIXAnalyticsHelper.LogEvent("Exit Popup",button);
		if(button=="Yes"){
			Application.Quit();
			
		}
	}
}
