/*
 * A tile object that steps its texture and rect through named frame lists over time. Lists are
 * registered by key, and gotoAndPlay selects one and shows its first frame at once. update, called
 * with increasing time, advances one frame each time timePerFrame has passed. A non-looping list
 * stops at its end, keeps its last frame and raises onAnimationComplete with "complete".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace JaltaBex.TileMap
{
    //-- 随时间改变
    public class JaltaBexTileFrameAnimation : JaltaBexTileObject
    {
        /// <summary>
        /// Maps each key to its frame list; adding an existing key replaces its list.
        /// </summary>
        private Dictionary<string,List<JaltaBexTileFrame>> dict = new Dictionary < string, List<JaltaBexTileFrame>>();
        double timePerFrame = 0;
        /// <summary>
        /// Starts at 0, so the first update whose time is at least timePerFrame advances a frame.
        /// </summary>
        double timeRecord = 0;
        bool _isLoop = true;
        bool _isPlaying = true;
        int frameIndex = 0;
        int totalFrame = 0;
        string curKey = "";
        List<JaltaBexTileFrame> curAnimationArr;
        public JaltaBexTileFrameAnimationEvent onAnimationComplete;
        public JaltaBexTileFrameAnimation(string frameKey, List<JaltaBexTileFrame> arr, double frameRate = 24)
        {
            addKeyFrame(frameKey, arr);
            // Frame length is the reciprocal of frameRate, so 24 gives about 0.0417, in the same
            // units as the time update receives.
            timePerFrame = 1.0f / frameRate;
            gotoAndPlay(frameKey, true);
        }
        public void addKeyFrame(string key, List<JaltaBexTileFrame> arr)
        {
            dict[key] = arr;
        }
        public void gotoAndPlay(string key,bool isLoop = true)
        {
            if (dict.ContainsKey(key))
            {
                // Choosing the current key while it plays changes nothing; after a stop it
                // restarts from frame 0 on the next step and takes the new loop flag. An unknown
                // key is ignored.
                if (key != curKey)
                {
                    curAnimationArr = dict[key];
                    _isLoop = isLoop;
                    // Frame 0 shows now, so the next update shows frame 1.
                    frameIndex = 1;
                    totalFrame = curAnimationArr.Count;
                    texture = curAnimationArr[0].texture;
                    rect = curAnimationArr[0].rect;
                    _isPlaying = true;
                    curKey = key;
                }else
                {
                    if(_isPlaying == false)
                    {
                        frameIndex = 0;
                        _isPlaying = true;
                        _isLoop = isLoop;
                    }
                }
            }
        }
        public void stop()
        {
            _isPlaying = false;
        }
        public override void draw(SpriteBatch batch,Vector2 scale)
        {

        }
        private void dispatchEvent()
        {
            if(this.onAnimationComplete != null)
            {
                this.onAnimationComplete(this, "complete");
            }
        }
        public bool isPlaying {
            get
            {
                return _isPlaying;
            }
        }
        public bool isLoop {
            get
            {
                return _isLoop;
            }
        }
        /// <summary>
        /// The shown frame, counted from 1; frameIndex already points at the next one.
        /// </summary>
        public int currentFrame {
            get
            {
                return frameIndex;
            }
        }
        public override void update(double time)
        {
            if(_isPlaying == false)
            {
                return;
            }
            if (time - timeRecord >= timePerFrame)
            {
                // Past the last frame, a looping animation wraps to frame 0. With 3 frames the
                // shown frames go 0 (on gotoAndPlay), 1, 2, 0, 1 and so on.
                if (frameIndex >= totalFrame)
                {
                    frameIndex = 0;
                    // A non-looping animation stops before drawing frame 0 again, so the last
                    // frame stays on screen and the complete event fires once.
                    if (_isLoop == false)
                    {
                        stop();
                        dispatchEvent();
                        return;
                    }
                }
                texture = curAnimationArr[frameIndex].texture;
                rect = curAnimationArr[frameIndex].rect;
                frameIndex += 1;
                timeRecord = time;
            }
        }
        /// <summary>
        /// Frame lists are only dropped, not emptied, since other animations and the cache of
        /// getFrameSeries may hold the same list.
        /// </summary>
        public override void dispose()
        {
            this._isPlaying = false;
            if(this.onAnimationComplete != null)
            {
                Delegate[] list = this.onAnimationComplete.GetInvocationList();
                foreach (JaltaBexTileFrameAnimationEvent del in list)
                {
                    this.onAnimationComplete -= del;
                }
                Array.Clear(list, 0, list.Length);

            }
            curAnimationArr = null;

            //-- 清理纹理信息
            foreach (var kvp in dict.ToList())
            {
                dict.Remove(kvp.Key);
            }
            dict = null;
            base.dispose();
        }
    }
}
