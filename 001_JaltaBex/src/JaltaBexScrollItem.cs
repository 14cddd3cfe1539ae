/*
 * Scroll list entry: a container with an integer id and an arbitrary user object, which dispose
 * drops before base disposal.
 */
using Microsoft.Xna.Framework;

namespace JaltaBex
{
	public class JaltaBexScrollItem : JaltaBexContainer
	{
		public object userData = null;
        public int id = 0;
		public JaltaBexScrollItem ()
		{
		}

        public override void dispose()
        {
            userData = null;
            base.dispose();
        }

        ~JaltaBexScrollItem()
        {
            
        }
	}
}
