/*
 * Renders a frame: each visible mask first draws into its own stencil render target, then the game
 * layer is drawn either plainly or lit through a light mask, and the UI and top layers go on top
 * unlit. The instance is a lazily created singleton, and init must run before render because it
 * creates the batches, targets, shader and stencil states. Lights and stencil buffers register and
 * unregister themselves through the add and remove methods.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JaltaBex.Embed;

namespace JaltaBex
{
    /// <summary>
    /// 게임엔진 렌더러
    /// </summary>
    public class JaltaBexRender
    {
        private static JaltaBexRender _render = null;
        private GraphicsDevice gd = null;
        private SpriteBatch gameBatch, uiBatch;
        private DepthStencilState stencilAlways, stencilKeepIfOne;
        /// <summary>
        /// Filled by callers through addLight; each entry is drawn into lightTarget once per frame.
        /// </summary>
        private List<JaltaBexLight> lights = new List<JaltaBexLight>();
        private List<JaltaBexStencilBufferInfo> stencilBuffers = new List<JaltaBexStencilBufferInfo>();

        private RenderTarget2D lightTarget, gameTarget;
        public AlphaTestEffect alphaTestEffect;
        private Effect effect;

        // 텍스처 필터링
        public SamplerState samplerState = SamplerState.LinearClamp;

        public static JaltaBexRender current
        {
            get
            {
                if (_render == null)
                {
                    _render = new JaltaBexRender();
                }

                return _render;
            }
        }

        /// <summary>
        /// Both targets are sized to the given width and height, and the effect file is chosen per
        /// graphics API because compiled shaders are platform specific.
        /// </summary>
        public void init(GraphicsDevice device, int width, int height)
        {
            gd = device;
            gameBatch = new SpriteBatch(device);
            uiBatch = new SpriteBatch(device);
            lightTarget = new RenderTarget2D(gd, width, height);
            gameTarget = new RenderTarget2D(gd, width, height);

            if (JaltaBexGame.apiPlatform == JaltaBexAPIPlatform.DirectX)
            {
                effect = JaltaBexEmbedResource.getEffect("lighteffect.dx11.mgfxo");
            }
            else
            {
                effect = JaltaBexEmbedResource.getEffect("lighteffect.ogl.mgfxo");
            }
                      
            // 크롭
            stencilAlways = new DepthStencilState();
            // Writes reference 1 into the stencil wherever a mask pixel passes the alpha test.
            stencilAlways.StencilEnable = true;
            stencilAlways.StencilFunction = CompareFunction.Always;
            stencilAlways.StencilPass = StencilOperation.Replace;
            stencilAlways.ReferenceStencil = 1;
            stencilAlways.DepthBufferEnable = false;

            stencilKeepIfOne = new DepthStencilState();
            stencilKeepIfOne.StencilEnable = true;
            // Lets a pixel through only where the stencil already holds 1, clipping content to the
            // mask shape.
            stencilKeepIfOne.StencilFunction = CompareFunction.Equal;
            stencilKeepIfOne.StencilPass = StencilOperation.Keep;
            stencilKeepIfOne.ReferenceStencil = 1;
            stencilKeepIfOne.DepthBufferEnable = false;

            Vector2 screenSize = new Vector2(gd.PresentationParameters.BackBufferWidth, gd.PresentationParameters.BackBufferHeight);
            // SpriteBatch given a custom effect uses that effect's matrices, so this maps
            // back-buffer pixel coordinates (origin top left) to clip space. The half-pixel
            // translation lines texel centres up with pixel centres.
            Matrix projection = Matrix.CreateOrthographicOffCenter (0f, screenSize.X, screenSize.Y, 0f, 0f, 1f);
            Matrix halfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);

            //앞의 버퍼와 비교

            alphaTestEffect = new AlphaTestEffect(gd);
            alphaTestEffect.VertexColorEnabled = true;
            alphaTestEffect.DiffuseColor = Color.White.ToVector3();
            // Reference alpha 0 with Greater drops fully transparent pixels, so only the mask's
            // shape writes to the stencil.
            alphaTestEffect.AlphaFunction = CompareFunction.Greater;
            alphaTestEffect.ReferenceAlpha = 0;
            alphaTestEffect.World = Matrix.Identity;
            alphaTestEffect.View = Matrix.Identity;
            alphaTestEffect.Projection = halfPixelOffset * projection;
        }

        public void addLight(JaltaBexLight light)
        {
            lights.Add(light);
        }

        public void removeLight(JaltaBexLight light)
        {
            lights.Remove(light);
        }

        /// <summary>
        /// 전역 샘플러스테이트 (샘플러스테이트에 따라 텍스쳐 필터링이 달라진다.)
        /// </summary>
        /// <param name="state">샘플러스테이트 상태값</param>
        public void setSamplerState(SamplerState state)
        {
            samplerState = state;
        }

        public void addStencilBuffer(JaltaBexStencilBufferInfo info)
        {
            stencilBuffers.Add(info);
        }

        public void removeStencilBuffer(JaltaBexStencilBufferInfo info)
        {
            stencilBuffers.Remove(info);
        }

        /// <summary>
        /// 마스크 스텐실 버퍼그리기
        /// </summary>
        private void drawStencilBuffer(JaltaBexStencilBufferInfo info)
        {
            if (!info.isDrawable) return;

            gd.SetRenderTarget(info.renderTarget);
            // Clearing the stencil to 0 means only pixels written by the mask pass can later equal
            // 1.
            gd.Clear(ClearOptions.Target | ClearOptions.Stencil, Color.Transparent, 0, 0);

            // Create stencil.
            uiBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
                samplerState, stencilAlways, null, alphaTestEffect);

            info.maskNode.mask.drawMask(uiBatch);

            uiBatch.End();

            // Draw test
            uiBatch.Begin(SpriteSortMode.Immediate,
                BlendState.AlphaBlend, 
                samplerState,
                stencilKeepIfOne);

            // Drawn with stencilKeepIfOne, so only the parts inside the mask survive in
            // info.renderTarget.
            info.maskNode.drawStencil(uiBatch);

            uiBatch.End();

            gd.SetRenderTarget(null);
        }

        public void render(JaltaBexGameScene scene)
        {
            // Stencil targets are filled before anything goes to the back buffer, because
            // switching render targets later would discard back-buffer content.
            int sCount = stencilBuffers.Count;

            for (int i=0; i<sCount; i++)
            {
                drawStencilBuffer(stencilBuffers[i]);
            }

            int lightCount = lights.Count;

            if (lightCount > 0)
            {
                // The light mask starts black and lights add onto it, so overlapping lights sum
                // and unlit areas stay dark.
                gd.SetRenderTarget(lightTarget);
                gd.Clear(Color.Black);

                gameBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive,
                    samplerState,
                    null, null, null, Matrix.Identity);

                for (int i=0; i<lightCount; i++)
                {
                    lights[i].draw(gameBatch);
                }

                gameBatch.End();

                gd.SetRenderTarget(gameTarget);

                // Transparent clear keeps areas without sprites see-through when gameTarget is
                // composited.
                gd.Clear(Color.Transparent);

                // FrontToBack sorts the game layer's sprites by layer depth rather than call
                // order.
                gameBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend,
                    samplerState,
					null, null, null, Matrix.Identity);

                scene.gameLayer.updateDraw(gameBatch);

                gameBatch.End();

                gd.SetRenderTarget(null);

                gd.Clear(scene.color);

                gameBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
                    samplerState,
					null, null, null, Matrix.Identity);

                // The shader samples lightTarget as lightMask while gameTarget is drawn once over
                // the whole screen.
                effect.Parameters["lightMask"].SetValue(lightTarget);
                effect.CurrentTechnique.Passes[0].Apply();

                gameBatch.Draw(gameTarget, Vector2.Zero, Color.White);

                gameBatch.End();
            }
            else
            {
                gd.Clear(scene.color);

                gameBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend,
                    samplerState,
					null, null, null, Matrix.Identity);

                scene.gameLayer.updateDraw(gameBatch);

                gameBatch.End();
            }

            // UI and top layers are drawn after the lit composite and outside the light shader, so
            // lighting never affects them.
            uiBatch.Begin (SpriteSortMode.Immediate, BlendState.AlphaBlend, samplerState, null, null, null, Matrix.Identity);
            scene.uiLayer.updateDraw(uiBatch);
            scene.topLayer.updateDraw(uiBatch);
            uiBatch.End();
        }
    }
}
