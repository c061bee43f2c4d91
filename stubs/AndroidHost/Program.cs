// Stand-in for Android: the phone, its screen and MAUI's Android platform, which can't run here.
// It gives the app a UI thread, the device parts of SecureStorage (a JSON file, ANDROID_HOST_STORAGE),
// Vibration (prints a line) and Browser (prints the address it opens), starts the app through
// MauiProgram.CreateMauiApp() and shows its window as text. Commands on stdin: tap NAME, type NAME TEXT, show.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

var loop = new UiLoop();
DispatcherProvider.SetCurrent(new HostDispatcherProvider(loop));
SetDefault(typeof(SecureStorage), new FileSecureStorage(Environment.GetEnvironmentVariable("ANDROID_HOST_STORAGE")
	?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TORTADEX", "secure-storage.json")));
SetDefault(typeof(Vibration), new PrintedVibration());
SetDefault(typeof(Browser), new PrintedBrowser());

var screen = new Screen();
loop.Send(_ =>
{
	var mauiApp = TORTADEX.MauiProgram.CreateMauiApp();
	var context = new MauiContext(new HostServices(mauiApp.Services, loop));
	screen.Window = (Window)mauiApp.Services.GetRequiredService<IApplication>().CreateWindow(null);
	screen.Window.ToHandler(context);
	screen.Window.Page.ToHandler(context);
	((IWindow)screen.Window).Created();
}, null);
screen.WaitAndShow(loop);

string line;
while ((line = Console.ReadLine()) != null)
{
	var words = line.Trim().Split(' ', 3);
	loop.Send(_ => Console.Write(words[0] switch
	{
		"tap" when words.Length > 1 => screen.Tap(words[1]),
		"type" when words.Length > 1 => screen.Type(words[1], words.Length > 2 ? words[2] : ""),
		"show" or "" => "",
		_ => "commands: tap NAME, type NAME TEXT, show\n",
	}), null);
	screen.WaitAndShow(loop);
}

static void SetDefault(Type type, object implementation) =>
	type.GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [implementation]);

/// <summary>The UI thread: one queue of work; async void handlers still running are counted.</summary>
class UiLoop : SynchronizationContext
{
	readonly BlockingCollection<Action> queue = new();
	readonly Thread thread;
	int running, delayed;

	public UiLoop()
	{
		thread = new Thread(() =>
		{
			SetSynchronizationContext(this);
			foreach (var work in queue.GetConsumingEnumerable())
			{
				try { work(); }
				catch (Exception e) { Console.WriteLine("crash: " + e); Environment.Exit(1); }
				Interlocked.Decrement(ref running);
			}
		}) { IsBackground = true };
		thread.Start();
	}

	public bool OnThread => Thread.CurrentThread == thread;
	public bool Settled => Volatile.Read(ref running) == 0 && Volatile.Read(ref delayed) == 0;

	public override void Post(SendOrPostCallback d, object state)
	{
		Interlocked.Increment(ref running);
		queue.Add(() => d(state));
	}

	public override void Send(SendOrPostCallback d, object state)
	{
		if (OnThread) { d(state); return; }
		var done = new ManualResetEventSlim();
		Post(_ => { try { d(state); } finally { done.Set(); } }, null);
		done.Wait();
	}

	public void PostDelayed(TimeSpan delay, Action action)
	{
		Interlocked.Increment(ref delayed);
		Task.Delay(delay).ContinueWith(_ => Post(_ => { Interlocked.Decrement(ref delayed); action(); }, null));
	}

	public override void OperationStarted() => Interlocked.Increment(ref running);
	public override void OperationCompleted() => Interlocked.Decrement(ref running);
}

class HostDispatcherProvider(UiLoop loop) : IDispatcherProvider
{
	readonly HostDispatcher dispatcher = new(loop);
	public IDispatcher GetForCurrentThread() => dispatcher;
}

class HostDispatcher(UiLoop loop) : IDispatcher
{
	public bool IsDispatchRequired => !loop.OnThread;
	public bool Dispatch(Action action) { loop.Post(_ => action(), null); return true; }
	public bool DispatchDelayed(TimeSpan delay, Action action) { loop.PostDelayed(delay, action); return true; }
	/// <summary>
	/// Asking for a dispatcher timer throws here, whereas MAUI's Android dispatcher returns a
	/// working timer.
	/// </summary>
	public IDispatcherTimer CreateTimer() => throw new NotSupportedException("no job uses a dispatcher timer");
}

/// <summary>Fires animation frames on the UI thread, as the phone's display does.</summary>
class UiTicker(UiLoop loop) : ITicker
{
	bool frameDue;
	public bool IsRunning { get; private set; }
	public bool SystemEnabled => true;
	public int MaxFps { get; set; } = 60;
	public Action Fire { get; set; }
	public void Start() { IsRunning = true; NextFrame(); }
	public void Stop() => IsRunning = false;

	void NextFrame()
	{
		if (frameDue || !IsRunning) return;
		frameDue = true;
		loop.PostDelayed(TimeSpan.FromMilliseconds(1000.0 / MaxFps), () =>
		{
			frameDue = false;
			if (IsRunning) Fire?.Invoke();
			NextFrame();
		});
	}
}

/// <summary>The app's services, with this host's handlers, animation frames and alert dialog.</summary>
class HostServices(IServiceProvider services, UiLoop loop) : IServiceProvider, IKeyedServiceProvider
{
	const string DisplayAlert = "Microsoft.Maui.Controls.DisplayAlert";
	readonly HandlersFactory handlers = new();
	readonly AnimationManager animations = new(new UiTicker(loop));
	/// <summary>
	/// Every alert is answered at once, with no tap: true when it has an accept button and false
	/// otherwise, where on a phone MAUI shows a dialog and waits for the user's choice.
	/// </summary>
	readonly Func<Page, AlertArguments, Task<bool>> alert = (page, alert) =>
	{
		Console.WriteLine($"alert {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
		return Task.FromResult(alert.Accept != null);
	};

	public object GetService(Type type) =>
		type == typeof(IMauiHandlersFactory) ? handlers : type == typeof(IAnimationManager) ? animations : services.GetService(type);
	public object GetKeyedService(Type type, object key) =>
		DisplayAlert.Equals(key) ? alert : ((IKeyedServiceProvider)services).GetKeyedService(type, key);
	public object GetRequiredKeyedService(Type type, object key) =>
		GetKeyedService(type, key) ?? throw new InvalidOperationException($"no {type} for {key}");
}

class HandlersFactory : IMauiHandlersFactory
{
	public Type GetHandlerType(Type type) =>
		typeof(IWindow).IsAssignableFrom(type) ? typeof(WindowHandler)
		: typeof(IStackNavigationView).IsAssignableFrom(type) ? typeof(NavigationHandler) : typeof(PlainHandler);
	public IElementHandler GetHandler(Type type) => (IElementHandler)Activator.CreateInstance(GetHandlerType(type));
	public IElementHandler GetHandler<T>() where T : IElement => GetHandler(typeof(T));
	/// <summary>
	/// GetCollection throws here, while MAUI's factory returns the registered handler collection;
	/// handlers come only from the three fixed types chosen in GetHandlerType.
	/// </summary>
	public IMauiHandlersCollection GetCollection() => throw new NotSupportedException();
	public object GetService(Type type) => null;
}

class PlainHandler() : ViewHandler<IView, object>(new PropertyMapper<IView>())
{
	protected override object CreatePlatformView() => new object();
}

class WindowHandler() : ElementHandler<IWindow, object>(new PropertyMapper<IWindow>()), IWindowHandler
{
	protected override object CreatePlatformElement() => new object();
}

/// <summary>Shows the pages a NavigationPage asks for: each new page gets a handler, then the navigation is done.</summary>
class NavigationHandler() : ViewHandler<IStackNavigationView, object>(new PropertyMapper<IStackNavigationView>(), Commands)
{
	/// <summary>
	/// Each request is finished inside the call, where on Android MAUI finishes it only after the
	/// platform has carried out the page change.
	/// </summary>
	static readonly CommandMapper<IStackNavigationView, NavigationHandler> Commands = new()
	{
		[nameof(IStackNavigation.RequestNavigation)] = (handler, view, request) =>
		{
			var stack = ((NavigationRequest)request).NavigationStack;
			foreach (var page in stack.Where(page => page.Handler == null))
				page.ToHandler(handler.MauiContext);
			view.NavigationFinished(stack);
		},
	};

	protected override object CreatePlatformView() => new object();
}

/// <summary>The phone's screen as text, and a finger that taps and types on it.</summary>
class Screen
{
	public Window Window;
	Page shown;

	Page Top => Window.Navigation.ModalStack.LastOrDefault() ?? ((NavigationPage)Window.Page).CurrentPage;

	/// <summary>Prints the screen each time the page on top changes, and once more when the app has settled.</summary>
	public void WaitAndShow(UiLoop loop)
	{
		string printed = null;
		for (int quiet = 0; quiet < 3; quiet = loop.Settled ? quiet + 1 : 0)
		{
			loop.Send(_ => { if (Top != shown) printed = Show(); }, null);
			Thread.Sleep(20);
		}
		loop.Send(_ => { if (Render(Top) != printed) Show(); }, null);
		Console.Write("> ");
	}

	string Show()
	{
		shown = Top;
		var text = Render(shown);
		Console.Write(text);
		return text;
	}

	static string Render(Page page)
	{
		var text = new StringWriter();
		text.WriteLine($"--- {page.GetType().Name}");
		Print(page, text);
		return text.ToString();
	}

	static void Print(IVisualTreeElement element, TextWriter screen)
	{
		var name = Name(element);
		var line = element switch
		{
			Label { IsVisible: true } label => $"label{name}: {label.Text}",
			Entry entry => $"entry{name}: {entry.Text}{Disabled(entry)}",
			Button button => $"button{name}: {button.Text}{Disabled(button)}",
			ImageButton button => $"imagebutton{name}: {(button.Source as FileImageSource)?.File}{Disabled(button)}",
			_ => null,
		};
		if (line != null)
			screen.WriteLine(line);
		if (element is CollectionView list)
			foreach (var item in list.ItemsSource ?? Array.Empty<object>())
			{
				var row = (View)list.ItemTemplate.CreateContent();
				row.BindingContext = item;
				screen.WriteLine("row: " + string.Join(" | ", row.GetVisualTreeDescendants().OfType<Label>().Select(label => label.Text)));
			}
		foreach (var child in element.GetVisualChildren())
			Print(child, screen);
	}

	static string Name(object element) => element is Element { StyleId: { } id } ? " " + id : "";
	static string Disabled(VisualElement element) => element.IsEnabled ? "" : " (disabled)";

	VisualElement Find(string name) => Top.FindByName<VisualElement>(name);

	public string Tap(string name)
	{
		switch (Find(name))
		{
			case IButton button when ((VisualElement)button).IsEnabled:
				button.Clicked();
				return "";
			case IButton:
				return $"{name} is disabled\n";
			default:
				return $"no button {name} on this page\n";
		}
	}

	public string Type(string name, string text)
	{
		if (Find(name) is not Entry entry)
			return $"no entry {name} on this page\n";
		if (!entry.IsEnabled)
			return $"{name} is disabled\n";
		// A finger taps the field, types the text one key at a time at its end, and leaves the field.
		((IView)entry).IsFocused = true;
		entry.Text = "";
		foreach (var key in text)
			entry.Text += key;
		((IView)entry).IsFocused = false;
		return "";
	}
}

/// <summary>SecureStorage's device part: the values kept in a JSON file, so a restart finds them.</summary>
class FileSecureStorage : ISecureStorage
{
	readonly string path;
	readonly Dictionary<string, string> values;

	public FileSecureStorage(string path)
	{
		this.path = path;
		values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : [];
	}

	public Task<string> GetAsync(string key) => Task.FromResult(values.GetValueOrDefault(key));
	public Task SetAsync(string key, string value) { values[key] = value; Save(); return Task.CompletedTask; }
	public bool Remove(string key) { var removed = values.Remove(key); Save(); return removed; }
	public void RemoveAll() { values.Clear(); Save(); }

	void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
		// Values go to the file as plain JSON text, whereas MAUI's SecureStorage on Android keeps
		// them encrypted.
		File.WriteAllText(path, JsonSerializer.Serialize(values));
	}
}

class PrintedVibration : IVibration
{
	/// <summary>
	/// IsSupported is always true here; MAUI's Android implementation reports whether the device
	/// has a vibrator.
	/// </summary>
	public bool IsSupported => true;
	public void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));
	public void Vibrate(TimeSpan duration) => Console.WriteLine($"vibrate {duration.TotalMilliseconds} ms");
	/// <summary>
	/// Cancel does nothing here; on a phone it stops a vibration still running.
	/// </summary>
	public void Cancel() { }
}

class PrintedBrowser : IBrowser
{
	public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
	{
		Console.WriteLine($"browser opens {uri}");
		return Task.FromResult(true);
	}
}
