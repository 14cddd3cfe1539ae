/*
 * Caches one colour per id in a lazily created shared instance. parseColors reads the centre pixel
 * of each loaded tile through GetData on a 1×1 rectangle, so the textures must be loaded before it
 * runs. Until it runs, getColor returns default colours.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex.PHGame
{
    /// <summary>
    /// The colour of each colour id 1..35: the colour at the centre of its hex_&lt;id&gt; tile.
    /// </summary>
    public class HexColorManager
    {
        public const int COLOR_COUNT = 35;

        private static HexColorManager instance = null;

        /// <summary>
        /// Slot 0 stays unused so that ids index the array directly; an id outside 0 to 35 throws.
        /// </summary>
        private Color[] colors = new Color[COLOR_COUNT + 1];

        public static HexColorManager getInstance()
        {
            if (instance == null)
            {
                instance = new HexColorManager();
            }
            return instance;
        }

        public void parseColors()
        {
            Color[] pixel = new Color[1];
            for (int id = 1; id <= COLOR_COUNT; id++)
            {
                Texture2D tile = JaltaBexGame.getResource("hex_" + id);
                tile.GetData(0, new Rectangle(tile.Width / 2, tile.Height / 2, 1, 1), pixel, 0, 1);
                colors[id] = pixel[0];
            }
        }

        public Color getColor(int colorId)
        {
            return colors[colorId];
        }
    }
}
