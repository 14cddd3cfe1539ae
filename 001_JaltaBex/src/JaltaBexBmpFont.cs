/*
 * Loads a bitmap font described in the XML .fnt format. The char table becomes a dictionary from
 * each character to its rectangle in one texture page, and measureString uses it to size text.
 * Fonts come from the content directory by name, or from embedded resources for the default font,
 * which is built lazily and can be replaced with setDefaultFont.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace JaltaBex
{
	public class JaltaBexBmpFont
	{
		static JaltaBexBmpFont _defaultFont;
		public Texture2D texture;
		public string name = "";
		public int size = 12;
		public int outline = 0;
		public Dictionary<char,Glyph> glyphDict = new Dictionary<char, Glyph> ();

		public JaltaBexBmpFont (XmlDocument fnt,Texture2D texture)
		{
			init (fnt, texture);
		}

		public JaltaBexBmpFont(string fntFileNamed){
			string contentDir = JaltaBexGame.contentManager.RootDirectory;
			// Reads the .fnt under the content root, then loads the texture named by the first
			// page's file attribute with its extension removed.
			Stream inputStream = TitleContainer.OpenStream (contentDir + "/" + fntFileNamed + ".fnt");
			StreamReader sr = new StreamReader (inputStream, System.Text.Encoding.UTF8);
			string strInfo = sr.ReadToEnd ();
			XmlDocument xmlDocTemp = new XmlDocument ();
			xmlDocTemp.LoadXml (strInfo);
			inputStream.Close ();
			sr.Close ();
			XmlNode fontNode = xmlDocTemp.SelectSingleNode ("font");
			XmlNode pagesNode = fontNode.SelectSingleNode ("pages");
			XmlNode pageNode = pagesNode.ChildNodes [0];
			string imgName = pageNode.Attributes ["file"].Value;
			string[] arrName = imgName.Split ('.');
			Texture2D tx2d = JaltaBexGame.getResource (arrName [0]);
			init (xmlDocTemp, tx2d);
		}

		void init(XmlDocument fnt,Texture2D texture){
			XmlNode fontNode = fnt.SelectSingleNode ("font");
			XmlNode charsNode = fontNode.SelectSingleNode ("chars");
			XmlNode infoNode = fontNode.SelectSingleNode ("info");

			outline = int.Parse (infoNode.Attributes ["outline"].Value);
			size = int.Parse (infoNode.Attributes ["size"].Value);
			name = infoNode.Attributes ["face"].Value;
			this.texture = texture;

			XmlNodeList charNodeList = charsNode.ChildNodes;
			int count = charNodeList.Count;
			char charMark='?';
			for (int i = 0; i < count; i++) {
				Glyph glyph = new Glyph ();
				XmlNode charNode = charNodeList [i];
				// Each id is cast to char, and a later entry with the same id overwrites an
				// earlier one. xOffset is set to 0 here, so only width spaces glyphs horizontally.
				int charVal = int.Parse (charNode.Attributes ["id"].Value);
				int x = int.Parse (charNode.Attributes ["x"].Value);
				int y = int.Parse (charNode.Attributes ["y"].Value);
				int iWidth = int.Parse (charNode.Attributes ["width"].Value);
				int height = int.Parse (charNode.Attributes ["height"].Value);
				int offsetY = int.Parse (charNode.Attributes ["yoffset"].Value);
				int xAdvance = int.Parse (charNode.Attributes ["xadvance"].Value);
				charMark = (char)charVal;
				glyph.xOffset = 0;
				glyph.yOffset = offsetY;
				glyph.bound = new Rectangle (x,y,iWidth,height);
				glyph.width = iWidth;
				glyph.c = charMark;
				glyphDict [charMark] = glyph;
			}

		}

		public Vector2 measureString(string str,int spacing=1,int lineSpacing=1){
			int maxLen = str.Length;
			if (maxLen <= 0) {
				return Vector2.Zero;
			} else {
				Vector2 measureSize = new Vector2 ();
				int countLine = 1;
				float tempWidth = 0;
				char _char;
				// The font must have a '?' glyph: it is read here before the loop, and any
				// character missing from the dictionary is measured as '?'.
				Glyph glyph = glyphDict ['?'];
				for (int i = 0; i < maxLen; i++) {
					_char = str [i];
					if (_char == '\r') {
						continue;
					} else if (_char == '\n') {
						countLine++;
						if (tempWidth > measureSize.X) {
							measureSize.X = tempWidth;
						}
						tempWidth = 0;
					} else {
						if (glyphDict.ContainsKey (_char)) {
							glyph = glyphDict [_char];
						} else {
							glyph = glyphDict ['?'];
						}
						// Each character adds its width plus spacing and outline, and one spacing
						// is taken off at the end for the last character. For "ab" with widths 7
						// and 8, spacing 1 and outline 0, this sums to 17 and returns 16.
						tempWidth += glyph.width + glyph.xOffset + spacing+outline;
					}
				}
				// X still 0 means no earlier line was wider than zero, so the last line alone sets
				// the width.
				if (measureSize.X == 0) {
					if (tempWidth > 0) {
						measureSize.X = tempWidth - spacing;
					}
				} else {
					if (tempWidth > measureSize.X) {
						measureSize.X = tempWidth;
					}
					measureSize.X -= spacing;
				}
				// Each line is size plus outline on both sides plus lineSpacing: size 12, outline
				// 0, lineSpacing 1 and two lines give 26.
				measureSize.Y = (size+outline*2 + lineSpacing) * countLine;
				return measureSize;
			}
		}

		public static JaltaBexBmpFont defaultFont{
			get {
				if (_defaultFont == null) {
					XmlDocument fontInfo = JaltaBex.Embed.JaltaBexEmbedResource.getXML("Song.fnt");
					Texture2D tex = JaltaBex.Embed.JaltaBexEmbedResource.getTexture("Song_0", "png");
					_defaultFont = new JaltaBexBmpFont (fontInfo, tex);
					JaltaBexConsole.writeLine ("Set Default BmpFont : Song");
				}
				return _defaultFont;
			}
		}

		public static void setDefaultFont(string fontNamed){
			_defaultFont = new JaltaBexBmpFont (fontNamed);
			JaltaBexConsole.writeLine ("Set Default BmpFont : "+fontNamed);
		}
	}
}
