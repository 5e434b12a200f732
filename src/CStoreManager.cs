/*
 * Wraps in-app purchasing: on iOS it calls native functions through P/Invoke, on Android it goes
 * through CAndroid, and on any other platform it fakes a random OK or ERROR outcome at once.
 * Results arrive as text messages that ProductPurchased and PurchasesRestored parse into EResult
 * before calling the pending delegate. Only one purchase delegate and one restore delegate are
 * held; a new request replaces the earlier one, and each is cleared after it fires. Products are
 * registered with the native store in Awake.
 */
using UnityEngine;

using System.Runtime.InteropServices;
using System.Diagnostics;

public delegate void PurchaseDelegate(CStoreManager.EResult a_result);

public delegate void RestoreDelegate(CStoreManager.EResult a_result);

public class CStoreManager : TManagerSingleton<CStoreManager>
{
    private const string DEBUG_PRINT_SCOPE = "ST";

    private const string OK = "ok";
    private const string CANCELED = "canceled";
    private const string ERROR = "error";

    /// <summary>
    /// Values other than INVALID index PRODUCT_IDENTIFIERS, and COUNT equals its length of three.
    /// </summary>
    public enum EProduct
    {
        INVALID = -1,
        ADS,
        ENERGY_UPGRADE,
        ENERGY_INFINITE,
        COUNT
    }

    public enum EResult
    {
        OK,
        CANCELED,
        ERROR
    }


    [DllImport("__Internal")]
    private static extern void Store_initialize(string[] a_identifiers, int a_count);

    [DllImport("__Internal")]
    private static extern string Store_getProductPrice(string a_identifier);

    [DllImport("__Internal")]
    private static extern void Store_purchaseProduct(string a_identifier);

    [DllImport("__Internal")]
    private static extern void Store_restorePurchases();

    private static readonly string[] PRODUCT_IDENTIFIERS = 
    {
        "com.calvivan.kindlycolors.ads",

        "com.calvivan.kindlycolors.energy_upgrade",
        "com.calvivan.kindlycolors.energy_infinite"
    };

    /// <summary>
    /// One flag per identifier, in the same order; only the Android call receives them.
    /// </summary>
    private static readonly bool[] PRODUCT_TYPES =
    {
        false,
        false,
        false
    };

    protected override void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);

        base.Awake();

        Initialize(PRODUCT_IDENTIFIERS, PRODUCT_TYPES);
    }

    private void Initialize(string[] a_identifiers, bool[] a_types)
    {
        if (PlatformIosCheck())
        {
            Store_initialize(a_identifiers, a_identifiers.Length);
        }
        else if (PlatformAndroidCheck())
        {
            CAndroid.Call("Store_initialize", a_identifiers, a_types);
        }
    }


    public string ProductPriceGet(EProduct a_product)
    {
        // a_product must lie between 0 and COUNT-1; INVALID or COUNT would index outside the
        // array.
        string identifier = PRODUCT_IDENTIFIERS[(int) a_product];

        if (PlatformIosCheck())
        {
            return Store_getProductPrice(identifier);
        }
        else if (PlatformAndroidCheck())
        {
            return CAndroid.StringGet("Store_getProductPrice", identifier);
        }

        // No price is available off-device.
        return null;
    }

    private PurchaseDelegate PurchaseDelegate;

    public void ProductPurchase(EProduct a_product, PurchaseDelegate a_delegate)
    {
        this.PurchaseDelegate = a_delegate;
        string identifier = PRODUCT_IDENTIFIERS[(int)a_product];

        if (PlatformIosCheck())
        {
            Store_purchaseProduct(identifier);
        }
        else if (PlatformAndroidCheck())
        {
            CAndroid.Call("Store_purchaseProduct", identifier);
        }
        else
        {
            // Builds the same "result identifier" message the native side sends; Random.Range with
            // ints excludes 2, so the outcome is 0 or 1 with even odds.
            ProductPurchased((Random.Range(0, 2) == 0 ? OK : ERROR) + " " + identifier);
        }
    }

    private RestoreDelegate RestoreDelegate;

    public void PurchasesRestore(RestoreDelegate a_delegate)
    {
        this.RestoreDelegate = a_delegate;

        if (PlatformIosCheck())
        {
            Store_restorePurchases();
        }
        else if (PlatformAndroidCheck())
        {
            CAndroid.Call("Store_restorePurchases");
        }
        else
        {
            PurchasesRestored(Random.Range(0, 2) == 0 ? OK : ERROR);
        }
    }

    private EProduct ProductGet(string a_identifier)
    {
        if (a_identifier != null)
        {
            // Linear match against PRODUCT_IDENTIFIERS; a null or unknown identifier yields
            // INVALID.
            for (int i = 0, count = (int)EProduct.COUNT; i < count; i++)
            {
                string idenfitier = PRODUCT_IDENTIFIERS[i];

                if (a_identifier.CompareTo(idenfitier) == 0)
                {
                    return (EProduct)i;
                }
            }
        }

        return EProduct.INVALID;
    }

    /// <summary>
    /// Any text other than exactly "ok" or "canceled" maps to ERROR; a_value must not be null.
    /// </summary>
    private EResult ResultGet(string a_value)
    {
        if (a_value.CompareTo(OK) == 0)
        {
            return EResult.OK;
        }
        else if (a_value.CompareTo(CANCELED) == 0)
        {
            return EResult.CANCELED;
        }
        else
        {
            return EResult.ERROR;
        }
    }

    #region PLATFORM

    private static bool PlatformAndroidCheck()
    {
        bool value = (Application.platform == RuntimePlatform.Android);
        return value;
    }

    private static bool PlatformIosCheck()
    {
        bool value = (Application.platform == RuntimePlatform.IPhonePlayer);
        return value;
    }

    #endregion
    #region SHARED
    #region DEBUG

    [Conditional("DEBUG_CONSOLE")]
    private void DebugPrint(string a_message)
    {
    }

    #endregion
    #region ENGINE

    private void ProductPurchased(string a_message)
    {
        EResult result = EResult.ERROR;

        if (a_message != null)
        {
            char[] token = new char[] { ' ' };
            // A message such as "ok identifier" splits into two parts; any other count leaves the
            // result at ERROR.
            string[] parts = a_message.Split(token);

            if (parts != null && parts.Length == 2)
            {
                result = ResultGet(parts[0]);

                // Only an OK result grants anything; an OK with an unknown identifier is still
                // reported as OK without a grant.
                if (result == EResult.OK)
                {
                    string identifier = parts[1];
                    EProduct product = ProductGet(identifier);

                    if (product != EProduct.INVALID)
                    {
                        // Each recognized product calls CApplication.AdsRemove.
                        switch (product)
                        {
                            case EProduct.ADS:
                                CApplication.AdsRemove();
                                break;

                            case EProduct.ENERGY_UPGRADE:
                                CApplication.AdsRemove();
                                break;

                            case EProduct.ENERGY_INFINITE:
                                CApplication.AdsRemove();
                                break;
                        }
                    }
                }
            }
        }
        
        // The delegate is called once and then cleared, so a late duplicate message does not call
        // it again.
        if (PurchaseDelegate != null)
        {
            PurchaseDelegate(result);
            PurchaseDelegate = null;
        }
    }

    private void PurchasesRestored(string a_message)
    {
        // The whole message is the result text, with no identifier part.
        EResult result = ResultGet(a_message);

        if (RestoreDelegate != null)
        {
            RestoreDelegate(result);
            RestoreDelegate = null;
        }
    }

    #endregion
    #endregion
}
