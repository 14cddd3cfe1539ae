/*
 * Pairs a texture with the source rectangle that cuts one frame from it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex.TileMap
{
    //-- 帧 -》 用于构建一张图
    public class JaltaBexTileFrame {
        public Texture2D texture;
        public Rectangle rect;
    }
}
