using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class AdsController {
	private static BannerView bannerView;
	private static InterstitialAd interstitial;
	
	private static void PrepareInterstitial() {
		#if UNITY_ANDROID
		string adUnitId = "YOUR_ANDROID_INTERSTITIAL_AD_UNIT_ID";
		#elif UNITY_IPHONE
		string adUnitId = "INSERT_IOS_INTERSTITIAL_AD_UNIT_ID_HERE";
		#else
		string adUnitId = "unexpected_platform";
		#endif
		
		interstitial = new InterstitialAd(adUnitId);
		
		// Called when an ad request has successfully loaded.
		interstitial.AdLoaded += HandleInterstitialLoaded;
		// Called when an ad request failed to load.
		interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
		// Called when an ad is shown.
		interstitial.AdOpened += HandleInterstitialOpened;
		// Called when the ad is closed.
		interstitial.AdClosed += HandleInterstitialClosed;
		
		AdRequest request = createAdRequest();
		interstitial.LoadAd(request);
	}
	
	private static void PrepareBanner() {
		string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
		#if UNITY_ANDROID
		bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);
		#elif UNITY_IPHONE
		bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);
		#else
		bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);
		#endif
		
		// Called when an ad request has successfully loaded.
		bannerView.AdLoaded += HandleAdLoaded;
		// Called when the ad is closed.
		bannerView.AdClosed += HandleAdClosed;
		// Called when an ad is shown.
		bannerView.AdOpened += HandleAdOpened;

		AdRequest request = createAdRequest();
		bannerView.LoadAd(request);
	}

	public static void PrepareAllAds()
	{
		DestroyAds();

		PrepareBanner();
		PrepareInterstitial();
	}
	
	public static void ShowInterstitialAd()
	{
		if (!Account.IsAdsEnabled)
			return;

		if (interstitial != null && interstitial.IsLoaded())
		{
			interstitial.Show();
		}
		else
		{
			ShowBannerAd();
		}
	}
	
	public static void ShowBannerAd()
	{
		if (!Account.IsAdsEnabled)
			return;

		if (bannerView == null)
		{
			PrepareAllAds();
		}
		else
		{
			bannerView.Show();
			MonoBehaviour mb = GameObject.FindWithTag("GameController").GetComponent<MonoBehaviour>();
			mb.StartCoroutine(Actions.DelayCall(() => PrepareAllAds(), 10));
		}
	}
	
	private static AdRequest createAdRequest() {
		return new AdRequest.Builder()
			.AddTestDevice(AdRequest.TestDeviceSimulator)
			.AddTestDevice("YOUR_TEST_DEVICE_ID")
				.Build();
	}
	
	public static void HandleInterstitialLoaded(object sender, EventArgs args)
	{}

	public static void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args) 
	{ }

	private static void HandleInterstitialClosed(object sender, EventArgs e) {
		PrepareAllAds();
	}

	private static void HandleInterstitialOpened(object sender, EventArgs e) {
	}
	
	private static void HandleAdLoaded(object sender, EventArgs e)
	{
		bannerView.Hide();
	}
	
	private static void HandleAdOpened(object sender, EventArgs e)
	{
	}
	
	private static void HandleAdClosed(object sender, EventArgs e)
	{
	}

	private static void DestroyAds()
	{
		if (bannerView != null)
		{
			bannerView.Hide();
			bannerView.Destroy();
			bannerView = null;
		}

		if (interstitial != null)
		{
			interstitial.Destroy();
			interstitial = null;
		}
	}
}
