/*
 * Axis-aligned rectangle for overlap tests by the distance between centers. x and y are an offset
 * from a bound object, so setBindObj or setBindObjPosition must place the center before any check;
 * the constructor alone puts the center at x plus half the width. The check methods also leave dx,
 * dy, minWidth and minHeight in fields.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex.TileMap
{
    public class JaltaBexTileCollideArea
    {
        public float x = 0;
        public float y = 0;
        public float width = 0;
        public float height = 0;
        /// <summary>
        /// The half sizes are set only by the constructor; changing width or height later does not
        /// update them.
        /// </summary>
        public float halfw = 0;
        public float halfH = 0;
        public float centerX = 0;
        public float centerY = 0;
        public JaltaBexTileMapTransfer userData;
        public JaltaBexTileType type = JaltaBexTileType.Tile;
        public float dx = 0;
        public float dy = 0;
        public float minWidth = 0;
        public float minHeight = 0;
        //间接碰撞区域
        public JaltaBexTileCollideArea(float x, float y, float w, float h)
        {
            this.halfw = w / 2;
            this.halfH = h / 2;
            this.width = w;
            this.height = h;
            this.x = x;
            this.y = y;

            this.centerX = this.x + this.halfw;
            this.centerY = this.y + this.halfH;
        }
        public void setBindObj(JaltaBexTile obj) {
            // Center equals object position plus offset plus half size minus origin, so an offset
            // of 0 puts the area's corner at the object's drawn corner.
            this.centerX = obj.position.X + this.x + this.halfw - obj.origin.X ;
            this.centerY = obj.position.Y + this.y + this.halfH - obj.origin.Y;
        }
        public void setBindObjPosition(Vector2 pos,float pivotX,float pivotY)
        {
            this.centerX = pos.X + this.x + this.halfw - pivotX;
            this.centerY = pos.Y + this.y + this.halfH - pivotY;
        }
        /// <summary>
        /// pos is a center, and hw and hh are half sizes. The test is strict less-than: with halfw
        /// 8 and hw 8, centers 16 apart do not collide here but do in checkCollision.
        /// </summary>
        public bool checkCollisionPos(Vector2 pos,float hw,float hh)
        {
            this.dx = Math.Abs(pos.X - this.centerX);
            this.dy = Math.Abs(pos.Y - this.centerY);
            this.minWidth = hw + this.halfw;
            this.minHeight = hh + this.halfH;
            if (this.dx < this.minWidth && this.dy < this.minHeight)
            {
                return true;
            }
            return false;
        }
        //-- UI矩形碰撞
        public bool checkCollision(float posX,float posY,float hw, float hh)
        {
            this.dx = Math.Abs(posX - this.centerX);
            this.dy = Math.Abs(posY - this.centerY);
            this.minWidth = hw + this.halfw;
            this.minHeight = hh + this.halfH;
            // Less-or-equal counts touching edges as a hit.
            if (this.dx <= this.minWidth && this.dy <= this.minHeight)
            {
                return true;
            }
            return false;
        }
        public void dispose() {
            this.userData = null;
        }
    }
}
