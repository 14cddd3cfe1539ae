/*
 * Tile categories numbered 0 to 4, from plain Tile through BrushWood.
 */
using System;

namespace JaltaBex.TileMap
{
	public enum JaltaBexTileType
	{
		Tile = 0,
		Object=1,
		Entrance=2,
		Light=3,
		BrushWood = 4
	}
}
