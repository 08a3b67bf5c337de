/*
 * Static holder for the HTTP client factory and the settings, both set by one Initialize call. The
 * createConfig delegate is wrapped in a Lazy, so it first runs when Config is read. Before
 * Initialize, Config returns a new default object on each read.
 */
using Privobex.Diagnostics;
using System.Net.Http.Headers;

namespace Privobex.TelbeRo.Configuration;

public static class TelbeRoConfig
{
    private static Func<HttpClient> createHttpClient;
    private static Lazy<PrivobexSettingsConfig> config;

    public static bool Initialized { get; private set; }

    /// <summary>
    /// Nothing here caches the fallback object, so edits to it are lost on the next read.
    /// </summary>
    public static PrivobexSettingsConfig Config => config?.Value ?? new PrivobexSettingsConfig();

    public static HttpClient CreateHttpClient()
    {
        var client = createHttpClient();
        client.DefaultRequestHeaders.UserAgent.Clear();
        // Uses a fixed name and version when the library reports none.
        client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(PrivobexLib.ApplicationName ?? "TelbeRo", PrivobexLib.ApplicationVersion?.ToString() ?? "1.0.0"));
        client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue($"({Environment.OSVersion})"));
        return client;
    }

    public static void Initialize(Func<HttpClient> createHttpClient, Func<PrivobexSettingsConfig> createConfig)
    {
        // Later calls are ignored, so the first factories supplied stay in place.
        if (!Initialized)
        {
            TelbeRoConfig.createHttpClient = createHttpClient;
            config = new Lazy<PrivobexSettingsConfig>(() => createConfig());
            Initialized = true;
        }
    }
}
