/*
 * Drives the app's registration and sign-in pages through a Phone against the wallet service,
 * checking the page on top and the printed screen after each step. The helpers build on one
 * another: ToVerifyOtp, then ToCompleteRegistration, which reads the OTP the service wrote on its
 * console, then ToNominatePin. WalletService.Failing makes one call drop its connection or return
 * a status, so each test also checks how a page answers a failed call.
 */
namespace TORTADEX.Tests;

public class RegistrationTests
{
	static void ToVerifyOtp(Phone phone, string email) => phone.Do("tap Register", $"type emailAddress {email}", "tap verifyAccount");

	static void ToCompleteRegistration(Phone phone)
	{
		var email = WalletService.NewEmail();
		ToVerifyOtp(phone, email);
		// Otp reads the last code the service wrote for this address, so the registration call
		// just made must have reached the service.
		phone.Do($"type otp {WalletService.Otp(email)}", "tap verifyAccount");
	}

	static void ToNominatePin(Phone phone, string mobile)
	{
		ToCompleteRegistration(phone);
		phone.Do("type firstName Juan", "type lastName Cruz", $"type mobileNumber {mobile}", "tap verifyAccount");
		Assert.Equal("NominatePin", phone.Page);
	}

	[Fact]
	public void Register_refuses_a_bad_or_used_address_and_mails_an_OTP_to_a_new_one()
	{
		var used = WalletService.NewEmail();
		// The address already belongs to an account made on the service, so registering it again
		// is refused and the page shows Email Already Exist.
		WalletService.Account(email: used);
		using var phone = Phone.New();

		phone.Do("tap Register", "type emailAddress juan.example.com", "tap verifyAccount");
		Assert.Equal("Register", phone.Page);

		phone.Do($"type emailAddress {used}", "tap verifyAccount");
		Assert.Contains("alert Register: Email Already Exist", phone.Screen);
		Assert.Equal("Register", phone.Page);

		var email = WalletService.NewEmail();
		phone.Do($"type emailAddress {email}");
		// A 500 status brings no Error alert; the exact line ending in a newline shows Submit
		// enabled again, since a disabled button prints " (disabled)".
		using (WalletService.Failing("/api/mobile/register", 500))
			phone.Do("tap verifyAccount");
		Assert.Contains("button verifyAccount: Submit\n", phone.Screen);
		// Status 0 drops the connection, which the page reports with an Error alert.
		using (WalletService.Failing("/api/mobile/register"))
			phone.Do("tap verifyAccount");
		Assert.Contains("alert Error", phone.Screen);
		Assert.Contains("button verifyAccount: Submit\n", phone.Screen);

		phone.Do("tap verifyAccount");
		Assert.Equal("VerifyOTP", phone.Page);
		Assert.Contains($"label email: We sent an email to {email}", phone.Screen);
	}

	[Fact]
	public void VerifyOTP_accepts_only_the_mailed_code()
	{
		var email = WalletService.NewEmail();
		using var phone = Phone.New();
		ToVerifyOtp(phone, email);
		var otp = WalletService.Otp(email);

		// A wrong code, one above the mailed one and wrapped to six digits: 999999 gives 000000.
		phone.Do($"type otp {(int.Parse(otp) + 1) % 1000000:D6}", "tap verifyAccount");
		Assert.Contains("alert Verify OTP: Invalid OTP", phone.Screen);
		Assert.Equal("VerifyOTP", phone.Page);

		using (WalletService.Failing("/api/otp/verify"))
			phone.Do($"type otp {otp}", "tap verifyAccount");
		Assert.Contains("alert Error", phone.Screen);
		Assert.Equal("VerifyOTP", phone.Page);

		phone.Do($"type otp {otp}", "tap verifyAccount");
		Assert.Equal("CompleteRegistration", phone.Page);
	}

	[Fact]
	public void CompleteRegistration_needs_both_names_and_a_whole_mobile_number()
	{
		using var phone = Phone.New();
		ToCompleteRegistration(phone);

		phone.Do("type lastName Cruz", $"type mobileNumber {WalletService.NewMobile()}", "tap verifyAccount");
		Assert.Equal("CompleteRegistration", phone.Page);

		// Ten digits, where NewMobile gives eleven (09 plus nine), so this number is refused.
		phone.Do("type firstName Juan", "type mobileNumber 0917123456", "tap verifyAccount");
		Assert.Equal("CompleteRegistration", phone.Page);

		phone.Do($"type mobileNumber {WalletService.NewMobile()}", "tap verifyAccount");
		Assert.Equal("NominatePin", phone.Page);
	}

	[Fact]
	public void NominatePin_registers_the_account_once_the_PIN_is_repeated()
	{
		var mobile = WalletService.NewMobile();
		using (var phone = Phone.New())
		{
			ToNominatePin(phone, mobile);
			// After 1, 2 and Delete one digit remains, so only pin1 is filled; five more keys make
			// six and switch to Verify PIN.
			phone.Keypad("12");
			phone.Do("tap Delete");
			Assert.Contains("label pin1: ●", phone.Screen);
			Assert.Contains("label pin2: ○", phone.Screen);

			phone.Keypad("23456");
			Assert.Contains("label lbl: Verify PIN", phone.Screen);
			phone.Keypad("654321");
			Assert.Contains("alert Error: PIN Mismatched", phone.Screen);
			Assert.Contains("label lbl: Nominate a PIN", phone.Screen);

			phone.Keypad("123456");
			Assert.Contains("label lbl: Verify PIN", phone.Screen);
			// The sixth key of the repeated PIN sends the registration, so after each failure
			// Delete then Six sends it again.
			using (WalletService.Failing("/api/mobile/complete-registration", 500))
				phone.Keypad("123456");
			Assert.Contains("alert Register: Registration Failed", phone.Screen);
			Assert.Equal("NominatePin", phone.Page);
			using (WalletService.Failing("/api/mobile/complete-registration"))
				phone.Do("tap Delete", "tap Six");
			Assert.Contains("alert Error", phone.Screen);
			Assert.Equal("NominatePin", phone.Page);

			phone.Do("tap Delete", "tap Six");
			Assert.Contains("alert Register: Registration Complete", phone.Screen);
			Assert.Equal("SignIn", phone.Page);
		}

		// A second phone registers the same mobile number: 654321 twice fills both PIN steps, and
		// the service refuses the number already in use.
		using (var phone = Phone.New())
		{
			ToNominatePin(phone, mobile);
			phone.Keypad("654321654321");
			Assert.Contains("alert Register: Mobile Number Already Exist", phone.Screen);
			Assert.Equal("Register", phone.Page);
		}
	}

	[Fact]
	public void SignIn_finds_only_a_registered_mobile_number()
	{
		var mobile = WalletService.Account();
		using var phone = Phone.New();

		phone.Do("tap SignIn", "type mobileNumber 0917123", "tap verifyAccount");
		Assert.Contains("vibrate", phone.Screen);
		Assert.Equal("SignIn", phone.Page);

		phone.Do($"type mobileNumber {WalletService.NewMobile()}", "tap verifyAccount");
		Assert.Contains("alert Error: Account Number Not Found", phone.Screen);
		Assert.Equal("SignIn", phone.Page);

		phone.Do($"type mobileNumber {mobile}", "tap verifyAccount");
		Assert.Equal("EnterPin", phone.Page);
		// Worked number: 09171234567 shows as +639171234567, its leading 0 replaced by +63.
		Assert.Contains($"label Mobile: +63{mobile[1..]}", phone.Screen);
	}

	[Fact]
	public void EnterPin_signs_in_with_the_right_PIN_only()
	{
		// One paid cash-in of 75 gives the 75.00 balance checked after sign-in.
		var mobile = WalletService.Account(pin: "246802", cashIns: [75]);
		using var phone = Phone.New();
		phone.Do("tap SignIn", $"type mobileNumber {mobile}", "tap verifyAccount");

		// 246801 differs from the stored PIN only in its last digit; after the alert all six dots
		// are empty again.
		phone.Keypad("246801");
		Assert.Contains("alert Error: Invalid PIN", phone.Screen);
		Assert.Contains("label pin6: ○", phone.Screen);
		Assert.Equal("EnterPin", phone.Page);

		using (WalletService.Failing("/api/mobile/sign-in"))
			phone.Keypad("246802");
		Assert.Contains("alert Error", phone.Screen);
		Assert.Contains("label pin6: ○", phone.Screen);
		Assert.Equal("EnterPin", phone.Page);

		phone.Keypad("246802");
		Assert.Equal("MainMenu", phone.Page);
		Assert.Contains("label walletBalance: 75.00", phone.Screen);
	}
}
