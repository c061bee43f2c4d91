/*
 * Collects a six-digit PIN one keypad tap at a time for the account number kept in secure storage,
 * then posts the account number and PIN as a form to a sign-in endpoint. pinCode fills the six
 * slots left to right, Delete_Clicked empties them right to left, and labels pin1 to pin6 show
 * each slot as a filled or hollow dot. A modal wait dialog covers the request. On success the
 * response body is stored as "walletData" and the main menu opens; otherwise an alert shows and
 * clearPin empties every slot.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text.Json;

namespace TORTADEX;

public partial class EnterPin : ContentPage
{
    /// <summary>
    /// One digit per slot, with "" meaning empty; filling and deleting both work from the boundary,
    /// so the filled slots always form a prefix.
    /// </summary>
    private string pinCode1 = "";
    private string pinCode2 = "";
    private string pinCode3 = "";
    private string pinCode4 = "";
    private string pinCode5 = "";
    private string pinCode6 = "";
	/// <summary>
	/// Holds the stored account number without the "+" that Mobile displays.
	/// </summary>
	private string AccountNumber = "";
	public EnterPin()
	{
		InitializeComponent();
	}

    protected override async void OnAppearing()
    {
        base.OnAppearing();

		// Without a stored account number there is nothing to sign in with, so the user is sent to
		// SignIn.
		var acc = await SecureStorage.GetAsync("accountNo");

		if(acc == null)
		{
			await Navigation.PushAsync(new SignIn());
		}
		else
		{
			Mobile.Text = "+" + acc;
			AccountNumber = acc;
		}
    }

	/// <summary>
	/// Each tap goes into the first empty slot: after taps 1, 2, 3 the slots hold "1", "2", "3" and
	/// pin1 to pin3 show dots.
	/// </summary>
	private async void pinCode(string pin)
	{
		Vibration.Vibrate(50);

		if(pinCode1 == "")
		{
			pinCode1 = pin;
			pin1.Text = "●";
		}
		else if (pinCode2 == "")
		{
			pinCode2 = pin;
			pin2.Text = "●";
		}
		else if(pinCode3 == "")
		{
			pinCode3 = pin;
			pin3.Text = "●";
		}
		else if (pinCode4 == "")
		{
			pinCode4 = pin;
			pin4.Text = "●";
		}
		else if(pinCode5 == "")
		{
			pinCode5 = pin;
			pin5.Text = "●";
		}
		else if (pinCode6 == "")
		{
			pinCode6 = pin;
			pin6.Text = "●";
		}

		// The joined string reaches length 6 only when every slot holds a digit, and that is what
		// sends the request.
		var combinePin = pinCode1 + pinCode2 + pinCode3 + pinCode4 + pinCode5 + pinCode6;

		if (combinePin.Length == 6)
		{
            await Navigation.PushModalAsync(new WaitDialog());

            using HttpClient httpClient = new HttpClient();

			// The account number comes from Mobile.Text with "+" removed, so "+123" is sent as
			// "123".
			var request = new HttpRequestMessage
			{
				Method = HttpMethod.Post,
				RequestUri = new Uri(ApiAddress.Of("https://wallet-api.example/api/mobile/sign-in")),
				Headers =
				{
					{ "Authorization", "Bearer <API_TOKEN>" },
				},
				Content = new FormUrlEncodedContent(new Dictionary<string, string>
				{
					{ "AccountNo", Mobile.Text.Replace("+", "") },
					{ "PinCode", combinePin },
				}),
			};

			try
			{
				using (var response = await httpClient.SendAsync(request))
				{
					if(response.StatusCode == System.Net.HttpStatusCode.OK)
					{
						var body = await response.Content.ReadAsStringAsync();
                        JObject d = (JObject)JsonConvert.DeserializeObject(body);

                        // The raw JSON body is saved so later pages can read the wallet data.
                        await SecureStorage.SetAsync("walletData", body);

						// Closes the wait dialog before pushing the menu so it does not stay on
						// top.
						await Navigation.PopModalAsync();

						await Navigation.PushAsync(new MainMenu());
                    }
					else
					{
                        // Any status other than 200 is reported as an invalid PIN.
                        await DisplayAlert("Error", "Invalid PIN", "Okay");

						// Emptying the slots makes the next attempt start again at the first slot.
						clearPin();

                        await Navigation.PopModalAsync();
                    }
				}
			}
			catch (Exception ex)
			{
				// Network and other exceptions show their message and reset the same way a
				// rejected PIN does.
				await DisplayAlert("Error", ex.Message, "Okay");
				clearPin();
				await Navigation.PopModalAsync();
			}
        }
	}
    private void Seven_Clicked(object sender, EventArgs e)
    {
		pinCode("7");
    }

    private void Eight_Clicked(object sender, EventArgs e)
    {
        pinCode("8");
    }

    private void Nine_Clicked(object sender, EventArgs e)
    {
        pinCode("9");
    }

    private void Four_Clicked(object sender, EventArgs e)
    {
        pinCode("4");
    }

    private void Five_Clicked(object sender, EventArgs e)
    {
        pinCode("5");
    }

    private void Three_Clicked(object sender, EventArgs e)
    {
        pinCode("3");
    }

    private void Two_Clicked(object sender, EventArgs e)
    {
        pinCode("2");
    }

    private void One_Clicked(object sender, EventArgs e)
    {
        pinCode("1");
    }

    private void Six_Clicked(object sender, EventArgs e)
    {
        pinCode("6");
    }

    private async void Out_Clicked(object sender, EventArgs e)
    {
        // With the account number gone, OnAppearing redirects to SignIn the next time this page
        // appears.
        SecureStorage.Remove("accountNo");

        await Navigation.PushAsync(new SignIn());
    }

    private void Zero_Clicked(object sender, EventArgs e)
    {
        pinCode("0");
    }

	/// <summary>
	/// Sets every dot back to hollow and every slot back to empty.
	/// </summary>
	private void clearPin()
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
    /// Clears the last filled slot, reversing pinCode's order; if every slot is already empty it
    /// only vibrates.
    /// </summary>
    private void Delete_Clicked(object sender, EventArgs e)
    {
        Vibration.Vibrate(50);

        if (pinCode6 != "")
        {
            pinCode6 = "";
            pin6.Text = "○";
        }
        else if (pinCode5 != "")
        {
            pinCode5 = "";
            pin5.Text = "○";
        }
        else if (pinCode4 != "")
        {
            pinCode4 = "";
            pin4.Text = "○";
        }
        else if (pinCode3 != "")
        {
            pinCode3 = "";
            pin3.Text = "○";
        }
        else if (pinCode2 != "")
        {
            pinCode2 = "";
            pin2.Text = "○";
        }
        else if (pinCode1 != "")
        {
            pinCode1 = "";
            pin1.Text = "○";
        }
    }
}
