/*
 * Shows an account's wallet balance and its activity list. When the page appears, it reads cached
 * wallet JSON from secure storage and shows the balance. RefreshData then posts the accountUuid to
 * the wallet endpoint and replaces the cached object with the reply. loadActivities posts the
 * refreshed object's accountUuid to the activities endpoint and rebuilds the bound list. The
 * walletData field is shared state, so the refresh has to run first, and a failure in either
 * request shows as an alert.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TORTADEX;

public partial class Activities : ContentPage
{
    /// <summary>
    /// Holds the latest wallet JSON, first filled from secure storage and then replaced by each
    /// RefreshData reply.
    /// </summary>
    JObject walletData;
    public Activities()
    {
        InitializeComponent();
        _salesTransactions = new System.Collections.ObjectModel.ObservableCollection<SalesTransaction>();
        // The list view is bound to this one collection, so later Clear and Add calls update the
        // screen without rebinding.
        collectionView.ItemsSource = _salesTransactions;
    }

    private async Task RefreshData()
    {
        walletBalance.Text = "...";

        using var client = new HttpClient();
        var request = new HttpRequestMessage
        {
            Method = HttpMethod.Post,
            RequestUri = new Uri(ApiAddress.Of("https://api.wallet.example/api/mobile/get-wallet")),
            Headers =
    {
        { "Authorization", "Bearer YOUR_API_TOKEN" },
    },
            Content = new FormUrlEncodedContent(new Dictionary<string, string>
    {
        { "accountUuid",  walletData["accountUuid"].ToString()}
    })
        };
        using var response = await client.SendAsync(request);
        response.EnsureSuccessStatusCode();
        var body = await response.Content.ReadAsStringAsync();

        walletData = (JObject)JsonConvert.DeserializeObject(body);
        // F2 has no group separators, so 1234.5 shows as 1234.50, while the N2 format used for the
        // cached value gives 1,234.50 under comma-grouping cultures.
        walletBalance.Text = decimal.Parse(walletData["wallet"].ToString()).ToString("F2");
    }
    protected async override void OnAppearing()
    {
        base.OnAppearing();
        string json = await SecureStorage.GetAsync("walletData");
        walletData = (JObject)JsonConvert.DeserializeObject(json);
        walletBalance.Text = decimal.Parse(walletData["wallet"].ToString()).ToString("N2");
        // Only the two requests are guarded, and any exception inside them, such as a bad status
        // or a parse failure, becomes an alert.
        try
        {
            await RefreshData();
            await loadActivities();
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "Okay");
        }
    }

    System.Collections.ObjectModel.ObservableCollection<SalesTransaction> _salesTransactions = new System.Collections.ObjectModel.ObservableCollection<SalesTransaction>();

    private async Task loadActivities()
    {
        using var client = new HttpClient();
        // The account id is sent as the params field wrapped in single quotes, and a missing
        // accountUuid sends just the two quotes.
        var request = new HttpRequestMessage
        {
            Method = HttpMethod.Post,
            RequestUri = new Uri(ApiAddress.Of("https://api.wallet.example/api/sp/account_activities")),
            Headers =
                        {
                            { "Authorization", "Bearer YOUR_API_TOKEN" },
                        },
            Content = new FormUrlEncodedContent(new Dictionary<string, string>
                        {
                            { "params",  "'"+ walletData["accountUuid"]?.ToString()+"'" }
                        })
        };

        using (var _response = await client.SendAsync(request))
        {
            _response.EnsureSuccessStatusCode();
            var _body = await _response.Content.ReadAsStringAsync();
            JArray result = (JArray)JsonConvert.DeserializeObject(_body);

            // An empty reply returns before Clear, so the previous rows stay on screen.
            if (result.Count() == 0)
            {
                return;
            }

            _salesTransactions.Clear();

            foreach (var data in result)
            {
                SalesTransaction salesTransaction = new SalesTransaction();
                salesTransaction.TransactionType = data["type"]?.ToString() ?? "";
                salesTransaction.ReferenceNo = data["referenceNo"]?.ToString() ?? "";
                // An amount of 1500 becomes "P 1,500.00", and a missing amount makes decimal.Parse
                // throw on the empty string.
                salesTransaction.Amount = "P " + decimal.Parse(data["amount"]?.ToString() ?? "").ToString("N2");
                var transactionDate = DateTime.Parse(data["transaction_date"]?.ToString() ?? "");
                // Shows the abbreviated month, day, year and 12-hour time with AM or PM.
                salesTransaction.TransactionDate = transactionDate.ToString("MMM dd, yyyy hh:mm tt");
                _salesTransactions.Add(salesTransaction);
            }
        }
    }

}
