using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using JaltaBex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBexTests
{
    /// <summary>
    /// Small helpers for the library tests: textures made in code, files in the content folder of
    /// the test output, pixels read back from what a node draws.
    /// </summary>
    public static class LibraryKit
    {
        /// <summary>Lets the launch screen (which covers the screen for its first second) go.</summary>
        public static void settle(GameFixture fx)
        {
            if (JaltaBexGame.curGameTime < 1.5)
                fx.step(1.5 - JaltaBexGame.curGameTime);
        }

        /// <summary>
        /// A touch as the desktop path hands it to the scene, with the pointer where the touch is
        /// (some controls read the pointer while pressed), then one frame.
        /// </summary>
        public static void touch(GameFixture fx, string type, float x, float y)
        {
            Microsoft.Xna.Framework.Input.Mouse.SetPosition((int)x, (int)y);
            fx.scene.updateTouchEvent(type, new Vector2(x, y));
            fx.step(1.0 / 30);
        }

        /// <summary>A w by h texture, each pixel from pick(x, y).</summary>
        public static Texture2D texture(int w, int h, Func<int, int, Color> pick)
        {
            var data = new Color[w * h];
            for (int i = 0; i < data.Length; i++)
                data[i] = pick(i % w, i / w);
            var tex = new Texture2D(JaltaBexGame.device, w, h);
            tex.SetData(data);
            return tex;
        }

        /// <summary>Registers a texture under a resource name, as if it were content.</summary>
        public static Texture2D resource(string name, int w, int h, Func<int, int, Color> pick)
        {
            var tex = texture(w, h, pick);
            JaltaBexGame.addResource(name, tex);
            return tex;
        }

        /// <summary>Writes a file into the scene's content folder of the test output.</summary>
        public static string contentFile(string name, string text)
        {
            string path = Path.Combine(AppContext.BaseDirectory, JaltaBexGame.contentManager.RootDirectory, name);
            File.WriteAllText(path, text);
            return path;
        }

        public static Color[] pixels(Texture2D tex)
        {
            var data = new Color[tex.Width * tex.Height];
            tex.GetData(data);
            return data;
        }

        /// <summary>Draws with draw into a screen-sized target and gives its pixels back.</summary>
        public static Color[] drawToTarget(Action<SpriteBatch> draw, out int width)
        {
            var gd = JaltaBexGame.device;
            width = JaltaBexGame.screenWidth;
            using (var rt = new RenderTarget2D(gd, width, JaltaBexGame.screenHeight))
            using (var batch = new SpriteBatch(gd))
            {
                gd.SetRenderTarget(rt);
                gd.Clear(Color.Transparent);
                batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp);
                draw(batch);
                batch.End();
                gd.SetRenderTarget(null);
                return pixels(rt);
            }
        }

        /// <summary>
        /// Runs async continuations on the test (game) thread, as the UI thread's loop does on the
        /// device: start() runs, then frames are stepped and queued continuations run until done()
        /// or the timeout.
        /// </summary>
        public static void runUntil(GameFixture fx, Action start, Func<bool> done, double seconds = 10)
        {
            var old = SynchronizationContext.Current;
            var ctx = new LoopContext();
            SynchronizationContext.SetSynchronizationContext(ctx);
            try
            {
                start();
                var end = DateTime.UtcNow.AddSeconds(seconds);
                while (!done() && DateTime.UtcNow < end)
                {
                    ctx.runPending();
                    fx.step(1.0 / 30);
                    Thread.Sleep(5);
                }
                ctx.runPending();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }

        private class LoopContext : SynchronizationContext
        {
            private readonly Queue<Tuple<SendOrPostCallback, object>> queue = new Queue<Tuple<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue(Tuple.Create(d, state));
            }

            public void runPending()
            {
                while (true)
                {
                    Tuple<SendOrPostCallback, object> item;
                    lock (queue)
                    {
                        if (queue.Count == 0) return;
                        item = queue.Dequeue();
                    }
                    item.Item1(item.Item2);
                }
            }
        }
    }
}
