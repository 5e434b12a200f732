// Stand-in for the game's Android activity plug-in (the Java class CAndroid names), reached through AndroidJavaClass:
// the primary interstitial ads (an asked one loads, or fails offline; a shown one closes, not clicked), the analytics
// calls (printed at once) and the billing, which always answers unpaid (a restore fails offline). Answers reach the
// game's objects by SendMessage across the PhoneNetwork.
using UnityEngine;

public static class AndroidActivity
{
    private const string AD_MANAGER = "CAdManager";
    private const string STORE_MANAGER = "CStoreManager";

    private sealed class State : SessionState
    {
        public bool adLoading;
        public bool adLoaded;
        public string[] products = new string[0];
    }

    private static State s_state;

    private static State Current
    {
        get { return PhoneNetwork.StateGet(ref s_state); }
    }

    private static void Send(string a_object, string a_method, string a_value)
    {
        GameObject target = GameObject.Find(a_object);
        if (target != null)
        {
            target.SendMessage(a_method, a_value);
        }
    }

    private static void Answer(string a_object, string a_method, string a_value)
    {
        PhoneNetwork.Post(() => Send(a_object, a_method, a_value));
    }

    // ADS -------------------------------------------------------------
    public static void Ad_interstitialLoad()
    {
        State state = Current;
        if (state.adLoading || state.adLoaded)
        {
            return;
        }
        state.adLoading = true;
        EngineHost.Print("ad: interstitial requested");
        PhoneNetwork.Post(() =>
        {
            state.adLoading = false;
            state.adLoaded = true;
            EngineHost.Print("ad: interstitial loaded");
        }, () =>
        {
            state.adLoading = false;
            EngineHost.Print("ad: interstitial failed to load");
            Send(AD_MANAGER, "InterstitialLoadingFailed", null);
        });
    }

    public static bool Ad_interstitialLoadingIs()
    {
        return Current.adLoading;
    }

    public static bool Ad_interstitialLoadedIs()
    {
        return Current.adLoaded;
    }

    // With nothing loaded there is nothing to show, and the show ends at once, not clicked.
    public static void Ad_interstitialShow()
    {
        State state = Current;
        EngineHost.Print(state.adLoaded ? "ad: interstitial shown" : "ad: no interstitial loaded to show");
        if (state.adLoaded)
        {
            state.adLoaded = false;
            PhoneNetwork.Post(() => EngineHost.Print("ad: interstitial closed, not clicked"));
        }
        Answer(AD_MANAGER, "InterstitialShown", "False");
    }

    // ANALYTICS -------------------------------------------------------
    private static void Analytics(string a_method, params object[] a_arguments)
    {
        string line = "analytics: " + a_method;
        foreach (object argument in a_arguments)
        {
            line += " " + argument;
        }
        EngineHost.Print(line);
    }

    public static void Flurry_startSession(string apiKey, string version) { Analytics(nameof(Flurry_startSession), apiKey, version); }
    public static void Flurry_resumeSession(string apiKey) { Analytics(nameof(Flurry_resumeSession), apiKey); }
    public static void Flurry_endSession() { Analytics(nameof(Flurry_endSession)); }
    public static void Flurry_logEvent(string name) { Analytics(nameof(Flurry_logEvent), name); }
    public static void Flurry_logEventWithParameter(string name, string key, string value) { Analytics(nameof(Flurry_logEventWithParameter), name, key, value); }
    public static void Flurry_logTimedEvent(string name) { Analytics(nameof(Flurry_logTimedEvent), name); }
    public static void Flurry_logTimedEventWithParameter(string name, string key, string value) { Analytics(nameof(Flurry_logTimedEventWithParameter), name, key, value); }
    public static void Flurry_endTimedEvent(string name) { Analytics(nameof(Flurry_endTimedEvent), name); }
    public static void Flurry_endTimedEventWithParameter(string name, string key, string value) { Analytics(nameof(Flurry_endTimedEventWithParameter), name, key, value); }
    public static void Flurry_setGender(string gender) { Analytics(nameof(Flurry_setGender), gender); }
    public static void Flurry_logError(string errorId, int errorCode, string message) { Analytics(nameof(Flurry_logError), errorId, errorCode, message); }

    // BILLING ---------------------------------------------------------
    public static void Store_initialize(string[] identifiers, bool[] types)
    {
        Current.products = identifiers;
        EngineHost.Print("store: " + identifiers.Length + " products offered");
    }

    // The store is never reached, so no price is known.
    public static string Store_getProductPrice(string identifier)
    {
        return string.Empty;
    }

    public static void Store_purchaseProduct(string identifier)
    {
        bool known = System.Array.IndexOf(Current.products, identifier) >= 0;
        EngineHost.Print("store: purchase " + identifier + (known ? " not paid" : " unknown product"));
        Answer(STORE_MANAGER, "ProductPurchased", "error " + identifier);
    }

    // Online, the restore ends without error and finds no purchase, so no product is reported.
    public static void Store_restorePurchases()
    {
        bool online = PhoneNetwork.Online;
        EngineHost.Print(online ? "store: restore found no purchase" : "store: restore failed, offline");
        Answer(STORE_MANAGER, "PurchasesRestored", online ? "ok" : "error");
    }
}
