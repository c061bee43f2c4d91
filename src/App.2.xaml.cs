namespace TORTADEX;

public partial class App : Application
{
	public static INavigation? Navigation { get; private set; }

	public App()
	{
		InitializeComponent();

		// Sign-in is the root page, so every later page is pushed on top of it.
		MainPage = new NavigationPage(new SignIn());
		
		// Exposed statically so code without a page reference can still push and pop pages.
		Navigation = MainPage.Navigation;
		
		Task.Run(async () => await ConnectionManager.TryConnectWs());
	}
}
