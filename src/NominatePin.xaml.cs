/*
 * A two-step six-digit PIN pad that runs before registration is completed. The digit buttons feed
 * pinCode, which fills six slots in order and shows a filled dot for each one, while
 * Delete_Clicked empties the last filled slot. The first full entry is kept as nominatedPin and
 * the pad is cleared for a confirmation entry. A mismatch sends the user back to the first entry.
 * A match reads the saved registration JSON from SecureStorage and posts it with the PIN as a form
 * while a WaitDialog is shown modally, and the response status decides which page comes next.
 */
using System;
using System.Net;
using System.Runtime.InteropServices.JavaScript;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Maui.Controls.Shapes;
using System.Collections.Generic;
using System.Net.Http;


namespace TORTADEX;

public partial class NominatePin : ContentPage
{
    /// <summary>
    /// Each slot holds one digit, and "" marks it as empty. pinCode fills the slots from 1 upward
    /// and Delete_Clicked empties them from 6 downward, so the filled slots always form an unbroken
    /// prefix.
    /// </summary>
    string pinCode1 = "";
    string pinCode2 = "";
    string pinCode3 = "";
    string pinCode4 = "";
    string pinCode5 = "";
    string pinCode6 = "";

    string AccountNumber = "";

    string nominatedPin = "";
    string verifyPin = "";
    /// <summary>
    /// False while the first PIN is being entered and true while the confirmation is being entered.
    /// It is only changed inside pinCode.
    /// </summary>
    bool isNominated = false;

    public NominatePin()
    {
        InitializeComponent();

    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
    }

    /// <summary>
    /// The digit goes into the first empty slot. Slots 1 to 5 return at once, so normally only the
    /// sixth digit reaches the length check below.
    /// </summary>
    async void pinCode(string pin)
    {
        Vibration.Vibrate(50);
        if (pinCode1 == "")
        {
            pinCode1 = pin;
            pin1.Text = "●";
            return;
        }
        else if (pinCode2 == "")
        {
            pinCode2 = pin;
            pin2.Text = "●";
            return;
        }
        else if (pinCode3 == "")
        {
            pinCode3 = pin;
            pin3.Text = "●";
            return;
        }
        else if (pinCode4 == "")
        {
            pinCode4 = pin;
            pin4.Text = "●";
            return;
        }
        else if (pinCode5 == "")
        {
            pinCode5 = pin;
            pin5.Text = "●";
            return;
        }
        else if (pinCode6 == "")
        {
            pinCode6 = pin;


            pin6.Text = "●";


        }

        // Each filled slot is one character, so a length of 6 means every slot is filled. For
        // example, taps 1,2,3,4,5,6 give "123456".
        string pins = pinCode1 + pinCode2 + pinCode3 + pinCode4 + pinCode5 + pinCode6;

        if (pins.Length == 6)
        {
            if(isNominated == false)
            {
                lbl.Text = "Verify PIN";
                nominatedPin = pins;
                isNominated = true;
                // The slots are cleared so the next six taps build the confirmation entry, which
                // is compared against nominatedPin.
                clearPin();
                return;
            }
            else
            {
                verifyPin = pins;
                if (verifyPin != nominatedPin)
                {
                    clearPin();
                    // Setting the flag back to false means a mismatch restarts from the first
                    // entry rather than asking for the confirmation again.
                    isNominated = false;
                    await DisplayAlert("Error", "PIN Mismatched", "OK");
                    lbl.Text = "Nominate a PIN";
                    return;

                }


                // The wait dialog goes on the modal stack. Every outcome below, including the
                // exception path, removes it with PopModalAsync before showing any further page.
                await Navigation.PushModalAsync(new WaitDialog());

                // The stored JSON is read for the keys email, accountName and accountNumber.
                string json = await SecureStorage.GetAsync("registrationData");

                JObject registrationData = (JObject)JsonConvert.DeserializeObject(json);

                var emailAddress = registrationData["email"];
                var accountName = registrationData["accountName"];
                // The stored account number is prefixed with "63", so a stored value of "12345" is
                // sent as "6312345".
                var accountNumber = "63" + registrationData["accountNumber"]?.ToString();

                var credentials = new
                {
                    emailAddress = emailAddress,
                    accountName = accountName,
                    accountNumber = accountNumber,
                    pin = nominatedPin

                };



                using HttpClient httpClient = new HttpClient();

                // The body is form-urlencoded with four fields. The pin field uses nominatedPin,
                // which equals verifyPin at this point.
                var request = new HttpRequestMessage
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(ApiAddress.Of("https://api.remittance.example/api/mobile/complete-registration")),
                    Headers =
                    {
                        { "Authorization", "Bearer <API_TOKEN>" }
                        
                            
                        
                    },
                    Content = new FormUrlEncodedContent(new Dictionary<string, string>
                        {
                            { "emailAddress", credentials.emailAddress.ToString() },
                            {"accountName", credentials.accountName.ToString() },
                            {"accountNumber", credentials.accountNumber.ToString() },
                            {"pin", nominatedPin }
                        })
                };

                try
                {
                    using var response = await httpClient.SendAsync(request);
                    // 406 and 200 each go to their page; any other status closes the wait dialog and
                    // stays here.
                    if (response.StatusCode == System.Net.HttpStatusCode.NotAcceptable)
                    {
                        await DisplayAlert("Register", "Mobile Number Already Exist, Please try again", "Okay");
                        await Navigation.PopModalAsync();
                        await Navigation.PushAsync(new Register());

                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        await DisplayAlert("Register", "Registration Complete", "Okay");
                        await Navigation.PopModalAsync();
                        await Navigation.PushAsync(new SignIn());



                    }
                    else
                    {
                        await DisplayAlert("Register", "Registration Failed, Please try again", "Okay");
                        await Navigation.PopModalAsync();
                    }
                }
                catch (Exception ex)
                {
                    // If sending throws, the exception message is shown to the user, and the wait
                    // dialog is closed so the page can be used again.
                    await DisplayAlert("Error", ex.Message, "Okay");
                    await Navigation.PopModalAsync();
                }
            }


        }

    }

    /// <summary>
    /// Each digit button passes its own digit as a string to pinCode.
    /// </summary>
    private void Seven_Clicked(object sender, EventArgs e) { pinCode("7"); }

    private void Eight_Clicked(object sender, EventArgs e) { pinCode("8"); }

    private void Nine_Clicked(object sender, EventArgs e) { pinCode("9"); }

    private void Four_Clicked(object sender, EventArgs e) { pinCode("4"); }

    private void Five_Clicked(object sender, EventArgs e) { pinCode("5"); }

    private void Three_Clicked(object sender, EventArgs e) { pinCode("3"); }

    private void Two_Clicked(object sender, EventArgs e) { pinCode("2"); }

    private void One_Clicked(object sender, EventArgs e) { pinCode("1"); }

    private void Six_Clicked(object sender, EventArgs e) { pinCode("6"); }

    /// <summary>
    /// Removes the stored "accountNo" value and then opens the sign-in page.
    /// </summary>
    private async void Out_Clicked(object sender, EventArgs e)
    {
        SecureStorage.Remove("accountNo");
        await Navigation.PushAsync(new SignIn());
    }

    private void Zero_Clicked(object sender, EventArgs e) { pinCode("0"); }

    /// <summary>
    /// Resets both the dots shown on screen and the stored slot values, so the display and the
    /// digits stay in step.
    /// </summary>
    void clearPin()
    {
        pin1.Text = "○";
        pin2.Text = "○";
        pin3.Text = "○";
        pin4.Text = "○";
        pin5.Text = "○";
        pin6.Text = "○";


        pinCode1 = "";
        pinCode2 = "";
        pinCode3 = "";
        pinCode4 = "";
        pinCode5 = "";
        pinCode6 = "";
    }
    /// <summary>
    /// Removes the most recently entered digit and does nothing when every slot is empty. It does
    /// not change isNominated or nominatedPin, so deleting during the confirmation entry stays in
    /// the confirmation step.
    /// </summary>
    private void Delete_Clicked(object sender, EventArgs e)
    {
        Vibration.Vibrate(50);
        if (pinCode6 != "")
        {
            pinCode6 = "";

            pin6.Text = "○";

            return;
        }
        else if (pinCode5 != "")
        {
            pinCode5 = "";

            pin5.Text = "○";

            return;
        }
        else if (pinCode4 != "")
        {
            pinCode4 = "";
            pin4.Text = "○";

            return;
        }
        else if (pinCode3 != "")
        {
            pinCode3 = "";
            pin3.Text = "○";

            return;
        }
        else if (pinCode2 != "")
        {
            pinCode2 = "";
            pin2.Text = "○";

            return;
        }
        else if (pinCode1 != "")
        {
            pinCode1 = "";
            pin1.Text = "○";

            return;
        }

    }
}
