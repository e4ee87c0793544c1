/*
 * Runs in-app purchases for consumable currency items by pairing Unity IAP with a game server.
 * createProductList loads the server's shop catalog into m_consumableProducts, and initialize then
 * registers those items with Unity IAP, so the catalog must be loaded first. After the store
 * starts, OnInitialized compares store receipts with the server's open transaction and either
 * reports ready or starts a restore or cancel. BuyProductID asks the server to start a purchase
 * and get a token before opening the store purchase. ProcessPurchase leaves every purchase Pending
 * until the server has checked the receipt and ConfirmPendingPurchase commits it and finishes it
 * with the store. Shared state includes the token in m_payload, the pending-product dictionary and
 * a single result callback, m_funcSuccessEvent, which is cleared after each report.
 */
using Lambda;
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

using Lambda.Net;

public class IAPManager : MonoBehaviour, IStoreListener
{
    //////////////////////////////////////////////////
    //静的メンバー
    //////////////////////////////////////////////////
    private static IStoreController m_storeController;          // IABアイテムの取得、購入
    /// <summary>
    /// Set together with m_storeController in OnInitialized; isInitialized needs both. Being
    /// static, both outlive this component instance.
    /// </summary>
    private static IExtensionProvider m_storeExtensionProvider; // エラー取得
    /// <summary>
    /// Assigned in Awake, so the most recently awoken IAPManager is the one getInstance returns.
    /// </summary>
    private static IAPManager instance;
    /// <summary>
    /// Store name under which unityProductID is registered in AddProduct.
    /// </summary>
    private const string UnityEditorStore = "dummy";     // エディタ用store

    //////////////////////////////////////////////////
    // メンバー
    //////////////////////////////////////////////////

    // 購入未消化のProduct
    private Dictionary<string, Product> m_pendingProduct;

    //初期化が完了したかどうか
    private enum InitializeState
    {
        /// <summary>
        /// The first member is the enum's default value, so m_initPurchaseState reads
        /// NotInitialization until initializePurchasing sets Initializing.
        /// </summary>
        NotInitialization,
        Initializing,
        Successful,
        Failure,
    }

    //初期化状態
    private InitializeState m_initPurchaseState;

    /// <summary>
    /// Number of real-time seconds that waitRestore waits before setting m_bInitTimeOut.
    /// </summary>
    private const float m_initTimeOutSec = 20.0f; //20sec
    /// <summary>
    /// Set to false when initialization starts and to true by waitRestore; it is exposed through
    /// isInitTimeOut.
    /// </summary>
    private bool m_bInitTimeOut; //初期化がタイムアップかどうか

    //初期化時にリストア未消化購入を処理したかどうか
    private bool m_bInitRestore;

    //リストア処理をするかどうか
    private bool m_bProcessRestore;

    //処理結果の通知先
    private SuccessEvent m_funcSuccessEvent;


    /// <summary>
    /// payload
    /// </summary>
    private string m_payload { get; set; }

    /// <summary>
    /// 購入中のプロダクト
    /// </summary>
    private PurchaseProduct m_productid { get; set; }

    /// <summary>
    /// 指定したプロダクトを登録
    /// </summary>
    [Serializable]
    public class PurchaseProduct
    {
        /// <summary>
        /// Used as the product key in builder.AddProduct, in searchPurchaseProduct and in
        /// m_storeController.products.WithID, so all three must agree on it. createProductList
        /// copies IAPProductID into this field, unityEditorName and appleName.
        /// </summary>
        public string unityProductID;
        public string unityEditorName;
        public string appleName;
        /// <summary>
        /// Filled from IABProductID, the only name that can differ from unityProductID in a catalog
        /// built by createProductList.
        /// </summary>
        public string googlePlayName;

        //調査用リスト情報
        public string product_name;

        /// <summary>
        /// Sent to the server's StartPurchase call to name the item being bought.
        /// </summary>
        public string shop_item_id;
        /// <summary>
        /// koban_value, free_koban_value and cost are copied from DiaValue, FreeDiaValue and Price
        /// of the server's shop rows.
        /// </summary>
        public int koban_value;
        public int free_koban_value;
        public int cost;

        public void debugView()
        {
        }
    }

    /// <summary>
    /// IAP で使うレシート
    /// </summary>
    public class UnityIAPReceipt
    {
        public string receipt;
        /// <summary>
        /// On Android this holds the signature from the receipt payload; on other platforms
        /// decodeReceipt puts the TransactionID here. It is passed as the last argument of
        /// CheckReceipt.
        /// </summary>
        public string signature;

        /// <summary>
        /// Starting from empty strings means an Android receipt that does not parse leaves both
        /// fields empty rather than null.
        /// </summary>
        public UnityIAPReceipt()
        {
            receipt = string.Empty;
            signature = string.Empty;
        }
    }

    /// <summary>
    /// iOSのレシート
    /// </summary>
    private class UnityIAPReceiptIOS
    {
        /// <summary>
        /// JsonUtility fills fields whose names match the JSON keys, so these three names must
        /// match the keys of the Unity receipt JSON.
        /// </summary>
        public string Store;
        public string TransactionID;
        public string Payload;

        private UnityIAPReceiptIOS()
        {
            Store = string.Empty;
            TransactionID = string.Empty;
            Payload = string.Empty;
        }
    }

    /// <summary>
    /// androidのレシート
    /// </summary>
    private class UnityIAPReceiptAndroid
    {
        /// <summary>
        /// Same key layout as the iOS receipt; on Android the Payload string is itself JSON and is
        /// parsed a second time.
        /// </summary>
        public string Store;
        public string TransactionID;
        public string Payload;

        private UnityIAPReceiptAndroid()
        {
            Store = string.Empty;
            TransactionID = string.Empty;
            Payload = string.Empty;
        }
    }

    /// <summary>
    /// Androidのレシートのデータ
    /// </summary>
    private class UnityIAPReceiptAndroidData
    {
        /// <summary>
        /// Filled from the nested JSON held in UnityIAPReceiptAndroid.Payload.
        /// </summary>
        public string json;
        public string signature;

        private UnityIAPReceiptAndroidData()
        {
            json = string.Empty;
            signature = string.Empty;
        }
    }

    /// <summary>
    /// プロダクトリスト
    /// </summary>
    public PurchaseProduct[] m_consumableProducts;

    /// <summary>
    /// IAPManagerを作成
    /// </summary>
    /// <returns></returns>
    public static bool createIAPManager()
    {
        // Finds an existing instance by its GameObject name, so a second call returns false and
        // creates nothing.
        if (GameObject.Find("IAPManager") == null)
        {
            // Creating the GameObject with the component type runs Awake, which sets the static
            // instance. DontDestroyOnLoad keeps it alive across scene loads.
            GameObject obj = new GameObject("IAPManager", typeof(IAPManager));
            DontDestroyOnLoad(obj);
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// シングルトンアクセス
    /// </summary>
    public static IAPManager getInstance
    {
        // Returns null until some IAPManager has run Awake.
        get
        {
            if (instance == null)
            {
                return null;
            }
            return instance;
        }
    }

    // Use this for initialization
    private void Awake()
    {
        // The restore flags are reset here and again in initializePurchasing and BuyProductID.
        instance = this;

        //基本的に毎回購入処理をする未消化の購入探し
        m_bInitRestore = false;
        m_bProcessRestore = false;
    }

    /// <summary>
    /// ユーザーがアイテムを所有してるかチェックする用のペイロード文字列を取得
    /// </summary>
    public void getCurrentPurchaseTransaction()
    {
        // Subscribing runs the APICall coroutine. m_payload changes only when the server reports
        // an existing transaction; errors and empty replies leave it as it was.
        Observable.FromCoroutine(_ => {
            return APICall.GetCurrentPurchaseTransaction((result) => {
                if (result.isError)
                {
                    return;
                }
                if (result.ResultMessage != null)
                {
                    GetCurrentPurchaseTransactionRcvMessage msg = (GetCurrentPurchaseTransactionRcvMessage)result.ResultMessage;
                    GetCurrentPurchaseTransactionRcvMessage.ResultSumMessage currentInfo = msg.Result;
                    if (currentInfo.IsExist)
                    {
                        m_payload = currentInfo.PurchaseToken;
                    }
                }
            });
        })
        .Subscribe();
    }

    /// <summary>
    /// 課金アイテムの処理
    /// </summary>
    /// <param name="onComplete"></param>
    public void createProductList(OnComplete onComplete)
    {
        // Runs when the shop request returns. On an error, a null reply or a missing product list
        // it returns without calling onComplete, so the caller gets no result at all in those
        // cases.
        UnityAction<APIResult> callback = (result) =>
        {
            if (result == null || result.ResultMessage == null || result.isError)
            {
                return;
            }
            GetShopItemRcvMessage msg = (GetShopItemRcvMessage)result.ResultMessage;

            List<GetShopItemRcvMessage.ShopProductSubMessage> shopProductSub = msg.ShopProduct;
            if (shopProductSub == null)
            {
                return;
            }

            List<PurchaseProduct> products = new List<PurchaseProduct>();
            // Each server shop row becomes one PurchaseProduct. For example, two rows give a new
            // array of length 2 that replaces any earlier catalog.
            shopProductSub.ForEach(spr =>
            {
                PurchaseProduct product = new PurchaseProduct();
                product.unityProductID = spr.IAPProductID;
                product.unityEditorName = spr.IAPProductID;
                product.appleName = spr.IAPProductID;
                product.googlePlayName = spr.IABProductID;

                product.product_name = spr.Name;
                product.shop_item_id = spr.ShopProductID;
                product.koban_value = spr.DiaValue;
                product.free_koban_value = spr.FreeDiaValue;
                product.cost = spr.Price;

                products.Add(product);
            });

            // Only products present here when initializePurchasing runs are registered with the
            // store, so this should finish before initialize is called.
            m_consumableProducts = products.ToArray();

            if (onComplete != null)
            {
                onComplete(true);
            }
        };

        Observable.FromCoroutine(_ => {
            return APICall.GetShopItem(callback);
        })
        .Subscribe();

    }

    /// <summary>
    /// 成功イベントの実行
    /// </summary>
    /// <param name="successEvent"></param>
    /// <param name="success"></param>
    /// <param name="errorState"></param>
    private void callSuccessEvent(SuccessEvent successEvent, bool success, Product product, BuyFailureState errorState)
    {
        // Guards against a null delegate so callers can pass m_funcSuccessEvent even after it has
        // been cleared.
        if (successEvent != null)
        {
            successEvent(success, product, errorState);
        }
    }

    /// <summary>
    /// IAB（アプリ内アイテム販売）の準備
    /// </summary>
    /// <param name="callback"></param>
    public bool initialize(SuccessEvent successEvent)
    {
        // Returns true when initialization has only been started, with the result arriving later
        // through successEvent. Returns false after reporting success with Initialized at once,
        // because the static controller already exists.
        if (m_storeController == null)
        {
            initializePurchasing(successEvent);
            return true;
        }
        callSuccessEvent(successEvent, true, null, BuyFailureState.Initialized);
        return false;
    }

    // Use this for initialization
    private void initializePurchasing(SuccessEvent successEvent)
    {
        // Guards repeated calls: an already running store is reported as Initialized without
        // building a new configuration.
        if (isInitialized())
        {
            callSuccessEvent(successEvent, true, null, BuyFailureState.Initialized);

            return;
        }


        // Setの情報を保持しておく
        m_initPurchaseState = InitializeState.Initializing;
        // A fresh dictionary discards any pending entries from an earlier run. The callback is
        // saved because OnInitialized or OnInitializeFailed reports to it later.
        m_pendingProduct = new Dictionary<string, Product>();
        m_funcSuccessEvent = successEvent;

        //基本的に毎回購入処理をする未消化の購入探し
        m_bInitTimeOut = false;
        m_bInitRestore = false;
        m_bProcessRestore = false;

        // builderに登録
        var module = StandardPurchasingModule.Instance();
        // Unity IAP answers UnityPurchasing.Initialize by calling OnInitialized or
        // OnInitializeFailed on this listener.
        var builder = ConfigurationBuilder.Instance(module);

        // 共通鍵を登録
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        // 消費型のプロダクト
        AddProduct(builder, ProductType.Consumable, m_consumableProducts);

        // UnityPurchasingの初期化（処理が終わったらOnInitializedメソッドが呼ばれる）
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Unity IAP callback after a successful start. It stores the controller and then asks the
    /// server whether a purchase is still open before reporting ready.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_storeController = controller;
        m_storeExtensionProvider = extensions;

        //店側のトランザクション状態
        bool bStoreTransaction = false;
        // Any product still holding a receipt counts as an unfinished store transaction, because
        // ProcessPurchase always returns Pending until ConfirmPendingPurchase finishes it.
        foreach (Product prod in m_storeController.products.all)
        {
            if (prod.hasReceipt)
            {
                bStoreTransaction = true;
            }
        }

        // Captured and set inside the server callback, so it is only meaningful within that
        // callback.
        bool bServerTransaction = false;
        UnityAction<Lambda.Net.APIResult> callback = (result) =>
        {
            if (!result.isError)
            {
                if (result.ResultMessage != null)
                {
                    GetCurrentPurchaseTransactionRcvMessage msg = (GetCurrentPurchaseTransactionRcvMessage)result.ResultMessage;
                    GetCurrentPurchaseTransactionRcvMessage.ResultSumMessage currentInfo = msg.Result;
                    if (currentInfo.IsExist)
                    {
                        bServerTransaction = true;

                        m_payload = currentInfo.PurchaseToken;
                    }
                }
            }

            //サーバー側の情報も含めてトランザクション状態をみる
            bool bProcessRestore = false;
            // Four cases: neither side open means ready; any open side means restore. For example,
            // a store receipt with no server transaction sets bProcessRestore through the third
            // branch.
            if (!bStoreTransaction && !bServerTransaction)
            {
                //未消化なし
                //初期化成功
                m_initPurchaseState = InitializeState.Successful;
            }
            else if (bStoreTransaction && bServerTransaction)
            {
                //[購入確定一行程]ストアと購入の情報が同じなのでリストアする
                bProcessRestore = true;
            }
            else if (bStoreTransaction && !bServerTransaction)
            {
                //[購入確定一行程]ストアがある場合は購入
                bProcessRestore = true;
            }
            else if (!bStoreTransaction && bServerTransaction)
            {
                //[購入確定二行程]サーバーがある場合は購入キャンセル（課金ではない）
                bProcessRestore = true;
            }

            //リストア処理に入る場合
            if (bProcessRestore)
            {
                //主にトランザクション情報のみのリストア
                if (bStoreTransaction)
                {
                    //リストア処理をする
                    restorPurchases(null);
                }
                else if (bServerTransaction)
                {
                    //購入キャンセル処理をする
                    cancelPurchase(true, null);
                }

                // A store receipt starts restorPurchases, which restores on Apple platforms and
                // otherwise cancels on the server and returns NotSupported. A server-only
                // transaction is cancelled, and the saved callback receives CancelPurchase. In
                // both cases m_funcSuccessEvent is kept for that flow, and a 20 second timer
                // starts.
                StartCoroutine(waitRestore());
            }
            else
            {
                // With nothing open, the caller receives success with Initialized, and the
                // callback slot is cleared so nothing later reports to it.
                callSuccessEvent(m_funcSuccessEvent, true, null, BuyFailureState.Initialized);
                m_funcSuccessEvent = null;
            }

            // The state becomes Successful in every case, including when a restore or cancel is
            // still running.
            m_initPurchaseState = InitializeState.Successful;
        };

        Observable.FromCoroutine(_ => {
            return APICall.GetCurrentPurchaseTransaction(callback);
        })
        .Subscribe();
    }

    /// <summary>
    /// The saved callback receives a failure with NotInitialization. BuyProductID later maps the
    /// Failure state to the same error.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        m_initPurchaseState = InitializeState.Failure;

        callSuccessEvent(m_funcSuccessEvent, false, null, BuyFailureState.NotInitialization);
    }

    //初期化完了
    public bool isInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        if (m_storeController != null && m_storeExtensionProvider != null)
        {
            // Both references are set together in OnInitialized, so checking both only fails
            // before that callback has run.
            return true;
        }
        return false;
    }

    //購入エラー
    public enum BuyFailureState
    {
        /// <summary>
        /// None is the success value returned by BuyProductIDProcess. Initialized is reported with
        /// success true, and every other value is reported with success false.
        /// </summary>
        None = 0,
        NotInitialization,          //初期化エラー
        Initializing,               //初期化中
        Initialized,                //すでに初期化が完了している(ユーザーに知らせる必要はない)
        UnKnownItem,                //購入アイテムがわからない
        NotReceiveMessage,          //サーバーからのレスポンスがない
        NetworkUnavailable,         //ネットワークにつながっていない
        NotSupported,               //プラットフォームが未対応
        ProcessRestore,             //リストア未消化
        ProcessError,               //処理中にエラー
        RestoreError,               //リストア失敗中にエラー
        CancelPurchase,             //購入キャンセル
        Unknown,
    }

    /// <summary>
    /// ProductIDで購入
    /// </summary>
    /// <param name="productID"></param>
    /// <param name="successEvent"></param>
    public BuyFailureState BuyProductID(string productID, Lambda.BuyKobanData buyData, SuccessEvent successEvent)
    {
        // Uses the cached m_payload as the developer payload; the buyData argument is not read.
        return BuyProductID(productID, m_payload, successEvent);
    }

    /// <summary>
    /// ProductIDで購入
    /// </summary>
    /// <param name="productID"></param>
    /// <param name="developerPayload"></param>
    /// <param name="successEvent"></param>
    public BuyFailureState BuyProductID(string productID, string developerPayload, SuccessEvent successEvent)
    {
        //失敗コールバックのエラーはここでセットしておく
        BuyFailureState errorState = BuyFailureState.Unknown;

        //失敗した時にこちらに返す
        if (successEvent == null)
        {
            // With no callback to receive a result, the purchase is refused with Unknown straight
            // away.
            callSuccessEvent(successEvent, false, null, BuyFailureState.Unknown);
            return BuyFailureState.Unknown;
        }

        //初期化されていない
        if (!isInitialized())
        {
            // Maps the start-up state to an error. For example, Initializing gives Initializing,
            // while NotInitialization and Failure give NotInitialization. Successful with no
            // controller keeps Unknown.
            errorState = BuyFailureState.Unknown;
            switch (m_initPurchaseState)
            {
                case InitializeState.NotInitialization:
                case InitializeState.Failure:
                    errorState = BuyFailureState.NotInitialization;
                    break;
                case InitializeState.Initializing:
                    errorState = BuyFailureState.Initializing;
                    break;
            }
            callSuccessEvent(successEvent, false, null, errorState);
            return errorState;
        }

        //ネットワークにつながっていない
        if (!hasNetworkConnection())
        {
            // Checked before any server call so an offline device fails fast with
            // NetworkUnavailable.
            errorState = BuyFailureState.NetworkUnavailable;

            callSuccessEvent(successEvent, false, null, errorState);
            return errorState;
        }

        //プロダクトidから情報を収集
        PurchaseProduct purchaseProduct = searchPurchaseProduct(productID);
        // The id must match the unityProductID of a catalog entry; an unknown id is reported as
        // Unknown.
        if (purchaseProduct == null)
        {
            errorState = BuyFailureState.Unknown;

            callSuccessEvent(successEvent, false, null, errorState);
            return errorState;
        }

        // The callback is stored in the shared slot, replacing any earlier one, because later
        // handlers such as ProcessPurchase report through m_funcSuccessEvent.
        m_bInitRestore = false;
        m_bProcessRestore = false;
        m_funcSuccessEvent = successEvent;

        UnityAction<Lambda.Net.APIResult> callback = (result) =>
        {
            if (result == null || result.ResultMessage == null)
            {
                // Runs when the server's StartPurchase reply arrives. No reply is reported as
                // NotReceiveMessage.
                callSuccessEvent(m_funcSuccessEvent, false, null, BuyFailureState.NotReceiveMessage);
                m_funcSuccessEvent = null;
                return;
            }

            PurchaseRcvMessage msg = (PurchaseRcvMessage)result.ResultMessage;
            if (msg.Result == null)
            {
                callSuccessEvent(m_funcSuccessEvent, false, null, BuyFailureState.ProcessError);
                m_funcSuccessEvent = null;
                return;
            }

            PurchaseRcvMessage.ResultSubMessage resultSub = msg.Result;
            // The server refused to start the purchase. If it reports an open transaction, its
            // token replaces m_payload and recovery starts instead of a new purchase.
            if (resultSub.Result == false)
            {
                if (resultSub.Error.CheckStatus.IsExist)
                {
                    m_payload = resultSub.Error.CheckStatus.PurchaseToken;

                    // The loading view and dialog run through MainThreadDispatcher. After the user
                    // confirms, Android restores from the local pending list and other platforms
                    // go through restorPurchases. The callback is not called here, so the restore
                    // path reports to it.
                    MainThreadDispatcher.Post(_ => {
                        // ロード終了
                        APIManager.instance.CloseLoading();
                        DialogUtility.ShowSystemErrorDialog(
                            "ダイヤ購入",
                            "中断中の購入処理があるため、確認します。",
                            "確認",
                            (c) =>
                            {
                                errorState = BuyFailureState.ProcessRestore;
                                if(Application.platform == RuntimePlatform.Android){
                                    restorPurchasesAndroid(null);
                                }
                                else{
                                    restorPurchases(null);
                                } 
                            });
                    }, null);
                }
                else
                {
                    // A refusal with no open transaction is reported as ProcessRestore and ends
                    // this purchase.
                    errorState = BuyFailureState.ProcessRestore;

                    callSuccessEvent(m_funcSuccessEvent, false, null, errorState);
                    m_funcSuccessEvent = null;
                }
                return;
            }

            //購入に必要なトークン
            m_payload = resultSub.PurchaseToken;
            m_productid = purchaseProduct;

            // A non-None result means the store purchase was never opened, so the failure is
            // reported here. On success the result arrives later through ProcessPurchase or
            // OnPurchaseFailed.
            errorState = BuyProductIDProcess(productID, m_payload, successEvent);
            if (errorState != BuyFailureState.None)
            {
                callSuccessEvent(m_funcSuccessEvent, false, null, errorState);
                m_funcSuccessEvent = null;
            }
        };

        // 直接(payloadを使わずに)IAPManagerのこの関数を読んじゃう人が居るので、
        // ここでpayloadを取りなおしておきます
        Observable.FromCoroutine(_ => {
            // The server call runs asynchronously, so the result comes through the callback above.
            return APICall.StartPurchase(callback, purchaseProduct.shop_item_id);
        })
        .Subscribe();


        // Returns the value errorState holds before the callback runs, which is Unknown. The real
        // outcome reaches the caller through successEvent.
        return errorState;
    }

    /// <summary>
    /// 購入処理
    /// </summary>
    private BuyFailureState BuyProductIDProcess(string productID, string developerPayload, SuccessEvent successEvent)
    {
        // Unknown remains the result if anything inside the try throws. The exception is
        // swallowed.
        BuyFailureState errorState = BuyFailureState.Unknown;

        try
        {

            // productIDが存在するかどうか
            Product product = m_storeController.products.WithID(productID);
            // A product missing from the store configuration, or not currently purchasable, gives
            // UnKnownItem.
            if (product == null || product.availableToPurchase == false)
            {
                return BuyFailureState.UnKnownItem;
            }

            // payloadを使う場合のみ
            if (Application.platform == RuntimePlatform.Android)
            {

                // developer payloadがない
                if (developerPayload == null)
                {
                    // Android requires the server token as the developer payload, so a null token
                    // stops the purchase before the store is opened.
                    return BuyFailureState.NotReceiveMessage;
                }

                // メインスレッドで課金
                MainThreadDispatcher.Post(_ => {
                    // The purchase is queued on the main thread, so exceptions thrown when it runs
                    // happen outside this try block.
                    m_storeController.InitiatePurchase(product, developerPayload);
                }, null);
            }
            else
            {
                // メインスレッドで課金
                MainThreadDispatcher.Post(_ => {
                    // On other platforms the purchase opens without a developer payload.
                    m_storeController.InitiatePurchase(product);
                }, null);
            }

            //抜けれたら成功
            errorState = BuyFailureState.None;
        }
        catch (Exception)
        {
        }

        return errorState;
    }

    /// <summary>
    /// 購入処理
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Unity IAP calls this for each completed purchase, including unfinished ones found at
        // start-up. Returning Pending on every path keeps the transaction open in the store until
        // ConfirmPendingPurchase finishes it.
        string id = args.purchasedProduct.definition.id;
        Product product = args.purchasedProduct;

        //失敗コールバックのエラーはここでセットしておく
        BuyFailureState errorState = BuyFailureState.None;

        // Recording the product by transaction ID first lets getPendingProducts and the restore
        // methods find it even if the later server steps fail.
        UnityIAPReceipt iapReceipt = decodeReceipt(product.receipt);

        // バリデータにより検証する際、透過型(transaction ID)の値を保持しておくことで、
        // 未消化になった際、ConfirmPendingPurchaseを呼び出し購入確定処理を行えるようにする
        updatePendingProduct(product.transactionID, product, PurchaseProcessingResult.Pending);

        // プロダクト失敗
        if (id == null)
        {
            // A product with no definition id is reported as ProcessError and left pending.
            errorState = BuyFailureState.ProcessError;
            callSuccessEvent(m_funcSuccessEvent, false, product, errorState);
            m_funcSuccessEvent = null;
            return PurchaseProcessingResult.Pending;
        }

        // A purchase that arrives while start-up is still running marks the run as having an
        // initial restore.
        if (m_initPurchaseState == InitializeState.Initializing)
        {
            m_bInitRestore = true;
        }

        // payloadがなかったらもう一回取る
        if (Util.isNullOrEmpty(m_payload))
        {
            // Without a token the receipt cannot be checked, so the current transaction is fetched
            // first. If the server has none, nothing more happens and the product stays pending.
            Observable.FromCoroutine(_ => {
                return APICall.GetCurrentPurchaseTransaction((result) => {
                    if (result.isError)
                    {
                        return;
                    }
                    if (result.ResultMessage != null)
                    {
                        GetCurrentPurchaseTransactionRcvMessage msg = (GetCurrentPurchaseTransactionRcvMessage)result.ResultMessage;
                        GetCurrentPurchaseTransactionRcvMessage.ResultSumMessage currentInfo = msg.Result;
                        if (currentInfo.IsExist)
                        {
                            m_payload = currentInfo.PurchaseToken;
                            ProcessPurchaseProsess(product, iapReceipt.receipt, iapReceipt.signature);
                        }
                    }
                });
            })
            .Subscribe();
            return PurchaseProcessingResult.Pending;
        }

        ProcessPurchaseProsess(product, iapReceipt.receipt, iapReceipt.signature);

        return PurchaseProcessingResult.Pending;
    }

    // プロファイルの処理を分けておく
    public void ProcessPurchaseProsess(Product product, string receipt, string transactionID)
    {
        // The third argument is forwarded as the last argument of CheckReceipt; callers pass the
        // decoded signature. The callback decides from the server's answer whether to commit or
        // cancel.
        UnityAction<Lambda.Net.APIResult> callback = (result) =>
        {

            // No usable reply cancels the purchase: it is confirmed with the store and cancelled
            // on the server.
            if (result == null || result.ResultMessage == null || result.isError)
            {
                ConfirmPendingPurchase(product, true, (bool success) => { });
                return;
            }

            PurchaseRcvMessage.ResultSubMessage resultSub = ((PurchaseRcvMessage)result.ResultMessage).Result;
            if (resultSub.Result == false)
            {
                bool bRetryCommit = false;
                bool bCancelTransaction = false;
                bool bUnknowError = false;
                string code = resultSub.Error.Code;
	            // Server error codes arrive as decimal strings. For example, TransactionFinished
	            // is compared as "100005" and leads to the commit path through
	            // ConfirmPendingPurchase with bCancel false. NoneTransaction and unknown codes
	            // lead to the cancel path.
	            if (code == ((int)ERROR_CODE.NoneTransaction).ToString())
                {
                    bRetryCommit = true;
                }
	            else if (code == ((int)ERROR_CODE.TransactionFinished).ToString())
                {
                    bCancelTransaction = true;
                }
	            else if (code == ((int)ERROR_CODE.TransactionValidated).ToString())
                {
                    bCancelTransaction = true;
                }
	            else
                {
		            bUnknowError = true;
                }
	            if (bUnknowError)
                { 
		            // リトライしないで失敗
		            ConfirmPendingPurchase(product,true,(bool success) => { });
	            }
	            else if (bRetryCommit)
                { 
		            // リトライしないで失敗
		            ConfirmPendingPurchase(product,true,(bool success) => { });
	            }
	            else if (bCancelTransaction)
                {
		            ConfirmPendingPurchase(product,false,null);
	            }
	            else
                { 
		            // リトライしないで失敗
		            callSuccessEvent(m_funcSuccessEvent, false, product, BuyFailureState.Unknown);
		            m_funcSuccessEvent = null;
	            }
            }
            else
            {
                // The server accepted the receipt, so the purchase is committed and reported as a
                // success.
                ConfirmPendingPurchase(product, false, null);
            }
        };

        Observable.FromCoroutine(_ => {
            // m_payload is read when the coroutine runs, so it is the token current at that
            // moment.
            return APICall.CheckReceipt(callback, m_payload, receipt, transactionID);
        })
        .Subscribe();
    }

    /// <summary>
    /// 購入処理失敗
    /// </summary>
    /// <param name="product"></param>
    /// <param name="failureReason"></param>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // On Android, purchases that were cancelled, declined or failed for an unknown reason are
        // confirmed with the store on the main thread to close the transaction.
        if (Application.platform == RuntimePlatform.Android) {
            if (failureReason == PurchaseFailureReason.UserCancelled ||
                failureReason == PurchaseFailureReason.PaymentDeclined ||
                failureReason == PurchaseFailureReason.Unknown) { 
    	        MainThreadDispatcher.Post(_ => {
	                Product copyProduct = product;
	                if (copyProduct != null) {
                        m_storeController.ConfirmPendingPurchase(copyProduct);
	                }
                }, null);
            }
        }
      

        // onPurchaseError(true) runs restorPurchases. On platforms other than iOS and macOS that
        // cancels the server transaction.
        onPurchaseError(true);

        // The caller always receives ProcessError here, whatever the store's failure reason was.
        callSuccessEvent(m_funcSuccessEvent, false, product, BuyFailureState.ProcessError);
        m_funcSuccessEvent = null;
    }

    /// <summary>
    /// 購入処理失敗 処理中
    /// </summary>
    /// <param name="product"></param>
    /// <param name="completeCallback"></param>
    /// <returns></returns>
    public bool ConfirmPendingPurchase(Product product, bool bCancel, OnComplete completeCallback)
    {
        // Without a running store nothing can be finished, so both the shared callback and
        // completeCallback receive failure.
        if (isInitialized() == false)
        {
            callSuccessEvent(m_funcSuccessEvent, false, product, BuyFailureState.Unknown);
            m_funcSuccessEvent = null;
            if (completeCallback != null)
            {
                completeCallback(false);
            }
            return false;
        }

        //成功ケース
        if (!bCancel)
        {

            // Runs after the server commit call returns, without looking at the response r. It
            // finishes the store transaction, reports success, sends tracking and only then clears
            // m_payload, which tracking still reads.
            UnityAction<Lambda.Net.APIResult> func = (r) =>
                {

                    ConfirmPendingPurchaseProcess(product);

                    callSuccessEvent(m_funcSuccessEvent, true, product, BuyFailureState.None);
                    m_funcSuccessEvent = null;

                    if (completeCallback != null)
                    {
                        completeCallback(true);
                    }

                    // Firebase購入トラッキング SDK
                    TrackingSDKManager.setRevenueTracking(m_productid, m_payload);

                    m_payload = string.Empty;
                };

            Observable.FromCoroutine(_ =>
            {
                // The commit names the purchase by the current m_payload token.
                return APICall.CommitPurchase(func, m_payload);
            })
            .Subscribe();

        }
        //失敗ケース
        else
        {

            // The store transaction is finished before the server cancel, so the purchase is
            // closed in the store even if the server call fails.
            ConfirmPendingPurchaseProcess(product);

            // completeCallback receives true whatever result cancelPurchase returns.
            cancelPurchase(false, (success) => {
                callSuccessEvent(m_funcSuccessEvent, false, product, BuyFailureState.CancelPurchase);
                m_funcSuccessEvent = null;
                if (completeCallback != null)
                {
                    completeCallback(true);
                }
            });

        }

        // True only means the commit or cancel was started; results arrive through the callbacks.
        return true;
    }

    public void ConfirmPendingPurchaseProcess(Product product)
    {

        // The product is handed to Post as its state argument and cast back inside, so the store
        // confirmation runs on the main thread.
        MainThreadDispatcher.Post((_product) =>
        {
            Product objProduct = (Product)_product;
            m_storeController.ConfirmPendingPurchase(objProduct);

        }, product);

        // The product is removed from the pending list now, before the queued store confirmation
        // has run.
        updatePendingProduct(product.transactionID, product, PurchaseProcessingResult.Complete);
    }

    /// <summary>
    /// 指定したストアの情報だけ再購入する
    /// 基本的にUnityPurchasing.Initialize後にプレイヤーのプロダクトを確認し、購入されていないものを再購入する際に利用
    /// 指定したストア（iOS、Andoroid）のトランザクションを確認し、PurchaseProcessingResult.Pendingとして登録されているプロダクトの購入確定処理を行います。
    /// </summary>
    /// <param name="successEvent"></param>
    /// <returns></returns>
    public BuyFailureState restorPurchases(SuccessEvent successEvent)
    {
        // errorState
        BuyFailureState errorState = BuyFailureState.None;

        // Fetch the Apple store-specific subsystem.
        if (Application.platform != RuntimePlatform.IPhonePlayer &&
            Application.platform != RuntimePlatform.OSXPlayer)
        {
            // Only iOS and macOS can restore from the store. Elsewhere the server transaction is
            // cancelled and the saved callback receives CancelPurchase.
            cancelPurchase(true, null);

            return BuyFailureState.NotSupported;
        }

        // restore処理中の設定
        m_bProcessRestore = true;

        // iosのアプリを確認する
        IAppleExtensions apple = m_storeExtensionProvider.GetExtension<IAppleExtensions>();

        // オーソリが必要なのでリストア 
        apple.RestoreTransactions((result) =>
        {
            // getPendingProducts returns null when the list is empty or the store is not running,
            // so null stands for nothing to restore.
            Product[] products = getPendingProducts();
            if (result == true)
            {
                // ペンディングの項目が存在しない
                if (products == null && successEvent != null)
                {
                    // A non-null successEvent argument only selects this branch, which reports
                    // RestoreError to the saved m_funcSuccessEvent straight away. A null argument
                    // cancels on the server first.
                    errorState = BuyFailureState.RestoreError;
                    callSuccessEvent(m_funcSuccessEvent, false, null, errorState);
                    m_funcSuccessEvent = null;
                }
                // 購入できない
                else if (products == null)
                {
                    cancelPurchase(false, (success) =>
                    {
                        errorState = BuyFailureState.RestoreError;
                        callSuccessEvent(m_funcSuccessEvent, false, null, errorState);
                        m_funcSuccessEvent = null;
                    });
                }
                // 購入できる
                else
                {
                    // 1個ずつ処理
                    Product product = products[0];
                    UnityIAPReceipt iapReceipt = decodeReceipt(product.receipt);

                    // Uses the same server-code rules as ProcessPurchaseProsess: no reply,
                    // NoneTransaction or an unknown code cancels, and an accepted receipt,
                    // TransactionFinished or TransactionValidated commits.
                    UnityAction<Lambda.Net.APIResult> callback = (r2) =>
                    {
                        // 処理中のキャンセル
                        if (r2 == null || r2.ResultMessage == null || r2.isError)
                        {
                            ConfirmPendingPurchase(product, true, (bool success) => { });
                            return;
                        }

                        // 処理中の失敗
                        PurchaseRcvMessage.ResultSubMessage resultSub = ((PurchaseRcvMessage)r2.ResultMessage).Result;
                        if (resultSub.Result == false)
                        {
                            bool bRetryCommit = false;
                            bool bCancelTransaction = false;
                            bool bUnknowError = false;
                            string code = resultSub.Error.Code;
                            if (code == ((int)ERROR_CODE.NoneTransaction).ToString())
                            {
                                bRetryCommit = true;
                            }
                            else if (code == ((int)ERROR_CODE.TransactionFinished).ToString())
                            {
                                bCancelTransaction = true;
                            }
                            else if (code == ((int)ERROR_CODE.TransactionValidated).ToString())
                            {
                                bCancelTransaction = true;
                            }
                            else
                            {
                                bUnknowError = true;
                            }
                            if (bUnknowError)
                            {
                                // リトライしないで失敗
                                ConfirmPendingPurchase(product, true, (bool success) => { });
                            }
                            else if (bRetryCommit)
                            {
                                // リトライしないで失敗
                                ConfirmPendingPurchase(product, true, (bool success) => { errorState = BuyFailureState.ProcessError; });
                            }
                            else
                            {
                                if (bCancelTransaction)
                                {
                                    ConfirmPendingPurchase(product, false, null);
                                }
                                else
                                {
                                    // リトライしないで失敗
                                    callSuccessEvent(m_funcSuccessEvent, false, product, BuyFailureState.Unknown);
                                    m_funcSuccessEvent = null;
                                }

                                errorState = BuyFailureState.None;
                            }
                        }
                        else
                        {
                            ConfirmPendingPurchase(product, false, null);
                            errorState = BuyFailureState.None;
                        }
                    };

                    Observable.FromCoroutine(_ => {
                        // The receipt check uses the current token and the decoded receipt and
                        // signature of the first pending product.
                        return APICall.CheckReceipt(callback, m_payload, iapReceipt.receipt, iapReceipt.signature);
                    })
                    .Subscribe();
                }
            }
            else
            {
                // A failed store restore is reported to the caller as Unknown, while the value
                // returned is RestoreError.
                errorState = BuyFailureState.RestoreError;

                callSuccessEvent(m_funcSuccessEvent, false, null, BuyFailureState.Unknown);
                m_funcSuccessEvent = null;
            }
        });

        // Holds whatever errorState was when RestoreTransactions returned. Later results reach the
        // caller only through m_funcSuccessEvent.
        return errorState;
    }

    /// <summary>
    /// 指定したストアの情報だけ再購入する android版
    /// 基本的にUnityPurchasing.Initialize後にプレイヤーのプロダクトを確認し、購入されていないものを再購入する際に利用
    /// 指定したストア（iOS、Andoroid）のトランザクションを確認し、PurchaseProcessingResult.Pendingとして登録されているプロダクトの購入確定処理を行います。
    /// </summary>
    /// <param name="successEvent"></param>
    /// <returns></returns>
    public BuyFailureState restorPurchasesAndroid(SuccessEvent successEvent)
    {
        // errorState
        BuyFailureState errorState = BuyFailureState.None;

        // restore処理中の設定
        m_bProcessRestore = true;

        // Android skips the store restore and works directly from the local pending list filled by
        // ProcessPurchase.
        Product[] products = getPendingProducts();
        // ペンディングの項目が存在しない
        if (products == null && successEvent != null)
        {
            errorState = BuyFailureState.RestoreError;
            callSuccessEvent(m_funcSuccessEvent, false, null, errorState);
            m_funcSuccessEvent = null;
            // With a non-null successEvent argument and nothing pending, RestoreError is reported
            // and returned at once.
            return errorState;
        }
        // 購入できない
        else if (products == null)
        {
            // With nothing pending and no argument, the server transaction is cancelled first and
            // RestoreError is reported to the saved callback afterwards.
            cancelPurchase(false, (success) =>
            {
                errorState = BuyFailureState.RestoreError;
                callSuccessEvent(m_funcSuccessEvent, false, null, errorState);
                m_funcSuccessEvent = null;
            });
            return errorState;
        }
        // 購入できる
        else
        {
            // 1個ずつ処理
            Product product = products[0];
            // As in restorPurchases, only the first pending product is handled per call.
            UnityIAPReceipt iapReceipt = decodeReceipt(product.receipt);

            UnityAction<Lambda.Net.APIResult> callback = (r2) =>
            {
                // 処理中のキャンセル
                if (r2 == null || r2.ResultMessage == null || r2.isError)
                {
                    ConfirmPendingPurchase(product, true, (bool success) => { });
                    return;
                }

                // 処理中の失敗
                PurchaseRcvMessage.ResultSubMessage resultSub = ((PurchaseRcvMessage)r2.ResultMessage).Result;
                // Same code rules as the other receipt checks. The assignments to errorState
                // inside this callback happen after the request was sent.
                if (resultSub.Result == false)
                {
                    bool bRetryCommit = false;
                    bool bCancelTransaction = false;
                    bool bUnknowError = false;
                    string code = resultSub.Error.Code;
                    if (code == ((int)ERROR_CODE.NoneTransaction).ToString())
                    {
                        bRetryCommit = true;
                    }
                    else if (code == ((int)ERROR_CODE.TransactionFinished).ToString())
                    {
                        bCancelTransaction = true;
                    }
                    else if (code == ((int)ERROR_CODE.TransactionValidated).ToString())
                    {
                        bCancelTransaction = true;
                    }
                    else
                    {
                        bUnknowError = true;
                    }
                    if (bUnknowError)
                    {
                        // リトライしないで失敗
                        ConfirmPendingPurchase(product, true, (bool success) => { });
                    }
                    else if (bRetryCommit)
                    {
                        // リトライしないで失敗
                        ConfirmPendingPurchase(product, true, (bool success) => { });
                        errorState = BuyFailureState.ProcessError;
                    }
                    else
                    {
                        if (bCancelTransaction)
                        {
                            ConfirmPendingPurchase(product, false, null);
                        }
                        else
                        {
                            // リトライしないで失敗
                            callSuccessEvent(m_funcSuccessEvent, false, product, BuyFailureState.Unknown);
                            m_funcSuccessEvent = null;
                        }

                        errorState = BuyFailureState.None;
                    }
                }
                else
                {
                    ConfirmPendingPurchase(product, false, null);
                    errorState = BuyFailureState.None;
                }
            };

            Observable.FromCoroutine(_ => {
                // Sends the current token with the decoded receipt of the first pending product.
                return APICall.CheckReceipt(callback, m_payload, iapReceipt.receipt, iapReceipt.signature);
            })
            .Subscribe();
        }

        return errorState;
    }


    /// <summary>
    /// 購入チェック処理
    /// Initializeが成功する前に呼ぶとFailになるので、初期化後に変わりに使うことにしてください。
    /// ネイティブのアシンクで処理されているものが終わってからInitialize成功のコールバック処理が動きます。
    /// </summary>
    public void checkRestorPurchases()
    {
        //iosのアプリを確認する
        IAppleExtensions apple = m_storeExtensionProvider.GetExtension<IAppleExtensions>();

        //オーソリが必要なのでリストア 
        apple.RestoreTransactions((result) =>
        {
            // Restored purchases come back through ProcessPurchase, so this callback has nothing
            // to do.
            return;
        });
    }

    /// <summary>
    /// エラーになってみられないお客さん用のキャンセル処理
    /// </summary>
    public void onPurchaseError(bool bCancelTransaction = false)
    {
        // Only a true argument does anything: it runs restorPurchases, which cancels the server
        // transaction on platforms without store restore.
        if (bCancelTransaction)
        {
            //リストア処理しちゃう
            restorPurchases(null);
        }
    }

    /// <summary>
    /// 購入処理の強制キャンセル
    /// </summary>
    /// <param name="bCancelTransaction"></param>
    public void cancelPurchase(bool bCallSuccessEvent, OnComplete onComplete)
    {
        // Reports to the shared callback only when bCallSuccessEvent is true. If the single cancel
        // fails, cancelling every open purchase is tried instead.
        UnityAction<Lambda.Net.APIResult> callback = (result) =>
        {
            bool bCancelResult = true;

            // No usable reply marks the cancel as failed, which sends the flow to
            // CancelAllPurchase.
            if (result == null || result.ResultMessage == null || result.isError)
            {
                // ここのエラーで通信が通らずにいつまでも回る可能性がある
                bCancelResult = false;
            }

            // The && skips the cast when the reply was already rejected, so a null reply is never
            // read.
            if (bCancelResult && ((PurchaseRcvMessage)result.ResultMessage).Result.Result == false)
            {
                bCancelResult = false;
            }

            if (bCancelResult == true)
            {
                if (bCallSuccessEvent)
                {
                    callSuccessEvent(m_funcSuccessEvent, false, null, BuyFailureState.CancelPurchase);
                    m_funcSuccessEvent = null;
                }
                if (onComplete != null)
                {
                    onComplete(true);
                }
            }
            else
            {
                //全部キャンセルしてみる（微妙なサーバーの取れなかったところもあるので）
                Observable.FromCoroutine(_ => {
                    // The fallback reports CancelPurchase even if this request fails. onComplete
                    // receives the server's result flag.
                    return APICall.CancelAllPurchase((r2) =>
                    {
                        bool bCancelResult2 = ((PurchaseRcvMessage)r2.ResultMessage).Result.Result;

                        if (bCallSuccessEvent)
                        {
                            callSuccessEvent(m_funcSuccessEvent, false, null, BuyFailureState.CancelPurchase);
                            m_funcSuccessEvent = null;
                        }
                        if (onComplete != null)
                        {
                            onComplete(bCancelResult2);
                        }
                    });
                })
                .Subscribe();
            }
        };

        Observable.FromCoroutine(_ => {
            // The cancel names the purchase by the current m_payload token.
            return APICall.CancelPurchase(callback, m_payload);
        })
        .Subscribe();
    }

    /// <summary>
    /// プロダクトの登録
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="productType"></param>
    /// <param name="products"></param>
    private static void AddProduct(ConfigurationBuilder builder, ProductType productType, PurchaseProduct[] products)
    {
        // A null or empty catalog registers no products, and Unity IAP is initialized with an
        // empty configuration.
        if (products == null)
        {
            return;
        }

        int nLength = products.Length;
        if (nLength == 0)
        {
            return;
        }

        for (int nItem = 0; nItem < nLength; nItem++)
        {
            IDs ids = new IDs();

            PurchaseProduct purchaseProd = products[nItem];
            // Each non-empty name is mapped to its store. With a catalog from createProductList,
            // IAPProductID serves the editor store and AppleAppStore, and IABProductID serves
            // GooglePlay.Name.
            if (!Util.isNullOrEmpty(purchaseProd.unityProductID))
            {
                ids.Add(purchaseProd.unityProductID, new string[] { UnityEditorStore });
            }

            if (!Util.isNullOrEmpty(purchaseProd.appleName))
            {
                ids.Add(purchaseProd.appleName, new string[] { "AppleAppStore" });
            }

            if (!Util.isNullOrEmpty(purchaseProd.googlePlayName))
            {
                ids.Add(purchaseProd.googlePlayName, new string[] { GooglePlay.Name });
            }

            // Products are keyed by unityProductID, the id that BuyProductIDProcess later passes
            // to WithID.
            builder.AddProduct(purchaseProd.unityProductID, productType, ids);
        }
    }

    /// <summary>
    /// 登録されているプロダクトのリストを取得
    /// </summary>
    /// <returns></returns>
    public Product[] getProducts()
    {
        // Returns null before the store has started.
        if (isInitialized() == false)
        {
            return null;
        }

        return m_storeController.products.all;
    }

    /// <summary>
    /// 購入後の確認が済んでいないプロダクトのリストを取得
    /// </summary>
    /// <returns></returns>
    public Product[] getPendingProducts()
    {
        if (isInitialized() == false)
        {
            return null;
        }
        // Returns null rather than an empty array, and the restore methods test for null.
        if (m_pendingProduct.Values.Count == 0)
        {
            return null;
        }

        // Copying takes a snapshot, so later additions or removals in the dictionary do not change
        // the returned array.
        Product[] products = new Product[m_pendingProduct.Values.Count];
        m_pendingProduct.Values.CopyTo(products, 0);
        return products;
    }

    /// <summary>
    /// 指定したProductIDの情報を取ってくる
    /// </summary>
    /// <param name="productID"></param>
    /// <returns></returns>
    public PurchaseProduct searchPurchaseProduct(string productID)
    {
        if (m_consumableProducts == null)
        {
            return null;
        }

        int nLength = m_consumableProducts.Length;
        if (nLength == 0)
        {
            return null;
        }

        for (int nItem = 0; nItem < nLength; nItem++)
        {
            // Linear search that returns the first match; a later entry with the same id is never
            // found.
            if (m_consumableProducts[nItem].unityProductID == productID)
            {
                return m_consumableProducts[nItem];
            }
        }
        return null;
    }

    //デバッグ用メソッド
    public static class IAPLog
    {
        //-------------------------------------------------
        // IAPログ
        //-------------------------------------------------
        [Conditional("IAPLOG")]
        public static void Log(String message)
        {
        }

        /// <summary>
        /// Under Conditional("IAPLOG"), calls to these methods and their argument expressions are
        /// left out of builds that do not define the symbol.
        /// </summary>
        [Conditional("IAPLOG")]
        public static void LogR(String message)
        {
        }

        [Conditional("IAPLOG")]
        public static void LogB(String message)
        {
        }

        [Conditional("IAPLOG")]
        public static void LogM(String message)
        {
        }

        [Conditional("IAPLOG")]
        public static void LogG(String message)
        {
        }
    }

    // IAPで使うレシートの復号処理を返す
    public UnityIAPReceipt decodeReceipt(string orgReceipt)
    {
        // Reduces the store receipt JSON to the two values the server receipt check needs. The
        // result always has non-null fields unless parsing sets them to null.
        UnityIAPReceipt unityIAPReceipt = new UnityIAPReceipt();

        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the Payload string holds a second JSON object with json and signature, so
            // it is parsed a second time.
            UnityIAPReceiptAndroid receipt = JsonUtility.FromJson<UnityIAPReceiptAndroid>(orgReceipt);
            if (receipt != null)
            {
                UnityIAPReceiptAndroidData receiptData = JsonUtility.FromJson<UnityIAPReceiptAndroidData>(receipt.Payload);
                unityIAPReceipt.receipt = receiptData.json;
                unityIAPReceipt.signature = receiptData.signature;
            }
        }
        else
        {
            UnityIAPReceiptIOS receipt = JsonUtility.FromJson<UnityIAPReceiptIOS>(orgReceipt);
            // On other platforms the raw Payload becomes receipt and TransactionID fills the
            // signature field.
            unityIAPReceipt.receipt = receipt.Payload;
            unityIAPReceipt.signature = receipt.TransactionID;
        }

        return unityIAPReceipt;
    }

    /// <summary>
    /// 購入結果待ちの情報が無くなったら削除
    /// </summary>
    /// <param name="transactionID"></param>
    /// <param name="product"></param>
    /// <param name="result"></param>
    private void updatePendingProduct(string transactionID, Product product, PurchaseProcessingResult result)
    {
        // Products without a receipt are never tracked, so a purchase with no receipt cannot be
        // restored through getPendingProducts.
        if (!product.hasReceipt)
        {
            return;
        }

        if (result == PurchaseProcessingResult.Pending)
        {
            //購入結果待ちの情報
            if (m_pendingProduct.ContainsKey(transactionID))
            {
                // Dictionary.Add throws on a duplicate key, so an existing entry is removed first;
                // the newest Product for a transaction wins.
                m_pendingProduct.Remove(transactionID);
            }
            m_pendingProduct.Add(transactionID, product);
        }
        else if (result == PurchaseProcessingResult.Complete)
        {
            //それに対する購入途中の結果を消化したので削除する
            if (m_pendingProduct.ContainsKey(transactionID))
            {
                // Finishing an ID that is not in the dictionary does nothing.
                m_pendingProduct.Remove(transactionID);
            }
        }
    }
    //ネットワーク確認
    private static bool hasNetworkConnection()
    {
        // Check if there is network reachability.
        return (Application.internetReachability != NetworkReachability.NotReachable);
    }

    /// <summary>
    /// Started by OnInitialized when a restore or cancel begins. WaitForSecondsRealtime ignores
    /// Time.timeScale, so a paused game still times out after 20 seconds.
    /// </summary>
    IEnumerator waitRestore()
    {
        yield return new WaitForSecondsRealtime(m_initTimeOutSec);
        m_bInitTimeOut = true;
    }

    /// <summary>
    /// These read-write properties expose the start-up and restore flags so other code can read
    /// them or reset them.
    /// </summary>
    public bool isInitTimeOut
    {
        get { return m_bInitTimeOut; }
        set { m_bInitTimeOut = value; }
    }

    public bool isInitRestore
    {
        get { return m_bInitRestore; }
        set { m_bInitRestore = value; }
    }

    public bool isProcessRestore
    {
        get { return m_bProcessRestore; }
        set { m_bProcessRestore = value; }
    }

    // 成功時の処理登録
    public delegate void OnComplete(Boolean success);
    /// <summary>
    /// Receives the outcome of start-up, purchase, restore and cancel. product is null when no
    /// store product is involved.
    /// </summary>
    public delegate void SuccessEvent(bool success, Product product, BuyFailureState errorState);

    /// <summary>
    /// エラーコード
    /// </summary>
    private enum ERROR_CODE
    {
        /// <summary>
        /// Server error codes; the handlers compare them as decimal strings with Error.Code, for
        /// example NoneTransaction as "100004".
        /// </summary>
        ExistTransaction = 100001,		// 処理中の決済
        NoProduct = 100002,				// 該当商品(shopproductid)なし
        ProductOutOfPeriod = 100003,	// 該当商品(shopproductid)の期限切れ
        NoneTransaction = 100004,		// 処理対象レシートが見つからない（paylaod/受信レシートに問題あり)
        TransactionFinished = 100005,	// レシートは完了済み
        TransactionUnvalidated = 100006,	// 署名エラー
        TransactionValidated = 100007,	// 該当決済は認証済（storeから署名エラーが発生している）
    }

}
