/*
 * Ties a mask node to a screen-sized render target that has a stencil buffer. The constructor
 * registers the pair with the renderer, which refills the target each frame while the mask is
 * visible, and dispose releases the target and unregisters it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
    public class JaltaBexStencilBufferInfo
    {
        public JaltaBexMaskNode maskNode;
        public RenderTarget2D renderTarget;
        public JaltaBexStencilBufferInfo(JaltaBexMaskNode maskNode)
        {
            this.maskNode = maskNode;
            
            GraphicsDevice device = JaltaBexGame.device;
            Vector2 screenSize = JaltaBexGame.screenSize;

            JaltaBexConsole.writeLine("Create Mask Size:"+ maskNode.size + " ScreenSize:" + screenSize.ToString());

            // 버퍼 생성 
            renderTarget = new RenderTarget2D(device,
                (int)screenSize.X, (int)screenSize.Y,
                false,
                SurfaceFormat.Color,
                DepthFormat.Depth24Stencil8);

            JaltaBexRender.current.addStencilBuffer(this);
        }

        /// <summary>
        /// When the mask node is hidden, the renderer skips this target and leaves its previous
        /// contents in place.
        /// </summary>
        public bool isDrawable
        {
            get { return maskNode.isVisible; }
        }

        /// <summary>
        /// Frees the GPU target first, then removes the info from the renderer's list so it is no
        /// longer drawn.
        /// </summary>
        public void dispose()
        {
            renderTarget.Dispose();
            renderTarget = null;

            maskNode = null;
            JaltaBexRender.current.removeStencilBuffer(this);
        }

        ~JaltaBexStencilBufferInfo()
        {
            JaltaBexConsole.writeLine("### JaltaBexStencilBufferInfo has deinit...");
        }
    }
}
