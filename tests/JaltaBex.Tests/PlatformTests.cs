/*
 * Checks the engine's platform services (ads, rating prompt, dialogs, sharing, leaderboard, app
 * details and toasts) by redirecting the console and matching the lines these services print.
 * capture swaps Console.Out for a StringWriter around a call, and answer also feeds a line to
 * Console.In so a dialog opened by the call gets a reply, then waits for a flag that the click
 * handler sets. Because the fixture and several managers are shared singletons, tests undo what
 * they change: ad listeners are removed, the saved rate flag is reset and HOME is restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JaltaBex;
using JaltaBex.Platform;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace JaltaBexTests
{
    /// <summary>
    /// The Android platform services through the engine's Platform classes, asserted on what the
    /// stand-ins print for the device.
    /// </summary>
    [Collection("game")]
    public class PlatformTests
    {
        /// <summary>
        /// Store page address the rate, share and app-details tests expect the services to open or
        /// send.
        /// </summary>
        private const string GameUrl = "https://play.google.com/store/apps/details?id=com.pophexagon";

        private readonly GameFixture fx;

        public PlatformTests(GameFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Internal and static so other tests in the assembly can reuse it; the finally restores
        /// Console.Out even when call throws, and everything written while redirected, from any
        /// thread, ends up in the returned text.
        /// </summary>
        internal static string capture(Action call)
        {
            var writer = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(writer);
            try
            {
                call();
            }
            finally
            {
                Console.SetOut(old);
            }
            return writer.ToString();
        }

        /// <summary>
        /// Types the answer on the console for the dialog that call opens and waits for its click,
        /// which the stand-in runs on its reading thread since the fixture runs no game loop.
        /// </summary>
        private static string answer(string line, Action call, Func<bool> clicked)
        {
            TextReader old = Console.In;
            // The trailing newline makes the reply a complete line for a line-reading consumer.
            Console.SetIn(new StringReader(line + "\n"));
            try
            {
                return capture(() =>
                {
                    call();
                    // The wait runs inside the capture so the dialog's output is still collected;
                    // five seconds without the click fails the test.
                    Assert.True(SpinWait.SpinUntil(clicked, 5000), "the dialog was not answered");
                });
            }
            finally
            {
                Console.SetIn(old);
            }
        }

        [Fact]
        public void AdsShowBannerInterstitialAndPayTheRewardedVideo()
        {
            // The manager is a shared singleton, so listeners and load state carry over from
            // earlier frames and tests.
            var ads = JaltaBexAdManager.getInstance();
            var states = new List<JaltaBexRewardVideoState>();
            // Only this test's handler: the game's own would pay it items.
            ads.removeAllEventListeners();
            string log = capture(() =>
            {
                ads.hideBanner();
                ads.showBanner();
                // One call loads, the other shows, whichever state earlier frames left.
                for (int i = 0; i < 2; i++)
                {
                    ads.showInterstitial();
                    ads.showRewardVideoAds(e => states.Add(e.state));
                }
            });
            // Cleared again so this test's handler does not stay on the singleton.
            ads.removeAllEventListeners();

            Assert.Contains("[AdMob] banner shown, unit ca-app-pub-0000000000000000/0000000001", log);
            Assert.Contains("[AdMob] interstitial shown full screen, unit ca-app-pub-0000000000000000/0000000002", log);
            Assert.Contains("[AdMob] rewarded video playing, unit ca-app-pub-0000000000000000/0000000003", log);
            // Callbacks may arrive in any order, so states are sorted by enum value, which
            // requires Rewarded, Received and Closed to be declared in that order.
            Assert.Equal(new[] { JaltaBexRewardVideoState.Rewarded, JaltaBexRewardVideoState.Received, JaltaBexRewardVideoState.Closed },
                states.OrderBy(s => s));
        }

        [Fact]
        public void RateAsksEveryFifthPlayAndOkOpensTheStorePage()
        {
            // A fresh manager counts plays from zero: the first four calls print no dialog and the
            // fifth opens it.
            var rate = new JaltaBexRateManager();
            try
            {
                Assert.DoesNotContain("dialog", capture(() =>
                {
                    for (int i = 0; i < 4; i++)
                    {
                        rate.addPlayCount();
                    }
                }));
                // isRate is written by the thread that reads the reply, so it is read with
                // Volatile.Read until it becomes 1.
                string log = answer("OK", rate.addPlayCount, () => Volatile.Read(ref rate.isRate) == 1);

                Assert.Contains("[Android] dialog \"Rate\": Please rate us  [Cancel] [OK]", log);
                Assert.Contains("[Android] startActivity: Intent { act=android.intent.action.VIEW dat=" + GameUrl + " }", log);
            }
            finally
            {
                // Rated is saved for the game's own rate manager: leave it unrated.
                JaltaBexGameData.current.setGameData("is_rate_us", 0);
            }
        }

        [Fact]
        public void DialogCancelReachesTheHandler()
        {
            // Nullable so null means the dialog has not been answered yet; the handler stores the
            // event's data as the state.
            JaltaBexDialogState? state = null;
            string log = answer("Cancel", () => JaltaBexDialogManager.current.showDialog("Restart", "Start again?",
                e => state = (JaltaBexDialogState)e.data), () => state != null);

            Assert.Contains("[Android] dialog \"Restart\": Start again?  [Cancel] [OK]", log);
            Assert.Equal(JaltaBexDialogState.Cancel, state);
        }

        [Fact]
        public void ShareSendsTheGameUrlAndAScreenshotPng()
        {
            string oldHome = Environment.GetEnvironmentVariable("HOME");
            // HOME points at a directory under the fixture's data home, so the screenshot is
            // written to HOME/Pictures/screen_shot.png instead of the real home; the old value is
            // restored in finally.
            string home = Directory.CreateDirectory(Path.Combine(GameFixture.DataHome, "home")).FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            try
            {
                string log = capture(() =>
                {
                    JaltaBexShareManager.getInstance().showShareUI();
                    JaltaBexShareManager.getInstance().showScreenShotShareUI("Share");
                });
                string png = Path.Combine(home, "Pictures", "screen_shot.png");

                Assert.Contains("chooser \"Share\" for Intent { act=android.intent.action.SEND typ=text/plain extras={android.intent.extra.TEXT="
                    + GameUrl + "} }", log);
                Assert.Contains("chooser \"Share\" for Intent { act=android.intent.action.SEND typ=image/* extras={android.intent.extra.STREAM=file://"
                    + png + "} }", log);
                using var stream = File.OpenRead(png);
                // Decoding with the game's graphics device shows the file is a readable image of
                // 525 by 768 pixels.
                using var texture = Texture2D.FromStream(fx.game1.GraphicsDevice, stream);
                Assert.Equal(new Point(525, 768), new Point(texture.Width, texture.Height));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", oldHome);
            }
        }

        [Fact]
        public void LeaderboardConnectsShowsAndTakesAScore()
        {
            var center = new JaltaBexGameCenterManager();
            string log = capture(() =>
            {
                // Initialising, showing and submitting run in that order within one capture, so
                // all three lines are in one log.
                center.initGameCenter();
                center.showLeadboard("sbs_");
                center.submitScoreById("sbs_", 120);
            });

            Assert.Contains("onConnected goole play services", log);
            Assert.Contains("[Android] startActivityForResult(100): Intent { act=com.google.android.gms.games.VIEW_LEADERBOARD_SCORES"
                + " extras={com.google.android.gms.games.LEADERBOARD_ID=sbs_} }", log);
            Assert.Contains("[Play Games] score 120 submitted to leaderboard sbs_", log);
        }

        [Fact]
        public void AppNameBundleIdAndMoreGamesPage()
        {
            var manager = JaltaBexGameManager.current;
            Assert.Equal("PopHexagon", manager.getAppName());
            Assert.Equal("com.pophexagon", manager.getBundleId());
            Assert.Equal(GameUrl, manager.getGameUrl());
            // showAllGames is passed as a method group and its output matched directly.
            Assert.Contains("[Android] startActivity: Intent { act=android.intent.action.VIEW"
                + " dat=https://play.google.com/store/apps/developer?id=sample+studio }", capture(manager.showAllGames));
        }

        [Fact]
        public void TipsShowAToast()
        {
            // Only the message text appears in the toast line; the colour is not checked.
            Assert.Contains("[Android] toast: Well done", capture(() => JaltaBexGameManager.current.showTips("Well done", Color.White)));
        }
    }
}
