/*
 * Android launcher activity that creates the game, hands its view to the ad manager with the app
 * and ad unit IDs, and then starts the game loop.
 */
using JaltaBex.Platform;
using Android.App;
using Android.Views;

namespace PopHexagon
{
    /// <summary>
    /// Fullscreen portrait launcher in a single instance; the listed keyboard, orientation and
    /// screen-size changes reach the activity without a restart.
    /// </summary>
    [Activity(Label = "PopHexagon", MainLauncher = true, Icon = "@drawable/icon", Theme = "@android:style/Theme.NoTitleBar.Fullscreen", AlwaysRetainTaskState = true, LaunchMode = Android.Content.PM.LaunchMode.SingleInstance, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class Activity1 : Microsoft.Xna.Framework.AndroidGameActivity
    {
       
        protected override void OnCreate(Android.OS.Bundle bundle)
        {         
            base.OnCreate(bundle);
            var appId = "ca-app-pub-0000000000000000~0000000000";
            
            var bannerId="ca-app-pub-0000000000000000/0000000001";
            var interstitialId="ca-app-pub-0000000000000000/0000000002";
     
            // The game has to exist before its services can supply the View the ads attach to, and
            // Run comes only after ad setup.
            var mainGame=new Game1();
            View adView = (View)mainGame.Services.GetService(typeof(View));
            JaltaBexAdManager.getInstance().initAdmobAd(adView, appId, bannerId, interstitialId,"ca-app-pub-0000000000000000/0000000003", false);
              
            mainGame.Run();
        }
    }
}
