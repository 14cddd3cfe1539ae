/*
 * Checks that a point light's size, map offset and day-time closed range are honoured by drawing
 * it to a target with LibraryKit.drawToTarget and reading the pixels back. It also checks the spot
 * light's type and origin, the global light's size, and that a light removed from the scene is
 * disposed. The lit render itself can't run here.
 */
using System;
using JaltaBex;
using JaltaBex.TileMap;
using Microsoft.Xna.Framework;
using Xunit;

namespace JaltaBexTests
{
    /// <summary>
    /// The lit render path needs the compiled light effect, which can't be built here; these run
    /// the light code up to that render.
    /// </summary>
    [Collection("game")]
    public class LibraryLightTests
    {
        private readonly GameFixture fx;

        public LibraryLightTests(GameFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void PointLightDrawsAtItsMapOffsetAndIsClosedInItsDayTimeRange()
        {
            var light = JaltaBexLight.createPointLight(Color.White, new Vector2(150, 100), 1f, 0.5f);   // 128 px texture
            // Half the 128 px texture width.
            Assert.Equal(new Vector2(64, 64), light.size);
            light.size = new Vector2(40, 40);
            Assert.Equal(new Vector2(40, 40), light.size);
            // The map offset moves the drawn light from (150, 100) to (100, 120).
            light.map = new JaltaBexTileMap { mapX = -50, mapY = 20 };

            var clock = new JaltaBexDayTime();
            clock.setDate(2020, 5, 5, 8);
            clock.totalTime = 0;
            // At 08:00 with no time elapsed, the clock lies inside 06:00–17:59, so the light is
            // closed and draws nothing.
            light.setClosedTime(clock, new JaltaBexDayTimeRange(6, 0, 17, 59));   // off by day

            int w;
            Color[] px = LibraryKit.drawToTarget(light.draw, out w);
            Assert.True(light.isClosed);
            Assert.DoesNotContain(px, p => p.A > 0);

            clock.totalTime = 12 * 60;   // 20:00
            px = LibraryKit.drawToTarget(light.draw, out w);
            Assert.False(light.isClosed);
            Func<int, int, Color> at = (x, y) => px[x + y * w];
            Assert.True(at(100, 120).A > 0);   // (150 - 50, 100 + 20)
            // With size 40 the light reaches 20 px from its centre, so 21 px to the right is
            // transparent. The unshifted point (150, 100) is empty too.
            Assert.Equal(0, at(100 + 21, 120).A);
            Assert.Equal(0, at(150, 100).A);

            var spot = JaltaBexLight.createSpotLight(Color.Orange, new Vector2(10, 10));
            Assert.Equal(JaltaBexLightType.spotLight, spot.type);
            Assert.Equal(new Vector2(115, 75), spot.origin);
        }

        [Fact]
        public void SceneRemovesALightItAddedFromTheRenderer()
        {
            var light = JaltaBexLight.createGlobalLight(Color.Blue, 0.5f);
            // A global light is sized to the whole game.
            Assert.Equal(JaltaBexGame.gameSize, light.size);
            fx.scene.addLight(light);
            fx.scene.removeLight(light);
            // Removing the light from the scene also disposes it.
            Assert.True(light.isDispose);
            fx.step(0.1);   // a light left in the renderer would take the lit path
        }
    }
}
