/*
 * Turns a background sprite into a touchable button inside a container, with an optional icon
 * sprite and an optional text child that are resized along with it. Control comes in through
 * updateTouchEvent. A touch that begins on the background shows the down texture and records the
 * pressed state in _touchState. A later event while pressed restores the up texture and dispatches
 * TouchEnded or TouchCancel, depending on where it lands. The same _touchState decides whether
 * setTextureUp or setTextureDown changes the visible texture at once. width, height and scale9Grid
 * read and write the background sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace JaltaBex{
	public class JaltaBexButton : JaltaBexContainer
	{
		private Texture2D _upTexture;
		private Texture2D _downTexture;
		private JaltaBexSprite _button;
		private JaltaBexSprite _icon;
		private JaltaBexText _text;

		/// <summary>
		/// Starts as released. updateTouchEvent writes only TouchBegan or TouchEnded here.
		/// </summary>
		private string _touchState = JaltaBexTouchEvent.TouchEnded;
		/// <summary>
		/// Zero or negative turns off the icon and text shift in updatePressStatus.
		/// </summary>
		private float pressOffset = 0f;

		/// <summary>
		/// With no down texture the background keeps its up texture while pressed, and a release
		/// inside plays a short scale pulse instead.
		/// </summary>
		public JaltaBexButton(Texture2D upTexture,Texture2D downTexture = null)
		{
			_upTexture = upTexture;
			_button = new JaltaBexSprite(_upTexture);
			addChild(_button);

			_downTexture = downTexture;
			isTouchEnabled = true;
		}
		/// <summary>
		/// The background is created before setIcon runs, because setIcon sizes the icon from
		/// _button.height.
		/// </summary>
		public JaltaBexButton(string upTextureName,string icon = null,string downTextureName = null)
		{
			_upTexture = JaltaBexGame.getResource(upTextureName);
			_button = new JaltaBexSprite(_upTexture);
			addChild(_button);

			if(icon != null)
			{
				setIcon(icon);
			}
			if(downTextureName != null)
			{
				_downTexture = JaltaBexGame.getResource(downTextureName);
			}

			isTouchEnabled = true;
		}
		/// <summary>
		/// Icon and text were sized from the old button height, so both are scaled with it and keep
		/// their colour and offset.
		/// </summary>
		public void setButtonSize(Vector2 size)
		{
			float oldHeight = _button.height;
			_button.size = size;
			if(_icon != null){
				// Both children follow the height ratio: going from 80 to 100 tall multiplies the
				// icon size and the font size by 1.25.
				_icon.size = _icon.size * (_button.height / oldHeight);
			}
			if(_text != null)
			{
				_text.setFontSize(_text.fontSize * _button.height / oldHeight);
			}
		}
		public void flipHorizontally()
		{
			// Negating rather than setting scaleX mirrors each part in place, so a second call
			// restores the original.
			_button.scaleX = -_button.scaleX;
			if(_icon != null)
			{
				_icon.scaleX = -_icon.scaleX;
			}
			if(_text != null)
			{
				_text.scaleX = -_text.scaleX;
			}
		}
		/// <summary>
		/// Only touch handling changes here; colour and texture stay as they are.
		/// </summary>
		public void setEnabled(bool b)
		{
			isTouchEnabled = b;
		}

		public Rectangle scale9Grid
		{
			get{
				return _button.scale9Grid;
			}
			set{
				_button.scale9Grid = value;
			}
		}

		public override float width {
			get {
				return _button.width;
			}
			set {
				_button.width = value;
			}
		}
		public override float height {
			get {
				return _button.height;
			}
			set {
				_button.height = value;
			}
		}

		public JaltaBexText txt
		{
			get{
				return _text;
			}
		}
		public JaltaBexSprite icon
		{
			get{
				return _icon;
			}
		}

		public void setColor(Color color,float factor)
		{
			// The colour gets factor as its alpha, and the same factor is stored as colorFactor on
			// the button and the icon.
			Color newColor = new Color(color,factor);
			this.color = newColor;
			colorFactor = factor;
			if(_icon != null)
			{
				_icon.color = newColor;
				_icon.colorFactor = factor;
			}

		}
		public void setTextColor(Color color)
		{
			if(_text != null)
			{
				_text.fontColor = color;
			}
		}
		public void setTextSize(int size){
			if (this.txt != null) {
				this.txt.fontSize = size;
			}
		}

		public void setWidth(float w)
		{
			// The scale is uniform, so height changes too: with size.X 200 and w 100 the scale is
			// 0.5.
			float s = w / this.size.X;
			setScale(s);
		}
		public void setHeight(float h)
		{
			float s = h/this.size.Y;
			setScale(s);
		}

		public void setPressOffsetY(float v)
		{
			pressOffset = v;
			// Applies the released position at once; with v 10 the icon and text move to y -5.
			updatePressStatus (JaltaBexTouchEvent.TouchEnded);
		}
		public void updatePressStatus(string state)
		{
			_touchState = state;
			// Half the offset goes each way, so the full travel equals pressOffset: 10 gives y 5
			// pressed and -5 released.
			if (pressOffset > 0) {
				var off = pressOffset / 2f;
				if(state == JaltaBexTouchEvent.TouchBegan)
				{
					if (icon != null) {
						icon.y = off;
					}
					if (this.txt != null) {
						this.txt.y = off;
					}
				}else{
					if (icon != null) {
						icon.y = -off;
					}
					if (this.txt != null) {
						this.txt.y = -off;
					}
				}
			}
		}

		private void removeIcon()
		{
			if(_icon != null)
			{
				// Clearing the field lets setIcon build a fresh sprite.
				_icon.removeFromParent(true);
				_icon = null;
			}
		}
		private void removeText()
		{
			if(_text != null)
			{
				_text.removeFromParent(true);
				_text = null;
			}
		}

		public void setText(string text)
		{
			if(_text == null)
			{
				_text = new JaltaBexText();
				// The font comes from the up texture's pixel height, not the current button size:
				// a texture 64 tall gives 32. Later calls keep the existing text object and change
				// only its string.
				var upHeight = this._upTexture.Height;
				_text.setFontSize( upHeight / 2f );
				this.addChild(_text);
				_text.isTouchEnabled = false;
			}
			_text.setText(text);


		}
		public void setIcon(string name)
		{
			removeIcon();
			_icon = new JaltaBexSprite (name);
			_icon.isTouchEnabled = false;
			_icon.name = name;
			addChild(_icon);

			// Keeps the icon's own aspect ratio at 75% of the background height: background 80
			// tall and icon 40 by 20 gives aspect 2, height 60, width 120.
			var _iconWH = _icon.width / _icon.height;
			var _height = _button.height * 0.75f;

			_icon.size = new Vector2 (_iconWH * _height, _height);
		}

		public void setIconColor(Color color,float factor)
		{
			if(_icon != null)
			{
				_icon.color = color;
				_icon.colorFactor = factor;
			}
		}
		public void setTextureUp(string name)
		{
			_upTexture = JaltaBexGame.getResource(name);
			// While pressed, only the field changes; the new texture appears on the next release
			// in updateTouchEvent.
			if (this._touchState == JaltaBexTouchEvent.TouchEnded) {
				_button.texture = _upTexture;
			}
		}
		public void setTextureDown(string name)
		{
			_downTexture = JaltaBexGame.getResource(name);
			if(_touchState == JaltaBexTouchEvent.TouchBegan)
			{
				_button.texture = _downTexture;
			}
		}

		public override bool updateTouchEvent(string type, Vector2 pos)
		{
			// Touches are not tracked while disabled or hidden, so _touchState stays as it was.
			if (!isTouchEnabled || !isVisible) {
				return false;
			}
			// Only the background sprite is hit-tested.
			bool touchInner = this._button.checkOnTouch(pos);
			if (type == JaltaBexTouchEvent.TouchBegan) {
				if (touchInner == true) {
					if(_downTexture != null)
					{
						this._button.texture = this._downTexture;
					}
					updatePressStatus (type);
					dispatchEvent(JaltaBexTouchEvent.TouchBegan,pos);
					// Returns true only here, when a press starts inside.
					return touchInner;
				}
			} else {
				// Every type other than TouchBegan ends a press, moves included, and only a
				// pressed button reacts.
				if (_touchState == JaltaBexTouchEvent.TouchBegan) {
					if(_upTexture != null)
					{
						this._button.texture = this._upTexture;
					}
					updatePressStatus (JaltaBexTouchEvent.TouchEnded);

					if (touchInner == true) {
						dispatchEvent (JaltaBexTouchEvent.TouchEnded,pos);
						JaltaBexAudioManager.getInstance().playTouchSound();
						if(this._downTexture == null)
						{
							// The hasActions check stops pulses from stacking. The pulse grows to
							// 1.125 times scale.X over 0.075, then shrinks back.
							if(hasActions() == false){
								var a1 =  JaltaBexAction.scale (scale.X * 1.125f, 0.075f);
								var a2 =  JaltaBexAction.scale (scale.X, 0.075f);
								var tt =  JaltaBexAction.sequence (a1, a2);
								this.runAction (tt);
							}
						}
					} else {
						dispatchEvent(JaltaBexTouchEvent.TouchCancel,pos);
					}

				}
			}
			return false;
		}

		public void setLocalizeText(string text)
		{
			// The text is treated as a key and looked up before display.
			var localText = JaltaBexLocalizedString.getString(text);
			setText(localText);
		}

		public override void dispose ()
		{
			// Children are removed before the textures are dropped and the base dispose runs.
			removeText ();
			removeIcon ();
			this._upTexture = null;
			this._downTexture = null;
			base.dispose ();
		}

		~JaltaBexButton(){
		}

	}
}
