/*
 * Wraps IAPAgent as a persistent singleton and caches its product data. Initialize calls init, and
 * on SUCCESS OnInit requests the product list. OnRequestIAPProductList rebuilds the product and
 * verified-product dictionaries, raises OnInitComplete only on success and, for either result,
 * queues PluginWrapper.RequestProductDetails with the stored skipInitGameService flag. Purchase
 * results go to the static IAPPurchaseCallback. Restore results fill IAPRestoreProductList and
 * then notify PluginWrapper.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class IAPController : MonoBehaviour
{
    /// <summary>
    /// The first argument is the IAPCode cast to int, so subscribers tell success from failure by
    /// that number.
    /// </summary>
    public delegate void IAPCallback(int n, string s, IAPVerifiedProduct product);
    /// <summary>
    /// OnPurchase invokes this directly for every result code.
    /// </summary>
    public static IAPCallback IAPPurchaseCallback;
    public static System.Action<IAPCode> OnInitComplete;

    /// <summary>
    /// True only when the agent reports both the shop as initialised and the products as loaded.
    /// </summary>
    public bool IsInitialized
    {
        get { return IsShopInit && IsShopLoaded; }
    }
    public bool IsShopInit
    {
        get { return IAPAgent.Instance.isShopInit; }
    }
    public bool IsShopLoaded
    {
        get { return IAPAgent.Instance.isShopLoaded; }
    }

    public Dictionary<string, IAPProduct> IAPProductList;
    public Dictionary<string, IAPVerifiedProduct> IAPVerifiedProductList;
    public Dictionary<string, IAPVerifiedProduct> IAPRestoreProductList;

    private static IAPController instance;
    bool skipInitGameService = false;

    public static IAPController Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Does nothing once both flags are true. The flag is stored so that OnRequestIAPProductList
    /// can pass it on to PluginWrapper later.
    /// </summary>
    public void Initialize(bool skipInitGameService = false)
    {
        if (!IsInitialized)
        {
            IAPAgent.Instance.init(OnInit);
            this.skipInitGameService = skipInitGameService;
        }
    }

    public void SetAccountId(string id)
    {
        IAPAgent.Instance.setUserId(id);
    }

    public void Purchase(string iapId)
    {
        IAPAgent.Instance.purchaseItem(iapId, OnPurchase);
    }

    public void ConfirmPurchase(string iapId)
    {
        IAPAgent.Instance.confirmPurchase(iapId);
    }

    public void ConfirmPurchases(string[] iapIds)
    {
        IAPAgent.Instance.confirmPurchases(iapIds);
    }

    public void RestorePurchases()
    {
        IAPAgent.Instance.restorePurchases(OnRestore);
    }

    /// <summary>
    /// Only SUCCESS goes on to request products. INIT_DONE_PREV and every other code just log the
    /// current flags.
    /// </summary>
    void OnInit(IAPCode _code, string _content)
    {
        switch (_code)
        {
            case IAPCode.SUCCESS:
                IAPAgent.Instance.requestIAPProduct(OnRequestIAPProductList);
                break;
            case IAPCode.INIT_DONE_PREV:
                break;
            default:
                break;
        }
        Debug.Log("IAP Init End. Status: " + IsInitialized + " || Code: " + _code);
    }

    void OnRequestIAPProductList(IAPCode _code, string _content,
            List<IAPProduct> iAPProducts, List<IAPVerifiedProduct> verifiedProducts)
    {
        // On failure the lists are left empty rather than null, and OnInitComplete is not raised.
        if (_code != IAPCode.SUCCESS)
        {
            IAPProductList = new Dictionary<string, IAPProduct>();
            IAPVerifiedProductList = new Dictionary<string, IAPVerifiedProduct>();
            
        }
        else
        {
            IAPProductList = new Dictionary<string, IAPProduct>();
            IAPVerifiedProductList = new Dictionary<string, IAPVerifiedProduct>();

            // ToDictionary throws ArgumentException if two products share an m_id or two verified
            // products share a productId.
            IAPProductList = iAPProducts.ToDictionary(x => x.m_id, x => x);
            IAPVerifiedProductList = verifiedProducts.ToDictionary(x => x.productId, x => x);

            if (OnInitComplete != null)
                OnInitComplete(_code);
        }

        // Queued for both outcomes, so product details are requested even when the list request
        // failed.
        Dispatcher.Instance.Enqueue(delegate
        {
            PluginWrapper.Instance.RequestProductDetails(skipInitGameService);
        });
        Debug.Log("OnRequestIAPProductList-> " + _content + " || Code: " + _code);
    }

    void OnPurchase(IAPCode _code, string _content, IAPVerifiedProduct _verifiedProduct)
    {
        Debug.Log("OnPurchase returned " + _code.ToString());
        // All three branches make the same call, so callers must read the int code to tell a
        // purchase from an already-owned item or a failure.
        switch (_code)
        {
            case IAPCode.SUCCESS:
                IAPPurchaseCallback((int)_code, _content, _verifiedProduct);
                break;
            case IAPCode.ITEM_ALREADY_PURCHASED:
                IAPPurchaseCallback((int)_code, _content, _verifiedProduct);
                break;
            default:
                IAPPurchaseCallback((int)_code, _content, _verifiedProduct);
                break;
        }
    }

    void OnRestore(IAPCode _code, string _content, List<IAPVerifiedProduct> _verifiedProduct)
    {
        // A new dictionary is made on every restore, so a failed restore leaves the list empty
        // instead of keeping earlier results.
        IAPRestoreProductList = new Dictionary<string, IAPVerifiedProduct>();
        if (_code == IAPCode.SUCCESS)
        {
            IAPRestoreProductList = _verifiedProduct.ToDictionary(x => x.productId, x => x);
        }
        else
        {
            Debug.Log("Unable to retrieve Restore Product Item List.");
        }

        PluginWrapper.Instance.InternalPurchaseRestore(_code == IAPCode.SUCCESS ? true : false);
    }

    /// <summary>
    /// Repeats whichever setup step is still missing. Initialize has its own guard, so calling it
    /// here does nothing once both flags are set.
    /// </summary>
    void CheckInitialized()
    {
        if (!IsShopInit)
        {
            Initialize();
        }
        if (!IsShopLoaded)
        {
            IAPAgent.Instance.requestIAPProduct(OnRequestIAPProductList);
        }
    }
}
