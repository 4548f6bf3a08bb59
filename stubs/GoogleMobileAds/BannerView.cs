// Stand-in for the mobile ads plugin: a banner with no ad network; it loads at once and logs what it is asked to do.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class BannerView
	{
		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosed;

		bool destroyed;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

		public void LoadAd(AdRequest request)
		{
			Debug.Log("Ads: banner load");
			Raise(AdLoaded);
		}

		public void Show()
		{
			Debug.Log("Ads: banner show");
			Raise(AdOpened);
			Raise(AdClosed);
		}

		public void Hide() { Debug.Log("Ads: banner hide"); }

		public void Destroy()
		{
			Debug.Log("Ads: banner destroy");
			destroyed = true;
		}

		// The handler is passed as a copy, so handlers that destroy or replace this banner are safe.
		void Raise(EventHandler<EventArgs> handler)
		{
			if (handler != null && !destroyed) handler(this, EventArgs.Empty);
		}
	}
}
