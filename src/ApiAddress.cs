namespace TORTADEX;

/// <summary>
/// The wallet service's address: with API_BASE_URL set, a request address keeps its path and query
/// and takes that setting's scheme, host and port (ws or wss for a socket); unset, it stays as written.
/// </summary>
public static class ApiAddress
{
	public static string Of(string address)
	{
		var setting = Environment.GetEnvironmentVariable("API_BASE_URL");
		if (string.IsNullOrEmpty(setting))
			return address;

		var baseUrl = new Uri(setting);
		var target = new UriBuilder(address) { Host = baseUrl.Host, Port = baseUrl.Port };
		target.Scheme = target.Scheme.StartsWith("ws") ? baseUrl.Scheme.Replace("http", "ws") : baseUrl.Scheme;
		return target.Uri.AbsoluteUri;
	}
}
