/*
 * Builds the app on a MauiApp builder set up only through UseSharedMauiApp.
 */
namespace TORTADEX;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder.UseSharedMauiApp();

		return builder.Build();
	}
}
