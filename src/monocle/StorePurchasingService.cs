using strange.extensions.context.api;
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server.Misc;

namespace jalvabex.prirovex.monocle
{
	public class StorePurchasingService : IStoreListener
	{
		private static string slug = "<color=#98BE0F>IAP</color>: ";
		
		
		[Inject(ContextKeys.CONTEXT_VIEW)]
		public GameObject contextView { get; set; }
		
		[Inject]
		public StoreDefinitionService storeDefinitionService { get; set; }
		
		[Inject]
		public IServerService serverService {get; set;}

		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
		
		private IStoreController m_StoreController;          // The Unity Purchasing system.
		private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

		private System.Action<InAppPurchaseResponse> successCallback;
		private System.Action<Product, PurchaseFailureReason> failureCallback;

		private Product currentProduct = null;

		public void Initialize() 
		{
			InitializePurchasing(storeDefinitionService);
		}

		public void InitializePurchasing (StoreDefinitionService storeDefinitionService) 
		{
			if (IsInitialized()) 
			{
				return;
			}

			var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());

			List<StoreDefinitionInfo> itemsPurchasble = storeDefinitionService.GetItemsPurchasbleWithCash ();

			foreach (StoreDefinitionInfo sdi in itemsPurchasble)
			{
				IDs myIDs = new IDs ();

				foreach (NativeStoreDefinitionInfo ndi in sdi.nativeStoreProducts) 
				{
					string storeType = "AppleAppStore";

					switch(ndi.storeType)
					{
					case "APPLE":
						storeType = "AppleAppStore";
						break;
					case "GOOGLE_PLAY":
						storeType = "GooglePlay";
						break;
					case "MOCK":
						storeType = "MOCK";
						break;
					}

					myIDs.Add (ndi.id,storeType);
				}

				builder.AddProduct(sdi.productID, ProductType.Consumable, myIDs);
			}
			
			UnityPurchasing.Initialize (this, builder);
		}

		private bool IsInitialized() 
		{
			return m_StoreController != null && m_StoreExtensionProvider != null;
		}

		public void PurchaseItem (string productID, 
		                          System.Action<InAppPurchaseResponse> callbackForSuccess,
		                          System.Action<Product, PurchaseFailureReason> callbackForFail)
		{
			
			this.successCallback = callbackForSuccess;
			this.failureCallback = callbackForFail;

			BuyProductID (productID);

		}

		public Product GetProductByProductID(string productId) 
		{
			if (IsInitialized()) 
			{
				Product product = m_StoreController.products.WithID(productId);

				return product;
			}
			else 
			{
				return null;
			}
		}

		void BuyProductID(string productId)
		{
			if (IsInitialized()) 
			{
				Product product = m_StoreController.products.WithID(productId);

				if (product != null && product.availableToPurchase) 
				{
					Debug.LogFormat(slug+"Purchasing product '{0}' asychronously: '{1}'", product.metadata.localizedPriceString, product.definition.id);

					currentProduct = product;
					m_StoreController.InitiatePurchase(currentProduct);
				}
				else 
				{
					Debug.LogFormat(slug+"BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			}
			// Otherwise ...
			else 
			{
				// ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
				Debug.LogFormat(slug+"BuyProductID FAIL. Not initialized.");
			}
		}
		

		public void RestorePurchases()
		{
			// If Purchasing has not yet been set up ...
			if (!IsInitialized())
			{
				// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
				Debug.LogFormat(slug+"RestorePurchases FAIL. Not initialized.");
				return;
			}
			
			// If we are running on an Apple device ... 
			if (Application.platform == RuntimePlatform.IPhonePlayer || 
			    Application.platform == RuntimePlatform.OSXPlayer)
			{
				// ... begin restoring purchases
				Debug.LogFormat(slug+"RestorePurchases started ...");
				
				// Fetch the Apple store-specific subsystem.
				var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
				// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
				// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
				apple.RestoreTransactions((result) => {
					// The first phase of restoration. If no more responses are received on ProcessPurchase then 
					// no purchases are available to be restored.
					Debug.LogFormat(slug+"RestorePurchases continuing: {0}. If no further messages, no purchases available to restore.", result);
				});
			}
			else
			{
				// We are not running on an Apple device. No work is necessary to restore purchases.
				Debug.LogFormat(slug+"RestorePurchases FAIL. Not supported on platform {0}", Application.platform);
			}
		}
		
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Debug.LogFormat(slug+"OnInitialized: PASS"); 
			
			// Purchasing has succeeded initializing. Collect our Purchasing references.
			m_StoreController = controller;
			// Same for the Extension references.
			m_StoreExtensionProvider = extensions;
			
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
			Debug.LogFormat(slug+"OnInitializeFailed InitializationFailureReason: {0}", error);
		}

		[System.Serializable]
		private class StoreReceipt 
		{
			public string Store = string.Empty;
			public string TransactionID = string.Empty;
			public string Payload = string.Empty;
		};

		[System.Serializable]
		private class StoreReceiptPayload 
		{
			public string json = string.Empty;
			public string signature = string.Empty;			
		};
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) 
		{
			var product = args.purchasedProduct;
			
			Debug.LogFormat(slug+"ProcessPurchase: Product: '{0}' Receipt: '{1}'", product.definition.storeSpecificId, args.purchasedProduct.receipt);
			
			StoreReceipt sr = LitJson.JsonMapper.ToObject<StoreReceipt>(product.receipt);
			Debug.LogFormat(slug+"ProcessPurchase: storeReceipt.Payload: '{0}'", sr.Payload);
     
			
			InAppPurchaseRequest.IapStoreType iapStore = InAppPurchaseRequest.IapStoreType.MOCK;
			string receiptData = sr.Payload;
			StoreReceiptPayload payload = LitJson.JsonMapper.ToObject<StoreReceiptPayload> (sr.Payload);
#if UNITY_IOS || UNITY_IPHONE
			iapStore = InAppPurchaseRequest.IapStoreType.APPLE;
			
#elif UNITY_ANDROID
			iapStore = InAppPurchaseRequest.IapStoreType.GOOGLE_PLAY;
			GoogleIapReceiptWrapper giiw = new GoogleIapReceiptWrapper ();
			giiw.signature = payload.signature;
			giiw.iapDataBlob = payload.json;
			receiptData = LitJson.JsonMapper.ToJson(giiw);
#else
			iapStore = InAppPurchaseRequest.IapStoreType.MOCK;
#endif
			

            
			Debug.LogFormat(slug+"ProcessPurchase: receiptData: '{0}' receiptPayload: '{1}'", receiptData, payload);

			// We'll use analytics to see if our users have issues with purchasing
			Analytics.CustomEvent("purchaseAttempt", new Dictionary<string, object>{{"productID", product.definition.id}});

			string iapPrice = product.metadata.localizedPrice.ToString();
			
			Debug.LogWarningFormat("[StorePurchasingService] pricing info to server: {0} {1}", product.metadata.isoCurrencyCode, iapPrice);
			serverService.GetServerManager().ProcessInAppPurchase(iapStore, receiptData, product.metadata.isoCurrencyCode, iapPrice, (InAppPurchaseResponse iapResponse) =>
			                                                      {
				// Adjust SDK counting mechanism requires a unique transaction reference for every purchase, so we'll construct a 
				// pseudo-unique reference by combining the store and store-provided transaction ID.
				
				// If server has not already forwarded this purchase to Adjust ...
				if( iapResponse.processedTransactionIds != null && iapResponse.processedTransactionIds.Contains(sr.TransactionID) )
				{
					string adjustTransactionId = string.Format("{0}:{1}", sr.Store, sr.TransactionID);
					Debug.LogFormat("[StorePurchasingService] Adjust transaction ID: {0}", adjustTransactionId);
					var adjPurchaseEvent = new com.adjust.sdk.AdjustEvent("ADJUST_PURCHASE_EVENT_TOKEN");  
							
					// 1. Adjust "revenue" is in a unit of currency. 
					// 2. product.metadata.localizedPrice (description) and product.metadata.localizedPriceString (value) can return a float value that is *slightly* offset from the marketed 
					//    price, defaulting to the 16-decimal-place precision, e.g. "2.9900000000000002". This is a 'known Adjust issue'.
					// 3. Adjust granularity for revenue is supposed to round to several places, but in my tests it appears not to do this rounding.
					// 4. Adjust defines a 2-place (i.e. cents) precision for "revenue" values. We therefore will use a double to specify a 2-pleace accurate value
					// 5. It is also *possible* that the SDK is defaulting to a US-locale and converting the isoCurrencyCode 
					adjPurchaseEvent.setRevenue(System.Convert.ToDouble(product.metadata.localizedPrice), product.metadata.isoCurrencyCode);

					adjPurchaseEvent.setTransactionId(adjustTransactionId);														
					com.adjust.sdk.Adjust.trackEvent(adjPurchaseEvent);
				}
				else
				{
					Debug.LogFormat("[StorePurchasingService] Server reports transaction {0} already was processed; will not report to Adjust", sr.TransactionID);
				}
				
				playerService.AddInventoryItemsToPlayerInventory(iapResponse.inventoryItemsGranted);
				playerService.AddCardsToPlayerInventory(iapResponse.cardsAwarded);
				playerModelUpdatedSignal.Dispatch ();

				ConfirmPendingPurchase(product);

				if(successCallback != null)
				{
					successCallback(iapResponse);
				}
				
			}, OnServerResponseFail);

			return PurchaseProcessingResult.Pending;
		}
	
		public void OnServerResponseFail(string err, jalvabex.prirovex.monocle.server.Requests.ErrorResponse errorResp)
		{
			Debug.LogErrorFormat(slug+"OnServerResponseFail: {0} -- {1}", err, errorResp.message);
		}
		
		public void ConfirmPendingPurchase(Product product) 
		{
			Analytics.CustomEvent("purchaseSuccess", new Dictionary<string, object>{{"productID", product.definition.id}});
			Debug.LogFormat(slug+"ConfirmPendingPurchase: {0}", product.definition.id);
			m_StoreController.ConfirmPendingPurchase(product);
		}
			
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			Debug.LogFormat(slug+"OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",product.definition.storeSpecificId, failureReason);

			if(failureCallback != null)
			{
				failureCallback(product, failureReason);
			}
		}


	}
}
