/*
 * Wraps text into lines no wider than a given width, one character at a time, and keeps the
 * wrapped result with inserted line breaks in _content. Measuring, hit sizes and every draw path
 * use _content instead of the raw _text, so the node's height grows with the wrapped line count.
 * Wrapping happens only in setText with the font and sizeScale current then; later font or size
 * changes apply at the next setText.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

/**
 * 这个类主要是进行文字的自动换行处理的，文字对 height 的会进行重新处理，需要注意一下
 */ 
namespace JaltaBex {
	public class JaltaBexTextArea : JaltaBexText {

		private string _content = "";
		private List<string> _lineArr = new List<string>();
		/// <summary>
		/// The limit is in scaled units: each measure is multiplied by sizeScale first, so with
		/// sizeScale 0.5 a width of 100 allows 200 unscaled pixels.
		/// </summary>
		private float _maxWidth = 0f;
		private float _spaceH = 0f;
		public bool autoWordWrap = true;

		public JaltaBexTextArea(float width, float fontSize, float spaceH = 0f) {
			this.fontSize = fontSize;
			this._spaceH = spaceH;
			_maxWidth = width;
		}

		public void appendText(string text) {
			// The text setter calls setText, which rebuilds every line from the full text.
			this.text += text;
		}

		public void setLocalizedText(string key) {
			// The looked-up string goes through setText, so it is wrapped like any other text.
			setText (JaltaBexLocalizedString.getString (key));
		}

		public void setTextColor(Color color) {
			// Sets color only, so fontColor keeps its old value.
			this.color = color;
		}

		override
		public void setText(string text) {
			// Unlike the base, this always rebuilds, even for the same string; _content and
			// _lineArr are cleared first so lines are not added twice.
			_text = text;
			_content = "";
			_lineArr.RemoveRange (0, _lineArr.Count);
			updateLines (this.text);
			Vector2 size = getTextRealSize ();
			// origin comes from the wrapped size, so the anchor applies to the whole block.
			origin = size * anchorPoint;
		}

		private void addLines(string text) {
			if (_lineArr.Count > 0) {
				updateLines (text);
			} else {
				updateLines (this.text);
			}
		}

		private void updateLines(string text) {
			string str = "";
			int len = text.Length;
			int lastIndex = -1;
			Vector2 size;
			char ch;
			for (int i=0; i<len; i++) {
				ch = text [i];
				if (ch == '\r') {
					continue;
				} else if (ch == '\n') {
					// A line ended by an explicit newline counts as a line too.
					_content = _content + str + ch;
					_lineArr.Add (str);
					str = "";
					lastIndex = i;
				} else {
					str = str + text [i];
					if (spriteFont != null) {
						size = spriteFont.MeasureString (str) * sizeScale;
					} else {
						size = bmpFont.measureString(str, _spacing, _lineSpacing) * sizeScale;
					}

					// Example: if "abc" fits and "abcd" does not, "abc" becomes a line, i goes
					// back to 'c' and lastIndex marks it used, so 'd' begins the next line.
					if (size.X > _maxWidth && str.Length > 1) { 
						// Drops the overflowing character, ends the line, and steps i back so that
						// character starts the next line. A single character wider than the area
						// stays on its own line.
						str = str.Substring (0, str.Length - 1);
						_content = _content + str + "\n";
						_lineArr.Add (str);
						str = "";
						i -= 1;
						lastIndex = i;
						continue;
					}

				}
			}
			// Whatever follows the last break becomes the final line with no trailing newline;
			// text ending in '\n' adds no empty line.
			if (lastIndex + 1 < len) {
				str = text.Substring (lastIndex + 1);
				_content += str;
				_lineArr.Add (str);
			}
		}

		protected override Vector2 getTextRealSize() {
			if (spriteFont != null) {
				return spriteFont.MeasureString (_content);
			}
			return bmpFont.measureString (_content, _spacing, _lineSpacing);
		}

		public override Vector2 getWorldSize() {
			if (spriteFont != null) {
				return spriteFont.MeasureString (_content) * worldScale;
			} else {
				return bmpFont.measureString (_content, _spacing, _lineSpacing) * worldScale;
			}
		}

		public override Vector2 getTextSize() {
			if (spriteFont != null) {
				return spriteFont.MeasureString (_content) * scale * sizeScale;
			} else {
				return bmpFont.measureString (_content, _spacing, _lineSpacing) * scale * sizeScale;
			}
		}

		public override void updateDraw(SpriteBatch batch)
		{
			if (isVisible == false)
				return;
			
			updateParamters ();
			if (spriteFont != null) {
				batch.DrawString (spriteFont, _content, worldPosition, color * worldAlpha, worldRotation, origin, worldScale, effects, worldLayerDepth);
			} else {
				drawBmpText (batch);
			}
		}

		public override void drawMask (SpriteBatch batch)
		{
			updateParamters ();
			// As in the base, the mask pass ignores isVisible and keeps alpha at least 0.005.
			if (worldAlpha < 0.005f) {
				worldAlpha = 0.005f;
			}
			if (spriteFont != null) {
				batch.DrawString (spriteFont, _content, worldPosition, color * worldAlpha, worldRotation, origin, worldScale, effects, worldLayerDepth);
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
				batch.DrawString (spriteFont, _content, worldPosition, color * worldAlpha, worldRotation, origin, worldScale, effects, worldLayerDepth);
			} else {
				drawBmpText (batch);
			}
		}

		protected override void drawBmpText(SpriteBatch batch) {
			Color c = color * worldAlpha;

			Vector2 size = new Vector2 ();
			Vector2 pos = new Vector2 ();

			int lineCount = 1;
			float tempX = 0f;
			float tempY = 0f;

			int len = _content.Length;

			char ch;
			// Same layout as the base bitmap path, run over _content so inserted breaks start new
			// lines.
			Glyph g = bmpFont.glyphDict ['?'];
			Matrix turn = Matrix.CreateRotationZ (worldRotation);

			for (int i = 0; i < len; i++) {
				ch = _content [i];
				if (ch == '\r') {
					continue;
				}

				if (ch == '\n') {
					lineCount += 1;
					if (tempX > size.X) {
						size.X = tempX;
					}
					tempX = 0;
					tempY = (lineCount - 1) * (bmpFont.size + bmpFont.outline * 2 + lineSpacing);
				} else {
					if (bmpFont.glyphDict.ContainsKey (ch)) {
						g = bmpFont.glyphDict [ch];
					} else {
						g = bmpFont.glyphDict ['?'];
					}

					pos.X = tempX;
					pos.Y = tempY + g.yOffset + bmpFont.outline;

					tempX += g.width + g.xOffset + spacing + bmpFont.outline;	
					pos = worldPosition + Vector2.Transform ((pos - origin) * worldScale, turn);
					batch.Draw (bmpFont.texture, pos, g.bound, c, worldRotation, Vector2.Zero, worldScale, SpriteEffects.None, worldLayerDepth);
				}
				size.Y = lineCount * (bmpFont.size + bmpFont.outline * 2 + lineSpacing);
			}
		}

		public int getLineCount() {
			// Counts explicit and wrapped lines alike; empty text has 0 lines.
			return _lineArr.Count;
		}

		public override void dispose ()
		{
			_lineArr.RemoveRange (0, _lineArr.Count);
			_lineArr = null;
			base.dispose ();
		}

		~JaltaBexTextArea()
        {
        }
	}
}
