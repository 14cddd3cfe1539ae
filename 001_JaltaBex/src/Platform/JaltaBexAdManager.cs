/*
 * Shows AdMob banner, interstitial and rewarded video ads over the game through one lazily created
 * shared instance. initAdmobAd must run first. It picks the ad unit ids, initializes the ads SDK,
 * and wraps the game view in a FrameLayout whose bottom-centred LinearLayout later holds the
 * banner. Each ad is created on first demand. showInterstitial and showRewardVideoAds start a load
 * when nothing is ready, and they only show the ad on a later call once loading has finished.
 * Every request adds the test devices when isTestAd is set.
 */
using System;

using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Reward;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Widget;
using Android.Views;

using Android.Gms.Ads.Identifier;
using Android.Runtime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex.Platform {
    public class JaltaBexAdManager {

        /// <summary>
        /// Filled on the first getInstance call. The public constructor can still make separate
        /// instances that do not share this one's state.
        /// </summary>
        public static JaltaBexAdManager instance = null;

        private FrameLayout frameLayout;
        private LinearLayout linearLayout;
        private AdView adView;
        private InterstitialAd intersitialAd;
        private IRewardedVideoAd rewardedAd;

        private JaltaBexRewardedAdListener rewardAdListener;

        /// <summary>
        /// These default ids stay in use when initAdmobAd is called with isTest true, because the
        /// passed ids are only copied in the non-test branch.
        /// </summary>
        private string admobAppId = "ca-app-pub-3940256099942544~3347511713";
        private string admobBannerId = "ca-app-pub-3940256099942544/6300978111";
        private string admobinterstitialId = "ca-app-pub-3940256099942544/1033173712";
        private string admobRewardId = "ca-app-pub-3940256099942544/5224354917";
        public bool isTestAd = false;
        /// <summary>
        /// Added to every request as a test device when isTestAd is true. A non-null testDeviceId
        /// argument to initAdmobAd replaces it.
        /// </summary>
        private string TEST_DEVICE_ID = "<TEST_DEVICE_ID>";

        public JaltaBexAdManager() {

        }

        public static JaltaBexAdManager getInstance() {
            if (JaltaBexAdManager.instance == null) {
                JaltaBexAdManager.instance = new JaltaBexAdManager();
            }
            return JaltaBexAdManager.instance;
        }

        public void initAdmobAd(View gameView, string appId, string bannerId, string interstitialId, string rewardId = null,
                                bool isTest = false,string testDeviceId=null) {

            // In test mode the passed ids are ignored and the defaults above stay. This includes
            // the default reward id, which is kept when rewardId is non-null.
            if (!isTest) {
                admobAppId = appId;
                admobBannerId = bannerId;
                admobinterstitialId = interstitialId;
                admobRewardId = rewardId;
            }


            isTestAd = isTest;
            if (testDeviceId!=null) {
                TEST_DEVICE_ID = testDeviceId;
            }

            // Game.Activity supplies the Android activity used for the SDK, the layouts and the
            // content view.
            var activity = Game.Activity;

			MobileAds.Initialize(activity, admobAppId);

            frameLayout = new FrameLayout(activity);
            linearLayout = new LinearLayout(activity);
            linearLayout.Orientation = Orientation.Horizontal;
            linearLayout.SetGravity(GravityFlags.Bottom | GravityFlags.CenterHorizontal);

            // The game view is added first so the banner row added after it draws on top. AddView
            // throws if gameView still has a parent, and SetContentView replaces whatever the
            // activity showed before.
            frameLayout.AddView(gameView);
            frameLayout.AddView(linearLayout);
            activity.SetContentView(frameLayout);

            // The rewarded ad object exists only when a reward id was passed. Otherwise
            // admobRewardId is cleared, which makes both reward methods return early instead of
            // touching the null rewardedAd.
            if (rewardId != null) {
                rewardAdListener = new JaltaBexRewardedAdListener();
                rewardedAd = MobileAds.GetRewardedVideoAdInstance(activity);
                rewardedAd.RewardedVideoAdListener = rewardAdListener;
            } else {
                this.admobRewardId = null;
            }

            JaltaBexConsole.writeLine("Admob AppId:" + admobAppId);
			JaltaBexConsole.writeLine("Admob BannerId:" + admobBannerId);
			JaltaBexConsole.writeLine("Admob IntersitialId:" + admobinterstitialId);
			JaltaBexConsole.writeLine("Admob RewardId:" + admobRewardId);
            JaltaBexConsole.writeLine("Admob isTestAd:" + isTestAd.ToString());

        }

        public void showBanner(bool isTop = false) {
            var activity = Game.Activity;

            // The banner is built and its request is sent only once. Later calls just set
            // visibility. A failed load is logged, and the view stays in the row.
            if (adView == null) {

                adView = new AdView(activity);
                adView.AdUnitId = admobBannerId;
                adView.AdSize = AdSize.Banner;

                linearLayout.AddView(adView);

                try {

                    if (isTestAd) {
                        AdRequest adRequest = new AdRequest.Builder().
                            AddTestDevice("<DEFAULT_TEST_DEVICE_ID>").
                            AddTestDevice(TEST_DEVICE_ID).Build();

                        adView.LoadAd(adRequest);
                    } else {
                        AdRequest adRequest = new AdRequest.Builder().Build();
                        adView.LoadAd(adRequest);
                    }
                    
                } catch (Exception exc) {
                    Console.WriteLine(exc.ToString());
                }

            }
            // Runs on every call, so it also reverses hideBanner.
            adView.Visibility = ViewStates.Visible;

            Console.WriteLine("show Banner");
        }

        public void hideBanner() {
			if (adView != null) {
                // Invisible keeps the banner's space in the layout, unlike Gone. Calling this
                // before any showBanner only logs.
                adView.Visibility = ViewStates.Invisible;
			}
            Console.WriteLine("hide Banner");
        }

        public void showInterstitial() {

            // This id is null when initAdmobAd received a null interstitialId outside test mode.
            if (admobinterstitialId == null) {
                Console.WriteLine("Intersitial ad is Empty!");
                return;
            }

            var activity = Game.Activity;
            if (intersitialAd == null) {
                intersitialAd = new InterstitialAd(activity);
                intersitialAd.AdUnitId = admobinterstitialId;
            }

            // A call never waits. If nothing is loaded it starts a load and returns, so the ad
            // appears on a later call. For example, the first call loads, a second call during
            // loading only logs, and a third call after loading finishes shows the ad.
            if (intersitialAd.IsLoaded) {
                intersitialAd.Show();
                Console.WriteLine("show Intersitial ad");
            } else {

                if (intersitialAd.IsLoading) {
                    Console.WriteLine("Intersitial is loading...");
                    return;
                } else {

                    try {

                        if (isTestAd) {
                            AdRequest adRequest = new AdRequest.Builder().
                                AddTestDevice("<DEFAULT_TEST_DEVICE_ID>").
                                AddTestDevice(TEST_DEVICE_ID).Build();

                            intersitialAd.LoadAd(adRequest);
                        } else {
                            AdRequest adRequest = new AdRequest.Builder().Build();
                            intersitialAd.LoadAd(adRequest);
                        }

                        Console.WriteLine("loading intersitial ad");
                    } catch (Exception exc) {
                        Console.WriteLine("intersitial ad exception:" + exc.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// False until initAdmobAd has made the rewarded ad, since the scene may ask first.
        /// </summary>
        public bool isRewardVideoAdsReady() {
            if (admobRewardId == null) return false;
            return rewardedAd != null && rewardedAd.IsLoaded;
        }

        public void showRewardVideoAds(JaltaBexAdEventHandler evt) {

            // No reward id means initAdmobAd set up no rewarded ad, so the call does nothing.
            if (this.admobRewardId == null) {
                return;
            }


            // Read once so that the branch taken and the log line agree.
            var isLoaded = rewardedAd.IsLoaded;

            if (!isLoaded) {
                AdRequest req;
                if (isTestAd) {
                    req = new AdRequest.Builder().
                        AddTestDevice("<DEFAULT_TEST_DEVICE_ID>").
                        AddTestDevice(TEST_DEVICE_ID).Build();
                } else {
                    req = new AdRequest.Builder().Build();
                }

                // The handler is registered before the load starts, so it is attached when the
                // listener's callbacks arrive. This branch itself does not show the ad.
                rewardAdListener.addEventListener(evt);

                rewardedAd.LoadAd(admobRewardId, req);
            } else {
                // Registered before Show so the listener already holds the handler when the ad's
                // callbacks fire.
                rewardAdListener.addEventListener(evt);
                rewardedAd.Show();    
            }

            Console.WriteLine("show reward ad:isLoaded="+isLoaded.ToString());

        }

        public void removeAllEventListeners() {
            // Only the rewarded listener holds handlers, and it is null until initAdmobAd receives
            // a reward id.
            if (rewardAdListener != null) {
                rewardAdListener.removeAllEventListeners();
            }
        }

    }

}
