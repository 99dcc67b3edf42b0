/*
 * Wraps Unity IAP for the game's store. Init registers a fixed list of consumable product ids plus
 * every StaticDb bundle that has a store_id, and Unity IAP answers through OnInitialized or
 * OnInitializeFailed, which raise onInitComplite. TryBuy starts a purchase once the controller
 * exists. The store then calls ProcessPurchase, which validates the receipt locally and hands each
 * receipt to OnTransactionComplite. That method sends the purchase to the game server as a bundle,
 * VIP or currency request. Only the server's success callback confirms the pending purchase, sets
 * the "impecxcc" pref read by IsVipUser, raises the purchase events and logs analytics; the
 * singleton's m_controller is shared by every step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fabric.Answers;
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;
using MiniJSON;
using Reseption;
using StaticData;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;
using Utils.Analytics;

namespace Utils
{
	/// <summary>
	/// Implements IStoreListener, so Unity IAP calls OnInitialized, OnInitializeFailed,
	/// ProcessPurchase and OnPurchaseFailed on the instance that was passed to
	/// UnityPurchasing.Initialize in Init.
	/// </summary>
	public class IAP : IStoreListener
	{
		/// <summary>
		/// Raised once per Init attempt: true from OnInitialized, false from OnInitializeFailed. It
		/// must be assigned before Init, or the result is missed.
		/// </summary>
		public Action<bool> onInitComplite;
		/// <summary>
		/// Raised with false from OnPurchaseFailed, and with true only from the server success
		/// callbacks of the bundle and currency paths; the VIP path does not raise it.
		/// </summary>
		public CallSafeAction<bool> onEndPurchase = new CallSafeAction<bool>();
		/// <summary>
		/// Each subscriber is invoked separately with the server operation handler, so one that
		/// throws does not stop the others.
		/// </summary>
		public Action<IOperationHandler> onOperationComplete;
        /// <summary>
        /// Set only by OnInitialized; while it is null, TryBuy and GetPrice do nothing useful and
        /// the server callbacks cannot confirm purchases.
        /// </summary>
        private IStoreController m_controller;
        private IExtensionProvider m_extensions;
        private static IAP s_instance;

        /// <summary>
        /// Each id is registered under the same string for both Google Play and the App Store, so
        /// the store-specific id equals these values.
        /// </summary>
        public readonly string GOLDS_PACK_ULTRA = "cube.ultrabox";
        public readonly string GOLDS_PACK_BIG2X = "cube.big2xbox";
        public readonly string GOLDS_PACK_BIG = "cube.bigbox";
        public readonly string GOLDS_PACK_MEDIUM = "cube.mediumbox";
        public readonly string GOLDS_PACK_SMALL = "cube.smallbox";
        public readonly string GOLDS_PACK_MICRO = "cube.micro";

        public readonly string SOFT_PACK_ULTRA = "pix.golds.ultrabox";
        public readonly string SOFT_PACK_BIG2X = "pix.golds.big2xbox";
        public readonly string SOFT_PACK_BIG = "pix.golds.bigbox";
        public readonly string SOFT_PACK_MEDIUM = "pix.golds.mediumbox";
        public readonly string SOFT_PACK_SMALL = "pix.golds.smallbox";
        public readonly string SOFT_PACK_MICRO = "pix.golds.micro";

        /// <summary>
        /// These ids are matched again in OnTransactionComplite: the VIP ids choose the VIP
        /// request, and the others pick a goldPack value.
        /// </summary>
        public readonly string STARTER_PACK = "starter_pack";
        public readonly string FREEDOM_PACK = "freedom_pack";
        public readonly string VIP_3 = "vip_3";
        public readonly string VIP_7 = "vip_7";
        public readonly string VIP_30 = "vip_30";
        public readonly string VIP_180 = "vip_180";

        /// <summary>
        /// Created on first access and reused afterwards, so the store callbacks and every caller
        /// share one controller.
        /// </summary>
        public static IAP Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new IAP();
                }

                return s_instance;
            }
        }

        /// <summary>
        /// Mirrors the last initialization callback; unlike IsInitialized, it is also set to false
        /// explicitly on failure.
        /// </summary>
        public bool Inited { get; private set; }

	    /// <summary>
	    /// It has to run, and succeed, before TryBuy or GetPrice can use m_controller; the outcome
	    /// arrives asynchronously through onInitComplite.
	    /// </summary>
	    public void Init()
	    {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Every product is Consumable, so it can be bought repeatedly, and each delivery goes
            // through ProcessPurchase until it is confirmed.
            builder.AddProduct(GOLDS_PACK_ULTRA, ProductType.Consumable, new IDs { { GOLDS_PACK_ULTRA, GooglePlay.Name }, { GOLDS_PACK_ULTRA, AppleAppStore.Name } });
            builder.AddProduct(GOLDS_PACK_BIG, ProductType.Consumable, new IDs { { GOLDS_PACK_BIG, GooglePlay.Name }, { GOLDS_PACK_BIG, AppleAppStore.Name } });
            builder.AddProduct(GOLDS_PACK_BIG2X, ProductType.Consumable, new IDs { { GOLDS_PACK_BIG2X, GooglePlay.Name }, { GOLDS_PACK_BIG2X, AppleAppStore.Name } });
            builder.AddProduct(GOLDS_PACK_MEDIUM, ProductType.Consumable, new IDs { { GOLDS_PACK_MEDIUM, GooglePlay.Name }, { GOLDS_PACK_MEDIUM, AppleAppStore.Name } });
            builder.AddProduct(GOLDS_PACK_SMALL, ProductType.Consumable, new IDs { { GOLDS_PACK_SMALL, GooglePlay.Name }, { GOLDS_PACK_SMALL, AppleAppStore.Name } });
            builder.AddProduct(GOLDS_PACK_MICRO, ProductType.Consumable, new IDs { { GOLDS_PACK_MICRO, GooglePlay.Name }, { GOLDS_PACK_MICRO, AppleAppStore.Name } });
            builder.AddProduct(STARTER_PACK, ProductType.Consumable, new IDs { { STARTER_PACK, GooglePlay.Name }, { STARTER_PACK, AppleAppStore.Name } });
            builder.AddProduct(FREEDOM_PACK, ProductType.Consumable, new IDs { { FREEDOM_PACK, GooglePlay.Name }, { FREEDOM_PACK, AppleAppStore.Name } });
            builder.AddProduct(VIP_3, ProductType.Consumable, new IDs { { VIP_3, GooglePlay.Name }, { VIP_3, AppleAppStore.Name } });
            builder.AddProduct(VIP_7, ProductType.Consumable, new IDs { { VIP_7, GooglePlay.Name }, { VIP_7, AppleAppStore.Name } });
            builder.AddProduct(VIP_30, ProductType.Consumable, new IDs { { VIP_30, GooglePlay.Name }, { VIP_30, AppleAppStore.Name } });
            builder.AddProduct(VIP_180, ProductType.Consumable, new IDs { { VIP_180, GooglePlay.Name }, { VIP_180, AppleAppStore.Name } });

            builder.AddProduct(SOFT_PACK_ULTRA, ProductType.Consumable, new IDs { { SOFT_PACK_ULTRA, GooglePlay.Name }, { SOFT_PACK_ULTRA, AppleAppStore.Name } });
            builder.AddProduct(SOFT_PACK_BIG2X, ProductType.Consumable, new IDs { { SOFT_PACK_BIG2X, GooglePlay.Name }, { SOFT_PACK_BIG2X, AppleAppStore.Name } });
            builder.AddProduct(SOFT_PACK_BIG, ProductType.Consumable, new IDs { { SOFT_PACK_BIG, GooglePlay.Name }, { SOFT_PACK_BIG, AppleAppStore.Name } });
            builder.AddProduct(SOFT_PACK_MEDIUM, ProductType.Consumable, new IDs { { SOFT_PACK_MEDIUM, GooglePlay.Name }, { SOFT_PACK_MEDIUM, AppleAppStore.Name } });
            builder.AddProduct(SOFT_PACK_SMALL, ProductType.Consumable,new IDs{{SOFT_PACK_SMALL, GooglePlay.Name},{SOFT_PACK_SMALL, AppleAppStore.Name}});
            builder.AddProduct(SOFT_PACK_MICRO, ProductType.Consumable,new IDs{{SOFT_PACK_MICRO, GooglePlay.Name},{SOFT_PACK_MICRO, AppleAppStore.Name}});

	        // Bundles come from static data, so any bundle with a store_id becomes purchasable
	        // without changes to this list. OnTransactionComplite later finds the bundle again by
	        // that same store_id.
	        foreach (var bundleKvp in StaticDb.Instance.bundles)
	        {
	            // Bundles without a store_id are never registered, so they cannot be bought
	            // through the store.
	            if (string.IsNullOrEmpty(bundleKvp.Value.store_id.Value))
	                continue;

                builder.AddProduct(bundleKvp.Value.store_id.Value, ProductType.Consumable, new IDs
                {
                    {bundleKvp.Value.store_id.Value, GooglePlay.Name},
                    {bundleKvp.Value.store_id.Value, AppleAppStore.Name},
                });
	        }

            // Unity IAP answers later by calling OnInitialized or OnInitializeFailed on this
            // object.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Only starts the purchase. The result arrives through ProcessPurchase or
        /// OnPurchaseFailed, and every failure here is just logged, with no event raised.
        /// </summary>
        public void TryBuy(string productId)
        {
            if (IsInitialized())
            {
                // WithID looks up the product by the same id given to AddProduct in Init; unknown
                // ids give null and fall into the logged failure branch.
                var product = m_controller.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    m_controller.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log(
                        "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }

        /// <summary>
        /// True only after OnInitialized has stored both the controller and the extensions.
        /// </summary>
        public bool IsInitialized()
        {
            return m_controller != null && m_extensions != null;
        }

        /// <summary>
        /// Stores the controller and extensions before raising onInitComplite, so listeners can
        /// call TryBuy or GetPrice straight away.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_controller = controller;
            m_extensions = extensions;

            Inited = true;

            if (onInitComplite != null)
            {
                onInitComplite(true);
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Inited = false;

            if (onInitComplite != null)
            {
                onInitComplite(false);
            }
        }

        /// <summary>
        /// Only the overall result is reported; the product and the failure reason are not passed
        /// on.
        /// </summary>
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            onEndPurchase.SafeInvoke(false);
        }

        /// <summary>
        /// Returns the store's localized price text, or an empty string when the store is not
        /// initialized or the id is unknown, so callers can bind it to UI directly.
        /// </summary>
        public string GetPrice(string productId)
        {
            if (m_controller == null)
                return string.Empty;

            if (m_controller.products == null)
                return string.Empty;

            // Scans all products and compares definition.id, which matches the ids used in Init.
            foreach (var prod in m_controller.products.all)
            {
                if (prod.definition.id == productId)
                {
                    return prod.metadata.localizedPriceString;
                }
            }
            return string.Empty;
        }

	    public void CompliteAllPurchase()
	    {
        }

        /// <summary>
        /// Called by Unity IAP for every delivered purchase. It returns Pending whenever the reward
        /// still depends on the server, because only ConfirmPendingPurchase in a server callback
        /// completes the transaction. Until then the store keeps the purchase and delivers it
        /// again, for example after the next initialization.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log(("ProcessPurchase - " + e.purchasedProduct.definition.id));

            // Stays true unless the validator rejects the receipt; it decides the Complete result
            // below.
            bool valid = true;
            // The validator is built from the GooglePlayTangle and AppleTangle data and the
            // application identifier, so receipts for another app identifier fail validation.
            CrossPlatformValidator validator =
                new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            try
            {
                // Validate throws IAPSecurityException for a receipt that fails validation, which
                // the first catch handles.
                IPurchaseReceipt[] result = validator.Validate(e.purchasedProduct.receipt);

                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);

                    // A false result means the client was not authed, so the purchase stays
                    // pending and is retried on a later delivery. Each receipt in the result
                    // starts its own server request for the same product.
                    if (!OnTransactionComplite(e, productReceipt))
                    {
                        return PurchaseProcessingResult.Pending;
                    }
                }
            }
            catch (IAPSecurityException)
            {
                // A rejected receipt is finished with Complete below, so the store stops
                // delivering it and no reward request is ever sent.
                Debug.Log("Invalid receipt, not unlocking content");
                valid = false;

                PlayerPrefs.SetInt("inapp",0);
                PlayerPrefs.Save();
            }
            catch (Exception ex)
            {
                // Any other error, including one from OnTransactionComplite, leaves the purchase
                // pending rather than dropping it.
                Debug.LogError(ex);
                return PurchaseProcessingResult.Pending;
            }

            // Only the rejected-receipt case reaches this return.
            if (!valid)
                return PurchaseProcessingResult.Complete;


            // Reached when every receipt was handed to the server, or when validation returned no
            // receipts; the server callback confirms the purchase later.
            Debug.Log("ProcessPurchase - return Pending");
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// True if any server-confirmed purchase on this device set the "impecxcc" pref to 1,
        /// whatever its type, or if RcClient.Instance.Rc.IsVip is set.
        /// </summary>
        public static bool IsVipUser()
        {
            return PlayerPrefs.GetInt("impecxcc", 0) == 1 || RcClient.Instance.Rc.IsVip;
        }

        /// <summary>
        /// Unwraps a Unity IAP receipt in two layers: the outer JSON holds a "Payload" string, and
        /// that string is JSON again holding "json" and "signature". These two values are what
        /// Analytics.Transaction takes.
        /// </summary>
        private void ParseGooglePlayReceipt(string receipt, out string purchaseData, out string dataSignature)
        {
            var deserializedReceipt = (Dictionary<string, object>)Json.Deserialize(receipt);
            if (deserializedReceipt == null)
            {
                throw new InvalidReceiptDataException();
            }
            // A receipt without a "Payload" key makes the dictionary indexer throw instead of
            // reaching the null check.
            var payload = (string)deserializedReceipt["Payload"];
            if (payload == null)
            {
                throw new InvalidReceiptDataException();
            }

            // The Payload is a JSON encoded string, which is a dictionary containing the JSON and its signature
            var payloadWrapper = (Dictionary<string, object>)Json.Deserialize(payload);
            if (payloadWrapper == null)
            {
                throw new InvalidReceiptDataException();
            }
            // Missing "json" or "signature" keys also throw here. Inside the server callbacks,
            // such a throw happens after the purchase was already confirmed.
            purchaseData = (string)payloadWrapper["json"];
            dataSignature = (string)payloadWrapper["signature"];
        }

        /// <summary>
        /// Returns false only when the client is not authed, and otherwise true once a server
        /// request is sent. The order of checks matters: a store_id bundle match wins first, then
        /// the VIP ids, and every other id falls through to the currency request with its goldPack
        /// value.
        /// </summary>
        public bool OnTransactionComplite(PurchaseEventArgs e, IPurchaseReceipt receipt)
        {
            // Stays 0 for ids not listed below, such as bundles and VIP products, which never use
            // it. An unlisted id that reaches the currency request is sent with 0.
            int goldPack = 0;
            // For example, a delivery of "cube.bigbox" sets goldPack to 2500. If no bundle uses
            // that store_id it skips the VIP check and is sent by Cl2Sv_BuyGolds with 2500.
            if (e.purchasedProduct.definition.id == GOLDS_PACK_MICRO)
            {
                goldPack = 80;
            }
            else if (e.purchasedProduct.definition.id == GOLDS_PACK_SMALL)
            {
                goldPack = 500;
            }
            else if (e.purchasedProduct.definition.id == GOLDS_PACK_MEDIUM)
            {
                goldPack = 1200;
            }
            else if (e.purchasedProduct.definition.id == GOLDS_PACK_BIG)
            {
                goldPack = 2500;
            }
            else if (e.purchasedProduct.definition.id == GOLDS_PACK_BIG2X)
            {
                goldPack = 6500;
            }
            else if (e.purchasedProduct.definition.id == GOLDS_PACK_ULTRA)
            {
                goldPack = 14000;
            }            
            else if (e.purchasedProduct.definition.id == STARTER_PACK)
            {
                goldPack = 777;
            }
            else if (e.purchasedProduct.definition.id == FREEDOM_PACK)
            {
                goldPack = 888;
            }
            else if(e.purchasedProduct.definition.id == SOFT_PACK_MICRO)
            {
                goldPack = 111;
            }
            else if (e.purchasedProduct.definition.id == SOFT_PACK_SMALL)
            {
                goldPack = 112;
            }
            else if (e.purchasedProduct.definition.id == SOFT_PACK_MEDIUM)
            {
                goldPack = 113;
            }
            else if (e.purchasedProduct.definition.id == SOFT_PACK_BIG)
            {
                goldPack = 114;
            }
            else if (e.purchasedProduct.definition.id == SOFT_PACK_BIG2X)
            {
                goldPack = 115;
            }
            else if (e.purchasedProduct.definition.id == SOFT_PACK_ULTRA)
            {
                goldPack = 116;
            }

            var token = string.Empty;
            var transactionId = string.Empty;
            // The token and transaction id are read from the Google Play receipt type and passed
            // to all three server requests.
            var receiptType = receipt as GooglePlayReceipt;
            token = receiptType.purchaseToken;
            transactionId = receiptType.transactionID;
            // A fallback constant is sent when the receipt has no transaction id.
            if (transactionId == null)
                transactionId = "#AAAFC";

            // This check comes after the receipt fields are read but before any request is sent,
            // so nothing reaches the server while not authed.
            if (Rc.Instance.ConnectState != ERcConnectState.Authed)
                return false;

            // Matches on store_id, the same value Init registered for each bundle, and then sends
            // the bundle's own id to the server.
            if (StaticDb.Instance.bundles.Any(bdl => bdl.Value.store_id.Value == e.purchasedProduct.definition.id))
            {
                var purchasedBundle = StaticDb.Instance.bundles.FirstOrDefault(bdl => bdl.Value.store_id.Value == e.purchasedProduct.definition.id);
                Rc.Instance.TryBuyBundle(purchasedBundle.Value.id.Value, transactionId, token,
                    (handler, retCode) =>
                    {
                        var h = handler as Cl2Rc_TryBuyBundle.Handler;
                        if (h.Response.m_bSuccess)
                        {
                            // Completes the store transaction only after the server reports
                            // success. On failure nothing is confirmed, and the purchase stays
                            // pending for a later delivery.
                            m_controller.ConfirmPendingPurchase(e.purchasedProduct);
                            // Saved immediately so IsVipUser sees the change even if the app stops
                            // soon after.
                            PlayerPrefs.SetInt("impecxcc", 1);
                            PlayerPrefs.Save();

                            onEndPurchase.SafeInvoke(true);

                            if (onOperationComplete != null)
                            {
                                // GetInvocationList lets each subscriber be called and its
                                // exception reported to AnalyticsManager on its own.
                                foreach (Delegate deleg in onOperationComplete.GetInvocationList())
                                {
                                    try
                                    {
                                        deleg.DynamicInvoke(handler);
                                    }
                                    catch (Exception ex)
                                    {
                                        AnalyticsManager.Instance.OnIAPCompleteError(e.purchasedProduct.definition.id,
                                            ex);
                                    }
                                }
                            }

                            // Fields are added until one throws; the empty catch keeps those
                            // already added, and logging continues with a partial set.
                            var parametrs = new System.Collections.Generic.Dictionary<string, object>();
                            try
                            {
                                parametrs.Add("userName", RcClient.Instance.Rc.UserName);
                                parametrs.Add("xp", RcClient.Instance.Rc.Xp);
                                parametrs.Add("createTime", RcClient.Instance.Rc.AccountCreateSecondsTime);
                            }
                            catch
                            {
                            }

                            Answers.LogPurchase(e.purchasedProduct.metadata.localizedPrice,
                                e.purchasedProduct.metadata.isoCurrencyCode, true,
                                e.purchasedProduct.definition.storeSpecificId, null,
                                e.purchasedProduct.definition.storeSpecificId, parametrs);

                            string signature = string.Empty;
                            string purchaseData = string.Empty;
                            // Extracts the inner purchase JSON and signature required by
                            // Analytics.Transaction; see ParseGooglePlayReceipt.
                            ParseGooglePlayReceipt(e.purchasedProduct.receipt, out purchaseData,
                                out signature);

                            UnityEngine.Analytics.Analytics.Transaction(e.purchasedProduct.definition.storeSpecificId,
                                (decimal)e.purchasedProduct.metadata.localizedPrice,
                                e.purchasedProduct.metadata.isoCurrencyCode, purchaseData, signature);

                            AnalyticsManager.Instance.OnTransactionComplite(e.purchasedProduct.definition.id,
                                (double)e.purchasedProduct.metadata.localizedPrice,
                                e.purchasedProduct.metadata.isoCurrencyCode);
                        }
                    });

                // True means the request was sent, not that the server accepted it.
                return true;
            }

            // VIP products are matched by their fixed ids, and the product id itself is sent to
            // the server.
            if (e.purchasedProduct.definition.id == VIP_3 || e.purchasedProduct.definition.id == VIP_7 ||
                e.purchasedProduct.definition.id == VIP_30 || e.purchasedProduct.definition.id == VIP_180)
            {
                // On success this callback confirms the purchase, sets the pref and logs
                // analytics, but raises neither onEndPurchase nor onOperationComplete.
                Cl2Rc_BuyVip.SendRequest(Rc.Instance, e.purchasedProduct.definition.id, transactionId, token,
                    (handler, retCode) =>
                    {
                        var h = handler as Cl2Rc_BuyVip.Handler;
                        if (h.Response.m_bSuccess)
                        {
                            m_controller.ConfirmPendingPurchase(e.purchasedProduct);
                            PlayerPrefs.SetInt("impecxcc", 1);
                            PlayerPrefs.Save();

                            var parametrs = new System.Collections.Generic.Dictionary<string, object>();
                            try
                            {
                                parametrs.Add("userName", RcClient.Instance.Rc.UserName);
                                parametrs.Add("xp", RcClient.Instance.Rc.Xp);
                                parametrs.Add("createTime", RcClient.Instance.Rc.AccountCreateSecondsTime);
                            }
                            catch
                            {
                            }

                            Answers.LogPurchase(e.purchasedProduct.metadata.localizedPrice,
                                e.purchasedProduct.metadata.isoCurrencyCode, true,
                                e.purchasedProduct.definition.storeSpecificId, null,
                                e.purchasedProduct.definition.storeSpecificId, parametrs);

                            string signature2 = string.Empty;
                            string purchaseData2 = string.Empty;
                            ParseGooglePlayReceipt(e.purchasedProduct.receipt, out purchaseData2,
                                out signature2);
                            UnityEngine.Analytics.Analytics.Transaction(e.purchasedProduct.definition.storeSpecificId,
                                (decimal)e.purchasedProduct.metadata.localizedPrice,
                                e.purchasedProduct.metadata.isoCurrencyCode, purchaseData2, signature2);
                            AnalyticsManager.Instance.OnTransactionComplite(e.purchasedProduct.definition.id,
                                (double)e.purchasedProduct.metadata.localizedPrice,
                                e.purchasedProduct.metadata.isoCurrencyCode);
                        }
                    });

                return true;
            }

            // Every id not handled above arrives here, including the SOFT_PACK ids, which are sent
            // with their own goldPack values 111 to 116. The token is passed twice, in two
            // argument positions.
            Cl2Sv_BuyGolds.SendRequest(Rc.Instance, transactionId, token, goldPack, false,
                e.purchasedProduct.definition.id, token,
                (handler, retCode) =>
                {
                    // Success handling matches the bundle path: confirm, set the pref, raise
                    // onEndPurchase and onOperationComplete, then log analytics.
                    var h = handler as Cl2Sv_BuyGolds.Handler;
                    if (h.Response.m_bSuccess)
                    {
                        m_controller.ConfirmPendingPurchase(e.purchasedProduct);
                        PlayerPrefs.SetInt("impecxcc", 1);
                        PlayerPrefs.Save();

                        onEndPurchase.SafeInvoke(true);

                        if (onOperationComplete != null)
                        {
                            foreach (Delegate deleg in onOperationComplete.GetInvocationList())
                            {
                                try
                                {
                                    deleg.DynamicInvoke(handler);
                                }
                                catch (Exception ex)
                                {
                                    AnalyticsManager.Instance.OnIAPCompleteError(e.purchasedProduct.definition.id, ex);
                                }
                            }
                        }

                        var parametrs = new System.Collections.Generic.Dictionary<string, object>();
                        try
                        {
                            parametrs.Add("userName", RcClient.Instance.Rc.UserName);
                            parametrs.Add("xp", RcClient.Instance.Rc.Xp);
                            parametrs.Add("createTime", RcClient.Instance.Rc.AccountCreateSecondsTime);
                        }
                        catch
                        {
                        }

                        Answers.LogPurchase(e.purchasedProduct.metadata.localizedPrice,
                            e.purchasedProduct.metadata.isoCurrencyCode, true,
                            e.purchasedProduct.definition.storeSpecificId, null,
                            e.purchasedProduct.definition.storeSpecificId, parametrs);

                        string signature = string.Empty;
                        string purchaseData = string.Empty;
                        ParseGooglePlayReceipt(e.purchasedProduct.receipt, out purchaseData, out signature);
                        UnityEngine.Analytics.Analytics.Transaction(e.purchasedProduct.definition.storeSpecificId,
                            (decimal)e.purchasedProduct.metadata.localizedPrice,
                            e.purchasedProduct.metadata.isoCurrencyCode,
                            purchaseData, signature);
                        AnalyticsManager.Instance.OnTransactionComplite(e.purchasedProduct.definition.id,
                            (double)e.purchasedProduct.metadata.localizedPrice,
                            e.purchasedProduct.metadata.isoCurrencyCode);
                    }
                });

            // Returns true once the request is sent; the confirmation depends on the callback
            // above.
            return true;
        }

        private delegate void IapHandlerDelegate(IOperationHandler h);
    }
}
