/*
 * Delegate type that receives a tile map and a transfer object as user data.
 */
namespace JaltaBex.TileMap
{
	public delegate void JaltaBexTileMapEvent (JaltaBexTileMap map,JaltaBexTileMapTransfer userData); 
}
