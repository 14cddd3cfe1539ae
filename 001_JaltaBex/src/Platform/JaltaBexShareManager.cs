/*
 * Shares the game from Android. A screenshot is taken from the drawing cache of the activity's
 * root view, written as PNG under one fixed file name in the public Pictures directory, and
 * offered through a share chooser as a file URI. showShareUI instead sends text, by default the
 * game URL. The shared instance keeps the last capture in curImg, so saving needs a capture first.
 */
using System;
using Android.Content;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Graphics;
using System.IO;
using Android.Provider;
using Environment = Android.OS.Environment;
using Android.Net;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;

namespace JaltaBex.Platform
{
	public class JaltaBexShareManager
	{
		private static JaltaBexShareManager instance = null;
		Bitmap curImg = null;
		public JaltaBexShareManager ()
		{
		}
		public static JaltaBexShareManager getInstance ()
		{
			if (instance == null) {
				instance = new JaltaBexShareManager ();
			}
			return instance;
		}

		public Bitmap getScreenShot ()
		{
			var activity = Microsoft.Xna.Framework.Game.Activity;
			Android.Views.View v = activity.Window.DecorView.RootView;
			v.DrawingCacheEnabled = true;
			// The drawing cache is enabled and built before it is read, so the bitmap shows the
			// view's current content.
			v.BuildDrawingCache ();
			return v.GetDrawingCache (true);
		}
		public void captrueScreenShot ()
		{
			curImg = getScreenShot ();
		}
		public string saveCaptrueScreenShot ()
		{
			Java.IO.File file = Android.OS.Environment.GetExternalStoragePublicDirectory (Android.OS.Environment.DirectoryPictures);
			String path = file.AbsolutePath + "/screen_shot.png";
			try {
				// Create truncates, so a smaller new image leaves no old bytes at the end of the file;
				// the stream is closed even if writing fails.
				using var fs = new System.IO.FileStream (path, System.IO.FileMode.Create);
				// PNG is lossless, so the quality argument of 100 has no effect on the output.
				curImg.Compress (Bitmap.CompressFormat.Png, 100, fs);	
				fs.Flush ();
				fs.Close ();
				Console.WriteLine ("saveCaptrueScreenShot:" + path);
				return path;
			} catch (Exception ex) {
				Console.WriteLine (ex.ToString ());
			}
			return null;
		}
		public void shareCaptrueScreenShot ()
		{
			captrueScreenShot ();
			var path = saveCaptrueScreenShot ();
			// The chooser opens only when the file was written; otherwise sharing stops silently.
			if (path != null) {
				var activity = Microsoft.Xna.Framework.Game.Activity;
				Intent sendIntent = new Intent (Android.Content.Intent.ActionSend);
				sendIntent.SetType ("image/*");
				sendIntent.PutExtra (Android.Content.Intent.ExtraStream, Android.Net.Uri.FromFile (new Java.IO.File (path)));
				activity.StartActivity (Intent.CreateChooser (sendIntent, "Share"));
			}
		}

		public void showScreenShotShareUI (String title)
		{
			shareCaptrueScreenShot ();
		}

		public void showShareUI (String title, String url)
		{
			var activity = Microsoft.Xna.Framework.Game.Activity;
			Intent sendIntent = new Intent ();
			sendIntent.SetAction (Android.Content.Intent.ActionSend);
			sendIntent.PutExtra (Android.Content.Intent.ExtraText, url);
			sendIntent.SetType ("text/plain");
			activity.StartActivity (Intent.CreateChooser (sendIntent, title));
		}

		public void showShareUI ()
		{
			showShareUI ("Share", JaltaBexGameManager.current.getGameUrl ());
		}
	}
}
