using System.Text.Json;

namespace MsbtEditor.App;

/// <summary>
/// Game configs listed by a JSON index: an array of { id, displayName, game, version, url } where
/// url is resolved against the index address.
/// </summary>
internal sealed class IndexGameConfigSource : IRemoteGameConfigSource
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly string _indexUrl;

    public IndexGameConfigSource(IHttpClientFactory httpClientFactory, string indexUrl, string name)
    {
        _httpClientFactory = httpClientFactory;
        _indexUrl = indexUrl;
        Name = name;
    }

    /// <inheritdoc />
    public string Name { get; }

    /// <inheritdoc />
    public async Task<RemoteGameConfigEntry[]> Fetch()
    {
        using var client = _httpClientFactory.CreateClient();
        return await client.GetFromJsonAsync<RemoteGameConfigEntry[]>(_indexUrl, JsonSerializerOptions.Web) ?? [];
    }

    /// <inheritdoc />
    public async Task<string> Download(RemoteGameConfigEntry entry)
    {
        using var client = _httpClientFactory.CreateClient();
        return await client.GetStringAsync(new Uri(new Uri(_indexUrl), entry.Url));
    }
}
