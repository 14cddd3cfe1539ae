// Stand-in for Android.App (Activity, the [Activity] attribute, AlertDialog, Instrumentation) and
// Android.OS (Bundle, Environment) from the Android SDK: only the members the engine and the game
// call. What the device would show is printed as one console line.
// AlertDialog: the person answers on the console with a line naming a button ("OK" or "Cancel",
// any case). One background thread reads the answers; each answers the newest open dialog, and
// its click handler then runs on the game thread, in the running game's next Update (on the
// reading thread when no game runs). At the end of the input nothing is clicked.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public Activity()
        {
            PackageManager = new PackageManager(this);
            Window = new Window(this);
        }

        // "com." and the activity class's namespace, lower-cased: PopHexagon.Activity1 gives
        // "com.pophexagon".
        public string PackageName => "com." + (GetType().Namespace ?? "app").ToLowerInvariant();
        public PackageManager PackageManager { get; }
        public Window Window { get; }

        // The application's label: the Label of this activity's [Activity] attribute.
        internal string Label => GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? GetType().Name;

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        public void SetContentView(View view) => Window.SetContent(view);
        public void StartActivity(Intent intent) => Console.WriteLine("[Android] startActivity: " + intent);

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Console.WriteLine("[Android] startActivityForResult(" + requestCode + "): " + intent);
        }
    }

    public class Instrumentation
    {
        // Android's lifecycle creates an activity through here.
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);
    }

    public class AlertDialog
    {
        private static readonly List<AlertDialog> open = new List<AlertDialog>();
        private static Thread reader;

        private string title, message, positiveText, negativeText;
        private EventHandler<DialogClickEventArgs> positiveHandler, negativeHandler;

        public class Builder
        {
            private readonly AlertDialog d = new AlertDialog();

            public Builder(Context context) { }
            public Builder SetTitle(string title) => With(() => d.title = title);
            public Builder SetMessage(string message) => With(() => d.message = message);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return With(() => (d.positiveText, d.positiveHandler) = (text, handler));
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return With(() => (d.negativeText, d.negativeHandler) = (text, handler));
            }

            public AlertDialog Show()
            {
                var dialog = (AlertDialog)d.MemberwiseClone();
                dialog.Open();
                return dialog;
            }

            private Builder With(Action set)
            {
                set();
                return this;
            }
        }

        private void Open()
        {
            Console.WriteLine("[Android] dialog \"" + title + "\": " + message + "  [" + negativeText + "] ["
                + positiveText + "]  (type " + positiveText + " or " + negativeText + ")");
            GameThread.Attach();
            lock (open)
            {
                open.Add(this);
                if (reader == null)
                {
                    reader = new Thread(ReadAnswers) { IsBackground = true, Name = "AlertDialog answers" };
                    reader.Start();
                }
            }
        }

        private static void ReadAnswers()
        {
            while (true)
            {
                string line = Console.In.ReadLine();
                AlertDialog dialog = null;
                bool positive = false;
                lock (open)
                {
                    if (line == null)
                    {
                        reader = null;
                        return;
                    }
                    AlertDialog top = open.Count > 0 ? open[open.Count - 1] : null;
                    positive = top != null && (Is(line, top.positiveText) || Is(line, "OK"));
                    if (top != null && (positive || Is(line, top.negativeText) || Is(line, "Cancel")))
                    {
                        dialog = top;
                        open.Remove(top);
                    }
                }
                if (dialog != null)
                {
                    GameThread.Post(() => dialog.Click(positive));
                }
            }
        }

        private static bool Is(string line, string text)
        {
            return text != null && string.Equals(line.Trim(), text, StringComparison.OrdinalIgnoreCase);
        }

        private void Click(bool positive)
        {
            Console.WriteLine("[Android] dialog \"" + title + "\": " + (positive ? positiveText : negativeText) + " tapped");
            var handler = positive ? positiveHandler : negativeHandler;
            handler?.Invoke(this, new DialogClickEventArgs(positive ? -1 : -2));
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle { }

    public static class Environment
    {
        public static readonly string DirectoryPictures = "Pictures";

        // A real folder under the user's home ($HOME/Pictures), created if missing.
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            string home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
            return new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(home, type)).FullName);
        }
    }
}
