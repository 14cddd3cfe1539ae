// Stand-in for the two Android-only members of MonoGame's Android flavour that the code uses:
// AndroidGameActivity and the static Game.Activity (added to DesktopGL's Game with a C# 14 static
// extension property). Also the stand-ins' link to the game thread (GameThread, internal): the
// running Game is DesktopGL's internal static Game.Instance, read by reflection.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Android.App;
using Android.OS;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
        protected internal override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Game.Activity = this;
        }
    }

    public static class GameActivityExtensions
    {
        private static AndroidGameActivity activity;

        extension(Game)
        {
            // The running activity, set by AndroidGameActivity.OnCreate.
            public static AndroidGameActivity Activity
            {
                get => activity;
                set => activity = value;
            }
        }
    }

    // Runs callbacks that start off the game thread (a dialog answer read from the console) on the
    // game thread, in the running game's next Update, so they do not race the game loop.
    internal static class GameThread
    {
        private static readonly PropertyInfo instance =
            typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static);
        // True once Run has started the game's loop; a game only constructed runs no Update.
        private static readonly PropertyInfo initialized =
            typeof(Game).GetProperty("Initialized", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        private static volatile Game attached;

        internal static Game Running => (Game)instance?.GetValue(null);

        // Called on the game thread: makes the running game drain the queue in its Update.
        internal static void Attach()
        {
            Game game = Running;
            if (game != null && game != attached && (bool)initialized.GetValue(game))
            {
                game.Components.Add(new Pump(game));
                attached = game;
            }
        }

        // With no running game loop to drain the queue, the action runs at once on the caller's thread.
        internal static void Post(Action action)
        {
            if (attached != null && attached == Running)
            {
                queue.Enqueue(action);
            }
            else
            {
                action();
            }
        }

        // The back buffer of the running game, or 480x800 when there is none.
        internal static Point ScreenSize()
        {
            var service = Running?.Services.GetService<IGraphicsDeviceService>();
            PresentationParameters pp = service?.GraphicsDevice?.PresentationParameters;
            return pp == null ? new Point(480, 800) : new Point(pp.BackBufferWidth, pp.BackBufferHeight);
        }

        private sealed class Pump : GameComponent
        {
            public Pump(Game game) : base(game) { }

            public override void Update(GameTime gameTime)
            {
                while (queue.TryDequeue(out Action action))
                {
                    action();
                }
            }
        }
    }
}
