// Stand-in for the wallet service that the app's pages call, and for the GCash checkout behind its
// cash-in; the real ones can't be had here. In memory: accounts, PINs, OTPs (mailed by writing them
// on this console), wallets, activities, cash-ins. The PDL numbers that exist are in pdl-numbers.txt.
// The Authorization headers the app sends hold placeholder tokens and are not checked.
using System.Globalization;
using System.Net.WebSockets;
using System.Security.Cryptography;

WalletApi.Create(args, Console.Out).Run();

public static class WalletApi
{
	record Activity(string type, string referenceNo, decimal amount, DateTime transaction_date);

	class Account
	{
		public Guid Uuid = Guid.NewGuid();
		public string Email, Name, Number, Pin;
		public decimal Wallet;
		public List<Activity> Activities = [];
		public object Json => new { accountUuid = Uuid, accountNo = Number, accountName = Name, wallet = Wallet };
	}

	class CashIn
	{
		public Account Account;
		public decimal Amount;
		public bool Paid;
	}

	public static WebApplication Create(string[] args, TextWriter console)
	{
		var builder = WebApplication.CreateBuilder(args);
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		var app = builder.Build();
		app.UseWebSockets();

		var accounts = new List<Account>();
		var otps = new Dictionary<string, (string Email, string Otp)>();
		var cashIns = new Dictionary<string, CashIn>();
		var pdlNumbers = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "pdl-numbers.txt")).Select(line => line.Trim()).ToHashSet(StringComparer.OrdinalIgnoreCase);
		var state = new object();

		Account ByNumber(string number) => accounts.Find(account => account.Number == number);
		Account ByUuid(string uuid) => accounts.Find(account => account.Uuid.ToString() == uuid?.Trim('\''));
		decimal Amount(string text) => decimal.Parse(text, NumberStyles.Number, CultureInfo.InvariantCulture);

		void Post(string path, Func<IFormCollection, HttpRequest, IResult> answer) =>
			app.MapPost(path, async (HttpRequest request) =>
			{
				var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
				lock (state)
					return answer(form, request);
			});

		Post("/api/mobile/verify-account", (form, _) =>
			ByNumber(form["AccountNo"]) != null ? Results.Ok() : Results.NotFound());

		Post("/api/mobile/register", (form, _) =>
		{
			string email = form["emailAddress"];
			if (accounts.Exists(account => account.Email == email))
				return Results.Conflict();
			var secretKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
			var otp = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
			otps[secretKey] = (email, otp);
			console.WriteLine($"mail to {email}: your OTP is {otp}");
			return Results.Ok(new { secretKey });
		});

		app.MapPost("/api/otp/verify", (OtpRequest request) =>
		{
			lock (state)
				return otps.TryGetValue(request.secretKey ?? "", out var sent) && sent.Otp == request.otpNumber ? Results.Ok() : Results.BadRequest();
		});

		Post("/api/mobile/complete-registration", (form, _) =>
		{
			if (ByNumber(form["accountNumber"]) != null)
				return Results.StatusCode(StatusCodes.Status406NotAcceptable);
			accounts.Add(new Account { Email = form["emailAddress"], Name = form["accountName"], Number = form["accountNumber"], Pin = form["pin"] });
			return Results.Ok();
		});

		Post("/api/mobile/sign-in", (form, _) =>
			ByNumber(form["AccountNo"]) is { } account && account.Pin == form["PinCode"] ? Results.Ok(account.Json) : Results.Unauthorized());

		Post("/api/mobile/get-wallet", (form, _) =>
			ByUuid(form["accountUuid"]) is { } account ? Results.Ok(account.Json) : Results.NotFound());

		Post("/api/sp/account_activities", (form, _) =>
			Results.Ok(ByUuid(form["params"])?.Activities.AsEnumerable().Reverse().ToList() ?? []));

		Post("/cash-in", (form, request) =>
		{
			if (ByUuid(form["accountUuid"]) is not { } account)
				return Results.NotFound();
			var referenceNo = Guid.NewGuid().ToString();
			cashIns[referenceNo] = new CashIn { Account = account, Amount = Amount(form["amount"]) };
			return Results.Ok(new { referenceNo, mobileWebCheckoutUrl = $"{request.Scheme}://{request.Host}/checkout/{referenceNo}" });
		});

		// The GCash checkout: the cash-in stays unpaid until its Pay button is pressed.
		app.MapGet("/checkout/{referenceNo}", (string referenceNo) =>
		{
			lock (state)
				return cashIns.TryGetValue(referenceNo, out var cashIn)
					? Results.Content($"<p>GCash: pay P {cashIn.Amount.ToString("N2", CultureInfo.InvariantCulture)}</p>"
						+ (cashIn.Paid ? "<p>Paid</p>" : "<form method=\"post\"><button>Pay</button></form>"), "text/html")
					: Results.NotFound();
		});

		Post("/checkout/{referenceNo}", (_, request) =>
		{
			var referenceNo = (string)request.RouteValues["referenceNo"];
			if (!cashIns.TryGetValue(referenceNo, out var cashIn))
				return Results.NotFound();
			if (!cashIn.Paid)
			{
				cashIn.Paid = true;
				cashIn.Account.Wallet += cashIn.Amount;
				cashIn.Account.Activities.Add(new Activity("Cash-In", referenceNo, cashIn.Amount, DateTime.Now));
			}
			return Results.Content("<p>Paid</p>", "text/html");
		});

		Post("/get-status/{referenceNo}", (_, request) =>
		{
			var referenceNo = (string)request.RouteValues["referenceNo"];
			if (!cashIns.TryGetValue(referenceNo, out var cashIn))
				return Results.NotFound();
			return Results.Ok(new { type = cashIn.Paid ? "Cash-In" : "Pending", amount = cashIn.Amount, referenceNo });
		});

		Post("/padala", (form, _) =>
		{
			string pdlNumber = form["pdlNumber"];
			if (!pdlNumbers.Contains(pdlNumber ?? "") || ByUuid(form["accountUuid"]) is not { } account)
				return Results.NotFound();
			var amount = Amount(form["amount"]);
			account.Wallet -= amount;
			account.Activities.Add(new Activity("Padala", pdlNumber, amount, DateTime.Now));
			return Results.Ok(account.Json);
		});

		app.Map("/ws", async (HttpContext context) =>
		{
			if (!context.WebSockets.IsWebSocketRequest)
				return Results.BadRequest();
			using var socket = await context.WebSockets.AcceptWebSocketAsync();
			console.WriteLine("socket connected");
			var buffer = new byte[1024];
			try
			{
				while ((await socket.ReceiveAsync(buffer, CancellationToken.None)).MessageType != WebSocketMessageType.Close) { }
			}
			catch (WebSocketException) { }
			console.WriteLine("socket closed");
			return Results.Empty;
		});

		return app;
	}

	record OtpRequest(string secretKey, string otpNumber);
}
