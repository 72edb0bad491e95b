// Stand-in for the Google Mobile Ads SDK's rewarded video: a load always succeeds at once, and
// showing a loaded video raises opening, started, rewarded and closed, one after another.
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Unlike the SDK's Reward, this one carries no reward type or amount.
    /// </summary>
    public class Reward : EventArgs
    {
    }

    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd s_instance = new RewardBasedVideoAd();

        private bool m_loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
#pragma warning disable 0067 // a load never fails here and the video never leaves the app
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore 0067
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Both arguments are ignored here, whereas the SDK uses the ad unit id and the request to
        /// fetch an ad.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            m_loaded = true;
            Raise(OnAdLoaded, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return m_loaded;
        }

        public void Show()
        {
            if (!m_loaded)
            {
                return;
            }
            m_loaded = false;
            Raise(OnAdOpening, EventArgs.Empty);
            Raise(OnAdStarted, EventArgs.Empty);
            Raise(OnAdRewarded, new Reward());
            Raise(OnAdClosed, EventArgs.Empty);
        }

        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
