/*
 * Makes a toggle from a background sprite, a mark sprite that is visible only while selected, and
 * an optional label. Only the background listens for touches, and each TouchEnded on it flips
 * select and dispatches CheckBoxSelect carrying the new bool. It starts selected.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
	public class JaltaBexCheckBox : JaltaBexContainer
	{
		private JaltaBexSprite boxImg;
		private bool _select = true;

		private JaltaBexText _txt = null;

		public JaltaBexCheckBox (string bg,string select,string text = null)
		{
			var bgImg = new JaltaBexSprite(bg);
			this.addChild (bgImg);

			bgImg.addEventListener (JaltaBexTouchEvent.TouchEnded, this.onTouch);

			boxImg = new JaltaBexSprite (select);
			this.addChild (boxImg);
			// Taps pass through the mark to the background's listener.
			boxImg.isTouchEnabled = false;

			this.setText(text);
		}

		public void setText(string value)
		{
			if (value != null) {

				// The label is made once; later calls only change its string, and null is ignored.
				if (this._txt == null) {
					this._txt = new JaltaBexText (value);
					// Placed 5 past half the mark's width: a mark at x 0 that is 30 wide puts the
					// label at 20, with a font half the mark's height.
					this._txt.x = this.boxImg.x + 5 + boxImg.width * 0.5f;
					this._txt.y = this.boxImg.y;
					this.addChild (this._txt);

					this._txt.align = JaltaBexTextAlign.LEFT;
					this._txt.fontSize = this.boxImg.height * 0.5f;
				}
				this._txt.text = value;
			}
		}

		public bool select
		{
			get{
				return _select;
			}
			set{
				// The mark's visibility is the only visual sign of the state.
				this._select = value;
				if (value) {
					boxImg.isVisible = true;
				} else {
					boxImg.isVisible = false;
				}

			}
		}

		private void onTouch(JaltaBexEvent e)
		{
			var _e = e as JaltaBexTouchEvent;
			if (_e.type == JaltaBexTouchEvent.TouchEnded) {
				this.select = !this.select;
				// The new state travels as the event data, read back as
				// JaltaBexCheckBoxEvent.select.
				dispatchEvent (JaltaBexCheckBoxEvent.CheckBoxSelect,this.select);
			}
		}

		public override void dispose ()
		{
			this._txt = null;
			this.boxImg = null;
			base.dispose ();
		}

		~JaltaBexCheckBox(){
			Console.WriteLine ("### JaltaBexCheckBox has deinit...");
		}
	}
}
