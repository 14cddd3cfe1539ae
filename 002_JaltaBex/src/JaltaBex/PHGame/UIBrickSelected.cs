/*
 * Keeps the brick currently picked on the board. setColor uses its 1-based color to index
 * PopHexagon's selectedColors, prefixes BrickMode.key to form the texture name, and sets the info
 * type to match.
 */
namespace JaltaBex.PHGame
{
	public class UIBrickSelected : JaltaBexSprite
	{
		public JaltaBexMatchObjectInfo info;
		public JaltaBexSprite brick;
		public string itemType = "";
		public UIBrickSelected (string name) : base (name)
		{ 

		}


		public void setColor(int color)
		{
			string str = BrickMode.key + PopHexagon.getInstance().selectedColors[color-1];
			if (brick != null)
			{
				brick.texture = JaltaBexGame.getResource(str);
			}
			if (info != null)
			{
				info.type = color;
			}
		}

		public void setBrickInfo(JaltaBexMatchObjectInfo info)
		{
			this.info = info;

			// brick stays null when info.data is not a JaltaBexSprite.
			brick = info.data as JaltaBexSprite;
		}

		public void removeBrickInfo()
		{
			info = null;
			brick = null;
		}

		public override void dispose ()
		{
			removeBrickInfo();
			base.dispose ();
		}

		~UIBrickSelected ()
		{
			JaltaBexConsole.writeLine ("### UIBrickSelected has deinit...");
		}

	}
}
