/*
 * Static wrapper that passes analytics calls to the Android plugin by method name, with the
 * arguments in the same order. Every method checks the runtime platform and calls CAndroid only on
 * Android. Sessions have start, resume and end calls. Events can be plain or carry one key and
 * value, and timed events are closed by an end call that takes the same name. Gender input is
 * reduced to a single letter before it is sent.
 */
using System.Diagnostics;
using UnityEngine;


public class CAnalytics
{
// CONSTANTS
//==============================================================================
    //PRIVATE

    const string    DEBUG_PRINT_SCOPE = "AN";

    const string    API_KEY_IOS     = "API_KEY_IOS";
    const string    API_KEY_ANDROID = "API_KEY_ANDROID";


// METHODS
//==============================================================================
    //PUBLIC


    public static void SessionStart()
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            // Start sends the Android key plus a version string, while resume below sends only the
            // key.
            CAndroid.Call("Flurry_startSession", API_KEY_ANDROID, "1.0.6");
        }
        else
        {
        }
    }
    public static void SessionResume()
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            CAndroid.Call("Flurry_resumeSession", API_KEY_ANDROID);
        }
        else
        {
        }
    }
    public static void SessionEnd()
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            CAndroid.Call("Flurry_endSession");
        }
        else
        {
        }
    }
    public static void EventLog(string a_name)
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            CAndroid.Call("Flurry_logEvent", a_name);
        }
        else
        {
        }
    }
    public static void EventLog(string a_name, string a_key, string a_value)
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            // The key and value are sent as two separate strings after the event name.
            CAndroid.Call("Flurry_logEventWithParameter", a_name, a_key, a_value);
        }
        else
        {
        }
    }
    public static void EventTimedLog(string a_name)
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            // Stays open until EventTimedEnd is called with the same name.
            CAndroid.Call("Flurry_logTimedEvent", a_name);
        }
        else
        {
        }
    }
    public static void EventTimedLog(string a_name, string a_key, string a_value)
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            CAndroid.Call("Flurry_logTimedEventWithParameter", a_name, a_key, a_value);
        }
        else
        {
        }
    }
    public static void EventTimedEnd(string a_name)
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            // The name must match the one given to EventTimedLog.
            CAndroid.Call("Flurry_endTimedEvent", a_name);
        }
        else
        {
        }
    }
    public static void EventTimedEnd(string a_name, string a_key, string a_value)
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            CAndroid.Call("Flurry_endTimedEventWithParameter", a_name, a_key, a_value);
        }
        else
        {
        }
    }
    public static void GenderSet(string a_gender)
    {
        // Lowercased so that case does not matter, and only the first letter is checked. For
        // example, "Female" gives "f" and "x" gives nothing. A null a_gender throws here.
        string  gender  = a_gender.ToLower();
        string  genderValid = null;

        if (gender.StartsWith("m"))
        {
            genderValid = "m";
        }
        else if (gender.StartsWith("f"))
        {
            genderValid = "f";
        }

        // Unrecognised input returns before any platform check, so nothing is sent.
        if (genderValid == null)
        {
            return;
        }
        else if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            CAndroid.Call("Flurry_setGender", genderValid);
        }
        else
        {
        }
    }
    public static void ErrorLog(string a_errorId, int a_errorCode, string a_message)
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            // The error code goes to the plugin as an int between the two strings.
            CAndroid.Call("Flurry_logError", a_errorId, a_errorCode, a_message);
        }
        else
        {
        }
    }


    //PRIVATE


    private static bool PlatformAndroidCheck()
    {
        // Checked at run time, so editor runs send nothing.
        return (Application.platform == RuntimePlatform.Android);
    }
    private static bool PlatformIosCheck()
    {
        return (Application.platform == RuntimePlatform.IPhonePlayer);
    }
    [Conditional("DEBUG_CONSOLE")]
    private static void DebugPrint(string a_message)
    {
    }
}
