// Stand-in for the Android host: does what Android does to start the app and no more. It tells
// the engine the device it runs on (this machine: Linux, not mobile), creates the launcher
// activity and calls its OnCreate through Instrumentation, as Android's lifecycle does on a
// fresh start (no saved state). Activity1.OnCreate runs the game until its window closes.
using System.Diagnostics;
using Android.App;
using JaltaBex;
using JaltaBex.Platform;

// Android's log shows the engine's debug lines; here they go to the console.
Trace.Listeners.Add(new ConsoleTraceListener());
JaltaBexGameManager.current.platformInfo = new JaltaBexPlatformInfo(JaltaBexPlatform.Linux, false);
var activity = new PopHexagon.Activity1();
new Instrumentation().CallActivityOnCreate(activity, null);
