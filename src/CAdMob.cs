/*
 * AdMob provider that forwards loading, status queries and showing to Android plugin calls, made
 * by name through CAndroid. Calls are made only when the app runs on Android. On other platforms
 * the queries return false, and load and show send nothing. No loading state is stored here; every
 * query asks the plugin again.
 */
using UnityEngine;


public class CAdMob : AAd
{
// INTERFACE
//==============================================================================
    //PUBLIC


    public override void InterstitialLoad()
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            CAndroid.Call("Ad_interstitialLoad");
        }
        else
        {
        }
    }
    public override bool InterstitialLoadingIs()
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            // The plugin is asked on each call, so CAdManager always sees its current state.
            return CAndroid.BooleanGet("Ad_interstitialLoadingIs");
        }
        else
        {
        }

        return false;
    }
    public override bool InterstitialLoadedIs()
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            return CAndroid.BooleanGet("Ad_interstitialLoadedIs");
        }
        else
        {
        }

        return false;
    }
    public override void InterstitialShow()
    {
        if (PlatformIosCheck())
        {
        }
        else if (PlatformAndroidCheck())
        {
            CAndroid.Call("Ad_interstitialShow");
        }
        else
        {
        }
    }
    public override AAd.EService ServiceGet()
    {
        return EService.AD_MOB;
    }


    //PRIVATE


    private static bool PlatformAndroidCheck()
    {
        // Checked at run time, so editor runs take the non-Android paths.
        return (Application.platform == RuntimePlatform.Android);
    }
    private static bool PlatformIosCheck()
    {
        return (Application.platform == RuntimePlatform.IPhonePlayer);
    }
}
