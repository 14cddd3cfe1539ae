/*
 * Delegate type that receives an animation target and a string event type.
 */
using System;

namespace JaltaBex.TileMap
{
	public delegate void JaltaBexTileFrameAnimationEvent(JaltaBexTileFrameAnimation target ,String type);
}
