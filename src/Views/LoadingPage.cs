/*
 * First page of the app, shown while App checks the stored sign-in.
 */
namespace SOLDETRO.Views;

public class LoadingPage : ContentPage
{
    public LoadingPage()
    {
        Content = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            Children =
            {
                new ActivityIndicator { IsRunning = true },
                new Label { Text = "Chargement...", HorizontalOptions = LayoutOptions.Center }
            }
        };
    }
}
