using System;
using System.IO;
using JaltaBex;
using JaltaBex.Platform;
using Microsoft.Xna.Framework;
using Xunit;

namespace JaltaBexTests
{
    /// <summary>
    /// The one game of the test process, made as Activity1 makes it (MonoGame wants one Game per
    /// process), with its saved data in a temporary folder. Time is driven by the tests.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "jaltabex-tests-" + Guid.NewGuid().ToString("N"));

        public global::PopHexagon.Game1 game1;
        public global::PopHexagon.Activity1 activity;

        private double time = 0;

        public GameFixture()
        {
            // IsolatedStorage keeps the saved games under XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            JaltaBexGameManager.current.platformInfo = new JaltaBexPlatformInfo(JaltaBexPlatform.Linux, false);
            activity = new global::PopHexagon.Activity1();
            Game.Activity = activity;
            game1 = new global::PopHexagon.Game1();
            JaltaBexAdManager.getInstance().initAdmobAd(null, "ca-app-pub-0000000000000000~0000000000",
                "ca-app-pub-0000000000000000/0000000001", "ca-app-pub-0000000000000000/0000000002",
                "ca-app-pub-0000000000000000/0000000003", false);
            step(0.1);
        }

        public JaltaBex.PHGame.PHGame game
        {
            get { return JaltaBex.PHGame.PHGame.getInstance(); }
        }

        public JaltaBex.PHGame.PopHexagon scene
        {
            get { return JaltaBex.PHGame.PopHexagon.getInstance(); }
        }

        /// <summary>
        /// Runs the game's frames (30 a second) for the given time: input, timers, actions, render.
        /// </summary>
        public void step(double seconds)
        {
            double end = time + seconds;
            while (time < end)
            {
                time += 1.0 / 30;
                game.updateAction(new GameTime(TimeSpan.FromSeconds(time), TimeSpan.FromSeconds(1.0 / 30)));
                game.updateDraw(null);
            }
        }

        /// <summary>
        /// A tap as the mouse path hands it to the scene: touch began, then touch ended.
        /// </summary>
        public void tap(Vector2 pos)
        {
            scene.updateTouchEvent("touch_began", pos);
            step(0.1);
            scene.updateTouchEvent("touch_ended", pos);
            step(0.1);
        }

        public void Dispose()
        {
            game1.Dispose();
            try
            {
                Directory.Delete(DataHome, true);
            }
            catch (IOException)
            {
            }
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
