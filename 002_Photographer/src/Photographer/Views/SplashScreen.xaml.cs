/*
 * Shows a splash page with a centered image on a plain background and no navigation bar. When the
 * page appears it plays three scale animations one after another, then replaces the application's
 * main page with a navigation page rooted at the login page.
 */
using System;
using Xamarin.Forms;

namespace Photographer.Views
{
    public class SplashScreen : ContentPage
    {
        private Image SplashImage;

        public SplashScreen()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            AbsoluteLayout mainLayout = new AbsoluteLayout()
            {
            };

            SplashImage = new Image
            {
                Source = "web_hi_res_512.png",
                HeightRequest = 250,
                WidthRequest = 250,
            };

            AbsoluteLayout.SetLayoutFlags(SplashImage, AbsoluteLayoutFlags.PositionProportional);
            // The 0.5 positions are fractions of the layout, which centers the image, and AutoSize
            // keeps its requested 250 size.
            AbsoluteLayout.SetLayoutBounds(SplashImage, new Rectangle(0.5,
                                                                        0.5,
                                                                        AbsoluteLayout.AutoSize,
                                                                        AbsoluteLayout.AutoSize));

            mainLayout.Children.Add(SplashImage);
            BackgroundColor = Color.FromHex("#FFFDE7");
            Content = mainLayout;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await SplashImage.ScaleTo(1, 150);
            await SplashImage.ScaleTo(0.9, 500, Easing.Linear);
            // Growing to 100 times its size fills the screen with the image just before the
            // switch.
            await SplashImage.ScaleTo(100, 250, Easing.Linear);
            // Runs only after all three awaited animations finish.
            Application.Current.MainPage = new NavigationPage(new LogIn());
        }
    }
}
