using System;
using Microsoft.Xna.Framework.Content;

namespace JaltaBex
{
	public class JaltaBexContentManager : ContentManager
	{
		public JaltaBexContentManager(IServiceProvider service):base(service)
		{
		}
		public JaltaBexContentManager(IServiceProvider service,string dir):base(service,dir)
		{
		}

		/// <summary>
		/// Disposes any asset already stored under the name before storing the new object, so an
		/// old texture is not leaked.
		/// </summary>
		public void replaceContent(string name,object obj)
		{
			if (this.LoadedAssets.ContainsKey (name)) {
				var o = this.LoadedAssets [name];
				if (o is IDisposable) {
					(o as IDisposable).Dispose ();
				}
			}

			this.LoadedAssets [name] = obj;
		}

		/// <summary>
		/// The base unload disposes the assets loaded through this manager and forgets every cached
		/// entry; replaced assets were disposed in replaceContent.
		/// </summary>
		public override void Unload ()
		{
			base.Unload ();
		}
	}
}
