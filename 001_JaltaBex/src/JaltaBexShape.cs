/*
 * Bare JaltaBexNode subclass that adds nothing beyond the base constructor.
 */
using Microsoft.Xna.Framework;

namespace JaltaBex
{
	public class JaltaBexShape:JaltaBexNode
	{
		public JaltaBexShape ():base()
		{

		}
	}
}
