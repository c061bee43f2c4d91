using Microsoft.AspNetCore.Builder;
using System.Text.RegularExpressions;

// The tests share one stand-in and count what it writes, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TORTADEX.Tests;

/// <summary>The wallet service stand-in, started once in this process on a free loopback port.</summary>
static class WalletService
{
	static readonly StringWriter written = new();
	static readonly TextWriter console = TextWriter.Synchronized(written);
	static readonly Lazy<string> address = new(() =>
	{
		var app = WalletApi.Create(["--urls", "http://127.0.0.1:0"], console);
		app.Use(async (context, next) =>
		{
			if (failing is not { } fail || !context.Request.Path.StartsWithSegments(fail.Path))
				await next();
			else if (fail.Status == 0)
				context.Abort();
			else
				context.Response.StatusCode = fail.Status;
		});
		app.StartAsync().GetAwaiter().GetResult();
		return app.Urls.First();
	});
	static readonly HttpClient http = new();
	static (string Path, int Status)? failing;

	/// <summary>Until disposed, the service fails the calls to this path: with this status, or with 0 by dropping
	/// the connection, as when the phone has lost its network.</summary>
	public static IDisposable Failing(string path, int status = 0)
	{
		failing = (path, status);
		return new Restored();
	}

	sealed class Restored : IDisposable
	{
		public void Dispose() => failing = null;
	}

	public static string Address => address.Value;

	/// <summary>What the stand-in wrote on its console.</summary>
	public static string Console
	{
		get { lock (console) return written.ToString(); }
	}

	public static string Otp(string email) =>
		Regex.Matches(Console, $"mail to {Regex.Escape(email)}: your OTP is (\\d+)")[^1].Groups[1].Value;

	public static string NewMobile() => "09" + Random.Shared.Next(100000000, 1000000000);

	public static string NewEmail() => $"user{Guid.NewGuid():N}@example.com";

	/// <summary>An account made on the service, as another phone would have made it; returns its mobile number.</summary>
	public static string Account(string pin = "123456", string email = null, decimal[] cashIns = null)
	{
		var mobile = NewMobile();
		var accountNo = "63" + mobile[1..];
		Post("/api/mobile/complete-registration", new() { ["emailAddress"] = email ?? NewEmail(), ["accountName"] = "Ana Reyes", ["accountNumber"] = accountNo, ["pin"] = pin });
		var uuid = Json(Post("/api/mobile/sign-in", new() { ["AccountNo"] = accountNo, ["PinCode"] = pin }))["accountUuid"];
		foreach (var cashIn in cashIns ?? [])
			Pay(Json(Post("/cash-in", new() { ["accountUuid"] = uuid, ["amount"] = cashIn.ToString(System.Globalization.CultureInfo.InvariantCulture) }))["mobileWebCheckoutUrl"]);
		return mobile;
	}

	/// <summary>Presses Pay on the GCash checkout page.</summary>
	public static void Pay(string checkoutUrl) => http.PostAsync(checkoutUrl, null).Result.EnsureSuccessStatusCode();

	static string Post(string path, Dictionary<string, string> form)
	{
		var response = http.PostAsync(Address + path, new FormUrlEncodedContent(form)).Result;
		response.EnsureSuccessStatusCode();
		return response.Content.ReadAsStringAsync().Result;
	}

	static Dictionary<string, string> Json(string body) =>
		System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, System.Text.Json.JsonElement>>(body).ToDictionary(pair => pair.Key, pair => pair.Value.ToString());
}
