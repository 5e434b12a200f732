// Stand-in for the secondary ad SDK (namespace ChartboostSDK): an interstitial asked for at a location is cached;
// shown, it is displayed and closed, never clicked; asked for offline, it fails to load. Its answers (the
// did…Interstitial events) come across the PhoneNetwork.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        /// <summary>
        /// Only the Default location exists in this stub, whereas the SDK's CBLocation offers
        /// further named locations.
        /// </summary>
        public static readonly CBLocation Default = new CBLocation("Default");

        private readonly string m_name;

        private CBLocation(string a_name)
        {
            m_name = a_name;
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    // The reason of a failed load; this stand-in fails only offline.
    public enum CBImpressionError
    {
        InternetUnavailable
    }

    public static class Chartboost
    {
        private sealed class State : SessionState
        {
            public bool autoCache = true;
            public readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();
            public readonly HashSet<CBLocation> caching = new HashSet<CBLocation>();
            public Action<CBLocation> didCache, didDisplay, didClose, didClick;
            public Action<CBLocation, CBImpressionError> didFailToLoad;
        }

        private static State s_state;

        private static State Current
        {
            get { return PhoneNetwork.StateGet(ref s_state); }
        }

        public static event Action<CBLocation> didCacheInterstitial { add { Current.didCache += value; } remove { Current.didCache -= value; } }
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial { add { Current.didFailToLoad += value; } remove { Current.didFailToLoad -= value; } }
        public static event Action<CBLocation> didDisplayInterstitial { add { Current.didDisplay += value; } remove { Current.didDisplay -= value; } }
        public static event Action<CBLocation> didCloseInterstitial { add { Current.didClose += value; } remove { Current.didClose -= value; } }
        public static event Action<CBLocation> didClickInterstitial { add { Current.didClick += value; } remove { Current.didClick -= value; } }

        public static void setAutoCacheAds(bool autoCacheAds)
        {
            Current.autoCache = autoCacheAds;
        }

        public static bool hasInterstitial(CBLocation location)
        {
            return Current.cached.Contains(location);
        }

        public static void cacheInterstitial(CBLocation location)
        {
            State state = Current;
            if (!state.caching.Add(location))
            {
                return;
            }
            EngineHost.Print("ad: sdk interstitial requested (" + location + ")");
            PhoneNetwork.Post(() =>
            {
                state.caching.Remove(location);
                state.cached.Add(location);
                EngineHost.Print("ad: sdk interstitial cached (" + location + ")");
                if (state.didCache != null)
                {
                    state.didCache(location);
                }
            }, () =>
            {
                state.caching.Remove(location);
                EngineHost.Print("ad: sdk interstitial failed to load (" + location + ")");
                if (state.didFailToLoad != null)
                {
                    state.didFailToLoad(location, CBImpressionError.InternetUnavailable);
                }
            });
        }

        // A location with nothing cached is filled on the spot, as the SDK loads and shows in one go.
        public static void showInterstitial(CBLocation location)
        {
            State state = Current;
            state.cached.Remove(location);
            EngineHost.Print("ad: sdk interstitial shown (" + location + ")");
            PhoneNetwork.Post(() =>
            {
                if (state.didDisplay != null)
                {
                    state.didDisplay(location);
                }
                EngineHost.Print("ad: sdk interstitial closed, not clicked (" + location + ")");
                if (state.didClose != null)
                {
                    state.didClose(location);
                }
                if (state.autoCache)
                {
                    cacheInterstitial(location);
                }
            });
        }
    }
}
