// Stand-in for Android.Views (View, ViewGroup, Window, ViewStates, GravityFlags) and
// Android.Widget (FrameLayout, LinearLayout, Orientation, Toast) from the Android SDK: only the
// members the engine calls. Views keep their parent so RootView works; nothing is drawn. A view's
// drawing cache is a blank bitmap of the screen's size: the back buffer of the running game, or
// 480x800 when no game runs. A toast prints its text.
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Microsoft.Xna.Framework;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4 }

    [Flags]
    public enum GravityFlags { CenterHorizontal = 0x01, Center = 0x11, Bottom = 0x50 }

    public class View
    {
        private ViewGroup parent;
        private Bitmap drawingCache;

        public View(Context context) { }
        public View RootView => parent == null ? this : parent.RootView;
        public virtual ViewStates Visibility { get; set; }
        public bool DrawingCacheEnabled { get; set; }

        public void BuildDrawingCache() => drawingCache = new Bitmap(GameThread.ScreenSize());
        public Bitmap GetDrawingCache(bool autoScale) => drawingCache ??= new Bitmap(GameThread.ScreenSize());

        internal void SetParent(ViewGroup group) => parent = group;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }

        // DesktopGL's Game registers no View service, so Activity1 hands in null for the game's
        // view; it is skipped here (Android would throw).
        public void AddView(View child) => child?.SetParent(this);
    }

    public sealed class Window
    {
        private readonly Android.Widget.FrameLayout decor;

        internal Window(Context context) => decor = new Android.Widget.FrameLayout(context);
        public View DecorView => decor;
        internal void SetContent(View view) => decor.AddView(view);
    }
}

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0 }

    public enum ToastLength { Short = 0 }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public Orientation Orientation { get; set; }
        public void SetGravity(GravityFlags gravity) { }
    }

    public class Toast
    {
        private readonly string text;

        private Toast(string text) => this.text = text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public void Show() => Console.WriteLine("[Android] toast: " + text);
    }
}
