/*
 * Checks the registration form in order and shakes the frame of the first invalid field, then
 * stops. When all fields pass, it reads the email from the JSON stored under "otpKey" and combines
 * it with the entered name and number. The result is saved as "registrationData" before the app
 * moves to the PIN screen.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace TORTADEX;

public partial class CompleteRegistration : ContentPage
{

    public CompleteRegistration()
	{
		InitializeComponent();
    }
    private async void verifyAccount_Clicked(object sender, EventArgs e)
    {

        if (string.IsNullOrEmpty(firstName.Text))
        {
            await ShakeFram(firstNameFrame);
            return; // Validation failed
        }

        if (string.IsNullOrEmpty(lastName.Text))
        {
            await ShakeFram(lastNameFrame);
            return; // Validation failed
        }

        // Eleven characters are required because the Substring below reads ten characters starting
        // at index 1.
        if (string.IsNullOrEmpty(mobileNumber.Text) || mobileNumber.Text.Length < 11)
        {
            await ShakeFram(mobileNumberFrame);
            return; // Validation failed
        }

       var email = (JObject)JsonConvert.DeserializeObject(await  SecureStorage.GetAsync("otpKey"));
       // Drops the first character and anything past the eleventh; for example, "09171234567"
       // becomes "9171234567".
       var forRegistration = new { email = email["email"], accountName = firstName.Text + " " + lastName.Text, accountNumber = mobileNumber.Text.Substring(1,10) };

     
        await SecureStorage.SetAsync("registrationData", JsonConvert.SerializeObject(forRegistration));

        await Navigation.PushAsync(new NominatePin());
    }

    private async Task ShakeFram(Frame entry)
    {
        // Kept so each swing is relative to the start and the frame ends where it began.
        double originalX = entry.TranslationX;
        for (int i = 0; i < 2; i++)
        {
            await entry.TranslateTo(originalX - 10, 0, 50, Easing.CubicInOut);
            await entry.TranslateTo(originalX + 10, 0, 50, Easing.CubicInOut);
        }
        await entry.TranslateTo(originalX, 0, 50, Easing.CubicInOut);
    }
}
