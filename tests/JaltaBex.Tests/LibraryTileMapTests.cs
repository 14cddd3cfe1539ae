/*
 * Covers the tile-map parts: atlas rebuilding, tile and object layers, terrain matching, frame
 * animation, the camera, transfer collision areas and the day-time clock. Tests that need content
 * write temporary images or JSON through LibraryKit and delete the JSON in finally blocks; the
 * others build their data in code. Layers are updated with the map offset and a view rectangle
 * before drawing, and then their visibility and draw counts are read. The clock tests feed
 * GameTime values built from the current game time. One test switches the process time zone with
 * setTimeZone and restores the old one afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using JaltaBex;
using JaltaBex.TileMap;
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JaltaBexTests
{
    [Collection("game")]
    public class LibraryTileMapTests
    {
        private readonly GameFixture fx;

        public LibraryTileMapTests(GameFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void ResetTextureAtlasSpacesTilesAndBleedsTheirEdges()
        {
            // Two 16px tiles (red, blue) in one row; the last 4 rows are a partial row.
            LibraryKit.resource("lib_tiles", 32, 20, (x, y) => x < 16 ? Color.Red : Color.Blue);
            string json = LibraryKit.contentFile("lib_tiles.json", "{\"margin\":0,\"spacing\":0,\"tilewidth\":16,\"tileheight\":16}");
            try
            {
                // Rebuilding with 1 row and 2 columns keeps only whole 16 by 16 tiles, so the
                // 4-pixel partial row is dropped.
                var atlas = JaltaBexTileMapManager.current.resetTextureAtlas("lib_tiles", 1, 2);

                // Each tile gains 1 pixel on every side, a copy of its own edge: 16 * 2 + 2 + 2 =
                // 36 wide and 16 + 2 = 18 high.
                Assert.Equal(16 * 2 + 2 + 2, atlas.Width);
                Assert.Equal(16 + 2, atlas.Height);
                // The rebuilt atlas replaces the original under the same resource name.
                Assert.Same(atlas, JaltaBexGame.getResource("lib_tiles"));
                Color[] px = LibraryKit.pixels(atlas);
                Func<int, int, Color> at = (x, y) => px[x + y * atlas.Width];
                Assert.Equal(Color.Red, at(0, 0));      // margin corner bleeds tile 0
                Assert.Equal(Color.Red, at(16, 17));    // tile 0 itself ends at x 16
                Assert.Equal(Color.Red, at(17, 8));     // spacing: tile 0's right edge
                Assert.Equal(Color.Blue, at(18, 8));    // spacing: tile 1's left edge
                Assert.Equal(Color.Blue, at(35, 17));
            }
            finally
            {
                File.Delete(json);
            }
        }

        [Fact]
        public void TileLayersAddGetRemoveCullToTheViewAndDraw()
        {
            var tex = LibraryKit.texture(8, 8, (x, y) => Color.White);
            var map = new JaltaBexTileMap { mapX = -100, mapY = 0 };
            var layer = new JaltaBexTileLayer(map);
            for (int i = 0; i < 4; i++)
                layer.tileArr.Add(new JaltaBexTile(tex, new Rectangle(0, 0, 8, 8)) { ix = i, iy = 0, position = new Vector2(i * 100 + 50, 50) });

            Assert.Equal(200 + 50, layer.getTileBy(2, 0).position.X);
            // removeTileBy returns true when it removes a tile, after which the lookup gives null.
            Assert.True(layer.removeTileBy(3, 0));
            Assert.Null(layer.getTileBy(3, 0));

            // View 0..200 with the map scrolled by -100: the tile at 50 leaves it.
            layer.update(0, map.mapX, map.mapY, 0, 0, 200, 200);
            // With a map x of -100 the tiles render at -50, 50 and 150, and -50 lies outside the 0
            // to 200 view.
            Assert.Equal(new[] { false, true, true }, layer.tileArr.ConvertAll(t => t.isVisible).ToArray());
            Assert.Equal(new Vector2(50, 50), layer.tileArr[1].renderPos);

            var objects = new JaltaBexTileObjectLayer(map) { layerDepth = 0.5f };
            var obj = new JaltaBexTileObject(tex, new Rectangle(0, 0, 8, 8)) { position = new Vector2(150, 100) };
            objects.addObject(obj);
            objects.update(0, map.mapX, map.mapY, 0, 0, 200, 200);
            Assert.True(obj.isVisible);
            // At y 100 the object's depth is the layer's 0.5 plus 0.05.
            Assert.Equal(0.5f + 0.05f, obj.layerDepth, 4);   // lower on screen draws in front

            int w;
            Color[] px = LibraryKit.drawToTarget(b => { layer.draw(b); objects.draw(b); }, out w);
            // Only the two visible tiles are drawn, and pixel 54,54 falls on a white one.
            Assert.Equal(2, layer.drawCount);
            Assert.Equal(1, objects.drawCount);
            Assert.Equal(Color.White, px[54 + 54 * w]);

            // Removing the object from its parent also empties the object layer's tileArr.
            obj.removeFromParent();
            Assert.Empty(objects.tileArr);
        }

        [Fact]
        public void TerrainFromJsonFindsItsCentreTileAndTheBestMatchForANeighbour()
        {
            var terrain = new JaltaBexTileTerrain();
            // The samples name each terrain and its centre tile, in array order, so water is
            // terrain 0 and grass is terrain 1.
            terrain.addTerrainSamples(JArray.Parse("[{\"name\":\"water\",\"tile\":11},{\"name\":\"grass\",\"tile\":10}]").ToObject<List<JObject>>());
            Assert.Equal(new[] { "water", "grass" }, terrain.terrains.ConvertAll(t => t.name).ToArray());
            Assert.Equal(10u, terrain.terrains[1].gid);

            // Corners: top-left, top-right, bottom-left, bottom-right; 0 water, 1 grass.
            terrain.addTerrain(12, new List<int> { 0, 0, 1, 1 });
            // 12 is water on top and grass below, 14 is water on the left and grass on the right,
            // 10 is all grass and 11 is all water.
            terrain.addTerrain(14, new List<int> { 0, 1, 0, 1 });
            terrain.addTerrain(10, new List<int> { 1, 1, 1, 1 });
            terrain.addTerrain(11, new List<int> { 0, 0, 0, 0 });
            // The all-grass and all-water tiles come back as the centres of terrains 1 and 0.
            Assert.Equal(10, terrain.getTerrainCenter(1));
            Assert.Equal(11, terrain.getTerrainCenter(0));

            // Grass painted: its up-left neighbour must match it above (0) and on the left (2).
            // 12 and 14 match one side each, only 10 matches both.
            JaltaBexTileBrushData upLeft = terrain.brushArr.Find(b => b.x == -1 && b.y == -1);
            // The brush entry's side list is copied into a new list before matching.
            Assert.Equal(10, terrain.getMatchTerrain(10, new List<int>(upLeft.arr)));
            // Water painted: the tile above it must have a water bottom edge.
            Assert.Equal(11, terrain.getMatchTerrain(11, new List<int> { 0 }));
            // Tile 12 matches tile 10 on side 0 but not on side 1.
            Assert.True(terrain.checkMatch(10, 12, 0));
            Assert.False(terrain.checkMatch(10, 12, 1));
        }

        [Fact]
        public void FrameAnimationStepsItsFramesAndReportsTheEndOfAOneShot()
        {
            LibraryKit.resource("lib_frames", 64, 32, (x, y) => Color.White);
            // A 64 by 32 sheet cut into 2 rows of 4 gives 8 frames of 16 by 16, read row by row,
            // so frame 5 is row 1, column 1, at (16, 16).
            List<JaltaBexTileFrame> frames = JaltaBexTileFrameManager.current.getFrameSeries("lib_frames", 2, 4);
            Assert.Equal(8, frames.Count);
            Assert.Equal(new Rectangle(16, 16, 16, 16), frames[5].rect);

            var anim = new JaltaBexTileFrameAnimation("walk", frames.GetRange(0, 4), 10);
            anim.update(0.1);   // frame 0 showed from the start
            Assert.Equal(frames[1].rect, anim.rect);

            anim.addKeyFrame("jump", frames.GetRange(4, 2));
            var events = new List<string>();
            anim.onAnimationComplete += (a, type) => events.Add(type);
            // false plays "jump" once instead of looping, and the first jump frame shows at once.
            anim.gotoAndPlay("jump", false);
            Assert.Equal(frames[4].rect, anim.rect);
            // The loop passes rising times from 0.3 to 0.7; over them the two-frame one-shot
            // reaches its last frame, stops and reports "complete" once.
            for (int i = 3; i < 8; i++)
                anim.update(i * 0.1);
            Assert.Equal(frames[5].rect, anim.rect);
            Assert.False(anim.isPlaying);
            Assert.Equal(new[] { "complete" }, events.ToArray());

            // Disposing an animation leaves the frames it shares with the cache and others.
            var shared = new JaltaBexTileFrameAnimation("walk", frames, 10);
            new JaltaBexTileFrameAnimation("walk", frames, 10).dispose();
            shared.update(0.1);
            Assert.Equal(8, frames.Count);
        }

        [Fact]
        public void CameraJumpsToItsTargetThenEasesAfterIt()
        {
            var player = new JaltaBexTileObject { position = new Vector2(10, 20) };
            var camera = new JaltaBexTMCamera();
            Assert.Equal(JaltaBexGame.centerPos, new Vector2(camera.centerX, camera.centerY));
            // locateToTarget puts the camera on the target at once, with no easing.
            camera.locateToTarget(player);
            Assert.Equal(new Vector2(10, 20), camera.position);

            // The target moves 100 right and 1 down before a single update.
            player.position = new Vector2(110, 21);
            camera.update();
            Assert.Equal(new Vector2(15, 20), camera.position);   // 5% of 100; a 1px gap is left
        }

        [Fact]
        public void TransferFromTheMapConfigCollidesAroundTheTileItIsBoundTo()
        {
            string json = LibraryKit.contentFile("lib_map.json",
                "{\"fixedLight\":true,\"transfers\":[{\"x\":4,\"y\":8,\"w\":16,\"h\":8,\"toMap\":\"cave\",\"toX\":3,\"toY\":5,\"toDre\":2}]}");
            try
            {
                // Reads the file just written back into the config type by its name.
                var config = JaltaBexGame.getJsonObject<JaltaBexTileMapConfig>("lib_map.json");
                JaltaBexTileMapTransfer transfer = config.transfers[0];
                Assert.Equal("cave", transfer.toMap);

                var door = new JaltaBexTile { position = new Vector2(100, 50), origin = new Vector2(16, 16) };
                // The area takes the transfer's offsets and size, and keeps the transfer as typed
                // userData.
                var area = new JaltaBexTileCollideArea(transfer.x, transfer.y, transfer.w, transfer.h) { userData = transfer, type = JaltaBexTileType.Entrance };
                area.setBindObj(door);
                // Bound to the door, the centre is door position + offset + half size - door
                // origin: 100 + 4 + 8 - 16 = 96 and 50 + 8 + 4 - 16 = 46.
                Assert.Equal(new Vector2(100 + 4 + 8 - 16, 50 + 8 + 4 - 16), new Vector2(area.centerX, area.centerY));

                // A 10x10 player: touching the area edge is not a hit for checkCollisionPos.
                Assert.True(area.checkCollisionPos(new Vector2(96 + 12, 46), 5, 5));
                Assert.False(area.checkCollisionPos(new Vector2(96 + 13, 46), 5, 5));
                // checkCollision counts the touching position that checkCollisionPos rejects.
                Assert.True(area.checkCollision(96 + 13, 46, 5, 5));
                // userData is typed, so the transfer's toY can be read without a cast.
                Assert.Equal(5, area.userData.toY);
            }
            finally
            {
                File.Delete(json);
            }
        }

        [Fact]
        public void DayTimeClockTicksMinutesThroughTheDayStates()
        {
            fx.step(0.6);
            var clock = new JaltaBexDayTime();
            var light = JaltaBexLight.createGlobalLight(Color.White);
            clock.setGlobalLight(light);
            // The base time in milliseconds, taken after the clock is built, from which the
            // GameTime values below are made.
            double ms = JaltaBexGame.curGameTime * 1000;

            // A new clock waits a full timePerMin (1000 ms) before its first minute.
            Assert.False(clock.update(new GameTime(TimeSpan.FromMilliseconds(ms + 500), TimeSpan.Zero)));

            // The clock starts at 2020-05-05 15:00.
            Assert.Equal("15:00", clock.timeString());
            Assert.Equal(JaltaBexDayState.Day, clock.state);
            // Each update 1000 ms later (plus 1) passes the minute mark, reports true and adds one
            // minute.
            for (int i = 1; i <= 3; i++)
                Assert.True(clock.update(new GameTime(TimeSpan.FromMilliseconds(ms + 1000 * i + 1), TimeSpan.Zero)));
            Assert.Equal("15:03", clock.timeString());

            // totalTime counts minutes from the start: 3 h 30 after 15:00 is 18:30, which is dusk.
            clock.totalTime = 3 * 60 + 30;
            Assert.Equal(JaltaBexDayState.Dusk, clock.state);
            clock.totalTime = 14 * 60;   // 05:00 next day
            Assert.Equal(JaltaBexDayState.Dawn, clock.state);
            Assert.Equal(new DateTime(2020, 5, 6, 5, 0, 0), clock.getDate());
            Assert.Equal(new Color(45, 25, 35), light.color);   // dawn starts from the night colour

            // The range covers 5:00 through 8:59, both ends included.
            var range = new JaltaBexDayTimeRange(5, 0, 8, 59);
            Assert.True(range.checkInRange(clock.hour, clock.min));
            Assert.False(range.checkInRange(9, 0));

            List<JaltaBexDay> feb = clock.getMonthDate(2020, 2);   // 1 Feb 2020 is a Saturday
            // The grid has 42 cells, six weeks of seven. Here it opens with 6 days of the previous
            // month, so day 1 is at index 6 and day 29 is at index 6 + 28.
            Assert.Equal(42, feb.Count);
            Assert.Equal(new[] { 1, 26 }, new[] { feb[0].month, feb[0].date });
            Assert.Equal(29, feb[6 + 28].date);
            Assert.Equal(new[] { 3, 1 }, new[] { feb[6 + 29].month, feb[6 + 29].date });
        }

        [Fact]
        public void DayTimeKeepsTheHourItWasSetToOutsideUtc()
        {
            // The old TZ value is kept so the finally block can restore it, even when it was
            // unset.
            string tz = Environment.GetEnvironmentVariable("TZ");
            setTimeZone("Asia/Tokyo");
            try
            {
                var clock = new JaltaBexDayTime();
                clock.setDate(2021, 3, 4, 15);
                // 90 minutes after the set hour of 15 gives 16:30.
                clock.totalTime = 90;
                Assert.Equal("16:30", clock.timeString());
                // getDate returns that same local hour, not one shifted by the zone's offset.
                Assert.Equal(new DateTime(2021, 3, 4, 16, 30, 0), clock.getDate());
            }
            finally
            {
                setTimeZone(tz);
            }
        }

        /// <summary>The engine reads the zone through System.TimeZone, which caches it once.</summary>
        private static void setTimeZone(string tz)
        {
            // Passing null deletes the variable, which restores an unset TZ.
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
            // Clears the private static currentTimeZone field of System.TimeZone by reflection, so
            // the zone is read again from TZ.
            Type.GetType("System.TimeZone").GetField("currentTimeZone", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
    }
}
