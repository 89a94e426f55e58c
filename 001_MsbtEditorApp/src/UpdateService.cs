/*
 * Looks for newer versions by combining a JSON release list fetched over HTTP with a Velopack
 * update feed for this runtime identifier, then downloads and applies the update. Check, Install
 * and Restart form a sequence guarded by State: Check can reach NewVersionFound, Install then
 * moves to UpdateDone, and Restart closes every window before Velopack applies the update.
 * _updateInfo keeps the Velopack result of the last check for the two later steps. State and
 * Progress raise their events only on a real change. Progress is -1 while checking or restarting
 * and counts up to 100 while downloading.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using MsbtEditor.Core;
using Velopack;
using Velopack.Exceptions;
using Velopack.Locators;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace MsbtEditor.App;

internal sealed partial class UpdateService : IUpdateService
{
    private const string UpdateFileUrl = "https://files.example/msbt-editor";
    private const string ReleaseInfoUrl = "https://gitlab.com/api/v4/projects/00000000/releases";
    private const string ReleasePagePrefix = "https://gitlab.com/example-dev/msbt-editor/-/releases/";
    
    private readonly string _releaseInfoUrl;
    private readonly IWindowManager _windowManager;
    private readonly IHttpClientFactory _clientFactory;
    private readonly IAppInfo _appInfo;
    private readonly UpdateManager _updateManager;
    private readonly Microsoft.Extensions.Logging.ILogger<UpdateService> _logger;

    private Velopack.UpdateInfo? _updateInfo;
    private UpdateState _state;
    private int _progress;

    public UpdateService(IWindowManager windowManager, IHttpClientFactory clientFactory, IAppInfo appInfo, ISettingsProvider<UpdateSettings> settings, Microsoft.Extensions.Logging.ILogger<UpdateService> logger, IConfiguration configuration)
    {
        _windowManager = windowManager;
        _clientFactory = clientFactory;
        _appInfo = appInfo;
        _logger = logger;
        // The settings UpdateReleaseInfoUrl and UpdateFeedUrl point the check at another server.
        _releaseInfoUrl = configuration["UpdateReleaseInfoUrl"] ?? ReleaseInfoUrl;
        // The channel is the runtime identifier from GetRid, for example "win-x64", so each OS and
        // architecture pair reads its own feed channel.
        var options = new UpdateOptions { ExplicitChannel = GetRid() };
        var locator = VelopackLocator.CreateDefaultForPlatform();
        _updateManager = new UpdateManager(configuration["UpdateFeedUrl"] ?? UpdateFileUrl, options, locator);

        if (settings.CurrentValue.CheckOnStart)
        {
            // The task is discarded, so construction does not wait for the network.
            _ = Check();
        }
    }

    public UpdateInfo? UpdateInfo { get; private set; }

    public UpdateState State
    {
        get => _state;
        private set
        {
            if (_state == value)
            {
                return;
            }

            _state = value;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public int Progress
    {
        get => _progress;
        private set
        {
            if (_progress == value)
            {
                return;
            }

            _progress = value;
            ProgressChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler? StateChanged;

    public event EventHandler? ProgressChanged;

    public async Task Check()
    {
        // Depends on the declaration order of UpdateState: any state after NewVersionFound, except
        // CheckFailed, makes Check return at once, so a check cannot break into a download or
        // restart.
        if (State is > UpdateState.NewVersionFound and not UpdateState.CheckFailed)
        {
            return;
        }

        Progress = -1;
        UpdateInfo = null;
        State = UpdateState.Checking;

        UpdateData[] releaseEntries = [];
        try
        {
            using var client = _clientFactory.CreateClient();
            var json = await client.GetStringAsync(_releaseInfoUrl);

            if (string.IsNullOrEmpty(json))
            {
                // A failed release list does not end the check. The feed is still queried, and a
                // later successful result overwrites this state.
                State = UpdateState.CheckFailed;
                _logger.LogError("Failed to fetch GitLab releases.");
            }
            else
            {
                // Web options match property names case-insensitively in camel case, so the
                // snake_case fields need the JsonPropertyName attributes on UpdateData.
                releaseEntries = JsonSerializer.Deserialize<UpdateData[]>(json, JsonSerializerOptions.Web) ?? [];
            }
        }
        catch (Exception ex)
        {
            State = UpdateState.CheckFailed;
            _logger.LogError(ex, "Failed to fetch or parse GitLab releases.");
        }
        
        Velopack.UpdateInfo? updateInfo = null;
        var checkFailed = false;
        try
        {
            updateInfo = await _updateManager.CheckForUpdatesAsync();
        }
        catch (NotInstalledException)
        {
            checkFailed = true;
            State = UpdateState.CheckFailed;
            _logger.LogWarning("Application is not installed, cannot check for update.");
        }
        catch (Exception ex)
        {
            checkFailed = true;
            State = UpdateState.CheckFailed;
            _logger.LogError(ex, "Failed to check for update.");
        }

        // Without a version from the update manager, the app info version is used with empty
        // prerelease and metadata parts.
        var currentVersion = _updateManager.CurrentVersion
                             ?? new SemanticVersion(
                                 _appInfo.Version.Major,
                                 _appInfo.Version.Minor,
                                 _appInfo.Version.Patch,
                                 string.Empty,
                                 string.Empty);
        var latestVersion = updateInfo?.TargetFullRelease.Version ?? currentVersion;
        UpdateData? updateData = null;

        foreach (var release in releaseEntries)
        {
            // A tag such as "v1.3.0" parses as 1.3.0. Because the comparison is >=, a release
            // equal to the feed target still supplies the details. Example: current 1.2.0, feed
            // target 1.3.0, releases v1.3.0 and v1.2.5: latest stays 1.3.0 with v1.3.0's data, and
            // v1.2.5 is ignored.
            if (SemanticVersion.TryParse(release.TagName.TrimStart('v'), out var version)
                && version.CompareTo(latestVersion) >= 0)
            {
                latestVersion = version;
                updateData = release;
            }
        }
        
        var updateAvailable = latestVersion.CompareTo(currentVersion) > 0;
        // When the feed failed, latestVersion starts at the current version, so any listed release
        // at or above it still yields a result. Only when none matches does the check end as
        // failed.
        if (checkFailed && updateData == null)
        {
            State = UpdateState.CheckFailed;
            return;
        }
        
        // No matching release, so an entry is made up. A newer feed version gets an empty hash,
        // otherwise the running build's hash is used. TagName stays empty, so the release link is
        // only the prefix.
        updateData ??= new UpdateData
        {
            Name = $"Version {latestVersion}",
            Commit = new CommitData { Id = updateAvailable ? string.Empty : _appInfo.Version.Hash }
        };

        _updateInfo = updateInfo;
        UpdateInfo = new UpdateInfo
        {
            Version = new VersionInfo
            {
                Major = latestVersion.Major,
                Minor = latestVersion.Minor,
                Patch = latestVersion.Patch,
                Hash = updateData.Commit?.Id ?? string.Empty
            },
            Title = updateData.Name,
            Description = ParseUpdateDescription(updateData.Description),
            ReleasedTime = updateData.ReleasedAt,
            ReleaseLink = ReleasePagePrefix + updateData.TagName,
            ManualDownloadOnly = updateInfo == null
        };
        State = updateAvailable ? UpdateState.NewVersionFound : UpdateState.Idle;
    }

    public async Task Install()
    {
        var info = _updateInfo;
        // Install is allowed after a find, to retry a failed download, or to download again once
        // done.
        if (State is not (UpdateState.NewVersionFound or UpdateState.DownloadFailed or UpdateState.UpdateDone)
            || info == null)
        {
            return;
        }

        try
        {
            Progress = 0;
            State = UpdateState.Downloading;
            await _updateManager.DownloadUpdatesAsync(info, value => Progress = value);
            Progress = 100;
            State = UpdateState.UpdateDone;
        }
        catch (Exception ex)
        {
            State = UpdateState.DownloadFailed;
            _logger.LogError(ex, "Failed to download update.");
        }
    }

    public async Task Restart()
    {
        var info = _updateInfo;
        if (State is not UpdateState.UpdateDone || info == null)
        {
            return;
        }

        Progress = -1;
        State = UpdateState.Restarting;

        try
        {
            // A snapshot is iterated so that changes to the manager's list during the awaits do
            // not disturb the loop.
            var windows = _windowManager.Handles.ToArray();
            foreach (var window in windows)
            {
                var result = await window.Close();
                // One vetoed close stops the restart and returns to UpdateDone so it can be tried
                // again. Windows already closed stay closed.
                if (result)
                {
                    State = UpdateState.UpdateDone;
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            State = UpdateState.UpdateDone;
            _logger.LogError(ex, "Failed to close all open windows to restart application.");
            return;
        }

        try
        {
            // Velopack waits for this process to exit and then applies the downloaded update.
            _updateManager.WaitExitThenApplyUpdates(info);
        }
        catch (Exception ex)
        {
            State = UpdateState.UpdateDone;
            _logger.LogError(ex, "Failed to restart application.");
        }
    }

    /// <summary>
    /// Builds "os-arch", for example "osx-arm64". Any other OS yields "unknown-" plus the
    /// architecture.
    /// </summary>
    private static string GetRid()
    {
        var os = "unknown";
        if (OperatingSystem.IsWindows())
        {
            os = "win";
        }
        else if (OperatingSystem.IsMacOS())
        {
            os = "osx";
        }
        else if (OperatingSystem.IsLinux())
        {
            os = "linux";
        }

        var architecture = RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();
        return $"{os}-{architecture}";
    }

    private static string ParseUpdateDescription(string description)
    {
        // Everything from the last blank line onward is cut off, backticks become double quotes,
        // and Markdown links are reduced to their text. Example: "Fixed [bug](#12)\n\nFull
        // changelog" becomes "Fixed bug". A description with no blank line is kept whole.
        var summaryIndex = description.LastIndexOf("\n\n", StringComparison.InvariantCulture);
        if (summaryIndex > -1)
        {
            description = description[..summaryIndex];
        }
        
        description = description
            .Replace('`', '"');
        return LinkRegex().Replace(description, match => match.Groups[1].Value)
            .Trim();
    }

    /// <summary>
    /// Only targets made of the listed characters match, so a link containing "?" or "=" is left as
    /// written.
    /// </summary>
    [GeneratedRegex(@"\[([^\]]+)\]\(([a-zA-Z0-9#\-_/.:]+)\)")]
    private static partial Regex LinkRegex();

    /// <summary>
    /// One entry of the release JSON array. Absent fields keep their defaults, for example an empty
    /// TagName, which makes parsing fail and the entry be skipped.
    /// </summary>
    private class UpdateData
    {
        public string Name { get; set; } = string.Empty;
        
        [JsonPropertyName("tag_name")]
        public string TagName { get; set; } = string.Empty;
        
        public string Description { get; set; } = string.Empty;
        
        [JsonPropertyName("released_at")]
        public DateTime ReleasedAt { get; set; }
        
        public CommitData? Commit { get; set; }
    }

    private class CommitData
    {
        public string Id { get; set; } = string.Empty;
    }
}
