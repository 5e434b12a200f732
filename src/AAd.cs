/*
 * Common base for interstitial ad providers. Every query returns a neutral default (not loading,
 * not loaded, service UNKNOWN) until a subclass overrides it. Subclasses report load failures and
 * finished showings through the two public methods, which forward to the CAdManager singleton.
 */
using System.Diagnostics;


public abstract class AAd
{
// CONSTANTS
//==============================================================================
    //PRIVATE

    const string    DEBUG_PRINT_SCOPE = "AD";


// TYPES
//==============================================================================
    //PUBLIC

    public enum EService
    {
        /// <summary>
        /// Setting this explicitly to -1 leaves AD_MOB at 0 and CHARTBOOST at 1.
        /// </summary>
        UNKNOWN         = -1,

        AD_MOB,
        CHARTBOOST,
    }


// INTERFACE
//==============================================================================
    //PUBLIC


    public virtual void InterstitialLoad()
    {
    }
    public virtual bool InterstitialLoadingIs()
    {
        return false;
    }
    public virtual bool InterstitialLoadedIs()
    {
        return false;
    }
    public virtual void InterstitialShow()
    {
    }
    public virtual EService ServiceGet()
    {
        return EService.UNKNOWN;
    }
    public virtual void Enable()
    {
    }
    public virtual void Disable()
    {
    }


    //PROTECTED


    protected AAd()
    {
    }


    //PUBLIC


    public void InterstitialLoadingFailed()
    {
        // When Get returns null, the report is dropped.
        CAdManager  manager  = TSingleton<CAdManager>.Get();
        if (manager != null)
        {
            manager.InterstitialLoadingFailed();
        }
    }
    public void InterstitialShown(bool a_clicked)
    {
        // When Get returns null, the showing result is dropped.
        CAdManager  manager  = TSingleton<CAdManager>.Get();
        if (manager != null)
        {
            manager.InterstitialShown(a_clicked);
        }
    }


    //STATIC


    [Conditional("DEBUG_CONSOLE")]
    public static void DebugPrint(string a_message)
    {
    }
}
