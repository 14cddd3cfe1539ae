/*
 * Delegate type for callbacks that receive a JaltaBexScoreTxt instance.
 */
using Microsoft.Xna.Framework;

namespace JaltaBex
{
	public delegate void JaltaBexScoreTxtHandler (JaltaBexScoreTxt txt);
}
