/*
 * Acts as the start page: on appearing, it looks for a saved account number in secure storage and,
 * if found, routes to PIN entry. The Register and SignIn buttons open their own pages, and each
 * route first shows a WaitDialog modal for two seconds.
 */
using System.Text.Json;

namespace TORTADEX;

using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;


public partial class MainPage : ContentPage
{
    private System.Threading.Timer _timer;
    public MainPage()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // GetAsync yields null when nothing is stored, so a first-time user stays here to pick a
        // button.
        string accountNo = await SecureStorage.GetAsync("accountNo");

        if (accountNo != null)
        {
            await Navigation.PushModalAsync(new WaitDialog());
            await Task.Delay(2000);
            // The modal is popped first so the next page is pushed onto the main stack rather than
            // above it.
            await Navigation.PopModalAsync();
            await Navigation.PushAsync(new EnterPin());
        }
    }

    private async Task Timer_Elapsed()
    {
        // Dispose the timer and navigate to SignIn page
        await _timer.DisposeAsync();
        _timer = null;
        await Navigation.PushAsync(new SignIn());
    }

    private async void Register_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushModalAsync(new WaitDialog());
        await Task.Delay(2000);
        await Navigation.PopModalAsync();
        await Navigation.PushAsync(new Register());
    }

    private async void SignIn_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushModalAsync(new WaitDialog());
        await Task.Delay(2000);
        await Navigation.PopModalAsync();
        await Navigation.PushAsync(new SignIn());
    }
}
