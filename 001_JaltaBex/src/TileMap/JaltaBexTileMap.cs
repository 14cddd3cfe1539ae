namespace JaltaBex.TileMap
{
    /// <summary>
    /// A tile map's scroll offset, which its layers and lights are drawn from.
    /// </summary>
    public class JaltaBexTileMap
    {
        public float mapX;
        public float mapY;
    }

    /// <summary>
    /// The tileset fields read from a tileset's JSON file.
    /// </summary>
    public class JaltaBexTilesetsFormat
    {
        public int margin;
        public int spacing;
        public int tilewidth;
        public int tileheight;
    }
}
