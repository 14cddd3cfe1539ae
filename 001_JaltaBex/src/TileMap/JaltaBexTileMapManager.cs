/*
 * Rebuilds tileset textures with padding between tiles, through a lazily created shared instance.
 * For each named tileset it loads the texture and its JSON description. When the wanted margin and
 * spacing differ from the description, it copies every whole tile into a larger texture and
 * surrounds each tile with copies of its own edge pixels. The result is stored under the same
 * resource name. Sampling just outside a tile then reads that tile's own colour rather than a
 * neighbour's.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

namespace JaltaBex.TileMap {
    public class JaltaBexTileMapManager {

        private static JaltaBexTileMapManager _instance = null;

        public static JaltaBexTileMapManager current {
            get {
                if (_instance == null) {
                    _instance = new JaltaBexTileMapManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Applies the same margin and spacing to each name in turn. A name whose texture or JSON
        /// is missing is skipped, because the single-name overload returns null for it.
        /// </summary>
        public void resetTextureAtlas(int margin = 1, int spacing = 2, params string[] arr) {
            for (int i = 0; i < arr.Length; i++) {
                resetTextureAtlas(arr[i], margin, spacing);
            }
        }

        public Texture2D resetTextureAtlas(string name, int margin = 1, int spacing = 2) {

            Texture2D tex = JaltaBexGame.getResource(name);
            JaltaBexTilesetsFormat info = JaltaBexGame.getJsonObject<JaltaBexTilesetsFormat>(name + ".json");

            // Returns null unless both the texture and its description exist.
            if (tex != null && info != null) {

                // If the tileset already has this layout, the loaded texture is returned unchanged
                // and nothing is replaced.
                if (margin == info.margin && spacing == info.spacing) {
                    return tex;
                }

                GraphicsDevice device = JaltaBexGame.device;

                // The description is updated to the new layout before any pixels are moved.
                info.margin = margin;
                info.spacing = spacing;

                int tw = info.tilewidth;
                int th = info.tileheight;

                int w = tex.Width;
                int h = tex.Height;

                // Columns and rows are floored, so a partial tile column or row is dropped.
                int lw = w / tw;
                int lh = h / th;

                // Output width is the tile columns plus a margin on both sides plus one spacing
                // gap between each pair of columns. Take a 64 by 32 texture of 16 by 16 tiles with
                // margin 1 and spacing 2. Then lw is 4 and lh is 2, cw is 64 + 2 + 6 = 72, and ch
                // is 32 + 2 + 2 = 36.
                int cw = lw * tw + margin * 2 + (lw - 1) * spacing;
                int ch = lh * th + margin * 2 + (lh - 1) * spacing;

                int index = 0;

                Color[] arr = new Color[w * h];
                // A new Color array starts fully transparent, so gutter pixels not written below
                // stay clear.
                Color[] arr2 = new Color[cw * ch];

                tex.GetData<Color>(arr);

                for (int col = 0; col < lw; col++) {

                    for (int row = 0; row < lh; row++) {

                        for (int px = 0; px < tw; px++) {

                            for (int py = 0; py < th; py++) {

                                int twi = col * tw + px;
                                int thi = row * th + py;

                                // Each destination pixel is shifted by the margin plus one spacing
                                // gap per preceding column or row. In the example, column 1 pixel
                                // 0 lands at x 16 + 1 + 2 = 19.
                                int ntwi = col * tw + margin + px + col * spacing;
                                int nthi = row * th + margin + py + row * spacing;

                                index = twi + thi * w;

                                Color c = arr[index];

                                index = ntwi + nthi * cw;
                               
                                arr2[index] = c;

                                // Left and right edge pixels are copied one pixel outward, and top
                                // corners are copied diagonally. In the example, column 1's left
                                // edge also goes to x 18, inside the 2-pixel gap. The gap's other
                                // pixel, x 17, receives column 0's right edge.
                                if (px == 0) {
                                    index = ntwi - 1 + nthi * cw;
                                    arr2[index] = c;
                                    if (py == 0) {
                                        index = ntwi - 1 + (nthi - 1) * cw;
                                        arr2[index] = c;
                                    }
                                } else if (px == tw - 1) {
                                    index = ntwi + 1 + nthi * cw;
                                    arr2[index] = c;
                                    if (py == 0) {
                                        index = ntwi + 1 + (nthi - 1) * cw;
                                        arr2[index] = c;
                                    }
                                }

                                // Top and bottom rows are copied one pixel up or down, with bottom
                                // corners copied diagonally. Each tile thus gets a one-pixel
                                // border of its own colours whatever the margin and spacing.
                                if (py == 0) {
                                    index = ntwi + (nthi - 1) * cw;
                                    arr2[index] = c;
                                } else if (py == th - 1) {
                                    index = ntwi + (nthi + 1) * cw;
                                    arr2[index] = c;
                                    if (px == 0) {
                                        index = ntwi - 1 + (nthi + 1) * cw;
                                        arr2[index] = c;
                                    } else if (px == tw - 1) {
                                        index = ntwi + 1 + (nthi + 1) * cw;
                                        arr2[index] = c;
                                    }
                                }

                            }
                        }

                    }
                }


                // The padded pixels go into a new texture that replaces the resource under the
                // same name, so later lookups get the padded version.
                tex = new Texture2D(device, cw, ch);

                tex.SetData<Color>(arr2);

                JaltaBexGame.addResource(name, tex);

                return tex;

            } else {
                return null;
            }

           
        }
    }
}
