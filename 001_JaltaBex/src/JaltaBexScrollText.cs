/*
 * Masked viewport around a JaltaBexTextArea whose text can be dragged vertically, using the same
 * drag, clamp and easing scheme as the scroll layer but with no items. setText re-measures the
 * text to set how far it may scroll. A touch that ends inside the view is re-dispatched as
 * "touch_ended", and one that ends outside after a press is re-dispatched as "touch_cancel".
 */
using System;
using Microsoft.Xna.Framework;

namespace JaltaBex
{
	public class JaltaBexScrollText:JaltaBexMaskNode
	{
		private float _offsetX;
		private float _offsetY;
		private float _minY;

		private float _width = 0f;
		private float _height = 0f;

		/// <summary>
		/// Anchored at the top-left corner, so its y is the top edge of the text and its rest value
		/// is _offsetY.
		/// </summary>
		private JaltaBexTextArea _container = null;

		private Vector2 _startPos = Vector2.Zero;
		private Vector2 _curPos = Vector2.Zero;
		private Vector2 _orgPos = Vector2.Zero;
		private Boolean _bMouseDown = false;


		private float _gridWidth = 0f;
		private float _gridHeight = 0f;
		private Vector2 _containerSize = new Vector2 (0f, 0f);

		private float _targetY = 0f;
		private float _curTargetY = 0f;

		public JaltaBexScrollText (float width, float height, float fontSize,float space = 0,JaltaBexNode maskNode = null):base(width,height,maskNode)
		{

			_width = width;
			_height = height;

			_gridWidth = width;
			_gridHeight = height;

			_container = new JaltaBexTextArea (width,fontSize, space);
			_container.setAnchorPoint (Vector2.Zero);
			addChild (_container);

			_offsetX = -width / 2;
			_offsetY = -height / 2;

			_container.x = _offsetX;
			_container.y = _offsetY;

			_targetY = _offsetY;
			_curTargetY = _offsetY;

		}

		public override void dispose() {
			if (_container != null) {
				_container.removeFromParent (true);
				_container = null;
			}
			base.dispose ();
		}

		/// <summary>
		/// Exposes the inner text area; changes made through it do not update _minY.
		/// </summary>
		public JaltaBexTextArea textArea {
			get {
				return _container;
			}
		}

		/// <summary>
		/// Recomputes the scroll range, e.g. view height 200 and text height 500 give _minY -300;
		/// text 150 high gives 0.
		/// </summary>
		public void setText(string text) {
			_container.setText (text);

			_containerSize = _container.getTextSize ();
			_minY = _height - _containerSize.Y ;
			if (_minY > 0) {
				_minY = 0;
			}
		}

		public void setTextColor(Color color) {
			_container.fontColor = color;
		}

		/// <summary>
		/// Only changes the font size; _minY is recomputed only in setText.
		/// </summary>
		public void setTextSize(float size) {
			_container.setFontSize (size);

		}

		public void setBmpFont(JaltaBexBmpFont font) {
			_container.setBmpFont (font);
		}

		public int getLineCount() {
			return _container.getLineCount ();
		}

		public override void  updateAction (GameTime time)
		{
			base.updateAction (time);

			if (_bMouseDown) {
				_curPos = JaltaBexGame.getTouchPos() * JaltaBexGame.gameScale / worldScale;
				_curTargetY = _orgPos.Y + (_curPos.Y - _startPos.Y);
			} 

			// Lowest y the text area may reach before it is pulled back.
			float topY = _minY + _offsetY;

			if (_curTargetY > _offsetY) {
				_targetY = _offsetY;
			} else if (_curTargetY < topY) {
				_targetY = topY;
			} else {
				_targetY = _curTargetY;
			} 

			// Each frame, _curTargetY moves 25% toward the clamped target and the text area moves
			// 25% toward _curTargetY.
			float ts = _targetY - _curTargetY;
			_curTargetY += ts * 0.25f;
			float cs = _curTargetY - _container.y;
			_container.y += cs * 0.25f;
		}

		protected Boolean checkOnTouch(Vector2 pos) {
			pos *= JaltaBexGame.gameScale;

			Vector2 b = this.getWorldSize();

			float xx = pos.X - (this.worldPosition.X + _offsetX * this.worldScale.X);
			float yy = pos.Y - (this.worldPosition.Y + _offsetY * this.worldScale.Y);

			if (xx > 0 && xx < b.X && yy > 0 && yy < b.Y) {
				return true;
			} else return false;
		}

		/// <summary>
		/// Returns true only for a began inside the view. Every other path clears _bMouseDown, so
		/// each press produces at most one ended or cancel dispatch.
		/// </summary>
		public override Boolean updateTouchEvent (string type, Vector2 pos)
		{
			if (!isTouchEnabled || !isVisible) {
				return false;
			}

			Boolean bInOwner = checkOnTouch (pos);

			if (bInOwner) {
				if (type == "touch_began") {
					_startPos = pos * JaltaBexGame.gameScale / worldScale;
					_curPos = _startPos;
					_orgPos = _container.getPosition ();
					_curTargetY = _orgPos.Y + (_curPos.Y - _startPos.Y);
					_bMouseDown = true;

					return bInOwner;
				} else if (type == "touch_ended") {
					if (_bMouseDown) {
						dispatchEvent (type, pos, null);
					} 
				} else {
					
				}
			} else {
				if (_bMouseDown) {
					dispatchEvent ("touch_cancel", pos, null);
				} 
			}

			_bMouseDown = false;
			return false;
		}

		/// <summary>
		/// Finalizer that only logs reclamation.
		/// </summary>
		~JaltaBexScrollText() {
			JaltaBexConsole.writeLine("### JaltaBexScrollText has deinit...");
		}
	}
}
