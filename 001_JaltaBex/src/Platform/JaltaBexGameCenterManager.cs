/*
 * Connects to Google Play Games services through a GoogleApiClient, then uses it to open
 * leaderboards and submit scores, through one lazily created shared instance. initGameCenter
 * builds the client once with the Games API and scope and starts connecting. The connection
 * callbacks only log. showLeadboard and submitScoreById act only on a connected client and
 * otherwise return silently. Calls made before initGameCenter, or before the connection completes,
 * are therefore dropped.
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

using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Games;

namespace JaltaBex.Platform {
    public class JaltaBexGameCenterManager {

        public static JaltaBexGameCenterManager instance = null;


        private GoogleApiClient apiClient;

        public static JaltaBexGameCenterManager getInstance() {
            if (JaltaBexGameCenterManager.instance == null) {
                JaltaBexGameCenterManager.instance = new JaltaBexGameCenterManager();
            }
            return JaltaBexGameCenterManager.instance;
        }

        public void initGameCenter() {
            // The guard makes repeated calls reuse the first client instead of building and
            // connecting another.
            if (apiClient == null) {
                var activity = Game.Activity;
                apiClient = new GoogleApiClient.Builder(activity)
                    .AddConnectionCallbacks(onConnected)
                    .AddOnConnectionFailedListener(onConnectFailed)
                    .AddApi(GamesClass.API)
                    .AddScope(GamesClass.ScopeGames)
                    .Build();
                if (!apiClient.IsConnected) {
                    // Connect is asynchronous, so onConnected or onConnectFailed is called later.
                    apiClient.Connect();
                }
            }
        }

        private void onConnected() {
            Console.WriteLine("onConnected goole play services");
        }

        private void onConnectFailed(ConnectionResult result) {
            Console.WriteLine("onConnectFailed goole play services :"+result.ErrorMessage);
        }

        public void showLeadboard(string id) {
            if (apiClient != null && apiClient.IsConnected) {
                var activity = Game.Activity;
                Intent i = GamesClass.Leaderboards.GetLeaderboardIntent(apiClient, id);
                // The leaderboard screen opens as a separate activity with request code 100.
                activity.StartActivityForResult(i, 100);
            }
        }

        public void submitScoreById(string id, long score) {
            if (apiClient != null && apiClient.IsConnected) {
                // The score is sent without waiting for or checking a result.
                GamesClass.Leaderboards.SubmitScore(apiClient, id, score);
            }
        }
    }

}
