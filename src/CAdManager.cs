/*
 * Singleton in front of two ad providers, with AdMob as primary and Chartboost as fallback. m_ad
 * is the provider in use. Each load failure toggles it between the two. Each finished showing
 * calls the stored delegate with the current service and the click result, then resets m_ad to the
 * primary and starts a new load. The providers are created in Awake and their callbacks attached
 * in OnEnable, which Unity runs after Awake.
 */
using UnityEngine;

public delegate void AdDelegate(AAd.EService a_service, bool a_clicked);

public class CAdManager : TSingleton<CAdManager>
{
// VARIABLES
//==============================================================================
    //PRIVATE

    AAd                         m_ad;

    CAdMob                      m_adPrimary;
    CAdChartboost               m_adSecondary;

    /// <summary>
    /// Replaced on every InterstitialShow call, so only the latest caller is notified.
    /// </summary>
    protected AdDelegate        m_interstitialDelegate = null;


// METHODS
//==============================================================================
    //PROTECTED


    protected override void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);

        base.Awake();

        m_adPrimary     = new CAdMob();
        m_adSecondary   = new CAdChartboost();
        m_ad            = m_adPrimary;
    }


// INTERFACE
//==============================================================================
    //PUBLIC


    public bool InterstitialLoad()
    {
        // Returns true only if an ad was already loaded. False covers two cases: a request was
        // just sent, or one was already pending.
        bool    alreadyLoadedIs     = m_ad.InterstitialLoadedIs();
        bool    alreadyLoadingIs    = m_ad.InterstitialLoadingIs();
        if ((!alreadyLoadedIs) && (!alreadyLoadingIs))
        {
            m_ad.InterstitialLoad();
        }

        return alreadyLoadedIs;
    }
    public void InterstitialShow(AdDelegate a_delegate)
    {
        m_interstitialDelegate = a_delegate;

        m_ad.InterstitialShow();
    }
    private void OnEnable()
    {
        m_adPrimary.Enable();
        m_adSecondary.Enable();
    }
    private void OnDisable()
    {
        m_adPrimary.Disable();
        m_adSecondary.Disable();
    }


    public void InterstitialLoadingFailed()
    {
        // This toggles rather than moves forward, so a second failure in a row switches back to
        // the primary.
        if (m_ad == m_adPrimary)
        {
            m_ad = m_adSecondary;
        }
        else
        {
            m_ad = m_adPrimary;
        }
    }
    public void InterstitialShown(bool a_clicked)
    {
        if (m_interstitialDelegate != null)
        {
            m_interstitialDelegate(m_ad.ServiceGet(), a_clicked);
        }

        // Resets to the primary even after the secondary showed, then preloads the next ad.
        m_ad = m_adPrimary;
        
        InterstitialLoad();
    }
    public void InterstitialShown(string a_result)
    {
        // Only the exact string "True" counts as a click, so "true" counts as not clicked. A null
        // a_result throws.
        if (a_result.CompareTo("True") == 0)
        {
            InterstitialShown(true);
        }
        else
        {
            InterstitialShown(false);
        }
    }
}
