using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Single shared AdMob banner and interstitial for the whole game. Owners of the all-inclusive
/// purchase get no banner.
/// </summary>
public static class GoogleAdsHandler
{

	// Banner
	public static BannerView bannerViewTop = null;
	
	// Interstitial
	public static InterstitialAd interstitialAd = null;

	
	// AdMob banner unit
	private static string adUnitIdAdMobBanner = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
	
	// AdMob call
	public static void Init(bool showAdsFromStart)
	{ 
		// Remove ad
		if(GameGlobals.isAllInclusiveIAPowned)
		{
			return;
		}
        
        // Init AdMob
        if(bannerViewTop == null)
        {
			// The banner is created once. Later calls only show or hide it through ShowAds and
			// HideAds.
			bannerViewTop = new BannerView(adUnitIdAdMobBanner, AdSize.SmartBanner, AdPosition.Top);
			
			AdRequest.Builder adBuilder = new AdRequest.Builder();
		
			// Create ad request.
			AdRequest request = adBuilder.Build();
			
	        bannerViewTop.LoadAd(request);
			
			// Show or hide ads from start
			if(showAdsFromStart)
			{
				bannerViewTop.Show();
			}
			else
			{
				bannerViewTop.Hide();
			}
		} 
	}
	
	public static void InitInterstitialAd()
	{
		if(interstitialAd == null)
		{
			// Create and load an interstitial at the point where you plan to use it.
			interstitialAd = new InterstitialAd("YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID");
	        
			
			InterstitialAdRequestNewAd();
			
			Utils.DebugLog("AdMob init done!");
		}
	}
	
	public static void InterstitialAdRequestNewAd()
	{
		// Create ad request.
		if(interstitialAd != null)
		{
			AdRequest.Builder adBuilder = new AdRequest.Builder();
			
			// Create ad request.
			AdRequest request = adBuilder.TagForChildDirectedTreatment(true).Build();
            
			// Load the interstitial with the request.
			interstitialAd.LoadAd(request);
        }
		
		Utils.DebugLog("AdMob InterstitialAdRequestNewAd");
	}
	
	public static void HideAds()
	{
		if(bannerViewTop != null)
		{
			bannerViewTop.Hide();
		}
	}
	
	public static void ShowAds()
	{
		// Remove ad
		if(GameGlobals.isAllInclusiveIAPowned == true)
		{
			return;
		}
		
		if(bannerViewTop != null)
		{
			bannerViewTop.Show();
		}
		else
		{
			Init(true);
		}
	}
	
	public static void ShowInterstitialAd()
	{
		if(interstitialAd != null)
		{
			// Showing is skipped when no ad has loaded yet, so calling this early does nothing.
			if(interstitialAd.IsLoaded())
			{
				interstitialAd.Show();
			}
		}
	}
}
