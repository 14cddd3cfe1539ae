/*
 * Progress bar with a draggable knob. A touch on the knob starts a slide, and scene-wide move
 * events then shift the knob horizontally, clamp it to the bar and turn its x into progress. The
 * scene listeners are added in the constructor and removed only in dispose.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
	public class JaltaBexSliderBar:JaltaBexProgressBar
	{
		private JaltaBexSprite slider =null;
		private float sliderPosX = 0;
		private Boolean bStartSlide = false;
		Vector2 curPos = new Vector2();
		public JaltaBexSliderBar (string bg,string fg,string slider):base(bg,fg,1f)
		{
			// A missing slider texture falls back to a plain gray sprite.
			Texture2D sliderTex = JaltaBexGame.getResource (slider);
			if (sliderTex != null) {
				this.slider = new JaltaBexSprite (slider);
			} else {
				this.slider = new JaltaBexSprite (Color.Gray);
			}

			addChild (this.slider);

			this.slider.isTouchEnabled = true;
			this.slider.addEventListener ("touch_began",onTouch);

			// Listening on the scene keeps the slide going when the finger leaves the knob.
			JaltaBexGame.current.scene.addEventListener ("touch_move",onMoveEvent);
			JaltaBexGame.current.scene.addEventListener ("touch_ended",onMoveEvent);
		}

		private void onTouch(JaltaBexEvent evt) {
			JaltaBexTouchEvent e = evt as JaltaBexTouchEvent;
			if (e.type == "touch_began") {
				Vector2 p = JaltaBexGame.getTouchPos ();
				this.curPos = globalToLocal (p);
				// Remembers the touch's local x so that later moves can be applied as deltas.
				sliderPosX = this.curPos.X;
				bStartSlide = true;
			}
		}

		private void onMoveEvent(JaltaBexEvent e) {
			if (e.type == "touch_move") {
				Vector2 p = (e as JaltaBexTouchEvent).pos;
				if (bStartSlide) {
					float offsetX = p.X - sliderPosX;

					curPos = this.globalToLocal (p);
					// Delta in local x since the last event; this replaces the value computed from
					// the raw position above.
					offsetX = this.curPos.X - sliderPosX;
					sliderPosX = this.curPos.X;

					slider.x += offsetX;

					// Clamps the knob to the bar, e.g. barWidth 200 allows -100 to 100, and knob x
					// 50 gives progress (50 + 100) / 200 = 0.75.
					float halfWidth = barWidth / 2;
					if (this.slider.x < -halfWidth) {
						this.slider.x = -halfWidth;
					} else if (this.slider.x > halfWidth) {
						this.slider.x = halfWidth;
					}

					float progress = (slider.x + halfWidth) / barWidth;

					this.setProgress (progress);

					this.dispatchEvent ("slider_progress_change",this.progress,null);

				}
			} else if (e.type == "touch_ended"){
				bStartSlide = false;
			}
		}

		/// <summary>
		/// Sets percent, then places the knob from this.progress, mapping 0 to the left end and 1
		/// to the right end.
		/// </summary>
		public void setSliderPercent(float percent) {

			this.percent = percent;
			this.slider.x = barWidth * this.progress - barWidth/2;

		}

		public override void dispose() {
			slider.removeEventListener ("touch_began",onTouch);

			JaltaBexGame.current.scene.removeEventListener ("touch_move",onMoveEvent);
			JaltaBexGame.current.scene.removeEventListener ("touch_ended",onMoveEvent);

			slider = null;
			base.dispose ();
		}

		~JaltaBexSliderBar() {
			Console.WriteLine ("### JaltaBexSliderBar has deinit...");
		}
	}

}
