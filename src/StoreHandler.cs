/*
 * Sells one non-consumable store product through Unity IAP and runs a watch-ad button that pays
 * out coins. Awake starts purchasing setup only while the static controller is unset, so later
 * scene loads reuse the first connection; OnInitialized stores the references, refreshes the price
 * label and reveals the buy button. Update polls the global ad flags and the Google interstitial
 * each frame to reveal the ad button. Ad callbacks from both providers, and the full-screen viewed
 * flag, all end in RewardUser, which adds coins to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class StoreHandler : MonoBehaviour, IStoreListener
{
	[Header("Labels")]
	public UILabel uiLabelIAPPrice;
	public UILabel uiLabelDebug;

	[Header("Buttons")]
	public UIButton uiButtonIAP;
	public UIButton uiButtonViewAd;

	[Header("Garage Ads")]
	public UIWidget uiWidgetViewAd;

	[Header("Audio")]
	public AudioSource audioSourceCashReward;

	private const string kProductIDAllInclusive = "all_inclusive";

	private int viewedAds;

	/// <summary>
	/// Static so the purchasing connection outlives this component and scene reloads; both fields
	/// stay null until OnInitialized runs.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	void Awake()
	{
		// If we haven't set up the Unity Purchasing reference
		if (m_StoreController == null)
		{
			// Begin to configure our connection to Purchasing
			InitializePurchasing();
		}
	}

	/// <summary>
	/// The event subscriptions below need GoogleAdsHandler.interstitialAd to be non-null once the
	/// init call returns.
	/// </summary>
	private void Start()
	{
		// Initialize an InterstitialAd.
		GoogleAdsHandler.InitInterstitialAd();
		// Called when the ad is closed.
		GoogleAdsHandler.interstitialAd.OnAdClosed += HandleAdClosed;
		// Called when the ad makes the user leave the application.
		GoogleAdsHandler.interstitialAd.OnAdLeavingApplication += HandleAdLeftApplication;
		// Tapdaq callbacks
		Tapdaq.hasInterstitialsAvailableForOrientation += Tapdaq_hasInterstitialsAvailableForOrientation;
		Tapdaq.didCloseInterstitial += Tapdaq_didCloseInterstitial;
		Tapdaq.didClickInterstitial += Tapdaq_didClickInterstitial;
		Tapdaq.didFailToLoadInterstitial += Tapdaq_didFailToLoadInterstitial;
	}

	// The ad events outlive this scene, so a handler left behind would reward each later ad again.
	void OnDestroy()
	{
		if(GoogleAdsHandler.interstitialAd != null) GoogleAdsHandler.interstitialAd.OnAdClosed -= HandleAdClosed;
		Tapdaq.didCloseInterstitial -= Tapdaq_didCloseInterstitial;
		Tapdaq.didClickInterstitial -= Tapdaq_didClickInterstitial;
	}

	void Update()
	{
		// Update only ever turns the button on; it is hidden again in OnViewFullScreenAdClicked.
		if(GameGlobals.isTapDAQAdAvailable && !uiButtonViewAd.gameObject.activeInHierarchy)
		{
			uiButtonViewAd.gameObject.SetActive(true);
		}

		// Runs every frame, so interstitialAd must stay non-null for the life of this component.
		if(GoogleAdsHandler.interstitialAd.IsLoaded() && !uiButtonViewAd.gameObject.activeInHierarchy)
		{
			uiButtonViewAd.gameObject.SetActive(true);
		}

		if(GameGlobals.isFullScreenAdAvailable)
		{
			uiButtonViewAd.gameObject.SetActive(true);
		}

		// The flag is cleared before rewarding, so each time it is set pays out exactly once, and
		// the next full-screen ad is then requested.
		if(GameGlobals.isFullScreenViewed)
		{
			// reset flag
			GameGlobals.isFullScreenViewed = false;

			RewardUser();
			OSCommunication.FireRequestFullScreenAd();
		}
	}

	void UpdatePurchaseInfo()
	{
		// The debug label is appended to, never reset, so it grows with each refresh.
		uiLabelDebug.text += " len=" + m_StoreController.products.all.Length + " ";

		for(int i = 0; i < m_StoreController.products.all.Length; i++)
		{
			Utils.DebugLog("Found products: " + m_StoreController.products.all[i].definition.id);
			Utils.DebugLog("product owned: " + m_StoreController.products.all[i].receipt);
			Utils.DebugLog("product availableToPurchase: " + m_StoreController.products.all[i].availableToPurchase);
			Utils.DebugLog("product localizedPrice: " + m_StoreController.products.all[i].metadata.localizedPrice);
			Utils.DebugLog("product localizedPriceString: " + m_StoreController.products.all[i].metadata.localizedPriceString);

			// A non-null receipt is taken to mean the product is owned; otherwise the store's
			// localized price string is shown.
			if(m_StoreController.products.all[i].definition.id == kProductIDAllInclusive)
			{
				if(m_StoreController.products.all[i].receipt != null)
				{
					uiLabelIAPPrice.text = "OWNED";
					GameGlobals.isAllInclusiveIAPowned = true;
				}
				else
				{
					uiLabelIAPPrice.text = m_StoreController.products.all[i].metadata.localizedPriceString;
				}
			}

			uiLabelDebug.text += m_StoreController.products.all[i].definition.id + " " + m_StoreController.products.all[i].receipt + " " + m_StoreController.products.all[i].metadata.localizedPriceString;
		}
	}

	/// <summary>
	/// Needs m_StoreController set; the buy button stays hidden until OnInitialized, which keeps
	/// this from running on a null controller.
	/// </summary>
	public void OnBuy()
	{
		m_StoreController.InitiatePurchase(kProductIDAllInclusive);
	}

	public void InitializePurchasing() 
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}

		// Hidden here and re-enabled only by OnInitialized, while OnInitializeFailed keeps it
		// hidden.
		uiButtonIAP.gameObject.SetActive(false);


		// Create a builder, first passing in a suite of Unity provided stores.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Add our purchasable product and indicate its type.
		builder.AddProduct(kProductIDAllInclusive, ProductType.NonConsumable, new IDs{ { kProductIDAllInclusive, "GooglePlay"}, {"TrafficRace3D2_AllInclusive", "WinRT"}});

		Utils.DebugLog("UnityPurchasing.Initialize");
		uiLabelDebug.text += "Initialize";
		// Initialization is asynchronous; the outcome arrives later through OnInitialized or
		// OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}
	
	private bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	//  
	// --- IStoreListener
	//

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		Utils.DebugLog("OnInitialized: PASS");
		uiLabelDebug.text += " Done ";

		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;
		
		// Called after the references are stored because UpdatePurchaseInfo reads
		// m_StoreController.
		UpdatePurchaseInfo();

		uiButtonIAP.gameObject.SetActive(true);
	}

	
	
	public void OnInitializeFailed(InitializationFailureReason error)
	{  
		Utils.DebugLog("OnInitializeFailed InitializationFailureReason:" + error);
		uiLabelDebug.text += " OnInitializeFailed InitializationFailureReason: " + error + " ";

		uiButtonIAP.gameObject.SetActive(false);
	}

	
	/// <summary>
	/// Marks the all-inclusive product owned without checking which product was bought, since it is
	/// the only one configured; returning Complete tells the store the purchase has been handled.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		Utils.DebugLog ("PurchaseProcessingResult : " + args.purchasedProduct.receipt);
		GameGlobals.isAllInclusiveIAPowned = true;
		UpdatePurchaseInfo();
		return PurchaseProcessingResult.Complete;
	}
	
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Utils.DebugLog(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

		uiLabelDebug.text += " OnPurchaseFailed: FAIL. ";
	}

	/// <summary>
	/// GetInt returns 0 for a missing key, so the first reward gives 20 coins; a balance of 35
	/// becomes 55.
	/// </summary>
	private void RewardUser()
	{
		int coins = PlayerPrefs.GetInt("coins");
		
		PlayerPrefs.SetInt("coins", coins + 20);

		audioSourceCashReward.Play();
	}

	public void OnViewFullScreenAdClicked()
	{
		// Tapdaq is preferred over Google; clearing its flag stops Update from reshowing the
		// button until the next availability callback.
		OSCommunication.FireShowFullScreenAd();

		if(GameGlobals.isTapDAQAdAvailable)
		{
			Tapdaq.ShowInterstitial();
			GameGlobals.isTapDAQAdAvailable = false;
		}
		else if(GoogleAdsHandler.interstitialAd.IsLoaded())
		{
			GoogleAdsHandler.ShowInterstitialAd();
		}

		uiWidgetViewAd.gameObject.SetActive(false);
		uiButtonViewAd.gameObject.SetActive(false);

		viewedAds++;
	}

	private void HandleAdClicked()
	{
		// Callbacks arriving within the first second after the level loads give no reward.
		if(Time.timeSinceLevelLoad < 1.0f) return;

		RewardUser();
	}

	public void HandleAdClosed(object sender, System.EventArgs args)
	{
		GoogleAdsHandler.InterstitialAdRequestNewAd();
		
		Utils.DebugLog("Admob fullscreen HandleAdClosed event received");
		
		HandleAdClicked();
		
		GoogleAdsHandler.InterstitialAdRequestNewAd();
	}

	public void HandleAdLeftApplication(object sender, System.EventArgs args)
	{
	}
	
	void Tapdaq_hasInterstitialsAvailableForOrientation(string orientation)
	{
		Utils.DebugLog("Tapdaq_hasInterstitialsAvailableForOrientation");
		
		// Read by Update to show the ad button and by OnViewFullScreenAdClicked to pick Tapdaq.
		GameGlobals.isTapDAQAdAvailable = true;
	}
	
	void Tapdaq_didFailToLoadInterstitial()
	{
		Utils.DebugLogError("Tapdaq_didFailToLoadInterstitial");
	}
	
	void Tapdaq_didClickInterstitial()
	{
		HandleAdClicked();
	}
	
	/// <summary>
	/// Closing a Tapdaq interstitial pays out through the same path as a click.
	/// </summary>
	void Tapdaq_didCloseInterstitial()
	{
		HandleAdClicked();
	}
}
