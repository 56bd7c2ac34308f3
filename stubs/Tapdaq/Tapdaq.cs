// Stands in for the Tapdaq ads SDK: its interstitial events and ShowInterstitial. No ad network is reached, so no
// interstitial ever becomes available; a shown one closes as a player closing it would.
using System;
using UnityEngine;
#pragma warning disable 67 // events the game subscribes to that this stand-in never raises

public static class Tapdaq {
	public static event Action<string> hasInterstitialsAvailableForOrientation;
	public static event Action didCloseInterstitial;
	public static event Action didClickInterstitial;
	public static event Action didFailToLoadInterstitial;

	public static void ShowInterstitial() {
		Debug.Log("Tapdaq: interstitial shown and closed");
		if (didCloseInterstitial != null) didCloseInterstitial();
	}
}
