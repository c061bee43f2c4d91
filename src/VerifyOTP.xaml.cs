/*
 * Checks a one-time code for a pending registration. When the page appears, it reads a JSON record
 * from secure storage under "otpKey", keeps it in otpData and shows the email it holds. The verify
 * button posts the record's secret key and the typed code as JSON to a verification endpoint. If
 * no record is stored, the page pushes MainPage instead.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TORTADEX;

public partial class VerifyOTP : ContentPage
{
    private JObject otpData;

    public VerifyOTP()
    {
        InitializeComponent();
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        string otp = await SecureStorage.GetAsync("otpKey");
       
        // Without a stored record there is no email or secret key to work with, so the page leaves
        // before parsing anything.
        if(otp == null)
        {
            await Navigation.PushAsync(new MainPage());
            return;
        }
        otpData = JsonConvert.DeserializeObject<JObject>(otp);

        email.Text = "We sent an email to " + otpData["email"].ToString();
    }

    private async void verifyAccount_Clicked(object sender, EventArgs e)
    {

        var content = new { secretKey = otpData["secretKey"], otpNumber = otp.Text };
        using HttpClient client = new HttpClient();

        
        HttpRequestMessage request = new HttpRequestMessage

        {
            Method = HttpMethod.Post,
            RequestUri = new Uri(ApiAddress.Of("https://api.otpservice.example/api/otp/verify")),
            Headers =
            {
                { "Authorization", "Bearer YOUR_API_TOKEN"}
            },
            Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json")

        };

        try
        {
            using var response = await client.SendAsync(request);


            // Only status 200 counts as success; every other status, other 2xx codes included, is
            // shown as an invalid code.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                await Navigation.PushAsync(new CompleteRegistration());
            }
            else
            {
                await DisplayAlert("Verify OTP", "Invalid OTP", "Okay");
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "Okay");
        }
       
     
    }

    bool IsValidEmail(string email)
    {
        string pattern = @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$";
        return Regex.IsMatch(email, pattern);
    }


    private async Task ShakeFram(Frame entry)
    {
        double originalX = entry.TranslationX;
        // Two left-right swings of 10 units at 50 ms per move, then a return to the start, take
        // about 250 ms in all.
        for (int i = 0; i < 2; i++)
        {
            await entry.TranslateTo(originalX - 10, 0, 50, Easing.CubicInOut); // Move left
            await entry.TranslateTo(originalX + 10, 0, 50, Easing.CubicInOut); // Move right
        }
        await entry.TranslateTo(originalX, 0, 50, Easing.CubicInOut); // Return to original position
    }
}
