/*
 * Holds map settings: whether lighting is fixed, an RGB light colour that defaults to white, and
 * the list of transfer areas.
 */
using System.Collections.Generic;

namespace JaltaBex.TileMap {
    public class JaltaBexTileMapConfig {
        public bool fixedLight = false;
        public int[] lightColor = new int[] {255,255,255};
        public List<JaltaBexTileMapTransfer> transfers = new List<JaltaBexTileMapTransfer>();
    }
}
