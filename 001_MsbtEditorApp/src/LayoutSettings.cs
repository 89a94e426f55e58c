/*
 * Holds the layout flag for showing the file path, on by default.
 */
using System.Text.Json.Serialization;
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class LayoutSettings
{
    public bool ShowFilePath { get; set; } = true;
}
