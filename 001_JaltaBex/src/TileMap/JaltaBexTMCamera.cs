/*
 * Eases a camera position toward a followed tile object. locateToTarget snaps to the object and
 * sets it as the target. Each update then moves the position a fixed fraction of the remaining
 * distance on each axis. The screen-centre values are taken from the game size when the camera is
 * built.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Newtonsoft.Json.Linq;

namespace JaltaBex.TileMap {
    public class JaltaBexTMCamera {

        public JaltaBexTileObject followObj;
        public float centerX = 0;
        public float centerY = 0;
        public Vector2 position = new Vector2();
        /// <summary>
        /// The share of the remaining gap closed per update. With a gap of 100 and 0.05, the camera
        /// moves 5, then 4.75, slowing as it nears.
        /// </summary>
        public float fraction = 0.05f;

        public JaltaBexTMCamera() {
            this.centerX = JaltaBexGame.gameWidth * 0.5f;
            this.centerY = JaltaBexGame.gameHeight * 0.5f;
        }

        public void locateToTarget(JaltaBexTileObject target) {
            followObj = target;
            // Vector2 is a struct, so this copies the position. Later movement of the object is
            // picked up only through update.
            this.position = target.position;
        }

        public void update() {
            if (this.followObj != null) {

                float vx = this.followObj.position.X - this.position.X;
				float vy = this.followObj.position.Y - this.position.Y;
				// An axis within 2 units stays put, so the camera stops just short of exact
				// alignment rather than creeping on forever.
				if (Math.Abs(vx) > 2) {
					this.position.X += vx * fraction;
				}
				if (Math.Abs(vy) > 2) {
					this.position.Y += vy * fraction;
				}

            }
        }

        public void dispose() {
            followObj = null;
        }
    }


}
