/*
 * Works out and caches a per-device identifier for the player, using Android platform calls
 * through Unity's Java bridge, then the wlan0 hardware address file, then a random value stored in
 * PlayerPrefs. Every public accessor initialises lazily, so the lookup runs on first use and
 * reuses the cached value after that. Uid joins a platform prefix to that identifier, and
 * DeviceString combines device details with the operating system name.
 */
using System;
using System.IO;
using UnityEngine;

//Extra include for Android ID:
// Documentation:
// http://docs.unity3d.com/ScriptReference/AndroidJavaObject-ctor.html
// http://docs.unity3d.com/ScriptReference/AndroidJavaClass.html

public static class PlatformInterfaceClass
{
    /// <summary>
    /// Null until the first lookup, and Initialised tests exactly that, so a lookup returning null
    /// makes later accessors try the lookup again.
    /// </summary>
    private static string _deviceId;
    /// <summary>
    /// Read failures are appended here, one line each, and the text is kept between calls.
    /// </summary>
    private static string _error;

    public static void Initialise()
    {
        _deviceId = GetDeviceUniqueIdentifier();
        // The prefix stays empty until this point, so it must be set here for Uid to carry it.
        _platformPrefix = "n";
    }

    public static bool Initialised
    {
        get { return (_deviceId != null); }
    }

    public static string Error { get
        { return _error; }}

    private static string GetDeviceUniqueIdentifier()
    {
        string deviceId = null;

        deviceId = GetAndroidId();

        if (String.IsNullOrEmpty(deviceId))
        {
            deviceId = GetMacAddress();
        }
        // An empty result or the eight-zero string falls through to the stored fallback value.
        if (String.IsNullOrEmpty(deviceId) || deviceId == "00000000")
        {
            if (PlayerPrefs.HasKey("lastResortIdKey"))
            {
                deviceId = PlayerPrefs.GetString("lastResortIdKey");
            }
            else
            {
                // A fresh GUID is encoded and cut to its first 22 characters, then saved so later
                // launches reuse the same value.
                deviceId = Base64.encodeByteArray(Guid.NewGuid().ToByteArray(), true).ToString();
                deviceId = deviceId.Substring(0, 22);
                PlayerPrefs.SetString("lastResortIdKey", deviceId);
            }
        }
        return deviceId;
    }

    private static string GetAndroidId()
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
        string android_id = secure.GetStatic<string>("ANDROID_ID");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        return secure.CallStatic<string>("getString", contentResolver, android_id);
    }

    private static string GetMacAddress()
    {
        string val = null;

        try
        {
            // The first line of this file is taken as the address; any read error leaves the
            // result null.
            StreamReader reader = new StreamReader("/sys/class/net/wlan0/address");
            val = reader.ReadLine();
            reader.Close();
        }
        catch (Exception e)
        {
            _error += "Error retrieving mac address: " + e + "\n";
            val = null;
        }

        return val;
    }

    public static string DeviceId
    {
        get
        {
            if (!Initialised)
            {
                Initialise();
            }
            return _deviceId;
        }
    }

    public static string Uid
    {
        get
        {
            if (!Initialised)
            {
                Initialise();
            }
            return _platformPrefix + _deviceId;
        }
    }

    public static string DeviceString
    {
        get
        {
            if (!Initialised)
            {
                Initialise();
            }
            // This initialises the device id but does not use it in the result.
            return DeviceDetailsClass.Obj.DeviceString + "|" + SystemInfo.operatingSystem;
        }
    }

    #region PlatformPrefix

    //This prefix separates UIDs so players of the same platform can interact in multiplayer
    private static string _platformPrefix = string.Empty;

    #endregion PlatformPrefix
}
