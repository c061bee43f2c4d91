/*
 * Android application object that builds the MAUI app and, on creation, starts
 * ConnectionManager.ReconnectWsIfNotOpenedAsync in the background.
 */
using Android.App;
using Android.Runtime;
using TORTADEX.Platforms.Android;

namespace TORTADEX;

[Application]
public class MainApplication : MauiApplication
{
	public MainApplication(IntPtr handle, JniHandleOwnership ownership)
		: base(handle, ownership)
	{
		// Task.Run keeps the constructor from blocking; the returned task is not awaited or
		// observed here.
		Task.Run(async () => await ConnectionManager.ReconnectWsIfNotOpenedAsync());
	}

	protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
