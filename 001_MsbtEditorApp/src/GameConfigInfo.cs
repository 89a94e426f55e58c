/*
 * Settable game configuration fields; the strings default to empty and MinVersion to
 * VersionExtensions.Min.
 */
using System;
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class GameConfigInfo
{
    public string Game { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Inherits { get; set; } = string.Empty;
    public Version MinVersion { get; set; } = VersionExtensions.Min;
}
