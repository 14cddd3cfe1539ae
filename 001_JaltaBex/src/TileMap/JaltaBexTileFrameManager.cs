/*
 * A shared cache of frame lists cut from sprite-sheet textures. addFrameSeries slices the named
 * resource into a rows-by-cols grid once and stores the list under that name. getFrameSeries
 * returns the stored list, the same instance to every caller, or null if there is none. The
 * three-argument form loads the series and then reads it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex.TileMap
{
    public class JaltaBexTileFrameManager
    {
        private static JaltaBexTileFrameManager _instance;
        public static JaltaBexTileFrameManager current
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new JaltaBexTileFrameManager();
                }
                return _instance;
            }
        }
        private Dictionary<string, List<JaltaBexTileFrame>> dict = new Dictionary<string, List<JaltaBexTileFrame>>();
        public JaltaBexTileFrameManager()
        {

        }
        public void addFrameSeries(string name, int rows, int cols)
        {
            // A name already cached is kept as is, even if rows or cols differ.
            if (dict.ContainsKey(name))
            {

            }else
            {
                Texture2D texture = JaltaBexGame.getResource(name);
                // A missing resource stores nothing, so getFrameSeries then returns null.
                if(texture != null)
                {
                    List<JaltaBexTileFrame> arr = new List<JaltaBexTileFrame>();
                    int texWidth = texture.Width;
                    int texHeight = texture.Height;
                    int total = cols * rows;
                    // Integer division drops leftover pixels: a texture 130 wide with 4 cols gives
                    // 32-pixel frames and leaves 2 columns of pixels unused.
                    int itemWidth = texWidth / cols;
                    int itemHeight = texHeight / rows;
                    for (int i = 0; i < total; i++)
                    {
                        // Frames run in row-major order: with 4 cols, index 5 is column 1, row 1.
                        int ix = i % cols * itemWidth;
                        int iy = i / cols * itemHeight;
                        JaltaBexTileFrame frame = new JaltaBexTileFrame();
                        frame.texture = texture;
                        frame.rect = new Rectangle(ix, iy, itemWidth, itemHeight);
                        arr.Add(frame);
                    }
                    dict[name] = arr;
                }
            }
        }
        public List<JaltaBexTileFrame> getFrameSeries(string name)
        {
            if (dict.ContainsKey(name))
            {
                return dict[name];
            }
            return null;
        }
        public List<JaltaBexTileFrame> getFrameSeries(string name,int rows,int cols)
        {
            addFrameSeries(name, rows, cols);
            return getFrameSeries(name);
        }
    }
}
