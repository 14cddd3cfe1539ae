/*
 * Drives the scroll widgets with simulated touches on the shared scene and checks their clipping,
 * scrolling, snapping and event reports. Each test builds a widget, places it, adds it to the
 * scene's UI and removes it in a finally block. Listeners record events as "state:id" strings so
 * the order of item touches can be compared as one array. Taps go through LibraryKit.touch. drag
 * also moves the mouse and sends a touch_move, so the widget sees the pointer at its end point
 * before the release. The expected coordinates come from each widget's size, position and row or
 * column size, as the comments work out.
 */
using System.Collections.Generic;
using JaltaBex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JaltaBexTests
{
    [Collection("game")]
    public class LibraryScrollTests
    {
        private readonly GameFixture fx;

        public LibraryScrollTests(GameFixture fx)
        {
            this.fx = fx;
            // Runs before every test, since xUnit makes a new instance per test method.
            LibraryKit.settle(fx);
        }

        private void touch(string type, float x, float y)
        {
            LibraryKit.touch(fx, type, x, y);
        }

        /// <summary>
        /// A press at (x, y), the pointer dragged to (x2, y2) and held for a second, a release, and
        /// a second to settle.
        /// </summary>
        private void drag(float x, float y, float x2, float y2)
        {
            touch("touch_began", x, y);
            // The end point is set on the mouse and also sent as a touch_move event.
            Mouse.SetPosition((int)x2, (int)y2);
            fx.scene.updateTouchEvent("touch_move", new Vector2(x2, y2));
            // The one-second hold and the one-second settle give the widget time to move and come
            // to rest before the caller checks it.
            fx.step(1);
            touch("touch_ended", x2, y2);
            fx.step(1);
        }

        [Fact]
        public void ScrollLayerClipsItsItemsScrollsByDragAndReportsTouchedItems()
        {
            // 200 x 100 at (200, 300), one column of 50 px rows: rows show from y 250 to 350.
            var list = new JaltaBexScrollLayer(200, 100, 200, 50, 1);
            // Six rows of 50 make 300 units of content in a view 100 high, so two rows show at a
            // time.
            for (int i = 0; i < 6; i++)
            {
                var item = new JaltaBexScrollItem();
                // Each row is a red sprite 180 by 40, narrower than the 200-wide view.
                item.addChild(new JaltaBexSprite(Color.Red) { size = new Vector2(180, 40) });
                list.addScorllItem(item);
            }
            list.setPosition(200, 300);
            fx.scene.addUIObject(list);
            var touched = new List<string>();
            list.addEventListener(JaltaBexScrollLayerEvent.TouchItem, e =>
                touched.Add((e as JaltaBexScrollLayerEvent).touchState + ":" + (e.target as JaltaBexScrollItem).id));
            try
            {
                // Steps once before drawing and touching, so the layer has been updated at its new
                // position.
                fx.step(0.1);
                int w;
                // The drawn target comes back as one colour per pixel, indexed x + y * w.
                Color[] px = LibraryKit.drawToTarget(b => list.updateDraw(b), out w);
                Assert.Equal(Color.Red, px[200 + 325 * w]);          // row 1
                Assert.Equal(0, px[200 + 375 * w].A);                // row 2 lies below the mask

                // Items are numbered from 0: item 0 fills 250 to 300 and item 1 fills 300 to 350,
                // so a tap at 325 hits item 1.
                touch("touch_began", 200, 325);
                touch("touch_ended", 200, 325);
                // The drag starts on item 1, so its began is reported; moving before the release
                // turns that release into touch_cancel rather than touch_ended.
                drag(200, 340, 200, 240);                             // up by 100: two rows
                // After moving up by 100, item 2 fills 250 to 300, so the tap at 275 hits it.
                touch("touch_began", 200, 275);
                touch("touch_ended", 200, 275);
                Assert.Equal(new[] { "touch_began:1", "touch_ended:1", "touch_began:1", "touch_cancel:1",
                    "touch_began:2", "touch_ended:2" }, touched.ToArray());
            }
            finally
            {
                list.removeFromParent(true);
            }
        }

        [Fact]
        public void ScrollLayerGridFindsItsCentredItemsAndPassesTouchesToTheirControls()
        {
            // 300 wide at (250, 300) with two 50 px columns: the grid is centred, so the first
            // row's items sit at x 225 and 275, y 275. The first takes no touches.
            var list = new JaltaBexScrollLayer(300, 100, 50, 50, 2);
            // touchChildren lets a touch on an item also reach the controls inside it, here the
            // button.
            list.touchChildren = true;
            // Item 0 has touches turned off.
            list.addScorllItem(new JaltaBexScrollItem { isTouchEnabled = false });
            var item = new JaltaBexScrollItem();
            var button = new JaltaBexButton(LibraryKit.texture(40, 40, (x, y) => Color.Red));
            item.addChild(button);
            list.addScorllItem(item);
            list.setPosition(250, 300);
            fx.scene.addUIObject(list);
            var touched = new List<string>();
            list.addEventListener(JaltaBexScrollLayerEvent.TouchItem, e =>
                touched.Add((e as JaltaBexScrollLayerEvent).touchState + ":" + (e.target as JaltaBexScrollItem).id));
            var clicks = new List<string>();
            button.addEventListener("touch_ended", e => clicks.Add(e.type));
            try
            {
                fx.step(0.1);
                // x 275 is the centre of the second column, so the tap falls on item 1 and on its
                // 40 by 40 button.
                touch("touch_began", 275, 275);
                touch("touch_ended", 275, 275);
                // One tap gives both the item's began and ended events and the button's own
                // touch_ended.
                Assert.Equal(new[] { "touch_began:1", "touch_ended:1" }, touched.ToArray());
                Assert.Equal(new[] { "touch_ended" }, clicks.ToArray());
            }
            finally
            {
                list.removeFromParent(true);
            }
        }

        [Fact]
        public void StepScrollLayerSnapsTheDraggedItemsToTheNearestStep()
        {
            var layer = new JaltaBexStepScrollLayer(5, 500, 100);   // items 50 apart
            for (int i = 0; i < 5; i++)
                layer.addScorllItem(new JaltaBexScrollItem());
            layer.setPosition(262, 400);
            fx.scene.addUIObject(layer);
            var steps = new List<int>();
            // Records every step index the layer reports; only the last one is checked.
            layer.addEventListener(JaltaBexStepScrollLayerEvent.StepIndexChange, e => steps.Add((e as JaltaBexStepScrollLayerEvent).index));
            try
            {
                fx.step(1.0 / 30);
                drag(262, 400, 142, 400);   // 120 left: rests at 100, item 2
                fx.step(1);
                // Item 2 ends centred at local x 0 and scaled to about 2 (to one decimal), while
                // item 0, away from the centre, keeps a scale of 1.
                Assert.Equal(2, steps[steps.Count - 1]);
                Assert.Equal(0f, layer.children[2].x, 0);
                Assert.Equal(2f, layer.children[2].scaleX, 1);
                Assert.Equal(1f, layer.children[0].scaleX);

                // setSelectIndex moves to item 4 with no drag, and two seconds let it come to rest
                // at the centre.
                layer.setSelectIndex(4);
                fx.step(2);
                Assert.Equal(0f, layer.children[4].x, 0);
            }
            finally
            {
                layer.removeFromParent(true);
            }
        }

        [Fact]
        public void ScrollTextWrapsItsTextScrollsByDragAndReportsATap()
        {
            // A view 200 wide and 60 high; the long text wraps inside the 200.
            var text = new JaltaBexScrollText(200, 60, 20);
            text.setText("one two three four five six seven eight nine ten eleven twelve thirteen");
            text.setPosition(200, 300);
            fx.scene.addUIObject(text);
            var events = new List<string>();
            text.addEventListener("touch_ended", e => events.Add(e.type));
            text.addEventListener("touch_cancel", e => events.Add(e.type));
            try
            {
                int lines = text.getLineCount();
                Assert.True(lines > 3);
                Assert.True(text.textArea.getTextSize().X <= 200);
                fx.step(1.0 / 30);
                // The text starts at -30, which is minus half the view's 60 height.
                Assert.Equal(-30f, text.textArea.y);

                drag(200, 320, 200, 300);
                // Dragging up by 20 moves the text by the same 20, from -30 to -50.
                Assert.Equal(-50f, text.textArea.y, 0);
                drag(200, 300, 200, 300 - 1000);   // springs back to the last line
                // At rest the text's last line lines up with the bottom of the view: 60 - text
                // height - 30, so a text 120 high rests at -90.
                Assert.Equal(60 - text.textArea.getTextSize().Y - 30, text.textArea.y, 0);

                // A release at the point of the press gives touch_ended; a release 200 lower,
                // outside the 60-high view, gives touch_cancel instead.
                touch("touch_began", 200, 300);
                touch("touch_ended", 200, 300);
                touch("touch_began", 200, 300);
                touch("touch_ended", 200, 500);
                Assert.Equal(new[] { "touch_ended", "touch_cancel" }, events.GetRange(events.Count - 2, 2).ToArray());
            }
            finally
            {
                text.removeFromParent(true);
            }
        }
    }
}
