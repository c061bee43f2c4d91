using System.Net.WebSockets;

namespace TORTADEX.Platforms.Android;

/// <summary>
/// Keeps the app's one socket to the wallet service.
/// </summary>
public static class ConnectionManager
{
	static ClientWebSocket socket;

	/// <summary>
	/// Opens the socket; a failure leaves it closed and start-up goes on.
	/// </summary>
	public static async Task TryConnectWs()
	{
		try
		{
			socket = new ClientWebSocket();
			await socket.ConnectAsync(new Uri(ApiAddress.Of("wss://wallet-api.example/ws")), CancellationToken.None);
		}
		catch (Exception)
		{
		}
	}

	public static async Task ReconnectWsIfNotOpenedAsync()
	{
		if (socket?.State != WebSocketState.Open)
			await TryConnectWs();
	}
}
