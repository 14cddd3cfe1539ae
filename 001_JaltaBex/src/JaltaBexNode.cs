/*
 * Defines the base scene node: a local transform made of position, anchor, scale, size scale,
 * rotation, alpha and layer depth, plus an optional running action. updateParamters combines these
 * with the parent's cached world values into world fields, so a parent has to be updated before
 * its children for those values to be current. Subclasses draw through updateDraw, and
 * globalToLocal and localToGlobal map between screen coordinates and the node's local space using
 * JaltaBexGame.gameScale. One action at a time is run, with an optional completion callback, and
 * it is advanced by updateAction.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace JaltaBex
{
    /*
	 * 所有成員物件都必須繼承 JaltaBexNode 並且視需求 override 相對應的 function
     * JaltaBexNode 是畫面的成員物件,本身內建設定座標,比例,旋轉,透明度等特性
     * 所有成員物件都必須透過 updateDraw 函式才能畫到畫面上
	 * 
	 * 用法：
	 * （1）透過座標 JaltaBexNode.setPosition() 調整成員物件的位置
	 * （2）透過比例 JaltaBexNode.setScale() 調整成員物件的尺寸大小
	 * （3）透過角度 JaltaBexNode.rotation 調整成員物件的旋轉角度
	 * （4）透過半透明 JaltaBexNode.alpha 調整成員物件的透明度
     */
    // ============================================================
    public class JaltaBexNode : JaltaBexEventDispatcher
    {
        // ============================================================
        // public
        public JaltaBexContainer parent = null;

        public bool isTouchEnabled = true;

        public Color color = Color.White;

        public float colorFactor = 1.0f;

        /// <summary>
        /// Pixel offset of the anchor inside the unscaled content, always recomputed as
        /// originalSize * anchorPoint when either of them changes.
        /// </summary>
        protected Vector2 origin = new Vector2(0.0f, 0.0f);

        /// <summary>
        /// Normalized anchor, where (0,0) is the top-left corner and (0.5,0.5), the default, is the
        /// centre of the content.
        /// </summary>
        protected Vector2 anchorPoint = new Vector2(0.5f, 0.5f);

        protected Vector2 scale = new Vector2(1.0f, 1.0f);

        /// <summary>
        /// The world* fields are caches written by updateParamters, getRenderPosition and
        /// getWorldScale, and children read them from their parent.
        /// </summary>
        protected Vector2 worldScale = new Vector2(1.0f, 1.0f);

        public float layerDepth = 0.0f;

        protected float worldLayerDepth = 0.0f;

        protected Vector2 _position = new Vector2();

        protected Vector2 rotatePosition = new Vector2();

        private float _rotation = 0.0f;

        protected Vector2 worldPosition = new Vector2(0.0f, 0.0f);

        public bool isVisible = true;

        protected Vector2 originalSize = new Vector2(0.0f, 0.0f);

        /// <summary>
        /// Extra scale that setSize derives so the displayed size can be set directly, separate
        /// from the user scale.
        /// </summary>
        protected Vector2 sizeScale = new Vector2(1.0f, 1.0f);

        private float _alpha = 1.0f;

        protected float worldAlpha = 1.0f;

        protected float worldRotation = 0.0f;

        // ============================================================
        // private
        private JaltaBexAction act = null;

        private JaltaBexHandler onComplete = null;

        private bool _isPaused = false;

        /// <summary>
        /// Holds a single flip value, so only one of the horizontal or vertical flips is recorded
        /// at a time.
        /// </summary>
        protected SpriteEffects effects = SpriteEffects.None;

        // ============================================================
        // 建構子
        public JaltaBexNode()
        {
        }

        /// <summary>
        /// Turns a screen point into local space: scale by gameScale, subtract worldPosition,
        /// divide by worldScale. With gameScale 2, worldPosition (100,50) and worldScale (2,2), the
        /// global point (60,30) gives (120,60), then (20,10), then (10,5).
        /// </summary>
        public Vector2 globalToLocal(Vector2 global)
        {
            return (global * JaltaBexGame.gameScale - this.worldPosition) / this.worldScale;
        }

        /// <summary>
        /// Inverse of globalToLocal: local (10,5) with the same values gives
        /// (100,50)+(20,10)=(120,60), and dividing by gameScale gives (60,30).
        /// </summary>
        public Vector2 localToGlobal(Vector2 local)
        {
            Vector2 global = this.worldPosition + local * this.worldScale;
            return global / JaltaBexGame.gameScale;
        }

        public bool isPaused
        {
            get { return _isPaused; }
            set { _isPaused = value; }
        }

        // ============================================================
        // get 取得成員物件的座標
        // set 設定成員物件的座標 使用案例如下：
        //     testSprite.setPosition(140.0f, 140.0f);
        // ============================================================
        public Vector2 position
        {
            get { return _position; }
            set { _position = value; }
        }

        public void setPosition(float x, float y)
        {
            _position.X = x;
            _position.Y = y;
        }

        public void setPosition(Vector2 pos)
        {
            _position = pos;
        }

        /// <summary>
        /// Returns the position of the anchor in the parent's space, not the top-left corner.
        /// </summary>
        public Vector2 getPosition()
        {
            // 回傳錨點的座標
            return _position;
        }

        // X 軸
        public float x
        {
            get { return _position.X; }
            set { _position.X = value; }
        }

        // Y 軸
        public float y
        {
            get { return _position.Y; }
            set { _position.Y = value; }
        }

        // ============================================================
        // get 取得成員物件自訂義錨點 X 座標 使用案例如下：
        //     testSprite.anchorX;
        // set 設定成員物件自訂義錨點 X 座標 使用案例如下：
        //     testSprite.anchorX = 0.0f;
        // ============================================================
        public float anchorX
        {
            get { return anchorPoint.X; }
            set
            {
                anchorPoint.X = value;
                setAnchorPoint(anchorPoint);
            }
        }

        // get 取得成員物件自訂義錨點 Y 座標 使用案例如下：
        //     testSprite.anchorY;
        // set 設定成員物件自訂義錨點 Y 座標 使用案例如下：
        //     testSprite.anchorY = 0.0f;
        public float anchorY
        {
            get { return anchorPoint.Y; }
            set
            {
                anchorPoint.Y = value;
                setAnchorPoint(anchorPoint);
            }
        }

        // ============================================================
        // get 取得成員物件母片的錨點 X 座標
        // set 設定成員物件母片的錨點 X 座標
        // 自訂義錨點 -> AnchorPoint
        public float pivotX
        {
            // Pivot is the anchor in pixels: with originalSize.X 100 and anchorX 0.5 it reads 50.
            // Setting 25 stores anchorX 0.25 through the anchorX setter, which also recomputes
            // origin.
            get { return (originalSize.X * anchorPoint.X); }
            set { this.anchorX = value / originalSize.X; }
        }

        // 自訂義錨點 -> AnchorPoint
        public float pivotY
        {
            get { return (originalSize.Y * anchorPoint.Y); }
            set { this.anchorY = value / originalSize.Y; }
        }

        // ============================================================
        // get 取得成員物件比例值 scale
        // set 設定成員物件比例值 scale
        // ============================================================
        public float scaleX
        {
            get
            {
                // A flip is reported as a negative scale only when effects is exactly
                // FlipHorizontally.
                if (effects == SpriteEffects.FlipHorizontally)
                {
                    return -scale.X;
                }
                else
                {
                    return scale.X;
                }
            }
            set
            {
                // A negative value is stored as its magnitude and recorded as a horizontal flip. A
                // non-negative value resets effects to None, which also clears a vertical flip.
                if (value < 0)
                {
                    effects = SpriteEffects.FlipHorizontally;
                    scale.X = Math.Abs(value);
                }
                else
                {
                    effects = SpriteEffects.None;
                    scale.X = value;
                }
            }
        }

        public float scaleY
        {
            get
            {
                if (effects == SpriteEffects.FlipVertically)
                {
                    return -scale.Y;
                }
                else
                {
                    return scale.Y;
                }
            }
            set
            {
                // A negative value is stored as its magnitude and recorded as FlipVertically; a
                // positive one clears only a vertical flip, so a horizontal flip stays.
                if (value < 0)
                {
                    effects = SpriteEffects.FlipVertically;
                    scale.Y = Math.Abs(value);
                }
                else
                {
                    if (effects == SpriteEffects.FlipVertically)
                        effects = SpriteEffects.None;
                    scale.Y = value;
                }
            }
        }

        // ============================================================
        // get 取得成員物件旋轉角度 rotation
        // set 設定成員物件旋轉角度 rotation
        // ============================================================
        public float rotation
        {
            get { return _rotation; }
            set
            {
                // Assigning the current value returns early and leaves the field as it is.
                if (value == _rotation)
                    return;

                _rotation = value;
            }
        }

        /// <summary>
        /// For subclasses that know their content size, such as a texture. It also refreshes origin
        /// against the current anchor.
        /// </summary>
        protected void setOriginalSize(Vector2 size)
        {
            originalSize = size;
            origin = size * anchorPoint;
        }

        // ============================================================
        // get 取得成員物件的尺寸 size
        // set 設定成員物件的尺寸 setSize
        // ============================================================
        public virtual Vector2 size
        {
            get
            {
                // Displayed local size is the unscaled size times both the derived size scale and
                // the user scale, and the parent's scale is not included.
                return originalSize * sizeScale * scale;
            }
            set { setSize(value); }
        }

        // 寬度
        public virtual float width
        {
            // width and height setters go through setSize and keep the other dimension at its
            // current displayed value.
            get { return (originalSize.X * sizeScale.X * scale.X); }
            set { setSize(new Vector2(value, height)); }
        }

        // 高度
        public virtual float height
        {
            get { return (originalSize.Y * sizeScale.Y * scale.Y); }
            set { setSize(new Vector2(width, value)); }
        }

        /// <summary>
        /// Uses worldScale, which already contains sizeScale and every ancestor's scale, so it
        /// reflects the last updateParamters or getWorldScale call.
        /// </summary>
        public virtual Vector2 getWorldSize()
        {
            return (originalSize * worldScale);
        }

        public virtual void setSize(Vector2 size)
        {
            if (originalSize != Vector2.Zero && scale != Vector2.Zero)
            {
                // Solves for sizeScale so that size reads back as requested: originalSize (50,20),
                // scale (2,2) and a request of (200,40) give sizeScale (2,1). When originalSize or
                // scale equals the zero vector, the request is ignored.
                sizeScale = size / originalSize / scale;
            }
        }

        public void setSize(float x, float y)
        {
            setSize(new Vector2(x, y));
        }

        // ============================================================
        // set 設定成員物件比例值 scale
        // ============================================================
        public virtual void setScale(float scale)
        {
            // Sets both axes to the given value without changing effects, so any recorded flip
            // stays.
            this.scale.X = scale;
            this.scale.Y = scale;
        }

        public virtual void setAnchorPoint(Vector2 pos)
        {
            anchorPoint = pos;
            origin = originalSize * pos;
        }

        public void setAnchorPoint(float x, float y)
        {
            anchorPoint.X = x;
            anchorPoint.Y = y;
            setAnchorPoint(anchorPoint);
        }

        /// <summary>
        /// Detaching is delegated to the parent's removeChild. A node without a parent is left
        /// unchanged.
        /// </summary>
        public virtual void removeFromParent(bool dispose = true)
        {
            if (parent != null)
            {
                parent.removeChild(this, dispose);
            }
        }

        // ============================================================
        // 提供觸發物件事件到物件層級處理
        // ============================================================
        public virtual bool updateTouchEvent(string type, Vector2 pos)
        {
            // Base nodes do not handle touches and return false. Subclasses override this and
            // return true when they consume the event.
            return false;
        }

        // ============================================================
        // get 取得成員物件半透明透明度 alpha
        // set 設定成員物件半透明透明度 alpha
        // ============================================================
        public float alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }

        /// <summary>
        /// Any current action and its completion callbacks are dropped and disposed first, so a
        /// node runs at most one action. The action starts at JaltaBexGame.curGameTime, but is
        /// later advanced with the GameTime passed to updateAction.
        /// </summary>
        public void runAction(JaltaBexAction act)
        {
            this.removeAllActions();

            act.setTarget(this);
            act.start(JaltaBexGame.curGameTime);

            this.act = act;
        }

        public void runAction(JaltaBexAction act, JaltaBexHandler onComplete)
        {
            this.removeAllActions();

            act.setTarget(this);
            act.start(JaltaBexGame.curGameTime);

            this.act = act;
            // Unsubscribing before subscribing keeps the same handler from being added twice to
            // the delegate.
            this.onComplete -= onComplete;
            this.onComplete += onComplete;
        }

        public bool hasActions()
        {
            if (this.act != null) return true;
            return false;
        }

        /// <summary>
        /// The field is cleared before dispose runs, so hasActions already reports false during the
        /// action's own disposal.
        /// </summary>
        public void removeAllActions()
        {
            if (this.act != null)
            {
                JaltaBexAction action = this.act;
                this.act = null;
                action.dispose();
            }

            if (this.onComplete != null)
            {
                // Every handler on the multicast delegate is removed one by one before the field
                // is set to null.
                Delegate[] delegates = this.onComplete.GetInvocationList();
                foreach (Delegate delegateItem in delegates)
                {
                    this.onComplete -= delegateItem as JaltaBexHandler;
                }
                System.Array.Clear(delegates, 0, delegates.Length);
                this.onComplete = null;
            }
        }

        public virtual void updateAction(GameTime gameTime)
        {
            if (this.act != null)
            {
                // Actions are driven by total game seconds rather than the elapsed time of this
                // frame.
                double curGameTime = gameTime.TotalGameTime.TotalSeconds;
                // When the result is STATE_FINISH, onComplete runs before the action is cleared; an
                // action started inside the callback replaces it and is kept.
                JaltaBexAction running = this.act;
                int result = this.act.updateAction(curGameTime);
                if (result == JaltaBexAction.STATE_FINISH)
                {
                    if (this.onComplete != null)
                    {
                        this.onComplete();
                    }
                    if (this.act == running)
                    {
                        this.removeAllActions();
                    }
                }
                else if (result == JaltaBexAction.STATE_REMOVE)
                {
                    if (this.onComplete != null)
                    {
                        this.onComplete();
                    }
                    // When the result is STATE_REMOVE, the node is detached with dispose true. Without
                    // a parent nothing happens and the action stays set.
                    this.removeFromParent();
                }
            }
        }

        // ============================================================
        // 更新物件狀態(座標,比例,角度,透明度)與物件深度(UI層級)
        // ============================================================
        protected void updateParamters()
        {
            if (parent != null)
            {
                // The node's own scale is not applied to its position, only to its content and its
                // children.
                worldPosition = parent.worldPosition + _position * parent.worldScale;
                worldScale = parent.worldScale * scale * sizeScale;
                worldAlpha = parent.worldAlpha * alpha;
                worldRotation = parent.worldRotation + rotation;
                worldLayerDepth = parent.worldLayerDepth + layerDepth;
            }
            else
            {
                worldPosition = _position;
                worldScale = scale * sizeScale;
                worldAlpha = alpha;
                worldRotation = rotation;
                worldLayerDepth = layerDepth;
            }
        }

        // ============================================================
        // 透過 Batch.Draw 函式才能畫到畫面上
        // ============================================================
        public virtual void updateDraw(SpriteBatch batch)
        {

        }


        /// <summary>
        /// Reads the cached worldPosition without recomputing it and divides by gameScale to give
        /// screen coordinates.
        /// </summary>
        public Vector2 getWorldPosition()
        {
            return worldPosition / JaltaBexGame.gameScale;
        }

        /// <summary>
        /// Recomputes only worldPosition from the parent's cached values and leaves the other world
        /// fields alone. The result is in render space, not divided by gameScale.
        /// </summary>
        public Vector2 getRenderPosition()
        {
            if (parent != null)
            {
                worldPosition = parent.worldPosition + _position * parent.worldScale;
            }
            else
            {
                worldPosition = _position;
            }

            return worldPosition;
        }


        /// <summary>
        /// Like getRenderPosition, this refreshes one cached field, here worldScale, including
        /// sizeScale, and returns it.
        /// </summary>
        public Vector2 getWorldScale()
        {
            if (parent != null)
            {
                worldScale = parent.worldScale * scale * sizeScale;
            }
            else
            {
                worldScale = scale * sizeScale;
            }

            return worldScale;
        }

        /// <summary>
        /// drawMask and drawStencil do nothing in the base node and are left for subclasses that
        /// take part in masking.
        /// </summary>
        public virtual void drawMask(SpriteBatch batch)
        {

        }

        public virtual void drawStencil(SpriteBatch batch)
        {

        }

        /// <summary>
        /// Order matters: listeners go first, then the name, then the action and callbacks, and
        /// finally the parent reference. The parent's removeChild is not called from here.
        /// </summary>
        public virtual void dispose()
        {
            this.removeAllEventListeners();

            this.name = null;

            this.removeAllActions();

            this.parent = null;
        }

        ~JaltaBexNode()
        {

        }
        // ============================================================
    }
    // ============================================================
}
