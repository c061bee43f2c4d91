/*
 * Drives a simulated wallet app through its pages with a Phone signed in to a seeded WalletService
 * account, asserting on the rendered screen text and the current page name. Each test taps and
 * types through a flow. WalletService.Failing makes one endpoint fail, optionally with a status
 * code, only for the actions inside its using block. The tests then check that the page shows an
 * Error alert and stays put.
 */
using System.Text.RegularExpressions;

namespace TORTADEX.Tests;

public class WalletTests
{
	[Fact]
	public void MainMenu_shows_the_balance_and_logs_out_to_PIN_entry()
	{
		using var phone = Phone.SignedIn(WalletService.Account(cashIns: [1234.5m]));
		// The seeded cash-in of 1234.5 is shown with two decimals.
		Assert.Contains("label walletBalance: 1234.50", phone.Screen);

		phone.Do("tap logout");
		Assert.Equal("EnterPin", phone.Page);
		// Logging out clears the stored wallet data but keeps the account number, so PIN entry can
		// sign back in.
		Assert.DoesNotContain("walletData", File.ReadAllText(phone.Storage));
		Assert.Contains("accountNo", File.ReadAllText(phone.Storage));

		using (WalletService.Failing("/api/mobile/get-wallet"))
			phone.Keypad("123456");
		Assert.Contains("alert Error", phone.Screen);
		// A failed wallet fetch after the PIN still lands on MainMenu, with the Error alert shown.
		Assert.Equal("MainMenu", phone.Page);
	}

	[Fact]
	public void TopUp_through_GCash_credits_the_wallet_once_the_checkout_is_paid()
	{
		using var phone = Phone.SignedIn(WalletService.Account());
		phone.Do("tap topup", "tap GCash", "tap submit");
		Assert.Equal("GCash", phone.Page);
		Assert.Contains("vibrate", phone.Screen);

		phone.Do("type Amount 500");
		Assert.Contains("entry Amount: 500.00", phone.Screen);
		using (WalletService.Failing("/cash-in", 500))
			phone.Do("tap submit");
		Assert.Contains("alert Error", phone.Screen);
		// The trailing newline proves the button label is plain Submit again after the failure.
		Assert.Contains("button submit: Submit\n", phone.Screen);

		// A checkout left unpaid: after five minutes the page stops waiting and can submit again.
		phone.Send("tap submit");
		phone.WaitFor("browser opens");
		// Send and WaitFor do not wait for the page to finish, so Settle lets the unpaid checkout
		// time out before the asserts.
		phone.Settle(400);
		Assert.Contains("alert Error", phone.Screen);
		Assert.Contains("button submit: Submit\n", phone.Screen);

		phone.Send("tap submit");
		// The checkout id is taken from the "browser opens" line so the test can pay that exact
		// checkout.
		var checkout = Regex.Match(phone.WaitFor("browser opens"), "browser opens (\\S+)").Groups[1].Value;
		Thread.Sleep(1000);
		// After a second with no payment, no receipt has appeared yet.
		Assert.DoesNotContain("--- Receipt", phone.WaitFor("browser opens"));
		WalletService.Pay(checkout);
		phone.Settle();
		Assert.Equal("Receipt", phone.Page);
		Assert.Contains("label totalAmount: P 500.00", phone.Screen);
		// The reference number is the last hyphen-separated part of the checkout id, upper-cased:
		// "x-y-ab12" shows "AB12".
		Assert.Contains($"label referenceNo: {checkout.Split('-')[^1].ToUpperInvariant()}", phone.Screen);

		phone.Do("tap Okay");
		Assert.Equal("MainMenu", phone.Page);
		Assert.Contains("label walletBalance: 500.00", phone.Screen);
	}

	[Fact]
	public void SendToPDL_refuses_more_than_the_balance_and_unknown_PDL_numbers()
	{
		using var phone = Phone.SignedIn(WalletService.Account(cashIns: [500]));
		using (WalletService.Failing("/api/mobile/get-wallet"))
			phone.Do("tap sendtopdl");
		Assert.Contains("alert Error", phone.Screen);
		Assert.Equal("SendToPDL", phone.Page);

		// An amount of "." is refused without leaving the page.
		phone.Do("type pdlNumber pdl-0009", "type Amount .", "tap submit");
		Assert.Equal("SendToPDL", phone.Page);
		// 500.01 is one cent more than the 500 balance.
		phone.Do("type Amount 500.01", "tap submit");
		Assert.Contains("alert Insufficient Balance", phone.Screen);
		Assert.Equal("SendToPDL", phone.Page);

		phone.Do("type Amount 120.5", "tap submit");
		Assert.Contains("alert Error: PDL Number Not Found", phone.Screen);
		Assert.Equal("SendToPDL", phone.Page);

		phone.Do("type pdlNumber pdl-0002");
		using (WalletService.Failing("/padala", 500))
			phone.Do("tap submit");
		Assert.Contains("alert Error", phone.Screen);
		Assert.Equal("SendToPDL", phone.Page);

		phone.Do("tap submit");
		Assert.Equal("ReceiptPadala", phone.Page);
		Assert.Contains("label totalAmount: P 120.50", phone.Screen);
		Assert.Contains("label referenceNo: PDL-0002", phone.Screen);

		phone.Do("tap Okay");
		// 500 minus 120.50 leaves 379.50.
		Assert.Contains("label walletBalance: 379.50", phone.Screen);
	}

	[Fact]
	public void Activities_lists_the_accounts_transactions_newest_first()
	{
		using var phone = Phone.SignedIn(WalletService.Account(cashIns: [1234.5m, 34.5m]));
		phone.Do("tap activities");
		Assert.Equal("Activities", phone.Page);
		// 1234.5 + 34.5 = 1269.00.
		Assert.Contains("label walletBalance: 1269.00", phone.Screen);
		// Each row splits on " | " into date, amount and type.
		var rows = Regex.Matches(phone.Screen, "^row: (.*)$", RegexOptions.Multiline).Select(row => row.Groups[1].Value.Split(" | ")).ToList();
		// 34.50 was seeded second but lists first, and amounts use thousands separators.
		Assert.Equal(["P 34.50", "P 1,234.50"], rows.Select(row => row[1]));
		Assert.Equal(["Cash-In", "Cash-In"], rows.Select(row => row[2]));
		Assert.All(rows, row => Assert.Matches(@"^\w{3} \d{2}, \d{4} \d{2}:\d{2} [AP]M$", row[0]));

		// A second phone keeps the forced failure away from the first session.
		using var failing = Phone.SignedIn(WalletService.Account(cashIns: [75]));
		using (WalletService.Failing("/api/sp/account_activities", 500))
			failing.Do("tap activities");
		Assert.Contains("alert Error", failing.Screen);
		Assert.Equal("Activities", failing.Page);
	}
}
