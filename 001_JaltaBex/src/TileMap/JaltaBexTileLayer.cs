/*
 * One layer of map tiles that culls and draws them. update must run before draw each frame. It
 * adds the map offset to each tile's position, marks the tile visible only if that point lies
 * strictly inside the given bounds, and stores the point as renderPos. draw then sends each
 * visible tile to the SpriteBatch with the layer's scale, tint, alpha and depth, and counts them
 * in drawCount.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex.TileMap
{
	public class JaltaBexTileLayer
	{
		public string name;
		public string type;
		public float alpha = 1;
		public bool isVisible = true;
		public Vector2 scale = new Vector2(1, 1);
		public Color color = Color.White;
		public JaltaBexTileMap map;
		public List<JaltaBexTile> tileArr = new List<JaltaBexTile>();
		//-- 0 - 1
		public float layerDepth = 1;
		//--当前绘制数量
		public int drawCount = 0;
		public JaltaBexTileLayer(JaltaBexTileMap map)
		{
			this.map = map;
		}
		/// <summary>
		/// Linear search; returns the first tile at that grid index, or null.
		/// </summary>
		public JaltaBexTile getTileBy(int ix,int iy) {
			foreach(JaltaBexTile item in this.tileArr) {
				if(item.ix == ix && item.iy == iy) {
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// Removes and disposes only the first match; returning at once ends the enumeration right
		/// after the list changed.
		/// </summary>
		public bool removeTileBy(int ix,int iy) {
			foreach(JaltaBexTile item in this.tileArr) {
				if(item.ix == ix && item.iy == iy) {
					this.tileArr.Remove(item);
					item.dispose();
					return true;
				}
			}
			return false;
		}
		public virtual void update(double gTime,float mapX, float mapY,float minX, float minY,float maxX,float maxY)
		{
            float posX,posY;
            int total = this.tileArr.Count;
			for(int i = 0; i < total; i++)
			{
				JaltaBexTile tile = this.tileArr[i];
                posX = mapX + tile.position.X;
                posY = mapY + tile.position.Y;

                // Only the tile's anchor point is tested, so a tile whose point lies outside the
                // bounds is hidden even if its image would reach into view.
                if (posX > minX && posX < maxX && posY > minY && posY < maxY)
                {
                    tile.renderPos.X = posX;
                    tile.renderPos.Y = posY;
                    tile.isVisible = true;
                }else
                {
                    tile.isVisible = false;
                }
            }
		}
		
		
		public virtual void draw(SpriteBatch batch) {
			// Reset first so that a hidden layer reports 0.
			drawCount = 0;
			if(this.isVisible == false) {
				return;
			}
			int count = this.tileArr.Count;
			for(int i = 0; i < count; i++)
			{
				JaltaBexTile tile = this.tileArr[i];
				if(tile.isVisible) {
					this.drawCount++;
					// renderPos is multiplied by the layer scale along with the sprite, so scaling
					// also moves tiles; alpha scales the tint.
					batch.Draw(tile.texture,tile.renderPos * this.scale,tile.rect,color * this.alpha,0,tile.origin,this.scale,SpriteEffects.None, this.layerDepth);
				}
			}
			
		}
		/// <summary>
		/// Disposes each tile and drops the list and the map, so the layer cannot be used
		/// afterwards.
		/// </summary>
		public virtual void dispose() {
            if (tileArr != null)
            {
                foreach (JaltaBexTile item in this.tileArr)
                {
                    item.dispose();
                }
                this.tileArr.RemoveRange(0, this.tileArr.Count);
                this.tileArr = null;
            }
            this.map = null;
		}
	}
}
