/*
 * Sets up a navigation stack as the root page and exposes its navigation statically. It also
 * starts ConnectionManager.TryConnectWs in the background and strips any blur effect from the main
 * page when the app resumes.
 */
using System.Linq;
using Microsoft.Maui.Controls;
using TORTADEX.Platforms.Android;

namespace TORTADEX
{
    public partial class App : Application
    {
        public static INavigation? Navigation { get; private set; }

        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new MainPage());

            // Read only after MainPage is assigned, so it refers to the new NavigationPage's
            // stack.
            Navigation = MainPage.Navigation;

            // Not awaited, so the constructor returns before the connection attempt finishes.
            Task.Run(async () => await ConnectionManager.TryConnectWs());
        }

        protected override void OnResume()
        {
            base.OnResume();
            UnblurApp();
        }

        protected override void OnSleep()
        {
            base.OnSleep();
          
        }

        private void BlurApp()
        {
            // Create and add the blur effect
            BlurEffect blurEffect = new BlurEffect();
            MainPage.Effects.Add(blurEffect);
        }

        private void UnblurApp()
        {
            // Remove the blur effect
            var blurEffect = MainPage.Effects.FirstOrDefault(e => e is BlurEffect);
            // Only the first BlurEffect found is removed, and FirstOrDefault gives null when none
            // is attached.
            if (blurEffect != null)
            {
                MainPage.Effects.Remove(blurEffect);
            }
        }


     
    }

    public class BlurEffect : RoutingEffect
    {
        public BlurEffect() : base("TORTADEX.BlurEffect")
        {
        }
    }
}
