// Stand-in for the Java interop of Xamarin.Android: Java.Lang.Object (the base of classes that
// implement Java interfaces), Java.IO.File, and Android.Runtime.IJavaObject. Android.Util is named
// in the engine's usings only and holds one empty type.
namespace Android.Runtime
{
    public interface IJavaObject { }
}

namespace Android.Util
{
    public static class Log { }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject { }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);
        public string AbsolutePath { get; }
    }
}
