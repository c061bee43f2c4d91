/*
 * Registers App as the MAUI application and two Open Sans fonts under aliases, returning the same
 * builder for chaining.
 */
using Microsoft.Maui.Hosting;

namespace TORTADEX;

public static class MauiProgramExtensions
{
	public static MauiAppBuilder UseSharedMauiApp(this MauiAppBuilder builder)
	{
		builder
			.UseMauiApp<App>()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
			});

		return builder;
	}
}
