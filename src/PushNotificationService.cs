/*
 * Registers the device for push notifications through Prime31's Google Cloud Messaging plugin and
 * handles incoming messages. Start hooks the plugin's events and requests a registration. On
 * success, onRegistrationReceived builds an escaped query string with the registration ID, app ID,
 * version and environment, and RegDeviceForPush sends it with WWW to the registration endpoint. A
 * received notification may carry a URL, which is opened only while RALVENIXHelper.isURLOpened is
 * unset. The object survives scene loads and unhooks its events in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using System.Text;

public class PushNotificationService : MonoBehaviour
{
    string regURL;

    /// <summary>
    /// The server base comes from the PUSH_SERVER environment variable, falling back to a local
    /// default, with the device-registration path appended.
    /// </summary>
    static readonly string host = (Environment.GetEnvironmentVariable("PUSH_SERVER") ?? "http://localhost") + "/android_devices/add";
    const ushort pnsID = 122;
    const string pnsEnvironment = "production";

    public const string pnsAppVersion = "1.1";

    string message = string.Empty;

    void Awake()
    {
        // Kept across scene loads so the event handlers stay registered for the whole session.
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        GoogleCloudMessagingManager.registrationSucceededEvent += onRegistrationReceived;
        GoogleCloudMessagingManager.notificationReceivedEvent += onNotificationReceived;
        GoogleCloudMessagingManager.registrationFailedEvent += onRegFailed;

        GoogleCloudMessaging.checkForNotifications();
        Debug.Log("Registering...");
        GoogleCloudMessaging.register("YOUR_GCM_SENDER_ID");
        Debug.Log("Registration should be done. " + pnsAppVersion + " " + pnsEnvironment + " " + pnsID);
    }

    void OnApplicationFocus(bool focus)
    {
    }

    IEnumerator RegDeviceForPush()
    {
        WWW w = new WWW(host + regURL);
        // Waits for the request to finish before checking the error; a failure is only logged,
        // with no retry.
        yield return w;

        if (!string.IsNullOrEmpty(w.error))
        {
            Debug.Log("REGERROR: " + w.error + " ");
        }
        else
        {
            Debug.Log("Credentials: " + w.text + " ");
        }
    }

    void onNotificationReceived(Dictionary<string, object> jsonDict)
    {
        Debug.Log("JSONDict: " + jsonDict.ToString());
        // The indexer throws KeyNotFoundException when badge, message or open_url is missing, and
        // int.Parse throws when badge is not an integer.
        int badge = int.Parse(jsonDict["badge"].ToString());
        message = jsonDict["message"].ToString();

        string url = jsonDict["open_url"].ToString();

        Debug.Log("Badge: " + badge + " URL: " + url);

        if (!string.IsNullOrEmpty(url))
        {
            // Once the shared flag is set, later notifications do not open their URL while it
            // stays set.
            if (!RALVENIXHelper.isURLOpened)
            {
                RALVENIXHelper.isURLOpened = true;
                Application.OpenURL(url);
            }
        }

        url = string.Empty;

    }

    void onRegistrationReceived(string regID)
    {
        Debug.Log("Registration Recieved " + regID);

        StringBuilder sb = new StringBuilder();
        // Each value is URL-escaped; regURL starts with '?', so it is appended directly to host.
        sb.AppendFormat("?registration_id={0}", WWW.EscapeURL(regID));
        sb.AppendFormat("&app_id={0}", WWW.EscapeURL(pnsID.ToString()));
        sb.AppendFormat("&app_version={0}", WWW.EscapeURL(pnsAppVersion));
        sb.AppendFormat("&apns_env={0}", WWW.EscapeURL(pnsEnvironment));
        regURL = sb.ToString();
        StartCoroutine(RegDeviceForPush());
    }

    void onRegFailed(string error)
    {
        Debug.Log("Register Failed: " + error);
    }

    void OnDestroy()
    {
        GoogleCloudMessagingManager.notificationReceivedEvent -= onNotificationReceived;
        GoogleCloudMessagingManager.registrationSucceededEvent -= onRegistrationReceived;
        GoogleCloudMessagingManager.registrationFailedEvent -= onRegFailed;
    }
}
