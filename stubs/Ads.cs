// Stand-ins for the ad services: Google Mobile Ads behind the maker's GoogleMobileAdsDemoScript (a banner
// shown or hidden; interstitial and rewarded ads loaded on request and shown once) and the maker's
// cross-promotion banner rotation.
using System;

public static class GoogleMobileAdsDemoScript
{
	public static Action OnRewardComplete;
	public static bool isBannerShown;
	public static bool isInterstitialLoaded;
	public static bool isRewardLoaded;
	public static int interstitialsShown;

	public static void AD_RequestInterstitial() => isInterstitialLoaded = true;

	public static void AD_RequestRewardBasedVideo() => isRewardLoaded = true;

	public static void AD_ShowBanner(bool isShow) => isBannerShown = isShow;

	public static bool AD_IsRewardBasedLoaded() => isRewardLoaded;

	public static void AD_ShowInterstitial()
	{
		if (isInterstitialLoaded)
		{
			isInterstitialLoaded = false;
			interstitialsShown++;
		}
	}

	public static void AD_ShowRewardBasedVideo()
	{
		if (isRewardLoaded)
		{
			isRewardLoaded = false;
			OnRewardComplete?.Invoke();
		}
	}
}

namespace Lorvoro
{
	public class BannerManager
	{
		public static BannerManager Instance = new BannerManager();
		public int current;

		public void Init() => current = 0;

		public void GetNextBanner() => current = (current + 1) % 3;
	}
}
