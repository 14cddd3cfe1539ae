/*
 * Gives the game one shared access point to Android platform facts and actions. These cover the
 * app's name, package id and store address, the game's screen size and scale, opening store pages,
 * and short on-screen toasts. initJaltaBexGame stores the game object and optionally calls
 * JaltaBexSpreadManager.requestShowSpreadGame. It then starts the Play Games connection. Most
 * methods read the current activity from Game.Activity or the static size fields of JaltaBexGame.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Gms.Ads.Reward;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Widget;
using Android.Views;

using Android.Gms.Ads.Identifier;
using Android.Runtime;
using Microsoft.Xna.Framework;

namespace JaltaBex.Platform {
    public class JaltaBexGameManager {

        private static JaltaBexGameManager _instance;

        public static JaltaBexGameManager current {
            get {
                if (_instance == null) {
                    _instance = new JaltaBexGameManager();
                }
                return _instance;
            }
        }

        public JaltaBexGame game = null;

        private string _gameUrl = "http://www.sample-studio.example";
        public const string releaseGameUrl = "https://play.google.com/store/apps/developer?id=sample+studio";
        public JaltaBexPlatformInfo platformInfo = new JaltaBexPlatformInfo(JaltaBexPlatform.Android,true);

        public JaltaBexGameManager() {

        }

        public void initJaltaBexGame(JaltaBexGame game, string appId,bool bShowGameAd = false) {
            this.game = game;

            if (bShowGameAd) {
                JaltaBexSpreadManager.getInstance().requestShowSpreadGame();
            }

            // Called on every init, but initGameCenter ignores every call after the first.
            JaltaBexGameCenterManager.getInstance().initGameCenter();
        }

        public string getAppName() {
            var activity = Game.Activity;
            var pm = activity.PackageManager;
            // Looks up this package's own ApplicationInfo, so the label returned is the app's own
            // user-visible name.
            ApplicationInfo ai = pm.GetApplicationInfo(getBundleId(), PackageInfoFlags.MetaData);
            return pm.GetApplicationLabel(ai);
        }

        public string getBundleId() {
            var activity = Game.Activity;
            return activity.PackageName;
        }

        public string getGameUrl() {
            // Rebuilt on every call by appending the current package name to the store details
            // address, so the initial _gameUrl value is replaced the first time this runs.
            // rateMyGame opens this page.
            _gameUrl = "https://play.google.com/store/apps/details?id=" + getBundleId();
            return _gameUrl;
        }

        public Vector2 getScreenSize() {
            return new Vector2(JaltaBexGame.gameWidth, JaltaBexGame.gameHeight);
        }

        public Vector2 getCenterPos() {
            // Half of each dimension: a 960 by 640 game gives (480, 320).
            return new Vector2(JaltaBexGame.gameWidth / 2f, JaltaBexGame.gameHeight / 2f);
        }

        public float getGameScale() {
            return JaltaBexGame.gameScale;
        }

        public void showAllGames() {
            JaltaBexNet.openURL(JaltaBexGameManager.releaseGameUrl);
        }

        public void showGameByURL(string url) {
            JaltaBexNet.openURL(url);
        }

        public void rateMyGame() {
            JaltaBexNet.openURL(this.getGameUrl());
        }

        public void showTips(string msg, Color color, float fontSize = 30) {

            var activity = Game.Activity;

            Toast toast = Toast.MakeText(activity, msg, ToastLength.Short);
            // Centred with zero offsets instead of the default toast position. The message stays
            // up for the short toast duration.
            toast.SetGravity(GravityFlags.Center, 0, 0);
            toast.Show();
            
        }
    }

}
