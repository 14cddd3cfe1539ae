using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
//-- 纹理准备
//-- 1. 矩形区域
//-- 2. 纹理信息
//-- 3. 构造出渲染信息,立刻创建好
//-- .渲染时候不要创建新信息

namespace JaltaBex.TileMap
{
    /// <summary>
    /// Render data is built once. JaltaBexTileLayer.update writes renderPos and isVisible each
    /// frame, and the layer does the drawing itself.
    /// </summary>
    public class JaltaBexTile {
        public Rectangle rect;
        public Texture2D texture;
        public Vector2 origin;
        public Vector2 position;

        public string name;
        public int ix = 0;
        public int iy = 0;

        public bool isDynamic = false;
        public JaltaBexTileType type = JaltaBexTileType.Tile;
        public int gid = 0;


        public Vector2 renderPos = new Vector2();
        //-- 是否显示
        public bool isVisible = true;

        //-- 0 - 1
        public float layerDepth = 0;
        //-- 基于原点旋转
        public float rotation = 0;

        public JaltaBexTile()
        {
        }
        public JaltaBexTile(Texture2D texture, Rectangle rect) {
            this.texture = texture;
            this.rect = rect;
        }
        /// <summary>
        /// Empty hooks for subclasses such as animated tiles.
        /// </summary>
        public virtual void update(double time) {

        }
        public virtual void draw(SpriteBatch batch,Vector2 scale) {
           
        }
        public virtual void dispose() {
            texture = null;
        }

    }
}
