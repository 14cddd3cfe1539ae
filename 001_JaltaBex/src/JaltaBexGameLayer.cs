/*
 * Container for game objects that starts with touch handling turned off.
 */
namespace JaltaBex
{
    public class JaltaBexGameLayer : JaltaBexContainer
    {
        public JaltaBexGameLayer() : base()
        {

            this.isTouchEnabled = false;
        }

    }
}
