// Stands in for the mobile ads SDK (GoogleMobileAds.Api): a banner that keeps whether it is shown and an interstitial
// that counts as loaded after LoadAd and, when shown, closes as a player closing it would. No ad is fetched.
using System;
using UnityEngine;
#pragma warning disable 67 // events the game subscribes to that this stand-in never raises

namespace GoogleMobileAds.Api {
	public sealed class AdSize {
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition { Top }

	public class AdRequest {
		public readonly bool childDirected;

		AdRequest(bool childDirected) { this.childDirected = childDirected; }

		public class Builder {
			bool childDirected;

			public Builder TagForChildDirectedTreatment(bool tag) { childDirected = tag; return this; }
			public AdRequest Build() { return new AdRequest(childDirected); }
		}
	}

	public class BannerView {
		public readonly string adUnitId;
		public readonly AdPosition position;
		public bool isLoaded, isShown;

		public BannerView(string adUnitId, AdSize size, AdPosition position) {
			this.adUnitId = adUnitId;
			this.position = position;
		}

		public void LoadAd(AdRequest request) { isLoaded = true; Debug.Log("Ads: banner " + adUnitId + " loaded"); }
		public void Show() { isShown = true; Debug.Log("Ads: banner shown at " + position); }
		public void Hide() { isShown = false; Debug.Log("Ads: banner hidden"); }
	}

	public class InterstitialAd {
		public readonly string adUnitId;
		bool loaded;

		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		public void LoadAd(AdRequest request) { loaded = true; Debug.Log("Ads: interstitial " + adUnitId + " loaded"); }
		public bool IsLoaded() { return loaded; }

		public void Show() {
			if (!loaded) { Debug.Log("Ads: interstitial not loaded, nothing shown"); return; }
			loaded = false;
			Debug.Log("Ads: interstitial shown and closed");
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}
	}
}
