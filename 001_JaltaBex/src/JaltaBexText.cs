/*
 * Draws a string at the node's world transform with either a SpriteFont or a bitmap font, and
 * spriteFont wins whenever it is set. The unscaled measured text becomes originalSize and the
 * anchor point turns it into origin; fontSize becomes sizeScale relative to the font's own height.
 * Text, font and alignment changes remeasure, while spacing and lineSpacing only count at the next
 * measurement. The bitmap path places each glyph itself and turns every glyph offset by the node's
 * rotation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex {
	/*
	 * 这个组件是封装好的Text组件，里面有两种类型的文字显示（系统字体和BMP字体）
	 * 
	 */
	public class JaltaBexText : JaltaBexNode
	{
		public SpriteFont spriteFont = JaltaBexGame.defaultFont;
		/// <summary>
		/// Used only while spriteFont is null; setBmpFont clears spriteFont to switch to it.
		/// </summary>
		public JaltaBexBmpFont bmpFont = JaltaBexBmpFont.defaultFont;
		protected string _text = "";
		private float _fontSize = 20;
		private Color _fontColor = Color.White;
		private JaltaBexTextAlign _align = JaltaBexTextAlign.CENTER;
		private string _fontName = "";
		protected int _spacing = 0;
		protected int _lineSpacing = 0;

		public JaltaBexText() {
			updateSizeScale ();
		}

		public JaltaBexText(string text) {
			setLocalizeText (text);
			updateSizeScale ();
		}

		/// <summary>
		/// maxWidth is not used here; wrapping is done by JaltaBexTextArea.
		/// </summary>
		public JaltaBexText(string text, float maxWidth) {
			setLocalizeText (text);
			updateSizeScale ();
		}

		public void showShadow(Color color) {

		}

		public void removeShadow(){

		}

		public JaltaBexTextAlign align
		{
			get {
				return _align;
			}
			set {
				_align = value;
				processTextAlign ();
			}
		}

		private void processTextAlign ()
		{
			// X is 0, 0.5 or 1 for left, centre and right and Y 0, 0.5 or 1 for top, middle and
			// bottom; an unknown value leaves (0, 0).
			Vector2 apos = new Vector2 ();
			if (_align == JaltaBexTextAlign.LEFT) {
				apos.X = 0;
				apos.Y = 0.5f;
			} else if (_align == JaltaBexTextAlign.CENTER) {
				apos.X = 0.5f;
				apos.Y = 0.5f;
			} else if (_align == JaltaBexTextAlign.RIGHT) {
				apos.X = 1f;
				apos.Y = 0.5f;
			} else if (_align == JaltaBexTextAlign.TOP_LEFT) {
				apos.X = 0f;
				apos.Y = 0f;
			} else if (_align == JaltaBexTextAlign.TOP_CENTER) {
				apos.X = 0.5f;
				apos.Y = 0f;
			} else if (_align == JaltaBexTextAlign.TOP_RIGHT) {
				apos.X = 1f;
				apos.Y = 0f;
			} else if (_align == JaltaBexTextAlign.BOTTOM_LEFT) {
				apos.X = 0f;
				apos.Y = 1f;
			} else if (_align == JaltaBexTextAlign.BOTTOM_CENTER) {
				apos.X = 0.5f;
				apos.Y = 1f;
			} else if (_align == JaltaBexTextAlign.BOTTOM_RIGHT) {
				apos.X = 1f;
				apos.Y = 1f;
			}
			setAnchorPoint (apos);
		}

		public void setBmpFont(string fontName){
			setBmpFont (new JaltaBexBmpFont (fontName));
		}

		public void setBmpFont(JaltaBexBmpFont font)
		{
			bmpFont = font;
			spriteFont = null;
			updateSizeScale ();
			// Re-applying the current anchor remeasures the text with the new font so origin
			// follows.
			setAnchorPoint (anchorPoint);
		}

		public void setSpriteFont(string fontName) {
			setSpriteFont (JaltaBexGame.getSpriteFont (fontName));
		}

		public void setSpriteFont(SpriteFont font) {
			spriteFont = font;
			updateSizeScale ();
			setAnchorPoint (anchorPoint);
		}

		public override void setAnchorPoint (Vector2 pos)
		{
			// Remeasured first so the base call sees the size of the current text and font.
			originalSize = getTextRealSize ();
			base.setAnchorPoint (pos);
		}

		public string fontName {
			get {
				return _fontName;
			}
			set {
				_fontName = value;
			}
		}

		public void setLocalizeText(string text) {
			setText (JaltaBexLocalizedString.getString (text));
		}

		public virtual void setText(string text)
		{
			// An unchanged string is ignored; otherwise a 200x40 text with anchor (0.5, 0.5) gets
			// origin (100, 20).
			if (text != _text) {
				_text = text;
				originalSize = getTextRealSize ();
				origin = originalSize * anchorPoint;
			}
		}

		public string text
		{
			get {
				return _text;
			}
			set {
				setText (value);
			}
		}

		public Color fontColor{
			get {
				return _fontColor;
			}
			set {
				_fontColor = value;
				// Drawing reads color, so both fields are kept in step; setColor changes only
				// color.
				color = value;
			}
		}

		public float fontSize
		{
			get {
				return _fontSize;
			}
			set {
				setFontSize (value);
			}
		}

		public void setFontSize(float size) {
			_fontSize = size;
			updateSizeScale ();
		}

		protected void updateSizeScale() {
			float scale = 1;
			if (spriteFont != null) {
				// E.g. fontSize 20 with a LineSpacing of 40 gives sizeScale 0.5; only the scale
				// changes, not originalSize.
				scale = _fontSize / spriteFont.LineSpacing;
			} else {
				scale = _fontSize / bmpFont.size;
			}
			sizeScale.X = scale;
			sizeScale.Y = scale;
		}

		public void setColor(Color color)
		{
			this.color = color;
		}

		protected virtual Vector2 getTextRealSize() {
			if (spriteFont != null) {
				return spriteFont.MeasureString (_text);
			}
			return bmpFont.measureString (_text, _spacing, _lineSpacing);
		}

		public override Vector2 getWorldSize() {
			if (spriteFont != null) {
				// World size is the unscaled measure times worldScale, while getTextSize uses the
				// local scale and sizeScale.
				return spriteFont.MeasureString (_text) * worldScale;
			} else {
				return bmpFont.measureString (_text, _spacing, _lineSpacing) * worldScale;
			}
		}

		public virtual Vector2 getTextSize() {
			if (spriteFont != null) {
				return spriteFont.MeasureString (_text) * scale * sizeScale;
			} else {
				return bmpFont.measureString (_text, _spacing, _lineSpacing) * scale * sizeScale;
			}
		}

		protected bool checkOnTouch(Vector2 pos)
		{
			pos *= JaltaBexGame.gameScale;
			Vector2 size = getWorldSize ();
			// Top-left of the text box; a hit must fall strictly inside it, and rotation is not
			// used.
			Vector2 pPos = worldPosition - origin * worldScale;

			float xDis = pos.X - pPos.X;
			float yDis = pos.Y - pPos.Y;

			if (xDis > 0 && xDis < size.X && yDis > 0 && yDis < size.Y) {
				return true;
			}

			return false;
		}

		public override bool updateTouchEvent (string type, Vector2 pos)
		{
			if (isTouchEnabled == false || isVisible == false) {
				return false;
			}
			bool flag = checkOnTouch (pos);
			if (type == "touch_began") {
				// Only touch_began reports a hit; no event is dispatched here.
				return flag;
			}
			return false;
		}

		public override void updateDraw(SpriteBatch batch)
		{
			if (isVisible == false)
				return;
			
			updateParamters ();
			if (spriteFont != null) {
				batch.DrawString (spriteFont, _text, worldPosition, color * worldAlpha, worldRotation, origin, worldScale, effects, worldLayerDepth);
			} else {
				drawBmpText (batch);
			}
		}

		public override void drawMask (SpriteBatch batch)
		{
			updateParamters ();
			// The mask pass ignores isVisible and keeps alpha at least 0.005 so faint text still
			// draws into the mask.
			if (worldAlpha < 0.005f) {
				worldAlpha = 0.005f;
			}
			if (spriteFont != null) {
				batch.DrawString (spriteFont, _text, worldPosition, color * worldAlpha, worldRotation, origin, worldScale, effects, worldLayerDepth);
			} else {
				drawBmpText (batch);
			}
		}

		public override void drawStencil (SpriteBatch batch)
		{
			if (isVisible == false) {
				return;
			}
			updateParamters ();
			if (spriteFont != null) {
				batch.DrawString (spriteFont, _text, worldPosition, color * worldAlpha, worldRotation, origin, worldScale, effects, worldLayerDepth);
			} else {
				drawBmpText (batch);
			}
		}

		public int spacing
		{
			get { 
				return _spacing;
			}
			set {
				_spacing = value;
			}
		}

		public int lineSpacing
		{
			get {
				return _lineSpacing;
			}
			set {
				_lineSpacing = value;
			}
		}

		protected virtual void drawBmpText(SpriteBatch batch) {
			Color c = color * worldAlpha;

			Vector2 size = new Vector2 ();
			Vector2 pos = new Vector2 ();

			int lineCount = 1;
			float tempX = 0f;
			float tempY = 0f;

			int len = _text.Length;

			char ch;
			// The font must contain '?', the fallback glyph for any character it lacks.
			Glyph g = bmpFont.glyphDict ['?'];
			Matrix turn = Matrix.CreateRotationZ (worldRotation);

			for (int i = 0; i < len; i++) {
				ch = _text [i];
				if (ch == '\r') {
					continue;
				}

				if (ch == '\n') {
					lineCount += 1;
					if (tempX > size.X) {
						size.X = tempX;
					}
					tempX = 0;
					// Line height is size + 2 * outline + lineSpacing; e.g. size 20, outline 2 and
					// lineSpacing 4 put the second line at y 28.
					tempY = (lineCount - 1) * (bmpFont.size + bmpFont.outline * 2 + lineSpacing);
				} else {
					if (bmpFont.glyphDict.ContainsKey (ch)) {
						g = bmpFont.glyphDict [ch];
					} else {
						g = bmpFont.glyphDict ['?'];
					}

					pos.X = tempX;
					pos.Y = tempY + g.yOffset + bmpFont.outline;

					// The advance adds glyph width, xOffset, spacing and outline; width 10,
					// xOffset 1, spacing 0 and outline 2 move the next glyph 13 right.
					tempX += g.width + g.xOffset + spacing + bmpFont.outline;	
					// Glyph positions are local to the text's origin, then scaled, turned by the
					// node's rotation and placed in world space.
					pos = worldPosition + Vector2.Transform ((pos - origin) * worldScale, turn);
					batch.Draw (bmpFont.texture, pos, g.bound, c, worldRotation, Vector2.Zero, worldScale, SpriteEffects.None, worldLayerDepth);
				}
				size.Y = lineCount * (bmpFont.size + bmpFont.outline * 2 + lineSpacing);
			}
		}

		public override void dispose ()
		{
			_text = null;
			fontName = null;
			spriteFont = null;
			bmpFont = null;
			base.dispose ();
		}

		~JaltaBexText()
        {
        }
	}
}
