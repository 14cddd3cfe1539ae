/*
 * Drives the button, check box, slider bar, progress bar and tab group with touches at scene
 * coordinates and asserts the textures, events and values that result. Each test places a control
 * on the shared fixture's UI layer, attaches listeners that collect event types or payloads,
 * replays a touch sequence through LibraryKit, and removes the control in a finally block so a
 * failed assertion never leaves it on the scene for the next test. Nodes are stepped one 1/30 s
 * frame after being added and before any touch arrives.
 */
using System.Collections.Generic;
using JaltaBex;
using Microsoft.Xna.Framework;
using Xunit;

namespace JaltaBexTests
{
    /// <summary>
    /// Tests in one xUnit collection share its fixture and never run in parallel with each other,
    /// which the shared scene requires.
    /// </summary>
    [Collection("game")]
    public class LibraryUIControlsTests
    {
        /// <summary>
        /// One fixture instance serves every test in the collection, so anything a test adds to its
        /// scene stays there unless removed.
        /// </summary>
        private readonly GameFixture fx;

        public LibraryUIControlsTests(GameFixture fx)
        {
            this.fx = fx;
            // xUnit builds a new instance for every test, so settling runs before each one.
            LibraryKit.settle(fx);
        }

        private void touch(string type, float x, float y)
        {
            LibraryKit.touch(fx, type, x, y);
        }

        /// <summary>
        /// Returns the node with its concrete type so callers can reach control-specific members
        /// after placing it.
        /// </summary>
        private T place<T>(T node, float x, float y) where T : JaltaBexNode
        {
            node.setPosition(x, y);
            fx.scene.addUIObject(node);
            fx.step(1.0 / 30);
            return node;
        }

        /// <summary>
        /// All requested types append to one list, so the order of events across types is kept;
        /// each entry is the event's own type.
        /// </summary>
        private static List<string> record(JaltaBexEventDispatcher d, params string[] types)
        {
            var list = new List<string>();
            foreach (string t in types)
                d.addEventListener(t, e => list.Add(e.type));
            return list;
        }

        [Fact]
        public void ButtonSwapsTexturesAndSendsEndedInsideAndCancelOutside()
        {
            // btn takes its normal texture first and its pressed texture third, while plain gets a
            // single texture and is used for the no-down-texture path.
            var btn = place(new JaltaBexButton("s1_btn_1", null, "s1_btn_2"), 150, 150);
            var plain = place(new JaltaBexButton(JaltaBexGame.getResource("s1_btn_3")), 300, 150);
            var events = record(btn, "touch_began", "touch_ended", "touch_cancel");
            // The button's first child is the sprite whose texture the assertions follow.
            var sprite = btn.children[0] as JaltaBexSprite;
            try
            {
                // (160, 140) is off centre but still inside the button placed at (150, 150).
                touch("touch_began", 160, 140);
                Assert.Same(JaltaBexGame.getResource("s1_btn_2"), sprite.texture);
                touch("touch_ended", 160, 140);
                Assert.Same(JaltaBexGame.getResource("s1_btn_1"), sprite.texture);
                // A press inside followed by a release at x 250, outside the button, gives
                // touch_cancel rather than touch_ended, and the next release has no press pending,
                // so four events are recorded in all.
                touch("touch_began", 150, 150);
                touch("touch_ended", 250, 150);
                touch("touch_ended", 150, 150);   // no press: nothing
                Assert.Equal(new[] { "touch_began", "touch_ended", "touch_began", "touch_cancel" }, events.ToArray());

                // A press ended by a move that a container hands on leaves the button released, so
                // a new up texture shows.
                touch("touch_began", 160, 140);
                // The move is passed straight to the button, as a container does, instead of going
                // through the touch helper.
                btn.updateTouchEvent("touch_move", new Vector2(160, 140));
                btn.setTextureUp("s1_btn_3");
                Assert.Same(JaltaBexGame.getResource("s1_btn_3"), sprite.texture);

                // Resizing scales the text with the button and keeps its colour.
                btn.setText("Go");
                btn.setTextColor(Color.Yellow);
                float fontSize = btn.txt.fontSize;
                // Doubling both sides doubles the font size, e.g. 20 becomes 40, while the colour
                // set earlier stays.
                btn.setButtonSize(new Vector2(btn.width * 2, btn.height * 2));
                Assert.Equal(fontSize * 2, btn.txt.fontSize);
                Assert.Equal(Color.Yellow, btn.txt.fontColor);

                // Without a down texture a release inside pulses the scale instead.
                touch("touch_began", 300, 150);
                touch("touch_ended", 300, 150);
                // Pending actions on plain show the scale pulse started by the release.
                Assert.True(plain.hasActions());
            }
            finally
            {
                btn.removeFromParent(true);
                plain.removeFromParent(true);
            }
        }

        [Fact]
        public void CheckBoxTogglesOnEachTapAndSendsItsState()
        {
            // The box starts selected: the first tap turns it off and hides its second child, and
            // the second tap turns it back on.
            var box = place(new JaltaBexCheckBox("s1_btn_1", "icon_play", "Sound"), 150, 150);
            var selects = new List<bool>();
            box.addEventListener(JaltaBexCheckBoxEvent.CheckBoxSelect, e => selects.Add((e as JaltaBexCheckBoxEvent).select));
            try
            {
                touch("touch_began", 150, 150);
                touch("touch_ended", 150, 150);
                Assert.False(box.select);
                Assert.False(box.children[1].isVisible);
                touch("touch_began", 150, 150);
                touch("touch_ended", 150, 150);
                Assert.Equal(new[] { false, true }, selects.ToArray());
                Assert.True(box.children[1].isVisible);
            }
            finally
            {
                box.removeFromParent(true);
            }
        }

        [Fact]
        public void SliderBarFollowsTheDragAlongTheBarAndSendsItsProgress()
        {
            var slider = place(new JaltaBexSliderBar("s1_score_bg", "s1_score_mask", "red_notice"), 150, 150);
            // With the slider centred at x 150 and set to 50, the thumb starts at the centre, so
            // half is the distance from there to either end of the bar.
            float half = slider.barWidth / 2;
            var progress = new List<float>();
            slider.addEventListener(JaltaBexSliderBarEvent.SliderProgressChange, e => progress.Add((e as JaltaBexSliderBarEvent).progress));
            try
            {
                slider.setSliderPercent(50);
                fx.step(1.0 / 30);
                touch("touch_began", 150, 150);
                // Moving a quarter of the bar width right of centre gives 0.5 + 0.25 = 0.75.
                touch("touch_move", 150 + half / 2, 150);
                // 150 + 3·half is two half-widths past the end, so progress is clamped to 1.
                touch("touch_move", 150 + half * 3, 150);   // stops at the end of the bar
                touch("touch_ended", 150 + half * 3, 150);
                touch("touch_move", 100, 150);   // released: ignored
                Assert.Equal(new[] { 0.75f, 1f }, progress.ToArray());
                // percent is on a 0 to 100 scale while the event's progress runs from 0 to 1.
                Assert.Equal(100f, slider.percent);
            }
            finally
            {
                slider.removeFromParent(true);
            }
        }

        [Fact]
        public void ProgressBarShowsItsForegroundMovedByTheClampedProgress()
        {
            // Not placed on the scene, so it is disposed directly at the end instead of removed.
            var bar = new JaltaBexProgressBar("s1_score_bg", "s1_score_mask", 0.25f);
            var bg = JaltaBexGame.getResource("s1_score_bg");
            Assert.Contains(bar.fgNode, bar.children);
            // The foreground is offset by progress times the background width: 0.25 of width w
            // gives x = 0.25w.
            Assert.Equal(0.25f * bg.Width, bar.fgNode.x);
            // 250 on the percent scale would be 2.5, which is clamped to 1, moving the foreground
            // a full width.
            bar.percent = 250;
            Assert.Equal(1f, bar.progress);
            Assert.Equal(bg.Width, bar.fgNode.x);
            bar.setProgressText("Loading");
            // The text sits at x 0, half the background height plus 6 from the centre on the
            // negative y side.
            Assert.Equal(new Vector2(0, -bg.Height / 2f - 6), bar.text.position);
            bar.dispose();
        }

        [Fact]
        public void TabGroupSelectsTheTappedTabAndSendsItsIndexOnce()
        {
            // The group uses s1_btn_1 for normal tabs and s1_btn_2 for the selected one; the final
            // argument is the gap between tabs, which is why step is the width plus 2.
            var tabs = place(new JaltaBexTabGroup("s1_btn_1", "s1_btn_2", new[] {
                new JaltaBexTabInfo("A", Color.Yellow, Color.Gray),
                new JaltaBexTabInfo("icon_play"),
                new JaltaBexTabInfo("C", Color.Yellow, Color.Gray) }, 2), 200, 150);
            var indexes = new List<int>();
            tabs.addEventListener(JaltaBexTabGroupEvent.TabIndexChange, e => indexes.Add((e as JaltaBexTabGroupEvent).index));
            var first = tabs.children[0] as JaltaBexButton;
            var third = tabs.children[2] as JaltaBexButton;
            try
            {
                float step = JaltaBexGame.getResource("s1_btn_1").Width + 2;
                // Three tabs centred on the group sit one step apart, e.g. a width of 100 gives
                // -102, 0 and 102.
                Assert.Equal(new[] { -step, 0f, step }, tabs.children.ConvertAll(c => c.x).ToArray());   // centred
                Assert.Equal(Color.Yellow, first.txt.fontColor);

                // x 200 + step falls on the third tab.
                touch("touch_began", 200 + step, 150);
                touch("touch_ended", 200 + step, 150);
                // The second tap on the now-selected tab sends nothing, so index 2 is recorded
                // once.
                touch("touch_began", 200 + step, 150);   // the selected tab takes no touch
                touch("touch_ended", 200 + step, 150);
                Assert.Equal(new[] { 2 }, indexes.ToArray());
                Assert.Equal(2, tabs.curTabIndex);
                Assert.Equal(Color.Yellow, third.txt.fontColor);
                Assert.Equal(Color.Gray, first.txt.fontColor);
                Assert.Same(JaltaBexGame.getResource("s1_btn_1"), (first.children[0] as JaltaBexSprite).texture);
                Assert.Same(JaltaBexGame.getResource("s1_btn_2"), (third.children[0] as JaltaBexSprite).texture);

                // A button added later joins the centred row and can be selected.
                tabs.addButton(new JaltaBexButton("s1_btn_1"));
                fx.step(1.0 / 30);
                touch("touch_began", 200 + step * 1.5f, 150);
                touch("touch_ended", 200 + step * 1.5f, 150);
                Assert.Equal(new[] { 2, 3 }, indexes.ToArray());
            }
            finally
            {
                tabs.removeFromParent(true);
            }
        }
    }
}
