/*
 * Drives the joystick, joypad and keyboard controls through the shared game fixture. Touches are
 * fed in through LibraryKit.touch, and keyboard state is faked by editing MonoGame's internal key
 * list. fx.step advances frames so the controls update. Each test adds its control to the scene's
 * UI layer and removes it in a finally block, so later tests sharing the fixture see an unchanged
 * scene.
 */
using System.Collections.Generic;
using System.Reflection;
using JaltaBex;
using JaltaBex.Control;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JaltaBexTests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, which these tests rely on since
    /// they share one game, scene and keyboard.
    /// </summary>
    [Collection("game")]
    public class LibraryControlTests
    {
        private readonly GameFixture fx;

        public LibraryControlTests(GameFixture fx)
        {
            this.fx = fx;
            // Runs before every test, because xUnit builds a new instance of the class per test.
            LibraryKit.settle(fx);
        }

        private void touch(string type, Vector2 pos)
        {
            LibraryKit.touch(fx, type, pos.X, pos.Y);
        }

        [Fact]
        public void JoyStickKnobFollowsTheDragWithinItsHolder()
        {
            var stick = new JaltaBexJoyStick("hex_1", "hex_2");   // holder 100 px wide
            stick.setPosition(150, 150);
            fx.scene.addUIObject(stick);
            try
            {
                fx.step(1.0 / 30);
                touch("touch_began", new Vector2(150, 150));
                Assert.False(stick.touched);   // still in the dead zone
                touch("touch_move", new Vector2(180, 150));
                Assert.True(stick.touched);
                // A 30 px drag right of the centre gives 30 / 50 = 0.6, the offset divided by half
                // the holder's width.
                Assert.Equal(30f / 50f, stick.velocityX, 3);
                Assert.Equal(JaltaBexJoyStickState.Right, stick.drection);

                touch("touch_move", new Vector2(150, 350));   // pulled back onto the 50 px circle
                Assert.Equal(0f, stick.velocityX, 3);
                // The 200 px downward drag is held to 50 px. The test expects the clamped offset
                // over 55 vertically, while the horizontal case above divides by 50. A degree of
                // 90 is straight down, since screen y grows downward.
                Assert.Equal(50f / 55f, stick.velocityY, 3);
                Assert.Equal(90f, stick.degree, 3);
                Assert.Equal(JaltaBexJoyStickState.Down, stick.drection);

                // Deactivating must zero both velocity components, even though the last drag left
                // the knob off centre.
                stick.deactivate();
                Assert.Equal(Vector2.Zero, new Vector2(stick.velocityX, stick.velocityY));
                stick.activate();
                touch("touch_began", new Vector2(150, 150));
                touch("touch_move", new Vector2(180, 150));
                // Ending the touch far from the centre still resets velocity and touched; the end
                // position doesn't count as a drag.
                touch("touch_ended", new Vector2(150, 350));
                Assert.Equal(Vector2.Zero, new Vector2(stick.velocityX, stick.velocityY));
                Assert.False(stick.touched);

                // A new skin takes the place of the old sprites.
                stick.changeSkin("hex_3", "hex_4");
                // Only two children after the change shows the old sprites were removed rather
                // than kept beside the new ones.
                Assert.Equal(2, stick.children.Count);
            }
            finally
            {
                stick.removeFromParent(true);
            }
        }

        [Fact]
        public void JoyPadSendsPressAndReleaseOfEachDirectionItIsDraggedThrough()
        {
            var pad = new JaltaBexJoyPad("hex_1", "hex_2");
            pad.setPosition(150, 150);
            fx.scene.addUIObject(pad);
            var states = new List<JaltaBexJoyPadState>();
            pad.addEventListener(JaltaBexJoyPadEvent.JoyPadStateChange, e => states.Add((e as JaltaBexJoyPadEvent).state));
            try
            {
                fx.step(1.0 / 30);
                // The press starts 30 px right of centre and the next move stays on the right, so
                // only one Right is sent. The move below the centre then sends RightRelease
                // followed by Down. The pad only reports changes of direction.
                touch("touch_began", new Vector2(180, 150));
                touch("touch_move", new Vector2(185, 152));
                touch("touch_move", new Vector2(150, 190));
                touch("touch_ended", new Vector2(150, 190));
                // With no touch held, a move over the left side produces no event.
                touch("touch_move", new Vector2(110, 150));   // no press: ignored

                Assert.Equal(new[] { JaltaBexJoyPadState.Right, JaltaBexJoyPadState.RightRelease,
                    JaltaBexJoyPadState.Down, JaltaBexJoyPadState.DownRelease }, states.ToArray());
            }
            finally
            {
                pad.removeFromParent(true);
            }
        }

        [Fact]
        public void KeyBoardSendsKeyDownAndKeyUpForTheDesktopKeys()
        {
            // DesktopGL keeps the pressed keys in a list that its SDL key events fill.
            var pressed = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var events = new List<string>();
            // The recorded strings take the form "key_down:Left", which is what the assert
            // compares against.
            JaltaBexEventHandler handler = e => events.Add(e.type + ":" + (e as JaltaBexKeyBoardEvent).key);
            JaltaBexKeyBoard.current.addEventListener(JaltaBexKeyBoardEvent.KeyDown, handler);
            JaltaBexKeyBoard.current.addEventListener(JaltaBexKeyBoardEvent.KeyUp, handler);
            try
            {
                pressed.Add(Keys.Left);
                // One frame after each change lets the keyboard compare the key list with the
                // previous frame and send a down event per new key.
                fx.step(0.1);
                pressed.Add(Keys.Space);
                fx.step(0.1);
                pressed.Remove(Keys.Left);
                pressed.Remove(Keys.Space);
                fx.step(0.1);
                // Both keys released in the same frame give key_up for Space before Left; the
                // assert fixes that order.
                Assert.Equal(new[] { "key_down:Left", "key_down:Space", "key_up:Space", "key_up:Left" }, events.ToArray());
            }
            finally
            {
                // The key list is static inside MonoGame, so it is emptied to keep later tests
                // from seeing held keys. The handlers are removed because the keyboard instance is
                // shared.
                pressed.Clear();
                JaltaBexKeyBoard.current.removeEventListener(JaltaBexKeyBoardEvent.KeyDown, handler);
                JaltaBexKeyBoard.current.removeEventListener(JaltaBexKeyBoardEvent.KeyUp, handler);
            }
        }
    }
}
