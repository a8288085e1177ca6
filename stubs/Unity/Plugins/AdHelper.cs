// Stand-in for the game's AdHelper over Google Mobile Ads (not the real ad services): the rewarded video is loaded and completes when shown; interstitial and native ads only record and print.
using UnityEngine;

public class AdHelper {
	static AdHelper _instance;

	public static AdHelper instance {
		get {
			if (_instance == null) {
				_instance = new AdHelper ();
			}
			return _instance;
		}
	}

	public RewardBasedVideoAd rewardBasedVideo = new RewardBasedVideoAd ();
	public bool isShowing;
	public bool adFailed;

	public int rewardVideosShown;
	public int interstitialsShown;
	public bool nativeAdShowing;
	public int nativeAdsShown;

	public void ShowRewardVideo () {
		rewardVideosShown++;
		Engine.Output ("Ad: rewarded video played to the end");
		adFailed = false;
		isShowing = true;
	}

	public void ShowInterstitial () {
		interstitialsShown++;
		Engine.Output ("Ad: interstitial shown");
	}

	public void ShowNativeAd () {
		nativeAdsShown++;
		nativeAdShowing = true;
		Engine.Output ("Ad: native ad shown");
	}

	public void HideNativeAd () {
		nativeAdShowing = false;
		Engine.Output ("Ad: native ad hidden");
	}

	public class RewardBasedVideoAd {
		public bool IsLoaded () {
			return true;
		}
	}
}
