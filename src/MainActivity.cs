/*
 * Android launcher activity that hosts the MAUI app and runs its window full screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace TORTADEX;

/// <summary>
/// The listed configuration changes are handled by the running activity rather than recreating it,
/// so rotation or theme switches keep the current page.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
	protected override void OnCreate(Bundle? savedInstanceState)
	{
		// The flag is set on the window before base.OnCreate builds the MAUI content.
		Window!.AddFlags(WindowManagerFlags.Fullscreen);

        base.OnCreate(savedInstanceState);
	}
}
