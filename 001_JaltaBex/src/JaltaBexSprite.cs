/*
 * Draws a texture region as a scene node, either as one scaled image or, once a scale-9 grid is
 * set, as the grid's slice list, and hit-tests touches against the same box. Size reads and writes
 * go through the grid when it exists and through sizeScale otherwise. Setting texture fills the
 * source rect with the whole texture only while originalSize is still zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex {
	public class JaltaBexSprite : JaltaBexNode {

		protected Texture2D _texture;
		/// <summary>
		/// Source region in the texture; setRect also makes its width and height the originalSize.
		/// </summary>
		private Rectangle rect;
		private JaltaBexScale9Grid _scale9Grid;
		private bool isTouchDown = false;

		public JaltaBexSprite()
        {
			
		}

		public JaltaBexSprite (string imageNamed)
        {
			texture = JaltaBexGame.getResource (imageNamed);
		}

		public JaltaBexSprite (string imageNamed, Rectangle rect)
		{
			// Order matters: the texture setter first sizes the node to the whole texture, then
			// setRect narrows it to the given region.
			texture = JaltaBexGame.getResource (imageNamed);
			setRect (rect);
		}

		public override float width {
			get {
				if (_scale9Grid == null) {
					return originalSize.X * sizeScale.X * scale.X;
				} else {
					return _scale9Grid.size.X;
				}
			}
			set {
				if (_scale9Grid == null) {
					// Solves width = originalSize.X * sizeScale.X * scale.X for sizeScale; e.g.
					// originalSize 100, scale 2 and width 300 give sizeScale 1.5.
					sizeScale.X = value / originalSize.X / scale.X;
				} else {
					setSize (new Vector2 (value, height));
				}
			}
		}

		public override float height {
			get {
				if (_scale9Grid == null) {
					return originalSize.Y * sizeScale.Y * scale.Y;
				} else {
					return _scale9Grid.size.Y;
				}
			}
			set {
				if (_scale9Grid == null) {
					sizeScale.Y = value / originalSize.Y / scale.Y;
				} else {
					setSize (new Vector2 (width, value));
				}
			}
		}

		public override Vector2 size {
			get {
				if (_scale9Grid == null) {
					return base.size;
				} else {
					return _scale9Grid.size;
				}
			}
			set {
				setSize (value);
			}
		}

		public override void setSize (Vector2 size)
		{
			if (_scale9Grid != null) {
				_scale9Grid.updateSize (size);
			} else {
				base.setSize (size);
			}
		}

		public void setRect (Rectangle rect)
		{
			this.rect = rect;
			setOriginalSize(new Vector2(rect.Width, rect.Height));
		}

		public Rectangle scale9Grid {
			get {
				return _scale9Grid.scale9Grid;
			}
			set {
				if (_scale9Grid == null) {
					// A new grid starts at the unsliced originalSize; later grid rect changes keep
					// the current size.
					_scale9Grid = new JaltaBexScale9Grid (this);
					_scale9Grid.updateRect (value);
					_scale9Grid.updateSize (originalSize);
				} else {
					_scale9Grid.updateRect (value);
					_scale9Grid.updateSize (size);
				}
			}
		}

		private void updateTextureSize ()
		{
			if (_texture != null) {
				// Only a node with no size yet adopts the full texture, so a node that already has
				// a rect keeps it.
				if (originalSize == Vector2.Zero) {
					setRect (new Rectangle (0, 0, _texture.Width, _texture.Height));
				}
			}
		}

		public JaltaBexSprite (Texture2D texture)
		{
			this.texture = texture;
		}

		public JaltaBexSprite (Color color)
		{
			this.color = color;
			this.texture = JaltaBexGame.whiteTexture;
		}

		public Texture2D texture {
			get {
				return _texture;
			}
			set {
				_texture = value;
				updateTextureSize ();
			}
		}

		public bool checkOnTouch(Vector2 pos)
        {
			pos *= JaltaBexGame.gameScale;
			Vector2 size;
			Vector2 pPos;

			if (_scale9Grid != null) {
				size = _scale9Grid.size * worldScale;
				pPos = worldPosition - _scale9Grid.origin * worldScale;
			} else {
				size = getWorldSize ();
				pPos = worldPosition - origin * worldScale;
			}

			// The box runs from pPos to pPos + size; e.g. worldPosition (100,100), origin (50,50),
			// worldScale 1 and size (100,100) cover 50 to 150 on both axes. Edges count as misses
			// and worldRotation is not used.
			float xDis = pos.X - pPos.X;
			float yDis = pos.Y - pPos.Y;

			if (xDis > 0 && xDis < size.X && yDis > 0 && yDis < size.Y) {
				return true;
			}

			return false;
		}

		public override bool updateTouchEvent(string type, Vector2 pos)
		{
			if (isTouchEnabled == false || isVisible == false) {
				return false;
			}
			bool flag = checkOnTouch (pos);
			// touch_began dispatches only on a hit, remembers the press and returns the hit flag.
			// Any other type ends a remembered press with touch_ended if still inside or
			// touch_cancel if not; without a press nothing is dispatched.
			if (type == "touch_began") {
				if (flag == true) {
					dispatchEvent (type, pos);
					isTouchDown = true;
				}
				return flag;
			} else {
				if (isTouchDown) {
					if (flag == true) {
						dispatchEvent ("touch_ended", pos);
					} else {
						dispatchEvent ("touch_cancel", pos);
					}
					isTouchDown = false;
				}
			}

			return false;
		}

		public override void updateDraw(SpriteBatch batch)
		{
			if (isVisible == false)
				return;

			updateParamters ();
			if (_scale9Grid == null) {
				batch.Draw (_texture, worldPosition, rect, color * worldAlpha, worldRotation, origin, worldScale, effects, worldLayerDepth);
			} else {
				int len = _scale9Grid.sliceList.Count;
				for (int i = 0; i < len; i++) {
					JaltaBexSpriteSlice s = _scale9Grid.sliceList [i];
					// Each slice's scale and offset are multiplied by the sprite's worldScale;
					// slices are drawn from worldPosition with a zero origin.
					s.worldScale = worldScale * s.scale;
					s.worldPosition = worldPosition + s.position * worldScale;
					batch.Draw (_texture, s.worldPosition, s.rect, color * worldAlpha, worldRotation, Vector2.Zero, s.worldScale, effects, worldLayerDepth);
				}
			}
		}

		public override void drawMask (SpriteBatch batch)
		{
			updateParamters ();
			// The mask pass skips the visibility check, draws the single rect even with a grid,
			// and keeps alpha at least 0.005 so a fully transparent node still draws into the
			// mask.
			if (worldAlpha < 0.005f) {
				worldAlpha = 0.005f;
			}
			batch.Draw (_texture, worldPosition, rect, color * worldAlpha, worldRotation, origin, worldScale, effects, worldLayerDepth);
		}

		public override void drawStencil (SpriteBatch batch)
		{
			if (isVisible == false) {
				return;
			}
			updateParamters ();
			batch.Draw (_texture, worldPosition, rect, color * worldAlpha, worldRotation, origin, worldScale, effects, worldLayerDepth);
		}

		public override void dispose ()
		{
			if (_scale9Grid != null) {
				_scale9Grid.dispose ();
				_scale9Grid = null;
			}
			// Only the reference is dropped; the texture is not disposed here, and whiteTexture is
			// shared by every color sprite.
			_texture = null;
			base.dispose ();
		}

		~JaltaBexSprite()
        {
        }

	}
}
