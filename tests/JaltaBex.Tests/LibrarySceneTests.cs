/*
 * Tests the game scene's overlay helpers, its timers and its flying score and reward sprites,
 * using a GameFixture shared through the xUnit "game" collection. Each test notes a layer's child
 * count first, then calls a helper. It then steps time forward and checks when nodes appear,
 * change and leave. Scene and timer state carry over between tests, so every test starts after
 * LibraryKit.settle, and any layer a test adds is removed in a finally block. One test builds its
 * own scene whose game never ran a constructor, so it can record the scene change the close button
 * asks for.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JaltaBex;
using Microsoft.Xna.Framework;
using Xunit;

namespace JaltaBexTests
{
    /// <summary>
    /// Classes in the same xUnit collection never run in parallel, so the static timers and shared
    /// scene layers are not used by two tests at once.
    /// </summary>
    [Collection("game")]
    public class LibrarySceneTests
    {
        private readonly GameFixture fx;

        public LibrarySceneTests(GameFixture fx)
        {
            this.fx = fx;
            // xUnit builds a new instance for each test method, so this call runs before every
            // test in the class.
            LibraryKit.settle(fx);
        }

        /// <summary>A game whose only job here is to hear which scene it is asked to change to.</summary>
        private class NavigatingGame : JaltaBexGame
        {
            /// <summary>
            /// Only onChangeScene adds to this list; the test that uses the class skips every
            /// constructor, so it assigns the list itself.
            /// </summary>
            public List<string> changes = new List<string>();

            /// <summary>
            /// The null arguments never reach the base class in these tests, because the instance
            /// is made without running this constructor.
            /// </summary>
            public NavigatingGame() : base(null, null, null, JaltaBexAPIPlatform.ANDROID)
            {
            }

            public override void onChangeScene(string name)
            {
                changes.Add(name);
            }
        }

        [Fact]
        public void ShowTipsShowsAMessageOnceUntilItHasRisenAndFaded()
        {
            var ui = fx.scene.uiLayer.children;
            int before = ui.Count;
            // The same message is asked for twice while the first is still up, and the count rises
            // by exactly one, so the second call adds nothing.
            fx.scene.showTips("lib tip", Color.White, 16);
            fx.scene.showTips("lib tip", Color.White, 16);
            Assert.Equal(before + 1, ui.Count);
            var tip = ui[ui.Count - 1] as JaltaBexContainer;
            // Child 1 of the tip container holds the text node.
            Assert.Equal("lib tip", (tip.children[1] as JaltaBexText).text);

            fx.step(2.5);
            // After 2.5 s the tip has risen to 200 above the vertical centre, rounded to whole
            // units; for a game 600 high that is y 100.
            Assert.Equal(fx.scene.gameHeight / 2 - 200, tip.y, 0);
            // By 4 s in total the tip has faded and left the UI layer.
            fx.step(1.5);
            Assert.DoesNotContain(tip, ui);
            // With the first tip gone, the same message can show again; 4 s later it is removed
            // too, and the starting count is back.
            fx.scene.showTips("lib tip", Color.White, 16);
            Assert.Equal(before + 1, ui.Count);
            fx.step(4);
            Assert.Equal(before, ui.Count);
        }

        [Fact]
        public void ShowMaskFadesInRunsTheHandlerAtFullBlackAndGoes()
        {
            var top = fx.scene.topLayer.children;
            int before = top.Count;
            int called = 0;
            float alphaAtCall = -1;
            // The mask is the last child added, so the handler reads the mask's alpha at the
            // moment it is called.
            fx.scene.showMask(1, () => { called++; alphaAtCall = top[top.Count - 1].alpha; });
            var mask = top[top.Count - 1];
            Assert.Equal(before + 1, top.Count);
            fx.step(0.3);
            // With a duration of 1 the handler has not run at 0.3 s, but it has by 0.6 s, once and
            // at full opacity.
            Assert.Equal(0, called);
            fx.step(0.3);
            Assert.Equal(1, called);
            Assert.Equal(1f, alphaAtCall);
            // A further 0.6 s lets the mask go and leave the top layer.
            fx.step(0.6);
            Assert.DoesNotContain(mask, top);
        }

        [Fact]
        public void LaunchScreenAndFpsTextShowOnTheTopLayer()
        {
            var top = fx.scene.topLayer.children;
            fx.scene.showLaunchScreen();
            var launch = top.Find(n => n is JaltaBexLaunchScreen);
            Assert.NotNull(launch);
            // The launch screen leaves the top layer within 1.2 s of being shown.
            fx.step(1.2);
            Assert.DoesNotContain(launch, top);

            fx.scene.showFPS(true, 14);
            // The finally block turns the counter off even when an assertion fails, so it is not
            // left on the shared top layer.
            try
            {
                // After 0.6 s a frame rate above zero has been measured, and the label in child 1
                // starts with the rate and includes a node count.
                fx.step(0.6);
                var fps = top.Find(n => n is JaltaBexFPSText) as JaltaBexFPSText;
                Assert.True(fps.currentFrameRate > 0);
                Assert.StartsWith("FPS:", (fps.children[1] as JaltaBexText).text);
                Assert.Contains(" Nodes:", (fps.children[1] as JaltaBexText).text);
            }
            finally
            {
                fx.scene.showFPS(false);
            }
            Assert.DoesNotContain(top, n => n is JaltaBexFPSText);
        }

        [Fact]
        public void CloseButtonOfASceneWithNavigateToAsksTheGameForThatScene()
        {
            // GetUninitializedObject runs no constructor and no field initializer, so the base
            // constructor never gets the null arguments and the list must be set on the next line.
            var game = (NavigatingGame)RuntimeHelpers.GetUninitializedObject(typeof(NavigatingGame));
            game.changes = new List<string>();
            // The last argument names the scene the close button asks for, "next_scene".
            var scene = new JaltaBexGameScene("Content/PopHexagon", "SquareFont", "en", "next_scene");
            scene.game = game;
            var close = scene.topLayer.getChildByName("close");
            // The close button sits 24 units in from the top-right corner.
            Assert.Equal(new Vector2(scene.gameWidth - 24, 24), close.position);

            // Moves the shared time and this scene forward in frames of 1/30 s for the given
            // number of seconds, calling updateAction on this scene with the current game time
            // each frame.
            Action<double> run = seconds =>
            {
                for (double t = 0; t < seconds; t += 1.0 / 30)
                {
                    fx.step(1.0 / 30);
                    scene.updateAction(new GameTime(TimeSpan.FromSeconds(JaltaBexGame.curGameTime), TimeSpan.FromSeconds(1.0 / 30)));
                }
            };
            JaltaBexRender.current.render(scene);   // places the button
            scene.updateTouchEvent("touch_began", close.position);
            scene.updateTouchEvent("touch_ended", close.position);
            // The request comes after 0.3 s but within 0.7 s of the release, and only once.
            run(0.3);
            Assert.Empty(game.changes);
            run(0.4);
            Assert.Equal(new[] { "next_scene" }, game.changes.ToArray());
        }

        [Fact]
        public void TimersFireOnTimeTheirCountOfTimesAndKeepTimeOverAPause()
        {
            var fired = new List<string>();
            // A 0.2 s interval capped at 3 runs fires at 0.2, 0.4 and 0.6 s; the 0.3 s timeout
            // falls between the first two, which gives the order asserted below.
            uint every = JaltaBexTime.setInterval(() => fired.Add("every"), 0.2, 3);
            JaltaBexTime.setTimeout(() => fired.Add("once"), 0.3);
            uint dropped = JaltaBexTime.setTimeout(() => fired.Add("dropped"), 0.3);
            // Removing the timer by its returned id before it is due means "dropped" never fires.
            JaltaBexTime.removeTime(dropped);
            fx.step(1);
            Assert.Equal(new[] { "every", "once", "every", "every" }, fired.ToArray());

            fired.Clear();
            // At the pause the 0.5 s timeout has 0.2 s left. The second that passes while paused
            // does not count, so it has not fired at resume and fires within the next 0.25 s.
            JaltaBexTime.setTimeout(() => fired.Add("paused"), 0.5);
            fx.step(0.3);
            JaltaBexTime.pause();
            fx.step(1);
            JaltaBexTime.resume();
            Assert.Empty(fired);
            fx.step(0.25);
            Assert.Equal(new[] { "paused" }, fired.ToArray());
        }

        [Fact]
        public void TimersDueInTheSameFrameAllFireInIt()
        {
            var times = new List<double>();
            for (int i = 0; i < 3; i++)
                JaltaBexTime.setTimeout(() => times.Add(JaltaBexGame.curGameTime), 0.5);
            fx.step(1);
            Assert.Equal(3, times.Count);
            // The first and last callbacks saw the same game time, so all three due timeouts ran
            // in one frame.
            Assert.Equal(times[0], times[2]);
        }

        [Fact]
        public void ScoreTextFliesToItsTargetThenLeavesAndRewardsCanBeClearedInFlight()
        {
            // A separate UI layer holds the flying nodes, and the finally block removes it with
            // all its children.
            var layer = new JaltaBexUILayer();
            fx.scene.addUIObject(layer);
            try
            {
                var score = new JaltaBexScoreTxt("+10");
                layer.addChild(score);
                JaltaBexScoreTxt arrived = null;
                score.show(new Vector2(100, 400), new Vector2(400, 100), t => arrived = t);
                // While it flies, the score text is listed in the static JaltaBexFlyable.txts.
                Assert.Contains(score, JaltaBexFlyable.txts);

                var reward = new JaltaBexRewardSprite("hex_1");
                layer.addChild(reward);
                reward.show(new Vector2(300, 400), new Vector2(50, 50));
                Assert.Contains(reward, JaltaBexFlyable.rewards);

                // Steps 1/30 s frames until the arrival callback runs, stopping after 600 frames
                // (20 s).
                for (int i = 0; i < 600 && arrived == null; i++)
                    fx.step(1.0 / 30);
                Assert.Same(score, arrived);
                // Arrival is accepted within 17 units of the target.
                Assert.True(Vector2.Distance(score.position, new Vector2(400, 100)) < 12 + 5);
                Assert.DoesNotContain(score, JaltaBexFlyable.txts);
                Assert.DoesNotContain(score, layer.children);

                // removeAllFlyable clears the reward still in flight, both from the static list
                // and from its layer.
                JaltaBexFlyable.removeAllFlyable();
                Assert.Empty(JaltaBexFlyable.rewards);
                Assert.Empty(layer.children);
            }
            finally
            {
                layer.removeFromParent(true);
            }
        }
    }
}
