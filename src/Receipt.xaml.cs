/*
 * Displays a receipt loaded from secure storage when the page appears; the Okay button clears that
 * entry and opens the main menu behind a wait dialog.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TORTADEX
{
    public partial class Receipt : ContentPage
    {
        JObject receiptData;
        public Receipt()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var jsonString =  await SecureStorage.GetAsync("receiptData");
            receiptData = JsonConvert.DeserializeObject<JObject>(jsonString);

            // An amount of 150 becomes "P 150.00".
            totalAmount.Text = "P " + decimal.Parse(receiptData["amount"].ToString()).ToString("F2");
            // Keeps only the fifth hyphen-separated part, so "a-b-c-d-ef12" gives "EF12"; this
            // needs at least five parts.
            referenceNo.Text = receiptData["referenceNo"].ToString().Split('-')[4].ToUpper();
            transactionDate.Text = DateTime.Now.ToString("MMMM, dd, yyyy hh:mm tt");
        }

        private async void Okay_Clicked(object sender, EventArgs e)
        {
            SecureStorage.Remove("receiptData");
            await Navigation.PushModalAsync(new WaitDialog());
            await Task.Delay(2000);
            // The main menu is pushed while the wait dialog still covers the screen, and only then
            // is the dialog removed.
            await Navigation.PushAsync(new MainMenu());
            await Navigation.PopModalAsync();
        }
    }
}
