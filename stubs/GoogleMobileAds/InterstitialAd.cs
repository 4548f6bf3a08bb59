// Stand-in for the mobile ads plugin: an interstitial with no ad network; it loads at once, and when shown it opens and is closed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		bool loaded, destroyed;

		public InterstitialAd(string adUnitId) { }

		public void LoadAd(AdRequest request)
		{
			Debug.Log("Ads: interstitial load");
			loaded = true;
			Raise(AdLoaded);
		}

		public bool IsLoaded() { return loaded && !destroyed; }

		public void Show()
		{
			Debug.Log("Ads: interstitial show");
			loaded = false;
			Raise(AdOpened);
			Raise(AdClosed);
		}

		public void Destroy()
		{
			Debug.Log("Ads: interstitial destroy");
			destroyed = true;
		}

		// The handler is passed as a copy, so handlers that destroy or replace this ad are safe.
		void Raise(EventHandler<EventArgs> handler)
		{
			if (handler != null && !destroyed) handler(this, EventArgs.Empty);
		}
	}
}
