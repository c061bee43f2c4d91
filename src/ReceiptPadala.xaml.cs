/*
 * Shows a receipt read from secure storage as JSON each time the page appears; on confirmation, it
 * deletes that stored entry and goes to the main menu behind a two-second wait dialog.
 */
using Microsoft.Maui.Controls;
using static System.Net.Mime.MediaTypeNames;
using Microsoft.Maui.Controls.Compatibility;
using Newtonsoft.Json.Linq;
using System.Security.AccessControl;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui;
using System.Timers;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Shapes;
using Newtonsoft.Json;
using Microsoft.Maui.Storage;
namespace TORTADEX;

public partial class ReceiptPadala : ContentPage
{
    JObject receiptData;
    public ReceiptPadala()
    {
        InitializeComponent();
    }
    protected async override void OnAppearing()
    {
        base.OnAppearing();
        string getData = await SecureStorage.GetAsync("receiptData");
        receiptData = (JObject)JsonConvert.DeserializeObject(getData);
        // The amount is parsed as a decimal and fixed to two places, so "150.5" displays as "P
        // 150.50".
        totalAmount.Text = "P " + Decimal.Parse(receiptData["amount"].ToString()).ToString("F2");
        referenceNo.Text = receiptData["referenceNo"].ToString().ToUpper();
        // The displayed date is the current time when the page appears, not a value taken from the
        // stored receipt.
        transactionDate.Text = DateTime.Now.ToString("MMMM, dd, yyyy hh:mm tt");
    }
    private async void Okay_Clicked(object sender, EventArgs e)
    {
        SecureStorage.Remove("receiptData");
        // The main menu is pushed beneath the modal wait dialog, and popping the modal afterward
        // reveals it.
        await Navigation.PushModalAsync(new WaitDialog());
        await Task.Delay(2000);
        await Navigation.PushAsync(new MainMenu());
        await Navigation.PopModalAsync();
    }
}
