/*
 * Shows a wallet balance page. When the page appears, the wallet JSON saved in secure storage is
 * parsed into walletData and its balance is shown at once. RefreshData then posts the stored
 * accountUuid to the wallet API and replaces both walletData and the shown balance with the
 * server's reply. walletData must be loaded before RefreshData runs, because the request reads
 * accountUuid from it. Each button handler shows a wait dialog for two seconds and then navigates
 * to another page.
 */
using System.Net.Http;
using Microsoft.Maui.Storage;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
namespace TORTADEX;

public partial class MainMenu : ContentPage
{
    #region Members
    /// <summary>
    /// Holds the latest wallet JSON; each successful refresh replaces it entirely with the server's
    /// reply.
    /// </summary>
    JObject walletData;
    bool IsRefreshing = false;
    #endregion

    #region Constructor and Functions
    public MainMenu()
	{
		InitializeComponent();
        // Tapping the logout view only sets its opacity to 1.
        logout.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => logout.Opacity = 1)});
    }
    /// <summary>
    /// async void: no caller observes it, so a failed request, status check or parse is shown
    /// here as an error.
    /// </summary>
    private async void RefreshData()
    {
        // This placeholder stays on screen if the request or the parse fails.
        walletBalance.Text = "...";
        using HttpClient client = new HttpClient();
        HttpRequestMessage request = new HttpRequestMessage
        {
            Method = HttpMethod.Post,
            RequestUri = new Uri(ApiAddress.Of("https://wallet-api.example/api/mobile/get-wallet")),
            Headers = { { "Authorization", "Bearer YOUR_API_TOKEN" } },
            Content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "accountUuid", walletData["accountUuid"].ToString() }
            })
        };

        try
        {
            using (HttpResponseMessage response = await client.SendAsync(request))
            {
                response.EnsureSuccessStatusCode();
                string result = await response.Content.ReadAsStringAsync();
                walletData = JsonConvert.DeserializeObject<dynamic>(result);
                // "F2" prints two decimals without group separators, so a wallet value of "1234.5"
                // shows as 1234.50, whereas OnAppearing's "N2" adds group separators under the
                // current culture.
                walletBalance.Text = decimal.Parse(walletData["wallet"].ToString()).ToString("F2");
                IsRefreshing = false;
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "Okay");
        }
    }
    #endregion

    #region Events
    protected async override void OnAppearing()
    {
        base.OnAppearing();
        string walletJson = await SecureStorage.GetAsync("walletData");
        walletData = JsonConvert.DeserializeObject<dynamic>(walletJson);
        // The cached balance stays visible until RefreshData's reply arrives; RefreshData is not
        // awaited, so OnAppearing returns first.
        walletBalance.Text = decimal.Parse(walletData["wallet"].ToString()).ToString("N2");
        RefreshData();
    }

    private async void ImageButton_Clicked(object sender, EventArgs e)
    {
        SecureStorage.Remove("walletData");
        // Unlike the other handlers, this one pushes EnterPin while the wait dialog is still
        // showing and pops the dialog afterwards.
        await Navigation.PushModalAsync(new WaitDialog());
        await Task.Delay(2000);
        await Navigation.PushAsync(new EnterPin());
        await Navigation.PopModalAsync();
    }
    private async void topup_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushModalAsync(new WaitDialog());
        await Task.Delay(2000);
        await Navigation.PopModalAsync();
        await Navigation.PushAsync(new TopUp());
    }

    private async void sendtopdl_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushModalAsync(new WaitDialog());
        await Task.Delay(2000);
        await Navigation.PopModalAsync();
        await Navigation.PushAsync(new SendToPDL());
    }

    private async void activities_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushModalAsync(new WaitDialog());
        await Task.Delay(2000);
        await Navigation.PopModalAsync();
        await Navigation.PushAsync(new Activities());
    }
    #endregion
}
