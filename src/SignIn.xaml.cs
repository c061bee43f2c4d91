/*
 * Sign-in page that checks a typed mobile number against a remote verify-account endpoint. A
 * missing or too-short number is rejected locally with a vibration, a red frame border and a
 * shake. Otherwise input is locked, a modal WaitDialog is shown and the number is posted with a 63
 * prefix. On an OK reply the prefixed number is saved to secure storage and EnterPin is opened;
 * any other status or an exception shows an error, clears and re-enables the input. Every network
 * path pops the wait dialog.
 */
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace TORTADEX;

public partial class SignIn : ContentPage
{
	public SignIn()
	{
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetBackButtonTitle(this, null);

    }
    /// <summary>
    /// Moves the frame 10 units left and right twice, then back to its starting X, giving five 50
    /// ms steps, about 250 ms in all; Y is set to 0 at each step.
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

    private async void verifyAccount_Clicked(object sender, EventArgs e)
    {
        // A null text and a text shorter than 11 characters get the same feedback, and no request
        // is sent.
        if (mobileNumber.Text == null)
        {
            Vibration.Default.Vibrate(50);
            mobileNumberFrame.BorderColor = Colors.Red;
            await ShakeFram(mobileNumberFrame);
        }
        else {
            // For example "01234567890" has length 11 and passes; characters after the eleventh
            // are dropped by the Substring below.
            if (mobileNumber.Text.Length < 11) {
                Vibration.Default.Vibrate(50);
                mobileNumberFrame.BorderColor = Colors.Red;
                await ShakeFram(mobileNumberFrame);
            }
            else {
                // Locking both controls blocks a second submission while the request runs; each
                // failure branch turns them back on.
                mobileNumber.IsEnabled = false;
                verifyAccount.IsEnabled = false;
                await Navigation.PushModalAsync(new WaitDialog());
                // Drops the first character and keeps the next ten, so "01234567890" becomes
                // "1234567890" and is sent as "631234567890".
                var account = mobileNumber.Text.Substring(1, 10);
                try
                {
                    using HttpClient client = new HttpClient();

                    // Form-encoded POST carrying the prefixed number in the AccountNo field.
                    var request = new HttpRequestMessage
                    {
                        Method = HttpMethod.Post,
                        RequestUri = new Uri(ApiAddress.Of("https://remit.example/api/mobile/verify-account")),
                        Headers =
                    {
                        { "Authorization", "Bearer <API_TOKEN>" },
                    },
                        Content = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "AccountNo", "63" + account },
                    }),
                    };
                    using (var response = await client.SendAsync(request))
                    {
                        // Only status 200 counts as verified; any other code, including other 2xx
                        // codes, takes the error branch.
                        if(response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var body = await response.Content.ReadAsStringAsync();
                            // Stores the same prefixed value that was sent, under the key
                            // accountNo.
                            await SecureStorage.SetAsync("accountNo", "63" + account);
                            // EnterPin is pushed before the modal is popped, so the wait dialog
                            // stays up until the next page is on the stack.
                            await Navigation.PushAsync(new EnterPin());
                            await Navigation.PopModalAsync();
                        } else {
                            await DisplayAlert("Error", "Account Number Not Found", "Okay");
                            mobileNumber.IsEnabled = true;
                            verifyAccount.IsEnabled = true;
                            mobileNumber.Text = "";
                            await Navigation.PopModalAsync();
                        }
                    }
                       
                }catch(Exception er) {
                    // Network, storage and navigation failures get the same message as an unknown
                    // account, and the input is reset the same way.
                    await DisplayAlert("Error", "Account Number Not Found", "Okay");
                    mobileNumber.IsEnabled = true;
                    mobileNumber.Text = "";
                    verifyAccount.IsEnabled = true;
                    await Navigation.PopModalAsync();
                }
                
               
            }
        }
        
       
    }
}
