/*
 * Validates an email address, posts it to the registration endpoint while a modal wait dialog is
 * shown, and on a 200 reply stores the email together with the returned secret key in secure
 * storage before pushing the OTP verification page. Once the dialog is up, every exit path turns
 * the button back on and pops the dialog. Input that fails validation shakes the email frame
 * instead.
 */
namespace TORTADEX;

using TORTADEX.Scripts;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Net;

public partial class Register : ContentPage
{
    public Register()
	{
		InitializeComponent();
	}

    private async void verifyAccount_Clicked(object sender, EventArgs e)
    {
        // Empty or pattern-failing input never reaches the network, and the button stays enabled.
        if (string.IsNullOrEmpty(emailAddress.Text) || !IsValidEmail(emailAddress.Text))
        {
            await ShakeFram(emailFrame);
            return;
        }
        // Disabling the button before the await keeps a second tap from sending a duplicate
        // request.
        verifyAccount.IsEnabled = false;

        await Navigation.PushModalAsync(new WaitDialog());

        using var httpClient = new HttpClient();
        var request = new HttpRequestMessage
        {
            Method = HttpMethod.Post,
            RequestUri = new Uri(ApiAddress.Of("https://app.example/api/mobile/register")),
            Headers =
        {
            { "Authorization", "Bearer YOUR_API_TOKEN" },
        },
            Content = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            { "emailAddress", emailAddress.Text },
        })
        };
        try
        {
            using (var response = await httpClient.SendAsync(request))
            {
                // A 409 status means the address is already registered; the alert appears over the
                // wait dialog, which is then closed.
                if(response.StatusCode == HttpStatusCode.Conflict)
                {
                    await DisplayAlert("Register", "Email Already Exist", "Okay");
                    verifyAccount.IsEnabled = true;
                    await Navigation.PopModalAsync();
                    return;
                }
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var body = await response.Content.ReadAsStringAsync();
                    // A body that is not a JSON object, or one with no "secretKey", throws here
                    // and is handled by the catch below.
                    JObject json = (JObject)JsonConvert.DeserializeObject(body)!;
                    // The email and server key are saved together as one JSON value under
                    // "otpKey".
                    var keyPair = new Pair<string, string>(emailAddress.Text, json["secretKey"]!.ToString());
                    await SecureStorage.SetAsync("otpKey", JsonConvert.SerializeObject(keyPair));

                    await Navigation.PushAsync(new VerifyOTP());
                }
                // Runs for OK and for every status other than 409, turning the button back on and
                // closing the wait dialog; on OK the verification page was pushed first.
                verifyAccount.IsEnabled = true;
                await Navigation.PopModalAsync();
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "Okay");
            verifyAccount.IsEnabled = true;
            await Navigation.PopModalAsync();
        }
    }

    private bool IsValidEmail(string email)
    {
        string pattern = @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$";
        return System.Text.RegularExpressions.Regex.IsMatch(email, pattern);
    }

    private async Task ShakeFram(Frame entry)
    {
        double originalX = entry.TranslationX;
        // Two swings of 10 units each way at 50 ms per move, then a return to the start, take
        // about 250 ms.
        for (int i = 0; i < 2; i++)
        {

            await entry.TranslateTo(originalX - 10, 0, 50, Easing.CubicInOut);
            await entry.TranslateTo(originalX + 10, 0, 50, Easing.CubicInOut);
        }
        await entry.TranslateTo(originalX, 0, 50, Easing.CubicInOut);
    }
}
