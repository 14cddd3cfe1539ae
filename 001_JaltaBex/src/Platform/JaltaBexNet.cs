/*
 * Opens a web address in whichever Android app handles viewing it. It parses the string into a Uri
 * and starts an ACTION_VIEW intent from the current activity. Any exception from parsing or
 * starting the activity is written to the console and not rethrown.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Widget;

using Android.Runtime;
using Android.Provider;

using Microsoft.Xna.Framework;

using Android.Gms.Ads.Identifier;

namespace JaltaBex.Platform {
    public class JaltaBexNet {

        public static void openURL(string url) {

            var activity = Game.Activity;

            try {
                Android.Net.Uri uri = Android.Net.Uri.Parse(url);
                Intent intent = new Intent(Intent.ActionView, uri);
                activity.StartActivity(intent);
                Console.WriteLine("openURL:" + url);
            } catch (Exception e) {
                Console.WriteLine(e.ToString());
            }
        }

    }

}
