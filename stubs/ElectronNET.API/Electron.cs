// Stand-in for ElectronNET.API (the Electron host): the app runs as a plain web server and the
// "window" is whatever browser opens the printed address. Native parts talk on the console.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace ElectronNET.API;

/// <summary>Entry point to the host's modules.</summary>
public static class Electron
{
    /// <summary>The app's windows.</summary>
    public static WindowManager WindowManager { get; } = new();

    /// <summary>The application lifetime.</summary>
    public static App App { get; } = new();

    /// <summary>The application menu.</summary>
    public static Menu Menu { get; } = new();

    /// <summary>The macOS dock.</summary>
    public static Dock Dock { get; } = new();

    /// <summary>Native file dialogs.</summary>
    public static Dialog Dialog { get; } = new();

    /// <summary>Desktop integration.</summary>
    public static Shell Shell { get; } = new();

    /// <summary>The address the server listens on, known once it has started.</summary>
    internal static string Address { get; set; } = string.Empty;
}

/// <summary>Hooks the host into the web app.</summary>
public static class ElectronExtensions
{
    /// <summary>Runs <paramref name="onReady"/> once the server listens.</summary>
    public static WebApplicationBuilder UseElectron(this WebApplicationBuilder builder, string[] args, Func<Task> onReady)
    {
        builder.Services.AddHostedService(provider => new ElectronStarter(
            provider.GetRequiredService<IServer>(), provider.GetRequiredService<IHostApplicationLifetime>(), onReady));
        return builder;
    }

    /// <summary>Registers the host's modules for injection.</summary>
    public static IServiceCollection AddElectron(this IServiceCollection services)
    {
        return services.AddSingleton(Electron.WindowManager);
    }

    private sealed class ElectronStarter(IServer server, IHostApplicationLifetime lifetime, Func<Task> onReady) : IHostedService
    {
        public Task StartAsync(CancellationToken cancellationToken)
        {
            lifetime.ApplicationStarted.Register(async () =>
            {
                Electron.Address = server.Features.Get<IServerAddressesFeature>()?.Addresses.FirstOrDefault() ?? string.Empty;
                Electron.App.Lifetime = lifetime;
                await onReady();
            });
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
