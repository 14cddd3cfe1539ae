/*
 * Shows three item buttons (refresh, pencil, hammer), each with a count label and a red badge that
 * appear only when its stored count is above zero. Touching a button spends one item through
 * PopHexagon and sets the static isItemUsing lock. That lock blocks further items until something
 * clears it, such as the brick type selector. update rereads the counts and can pulse one button.
 */
using Microsoft.Xna.Framework;

namespace JaltaBex.PHGame
{
	public class UIItemLayer : JaltaBexUILayer
	{
		public static bool  isItemUsing;

		public  string[]  productArr = new string[]{
			Key.REFRESH, Key.PENCEIL, Key.HAMMER
		};

		
		public void  initLayer()
		{ 
			isItemUsing = false;

			var data = JaltaBexGameData.current;
			for (var i = 0; i < productArr.Length; i++)
			{
				var pd = productArr [i];
				if(data.getGameData (pd)==null)
				{
					// Items that have never been stored start with one each.
					data.setGameData(pd, 1,false);
				}

				// For i = 0, 1 and 2 this gives x = -60, 0 and 60.
				createProductList (pd, (i - 1) * 60);
			} 
		} 

		public void update(string name = null)
		{
			for (var i = 0; i < productArr.Length; i++)
			{
				var p = productArr [i];
				var txtName = p + "Count";

				// Labels and badges are looked up by these names, which createProductList assigns.
				var redName = "red" + p;

				var model = getChildByName (txtName) as JaltaBexText;
				var modelRed = getChildByName (redName);

				var mCount = PopHexagon.getInstance ().getGameDataByKey (p);

				// 道具进去之后刷新
				if (name == p)
				{
					var node = getItemByKey (name);
					if (!node.hasActions ())
					{
						var scale = node.scaleX;
						var a1 = JaltaBexAction.scale (scale * 1.2f, 0.075);
						var a2 = JaltaBexAction.scale (scale, 0.1);
						var seq = JaltaBexAction.sequence (a1, a2);

						node.runAction (seq);
					}
				}

				if (mCount > 0)
				{
					model.text = mCount + "";
					modelRed.isVisible = true;
				} else
				{
					model.text = "";
					modelRed.isVisible = false;
				}
			}
		}

		public JaltaBexNode getItemByKey(string key)
		{
			return getChildByName (key);
		}

		public void createProductList(string product, float posX)
		{ 

			int count = PopHexagon.getInstance().getGameDataByKey(product);

			var btn = new JaltaBexButton(product);
			this.addChild(btn);
			btn.y = 0;
			btn.x = posX;
			btn.name = product;
			btn.setScale(0.3f);


			var txtName = product + "Count";
			var redName = "red" + product;

			btn.addEventListener(JaltaBexEvent.EVENT_TOUCH_ENDED, onMouseClick);
			var name = "";
			if (count > 0)
			{
				name = count + "";
			}
			var red = new JaltaBexSprite("red_notice");
			this.addChild(red);
			red.setScale(0.5f);
			red.name = redName;
			red.isTouchEnabled = false;
			if (count <= 0)
			{
				red.isVisible = false;
			}

			var lbl = new JaltaBexText(name);
			this.addChild(lbl);
			lbl.name = txtName;
			lbl.fontColor = Microsoft.Xna.Framework.Color.White;
			lbl.y = -20;
			lbl.fontSize = 12;
			lbl.x = posX + 20;

			// The badge is placed at the count label's position, (posX + 20, -20).
			red.position = lbl.position;
		}


		public void  onMouseClick(JaltaBexEvent e)
		{
			if (e.type == JaltaBexEvent.EVENT_TOUCH_ENDED)
			{
				if (PopHexagon.getInstance().isGameOver || PopHexagon.getInstance ().isGamePause)
				{
					return;
				}

				if (isItemUsing)
				{
					return;
				}


				string name = e.target.name;
				int itemCount = PopHexagon.getInstance().getGameDataByKey(name);
				var info = PopHexagon.getInstance().getDefaultBrickInfo();
				// An item is used only when at least one is left and a default brick exists.
				if (itemCount > 0 && info != null)
				{
					isItemUsing = true;
					PopHexagon.getInstance().changeGameDataDict(name, -1);
					PopHexagon.getInstance().useItem(name);
					update(null);
				}
			}
		}

		public void hideLayer()
		{ 
		} 

		public void showLayer()
		{
			update(null);
		}

		~UIItemLayer ()
		{
			JaltaBexConsole.writeLine ("### UIItemLayer has deinit...");
		}
	}
}
