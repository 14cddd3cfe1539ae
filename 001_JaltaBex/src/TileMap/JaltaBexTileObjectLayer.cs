/*
 * Keeps a layer of tile objects and places each on screen relative to the map offset every frame.
 * It hides objects outside the given bounds and draws the visible ones. draw uses the screen
 * positions and depths that update computes, so update must run before draw each frame. addObject
 * and removeObject keep each object's parent link in step with the list.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

namespace JaltaBex.TileMap {
    public class JaltaBexTileObjectLayer : JaltaBexTileLayer {

        public JaltaBexTileObjectLayer(JaltaBexTileMap map) : base(map) {
        
        }

        public override void update(double gTime, float mapX, float mapY, float minX, float minY, float maxX, float maxY) {

            float vx2, vy2;

            int vCount = this.tileArr.Count;
            for (int vi = 0; vi < vCount; vi++) {
                var tile = this.tileArr[vi];
                vx2 = mapX + tile.position.X;
                vy2 = mapY + tile.position.Y;
                tile.update(gTime);
                // Bounds are exclusive, so an object exactly on an edge is hidden, and a hidden
                // object keeps its old renderPos. Depth rises with screen Y by up to 0.1 above the
                // layer's own depth. Layer depth 0.5, y 300 and maxY 600 give 0.55.
                if (vx2 > minX && vx2 < maxX && vy2 > minY && vy2 < maxY) {
                    tile.renderPos.X = vx2;
                    tile.renderPos.Y = vy2;
                    tile.layerDepth = this.layerDepth + (vy2 / maxY) * 0.1f;
                    tile.isVisible = true;
                } else {
                    tile.isVisible = false;
                }
            }
        }

        public override void draw(SpriteBatch batch) {
            this.drawCount = 0;
            if (!this.isVisible) {
				return;
			}
			int vLen = this.tileArr.Count;
			JaltaBexTile tile;
            for (int vi = 0; vi < vLen; vi++) {
                tile = this.tileArr[vi];
                if (tile.isVisible) {
                    this.drawCount++;
                    // Tint and opacity come from the layer's color and alpha, not from each
                    // object's own fields.
                    batch.Draw(tile.texture, tile.renderPos * scale, tile.rect, color * alpha, tile.rotation,
                        tile.origin, scale, SpriteEffects.None, tile.layerDepth);
                }
            }
        }

        public void addObject(JaltaBexTileObject obj) {
            obj.parent = this;
            tileArr.Add(obj);
        }

        public void removeObject(JaltaBexTileObject obj) {
            tileArr.Remove(obj);
            obj.parent = null;
        }
    }
}
