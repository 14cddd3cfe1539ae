/*
 * Shows a row of five brick color buttons. Touching one applies that color through setSelectColor,
 * closes the layer and clears the UIItemLayer.isItemUsing lock.
 */
using System;
using Microsoft.Xna.Framework;

namespace JaltaBex.PHGame
{
	public class UIBrickTypeSelect : JaltaBexUILayer
	{
		public  Array reward = new int[]{5,10,15,20,30,50,75};

		public void initLayer()
		{ 
			var spr = new JaltaBexSprite(PopHexagon.skin + "brick_select_bg");
			this.addChild(spr);
 
			for (int i = 1; i <= 5; i++)
			{
				// For i = 1 to 5 this gives x = -184, -92, 0, 92 and 184.
				float posX = (i - 3)*92;
				createModeButton(posX, 0, i); 
			}

			setScale(0.5f);
		}

		public void createModeButton(float posX, float posY, int color)
		{
			var btn = new JaltaBexButton(BrickMode.key + PopHexagon.getInstance().selectedColors[color - 1]);
			this.addChild(btn);
			 
			btn.x = posX;
			btn.y = posY;
			btn.rotation = (float)Math.PI/2;
			btn.setScale(0.925f);

			// The color number is stored as the name so that onMouseClick can parse it back.
			btn.name = color +"";
			btn.addEventListener(JaltaBexEvent.EVENT_TOUCH_ENDED, onMouseClick);
		} 

		public void onMouseClick(JaltaBexEvent e)
		{
			var type = e.type;
			if (type == JaltaBexEvent.EVENT_TOUCH_ENDED)
			{ 
				int val = int.Parse(e.target.name);
				PopHexagon.getInstance().setSelectColor(val);
			 
				removeFromParent(true);
				UIItemLayer.isItemUsing = false;
			}
		}


		~UIBrickTypeSelect ()
		{ 
			reward = null;
			JaltaBexConsole.writeLine ("### UIBrickTypeSelect has deinit...");
		}

	}
}
