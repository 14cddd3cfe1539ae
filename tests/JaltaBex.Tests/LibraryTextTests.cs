/*
 * Checks text measurement and drawing with bitmap and sprite fonts, word wrapping in text areas,
 * and nine-slice scaling of a sprite. The bitmap font test writes a page image and an XML font
 * description through LibraryKit, draws a text node and reads its pixels back by x + y * width.
 * Expected sizes are each glyph's xadvance scaled by fontSize over the font's own size. The
 * content file a test writes is deleted in a finally block.
 */
using System;
using System.IO;
using JaltaBex;
using Microsoft.Xna.Framework;
using Xunit;

namespace JaltaBexTests
{
    [Collection("game")]
    public class LibraryTextTests
    {
        private readonly GameFixture fx;

        public LibraryTextTests(GameFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// XML for a three-glyph font on one 32 by 16 page: A (id 65) advances 10, B (66) advances
        /// 12 and ? (63) advances 8, all 16 high with no offsets.
        /// </summary>
        private const string fnt =
            "<?xml version=\"1.0\"?><font><info face=\"Lib\" size=\"16\" outline=\"0\"/>" +
            "<pages><page id=\"0\" file=\"lib_font_0.png\"/></pages><chars count=\"3\">" +
            "<char id=\"65\" x=\"0\" y=\"0\" width=\"10\" height=\"16\" xoffset=\"0\" yoffset=\"0\" xadvance=\"10\"/>" +
            "<char id=\"66\" x=\"10\" y=\"0\" width=\"12\" height=\"16\" xoffset=\"0\" yoffset=\"0\" xadvance=\"12\"/>" +
            "<char id=\"63\" x=\"22\" y=\"0\" width=\"8\" height=\"16\" xoffset=\"0\" yoffset=\"0\" xadvance=\"8\"/>" +
            "</chars></font>";

        [Fact]
        public void TextWithABitmapFontFromContentIsMeasuredAndDrawnWithItsGlyphs()
        {
            // Glyph A is red, B is blue, ? is green on the font's page.
            LibraryKit.resource("lib_font_0", 32, 16, (x, y) => x < 10 ? Color.Red : x < 22 ? Color.Blue : Color.Green);
            string file = LibraryKit.contentFile("lib_font.fnt", fnt);
            try
            {
                var text = new JaltaBexText("AB");   // measured first with the scene's sprite font
                text.setBmpFont("lib_font");
                text.fontSize = 32;                  // twice the font's size
                text.setPosition(100, 100);
                // A fontSize of 32 over the font's 16 doubles every advance: (10 + 12) * 2 = 44
                // wide and 16 * 2 = 32 high.
                Assert.Equal(new Vector2(44, 32), text.size);

                var holder = new JaltaBexContainer();
                holder.addChild(text);
                int w;
                Color[] px = LibraryKit.drawToTarget(b => holder.updateDraw(b), out w);
                Assert.Equal(Color.Red, px[80 + 100 * w]);   // centred at 100: A 78..98, B 98..122
                Assert.Equal(Color.Blue, px[120 + 100 * w]);
                // Past B's right end at 122 nothing is drawn.
                Assert.Equal(0, px[124 + 100 * w].A);

                text.text = "A?";
                // ? advances 8, so "A?" is (10 + 8) * 2 = 36 wide.
                Assert.Equal(new Vector2(36, 32), text.size);

                var song = new JaltaBexText("Hi");
                song.setBmpFont(JaltaBexBmpFont.defaultFont);   // the embedded Song font, 12 px
                song.fontSize = 12;
                Assert.Equal("Song", JaltaBexBmpFont.defaultFont.name);
                // In the default bitmap font at fontSize 12, each glyph of "Hi" advances 7, so the
                // text is 14 wide.
                Assert.Equal(new Vector2(7 + 7, 12), song.size);

                // Back on a sprite font, the text is measured and sized by that font.
                var font = JaltaBexGame.defaultFont;
                song.setSpriteFont(font);
                // A sprite font's measurement is scaled by fontSize over its line spacing; at
                // fontSize 12, a font with line spacing 24 halves it.
                Assert.Equal(font.MeasureString("Hi") * (12f / font.LineSpacing), song.size);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TextAreaWrapsAtItsWidthAndCountsEveryLine()
        {
            // The area is 100 wide with a font size of 16, which matches the plain text it is
            // compared with below.
            var area = new JaltaBexTextArea(100, 16);
            area.setText("wrap this text at a hundred units please");
            Assert.True(area.getLineCount() >= 3);
            Assert.True(area.getTextSize().X <= 100);

            // Newlines break lines, and appendText adds to the existing text instead of replacing
            // it.
            area.setText("one\ntwo");
            Assert.Equal(2, area.getLineCount());
            area.appendText("\nthree");
            Assert.Equal(3, area.getLineCount());
            Assert.Equal("one\ntwo\nthree", area.text);
            // The area is as tall as a plain text with the same three lines, so its line breaks
            // add no extra height.
            Assert.Equal(area.getTextSize().Y, new JaltaBexText("one\ntwo\nthree") { fontSize = 16 }.getTextSize().Y);

            // A character wider than the area takes a line of its own.
            var narrow = new JaltaBexTextArea(4, 40);
            // Runs on a task with a 5-second wait, so the test fails instead of blocking if
            // wrapping a 4-wide area does not finish.
            Assert.True(System.Threading.Tasks.Task.Run(() => narrow.setText("ab")).Wait(5000));
            // Each of the two characters takes its own line.
            Assert.Equal(2, narrow.getLineCount());
        }

        [Fact]
        public void Scale9GridKeepsTheCornersWhenTheSpriteIsResized()
        {
            // 32 x 32: 8 px red corners, green edges, blue centre.
            Func<int, bool> edge = v => v < 8 || v >= 24;
            var tex = LibraryKit.texture(32, 32, (x, y) => edge(x) && edge(y) ? Color.Red : edge(x) || edge(y) ? Color.Green : Color.Blue);
            var sprite = new JaltaBexSprite(tex);
            // The rectangle marks the stretchable centre; the 8-pixel border around it keeps its
            // size when the sprite is resized.
            sprite.scale9Grid = new Rectangle(8, 8, 16, 16);
            sprite.size = new Vector2(100, 50);
            sprite.setPosition(100, 100);   // covers 50..150 x 75..125
            Assert.Equal(new Vector2(100, 50), sprite.size);

            int w;
            Color[] px = LibraryKit.drawToTarget(b => sprite.updateDraw(b), out w);
            Func<int, int, Color> at = (x, y) => px[x + y * w];
            // 52,77 lies 2 in from the top-left, inside the unscaled corner; 55,100 is in the left
            // edge strip; 60,100 is past the 8-pixel border, in the stretched centre.
            Assert.Equal(Color.Red, at(52, 77));
            Assert.Equal(Color.Green, at(55, 100));
            Assert.Equal(Color.Blue, at(60, 100));
            Assert.Equal(Color.Green, at(100, 122));
            // 147,122 is in the bottom-right corner, and 151 is past the sprite's right end at
            // 150.
            Assert.Equal(Color.Red, at(147, 122));
            Assert.Equal(0, at(151, 100).A);
        }
    }
}
