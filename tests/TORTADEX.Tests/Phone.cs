using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace TORTADEX.Tests;

/// <summary>The app started on the Android stand-in, tapped and typed on through its stdin.</summary>
sealed class Phone : IDisposable
{
	static readonly string[] Digits = ["Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine"];
	readonly Process process;
	readonly StringBuilder output = new();
	int read;

	public Phone(string storage)
	{
		Storage = storage;
		var host = AppContext.BaseDirectory.Replace(Path.Combine("tests", "TORTADEX.Tests"), Path.Combine("stubs", "AndroidHost"));
		var start = new ProcessStartInfo("dotnet", Path.Combine(host, "AndroidHost.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		start.Environment["API_BASE_URL"] = WalletService.Address;
		start.Environment["ANDROID_HOST_STORAGE"] = storage;
		process = Process.Start(start);
		new Thread(() =>
		{
			int c;
			while ((c = process.StandardOutput.Read()) >= 0)
				lock (output) output.Append((char)c);
		}) { IsBackground = true }.Start();
		Screen = Wait();
	}

	/// <summary>The file where the phone keeps SecureStorage; a new Phone on it is the app restarted.</summary>
	public string Storage { get; }

	/// <summary>A new phone: nothing stored yet.</summary>
	public static Phone New() => new(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));

	/// <summary>A new phone signed in through SignIn and EnterPin, on the main menu.</summary>
	public static Phone SignedIn(string mobile, string pin = "123456")
	{
		var phone = New();
		phone.Do("tap SignIn", $"type mobileNumber {mobile}", "tap verifyAccount");
		phone.Keypad(pin);
		Assert.Equal("MainMenu", phone.Page);
		return phone;
	}

	public string Keypad(string digits) => Do(digits.Select(digit => "tap " + Digits[digit - '0']).ToArray());

	/// <summary>What was shown since the last command, ending with the settled screen.</summary>
	public string Screen { get; private set; }

	/// <summary>The page on top once the app has settled.</summary>
	public string Page => Regex.Matches(Screen, "^--- (\\w+)$", RegexOptions.Multiline)[^1].Groups[1].Value;

	public string Do(params string[] commands)
	{
		foreach (var command in commands)
		{
			Send(command);
			Screen = Wait();
		}
		return Screen;
	}

	/// <summary>Gives a command without waiting for the app to settle.</summary>
	public void Send(string command) => process.StandardInput.WriteLine(command);

	public string Settle(int seconds = 60) => Screen = Wait(seconds);

	/// <summary>Waits until the app has printed the text, with no further command.</summary>
	public string WaitFor(string text, int seconds = 60)
	{
		var watch = Stopwatch.StartNew();
		while (true)
		{
			lock (output)
				if (output.ToString(read, output.Length - read).Contains(text))
					return output.ToString(read, output.Length - read);
			if (watch.Elapsed > TimeSpan.FromSeconds(seconds) || process.HasExited)
				throw new TimeoutException($"no \"{text}\" in:\n{output}");
			Thread.Sleep(20);
		}
	}

	string Wait(int seconds = 60)
	{
		WaitFor("\n> ", seconds);
		lock (output)
		{
			var shown = output.ToString(read, output.Length - read);
			read = output.Length;
			return shown;
		}
	}

	public void Dispose()
	{
		process.StandardInput.Close();
		if (!process.WaitForExit(10000))
			process.Kill();
	}
}
