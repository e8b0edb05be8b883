// Stand-in for the banner and interstitial ad service: no ad network and no ad content; what is shown is printed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		string unit;
		public BannerView(string adUnitId, AdSize size, AdPosition position) { unit = adUnitId; }
		public void LoadAd(AdRequest request) { Host.Record("banner shown " + unit); }
		public void Destroy() { Host.Record("banner gone " + unit); }
	}

	public class InterstitialAd
	{
		// A test may leave the interstitials unfilled, as with no network: they then fail to load.
		public static bool fill = true;
		string unit;
		bool loaded;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdFailedToLoad;
		public InterstitialAd(string adUnitId) { unit = adUnitId; }
		public void LoadAd(AdRequest request)
		{
			loaded = fill;
			if (!fill && AdFailedToLoad != null) AdFailedToLoad(this, EventArgs.Empty);
		}
		public bool IsLoaded() { return loaded; }
		public void Destroy() { Host.Record("interstitial gone " + unit); }
		// Shown, then closed at once, as by a person closing it.
		public void Show()
		{
			Host.Record("interstitial shown " + unit);
			if (AdClosed != null) AdClosed(this, EventArgs.Empty);
		}
	}
}
