/*
 * Turns touches on a pad sprite into four-way direction events. A touch that begins on the pad is
 * made pad-local and sorted by angle. Moves and the touch end are heard on the whole scene, so a
 * drag that leaves the pad keeps steering. Each change raises "joypad_state_change" with the state
 * as data, sending the old direction's release first, and turns an arrow sprite to match.
 */
using System;
namespace JaltaBex.Control
{
	public enum JaltaBexJoyPadState
	{
		None = 0,
		Left = 1,
		Right = 2,
		Up = 3,
		Down = 4,
		LeftRelease = Left+4,
		RightRelease = Right+4,
		UpRelease = Up+4,
		DownRelease=Down+4
	}
	public class JaltaBexJoyPad : JaltaBexContainer
	{
		private JaltaBexSprite joypad = null;
		private JaltaBexSprite arrow = null;
		/// <summary>
		/// None means no direction is held; scene moves are ignored until a press on the pad sets
		/// one.
		/// </summary>
		private JaltaBexJoyPadState lastEventType = JaltaBexJoyPadState.None;
		public JaltaBexJoyPad (String padTex,String arrowTex)
		{
			joypad = new JaltaBexSprite (padTex);
			addChild (joypad);
			joypad.addEventListener ("touch_began", this.onTouchHandler);
			arrow = new JaltaBexSprite (arrowTex);
			arrow.isVisible = false;
			addChild (arrow);
			JaltaBexGame.current.scene.addEventListener ("touch_ended", onTouch);
			JaltaBexGame.current.scene.addEventListener ("touch_move", onTouch);
		}

		private void parseTouchEvent (double gx, double gy)
		{
			// Screen y grows downward, so positive angles point down. Example: local (10, -20)
			// gives about -63 degrees, which is inside (-135, -45], so Up; -135 and 180 both reach
			// the Left branch.
			double atan = Math.Atan2 (gy, gx);
			double degrees = atan / Math.PI * 180;
			JaltaBexJoyPadState type;
			if (degrees > -45 && degrees <= 45) {
				//right
				type = JaltaBexJoyPadState.Right;
			} else if (degrees > 45 && degrees <= 135) {
				//down
				type = JaltaBexJoyPadState.Down;
			} else if (degrees > -135 && degrees <= -45) {
				//up
				type = JaltaBexJoyPadState.Up;
			} else {
				//left
				type = JaltaBexJoyPadState.Left;
			}

			// Only a change of quadrant raises events; moves inside one quadrant send nothing.
			if (type != lastEventType) {
				if (lastEventType != JaltaBexJoyPadState.None) {
					setArrowVisible (lastEventType, false);
                    // Adding 4 gives the release value, e.g. Right (2) becomes RightRelease (6).
                    JaltaBexJoyPadState _type = lastEventType + 4;
                    dispatchEvent ("joypad_state_change", _type, null);
				}
				dispatchEvent ("joypad_state_change", type, null);
				lastEventType = type;
				setArrowVisible (lastEventType, true);
			}
		}

		private void setArrowVisible (JaltaBexJoyPadState type, bool b)
		{
			// Rotation is in radians and follows the y-down angle: Down is +π/2 and Up is -π/2.
			arrow.isVisible = b;
			switch (type) {
			case JaltaBexJoyPadState.Right:
				arrow.rotation = 0;
				break;
			case JaltaBexJoyPadState.Left:
				arrow.rotation = (float)Math.PI;
				break;
			case JaltaBexJoyPadState.Up:
				arrow.rotation = -(float)Math.PI / 2;
				break;
			case JaltaBexJoyPadState.Down:
				arrow.rotation = (float)Math.PI / 2;
				break;
			}
		}

		public override void dispose ()
		{
			// The scene listeners are removed first, so later scene touches no longer reach
			// onTouch once the sprites are nulled.
			joypad.removeEventListener ("touch_began", this.onTouchHandler);
			JaltaBexGame.current.scene.removeEventListener ("touch_ended", onTouch);
			JaltaBexGame.current.scene.removeEventListener ("touch_move", onTouch);
			joypad.removeFromParent (true);
			joypad = null;
			arrow.removeFromParent (true);
			arrow = null;
			base.dispose ();
		}

		private void onTouchHandler (JaltaBexEvent e)
		{
			JaltaBexTouchEvent te = e as JaltaBexTouchEvent;
			if (te.type == "touch_began") {
				Microsoft.Xna.Framework.Vector2 pos = JaltaBexGame.getTouchPos ();
				Microsoft.Xna.Framework.Vector2 local = globalToLocal (pos);
				parseTouchEvent (local.X, local.Y);
			}
		}

		private void onTouch (JaltaBexEvent e)
		{
			switch (e.type) {
			case "touch_move":
				if (lastEventType != JaltaBexJoyPadState.None) {
					Microsoft.Xna.Framework.Vector2 pos = (e as JaltaBexTouchEvent).pos;
					Microsoft.Xna.Framework.Vector2 local = globalToLocal (pos);
					parseTouchEvent (local.X, local.Y);
				}
				break;
			case "touch_ended":
				JaltaBexConsole.writeLine ("lastEventType:"+lastEventType);
				if (lastEventType != JaltaBexJoyPadState.None) {
					setArrowVisible (lastEventType, false);
                    JaltaBexJoyPadState type = lastEventType + 4;
                    dispatchEvent("joypad_state_change", type, null);
					lastEventType = JaltaBexJoyPadState.None;
				}
				break;
			}
		}
	}
}
