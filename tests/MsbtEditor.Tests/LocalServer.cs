using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MsbtEditor.Tests;

/// <summary>
/// Answers HTTP requests on a free local port with the text given for the request's path (without
/// the leading slash); no text answers 404.
/// </summary>
internal sealed class LocalServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly Func<string, string?> _answer;

    public LocalServer(Func<string, string?> answer)
    {
        _answer = answer;
        Url = $"http://127.0.0.1:{FreePort()}/";
        _listener.Prefixes.Add(Url);
        _listener.Start();
        _ = Serve();
    }

    public string Url { get; }

    /// <summary>
    /// A local port nothing listens on.
    /// </summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose() => _listener.Close();

    private async Task Serve()
    {
        try
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                var text = _answer(context.Request.Url!.AbsolutePath.TrimStart('/'));
                context.Response.StatusCode = text is null ? 404 : 200;
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(text ?? string.Empty));
                context.Response.Close();
            }
        }
        catch (Exception) when (!_listener.IsListening)
        {
            // Closing the listener ends the loop.
        }
    }
}
