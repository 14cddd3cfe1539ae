/*
 * Color picker for one slot of a color list. initLayer draws the panel and confirm button, then a
 * repeating timer adds one hex color button every 0.015 s until all COLOR_COUNT buttons exist.
 * Colors already in the list, other than the slot's own, get a spinning ring and cannot be picked;
 * the rest can be touched to set selectValue, which greenSelect marks. Confirm writes selectValue
 * back to uiSettings and closes the layer.
 */
using System;
using Microsoft.Xna.Framework;

namespace JaltaBex.PHGame
{
	public class UIColorSelect : JaltaBexUILayer
	{
		/// <summary>
		/// Next color to add, counting from 1; the timer callback advances it.
		/// </summary>
		private  int  index = 1;

		public  UISettings  uiSettings;

		public JaltaBexSprite greenSelect;

		public int selectValue = 1;

		public int selectIndex;

		private  uint  timeId;

		private int[] selected;
		public void initLayer(int selectIndex,int[] selected)
		{
			var spr = new JaltaBexSprite(PopHexagon.skin + "background");
			this.addChild(spr);

			this.selectIndex = selectIndex;
			this.selectValue = selected [selectIndex];
			this.selected = selected;

			// ==================================
			var confirmBtn = createButton ("confirmBtn", PopHexagon.skin + "btn_confirm", new Vector2 (0, 250), null);
			confirmBtn.setLocalizeText ("Confirm");
			confirmBtn.setTextColor (Color.White);
			confirmBtn.txt.alpha = PopHexagon.globalAlpha;

			position = JaltaBexGame.centerPos; 

			// ==================================
			JaltaBexAction r = JaltaBexAction.rotateBy (-(float)Math.PI, 1);
			// greenSelect has to exist before the timer starts, because createColorButton moves it
			// onto the slot's current color.
			greenSelect = new JaltaBexSprite ("color_select_2");
			this.addChild (greenSelect);
			greenSelect.setScale (0.42f);
			greenSelect.position = new Vector2 (-250, -250);
			greenSelect.runAction (JaltaBexAction.repeatForever (r));
			greenSelect.isVisible = false;
			// The callback removes this timer itself once index passes COLOR_COUNT.
			timeId = JaltaBexTime.setInterval (createButton, 0.015, -1);
		}


		void createButton()
		{
			if (index > HexColorManager.COLOR_COUNT)
			{
				JaltaBexTime.removeTime (timeId);
				// Zeroing timeId keeps dispose from removing the timer a second time.
				timeId = 0;

				return;
			}

			int i = index;
			int colorType = 0;
			if (System.Array.IndexOf (selected, i) >= 0)
			{
				colorType = 1;
			}

			// The slot's own value is also in selected, so this check overrides the type 1 set
			// just above.
			if (i == selectValue)
			{
				colorType = 2;
			} 

			// Five colors per row, in columns -2 to 2, 64 px apart; color 7 gives col -1 and row
			// 1, so the button goes at (-64, -166).
			int col = (i - 1) % 5 - 2;
			int row = (i - 1) / 5;
			Vector2 pos = new Vector2 (col * 64, -230 + row * 64);
			createColorButton ("hex_" + i, "hex_" + i, pos, colorType, 0.56f);

			index = index + 1;
		}

		public JaltaBexButton createColorButton(string name , string type, Vector2 pos, int select , float scale = 1)
		{
			var bg = new JaltaBexSprite(PopHexagon.skin + "mode_bg");
			this.addChild(bg);
			bg.position = pos;
			bg.rotation = (float)Math.PI/2;
			bg.setScale(scale*0.75f);

			var btn = new JaltaBexButton(type);
			this.addChild(btn);
			btn.setPosition(pos);
			btn.name = name;

			// Type 1 gets no touch listener, so a color taken by another slot can't be chosen.
			if (select == 1)
			{
				JaltaBexSprite selected = new JaltaBexSprite ("color_select_" + select);
				this.addChild (selected);
				selected.setScale (scale*0.75f);
				selected.setPosition (pos);

				JaltaBexAction r = JaltaBexAction.rotateBy (-(float)Math.PI, 1);
				selected.runAction (JaltaBexAction.repeatForever (r));

			} else
			{
				btn.addEventListener (JaltaBexEvent.EVENT_TOUCH_ENDED, onSelectColor);

				if (select == 2)
				{
					greenSelect.isVisible = true;
					greenSelect.position = pos;
				}
			}
			btn.setScale(scale);
			return btn;
		}


		public JaltaBexButton createButton(string name, string type, Vector2 pos, string bgImg , float scale = 1)
		{
			if (bgImg != null)
			{
				var bg = new JaltaBexSprite (PopHexagon.skin + bgImg);
				this.addChild (bg);
				bg.position = pos;
				bg.setScale (scale);
			}

			var btn = new JaltaBexButton(type + "_1", null, type + "_2");
			this.addChild(btn);
			btn.setPosition(pos);
			btn.name = name;
			 
			btn.addEventListener(JaltaBexEvent.EVENT_TOUCH_ENDED, onMouseClick);
			btn.setScale(scale);
			return btn;
		}

		public void onSelectColor(JaltaBexEvent e)
		{
			if (e.type == JaltaBexEvent.EVENT_TOUCH_ENDED)
			{
				JaltaBexNode node = e.target as JaltaBexNode;
				greenSelect.setPosition (node.position);
				greenSelect.isVisible = true;

				// Names are "hex_" plus the number, so dropping four characters leaves the number;
				// for example, "hex_12" gives 12.
				int val = int.Parse (node.name.Substring (4));
				selectValue = val;

				JaltaBexConsole.writeLine ("select color:" + val);
			}
		}


		public void onMouseClick(JaltaBexEvent e)
		{
			if (e.type == JaltaBexEvent.EVENT_TOUCH_ENDED)
			{  
				if (uiSettings != null)
				{
					uiSettings.setHexColor(selectIndex, selectValue);
				}
				uiSettings = null;
				PopHexagon.getInstance().showMask(1.0f, null);

				removeFromParent(true);
			}   
		}


		public override void dispose ()
		{
			if (timeId > 0)
			{
				JaltaBexTime.removeTime (timeId);
			}
			uiSettings = null;
			greenSelect = null;
			selected = null;
			base.dispose ();
		}

		~UIColorSelect ()
		{
			JaltaBexConsole.writeLine ("### UIColorSelect has deinit...");
		}

	}
}
