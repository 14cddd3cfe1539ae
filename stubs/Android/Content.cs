// Stand-in for Android.Content (Context, Intent, DialogClickEventArgs), Android.Content.PM
// (PackageManager, ApplicationInfo, the enums of the [Activity] attribute) and Android.Net.Uri
// from the Android SDK: only the members the engine and the game call. Android.Content.Res,
// Android.Media and Android.Provider are only named in usings and hold one empty type each.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace Android.Content
{
    public abstract class Context { }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        // -1 for the positive button, -2 for the negative one.
        public int Which { get; }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";

        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        private string action, type, chooserTitle;
        private Android.Net.Uri data;

        public Intent() { }
        public Intent(string action) => this.action = action;
        public Intent(string action, Android.Net.Uri uri) => (this.action, data) = (action, uri);

        public Intent SetAction(string action) => With(() => this.action = action);
        public Intent SetType(string type) => With(() => this.type = type);

        public Intent PutExtra(string name, string value) => With(() => extras[name] = value);
        public Intent PutExtra(string name, Android.Net.Uri value) => With(() => extras[name] = value);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent("android.intent.action.CHOOSER") { chooserTitle = title };
            return chooser.With(() => chooser.extras["android.intent.extra.INTENT"] = target);
        }

        /// <summary>
        /// A real Intent's ToString marks extras only as "(has extras)". This stub lists each
        /// name=value pair instead, and for a chooser it prints the title and the target intent.
        /// </summary>
        public override string ToString()
        {
            if (chooserTitle != null)
            {
                return "chooser \"" + chooserTitle + "\" for " + extras["android.intent.extra.INTENT"];
            }
            string extrasText = string.Join(", ", extras.Select(e => e.Key + "=" + e.Value));
            return "Intent { act=" + action + (data == null ? "" : " dat=" + data) + (type == null ? "" : " typ=" + type)
                + (extras.Count == 0 ? "" : " extras={" + extrasText + "}") + " }";
        }

        private Intent With(Action set)
        {
            set();
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { SingleInstance = 3 }

    public enum ScreenOrientation { Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80, ScreenSize = 0x400 }

    [Flags]
    public enum PackageInfoFlags { MetaData = 0x80 }

    public class ApplicationInfo
    {
        internal string Label;
    }

    public class PackageManager
    {
        private readonly Activity activity;

        internal PackageManager(Activity activity) => this.activity = activity;

        // Knows one application: the running activity's package.
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            // The real PackageManager throws PackageManager.NameNotFoundException for an unknown
            // package. This stub throws ArgumentException with that name in its message, and it
            // ignores the flags.
            if (packageName != activity.PackageName)
            {
                throw new ArgumentException("NameNotFoundException: " + packageName);
            }
            return new ApplicationInfo { Label = activity.Label };
        }

        public string GetApplicationLabel(ApplicationInfo info) => info.Label;
    }
}

namespace Android.Content.Res
{
    public class AssetManager { }
}

namespace Android.Media
{
    public static class MediaScannerConnection { }
}

namespace Android.Provider
{
    public static class MediaStore { }
}

namespace Android.Net
{
    public sealed class Uri
    {
        private readonly string text;

        private Uri(string text) => this.text = text;

        // Keeps the string it parsed; ToString gives it back.
        public static Uri Parse(string uriString) => new Uri(uriString);
        // A file's uri: the file scheme and its absolute path.
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public override string ToString() => text;
    }
}
