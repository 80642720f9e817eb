/*
 * Sends screen views, events and exceptions to the Google Analytics collect endpoint as GET
 * requests built from query strings. One persistent instance is kept: Awake registers the first
 * instance and destroys any later duplicate. Start resolves the tracking id, trying the remote
 * parameter first, then project settings, then the built-in Android default. Start also reads
 * bundle id, version, screen size, client id and language, and URL-escapes the fields shared by
 * every hit, so the Log methods rely on Start having run. Each Log method adds its own hit type
 * and fields, then hands the request to a coroutine that reports failures and disposes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FenveFen;

public class GoogleAnalytics : MonoBehaviour
{
    private const string ANALYTICS_ID_PARAM = "GOOGLE_ANALYTICS_ID";
    public static GoogleAnalytics Instance;
    private string screenResolution;
    private string clientID;
    /// <summary>
    /// Holds the escaped tracking id once Start has run, and stays empty until then.
    /// </summary>
    private string PropertyID = string.Empty;
    private string AndroidPropertyID = "UA-XXXXXXXX-X";
    private string IOSPropertyID = "UA-XXXXXXXX-X";
    private string WPPropertyID = "UA-XXXXXXXX-X";
    private string userLanguage;
    private string BundleID = "com.ValnoVik.sapcedogs";
    private string AppVersion = "1.0.1";

    void Awake()
    {
        if (!Instance)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Debug.LogWarning("Not allowed multiple instances of GoogleAnalytics");
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A null or empty remote value falls back to the project settings value, and then to
    /// AndroidPropertyID.
    /// </summary>
    private string GetAnalyticsID()
    {
        string result = FirebaseManager.GetRemoteParam(ANALYTICS_ID_PARAM);
        if (string.IsNullOrEmpty(result))
        {
            result = GetPropertyID();
        }
        return result;
    }

    private string GetPropertyID()
    {
        ProjectSettingsContainer settings = ProjectSettingsManager.settings;
        string android_analytics_id = settings.android_analytics_id;
        if (string.IsNullOrEmpty(android_analytics_id))
        {
            android_analytics_id = AndroidPropertyID;
        }
        return android_analytics_id;
    }

    /// <summary>
    /// Gives a short platform prefix that ends in an underscore, such as "a_" on Android or
    /// "editor_" in the editor. Platforms not listed give an empty string with no underscore.
    /// </summary>
    private string GetPlatform()
    {
        string result = string.Empty;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                result = "a";
                break;
            case RuntimePlatform.IPhonePlayer:
                result = "i";
                break;
            case RuntimePlatform.WSAPlayerX86:
            case RuntimePlatform.WSAPlayerX64:
            case RuntimePlatform.WSAPlayerARM:
                result = "w";
                break;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsEditor:
                result = "editor";
                break;
            case RuntimePlatform.WebGLPlayer:
                result = "web";
                break;
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.LinuxPlayer:
                result = "pc";
                break;
        }
        if (!string.IsNullOrEmpty(result))
        {
            result += "_";
        }
        return result;
    }

    void Start()
    {
        PropertyID = GetAnalyticsID();
        Debug.Log("GoogleAnalytics: started with id=" + PropertyID);
        BundleID = Application.bundleIdentifier;
        AppVersion = Application.version;
        screenResolution = Screen.width + "x" + Screen.height;
        clientID = WWW.EscapeURL(Utils.GetUID());
        // The raw bundle id is folded into AppVersion before either value is escaped. For example,
        // prefix "a_", bundle "app" and version "1.0.1" give "a_app_1.0.1".
        AppVersion = GetPlatform() + BundleID + "_" + AppVersion;
        PropertyID = WWW.EscapeURL(PropertyID);
        BundleID = WWW.EscapeURL(BundleID);
        AppVersion = WWW.EscapeURL(AppVersion);
        // The lower-cased enum name of the system language, for example "english", sent as the ul
        // parameter.
        userLanguage = Application.systemLanguage.ToString().ToLower();
    }

    public void LogScreen(string title)
    {
        // Prefixes the title with AppVersion so that screen names carry platform, bundle and
        // version, then escapes the combined string for the cd parameter.
        title = AppVersion + "_" + title;
        title = WWW.EscapeURL(title);
        string url = "http://www.google-analytics.com/collect?v=1&ul=" + userLanguage + "&t=appview&sr=" + screenResolution + "&an=" + BundleID + "&tid=" + PropertyID + "&aid=" + BundleID + "&cid=" + clientID + "&_u=.sB&av=" + AppVersion + "&_v=ma1b3&cd=" + title + "&qt=2500&z=185";
        StartCoroutine(Process(new WWW(url)));
    }

    public void LogEvent(string titleCat, string titleAction, string titleLabel = "", int value = 0)
    {
        titleCat = WWW.EscapeURL(titleCat);
        titleAction = WWW.EscapeURL(titleAction);
        // The special label "CLIENT_ID" sends the already escaped client id as the label instead
        // of the literal text.
        titleLabel = (titleLabel == "CLIENT_ID") ? clientID : WWW.EscapeURL(titleLabel);
        string url = "http://www.google-analytics.com/collect?v=1&ul=" + userLanguage + "&t=event&sr=" + screenResolution + "&an=" + BundleID + "&tid=" + PropertyID + "&aid=" + BundleID + "&cid=" + clientID + "&_u=.sB&av=" + AppVersion + "&_v=ma1b3&ec=" + titleCat + "&ea=" + titleAction + "&ev=" + value + "&el=" + titleLabel + "&qt=2500&z=185";
        StartCoroutine(Process(new WWW(url)));
    }

    public void LogError(string description, bool isFatal)
    {
        description = WWW.EscapeURL(description);
        // The exf parameter takes 1 for fatal and 0 otherwise.
        int fatalFlag = (!isFatal) ? 0 : 1;
        string url = "http://www.google-analytics.com/collect?v=1&ul=" + userLanguage + "&t=exception&sr=" + screenResolution + "&an=" + BundleID + "&tid=" + PropertyID + "&aid=" + BundleID + "&cid=" + clientID + "&_u=.sB&av=" + AppVersion + "&_v=ma1b3&exd=" + description + "&exf=" + fatalFlag + "&qt=2500&z=185";
        StartCoroutine(Process(new WWW(url)));
    }

    /// <summary>
    /// Yielding the WWW waits until the request finishes. A non-empty error is logged, and the
    /// request is disposed in either case.
    /// </summary>
    private IEnumerator Process(WWW www)
    {
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("GoogleAnalytics: error sending event - " + www.error);
        }
        www.Dispose();
    }
}
