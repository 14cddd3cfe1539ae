/*
 * Builds a row of tab buttons from JaltaBexTabInfo entries, each showing an icon or localized
 * text, and keeps one tab selected. The selected button gets the down texture and selected text
 * colour and is disabled; selecting another restores the previous one. A button's touch_ended
 * selects its tab, and a changed selection dispatches tab_index_change with the index. btnArr and
 * infoArr stay index-aligned.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

//多选项卡组件，用于一堆标签，每个选项都可以有文本与图标
namespace JaltaBex {

	public struct JaltaBexTabInfo{

		public string icon;
		public string text;
		public Color textSelected;
		public Color textUnSelect;

		public JaltaBexTabInfo(string icon)
		{
			this.icon = icon;
			this.text = null;
			this.textSelected = Color.White;
			this.textUnSelect = Color.White;
		}

		public JaltaBexTabInfo(string text, Color selected, Color unSelect)
		{
			this.icon = null;
			this.text = text;
			this.textSelected = selected;
			this.textUnSelect = unSelect;
		}
	}

	public class JaltaBexTabGroup : JaltaBexContainer
	{
		private string _textureUp;
		private string _textureDown;
		private List<JaltaBexButton> btnArr = new List<JaltaBexButton>();

		public int curTabIndex = -1;
		private float offsetX = 0f;
		private float textureWidth = 0f;

		private JaltaBexTabGroupAlign _align = JaltaBexTabGroupAlign.Center;

		private List<JaltaBexTabInfo> infoArr = new List<JaltaBexTabInfo>();

		public JaltaBexTabGroup (string textureUp, string textureSelect, JaltaBexTabInfo[] keyArr, float spaceX = 2):base() {
			offsetX = spaceX;
			_textureUp = textureUp;
			_textureDown = textureSelect;
			Texture2D texture = JaltaBexGame.getResource (textureUp);
			if (texture != null) {
				this.textureWidth = texture.Width;
				// Button width and group height come from the up texture; if it fails to load,
				// width stays 0 and every button gets the same x.
				this.originalSize.Y = texture.Height;
			}
			addKeys (keyArr);
			// keyArr needs at least one entry, since tab 0 is selected right away.
			setTabIndex (0);
			updateButtonsAlign ();
		}

		public JaltaBexTabGroupAlign align {
			get { 
				return _align;
			}
			set {
				_align = value;
				updateButtonsAlign ();
			}
		}

		private void updateButtonsAlign ()
		{
			// Example: 3 buttons 100 wide with spacing 2 give width 304; Center places them at
			// -102, 0, 102, Left at 50, 152, 254 and Right at -254, -152, -50.
			float width = btnArr.Count * textureWidth + (btnArr.Count - 1) * offsetX;
			float x = textureWidth / 2f;
			if(_align == JaltaBexTabGroupAlign.Center) {
				x -= width / 2f;
			} else if(_align == JaltaBexTabGroupAlign.Right) {
				x -= width;
			}
			for (int i=0; i<btnArr.Count; i++) {
				JaltaBexButton btn = btnArr [i];
				btn.x = x + i * (textureWidth + offsetX);
			}
		}

		public void addKeys(JaltaBexTabInfo[] keyArr) {
			for (int i=0; i<keyArr.Length; i++) {
				JaltaBexTabInfo info = keyArr [i];
				JaltaBexButton btn = new JaltaBexButton (_textureUp);
				if (info.icon != null) {
					btn.setIcon (info.icon);
				} else if (info.text != null) {
					btn.setLocalizeText (info.text);
					btn.setTextColor (info.textUnSelect);
				}
				addButton (btn);
				// addButton appended a placeholder info, so this overwrites that slot; calling
				// addButton first keeps infoArr as long as btnArr.
				infoArr [infoArr.Count - 1] = info;
			}
		}

		public void addButton(JaltaBexButton btn)
		{
			// New buttons are appended right of the last, then the row is realigned.
			btn.x = textureWidth / 2f + btnArr.Count * (textureWidth + offsetX);
			addChild (btn);
			btn.addEventListener ("touch_ended", onTouchEventHandler);
			btnArr.Add (btn);
			// A button added on its own gets an empty tab info, so selecting it finds one.
			infoArr.Add (new JaltaBexTabInfo ((string)null));
			// Measured before realigning, so it is the full row width, e.g. 304 for three 100-wide
			// buttons with spacing 2.
			originalSize.X = btn.x + textureWidth / 2f;
			updateButtonsAlign ();
		}

		public bool setTabIndex(int index)
		{
			// Negative or unchanged indices return false; the index must also be below the button
			// count.
			if (index >= 0) {
				if (curTabIndex != index) {
					//在这里做统一的状态切换
					if (curTabIndex >= 0) {
						JaltaBexButton preBtn = btnArr [curTabIndex];
						preBtn.setEnabled (true);
						preBtn.setTextureUp (_textureUp);
						JaltaBexTabInfo preInfo = infoArr [curTabIndex];
						if (preInfo.text != null) {
							preBtn.setTextColor (preInfo.textUnSelect);
						}
					}

					JaltaBexButton curBtn = btnArr [index];
					curBtn.setEnabled (false);
					curBtn.setTextureUp (_textureDown);
					JaltaBexTabInfo curInfo = infoArr [index];
					if (curInfo.text != null) {
						curBtn.setTextColor (curInfo.textSelected);
					}

					curTabIndex = index;
					return true;
				}
			}
			return false;
		}
			
		private void onTouchEventHandler(JaltaBexEvent evt)
		{
			JaltaBexTouchEvent te = evt as JaltaBexTouchEvent;
			if (te.type == "touch_ended") {
				JaltaBexButton btn = te.target as JaltaBexButton;
				// A button not in the row gives -1, which setTabIndex rejects.
				int index = btnArr.IndexOf (btn);
				bool flag = setTabIndex (index);
				if (flag) {
					dispatchEvent ("tab_index_change", index);
				}
			}
		}

		public override void dispose ()
		{
			_textureUp = null;
			_textureDown = null;
			if (btnArr != null) {
				btnArr.RemoveRange (0, btnArr.Count);
				btnArr = null;
				infoArr.RemoveRange (0, infoArr.Count);
				infoArr = null;
			}
			base.dispose ();
		}

		~JaltaBexTabGroup()
        {
            JaltaBexConsole.writeLine("### JaltaBexTabGroup has dispose...");
        }
	}
}
