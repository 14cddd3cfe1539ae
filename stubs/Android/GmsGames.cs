// Stand-in for Google Play services' client and Play Games (Android.Gms.Common,
// Android.Gms.Common.Apis, Android.Gms.Games): only the members the engine calls. No network:
// Connect() connects at once, on the caller's thread, and calls the connection callbacks (so the
// failure listener is never called). The leaderboard intent is printed by
// StartActivityForResult; a submitted score is printed here.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;

namespace Android.Gms.Common
{
    public class ConnectionResult
    {
        public string ErrorMessage { get; }
    }
}

namespace Android.Gms.Common.Apis
{
    public sealed class Api
    {
        private readonly string name;

        internal Api(string name) => this.name = name;
        public override string ToString() => name;
    }

    public sealed class Scope
    {
        private readonly string uri;

        internal Scope(string uri) => this.uri = uri;
        public override string ToString() => uri;
    }

    public class GoogleApiClient
    {
        private readonly List<Action> onConnected = new List<Action>();
        private readonly List<object> apisAndScopes = new List<object>();

        private GoogleApiClient() { }
        public bool IsConnected { get; private set; }

        public void Connect()
        {
            IsConnected = true;
            Console.WriteLine("[Play Games] signed in, connected to " + string.Join(", ", apisAndScopes));
            onConnected.ForEach(callback => callback());
        }

        public sealed class Builder
        {
            private readonly GoogleApiClient client = new GoogleApiClient();

            public Builder(Context context) { }
            public Builder AddConnectionCallbacks(Action onConnected) => With(() => client.onConnected.Add(onConnected));
            public Builder AddOnConnectionFailedListener(Action<ConnectionResult> onConnectionFailed) => this;
            public Builder AddApi(Api api) => With(() => client.apisAndScopes.Add(api));
            public Builder AddScope(Scope scope) => With(() => client.apisAndScopes.Add(scope));
            public GoogleApiClient Build() => client;

            private Builder With(Action set)
            {
                set();
                return this;
            }
        }
    }
}

namespace Android.Gms.Games
{
    public static class GamesClass
    {
        public static readonly Api API = new Api("Games.API");
        public static readonly Scope ScopeGames = new Scope("https://www.googleapis.com/auth/games");
        public static readonly Leaderboards Leaderboards = new Leaderboards();
    }

    public sealed class Leaderboards
    {
        internal Leaderboards() { }

        public Intent GetLeaderboardIntent(GoogleApiClient client, string leaderboardId)
        {
            RequireConnected(client);
            return new Intent("com.google.android.gms.games.VIEW_LEADERBOARD_SCORES")
                .PutExtra("com.google.android.gms.games.LEADERBOARD_ID", leaderboardId);
        }

        public void SubmitScore(GoogleApiClient client, string leaderboardId, long score)
        {
            RequireConnected(client);
            Console.WriteLine("[Play Games] score " + score + " submitted to leaderboard " + leaderboardId);
        }

        /// <summary>
        /// On a client that is not connected, real Play Games calls throw Java's
        /// IllegalStateException with this message; this stub throws InvalidOperationException
        /// instead.
        /// </summary>
        private static void RequireConnected(GoogleApiClient client)
        {
            if (!client.IsConnected)
            {
                throw new InvalidOperationException("GoogleApiClient is not connected yet.");
            }
        }
    }
}
