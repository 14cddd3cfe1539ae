/*
 * Loads assets embedded in the running assembly's manifest resources and caches each parsed object
 * in one static dictionary, keyed by the name the caller passed. Lookups go through getStream,
 * which picks the first resource whose full name contains the requested text. The typed getters
 * then build an Effect, XmlDocument or Texture2D from that stream and store it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;

namespace JaltaBex.Embed
{
	public class JaltaBexEmbedResource
	{
		private static Dictionary<string,object> resDict = new Dictionary<string, object>();
		public static void init ()
		{
			Assembly asm = Assembly.GetExecutingAssembly ();
			string[] names = asm.GetManifestResourceNames ();
			if (names.Length > 0) {
				foreach (var res in names) {
					Console.WriteLine ("ResourceName:" + res);
				}
			}
		}

		public static Stream getStream (string name)
		{
			string fileName = name;
			Assembly asm = Assembly.GetExecutingAssembly ();
			string[] names = asm.GetManifestResourceNames ();
			Stream stream = null;
			foreach (var res in names) {
				JaltaBexConsole.writeLine("getStream ResourceName:" + res);
				// Substring match: a request for "bg.png" also matches a longer name such as
				// "big_bg.png" if that name comes first in GetManifestResourceNames order. No
				// match returns null.
				if (res.IndexOf (fileName) >= 0) {
					fileName = res;
					stream = asm.GetManifestResourceStream (fileName);
					JaltaBexConsole.writeLine ("getStream Success:" + fileName + " stream:" + stream);
					break;
				}
			}
			return stream;
		}
		public static Effect getEffect (string fileNamed)
		{
			// One dictionary serves all the getters, and the as cast returns null when the key
			// holds another kind of object.
			if (resDict.ContainsKey(fileNamed)) {
				return resDict[fileNamed] as Effect;
			}
			Stream stream = getStream (fileNamed);
			if (stream != null) {
				byte[] data = new byte[stream.Length];
				stream.Read (data, 0, (int)stream.Length);
				Effect effect = new Effect (JaltaBexGame.device, data);
				stream.Close ();
				addResource(fileNamed,effect);
				return effect;
			}
			return null;
		}
		public static XmlDocument getXML (string name)
		{
			if (resDict.ContainsKey(name)) {
				return resDict[name] as XmlDocument;
			}
			Stream stream = getStream (name);
			XmlDocument doc = null;
			if (stream != null) {
				StreamReader sr = new StreamReader (stream, Encoding.UTF8);
				string xmlTxt = sr.ReadToEnd ();
				doc = new XmlDocument ();
				doc.LoadXml (xmlTxt);
				sr.Close ();
				stream.Close ();
				addResource (name, doc);
			}
			return doc;
		}

		public static Texture2D getTexture (string name, string type = "png")
		{
			if (resDict.ContainsKey (name)) {
				return resDict [name] as Texture2D;
			}
			Texture2D tex = null;
			// The cache key is the bare name while the lookup adds the extension, so a later call
			// with another type still returns the first texture.
			string txtName = name + "." + type;
			Stream stream = getStream (txtName);
			if (stream != null) {
				tex = Texture2D.FromStream (JaltaBexGame.device, stream);
				stream.Close ();
				addResource (name, tex);
				JaltaBexConsole.writeLine ("Get Texture:" + txtName);
				return tex;
			} else {
				JaltaBexConsole.writeLine ("Not Found Resource:" + txtName);
			}
			return null;
		}
		public static void addResource(string name,object obj)
		{
			resDict[name] = obj;
		}
	}
}
