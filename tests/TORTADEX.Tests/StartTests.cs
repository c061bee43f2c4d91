/*
 * Checks start-up twice: a fresh phone opens the welcome page and a socket, and a phone restarted
 * on the same storage shows a wait dialog, then EnterPin.
 */
namespace TORTADEX.Tests;

public class StartTests
{
	[Fact]
	public void Opens_the_welcome_page_and_the_socket_then_PIN_entry_once_an_account_is_stored()
	{
		var mobile = WalletService.Account();
		// Split gives one piece more than there are connection lines, so comparing piece counts
		// compares connections.
		var sockets = WalletService.Console.Split("socket connected").Length;
		string storage;
		using (var phone = Phone.New())
		{
			storage = phone.Storage;
			Assert.Equal("MainPage", phone.Page);
			Assert.Contains("button Register: Register", phone.Screen);
			Assert.Contains("button SignIn: Sign-In", phone.Screen);
			phone.Do("tap SignIn", $"type mobileNumber {mobile}", "tap verifyAccount");
			Assert.Equal("EnterPin", phone.Page);
		}
		Assert.True(WalletService.Console.Split("socket connected").Length > sockets, WalletService.Console);

		using (var phone = new Phone(storage))
		{
			Assert.Contains("--- WaitDialog", phone.Screen);
			Assert.Equal("EnterPin", phone.Page);
			Assert.Contains($"label Mobile: +63{mobile[1..]}", phone.Screen);
		}
	}
}
