/*
 * Draws a live performance readout at the bottom right of the game area as right-aligned text over
 * a half-transparent black strip. Each update counts one frame. Once at least half a second has
 * passed since the last refresh, it rewrites the text with the frame rate, node count and memory
 * in megabytes, widens the strip to fit the text, and restarts the count.
 */
using Microsoft.Xna.Framework;

namespace JaltaBex
{
	public class JaltaBexFPSText : JaltaBexContainer
	{
		JaltaBexSprite bg;
		JaltaBexText txt;
		/// <summary>
		/// Seconds between refreshes; the shown rate is the average over this window.
		/// </summary>
		const double caculatTimeInterval = 0.5;

		int frameCount = 0;
		/// <summary>
		/// Starts at zero, so the first refresh waits until total game time reaches half a second.
		/// </summary>
		double timeRecord = 0;
		public double currentFrameRate = 0;
		public JaltaBexFPSText ()
		{
			isTouchEnabled = false;
			bg = new JaltaBexSprite(Microsoft.Xna.Framework.Color.Black);
			bg.alpha = 0.5f;
			// Anchored at its right edge, so the strip extends left from x like the right-aligned
			// text.
			bg.anchorX = 1;
			bg.height = 12;
			addChild (bg);
			txt = new JaltaBexText ("FPS:30");
			txt.align = JaltaBexTextAlign.RIGHT;
			txt.fontSize = 12;
			addChild (txt);
			setFontSize (12);
		}

		public void setFontSize(float fontSize){
			txt.fontSize = fontSize;
			txt.x = JaltaBexGame.gameWidth;
			txt.y = JaltaBexGame.gameHeight - fontSize / 2;
			bg.width = txt.width + 2;
			bg.x = txt.x;
			bg.height = fontSize + 2;
			bg.y = txt.y;
		}

		public override void updateAction (GameTime gameTime)
		{
			double current = gameTime.TotalGameTime.TotalSeconds;
			double interval = current - timeRecord;
			frameCount++;
			if (interval >= caculatTimeInterval) {
				int nodeCount = JaltaBexGame.current.getNodeCount ();
				// Bytes to megabytes, shown with one decimal and an "m" suffix.
				double totalMemory = JaltaBexGame.current.getTotalMemory ()/1024.0/1024;
				string memStr = JaltaBexUtils.toFloatStr (totalMemory, 1) + "m";
				// Example: 31 frames over 0.52 s gives about 59.6 fps.
				double framerate = frameCount / interval;
				string fr = JaltaBexUtils.toFloatStr (framerate, 1);
				txt.setText ("FPS:" + fr + " Nodes:" + nodeCount+" Mem:"+memStr);

				bg.width = txt.width + 2;
				frameCount = 0;
				timeRecord = current;
				currentFrameRate = framerate;
			}

			base.updateAction (gameTime);
		}
	}
}
