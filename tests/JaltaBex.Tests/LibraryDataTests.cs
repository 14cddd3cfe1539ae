/*
 * Saves one value of each supported type with one JaltaBexGameData and reads all of them back with
 * a fresh instance pointed at the same folder, then checks clearing and folder switching. A second
 * test pins the outputs of the string, time, color, list, random and math helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaBex;
using Microsoft.Xna.Framework;
using Xunit;

namespace JaltaBexTests
{
    [Collection("game")]
    public class LibraryDataTests
    {
        private readonly GameFixture fx;

        public LibraryDataTests(GameFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void GameDataReadsBackEveryValueTypeAfterASaveAndANewStart()
        {
            var data = new JaltaBexGameData();
            data.setContentDirectory("Content/LibraryData");
            // The values cover edge cases: a negative int, 2^40 (beyond 32 bits), an empty string,
            // a string with a space, and an empty inner list.
            data.setGameData("int", -42);
            data.setGameData("float", 1.25f);
            data.setGameData("double", 2.000001);
            data.setGameData("long", 1L << 40);
            data.setGameData("str", "hello world");
            data.setGameData("empty", "");
            data.setGameData("ints", new[] { 1, 2, 3 });
            data.setGameData("strs", new[] { "a", "b c" });
            data.setGameData("intDict", new Dictionary<string, int> { { "x", 1 }, { "y", -2 } });
            data.setGameData("strDict", new Dictionary<string, string> { { "k", "v" } });
            data.setGameData("grid", new List<List<int>> { new List<int> { 1, 2 }, new List<int>(), new List<int> { 3 } });
            data.saveCurGameData(0);

            // A separate instance proves the values come from what was saved, not from memory.
            var again = new JaltaBexGameData();
            again.setContentDirectory("Content/LibraryData");
            again.readCurGameData(fx.game);
            Assert.Equal(-42, again.getIntData("int"));
            Assert.Equal(1.25f, again.getFloatData("float"));
            Assert.Equal(2.000001, again.getDoubleData("double"));
            Assert.Equal(1L << 40, again.getLongData("long"));
            Assert.Equal("hello world", again.getStrData("str"));
            Assert.Equal("", again.getStrData("empty"));
            Assert.Equal(new[] { 1, 2, 3 }, again.getIntArrData("ints"));
            Assert.Equal(new[] { "a", "b c" }, again.getStrArrData("strs"));
            Assert.Equal(new Dictionary<string, int> { { "x", 1 }, { "y", -2 } }, again.getIntDictData("intDict"));
            Assert.Equal(new Dictionary<string, string> { { "k", "v" } }, again.getStrDictData("strDict"));
            Assert.Equal(new[] { new[] { 1, 2 }, new int[0], new[] { 3 } }, again.getListListIntData("grid").Select(r => r.ToArray()).ToArray());

            again.removeGameData();
            // What is set after the clear stays through a switch to another folder and back.
            again.setGameData("new", 1);
            again.setContentDirectory("Content/LibraryOther");
            again.setContentDirectory("Content/LibraryData");
            // After the clear, a key that was saved earlier reads as null.
            Assert.Null(again.getGameData("int"));
            Assert.Equal(1, again.getIntData("new"));
            again.removeGameData();
            var cleared = new JaltaBexGameData();
            cleared.setContentDirectory("Content/LibraryData");
            // After the second clear, a fresh instance reading the folder gets nothing back, so
            // the clear reaches what was stored as well as the in-memory values.
            Assert.Empty(cleared.readCurGameData(fx.game));
        }

        [Fact]
        public void UtilsExtensionsRandomAndMathGiveTheirValues()
        {
            // 7 is padded with leading zeros to 3 digits.
            Assert.Equal("007", JaltaBexUtils.toIntStr(7, 3));
            // 3.14159 is cut to 2 decimals as 3.14.
            Assert.Equal("3.14", JaltaBexUtils.toFloatStr(3.14159, 2));
            Assert.Equal("key_en", JaltaBexUtils.toEnglishStr("key"));
            var when = new DateTime(2021, 6, 7, 8, 9, 10);
            // The round trip through a timestamp must keep the time to the second.
            Assert.Equal(when, JaltaBexUtils.convertTimeStampToDateTime(JaltaBexUtils.getTimeStamp(when)));

            // 3725 s is 1 h 2 min 5 s, and each part is shown with two digits.
            Assert.Equal("01:02:05", 3725.0.toHMSString());
            // With no hour field the hour goes into the minutes: 60 + 2 = 62.
            Assert.Equal("62:05", 3725.0.toMSString());
            // The hex pairs FF, 80 and 00 become 255, 128 and 0.
            Assert.Equal(new Color(255, 128, 0), "#FF8000".toColor());
            var list = new List<object> { 1, "a" };
            list.removeAll();
            Assert.Empty(list);

            for (int i = 0; i < 100; i++)
            {
                float r = JaltaBexRandom.random();
                // random() is expected below 1, and random(3, 5) only yields 3 or 4, so the upper
                // bound is exclusive.
                Assert.InRange(r, 0f, 0.9999f);
                Assert.InRange(JaltaBexRandom.random(3, 5), 3, 4);
            }
            // Sorted, the array must be exactly 0 to 5, so it is a permutation with no repeats or
            // gaps.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, JaltaBexRandom.getRandomArr(6).OrderBy(v => v).ToArray());
            Assert.Equal(Math.PI, JaltaBexMath.PI, 5);
        }
    }
}
