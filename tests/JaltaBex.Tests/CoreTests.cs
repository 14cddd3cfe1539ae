/*
 * Checks the engine inside a live game taken from GameFixture. xUnit injects the one fixture that
 * the "game" collection shares and does not run that collection's tests in parallel. Each check
 * builds nodes, attaches them to fx.scene, advances game time with fx.step and then asserts on
 * node state, on logs written by event handlers or on drawn pixels. Afterwards it removes what it
 * added, so the next check starts from the same scene.
 */
using System;
using System.Collections.Generic;
using JaltaBex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace JaltaBexTests
{
    /// <summary>
    /// The engine's core: the node tree and its touches, events, actions, movie clips, texts by
    /// key, JSON and masks, inside the running game's scene.
    /// </summary>
    [Collection("game")]
    public class CoreTests
    {
        private readonly GameFixture fx;

        public CoreTests(GameFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Returns a coloured square of the given side at (x, y), not yet attached, so each check
        /// decides where it goes.
        /// </summary>
        private JaltaBexSprite square(Color color, float x, float y, float size)
        {
            var sprite = new JaltaBexSprite(color);
            sprite.size = new Vector2(size, size);
            sprite.setPosition(x, y);
            return sprite;
        }

        [Fact]
        public void TouchGoesToTheTopChildOnlyAndEndsOnTheOneThatTookIt()
        {
            var layer = new JaltaBexUILayer();
            var below = square(Color.Red, 100, 100, 80);
            var above = square(Color.Blue, 100, 100, 80);
            layer.addChild(below);
            layer.addChild(above);
            fx.scene.addUIAtTopLayer(layer);
            fx.step(0.1);
            var got = new List<string>();
            below.addEventListener("touch_began", e => got.Add("below began"));
            above.addEventListener("touch_began", e => got.Add("above began"));
            above.addEventListener("touch_ended", e => got.Add(e.target == above ? "above ended" : "wrong target"));
            below.addEventListener("touch_ended", e => got.Add("below ended"));

            // Both squares cover (100, 100). Only the one added last gets the press, and the
            // release 5 pixels away still ends on that same node.
            fx.scene.updateTouchEvent("touch_began", new Vector2(100, 100));
            fx.scene.updateTouchEvent("touch_ended", new Vector2(105, 100));
            // A press outside every child is taken by none.
            fx.scene.updateTouchEvent("touch_began", new Vector2(300, 300));

            // Removing the layer with true also empties its children list, which the last
            // assertion checks.
            layer.removeFromParent(true);
            Assert.Equal(new[] { "above began", "above ended" }, got);
            Assert.Empty(layer.children);
        }

        [Fact]
        public void ChildrenRemovingThemselvesDuringAnUpdateDoNotBreakTheLoop()
        {
            var layer = new JaltaBexUILayer();
            var first = square(Color.Red, 10, 10, 10);
            var second = square(Color.Red, 20, 10, 10);
            var third = square(Color.Red, 30, 10, 10);
            layer.addChild(first);
            layer.addChild(second);
            layer.addChild(third);
            first.runAction(JaltaBexAction.removeFromParent());
            // second first removes third, a sibling after it, and then itself. The children loop
            // therefore sees the list shrink both ahead of and behind its position during one
            // update.
            second.runAction(JaltaBexAction.sequence(JaltaBexAction.runBlock(() => third.removeFromParent(true)), JaltaBexAction.removeFromParent()));
            fx.scene.addUIObject(layer);
            fx.step(0.2);

            Assert.Empty(layer.children);
            Assert.Null(first.parent);
            layer.removeFromParent(true);
        }

        [Fact]
        public void DispatchHandsTheSharedEventWithDataAndTarget()
        {
            var sender = new JaltaBexNode();
            var other = new JaltaBexNode();
            var seen = new List<string>();
            JaltaBexEventHandler second = e => seen.Add("second " + ((JaltaBexCheckBoxEvent)e).select);
            // The first handler takes the second off and disposes the sender: the dispatch under
            // way still reaches the second one, later ones do not.
            sender.addEventListener("check_box_select", e =>
            {
                seen.Add("first " + (e.target == other));
                sender.removeEventListener("check_box_select", second);
                sender.dispose();
            });
            sender.addEventListener("check_box_select", second);

            // true becomes the event's select value and other becomes its target, as shown by the
            // first handler's check and the cast in second. The later dispatch, made after
            // dispose, adds nothing to the log.
            sender.dispatchEvent("check_box_select", true, other);
            sender.dispatchEvent("check_box_select", false);

            Assert.Equal(new[] { "first True", "second True" }, seen);
            // getEvent hands back the same object for a name on every call, so one event instance
            // is reused by every dispatch of that name.
            Assert.Same(JaltaBexEventManager.getEvent("check_box_select"), JaltaBexEventManager.getEvent("check_box_select"));
        }

        [Fact]
        public void ActionsEaseRepeatAndRunTheirCallbacks()
        {
            var node = square(Color.Red, 0, 0, 10);
            fx.scene.addUIObject(node);
            int done = 0;
            double maxX = 0;
            node.runAction(JaltaBexAction.sequence(
                JaltaBexAction.moveX(100, 1, "easeOutBack"),
                JaltaBexAction.runBlock(() => done++)));
            // Forty steps of 1/30 s cover the 1 s move with time to spare, and x is sampled every
            // frame to catch the overshoot.
            for (int i = 0; i < 40; i++)
            {
                fx.step(1.0 / 30);
                maxX = Math.Max(maxX, node.x);
            }
            Assert.True(maxX > 105, "easeOutBack overshoots before it settles");
            Assert.Equal(100, node.x);
            Assert.Equal(1, done);
            Assert.False(node.hasActions());

            // rotateBy turns from where the node is on each repeat, so it keeps turning.
            node.rotation = 1;
            // Starting from 1, three whole 0.5 s repeats of -1 reach -2, and the extra 0.05 s adds
            // about -0.1, which falls inside the range.
            node.runAction(JaltaBexAction.repeatForever(JaltaBexAction.rotateBy(-1, 0.5)));
            fx.step(1.55);
            Assert.InRange(node.rotation, -2.2f, -1.8f);
            Assert.True(node.hasActions());
            node.removeFromParent(true);
        }

        [Fact]
        public void ClonedAndColorizeActionsRunOnTheirNode()
        {
            var node = square(Color.White, 0, 0, 10);
            fx.scene.addUIObject(node);
            // try/finally takes the node out of the scene even when an assertion fails, so later
            // checks start clean.
            try
            {
                // 0.4 s is twice the 0.2 s move, so x ends exactly on 50 if the clone keeps the
                // original's target and time.
                node.runAction(JaltaBexAction.moveX(50, 0.2).clone());
                fx.step(0.4);
                Assert.Equal(50, node.x);

                // The arguments are the colour, the factor checked as colorFactor, and the
                // duration. The rotation check shows the action changes nothing but colour.
                node.runAction(JaltaBexAction.colorize(Color.Red, 0.5f, 0.2));
                fx.step(0.4);
                Assert.Equal(Color.Red, node.color);
                Assert.Equal(0.5f, node.colorFactor);
                Assert.Equal(0, node.rotation);
            }
            finally
            {
                node.removeFromParent(true);
            }
        }

        [Fact]
        public void ChainedRepeatedAndSelfRemovingActionsRunInFull()
        {
            var node = square(Color.White, 0, 0, 10);
            fx.scene.addUIObject(node);
            try
            {
                // An action started from the completion callback runs.
                node.runAction(JaltaBexAction.moveX(10, 0.1), () => node.runAction(JaltaBexAction.moveY(20, 0.1)));
                fx.step(0.5);
                Assert.Equal(new Vector2(10, 20), node.position);

                // A child that repeats three times does so on each pass of its sequence.
                int ticks = 0;
                // The inner repeat runs its block 3 times for each pass of the one-item sequence,
                // and the outer repeat makes 2 passes, so 3 × 2 = 6.
                node.runAction(JaltaBexAction.repeat(JaltaBexAction.sequence(
                    JaltaBexAction.repeat(JaltaBexAction.runBlock(() => ticks++), 3)), 2));
                fx.step(0.5);
                Assert.Equal(6, ticks);
            }
            finally
            {
                node.removeFromParent(true);
            }

            // A group whose callback removes its node stops there.
            var gone = square(Color.White, 0, 0, 10);
            fx.scene.addUIObject(gone);
            // The block runs in the first step and detaches the node while the 1 s move beside it
            // is still running.
            gone.runAction(JaltaBexAction.group(JaltaBexAction.runBlock(() => gone.removeFromParent(true)), JaltaBexAction.moveX(50, 1)));
            fx.step(0.2);
            Assert.Null(gone.parent);
        }

        [Fact]
        public void NegativeScaleYDrawsTheSpriteUpsideDown()
        {
            // The top half (y below 10) is red and the bottom half is blue.
            var sprite = new JaltaBexSprite(LibraryKit.texture(20, 20, (x, y) => y < 10 ? Color.Red : Color.Blue));
            sprite.setPosition(100, 100);
            sprite.scaleY = -1;
            Assert.Equal(-1, sprite.scaleY);
            int w;
            Color[] px = LibraryKit.drawToTarget(b => sprite.updateDraw(b), out w);
            // The pixels are row-major, so (x, y) is at x + y * w. Blue at row 95 and red at row
            // 105 show the image flipped about its position at 100.
            Assert.Equal(Color.Blue, px[100 + 95 * w]);
            Assert.Equal(Color.Red, px[100 + 105 * w]);
        }

        [Fact]
        public void ContentManagerUnloadDisposesTheTexturesItLoaded()
        {
            // This is a separate manager on the game's content root, so the texture checked is the
            // one this manager loaded and unloaded.
            var content = new JaltaBexContentManager(fx.game1.Services, JaltaBexGame.contentManager.RootDirectory);
            var texture = content.Load<Texture2D>("hex_1");
            content.Unload();
            Assert.True(texture.IsDisposed);
        }

        [Fact]
        public void MovieClipPlaysItsFramesOnceAndTellsWhenDone()
        {
            var names = new[] { "hammer_0001", "hammer_0002", "hammer_0003" };
            var clip = new JaltaBexMovieClip(names, "default");
            clip.setFrameRate(30);
            fx.scene.addUIObject(clip);
            // The clip is stopped right after being added, so the half second that follows must
            // not finish any play.
            clip.stop();
            int complete = 0;
            clip.addEventListener("animation_complete", e => complete++);
            fx.step(0.5);
            Assert.Equal(0, complete);

            clip.gotoAndPlay("default", false);
            // At 30 frames a second, 0.5 s is more than three frames need. The single play ends on
            // hammer_0003 and fires the event exactly once.
            fx.step(0.5);

            Assert.Equal(1, complete);
            Assert.Same(JaltaBexGame.getResource("hammer_0003"), clip.texture);
            clip.removeFromParent(true);
        }

        [Fact]
        public void TextsComeByKeyFromTheLanguageFileAndFallBackToTheKey()
        {
            Assert.Equal("Confirm", JaltaBexLocalizedString.getString("Confirm"));
            Assert.Equal("Top blocks", JaltaBexLocalizedString.getString("top_block"));
            Assert.Equal("no such key", JaltaBexLocalizedString.getString("no such key"));
            // A text built from a key shows the looked-up string.
            Assert.Equal("Top blocks", new JaltaBexText("top_block").text);

            // Under "xx" every lookup falls back to its key. "en" is set again so that the checks
            // that follow see the English texts.
            JaltaBexLocalizedString.setCurrentLocalized("xx");
            Assert.Equal("top_block", JaltaBexLocalizedString.getString("top_block"));
            JaltaBexLocalizedString.setCurrentLocalized("en");
        }

        [Fact]
        public void JsonIsReadFromTheContentFolder()
        {
            var table = JaltaBexGame.getJsonObject<Dictionary<string, string>>("en.json");
            Assert.Equal("Confirm", table["Confirm"]);
            // A missing file gives null rather than an exception.
            Assert.Null(JaltaBexGame.getJsonObject<Dictionary<string, string>>("missing.json"));
            Assert.Equal(3, (int)JaltaBexJSON.parse("{\"a\":[1,2,3]}")["a"][2]);
        }

        [Fact]
        public void MaskNodeShowsItsChildrenOnlyInsideTheMask()
        {
            var mask = new JaltaBexMaskNode(40, 40);
            mask.setPosition(200, 300);
            mask.addChild(square(Color.Red, 0, 0, 200));
            fx.scene.addUIAtTopLayer(mask);
            fx.step(0.1);

            // Reads back the frame the step just drew, row by row, so (x, y) is at y * width + x.
            var pixels = new Color[JaltaBexGame.screenWidth * JaltaBexGame.screenHeight];
            JaltaBexGame.device.GetBackBufferData(pixels);
            Func<int, int, Color> at = (x, y) => pixels[y * JaltaBexGame.screenWidth + x];
            // The 40×40 mask centred on (200, 300) spans x 180 to 220 and y 280 to 320. The
            // 200-wide red square shows at its centre but not 50 pixels to the right or below.
            Assert.Equal(Color.Red, at(200, 300));
            Assert.NotEqual(Color.Red, at(250, 300));
            Assert.NotEqual(Color.Red, at(200, 350));
            mask.removeFromParent(true);

            // A mask with a transparent right half clips to its opaque half.
            var shaped = new JaltaBexMaskNode(40, 40, new JaltaBexSprite(LibraryKit.texture(40, 40, (x, y) => x < 20 ? Color.White : Color.Transparent)));
            shaped.setPosition(200, 300);
            shaped.addChild(square(Color.Red, 0, 0, 200));
            fx.scene.addUIAtTopLayer(shaped);
            fx.step(0.1);
            JaltaBexGame.device.GetBackBufferData(pixels);
            // The opaque half covers x 180 to 199, so x 190 shows red and x 210, in the
            // transparent half, does not.
            Assert.Equal(Color.Red, at(190, 300));
            Assert.NotEqual(Color.Red, at(210, 300));
            shaped.removeFromParent(true);
        }
    }
}
