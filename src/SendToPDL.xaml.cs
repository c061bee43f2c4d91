/*
 * Lets the user send an amount from their wallet to a recipient number. When the page appears, it
 * loads the wallet JSON cached in SecureStorage and shows its balance. It then asks the server for
 * a fresh copy, which replaces the cached object. Submitting checks both fields against that
 * object and posts the transfer behind a modal wait dialog. On success it stores the server's
 * reply as the new cached wallet, saves a receipt and moves to the receipt page.
 */
using System.Net;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TORTADEX;

public partial class SendToPDL : ContentPage
{
	/// <summary>
	/// Wallet JSON shared by every handler. Its wallet value caps the amount and its accountUuid is
	/// sent with both requests, so OnAppearing must load it before either is used.
	/// </summary>
	JObject walletData;
	bool IsRefreshing = false;
	public SendToPDL()
	{
		InitializeComponent();

	}
	/// <summary>
	/// Fire-and-forget refresh: the label shows "..." until the server reply replaces it, and a
	/// failure is shown here as an error, since no caller observes it. Needs walletData already
	/// loaded, since its accountUuid is sent.
	/// </summary>
	private async void RefreshData()
	{

        walletBalance.Text = "...";

        using var client = new HttpClient();
        var request = new HttpRequestMessage
        {
            Method = HttpMethod.Post,
            RequestUri = new Uri(ApiAddress.Of("https://padala.remit.example/api/mobile/get-wallet")),
            Headers =
        {
            { "Authorization", "Bearer YOUR_API_TOKEN" }
        },
            Content = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            { "accountUuid", walletData["accountUuid"].ToString()}
        })
        };
        try
        {
            using (var response = await client.SendAsync(request))
            {
                response.EnsureSuccessStatusCode();
                var body = await response.Content.ReadAsStringAsync();
                // The reply replaces the whole in-memory object, so later balance checks use the
                // server's figure, but it is not written back to SecureStorage here.
                walletData = (JObject)JsonConvert.DeserializeObject(body);
                // F2 drops group separators, so 1234.5 now shows as 1234.50 instead of the N2 form
                // set on appearing.
                walletBalance.Text = decimal.Parse(walletData["wallet"].ToString()).ToString("F2");
                IsRefreshing = false;
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "Okay");
        }
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Reads the wallet JSON last saved under this key, such as the reply stored after a
        // successful send.
        var data = await SecureStorage.GetAsync("walletData");
        walletData = (JObject)JsonConvert.DeserializeObject(data);
        // N2 adds group separators, so 1234.5 shows as 1,234.50 under a culture using commas,
        // until RefreshData overwrites it with the F2 form.
        walletBalance.Text = decimal.Parse(walletData["wallet"].ToString()).ToString("N2");
        // Not awaited, so the page appears with the cached balance while the fresh one loads.
        RefreshData();
    }

    private async void submit_Clicked(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(pdlNumber.Text))
        {
            await ShakeFram(pdlFrame);
            return;
        }
        // TryParse rejects text such as "abc", and the sign check rejects zero and negatives such
        // as "-5".
        if (string.IsNullOrEmpty(Amount.Text) || !decimal.TryParse(Amount.Text, out decimal amount) || amount <= 0)
        {
            await ShakeFram(amountFrame);
            return;
        }
        // Compared with the balance in walletData, which is the server's figure if RefreshData has
        // finished and the cached one otherwise.
        if (decimal.Parse(Amount.Text) > decimal.Parse(walletData["wallet"].ToString()))
        {
            await DisplayAlert("Insufficient Balance", "Can't sent amount greater than wallet balance", "OK");
            await ShakeFram(amountFrame);
            return;

        }

        // The wait dialog is pushed first, so every exit below pops it: the 404 branch, the catch,
        // and the success path after the receipt page is pushed.
        await Navigation.PushModalAsync(new WaitDialog());

        // The inputs stay disabled on success, since the page is then left for the receipt.
        pdlNumber.IsEnabled = false;
        Amount.IsEnabled = false;

        try
        {
            using var client = new HttpClient();
            // The amount is parsed and printed again, so text such as "012.5" is sent as 12.5.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(ApiAddress.Of("https://padala.remit.example/padala")),
                Headers =
        {
            { "Authorization", "Bearer YOUR_API_TOKEN" }
        },
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            { "accountUuid", walletData["accountUuid"].ToString()},
            { "amount", decimal.Parse(Amount.Text).ToString() },
            { "pdlNumber", pdlNumber.Text}
        })
            };
            using (var _response = await client.SendAsync(request))
            {
                var _body = await _response.Content.ReadAsStringAsync();
                // Only 404 is treated as an unknown recipient. Any other failure status is shown as
                // an error below; only a success body is stored as the new wallet.
                if (_response.StatusCode == HttpStatusCode.NotFound)
                {
                    await DisplayAlert("Error", "PDL Number Not Found", "Okay");
                    pdlNumber.IsEnabled = true;
                    Amount.IsEnabled = true;
                    await Navigation.PopModalAsync();
                    return;
                }
                _response.EnsureSuccessStatusCode();
                // Saved before navigating, so this page reads the post-transfer wallet when it
                // appears again.
                await SecureStorage.SetAsync("walletData", _body);

                // The receipt keeps the amount as typed, not the normalised form sent to the
                // server.
                receiptData data = new receiptData(Amount.Text, pdlNumber.Text);
                await SecureStorage.SetAsync("receiptData", JsonConvert.SerializeObject(data));

                // The receipt page goes onto the stack beneath the modal, and popping the modal
                // then reveals it.
                await Navigation.PushAsync(new ReceiptPadala());
                await Navigation.PopModalAsync();
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "Okay");
            pdlNumber.IsEnabled = true;
            Amount.IsEnabled = true;
            await Navigation.PopModalAsync();
            return;
        }
    }
    /// <summary>
    /// Moves the frame 10 units left and right twice and then back, each step taking 50 ms, so one
    /// shake lasts 250 ms; the vertical translation is set to 0.
    /// </summary>
    async Task ShakeFram(Microsoft.Maui.Controls.Frame entry)
    {
        var originalX = entry.TranslationX;

        // Apply the shake animation
        for (int i = 0; i < 2; i++)
        {
            await entry.TranslateTo(originalX - 10, 0, 50, Easing.CubicInOut);
            await entry.TranslateTo(originalX + 10, 0, 50, Easing.CubicInOut);
        }
        await entry.TranslateTo(originalX, 0, 50, Easing.CubicInOut);
    }

    private async void Amount_TextChanged(object sender, EventArgs e)
    {
        if (Amount.Text != null)
        {
            // Reformatting waits until the field is left, so digits typed after the first are
            // kept. It sets Text again, which raises this handler once more; the second pass
            // parses "12.50" into the same value, which ends the loop.
            if (!Amount.IsFocused && decimal.TryParse(Amount.Text.Replace(",", ""), out decimal value))
            {
                Amount.Text = value.ToString("F2");
            }

            // Runs on every change, including the reformatting pass, and compares the parsed text
            // with the balance held in walletData.
            if (decimal.TryParse(Amount.Text, out decimal entered) && entered > decimal.Parse(walletData["wallet"].ToString()))
            {
                await DisplayAlert("Insufficient Balance", "Can't sent amount greater than wallet balance", "OK");
                await ShakeFram(amountFrame);
            }
        }
    }
}
