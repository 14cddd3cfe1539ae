/*
 * Animates a sprite by swapping its texture through frames loaded by name, timed in game seconds
 * rather than in counted updates. Construction loads every frame and starts a looping play from
 * the current game time; it needs at least one name, because frameNames[0] is read first.
 * gotoAndPlay acts only on the clip's own label and restarts at frame 0. updateAction then moves
 * at most one frame per call, once frameInterval has passed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
    /// <summary>
    /// A sprite that shows its frames one after another under one label. A play that does not
    /// loop stops on the last frame and sends "animation_complete".
    /// </summary>
    public class JaltaBexMovieClip : JaltaBexSprite
    {
        private Texture2D[] frames;
        private string label;
        private double frameInterval = 1.0 / 30;
        private int currentFrame = 0;
        private bool isPlaying = true;
        private bool isLoop = true;
        private double frameTime = 0;

        public JaltaBexMovieClip(string[] frameNames, string label) : base(frameNames[0])
        {
            this.label = label;
            frames = new Texture2D[frameNames.Length];
            for (int i = 0; i < frameNames.Length; i++)
            {
                frames[i] = JaltaBexGame.getResource(frameNames[i]);
            }
            frameTime = JaltaBexGame.curGameTime;
        }

        public void setFrameRate(int frameRate)
        {
            // A rate of 0 gives an infinite interval, so no frame ever advances.
            frameInterval = 1.0 / frameRate;
        }

        public void stop()
        {
            isPlaying = false;
        }

        public void gotoAndPlay(string label, bool loop)
        {
            if (label != this.label)
                return;

            currentFrame = 0;
            texture = frames[0];
            isLoop = loop;
            isPlaying = true;
            frameTime = JaltaBexGame.curGameTime;
        }

        public override void updateAction(GameTime gameTime)
        {
            base.updateAction(gameTime);
            double time = gameTime.TotalGameTime.TotalSeconds;
            if (!isPlaying || time - frameTime < frameInterval)
                return;

            // frameTime is reset to now rather than moved on by one interval, so a late update
            // does not make later frames catch up.
            frameTime = time;
            // With 3 frames a loop runs 0, 1, 2, 0. A single play that is on frame 2 stops instead
            // and sends the event once, because isPlaying is then false.
            if (currentFrame < frames.Length - 1 || isLoop)
            {
                currentFrame = (currentFrame + 1) % frames.Length;
                texture = frames[currentFrame];
            }
            else
            {
                isPlaying = false;
                dispatchEvent(JaltaBexMovieClipEvent.AnimationComplete);
            }
        }
    }
}
