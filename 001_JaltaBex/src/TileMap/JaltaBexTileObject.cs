/*
 * A movable tile that belongs to an object layer and a map, drawn with its own tint and opacity.
 * removeFromParent detaches it from its layer through the layer's removeObject. By default it then
 * disposes the object, which clears the layer and map links before the base tile is disposed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

namespace JaltaBex.TileMap {
    public class JaltaBexTileObject : JaltaBexTile {

        public JaltaBexTileObjectLayer parent;
        public JaltaBexTileMap map;

        public Color color = Color.White;
        public float alpha = 1;

        public JaltaBexTileObject() : base() {

        }

        public JaltaBexTileObject(Texture2D texture, Rectangle rect) : base(texture, rect) {

        }

        public override void draw(SpriteBatch batch, Vector2 scale) {
            batch.Draw(texture, this.renderPos * scale, rect, color * alpha, rotation, origin, scale,
				SpriteEffects.None, layerDepth);
        }

        public override void dispose() {
            parent = null;
            map = null;
            base.dispose();
        }

        public void removeFromParent(bool dispose = true) {
            if (parent != null) {
                parent.removeObject(this);
            }
            if (dispose) {
                this.dispose();
            }
        }
    }
}
