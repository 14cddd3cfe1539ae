using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
    /// <summary>
    /// A container whose children show only inside its mask. The renderer draws the children
    /// through the stencil into this node's render target, and the node draws that target.
    /// </summary>
    public class JaltaBexMaskNode : JaltaBexContainer
    {
        public JaltaBexNode mask;

        private JaltaBexStencilBufferInfo stencilBufferInfo;

        /// <summary>
        /// Without a mask, a rectangle of width by height centred on the node is used.
        /// </summary>
        public JaltaBexMaskNode(float width, float height, JaltaBexNode mask = null)
        {
            setOriginalSize(new Vector2(width, height));
            if (mask == null)
            {
                mask = new JaltaBexSprite(Color.White);
                mask.size = new Vector2(width, height);
            }
            // The mask is placed in this node's space but is not one of its children.
            mask.parent = this;
            this.mask = mask;
            stencilBufferInfo = new JaltaBexStencilBufferInfo(this);
        }

        public override void updateDraw(SpriteBatch batch)
        {
            if (isVisible == false)
                return;

            updateParamters();
            batch.Draw(stencilBufferInfo.renderTarget, Vector2.Zero, null, Color.White * worldAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, worldLayerDepth);
        }

        public override void dispose()
        {
            if (stencilBufferInfo != null)
            {
                stencilBufferInfo.dispose();
                stencilBufferInfo = null;
            }
            if (mask != null)
            {
                mask.dispose();
                mask = null;
            }
            base.dispose();
        }
    }
}
