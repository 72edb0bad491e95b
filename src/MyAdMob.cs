/*
 * Manages a single rewarded video through the Google Mobile Ads plugin and passes the reward on to
 * the GameLevel given to Init. Init must run first: it initializes the SDK, subscribes the event
 * handlers and requests the first ad. Later requests go through RequestVideo, which is throttled
 * by m_loading and m_delay. Both a successful load and a failed load clear m_loading and set a
 * cool-down of 300 calls.
 */
using System;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public static class MyAdMob
{
	private const string APP_ID = "ca-app-pub-0000000000000000~0000000000";
	private const string ADUNIT_ID = "ca-app-pub-0000000000000000/0000000000";
	private static RewardBasedVideoAd m_rewardBasedVideo = null;
	private static GameLevel m_gameLevel;
	private static bool m_loading;
	private static int m_delay;

	public static void Init(GameLevel gameLevel)
	{
		m_gameLevel = gameLevel;
		m_loading = false;

		String appId = APP_ID;
		MobileAds.Initialize(appId);

		m_rewardBasedVideo = RewardBasedVideoAd.Instance;
		m_rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
		m_rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
		m_rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
		m_rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
		m_rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
		m_rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
		m_rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

		// This first request bypasses RequestVideo, so m_loading stays false while it is in
		// flight.
		RequestRewardBasedVideo();
	}

	public static bool IsVideoLoaded()
	{
		return m_rewardBasedVideo.IsLoaded();
	}

	public static void ShowVideo()
	{
		if (IsVideoLoaded()) {
			m_rewardBasedVideo.Show();
			if (MyGameDataAnalysis._Instance != null) {
				MyGameDataAnalysis._Instance.ReportEvent("AdMob RewardVideo Show");
			}
		} else {
			RequestVideo();
		}
	}

	public static void RequestVideo()
	{
		// While a load is pending, every call returns at once. While m_delay is positive, each
		// call only decrements it. For example, with m_delay at 2, two calls return early and the
		// third sends the request.
		if (m_loading) {
			return;
		}
		if (m_delay > 0) {
			m_delay--;
			return;
		}
		m_loading = true;

		RequestRewardBasedVideo();
	}

	private static void RequestRewardBasedVideo()
	{
		string adUnitId = ADUNIT_ID;
		AdRequest request = new AdRequest.Builder().Build();
		m_rewardBasedVideo.LoadAd(request, adUnitId);
	}

	public static void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
		m_loading = false;
		m_delay = 300;
	}

	public static void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		m_loading = false;
		m_delay = 300;
	}

	public static void HandleRewardBasedVideoOpened(object sender, EventArgs args)
	{
	}

	public static void HandleRewardBasedVideoStarted(object sender, EventArgs args)
	{
	}

	public static void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
	}

	public static void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		// The reward is forwarded only when Init was given a non-null GameLevel.
		if (m_gameLevel != null) {
			m_gameLevel.OnVideoRewarded();
		}
	}

	public static void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
	{
	}
}
