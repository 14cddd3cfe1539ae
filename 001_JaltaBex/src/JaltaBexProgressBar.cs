/*
 * Progress bar built from a background sprite and a foreground sprite: the foreground slides right
 * by progress times the background width. Progress is kept within 0..1, and percent reads and
 * writes the same value scaled by 100. An optional caption is created on the first setProgressText
 * call and placed above the bar.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
/// <summary>
/// 진행바 클래스
/// 
/// @date 2016-11-07
/// </summary>
namespace JaltaBex
{
	public class JaltaBexProgressBar : JaltaBexContainer
	{
		public float barWidth;
        public float barHeight = 0;

		private float _progress = 0;
		public JaltaBexSprite fgNode = null;
		public JaltaBexText text = null;

		public JaltaBexProgressBar(string barBg, string barFg, float progress = 1)
		{
			// The background is added first so the foreground draws on top, and its texture size
			// defines the bar's length and height.
			JaltaBexSprite bgNode = new JaltaBexSprite(barBg);
			addChild(bgNode);

			barWidth = bgNode.texture.Width;
			barHeight = bgNode.texture.Height;

			fgNode = new JaltaBexSprite(barFg);
			addChild(fgNode);
			// Must come after fgNode is created, because setProgress moves fgNode.
			setProgress(progress);

            setOriginalSize(bgNode.size);
		}

		public void setProgress(float progress)
		{
			_progress = progress;

			if (_progress < 0)
			{
				_progress = 0;
			}
			else if (_progress > 1)
			{
				_progress = 1;
			}

			// Example: barWidth 200 and progress 0.25 put the foreground at x = 50.
			fgNode.x = _progress * barWidth;
		}

		public void setProgressText(string tex)
		{
			// The text node is created once, 6 px above the bar's top edge measured from its
			// centre line, with a default font size of 12.
			if (text == null)
			{
				text = new JaltaBexText(tex);
				addChild(text);
                text.setPosition(0, -barHeight/2f - 6f);
				text.fontSize = 12;
			}

			text.text = tex;
		}

		/// <summary>
		/// Size and color setters do nothing until setProgressText has created the caption.
		/// </summary>
		public void setProgressTextSize(float size)
		{
			if (text != null)
			{
				text.fontSize = size;
			}
		}

		public void setProgressTextColor(Color color)
		{
			if (text != null)
			{
				text.fontColor = color;
			}
		}

		public float progress
		{
			get { return _progress;}
			set { setProgress(value);}
		}

		public float percent
		{
			get { return _progress * 100f; }
			set { setProgress(value / 100f); }
		}

        public override void dispose()
        {
            text = null;
            fgNode = null;
            base.dispose();
        }

        ~JaltaBexProgressBar()
        {
            JaltaBexConsole.writeLine("### JaltaBexProgressBar has deinit...");
        }
    }
}
