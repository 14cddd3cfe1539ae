/*
 * Plain data record for one transfer: an integer rectangle x, y, w, h and the destination fields
 * toMap, toX, toY and toDre.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace JaltaBex.TileMap {
    public class JaltaBexTileMapTransfer {
        public int x;
        public int y;
        public int w;
        public int h;
        public int toDre;
        public int toX;
        public int toY;
        public string toMap;
    }
}
