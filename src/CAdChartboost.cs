/*
 * Chartboost interstitial provider with automatic caching switched off, so ads load only on
 * request. It keeps its own loading flag, which the cache, fail and display callbacks clear, or
 * which is cleared when an ad turns out to be ready. It also keeps a showing flag that is set only
 * when this class starts a show. The SDK callbacks are attached in Enable and detached in Disable.
 * Close and click report back only while the showing flag is set, so each show is reported once.
 */
using ChartboostSDK;


public class CAdChartboost : AAd
{
// VARIABLES
//==============================================================================
    //PRIVATE

    bool    m_interstitialLoadingIs     = false;
    /// <summary>
    /// Set only by InterstitialShow. The first close or click after that reports the result and
    /// clears the flag, and later ones are ignored.
    /// </summary>
    bool    m_interstitialShowingIs     = false;


// INTERFACE
//==============================================================================
    //PUBLIC


    public override void InterstitialLoad()
    {
        // Repeated calls while a request is pending do not send another cache request.
        if (!m_interstitialLoadingIs)
        {
            m_interstitialLoadingIs = true;

            Chartboost.cacheInterstitial(CBLocation.Default);
        }
    }
    public override bool InterstitialLoadingIs()
    {
        // A cached ad means loading has finished, so the flag is cleared here as well as in the
        // callbacks.
        if (InterstitialLoadedIs())
        {
            m_interstitialLoadingIs = false;
        }

        return m_interstitialLoadingIs;
    }
    public override bool InterstitialLoadedIs()
    {
        return Chartboost.hasInterstitial(CBLocation.Default);
    }
    public override void InterstitialShow()
    {
        if (InterstitialLoadedIs())
        {
            m_interstitialShowingIs = true;

            Chartboost.showInterstitial(CBLocation.Default);
        }
        else
        {
            // With nothing cached, the showing is reported at once as not clicked. The manager's
            // delegate still runs and a new load starts.
            InterstitialShown(false);
        }
    }
    public override AAd.EService ServiceGet()
    {
        return EService.CHARTBOOST;
    }
    public override void Enable()
    {
        // Auto-caching is off so that loading is driven only by InterstitialLoad.
        Chartboost.setAutoCacheAds(false);
        Chartboost.didCacheInterstitial += didCacheInterstitial;
        Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        Chartboost.didCloseInterstitial += didCloseInterstitial;
        Chartboost.didClickInterstitial += didClickInterstitial;
    }
    public override void Disable()
    {
        Chartboost.didCacheInterstitial -= didCacheInterstitial;
        Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
        Chartboost.didCloseInterstitial -= didCloseInterstitial;
        Chartboost.didClickInterstitial -= didClickInterstitial;
    }


    //PRIVATE


    void didCacheInterstitial(CBLocation a_location)
    {
        m_interstitialLoadingIs = false;
    }
    void didFailToLoadInterstitial(CBLocation a_location, CBImpressionError a_error)
    {
        m_interstitialLoadingIs = false;

        // Tells the manager, which then switches providers for the next load.
        InterstitialLoadingFailed();
    }
    void didDisplayInterstitial(CBLocation a_location)
    {
        m_interstitialLoadingIs = false;
    }
    void didCloseInterstitial(CBLocation a_location)
    {
        // Ignores closes of ads this class did not start showing.
        if (!m_interstitialShowingIs)
        {
            return;
        }

        m_interstitialShowingIs = false;

        InterstitialShown(false);
    }
    void didClickInterstitial(CBLocation a_location)
    {
        if (!m_interstitialShowingIs)
        {
            return;
        }

        // Cleared here, so a close that follows the click is not reported a second time.
        m_interstitialShowingIs = false;

        InterstitialShown(true);
    }
}
