/*
 * Adapts the purchase flow to Google Play. It configures the store builder with a public key taken
 * through m_isec, and turns each product receipt into an IAPVerifiedProduct or a server
 * verification message. Receipts are read in two steps: the outer receipt JSON, then its Payload
 * string, which is JSON itself. It relies on state from the base class: callbacks, the controller,
 * the user id and m_isec.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

using Newtonsoft.Json;

/// <summary>IAP Android 대응</summary>
public class IAPAndroid : IAPBase
{
    ////////////////////////////////////////
    // General methods. (IAPBase overrided methods.)

    /// <summary>상속된 설정</summary>
    public override bool configureBuilder(ConfigurationBuilder builder)
    {
        string gpubKey;
        // The stored key goes through m_isec.TryDecryptS, and an empty or null result stops
        // configuration.
        m_isec.TryDecryptS(IAPSetting.GPublicKey, out gpubKey);
        if(string.IsNullOrEmpty(gpubKey))
        {
            // The init callback is invoked once and then cleared, and the builder is left
            // unconfigured.
            m_initCallback.Invoke(IAPCode.INITIALIZATION_INCOMPLETE, "GPlay Key is EMPTY!");
            m_initCallback = null;
            return false;
        }

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(gpubKey);
        return true;
    }

    /// <summary>인앱 결과 콜백 보내기: IAP Android 형식</summary>
    protected override void sendPurchaseCallback(IAPCode _result, Product _purchasedItem)
    {
        if(_result == IAPCode.PURCHASE_SUCCEED)
        {
            // 구매 성공했으면 영수증 파싱해서 보낸다.
            GooglePurchaseReceipt rcp = JsonConvert.DeserializeObject<GooglePurchaseReceipt>(_purchasedItem.receipt);
            GooglePurchaseReceiptPayload rcpPayload = JsonConvert.DeserializeObject<GooglePurchaseReceiptPayload>(rcp.Payload);

            IAPVerifiedProduct product = new IAPVerifiedProduct();
            product.productId = _purchasedItem.definition.id;
            product.transactionId = rcp.TransactionID;
            product.validationData = rcpPayload.toArrayString();
            m_purchaseCallback.Invoke(_result, string.Empty, product);
        }
        else
        {
            // On any result other than PURCHASE_SUCCEED, the message is the code's own name and
            // the product is EmptyProduct.
            m_purchaseCallback.Invoke(_result, _result.ToString(), IAPVerifiedProduct.EmptyProduct);
        }

        // 초기화
        m_purchasingId = string.Empty;
        // Clearing both fields means each purchase result is reported once, and a later call finds
        // no callback left over.
        m_purchaseCallback = null;
    }

    /// <summary>해당 인덱스, 아이디의 인앱 구매 여부</summary>
    protected override bool getVerifiedProductFromId(string _productId, out IAPVerifiedProduct _product)
    {
        _product = IAPVerifiedProduct.EmptyProduct;

        // The lookup uses the store-specific ID, but the returned product carries definition.id.
        Product product = m_controller.products.WithStoreSpecificID(_productId);
        // A product that is missing or has no receipt returns false, with _product left as
        // EmptyProduct.
        if(product != null && product.hasReceipt)
        {
            GooglePurchaseReceipt rcp = JsonConvert.DeserializeObject<GooglePurchaseReceipt>(product.receipt);
            GooglePurchaseReceiptPayload rcpPayload = JsonConvert.DeserializeObject<GooglePurchaseReceiptPayload>(rcp.Payload);

            _product = new IAPVerifiedProduct();
            _product.productId = product.definition.id;
            _product.transactionId = rcp.TransactionID;
            _product.validationData = rcpPayload.toArrayString();
            return true;
        }

        return false;
    }

    /// <summary>서버로 영수증 검증용 메세지의 내용 구성</summary>
    protected override byte[] getVerifyContents(List<Product> _products, bool isRestore, bool isPurchase)
    {
        // 서버로 보낼 내용 구성
        IAPVerifyContents data = new IAPVerifyContents();
        data.userid = m_userId;
        data.os = "googlePlay";
        data.restore = isRestore;

        // 세개씩 [물품ID, JSON, 서명]
        data.contents = new string[_products.Count * 3];
        // Each product fills three slots: for two products the array has 6 entries, and product 1
        // uses indexes 3, 4 and 5.
        GooglePurchaseReceipt rcp;
        GooglePurchaseReceiptPayload rcpPayload;
        for(int i = 0; i < _products.Count; ++i)
        {
            data.contents[i * 3] = _products[i].definition.storeSpecificId;
            rcp = JsonConvert.DeserializeObject<GooglePurchaseReceipt>(_products[i].receipt);
            rcpPayload = JsonConvert.DeserializeObject<GooglePurchaseReceiptPayload>(rcp.Payload);
            data.contents[i * 3 + 1] = rcpPayload.json;
            data.contents[i * 3 + 2] = rcpPayload.signature;
        }

        // Only the plain JSON is logged, before encryption.
        if(IAPSetting.isLogging)
        {
            Debug.Log(JsonUtility.ToJson(data));
        }

        // JsonUtility serializes the fields, and m_isec.Encrypt turns that string into the bytes
        // that are returned.
        return m_isec.Encrypt(JsonUtility.ToJson(data));
    }

    /// <summary>서버로 영수증 검증용 메세지의 내용 구성</summary>
    protected override byte[] getVerifyContent(Product _products, bool isRestore, bool isPurchase)
    {
        // 서버로 보낼 내용 구성
        IAPVerifyContents data = new IAPVerifyContents();
        data.userid = m_userId;
        data.os = "googlePlay";
        data.restore = isRestore;

        // The layout is the same three-slot one that the list version uses for a single product.
        data.contents = new string[3];
        data.contents[0] = _products.definition.storeSpecificId;
        GooglePurchaseReceipt rcp = JsonConvert.DeserializeObject<GooglePurchaseReceipt>(_products.receipt);
        GooglePurchaseReceiptPayload rcpPayload = JsonConvert.DeserializeObject<GooglePurchaseReceiptPayload>(rcp.Payload);
        data.contents[1] = rcpPayload.json;
        data.contents[2] = rcpPayload.signature;

        if (IAPSetting.isLogging)
        {
            Debug.Log(JsonUtility.ToJson(data));
        }

        return m_isec.Encrypt(JsonUtility.ToJson(data));
    }

}
