/*
 * Builds the on-screen driving controls for the screen shape and input setting, then turns touch,
 * tilt, wheel, keyboard or gamepad input into Throttle, Steer and HandBrake calls on the player's
 * Driver every frame. Awake picks one of three layout roots by aspect ratio and caches its control
 * panels. UpdateLayout, driven by the profile's input type and auto flag, shows one panel and
 * records its button images and steering source. UI button events set held-input fields that
 * Update reads. GameLogic state changes rerun the layout, gate Update through controlEnabled and
 * fade the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Indicator shown when the PlayerPrefs key "auto_1" holds 1.
    /// </summary>
    public GameObject auto;
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    [HideInInspector]
    public static InputManager Instance;
    public GameObject InputHolder;
    public GameObject WideScreen;
    public GameObject StandardScreen;
    public GameObject UltraWideScreen;
    public GameObject ManualTouch, AutoTouch;
    public GameObject ManualAccelero, AutoAccelero; 
    public GameObject WheelTouchGas;
    public GameObject WheelAutoGas;

    void Awake()
    {
        Instance = this;
        StartCoroutine(CheckForControllers());
        float ratio = (float)Screen.width / (float)Screen.height;
    	// At 2.16 or more the ultra-wide root is used, above 1.4 the wide one, otherwise standard:
    	// 2340x1080 gives 2.167 and ultra-wide, 1920x1080 gives 1.78 and wide, 1024x768 gives 1.33
    	// and standard.
    	if(ratio >= 2.16f)
        {
            UltraWideScreen.SetActive(true);
            WideScreen.SetActive(false);
            StandardScreen.SetActive(false);
            // The six panels are looked up by child name under the chosen root, replacing any
            // Inspector values; a missing child makes the .gameObject access throw.
            ManualTouch = UltraWideScreen.transform.Find("ManualTouch").gameObject;
            AutoTouch = UltraWideScreen.transform.Find("AutoTouch").gameObject;
            ManualAccelero = UltraWideScreen.transform.Find("ManualAccelero").gameObject;
            AutoAccelero = UltraWideScreen.transform.Find("AutoAccelero").gameObject;
            WheelTouchGas = UltraWideScreen.transform.Find("ManualWheel").gameObject;
            WheelAutoGas = UltraWideScreen.transform.Find("AutoWheel").gameObject;
            // A negative x scale mirrors the whole layout horizontally; UpdateLayout sets this
            // scale again on all three roots.
            if (PlayerProfile.Instance.FlipControls)
            {
                UltraWideScreen.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
        }
        else if(ratio > 1.4f)
        {
            UltraWideScreen.SetActive(false);
            WideScreen.SetActive(true);
            StandardScreen.SetActive(false);
            ManualTouch = WideScreen.transform.Find("ManualTouch").gameObject;
            AutoTouch = WideScreen.transform.Find("AutoTouch").gameObject;
            ManualAccelero = WideScreen.transform.Find("ManualAccelero").gameObject;
            AutoAccelero = WideScreen.transform.Find("AutoAccelero").gameObject;
            WheelTouchGas = WideScreen.transform.Find("ManualWheel").gameObject;
            WheelAutoGas = WideScreen.transform.Find("AutoWheel").gameObject;
            if (PlayerProfile.Instance.FlipControls)
            {
                WideScreen.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
        }
        else
        {
            UltraWideScreen.SetActive(false);
            WideScreen.SetActive(false);
            StandardScreen.SetActive(true);
            ManualTouch = StandardScreen.transform.Find("ManualTouch").gameObject;
            AutoTouch = StandardScreen.transform.Find("AutoTouch").gameObject;
            ManualAccelero = StandardScreen.transform.Find("ManualAccelero").gameObject;
            AutoAccelero = StandardScreen.transform.Find("AutoAccelero").gameObject;
            WheelTouchGas = StandardScreen.transform.Find("ManualWheel").gameObject;
            WheelAutoGas = StandardScreen.transform.Find("AutoWheel").gameObject;
            if (PlayerProfile.Instance.FlipControls)
            {
                StandardScreen.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
        }
        // Default steering source is the normal wheel of the manual wheel panel; the wheel cases
        // of UpdateLayout replace it.
        st = WheelTouchGas.transform.Find("Wheel").GetComponent<Steering>();
    }

    private Steering st;
    /// <summary>
    /// Images of the active panel, used for fading; the Controller and Keyboard cases do not assign
    /// it, so it keeps the previous panel's images there.
    /// </summary>
    private Image[] buttons;
    public InputType inputType = InputType.Keyboard;
    public InputAuto inputAutoType = InputAuto.Custom;
    // Use this for initialization

    private float max_steer = 1;

    /// <summary>
    /// Without GameLogic the player is found by type and no state events arrive, which is why
    /// Update then treats input as always enabled.
    /// </summary>
    void Start()
    {
        if (GameLogic.Instance != null)
        {
            PlayerCar = GameLogic.Instance.PlayerVehicle.GetComponent<Driver>();
            GameLogic.Instance.GameStateChangedHandler += OnGameStateChanged;
        }
        else
        {
            PlayerCar = FindObjectOfType<DriverPlayer>();
        }
        UpdateLayout();
        // Restores full opacity to every image that has a sprite, undoing the fade applied on
        // Ending.
        if (buttons != null)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].sprite != null)
                {
                    Color c = buttons[i].color;
                    c.a = 1;
                    buttons[i].color = c;
                }
            }
        }
        auto.SetActive(PlayerPrefs.GetInt("auto_1", -1) == 1);
    }
    /// <summary>
    /// Flips the stored flag, with unset (-1) or 0 becoming 1 and 1 becoming 0, then flips the
    /// profile's auto type and rebuilds the layout so the change shows at once.
    /// </summary>
    public void OnClickAuto()
    {
        int a = PlayerPrefs.GetInt("auto_1", -1);
        if (a == -1 || a == 0)
        {
            auto.SetActive(true);
            PlayerPrefs.SetInt("auto_1", 1);
        }
        else if (a == 1)
        {
            auto.SetActive(false);
            PlayerPrefs.SetInt("auto_1", 0);
        }
        ChangeAuto();
       UpdateLayout();
    }

    /// <summary>
    /// Only Auto and Custom are swapped; any other value is left as it is.
    /// </summary>
    void ChangeAuto()
    {
        inputAutoType = PlayerProfile.Instance.InputAutoType;
        switch (inputAutoType)
        {
            case InputAuto.Auto:
                PlayerProfile.Instance.InputAutoType = InputAuto.Custom;
                break;
            case InputAuto.Custom:
                PlayerProfile.Instance.InputAutoType = InputAuto.Auto;
                break;
        }
    }

    /// <summary>
    /// Reads the input type and auto flag from the profile on each call. Each touch, tilt or wheel
    /// case shows exactly one of the six panels, while Controller and Keyboard hide all six.
    /// </summary>
    void UpdateLayout()
    {
        inputType = PlayerProfile.Instance.InputType;
        inputAutoType = PlayerProfile.Instance.InputAutoType;
        switch (inputType)
        {
            case InputType.TouchAll:
                // IsThisAuto for the current type decides between the auto and manual variant of
                // each control scheme.
                if (PlayerProfile.Instance.IsThisAuto(inputType))
                {
                    ManualTouch.SetActive(false);
                    AutoTouch.gameObject.SetActive(true);
                    ManualAccelero.gameObject.SetActive(false);
                    AutoAccelero.gameObject.SetActive(false);
                    WheelTouchGas.gameObject.SetActive(false);
                    WheelAutoGas.gameObject.SetActive(false);
                    buttons = AutoTouch.GetComponentsInChildren<Image>();
                }
                else
                {
                    ManualTouch.SetActive(true);
                    AutoTouch.gameObject.SetActive(false);
                    ManualAccelero.gameObject.SetActive(false);
                    AutoAccelero.gameObject.SetActive(false);
                    WheelTouchGas.gameObject.SetActive(false);
                    WheelAutoGas.gameObject.SetActive(false);
                    buttons = ManualTouch.GetComponentsInChildren<Image>();
                }
                break;
            case InputType.GyroTouchGas:
                if (PlayerProfile.Instance.IsThisAuto(inputType))
                {
                    ManualTouch.SetActive(false);
                    AutoTouch.gameObject.SetActive(false);
                    ManualAccelero.gameObject.SetActive(false);
                    AutoAccelero.gameObject.SetActive(true);
                    WheelTouchGas.gameObject.SetActive(false);
                    WheelAutoGas.gameObject.SetActive(false);
                    buttons = AutoAccelero.GetComponentsInChildren<Image>();
                    // max_steer becomes MaximumSteerAngle / 90 only in the tilt layouts and
                    // divides steering in Update: 45 degrees gives 0.5, doubling the steer value.
                    // Wheel modes reuse whatever value was last set, 1 by default, and with no
                    // player Driver it stays unchanged.
                    if (PlayerCar != null)
                        max_steer = PlayerCar.GetComponent<CarControl>().MaximumSteerAngle / 90;
                }
                else
                {
                    ManualTouch.SetActive(false);
                    AutoTouch.gameObject.SetActive(false);
                    ManualAccelero.gameObject.SetActive(true);
                    AutoAccelero.gameObject.SetActive(false);
                    WheelTouchGas.gameObject.SetActive(false);
                    WheelAutoGas.gameObject.SetActive(false);
                    buttons = ManualAccelero.GetComponentsInChildren<Image>();
                    if (PlayerCar != null)
                        max_steer = PlayerCar.GetComponent<CarControl>().MaximumSteerAngle / 90;
                }
                break;
            case InputType.Controller:
                ManualTouch.SetActive(false);
                AutoTouch.gameObject.SetActive(false);
                ManualAccelero.gameObject.SetActive(false);
                AutoAccelero.gameObject.SetActive(false);
                WheelTouchGas.gameObject.SetActive(false);
                WheelAutoGas.gameObject.SetActive(false);
                break;
            case InputType.Keyboard:
                ManualTouch.SetActive(false);
                AutoTouch.gameObject.SetActive(false);
                ManualAccelero.gameObject.SetActive(false);
                AutoAccelero.gameObject.SetActive(false);
                WheelTouchGas.gameObject.SetActive(false);
                WheelAutoGas.gameObject.SetActive(false);
                break;
            case InputType.WheelTouchGas:
                    if (PlayerProfile.Instance.IsThisAuto(inputType))
                    {
                        ManualTouch.SetActive(false);
                        AutoTouch.gameObject.SetActive(false);
                        ManualAccelero.gameObject.SetActive(false);
                        AutoAccelero.gameObject.SetActive(false);
                        WheelTouchGas.gameObject.SetActive(false);
                        WheelAutoGas.gameObject.SetActive(true);

                    // The flipped wheel shows when FlipControls is set, otherwise the normal one;
                    // both Steering components are disabled now, SteeringFix re-enables them 0.25
                    // s later, and st points at the visible wheel for Update.
                    var aFlip = WheelAutoGas.transform.Find("Wheel_Flipped").gameObject;
                        aFlip.SetActive(PlayerProfile.Instance.FlipControls);
                        var a = WheelAutoGas.transform.Find("Wheel").gameObject;
                        a.SetActive(!PlayerProfile.Instance.FlipControls);

                        var aS = aFlip.GetComponent<Steering>();
                        var stA = a.GetComponent<Steering>();
                        aS.enabled = false;
                        stA.enabled = false;
                        StartCoroutine("SteeringFix",new Steering[] { aS, stA });
                        st = (!PlayerProfile.Instance.FlipControls ? stA : aS);

                    }
                    else
                    {
                        // Manual wheel variant mirrors the auto one above, using the WheelTouchGas
                        // panel's two wheels.
                        ManualTouch.SetActive(false);
                        AutoTouch.gameObject.SetActive(false);
                        ManualAccelero.gameObject.SetActive(false);
                        AutoAccelero.gameObject.SetActive(false);
                        WheelTouchGas.gameObject.SetActive(true);
                        WheelAutoGas.gameObject.SetActive(false);

                    var mFlip = WheelTouchGas.transform.Find("Wheel_Flipped").gameObject;
                        mFlip.SetActive(PlayerProfile.Instance.FlipControls);
                        var m = WheelTouchGas.transform.Find("Wheel").gameObject;
                        m.SetActive(!PlayerProfile.Instance.FlipControls);

                        var mS = mFlip.GetComponent<Steering>();
                        var stM = m.GetComponent<Steering>();
                        mS.enabled = false;
                        stM.enabled = false;
                        StartCoroutine("SteeringFix", new Steering[] { mS, stM });
                        st = (!PlayerProfile.Instance.FlipControls ? stM : mS);
                }
                break;
        }
        // All three roots are mirrored, including the inactive ones, so the flip setting matches
        // whichever root Awake chose.
        UltraWideScreen.transform.localScale = new Vector3(PlayerProfile.Instance.FlipControls ? -1 : 1, 1, 1);
        WideScreen.transform.localScale = new Vector3(PlayerProfile.Instance.FlipControls ? -1 : 1, 1, 1);
        StandardScreen.transform.localScale = new Vector3(PlayerProfile.Instance.FlipControls ? -1 : 1, 1, 1);

        // Swaps between the normal and flipped button sets; both arrays must be assigned in the
        // Inspector, since SetGOArrayActive iterates them without a null check.
        SetGOArrayActive(normalButtons, !PlayerProfile.Instance.FlipControls);
        SetGOArrayActive(flippedButtons, PlayerProfile.Instance.FlipControls);
        // Clearing once lets the next Ending notification fade the buttons.
        once = false;
    }

    private void SetGOArrayActive(GameObject[] arr, bool b)
    {
        foreach (var g in arr)
        {
            g.SetActive(b);
        }
    }
    public GameObject[] normalButtons;
    public GameObject[] flippedButtons;

    /// <summary>
    /// Held values set by button events: acceleration is 0 or 1, deceleration 0 or -1, left -1 or
    /// 0, right 0 or 1; each summed pair cancels when both are held, so gas plus brake gives
    /// throttle 0.
    /// </summary>
    float acceleration = 0;
    float deceleration = 0;
    float left = 0;
    float right = 0;
    float steering = 0;
    /// <summary>
    /// handBrake starts at 0 and nothing in this class changes it, so every HandBrake call here
    /// passes 0.
    /// </summary>
    float handBrake = 0;

    /// <summary>
    /// Refreshed once a second by CheckForControllers.
    /// </summary>
    bool ControllerConnected;
    /// <summary>
    /// Update does nothing while false; Racing sets it true, and Starting, Ended and Paused set it
    /// false.
    /// </summary>
    bool controlEnabled = false;

    Driver PlayerCar;

    bool gas = false;
    bool brake = false;

    bool once;

    // Update is called once per frame
    void Update()
    {
        // With no GameLogic there are no state events to enable input, so it is forced on.
        if (GameLogic.Instance == null)
            controlEnabled = true;
        if (!controlEnabled)
            return;

        switch (inputType)
        {
            case InputType.TouchAll:
                if (PlayerProfile.Instance.IsThisAuto(InputType.TouchAll))
                {
                    // Auto modes give full throttle unless brake is held, which gives -1; the gas
                    // button has no effect here.
                    float gasVar = deceleration != -1 ? 1 : -1;
                    PlayerCar.Throttle(gasVar);
                    if(PlayerProfile.Instance.FlipControls)
                    {
                        // Steering is negated to match the mirrored layout, so holding left gives
                        // +1.
                        PlayerCar.Steer(-left + -right);
                    }
                    else
                    {
                        PlayerCar.Steer(left + right);
                    }
                    PlayerCar.HandBrake(handBrake);
                }
                else
                {
                    PlayerCar.Throttle(acceleration + deceleration);
                    if (PlayerProfile.Instance.FlipControls)
                    {
                        PlayerCar.Steer(-left + -right);
                    }
                    else
                    {
                        PlayerCar.Steer(left + right);
                    }
                    PlayerCar.HandBrake(handBrake);
                }
                break;
            case InputType.Keyboard:
                PlayerCar.Throttle(Input.GetAxis("Vertical"));
                // Keyboard steering is digital: any nonzero axis value becomes -1 or 1.
                PlayerCar.Steer(Input.GetAxis("Horizontal") != 0 ? Mathf.Sign(Input.GetAxis("Horizontal")) : 0);
                PlayerCar.HandBrake(handBrake);
                break;
            case InputType.GyroTouchGas:
                if (PlayerProfile.Instance.IsThisAuto(InputType.GyroTouchGas))
                {
                    float gasVar = deceleration != -1 ? 1 : -1;
                    PlayerCar.Throttle(gasVar);
                    float acceleroSteering = 0;
                    // Tilt values within 0.05 of zero give 0, and larger ones are shifted 0.05
                    // toward zero so output starts from 0 at the dead-zone edge: x = 0.30 gives
                    // 0.25, and with TiltSensitivity 2 and max_steer 0.5 the steer value is 1.0.
                    if (Mathf.Abs(Input.acceleration.x) > 0.05f)
                        acceleroSteering = Input.acceleration.x + (Input.acceleration.x <= 0 ? 0.05f : -0.05f);
                    PlayerCar.Steer((acceleroSteering * PlayerProfile.Instance.TiltSensitivity) / max_steer);
                    PlayerCar.HandBrake(handBrake);
                }
                else
                {
                    PlayerCar.Throttle(acceleration + deceleration);
                    float acceleroSteering = 0;
                    if (Mathf.Abs(Input.acceleration.x) > 0.05f)
                        acceleroSteering = Input.acceleration.x + (Input.acceleration.x <= 0 ? 0.05f : -0.05f);
                    PlayerCar.Steer(acceleroSteering * PlayerProfile.Instance.TiltSensitivity / max_steer);
                    PlayerCar.HandBrake(handBrake);
                }
                break;
            case InputType.Controller:
                // A controller passes both analog axes through unchanged.
                PlayerCar.Throttle(Input.GetAxis("Vertical"));
                PlayerCar.Steer(Input.GetAxis("Horizontal"));
                PlayerCar.HandBrake(handBrake);
                break;
            case InputType.WheelTouchGas:
                if (PlayerProfile.Instance.IsThisAuto(InputType.WheelTouchGas))
                {
                    float gasVar = deceleration != -1 ? 1 : -1;
                    PlayerCar.Throttle(gasVar);
                    // The visible wheel's angle is scaled the same way as tilt input.
                    PlayerCar.Steer(st.GetAngle() * PlayerProfile.Instance.TiltSensitivity / max_steer);
                    PlayerCar.HandBrake(handBrake);
                }
                else
                {
                    PlayerCar.Throttle(acceleration + deceleration);
                    PlayerCar.Steer(st.GetAngle() * PlayerProfile.Instance.TiltSensitivity / max_steer);
                    PlayerCar.HandBrake(handBrake);
                }
                break;
        }
    }

    /// <summary>
    /// Each press handler sets a held value and its release handler zeroes it, so both must be
    /// wired to the button's press and release events or the value stays set.
    /// </summary>
    public void OnGas()
    {
        acceleration = 1.0f;
    }

    public void OnGasRelease()
    {
        acceleration = 0;
    }

    public void OnBrakeRelease()
    {
        deceleration = 0;
    }

    public void OnBreak()
    {
        deceleration = -1;
    }

    public void OnLeft()
    {
        left = -1;
    }

    public void OnLeftRelease()
    {
        left = 0;
    }

    public void OnRightRelease()
    {

        right = 0;
    }

    public void OnRight()
    {
        right = 1;
    }

    /// <summary>
    /// Rescue stays active until the button is released; the analytics event uses "Free Drive" in
    /// Freeride mode, otherwise the game type name, together with the map path and chapter string.
    /// </summary>
    public void OnRescue()
    {
        PlayerCar.Rescue(true);

        string gameMode = GameSettings.Instance.GameMode != GameMode.Freeride ?
            GameSettings.Instance.GameType.ToString() : "Free Drive";

        RALVENIXAnalyticsHelper.LogEvent("Reset Button", gameMode + "-" + GameSettings.Instance.mapPath,
            RALVENIXHelper.GetChapterStringGA(GameSettings.Instance.GameType).ToString());
    }

    public void OnRescueRelease()
    {
        PlayerCar.Rescue(false);
    }

    /// <summary>
    /// Polls joystick names once a second for the life of the object and logs only on transitions
    /// between none and some connected.
    /// </summary>
    IEnumerator CheckForControllers()
    {
        while (true)
        {
            string[] controllers = Input.GetJoystickNames();
            if (!ControllerConnected && controllers.Length > 0)
            {
                ControllerConnected = true;
                Debug.Log("Controller Connected");
            }
            else if (ControllerConnected && controllers.Length == 0)
            {
                ControllerConnected = false;
                Debug.Log("Controller Disconnected");
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Because once is cleared at the start of every call, the guard in the Ending case passes on
    /// each Ending notification.
    /// </summary>
    public void OnGameStateChanged(GameState state)
    {
        once = false;
        switch (state)
        {


            // Starting and Ended rebuild the layout, zero throttle and steering, stop Update and
            // make the buttons opaque; inputType stays Controller until Racing reads it from the
            // profile again.
            case GameState.Starting:
                UpdateLayout();
                PlayerCar.Throttle(0);
                PlayerCar.Steer(0);
                controlEnabled = false;
                inputType = InputType.Controller;
                if (buttons != null)
                {
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        if (buttons[i].sprite != null)
                        {
                            Color c = buttons[i].color;
                            c.a = 1;
                            buttons[i].color = c;
                        }
                    }
                }
                break;

            // Racing rebuilds the layout and re-enables input; the inputType assignment repeats
            // the value UpdateLayout already read.
            case GameState.Racing:
                UpdateLayout();
                controlEnabled = true;

                inputType = PlayerProfile.Instance.InputType;
                PlayerCar.HandBrake(0);
                if (!once)
                {
                    once = true;
                }

                break;

            // Ending fades every image that has a sprite to alpha 0 while Update keeps driving the
            // car.
            case GameState.Ending:
                if (!once)
                {
                    if (buttons != null)
                    {
                        for (int i = 0; i < buttons.Length; i++)
                        {
                            if (buttons[i].sprite != null)
                            {
                                Color c = buttons[i].color;
                                c.a = 0;
                                buttons[i].color = c;
                            }
                        }
                    }
                    once = true;
                }
                break;
            case GameState.Ended:
                UpdateLayout();
                PlayerCar.Throttle(0);
                PlayerCar.Steer(0);
                controlEnabled = false;
                inputType = InputType.Controller;
                if (buttons != null)
                {
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        if (buttons[i].sprite != null)
                        {
                            Color c = buttons[i].color;
                            c.a = 1;
                            buttons[i].color = c;
                        }
                    }
                }
                break;
            // Held inputs are cleared so a press held when pausing is not still applied once
            // Racing resumes.
            case GameState.Paused:
                controlEnabled = false;
                UpdateLayout();
                acceleration = 0;
                deceleration = 0;
                left = right = 0;
                break;
        }
    }

    /// <summary>
    /// Waits 0.25 s of real time, unaffected by Time.timeScale, then enables both wheel Steering
    /// components, including the one on the hidden wheel; it expects an array of at least two.
    /// </summary>
    IEnumerator SteeringFix(Steering[] s)
    {
        yield return new WaitForSecondsRealtime(0.25f);
        s[0].enabled = true;
        s[1].enabled = true;
    }
}
