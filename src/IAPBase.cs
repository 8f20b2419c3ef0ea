/*
 * Wraps Unity IAP in a scene-persistent MonoBehaviour that registers the product catalog, keeps a
 * local list of unfinished purchases, and optionally checks transactions against a remote
 * verification server before reporting to the game through callbacks. The expected order is init,
 * then requestIAPProduct, and only then purchaseItem or restorePurchases, because each step's
 * precheck tests the flags the previous step sets. With verification on, purchase and restore
 * first poll a status URL in preCheckServer, then post bytes from subclass hooks to validateIAP,
 * which leaves its outcome in two shared fields for the calling coroutine to read. ProcessPurchase
 * returns Pending in every case, so the game must call confirmPendingTransaction(s) to finish each
 * transaction. Subclasses fill in the platform hooks, which do nothing or return empty values in
 * this class.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;
using Parse;
using System;
using System.Collections;
using System.Collections.Generic;


public class IAPBase : MonoBehaviour, IStoreListener
{
	#region Declaration
	/// <summary>
	/// For Server Version control
	/// </summary>
	private const int VERSION = 1;

	/// <summary>
	/// Identifier of the item being bought. It is stored before the asynchronous server check so
	/// that callPurchaseItem can read it later, and handlePurchaseServerDown clears it.
	/// </summary>
	protected string m_purchasingId;

	protected string m_userId;

	protected IStoreController m_controller;

	/// <summary>
	/// Local mirror of store products that hold a receipt and are not yet finished. Entries come
	/// from requestIAPProduct (non-consumables only) and ProcessPurchase. They leave on
	/// confirmPendingTransaction for consumables, or when the server returns a failing code for
	/// them.
	/// </summary>
	protected List<Product> m_purchases;

	/// <summary>
	/// Output slots of validateIAP, reset at its start. A caller must read them right after its
	/// yield on validateIAP returns, before any other verification starts.
	/// </summary>
	protected IAPCode m_verifyIAPCode;
	protected string m_verifyReturnResult;

	protected string m_developerPayload;

	/// <summary>
	/// A non-null callback marks an operation in flight. precheckPurchaseItem and precheckRestore
	/// refuse a second request while theirs is set, and ProcessPurchase uses both to decide whether
	/// to forward a purchase.
	/// </summary>
	protected Action<IAPCode, string> m_initCallback;
	protected Action<IAPCode, string, IAPVerifiedProduct> m_purchaseCallback;
	protected Action<IAPCode, string, List<IAPVerifiedProduct>> m_restoreCallback;
	protected ISec m_isec;
	/// <summary>
	/// A single instance is reused for every wait in preCheckServer's polling loop.
	/// </summary>
	protected WaitForFixedUpdate m_yieldFixUpdate;

	public bool m_isInit { get; protected set; }
	public bool m_isShopLoaded { get; protected set; }
	public bool m_isIAPEnabled { get; protected set; }
	/// <summary>
	/// Computed once in Awake. When true, every precheck fails with DEVICE_PATH_EMPTY, so nothing
	/// in this class can start.
	/// </summary>
	public bool m_dataPathNull { get; protected set; }

	#endregion

	#region Init

	void Awake()
	{
		// Keeps the object across scene loads, so running coroutines and the IStoreListener
		// registered in init survive.
		DontDestroyOnLoad(gameObject);
		m_isInit = false;
		// Purchasing counts as enabled until OnInitializeFailed reports PurchasingUnavailable;
		// nothing else sets this flag to false.
		m_isIAPEnabled = true;
		m_isShopLoaded = false;
		m_dataPathNull = string.IsNullOrEmpty(Application.persistentDataPath);

		m_purchasingId = string.Empty;
		m_purchases = new List<Product>();
		emptyUserId();

		// One ISec instance, built from IAPSetting.RKey passed through EvmevanUtils.get64, serves
		// both TryDecryptS on the URL settings and TryDecrypt on verification responses.
		m_isec = new ISec(EvmevanUtils.get64(IAPSetting.RKey));
		m_yieldFixUpdate = new WaitForFixedUpdate();
	}


	public void setUserId(string _userId)
	{
		m_userId = _userId;
	}

	public void emptyUserId()
	{
		m_userId = string.Empty;
	}

	public string getUserId() { return m_userId; }

	#endregion
	#region Core
	/// <summary>
	/// Promotion-store hooks; they do nothing here, and subclasses may override them.
	/// </summary>
	public virtual void setPromotionStoreOrder(List<string> _identifier) { }

	public virtual void setPromotionStoreItemVisibility(string _id, int _status) { }

	/// <summary>
	/// Rejected calls get their callback at once with an error code, except a null callback, which
	/// is dropped silently. The callback is stored before Initialize because the result arrives
	/// later through OnInitialized or OnInitializeFailed.
	/// </summary>
	public virtual void init(Action<IAPCode, string> callback)
	{
		//Precheck Before "really" start
		if (!precheckInit(callback))
			return;

		m_initCallback = callback;
		
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		if (IAPSetting.isFakeStoreMode)
		{
			// In fake store mode the module shows its standard-user UI instead of contacting a
			// real store.
			StandardPurchasingModule.Instance().useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
		}

		// A subclass can veto initialization by returning false; UnityPurchasing.Initialize is
		// then not called.
		if (configureBuilder(builder))
		{
			//Source : DefaultPurchaser.cs
			ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog();

			foreach (var product in catalog.allProducts)
			{
				// Products with store-specific IDs are registered with an IDs map of id to store.
				// The rest are registered under their catalog id alone.
				if (product.allStoreIDs.Count > 0)
				{
					var ids = new IDs();
					foreach (var storeID in product.allStoreIDs)
						ids.Add(storeID.id, storeID.store);
					builder.AddProduct(product.id, product.type, ids);
				}
				else
					builder.AddProduct(product.id, product.type);
			}

			// Initialization runs asynchronously, and this object receives the result as the
			// IStoreListener.
			UnityPurchasing.Initialize(this, builder);
		}
	}

	/// <summary>
	/// for callback
	/// To get All De-Consumable OR Subscription Item's Info
	/// And Verifying such transactions IF IAPSetting.isUseVerification is turn on
	/// </summary>
	/// <param name="completedCallback"></param>
	public virtual void requestIAPProduct(Action<IAPCode, string, List<IAPProduct>, List<IAPVerifiedProduct>> completedCallback)
	{
		//Precheck Before "really" start
		if (!precheckQuery(completedCallback))
			return;

		// Builds the shop listing from every product the controller knows, and syncs m_purchases
		// with receipts the store already holds.
		List<IAPProduct> _listOfProducts = new List<IAPProduct>();
		
		IAPProduct _product;
		
		foreach (Product product in m_controller.products.all)
		{
			_product = new IAPProduct();
			_product.m_id = product.definition.id;
			_product.m_name = product.metadata.localizedTitle;
			_product.m_description = product.metadata.localizedDescription;
			_product.m_formattedPrice = product.metadata.localizedPriceString;
			_product.m_currencyCode = product.metadata.isoCurrencyCode;
			// The store reports localizedPrice as decimal; it is converted to double for
			// IAPProduct.
			_product.m_currencyAmount = (double)product.metadata.localizedPrice;

			_listOfProducts.Add(_product);
			
			//we need to make our local purchase storage in sync with app store
			//If we stil have the same from previous "init FYI
			if (product.definition.type != ProductType.Consumable
			    && product.hasReceipt
			    && !m_purchases.Contains(product))
			{
				// Consumables are skipped because confirmPendingTransaction drops them. The
				// Contains check avoids a duplicate when ProcessPurchase already added the
				// product.
				m_purchases.Add(product);
			}
		}

		// Three outcomes. Nothing owned gives success with an empty verified list. With
		// verification on, the verifying coroutine reports later. Otherwise owned products are
		// mapped locally through the subclass.
		if (m_purchases.Count == 0)
		{
			completedCallback(IAPCode.SUCCESS, string.Empty, _listOfProducts, new List<IAPVerifiedProduct>());
			// Set after the callback; precheckPurchaseItem and precheckRestore refuse to run until
			// this is true, and precheckQuery refuses any second load.
			m_isShopLoaded = true;
		}
		else if (IAPSetting.isUseVerification)
		{
			StartCoroutine(validateQueryProduct(_listOfProducts, completedCallback));
		}
		else
		{
			List<IAPVerifiedProduct> _tempPurchases = new List<IAPVerifiedProduct>();
			IAPVerifiedProduct _tempProduct;
			
			for (int _i = 0; _i < m_purchases.Count; _i++)
			{
				// Here the subclass lookup receives the store-specific ID; products it cannot map
				// are logged and left out of the result.
				if (getVerifiedProductFromId(m_purchases[_i].definition.storeSpecificId, out _tempProduct))
				{
					_tempPurchases.Add(_tempProduct);
				}
				else
				{
					Debug.LogError("getVerifiedProductFromId is Fail with ID: " + m_purchases[_i].definition.storeSpecificId);
				}
			}
			
			// Does nothing in this class; platform subclasses use it to finish transactions
			// manually.
			confirmPurchaseOniOSOnly();
			
			completedCallback(IAPCode.SUCCESS, string.Empty, _listOfProducts, _tempPurchases);

			m_isShopLoaded = true;
		}
	}

	/// <summary>
	/// To Make a Purchase On IAP child Class
	/// </summary>
	/// <param name="_identifier">Identifier.</param>
	/// <param name="callback">Callback.</param>
	public virtual void purchaseItem(string _identifier, Action<IAPCode, string, IAPVerifiedProduct> callback)
	{
		//Precheck Before "really" start
		if (!precheckPurchaseItem(callback))
			return;

		//ALWAYS NEED TO SET BEFORE CALL BUYPRODUCT
		if (IAPSetting.isLogging) Debug.Log(string.Format("purchaseItem=> identifiers: {0}", _identifier));
		// Must be set before buying: after the server check, callPurchaseItem and the purchase
		// callbacks read it.
		m_purchasingId = _identifier;
		m_purchaseCallback = callback;
		
		if (IAPSetting.isUseVerification)
		{
			// The store purchase starts only if the status server answers SUCCESS with a matching
			// VERSION; any other code goes to handlePurchaseServerDown.
			StartCoroutine(preCheckServer(() => callPurchaseItem(), handlePurchaseServerDown));
		}
		else
		{
			callPurchaseItem();
		}
	}

	/// <summary>
	/// To Check If User already Purchase each IAP On IAP child Class
	/// </summary>
	/// <param name="callback">Callback.</param>
	public virtual void restorePurchases(Action<IAPCode, string, List<IAPVerifiedProduct>> callback)
	{
		//Precheck Before "really" start
		if (!precheckRestore(callback))
			return;

		// Stored before any server work, so ProcessPurchase sees a restore in progress and does
		// not forward purchases meanwhile.
		m_restoreCallback = callback;

		if (IAPSetting.isUseVerification)
		{
			StartCoroutine(preCheckServer(() => callRestore(), handleRestoreServerDown));
		}
		else
		{
			callRestore();
		}

	}
	
	/// <summary>
	/// Get SubscriptionInfo json from IAP Child.
	/// </summary>
	/// <returns>The subscription info.</returns>
	/// <param name="_identifier">Identifier.</param>
	public virtual SubscriptionInfo getSubscriptionInfo(string _identifier)
	{
		// Returns subscription details only for a subscription that has a receipt. A consumable,
		// or a subscription with no receipt, gives null.
		Product _product = m_controller.products.WithID(_identifier);

		if (_product.definition.type == ProductType.Subscription && _product.hasReceipt)
		{
			string _introductory = getIntroductoryInfo(_product.definition.storeSpecificId);

			SubscriptionManager _manager = new SubscriptionManager(_product, _introductory);
			return _manager.getSubscriptionInfo();
		}

		return null;
	}
	#endregion

	#region Private/Protected 
	protected virtual void callPurchaseItem()
	{
		Product _item = m_controller.products.WithID(m_purchasingId);
		if (IAPSetting.isLogging) Debug.Log(string.Format("callPurchaseItem=> identifiers: {0}", m_purchasingId));

		// A product still in m_purchases is treated as owned. It is re-verified, or reported as
		// success, and no new store purchase is started.
		if (m_purchases.Contains(_item)) //If present Already , Just LOL
		{
			if (IAPSetting.isUseVerification)
			{
				StartCoroutine(validatePurchase(_item));
			}
			else
			{
				sendPurchaseCallback(IAPCode.SUCCESS, _item);
			}
		}
		else
		{
			// The outcome arrives in ProcessPurchase on success or OnPurchaseFailed otherwise.
			m_controller.InitiatePurchase(m_controller.products.WithID(m_purchasingId), string.Empty);
		}
	}
	
	protected virtual void callRestore()
	{
		// Restore works from m_purchases, which requestIAPProduct and ProcessPurchase have already
		// filled; it does not ask the store to restore.
		if (m_purchases.Count > 0)
		{
			if (IAPSetting.isUseVerification)
			{
				StartCoroutine(validateRestoreProduct());
			}
			else
			{
				List<IAPVerifiedProduct> _tempPurchases = new List<IAPVerifiedProduct>();
				IAPVerifiedProduct _tempProduct;
				
				for (int _i = 0; _i < m_purchases.Count; _i++)
				{
					// Here the subclass lookup receives the catalog id (definition.id); products
					// it cannot map are skipped without a log.
					if (getVerifiedProductFromId(m_purchases[_i].definition.id, out _tempProduct))
					{
						_tempPurchases.Add(_tempProduct);
					}
				}
				
				m_restoreCallback(IAPCode.SUCCESS, string.Empty, _tempPurchases);
				// Clearing the callback lets precheckRestore accept the next restore and lets
				// ProcessPurchase forward purchases again.
				m_restoreCallback = null;
			}
		}
		else
		{
			confirmPurchaseOniOSOnly();
			
			m_restoreCallback(IAPCode.SUCCESS, string.Empty, new List<IAPVerifiedProduct>());
			m_restoreCallback = null;
		}
	}

	/// <summary>
	/// Some Platform Required Specific Source to Get ump Item's Info So here is the spot lolz
	/// </summary>
	/// <returns>The introductory info.</returns>
	/// <param name="_productId">Product identifier.</param>
	protected virtual string getIntroductoryInfo(string _productId) { return string.Empty; }

	/// <summary>
	/// Some Platform Required Specific Source to add AdditionalProduct So here is the spot lolz
	/// </summary>
	/// <param name="builder">Builder.</param>
	public virtual bool configureBuilder(ConfigurationBuilder builder) { return true; }

	/// <summary>
	/// Some Platform Required Specific Source to configureExtensions So here is the spot lolz
	/// Ex: Apple onPurchaseFailed , onTransactionsRestored
	/// </summary>
	/// <param name="extensionProvider">Extension provider.</param>
	protected virtual void configureExtensions(IExtensionProvider extensionProvider) { }

	/// <summary>
	/// Returns null here, which makes validateIAP report SERVER_IN_EMPTY unless a subclass supplies
	/// the bytes to send.
	/// </summary>
	protected virtual byte[] getVerifyContents(List<Product> _products, bool isRestore, bool isPurchase) { return null; }
	
	/// <summary>
	/// Specific platform to implement their own contents for transaction verification
	/// </summary>
	/// <returns>The verify content.</returns>
	/// <param name="_product">Product.</param>
	protected virtual byte[] getVerifyContent(Product _product, bool isRestore, bool isPurchase) { return null; }

	/// <summary>
	/// Empty here, so m_purchaseCallback is neither invoked nor cleared by this class.
	/// precheckPurchaseItem keeps refusing new purchases until something clears it.
	/// </summary>
	protected virtual void sendPurchaseCallback(IAPCode _result, Product _purchasedItem) { }
	
	/// <summary>
	/// Getting Verify Result (actually each central server can implement their own productid)
	/// Virtual over here tends to be override stupidly for Facebook
	/// </summary>
	/// <param name="_productId">Product identifier.</param>
	/// <param name="_product">Product.</param>
	protected virtual bool getVerifiedProductFromId(string _productId, out IAPVerifiedProduct _product)
	{
		// The base version maps nothing: it returns false with an empty product, so callers log or
		// skip the entry.
		_product = new IAPVerifiedProduct();
		return false;
	}

	protected virtual void confirmPurchaseOniOSOnly () {}
	
	#region Verify Central Server Stuff (Mostly Recycle)
	/// <summary>
	/// Verifies all held purchases in one request. A SUCCESS result is mapped and reported.
	/// VERIFY_DATABASE_ERROR leaves the purchase in m_purchases for a later retry. Any other code
	/// drops it from m_purchases, so it is not offered again.
	/// </summary>
	IEnumerator validateQueryProduct(List<IAPProduct> _listOfProducts, Action<IAPCode, string, List<IAPProduct>, List<IAPVerifiedProduct>> completedCallback)
	{
		yield return StartCoroutine(validateIAP(getVerifyContents(m_purchases, true, false)));

		List<IAPVerifiedProduct> _purchases = new List<IAPVerifiedProduct>();

		if (m_verifyIAPCode == IAPCode.SUCCESS)
		{
			m_verifyReturnResult.Trim();

			// Expects a JSON array of results, each with result and productId. The default branch
			// resolves productId with WithStoreSpecificID, so the ID is store-specific.
			IAPVerifyResult[] _results = JsonConvert.DeserializeObject<IAPVerifyResult[]>(m_verifyReturnResult);

			for (int _i = 0; _i < _results.Length; _i++)
			{
				switch (_results[_i].result)
				{
					case IAPCode.SUCCESS:
						IAPVerifiedProduct _tempProduct;
						if (getVerifiedProductFromId(_results[_i].productId, out _tempProduct))
						{
							_purchases.Add(_tempProduct);
						}
						else
						{
							Debug.LogErrorFormat("Verified Success but doesn't have such Item: {0}", _results[_i].productId);
						}
						break;
					case IAPCode.VERIFY_DATABASE_ERROR:
						//Something happen at Server-side thus leave this transaction available for retry
						break;
					default:
						Product _item = m_controller.products.WithStoreSpecificID(_results[_i].productId);
						if (m_purchases.Contains(_item))
						{
							m_purchases.Remove(_item);
						}
						break;
				}
			}

			completedCallback(IAPCode.SUCCESS, string.Empty, _listOfProducts, _purchases);
		}
		else
		{
			if (IAPSetting.isLogging) Debug.Log("VerifyError Code: " + m_verifyIAPCode + ", Message: " + m_verifyReturnResult);
			// Reports SUCCESS even when verification failed, passing the server or client message
			// as the text and an empty verified list, so the shop still loads.
			completedCallback(IAPCode.SUCCESS, m_verifyReturnResult, _listOfProducts, _purchases);
		}

		// Set on both branches, so the shop counts as loaded whatever the verification outcome.
		m_isShopLoaded = true;
		confirmPurchaseOniOSOnly();
	}

	protected IEnumerator validatePurchase(Product item)
	{
		// Sends the single product's bytes. Only the first element of the returned array decides
		// the code passed to sendPurchaseCallback.
		yield return StartCoroutine(validateIAP(getVerifyContent(item, true, false)));

		if (m_verifyIAPCode == IAPCode.SUCCESS)
		{
			m_verifyReturnResult.Trim();

			IAPVerifyResult[] _results = JsonConvert.DeserializeObject<IAPVerifyResult[]>(m_verifyReturnResult);

			sendPurchaseCallback(_results[0].result, item);
		}
		else
		{
			sendPurchaseCallback(m_verifyIAPCode, item);
		}
	}
	
	
	/// <summary>
	/// Uses the same per-result handling as validateQueryProduct. On failure, the restore callback
	/// gets the verification code and a null list instead of an empty one.
	/// </summary>
	private IEnumerator validateRestoreProduct()
	{
		yield return StartCoroutine(validateIAP(getVerifyContents(m_purchases, true, false)));
		
		List<IAPVerifiedProduct> _purchases = new List<IAPVerifiedProduct>();
		
		if (m_verifyIAPCode == IAPCode.SUCCESS)
		{
			m_verifyReturnResult.Trim();
			
			IAPVerifyResult[] _results = JsonConvert.DeserializeObject<IAPVerifyResult[]>(m_verifyReturnResult);
			
			for (int _i = 0; _i < _results.Length; _i++)
			{
				switch (_results[_i].result)
				{
					case IAPCode.SUCCESS:
						IAPVerifiedProduct _tempProduct;
						if (getVerifiedProductFromId(_results[_i].productId, out _tempProduct))
						{
							_purchases.Add(_tempProduct);
						}
						else
						{
							Debug.LogErrorFormat("Verified Success but doesn't have such Item: {0}", _results[_i].productId);
						}
						break;
					case IAPCode.VERIFY_DATABASE_ERROR:
						//Something happen at Server-side thus leave this transaction available for retry
						break;
					default:
						Product _item = m_controller.products.WithStoreSpecificID(_results[_i].productId);
						if (m_purchases.Contains(_item))
						{
							m_purchases.Remove(_item);
						}
						break;
				}
			}
			
			confirmPurchaseOniOSOnly();
			
			m_restoreCallback(IAPCode.SUCCESS, string.Empty, _purchases);
			m_restoreCallback = null;
		}
		else
		{
			if (IAPSetting.isLogging) Debug.Log("VerifyError Code: " + m_verifyIAPCode + ", Message: " + m_verifyReturnResult);
			
			confirmPurchaseOniOSOnly();
			
			m_restoreCallback(m_verifyIAPCode, "Restore Server Error", null);
			m_restoreCallback = null;
		}
	}
	#endregion

	#endregion
	#region IStoreListener

	/// <summary>
	/// Keeps the controller for every later product lookup and lets subclasses configure store
	/// extensions before the init callback fires.
	/// </summary>
	public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		m_controller = controller;
		//Set Your Extension if you want
		configureExtensions(extensions);

		StartCoroutine(enumerator_returnInitCallback());
	}

	private IEnumerator enumerator_returnInitCallback()
	{
		// m_isInit stays false during this one-second wait, so prechecks report
		// INITIALIZATION_INCOMPLETE or reject a second init until it passes.
		yield return new WaitForSeconds(1f);//bug solver for callback not done properly

		m_isInit = true;
		if (m_initCallback != null)
		{
			m_initCallback(IAPCode.SUCCESS, string.Empty);
			m_initCallback = null;
		}
	}

	/// <summary>
	/// m_isInit stays false on these paths, so precheckInit lets init be called again.
	/// </summary>
	public virtual void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("Billing failed to initialize!");
		
		switch (error)
		{
			case InitializationFailureReason.AppNotKnown:
				Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
				if (m_initCallback != null)
				{
					m_initCallback(IAPCode.INITIALIZATION_INCOMPLETE, "Is your App correctly uploaded on the relevant publisher console?");
					m_initCallback = null;
				}
				
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				Debug.Log("Billing disabled!");

				// Permanently blocks purchase and restore prechecks with IAP_NOT_ENABLE for this
				// object's lifetime.
				m_isIAPEnabled = false;

				if (m_initCallback != null)
				{
					m_initCallback(IAPCode.IAP_NOT_ENABLE, "In App Purchase Disabled!");
					m_initCallback = null;
				}
				break;
			case InitializationFailureReason.NoProductsAvailable:
				Debug.Log("No products available for purchase!");

				if (m_initCallback != null)
				{
					m_initCallback(IAPCode.INITIALIZATION_INCOMPLETE, "No available Product can be purchased!");
					m_initCallback = null;
				}
				break;
		}
	}

	/// <summary>
	/// Maps each store failure reason to an IAPCode for the subclass. The product stays in
	/// m_purchases if it was already there.
	/// </summary>
	public virtual void OnPurchaseFailed(Product _product, PurchaseFailureReason failReason)
	{
		Debug.LogFormat("Product Id: {0}, FailReason: {1}", _product.definition.id, failReason.ToString());

		switch (failReason)
		{
			case PurchaseFailureReason.ExistingPurchasePending:
				sendPurchaseCallback(IAPCode.OTHER_PURCHASE_PENDING, _product);
				break;
			case PurchaseFailureReason.PaymentDeclined:
				sendPurchaseCallback(IAPCode.PAYMENT_DECLINE, _product);
				break;
			case PurchaseFailureReason.ProductUnavailable:
				sendPurchaseCallback(IAPCode.PRODUCT_UNAVAILABLE, _product);
				break;
			case PurchaseFailureReason.PurchasingUnavailable:
				sendPurchaseCallback(IAPCode.PURCHASING_UNAVAILABLE, _product);
				break;
			case PurchaseFailureReason.SignatureInvalid:
				sendPurchaseCallback(IAPCode.SIGNATURE_INVALID, _product);
				break;
			case PurchaseFailureReason.UserCancelled:
				sendPurchaseCallback(IAPCode.PLAYER_CANCEL, _product);
				break;
			case PurchaseFailureReason.Unknown:
				sendPurchaseCallback(IAPCode.UNKNOWN, _product);
				break;
		}
	}
	/// <summary>
	/// Every delivered product is recorded in m_purchases. It is forwarded to the game only when a
	/// purchase is in flight and no restore is. During a restore it is only recorded, and
	/// callRestore or validateRestoreProduct report it.
	/// </summary>
	public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		if (IAPSetting.isLogging) Debug.Log("Process Purchase: " + e.purchasedProduct.definition.id + ", isRestoringNow: " + (m_restoreCallback != null) + ", isPurchasingNow: " + (m_purchaseCallback != null));

		if (!m_purchases.Contains(e.purchasedProduct)) //happen on some platform Like Apple & etc
		{
			m_purchases.Add(e.purchasedProduct);
		}

		if (m_restoreCallback == null && m_purchaseCallback != null)
		{
			if (IAPSetting.isUseVerification)
			{
				StartCoroutine(validatePurchase(e.purchasedProduct));
			}
			else
			{
				sendPurchaseCallback(IAPCode.SUCCESS, e.purchasedProduct);
			}
		}

		// Pending keeps the transaction open in the store until confirmPendingTransaction is
		// called.
		return PurchaseProcessingResult.Pending; //You need to confirmPendingTransask Yourself by call confirmPendingTransaction(_identifier)
	}

	/// <summary>
	/// Generic way to confirm a pending transaction, must be call after you process purchase.
	/// </summary>
	/// <param name="_identifier">Identifier.</param>
	public virtual void confirmPendingTransaction(string _identifier)
	{
		// Consumables leave m_purchases once confirmed. Non-consumables and subscriptions stay, so
		// callPurchaseItem keeps treating them as owned.
		Product _item = m_controller.products.WithID(_identifier);
		//Consumable Product Just remove once transaction confirmed
		if (_item.definition.type == ProductType.Consumable)
		{
			m_purchases.Remove(_item);
		}

		//Always Expose to Confirm Pending Transaction
		m_controller.ConfirmPendingPurchase(m_controller.products.WithID(_identifier));
	}


	/// <summary>
	/// For iOS Only where onPurchaseComplete, onTransactionFinished, consumeTransactionIfNeeded, finishTransaction need to call manually
	/// 1. Purchase(1) <- Need to done for iOS until Now
	/// 2. Restore(onRestoreTransactionsComplete + onPurchaseComplete)
	/// 3. Verifying Done clear local purchase!
	/// 4. purchaseFailOnPending
	/// 5. processPendingOrder (Apple-->StandardPurchasingModule.cs) onPurchaseSucceeded
	/// 
	/// FYI http://answers.unity3d.com/questions/639129/unity-in-app-purchase-manual-engagement-for-consum.html thus it will wait for server to verify the purchase At the spot no consumeTransactionIfNeeded called
	/// Calling Sequence (most scenario)
	/// 1. purchaseConsumablePassQueueItem
	/// 2. IAPWorkerVerify -> validateIAP
	/// </summary>
	/// <param name="_identifiers">Identifiers.</param>
	public void confirmPendingTransactions(string[] _identifiers)
	{
		// Confirms each identifier in order through confirmPendingTransaction.
		for (int _i = 0; _i < _identifiers.Length; _i++)
			confirmPendingTransaction(_identifiers[_i]);
	}
	#endregion

	#region Utils
	/// <summary>
	/// Requests the URL that m_isec decrypts from IAPSetting.CheckUrl, polling once per fixed
	/// update until the request finishes, then parses the body as IAPStatus. For example, status
	/// SUCCESS with versions [1] calls _callback. Versions [2] gives SERVER_VERSION_OUTDATE. Any
	/// other status is passed through to _failCallback.
	/// </summary>
	protected IEnumerator preCheckServer(Action _callback, Action<IAPCode> _failCallback)
	{
		string _url = string.Empty;
		m_isec.TryDecryptS(IAPSetting.CheckUrl, out _url);

		WWW _wwwCheck = new WWW(_url);
		// Stays SERVER_DOWN on a network error, an empty body or a parse exception.
		IAPCode _serverCode = IAPCode.SERVER_DOWN;

		while (!_wwwCheck.isDone)
		{
			yield return m_yieldFixUpdate;
		}
		
		if (string.IsNullOrEmpty(_wwwCheck.error))
		{
			if (IAPSetting.isLogging)
				Debug.Log("Check URL: " + _url + "\nServer Return? : " + _wwwCheck.text);
			if (string.IsNullOrEmpty(_wwwCheck.text))
			{
				_failCallback(_serverCode);
			}
			else
			{
				try
				{
					IAPStatus _statusContent = JsonUtility.FromJson<IAPStatus>(_wwwCheck.text);
					if (_statusContent.status == IAPCode.SUCCESS)
					{
						// The server lists the client versions it accepts, and VERSION must be
						// among them.
						if (_statusContent.versions.Contains(VERSION))
						{
							_serverCode = IAPCode.SUCCESS;
						}
						else
						{
							_serverCode = IAPCode.SERVER_VERSION_OUTDATE;
						}
					}
					else
					{
						_serverCode = _statusContent.status;
					}
				}
				catch (Exception _e)
				{
					Debug.LogException(_e);
					_serverCode = IAPCode.SERVER_DOWN;
				}
			}
		}
		else if (IAPSetting.isLogging) Debug.Log("Transaction Server Error : " + _wwwCheck.error);

		if (_serverCode == IAPCode.SUCCESS)
		{
			_callback();
		}
		else
		{
			_failCallback(_serverCode);
		}
	}

	/// <summary>
	/// Checks run in a fixed order, and the first failing one decides the code reported. Offline
	/// before init yields INTERNET_CONNECTION here, while precheckQuery would report
	/// INITIALIZATION_INCOMPLETE first.
	/// </summary>
	protected bool precheckInit(Action<IAPCode, string> callback)
	{
		if (callback == null) return false;

		if (m_dataPathNull)
		{
			callback(IAPCode.DEVICE_PATH_EMPTY, "Persistent Data Path is Null!");
			return false;
		}

		if (checkInternetNotAvailable)
		{
			callback(IAPCode.INTERNET_CONNECTION, "No Internet Connection");
			return false;
		}

		if (m_isInit)
		{
			callback(IAPCode.INIT_DONE_PREV, "Init Done Before!");
			return false;
		}
		return true;
	}

	protected bool precheckQuery(Action<IAPCode, string ,List<IAPProduct>, List<IAPVerifiedProduct>> callback)
	{
		if (callback == null) return false;

		if (m_dataPathNull)
		{
			callback(IAPCode.DEVICE_PATH_EMPTY, "Persistent Data Path is Null!", null, null);
			return false;
		}

		if (checkInitNotDone)
		{
			callback(IAPCode.INITIALIZATION_INCOMPLETE, "Initialization isn't complete. Please retry/wait a while", null, null);
			return false;
		}

		if (checkInternetNotAvailable)
		{
			callback(IAPCode.INTERNET_CONNECTION, "No Internet Connection", null, null);
			return false;
		}

		// The product list loads once per object; a repeat call gets PRODUCTS_ALREDY_LOADED.
		if (m_isShopLoaded)
		{
			callback(IAPCode.PRODUCTS_ALREDY_LOADED, "Shop already loaded", null, null);
			return false;
		}
		
		return true;
	}

	protected bool precheckPurchaseItem(Action<IAPCode, string, IAPVerifiedProduct> callback)
	{
		if (callback == null) return false;

		if (m_dataPathNull)
		{
			callback(IAPCode.DEVICE_PATH_EMPTY, "Persistent Data Path is Null!", IAPVerifiedProduct.EmptyProduct);
			return false;
		}

		if (checkInternetNotAvailable)
		{
			callback(IAPCode.INTERNET_CONNECTION, "No Internet Connection", IAPVerifiedProduct.EmptyProduct);
			return false;
		}

		if (checkCannotMakePurchased)
		{
			callback(IAPCode.IAP_NOT_ENABLE, "You need to enable In App Purchase", IAPVerifiedProduct.EmptyProduct);
			return false;
		}
		
		if (checkInitNotDone)
		{
			callback(IAPCode.INITIALIZATION_INCOMPLETE, "Initialization isn't complete. Please wait a while", IAPVerifiedProduct.EmptyProduct);
			return false;
		}
		
		if (!m_isShopLoaded)
		{
			callback(IAPCode.PRODUCTS_NOTYET_LOADED, "request Inventory isn't called", IAPVerifiedProduct.EmptyProduct);
			return false;
		}
		
		// A purchase already in flight makes the call return false without invoking the new
		// callback.
		if (m_purchaseCallback != null)
		{
			return false;
		}
		
		return true;
	}

	protected bool precheckRestore(Action<IAPCode, string, List<IAPVerifiedProduct>> callback)
	{
		if (callback == null) return false;

		if (m_dataPathNull)
		{
			callback(IAPCode.DEVICE_PATH_EMPTY, "Persistent Data Path is Null!", null);
			return false;
		}

		if (checkInternetNotAvailable)
		{
			callback(IAPCode.INTERNET_CONNECTION, "No Internet Connection", null);
			return false;
		}

		if (checkCannotMakePurchased)
		{
			callback(IAPCode.IAP_NOT_ENABLE, "You need to enable In App Purchase", null);
			return false;
		}
		
		if (checkInitNotDone)
		{
			callback(IAPCode.INITIALIZATION_INCOMPLETE, "Initialization isn't complete. Please wait a while", null);
			return false;
		}
		
		if (!m_isShopLoaded)
		{
			callback(IAPCode.PRODUCTS_NOTYET_LOADED, "request Inventory isn't called", null);
			return false;
		}
		
		// A restore already in flight makes the call return false without invoking the new
		// callback.
		if (m_restoreCallback != null)
		{
			return false;
		}
		
		return true;
	}

	protected bool checkInternetNotAvailable
	{
		// Only NotReachable counts as offline; carrier and local-area reachability both pass.
		get { return Application.internetReachability == NetworkReachability.NotReachable; }
	}

	protected bool checkInitNotDone
	{
		get { return !m_isInit; }
	}

	protected bool checkCannotMakePurchased
	{
		get { return !m_isIAPEnabled; }
	}

	/// <summary>
	/// Reports the server code to the pending restore and clears it, so a new restore can start.
	/// </summary>
	protected void handleRestoreServerDown(IAPCode _serverCode)
	{
		if (m_restoreCallback != null)
		{
			m_restoreCallback(_serverCode, "Transaction Server Down/Outdated", null);
			m_restoreCallback = null;
		}
	}

	/// <summary>
	/// Clears the callback and the purchasing id together, so precheckPurchaseItem accepts the next
	/// purchase.
	/// </summary>
	protected void handlePurchaseServerDown(IAPCode _serverCode)
	{
		if (m_purchaseCallback != null)
		{
			m_purchaseCallback(_serverCode, "Transaction Server Down/Outdated", IAPVerifiedProduct.EmptyProduct);
			m_purchaseCallback = null;
			m_purchasingId = string.Empty;
		}
	}

	/// <summary>
	/// Posts _dataIn to the URL decrypted from IAPSetting.ServerUrl and leaves its result in
	/// m_verifyIAPCode and m_verifyReturnResult. Null or empty input gives SERVER_IN_EMPTY. A
	/// failed URL decryption gives CLIENT_ERROR. An HTTP error gives the code from a 550 JSON body,
	/// otherwise CLIENT_ERROR. Success gives SERVER_OUT_EMPTY, SUCCESS with decrypted text, or
	/// CLIENT_DECRYPT.
	/// </summary>
	protected IEnumerator validateIAP(byte[] _dataIn)
	{
		m_verifyIAPCode = IAPCode.CLIENT_ERROR;
		m_verifyReturnResult = string.Empty;

		string _realServerURL = string.Empty;

		if (_dataIn != null && _dataIn.Length > 0)
		{
			WWW submissionWWW;
			try
			{
				if (m_isec.TryDecryptS(IAPSetting.ServerUrl, out _realServerURL))
				{
					// Supplying post data makes WWW send a POST request.
					submissionWWW = new WWW(_realServerURL, _dataIn);
				}
				else
				{
					throw new Exception("Url is not decrypted!");
				}
			}
			catch (Exception _e)
			{
				m_verifyIAPCode = IAPCode.CLIENT_ERROR;
				m_verifyReturnResult = _e.Message;
				
				Debug.LogWarningFormat("Validate IAP Client Error: {0}", m_verifyReturnResult);
				yield break;
			}
			
			while (!submissionWWW.isDone)
			{
				// Polls once per frame until the upload and response finish.
				yield return null;
			}
			
			if (!string.IsNullOrEmpty(submissionWWW.error))
			{
				int responseCode = 0;
				if (submissionWWW.responseHeaders.ContainsKey("STATUS"))
				{
					responseCode = parseResponseCode(submissionWWW.responseHeaders["STATUS"]);
				}
				
				// A 550 status signals a JSON error body with status and message; any other
				// failing status keeps the WWW error text.
				if (responseCode == 550)
				{
					try
					{
						Dictionary<string, object> errorMessage = JsonConvert.DeserializeObject<Dictionary<string, object>>(submissionWWW.text);
						// Json.NET reads integer JSON values into object fields as long, so the
						// value is unboxed as long before casting to IAPCode.
						m_verifyIAPCode = (IAPCode)((long)errorMessage["status"]);
						m_verifyReturnResult = errorMessage["message"].ToString();

						Debug.LogWarningFormat("Validate IAP Error: {0} => {1}", m_verifyIAPCode, m_verifyReturnResult);
					}
					catch
					{
						if (IAPSetting.isLogging) Debug.Log("Try Parse decode Error Message Fail");
						m_verifyIAPCode = IAPCode.CLIENT_ERROR;
						m_verifyReturnResult = submissionWWW.error;
						
						Debug.LogWarningFormat("Validate IAP Error: {0}", "Try Parse decode Error Message Fail");
					}
				}
				else
				{
					m_verifyIAPCode = IAPCode.CLIENT_ERROR;
					m_verifyReturnResult = submissionWWW.error;

					Debug.LogWarningFormat("Validate IAP Error: {0}", m_verifyReturnResult);
				}
			}
			else
			{
				string _tmpResult = string.Empty;
				// A successful response with no bytes counts as SERVER_OUT_EMPTY rather than an
				// empty result.
				if (submissionWWW.bytesDownloaded == 0)
				{
					m_verifyIAPCode = IAPCode.SERVER_OUT_EMPTY;
					m_verifyReturnResult = "Server Return Empty Result!";
					
					Debug.LogWarningFormat("Validate IAP Error: {0}", m_verifyReturnResult);
				}
				else if (m_isec.TryDecrypt(submissionWWW.bytes, out _tmpResult))
				{
					m_verifyIAPCode = IAPCode.SUCCESS;
					m_verifyReturnResult = _tmpResult;
					
					if (IAPSetting.isLogging) Debug.Log("Server Return: " + m_verifyReturnResult);
				}
				else
				{
					m_verifyIAPCode = IAPCode.CLIENT_DECRYPT;
					m_verifyReturnResult = "Decryption Error!";
					
					Debug.LogWarningFormat("Validate IAP Error: {0}", m_verifyReturnResult);
				}
			}
		}
		else
		{
			m_verifyIAPCode = IAPCode.SERVER_IN_EMPTY;
			m_verifyReturnResult = "Empty Receipt!";
			
			Debug.LogWarningFormat("Validate IAP Error: {0}", m_verifyReturnResult);
		}
	}
	
	/// <summary>
	/// Takes the second space-separated part of a status line as the code. For example, HTTP/1.1
	/// 550 Error splits into three parts and returns 550. HTTP/1.1 550 with no reason phrase has
	/// only two parts and returns 0, as does a non-numeric code.
	/// </summary>
	protected int parseResponseCode(string statusLine)
	{
		int responseCode = 0;
		string[] components = statusLine.Split(' ');
		
		if (components.Length < 3)
		{
			if (IAPSetting.isLogging) Debug.LogError("invalid response status: " + statusLine);
		}
		else if (!Int32.TryParse(components[1], out responseCode))
		{
			if (IAPSetting.isLogging) Debug.LogError("invalid response code: " + components[1]);
		}
		
		return responseCode;
	}
	#endregion
}
