/*
 * Collects a cash-in amount, posts it with the stored wallet's account id to a cash-in endpoint,
 * opens the returned checkout page in the system browser, then polls a status endpoint until the
 * payment is recorded. OnAppearing loads walletData from secure storage, so Button_Clicked relies
 * on it having run first. A wait dialog sits on the modal stack for the whole exchange and is
 * popped either after the receipt page is pushed or in the catch block, which also shows the error
 * and re-enables input. The status JSON is saved under receiptData before the receipt page is
 * pushed.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TORTADEX;

public partial class GCash : ContentPage
{
    /// <summary>
    /// Parsed wallet JSON from secure storage; only its accountUuid is read here.
    /// </summary>
    JObject walletData;
    /// <summary>
    /// True while the status poll loop should keep running; set false once the status type reads
    /// Cash-In.
    /// </summary>
    bool processing = false;
    public GCash()
	{
		InitializeComponent();
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Reads the JSON saved under walletData and parses it again each time the page appears.
        var res = await SecureStorage.GetAsync("walletData");
        walletData = (JObject)JsonConvert.DeserializeObject(res);
    }
    private async void Button_Clicked(object sender, EventArgs e)
    {
        // An empty field or the formatted zero value is rejected with a 50 ms vibration and a
        // shake of the frame, and nothing is sent.
        if(string.IsNullOrEmpty(Amount.Text) || Amount.Text == "0.00")
        {
            Vibration.Vibrate(50);
            await ShakeFram(amountFrame);
            return;
        }
        // Input and submit stay disabled from here; only a failed or unpaid cash-in turns them back on.
        Amount.IsEnabled = false;
        submit.IsEnabled = false;
        // The wait dialog stays on the modal stack until one of the PopModalAsync calls below
        // removes it.
        await Navigation.PushModalAsync(new WaitDialog());


        using var client = new HttpClient();
        // The amount is sent exactly as the field text, and the account id comes from walletData
        // loaded in OnAppearing.
        var request = new HttpRequestMessage
        {
            Method = HttpMethod.Post,
            RequestUri = new Uri(ApiAddress.Of("https://remit.api.example/cash-in")),
            Headers =
            {
                { "Authorization", "Bearer YOUR_API_TOKEN" },
            },
            Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "accountUuid", walletData["accountUuid"].ToString() },
                    { "amount", Amount.Text }
                })
        };
        try
        {
            using (var response = await client.SendAsync(request))
            {
            
                var body = await response.Content.ReadAsStringAsync();
                var _response = (JObject)JsonConvert.DeserializeObject(body);

                // The checkout URL opened here and the referenceNo used for polling both come from
                // this one cash-in response.
                await Browser.Default.OpenAsync(new Uri(_response["mobileWebCheckoutUrl"].ToString()), BrowserLaunchMode.SystemPreferred);
                processing = true;
                // Polls every 500 ms until the status type reads "Cash-In", and gives up after five
                // minutes, as when the checkout was closed without paying.
                var deadline = DateTime.Now.AddMinutes(5);
                while(processing)
                {
                    if (DateTime.Now > deadline)
                        throw new TimeoutException("The GCash payment was not completed");
                    // Each poll builds a fresh client and request, since an HttpRequestMessage
                    // cannot be sent twice.
                    using var statusClient = new HttpClient();
                    var statusRequest = new HttpRequestMessage
                    {
                        Method = HttpMethod.Post,
                        RequestUri = new Uri(ApiAddress.Of("https://remit.api.example/get-status/" + _response["referenceNo"].ToString())),
                        Headers =
                        {
                            { "Authorization", "Bearer YOUR_API_TOKEN" },
                        },
                    };
                    using (var statusResponse = await statusClient.SendAsync(statusRequest))
                    {
                        var statusBody = await statusResponse.Content.ReadAsStringAsync();
                        var status = (JObject)JsonConvert.DeserializeObject(statusBody);
                        if (status["type"].ToString() == "Cash-In")
                        {
                            processing = false;
                            // The raw status body is stored before Receipt is pushed, so the data
                            // exists by the time that page appears.
                            await SecureStorage.SetAsync("receiptData", statusBody);
                            await Navigation.PushAsync(new Receipt());
                            // Popping after the push removes the wait dialog, leaving the receipt
                            // page on the navigation stack.
                            await Navigation.PopModalAsync();
                        }
                        else
                        {
                            await Task.Delay(500);
                        }
                    }
                }
                Console.WriteLine(body);
            }
        }
        catch (Exception ex)
        {
            // Any failure here, including the timeout, unparsable JSON or a missing field, shows
            // its message, re-enables input and pops the wait dialog.
            await DisplayAlert("Error", ex.Message, "Okay");
            Amount.IsEnabled = true;
            submit.IsEnabled = true;
            await Navigation.PopModalAsync();
        }
    }
    /// <summary>
    /// Moves the frame 10 units left and right twice, 50 ms per step, then back to its starting X
    /// offset, about 250 ms in all.
    /// </summary>
    private async Task ShakeFram(Frame entry)
    {
        double originalX = entry.TranslationX;
        for (int i = 0; i < 2; i++)
        {
            await entry.TranslateTo(originalX - 10, 0, 50, Easing.CubicInOut);
            await entry.TranslateTo(originalX + 10, 0, 50, Easing.CubicInOut);
        }
        await entry.TranslateTo(originalX, 0, 50, Easing.CubicInOut);
    }

    private void Amount_TextChanged(object sender, EventArgs e)
    {
        // Reformatting waits until the field is left, so digits typed after the first are kept.
        // Commas are stripped before parsing. Setting Text fires this handler again, but "F2"
        // output parses back to the same text, so it settles. Example: "1,250.5" becomes
        // "1250.50".
        if (!Amount.IsFocused && Amount.Text != null && decimal.TryParse(Amount.Text.Replace(",", ""), out decimal value))
        {
            Amount.Text = value.ToString("F2");
        }
    }
}
