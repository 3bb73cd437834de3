/*
 * Sells eight consumable in-app products through Unity IAP and credits the matching in-game
 * currency after a purchase. Init builds an SKU table and registers those products with Unity
 * Purchasing, which answers asynchronously through OnInitialized or OnInitializeFailed. The store
 * controller and extension provider are static and are filled only by OnInitialized, and buying,
 * restoring and price lookup all read them. ProcessPurchase picks the reward for the bought id and
 * passes it to a timer chain that waits for a running network client, then credits the player and
 * notifies the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CockFighter.Client;
using UnityEngine.Purchasing;

namespace CockFighter.Client
{
    public class UnityInAppPurchasesManager : IUnityInAppPurchasesManager, IService, IStoreListener
    {

        /// <summary>
        /// Static, so these are shared by every instance: once any instance has been initialized, a
        /// later Init skips InitializePurchasing, though it still rebuilds its own _SKU.
        /// </summary>
        private static IStoreController m_StoreController;          
        private static IExtensionProvider m_StoreExtensionProvider; 
        private Dictionary<Enumerators.PurchaseSkuses, string> _SKU;
      
        /// <summary>
        /// Each product id is this prefix plus a 1-based number, e.g. "&lt;identifier&gt;.fcpack1"
        /// for index 0 and "&lt;identifier&gt;.fcpack8" for index 7.
        /// </summary>
        private string PRODUCT_INAPP_ID = Application.identifier + ".fcpack";
        /// <summary>
        /// ProcessPurchase looks up COIN_PACK1 through COIN_PACK8 in _SKU, so those enum values
        /// must lie in 0 to PRODUCTS_COUNT - 1, or the lookup throws KeyNotFoundException.
        /// </summary>
        private const int PRODUCTS_COUNT = 8; 
        public UnityInAppPurchasesManager()
        {
        }

        public void Init()
        {
            // Must run first because InitializePurchasing reads _SKU; each call replaces the
            // dictionary with a fresh one.
            SetSkus();
            
            if (m_StoreController == null)
            {
              
                InitializePurchasing();
                
            }
        }

        public void Update()
        {

        }

        public void FixedUpdate()
        {
            
        }
        
        private void SetSkus()
        {
            _SKU = new Dictionary<Enumerators.PurchaseSkuses, string>();
            for (int i = 0 ; i < PRODUCTS_COUNT; i++)
            {
                // The enum value i maps to suffix i + 1, so index 2 gives ".fcpack3".
                _SKU.Add((Enumerators.PurchaseSkuses)i,PRODUCT_INAPP_ID + ((i+1)));
            }
        }
        
        private void InitializePurchasing()
        {
            // Returns without a second registration once OnInitialized has stored both objects.
            if (IsInitialized())
            {
                return;
            }
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            for (int i = 0 ; i < PRODUCTS_COUNT; i++)
            {
                // Every product is consumable, so the same pack can be bought any number of times.
                builder.AddProduct (_SKU[(Enumerators.PurchaseSkuses)i], ProductType.Consumable);
            }

            // Returns at once; the outcome arrives later through OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }
        
        
        private bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
        public void BuyProductID(Enumerators.PurchaseSkuses productId)
        {
            // Every failure here, including an unknown key in _SKU, is only logged; a purchase
            // that does start reports back through ProcessPurchase or OnPurchaseFailed.
            try
            {
                if (IsInitialized())
                {
                    MM_Client.DebugManager.Log("_SKU[productId]:" + _SKU[productId]);
                    Product product = m_StoreController.products.WithID(_SKU[productId]);
   
                    // WithID gives null for an id the store does not know, so both checks are
                    // needed before starting the purchase.
                    if (product != null && product.availableToPurchase)
                    {
                        MM_Client.DebugManager.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                        m_StoreController.InitiatePurchase(product);
                    }
  
                    else
                    {

                        MM_Client.DebugManager.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    }
                }

                else
                {
                    MM_Client.DebugManager.Log("BuyProductID FAIL. Not initialized.");
                }
            }

            catch (Exception e)
            {
                MM_Client.DebugManager.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            }
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                MM_Client.DebugManager.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // Restoring goes through the Apple extension, so it only runs on iOS and macOS players
            // and is logged as unsupported elsewhere.
            if (Application.platform == RuntimePlatform.IPhonePlayer || 
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                MM_Client.DebugManager.Log("RestorePurchases started ...");

                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
     
                // The callback only reports whether the restore request finished.
                apple.RestoreTransactions((result) =>
                {
                   
                    MM_Client.DebugManager.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }

            else
            {
                MM_Client.DebugManager.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }
        
        
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
       
            MM_Client.DebugManager.Log("OnInitialized: Completed!");

            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }

        public string GetPrice(Enumerators.PurchaseSkuses sku)
        {
            
            // Reads m_StoreController without a check, so callers must wait until OnInitialized
            // has run.
            return m_StoreController.products.WithID(_SKU[sku]).metadata.localizedPriceString;
        }
        
        public void OnInitializeFailed(	InitializationFailureReason error)
        {
       
            MM_Client.DebugManager.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }
        
        
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // An id matching no pack leaves the reward at 0, yet the timer is still scheduled and
            // the purchase still completes.
            int reward = 0;


            if (args.purchasedProduct.definition.id == _SKU[Enumerators.PurchaseSkuses.COIN_PACK1]) {
                reward = Main.purchasesRewardsFC[0];
            } else if (args.purchasedProduct.definition.id == _SKU[Enumerators.PurchaseSkuses.COIN_PACK2]) {
                reward = Main.purchasesRewardsFC[1];
            } else if (args.purchasedProduct.definition.id == _SKU[Enumerators.PurchaseSkuses.COIN_PACK3]) {
                reward = Main.purchasesRewardsFC[2];
            } else if (args.purchasedProduct.definition.id == _SKU[Enumerators.PurchaseSkuses.COIN_PACK4]) {
                reward = Main.purchasesRewardsFC[3];
            } else if (args.purchasedProduct.definition.id == _SKU[Enumerators.PurchaseSkuses.COIN_PACK5]) {
                reward = Main.purchasesRewardsFC[4];
            } else if (args.purchasedProduct.definition.id == _SKU[Enumerators.PurchaseSkuses.COIN_PACK6]) {
                reward = Main.purchasesRewardsFC[5];
            
            } else if (args.purchasedProduct.definition.id == _SKU[Enumerators.PurchaseSkuses.COIN_PACK7]) {
                // Packs 7 and 8 use the offer rewards rather than the purchasesRewardsFC table,
                // and also close the additional purchases popup.
                reward = Main.oneTimeOfferReward;
                MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_ADDITIONAL_PURCHASES);
            } else if (args.purchasedProduct.definition.id == _SKU[Enumerators.PurchaseSkuses.COIN_PACK8]) {
                reward = Main.limitedOfferReward;
                MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_ADDITIONAL_PURCHASES);
            }
            else {
                MM_Client.DebugManager.Log("Error, purchased product id not found" + args.purchasedProduct.definition.id);
            }

            // The reward and product id travel in an object array in that order;
            // PurchasesFinifedTimerDelay stops this timer itself once it has handed them on.
            MM_Client.TimerManager.AddTimer(PurchasesFinifedTimerDelay, new object[] { reward, args.purchasedProduct.definition.id }, 1f, true);
           // Complete finishes the transaction with the store at once, before SetPurchasesData has
           // credited anything.
           return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            MM_Client.DebugManager.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
            MM_Client.KochavaManager.SendCustomEvent("Purchase Failed: " + product.definition.id + "Reason: " + failureReason);
        }

        /// <summary>
        /// Does nothing until the network client is connected and running; then it schedules
        /// SetPurchasesData and stops this timer.
        /// </summary>
        public void PurchasesFinifedTimerDelay(object[] obj)
        {
            if (MM_Client.NetworkManager.IsConnected && MM_Client.NetworkManager.Client.IsRunning)
            {
                MM_Client.TimerManager.AddTimer(SetPurchasesData, obj, 1f, false);
                MM_Client.TimerManager.StopTimer(PurchasesFinifedTimerDelay);
            }
        }


        public void SetPurchasesData(object[] obj)
        {
            // Unpacks the array built in ProcessPurchase: the boxed int reward at index 0 and the
            // product id at index 1.
            int reward = (Int32)obj[0];
            string productId = (string)obj[1];

            // Credits the currency and stamps LastPurchasedTime with server time before
            // Request_PurchaseComplete notifies the server.
            MM_Client.PlayerManager.ChangeFCCount(reward);
            MM_Client.PlayerManager.LastPurchasedTime = MM_Client.TimerManager.ServerTime;
            MM_Client.NetworkManager.Request_PurchaseComplete();
            MM_Client.KochavaManager.SendCustomEvent("Purchase " + productId);

        }


    }
}
