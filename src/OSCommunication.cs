/*
 * Links game code to platform code through static events: platform-side handlers subscribe, and
 * the Fire methods raise the matching event with a null sender and null arguments only when a
 * handler is attached, so calls with no handlers do nothing.
 */
using UnityEngine;

public static class OSCommunication 
{
	
	public static event System.EventHandler ShowAds;
	public static event System.EventHandler HideAds;
	public static event System.EventHandler ShowReview;
	public static event System.EventHandler RequestFullScreenAd;
	public static event System.EventHandler ShowFullScreenAd;
	public static event System.EventHandler IAPRequestOwned;
	public static event System.EventHandler IAPRequestBuy;
	public static event System.EventHandler RequestReview;
	public static event System.EventHandler ScheduleNotification;

	public static void FireIAPRequestOwned()
	{
		
		
	}
	public static void FireIAPRequestBuy()
	{

	}
	public static void FireShowAds()
	{
		// Banner ads are suppressed entirely once the all-inclusive purchase is owned.
		if(ShowAds!=null && !GameGlobals.isAllInclusiveIAPowned)
		{
			ShowAds(null,null);
		}
	}
	public static void FireHideAds()
	{
		if(HideAds!=null)
		{
			HideAds(null,null);
		}

		
	}
	
	public static void FireShowReview()
	{
		if(ShowReview!=null)
		{
			ShowReview(null,null);
		}
		
		
	}
	public static void FireRequestFullScreenAd()
	{
		if(RequestFullScreenAd!=null)
		{
			RequestFullScreenAd(null,null);
		}
		
		
	}
	public static void FireShowFullScreenAd()
	{
		if(ShowFullScreenAd!=null)
		{
			// Both flags are cleared only when a handler exists, just before the event is raised;
			// FullScreenAdAvailable sets availability back to true.
			GameGlobals.isFullScreenAdAvailable=false;
			GameGlobals.isFullScreenViewed=false;
			ShowFullScreenAd(null,null);
		}
	
	}
	public static void FullScreenAdAvailable()
	{
		GameGlobals.isFullScreenAdAvailable=true;


	}

	public static void FireRequestReview()
	{
		if(RequestReview!=null)
		{	
			RequestReview(null,null);
		}
		
		
	}
	public static void FireScheduleNotifications()
	{
		if(ScheduleNotification!=null)
		{	
			ScheduleNotification(null,null);
		}
		
		
	}



}
