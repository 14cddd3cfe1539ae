// Stand-in for Google Play services AdMob (Android.Gms.Ads, Android.Gms.Ads.Reward): only the
// members the engine calls. No network and no real ads: it prints what the device would show.
// Threads: every load completes synchronously inside LoadAd, on the caller's (the game's) thread,
// so the listener's callbacks reach game code without racing the MonoGame loop; IsLoading is true
// only during LoadAd. Android.Gms.Ads.Identifier is only named in usings.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Ads.Reward;
using Android.Views;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        private static IRewardedVideoAd rewardedVideoAd;

        internal static string AppId { get; private set; }

        public static void Initialize(Context context, string applicationCode)
        {
            AppId = applicationCode;
            Console.WriteLine("[AdMob] initialized, app id " + applicationCode);
        }

        // One rewarded video ad per app, as on Android.
        public static IRewardedVideoAd GetRewardedVideoAdInstance(Context context) => rewardedVideoAd ??= new RewardedVideoAd();
    }

    public sealed class AdRequest
    {
        private readonly string[] testDevices;

        private AdRequest(string[] testDevices) => this.testDevices = testDevices;

        public override string ToString() => testDevices.Length == 0 ? "" : " (test devices: " + string.Join(", ", testDevices) + ")";

        public sealed class Builder
        {
            private readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() => new AdRequest(testDevices.ToArray());
        }
    }

    public sealed class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
        public override string ToString() => "BANNER 320x50";
    }

    public class AdView : View
    {
        private bool loaded;

        public AdView(Context context) : base(context) { }
        public string AdUnitId { get; set; }
        public AdSize AdSize { get; set; }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Console.WriteLine("[AdMob] banner " + AdSize + " loaded, unit " + AdUnitId + request);
            PrintVisibility();
        }

        // A loaded banner prints when it is shown or hidden.
        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                bool changed = value != base.Visibility;
                base.Visibility = value;
                if (loaded && changed)
                {
                    PrintVisibility();
                }
            }
        }

        private void PrintVisibility()
        {
            Console.WriteLine("[AdMob] banner " + (Visibility == ViewStates.Visible ? "shown" : "hidden") + ", unit " + AdUnitId);
        }
    }

    public class InterstitialAd
    {
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public bool IsLoaded { get; private set; }
        public bool IsLoading { get; private set; }

        public void LoadAd(AdRequest request)
        {
            IsLoading = true;
            Console.WriteLine("[AdMob] interstitial loaded, unit " + AdUnitId + request);
            (IsLoaded, IsLoading) = (true, false);
        }

        // Shows the loaded ad; it is used up, so the next Show needs a new load.
        public void Show()
        {
            Console.WriteLine("[AdMob] interstitial " + (IsLoaded ? "shown full screen" : "not loaded") + ", unit " + AdUnitId);
            IsLoaded = false;
        }
    }
}

namespace Android.Gms.Ads.Reward
{
    public interface IRewardedVideoAd
    {
        IRewardedVideoAdListener RewardedVideoAdListener { get; set; }
        bool IsLoaded { get; }
        void LoadAd(string adUnitId, AdRequest request);
        void Show();
    }

    public interface IRewardedVideoAdListener : Android.Runtime.IJavaObject
    {
        void OnRewardedVideoAdLoaded();
        void OnRewardedVideoAdOpened();
        void OnRewardedVideoStarted();
        void OnRewarded(IRewardItem reward);
        void OnRewardedVideoAdClosed();
    }

    public interface IRewardItem
    {
        string Type { get; }
        int Amount { get; }
    }

    internal sealed class RewardItem : IRewardItem
    {
        public string Type => "coins";
        public int Amount => 1;
    }

    internal sealed class RewardedVideoAd : IRewardedVideoAd
    {
        private string unitId;

        public IRewardedVideoAdListener RewardedVideoAdListener { get; set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(string adUnitId, AdRequest request)
        {
            (unitId, IsLoaded) = (adUnitId, true);
            Console.WriteLine("[AdMob] rewarded video loaded, unit " + adUnitId + request);
            RewardedVideoAdListener?.OnRewardedVideoAdLoaded();
        }

        // Plays the video to its end and pays the reward; after it a new load is needed.
        public void Show()
        {
            if (!IsLoaded)
            {
                Console.WriteLine("[AdMob] rewarded video not loaded");
                return;
            }
            IsLoaded = false;
            IRewardedVideoAdListener listener = RewardedVideoAdListener;
            Console.WriteLine("[AdMob] rewarded video playing, unit " + unitId);
            listener?.OnRewardedVideoAdOpened();
            listener?.OnRewardedVideoStarted();
            listener?.OnRewarded(new RewardItem());
            Console.WriteLine("[AdMob] rewarded video closed");
            listener?.OnRewardedVideoAdClosed();
        }
    }
}

namespace Android.Gms.Ads.Identifier
{
    public static class AdvertisingIdClient { }
}
