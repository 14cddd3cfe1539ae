/*
 * Holds one tileset entry's metadata in a JSON object subclass. This covers its source rectangle
 * and texture, name, id, tile type, walkability, collision rectangles, anchor and visibility.
 * addCollideArea appends collision rectangles. dispose drops the texture reference and empties and
 * releases the collision list, so the entry must not be used afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JaltaBex.TileMap {
    public class JaltaBexTileSetsInfo : JObject {

        public Rectangle rect;
        public Texture2D texture;

        public string name = "";
        public int id = 0;
        public JaltaBexTileType type = JaltaBexTileType.Tile;
        public bool walkAble = true;
        public List<Rectangle> collides = new List<Rectangle>();
        public int anchorX = 0;
        public int anchorY = 0;
        public bool visible = true;

        public JaltaBexTileSetsInfo() {

        }

        public void addCollideArea(Rectangle info) {
            collides.Add(info);
        }

        public void dispose() {
            texture = null;
            collides.RemoveRange(0, collides.Count);
            collides = null;
        }
    }
}
