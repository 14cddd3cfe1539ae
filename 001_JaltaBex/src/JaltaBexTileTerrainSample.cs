/*
 * Holds one terrain sample's texture, name and gid; dispose only drops the texture reference.
 */
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
    public class JaltaBexTileTerrainSample
    {
        public Texture2D texture;
        public string name = "";
        public uint gid = 0;
        public JaltaBexTileTerrainSample()
        {
        }
        public void dispose()
        {
            texture = null;
        }
    }
}
