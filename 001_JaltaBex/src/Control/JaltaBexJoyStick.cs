/*
 * Implements a virtual analog stick: a stick sprite drawn over a holder sprite. A touch that
 * begins on the stick records the grab point in local coordinates. Scene-wide moves then place the
 * stick at the offset from that point, pulled back onto the holder's radius when it is farther
 * out. After every scene move or end event the velocities and angle are recomputed from the
 * stick's position, and the end of a touch recenters it. activate and deactivate add and remove
 * the three listeners, and changeSkin rebuilds both sprites in between.
 */
using System;
using JaltaBex.Embed;
using Microsoft.Xna.Framework;
namespace JaltaBex.Control
{
	public enum JaltaBexJoyStickState
	{
		None = 0,
		Left = 1,
		Right = 2,
		Up = 3,
		Down = 4
	}
	public class JaltaBexJoyStick : JaltaBexContainer
	{
		/// <summary>
		/// Sum of the holder's and stick's half sizes, e.g. widths 200 and 60 give 130.
		/// </summary>
		private float _minOffsetX;
		//X方向最小偏移
		private float _minOffsetY;
		//Y方向最小偏移
		private const string errorMessage = "YouaretryingtoinitializeaJoyPadwiththedefault skin, but you have removed the the lines of code that Embed this skin. Please uncomment the Embed Code.";
		private float stickRadius;
		//操纵杆的半径
		private float holderRadius;
		//底座的半径
		private float maximumVelocityX;
		//最大允许偏移X
		private float maximumVelocityY;
		//最大允许偏移Y
		private float _velocityX = 0;
		//当前操纵杆X方向速度值，左负右正
		private float _velocityY = 0;
		//当前操纵杆Y方向速度值，上负下正
		private float _degree = 0;
		//操纵杆角度
		private bool _touched = false;
		//操作杆是否处于触摸状态
		private bool isTouchSticker = false;
		//是否点击了操作杆
		private Vector2 pivotPoint;
		//按下区域坐标
		private JaltaBexSprite holder;
		private JaltaBexSprite stick;
		//底座 操作杆

		public float velocityY {
			get {
				return _velocityY;
			}
		}
		///<summary>手柄可以落在区域内的区域的Y值大小 <summary>
		public float minOffsetY {
			get {
				return _minOffsetY;
			}
		}

		public JaltaBexJoyStickState drection {
			get {
				JaltaBexJoyStickState dir = JaltaBexJoyStickState.None;
				// The ranges are half-open, so exactly 45 reads Down and -45 reads Right. At rest
				// the degree is 0, so Right is returned; this getter never returns None.
				if (_degree >= -45 && _degree < 45) {
					dir = JaltaBexJoyStickState.Right;
					//向右
				} else if (_degree >= 45 && _degree < 135) {
					dir = JaltaBexJoyStickState.Down;
					//向下
				} else if (_degree >= -135 && _degree < -45) {
					dir = JaltaBexJoyStickState.Up;
					
					//向上
				} else {
					//向左
					dir = JaltaBexJoyStickState.Left;
				}
				return dir;
			}
		}

		public float degree {
			get {
				return _degree;
			}
		}

		///<summary>摇杆是否点击 <summary>
		public bool touched {
			get {
				// Reading clears _touched when both velocities are 0, so a stick resting at the
				// center reads as untouched even during a grab.
				if (velocityX == 0 && velocityY == 0)
					_touched = false;
				//在手柄死区停留也算非触摸
				return _touched;
			}
		}

		///<summary>手柄可以落在区域内的区域的X值大小 <summary>
		public float minOffsetX {
			get {
				return _minOffsetX;
			}
		}
		///<summary>
		///velocityX属性
		///</summary>
		public float velocityX {
			get {
				return _velocityX;
			}
		}

		public void activate ()
		{
			JaltaBexGame.current.scene.addEventListener ("touch_ended", this.onJoystickTouch); 
			JaltaBexGame.current.scene.addEventListener ("touch_move", this.onJoystickTouch); 
			stick.addEventListener ("touch_began", this.onTouchStick);
			
		} //deactivate the joystick
		
		public void deactivate ()
		{
			stick.removeEventListener ("touch_began", this.onTouchStick);
			JaltaBexGame.current.scene.removeEventListener ("touch_ended", this.onJoystickTouch); 
			JaltaBexGame.current.scene.removeEventListener ("touch_move", this.onJoystickTouch); 
			resetStick ();
		}

		public JaltaBexJoyStick (String holder,String sticker):base()
		{
			initTextures (holder, sticker);
		}

		private void initTextures (string holderTexture, string stickTexture)
		{
			holder = new JaltaBexSprite (holderTexture);
			stick = new JaltaBexSprite (stickTexture);
			resetStick ();
			stickRadius = stick.pivotX;
			holderRadius = holder.pivotX;
			addChild (holder);
			addChild (stick);
			// Velocity divides the stick offset by these half sizes: on a holder 200 wide, a
			// stick.x of 50 gives a velocityX of 0.5.
			maximumVelocityX = holder.width / 2.0f;
			maximumVelocityY = holder.height / 2.0f;
			_minOffsetX = holder.width / 2.0f + stick.width / 2.0f;
			_minOffsetY = holder.height / 2.0f + stick.height / 2.0f;
			pivotPoint = new Vector2 (pivotX, pivotY); //set the center pivot point
			activate ();
		}

		/// <summary>
		/// Takes off the old sprites and their listeners, then makes new sprites and calls activate
		/// again.
		/// </summary>
		public void changeSkin (string holderTexture, string stickTexture)
		{
			deactivate ();
			holder.removeFromParent (true);
			stick.removeFromParent (true);
			initTextures (holderTexture, stickTexture);
		}

		private void onTouchStick (JaltaBexEvent e)
		{
			JaltaBexTouchEvent te = (e) as JaltaBexTouchEvent;
			if (te.type == "touch_began") {
				Vector2 pos = te.pos;
				isTouchSticker = true;
				// The grab point replaces the container-pivot start value and becomes the origin
				// for moveJoystick's offsets. The stick therefore moves relative to where the
				// finger landed, not relative to the holder's center.
				pivotPoint = globalToLocal (pos);
			}
		}

		private void onJoystickTouch (JaltaBexEvent e)
		{
			switch (e.type) {
			case "touch_move":
				// Moves count only after a touch began on the stick; other scene moves leave it
				// where it is.
				if (isTouchSticker) {
					_touched = true;
					Vector2 mpt = (e as JaltaBexTouchEvent).pos;
					moveJoystick (globalToLocal (mpt));
				}
				break;
			case "touch_ended":
				resetStick ();
				break;
			}
			//set the different properties of the joystick
			_velocityX = stick.x / maximumVelocityX;
			_velocityY = stick.y / maximumVelocityY;
			float xVelocity = stick.x;
			//获取偏移量
			float yVelocity = stick.y;
			// The angle comes from the stick position; at the center it is set to 0 because there
			// is no direction.
			if (xVelocity != 0 || yVelocity != 0)
				_degree = (float)(Math.Atan2 (yVelocity, xVelocity) / Math.PI * 180);
			else
				_degree = 0;
		}

		//reset Stick's position and state
		private void resetStick ()
		{
			_touched = false;
			stick.x = 0;
			stick.y = 0;
			_velocityX = _velocityY = 0;
			isTouchSticker = false;
		}

		//当用户手指移动时，手柄跟随手指移动
		private void moveJoystick (Vector2 touch)
		{
			float xOffset = touch.X - pivotPoint.X;
			//计算当前触摸点与区域中央的X偏移量
			float yOffset = touch.Y - pivotPoint.Y;
			//计算当前触摸点与区域中央的Y偏移量
			stick.x = xOffset;
			stick.y = yOffset;
			float distance = (float)Math.Sqrt (xOffset * xOffset + yOffset * yOffset); //勾股定理求出当前点距离区域中央的距离
			// Clamp example: with radius 100 and offset (300, 400), the distance is 500. The extra
			// 400 is removed along the same direction, leaving the stick at (60, 80), exactly 100
			// away.
			if (distance > holderRadius) {
				float temp = distance - holderRadius; //大于外圈半径的部分
				stick.x -= xOffset / distance * temp; //根据外圈半径进行重设
				stick.y -= yOffset / distance * temp;
			}
		}

		public override void dispose ()
		{
			deactivate ();
			holder = null;
			stick = null;
			base.dispose ();
		}

		~JaltaBexJoyStick ()
		{
			Console.WriteLine ("###JaltaBexJoyStick has deinit...");
		}
	}
}
