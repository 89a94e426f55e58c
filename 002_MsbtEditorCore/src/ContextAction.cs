/*
 * Describes one clickable action: its label, an optional icon, a sort position, an async click
 * handler, and an Active flag that defaults to true.
 */
using AeonSake.Blazor.Icons;

namespace MsbtEditor.Core;

public sealed class ContextAction
{
    public required string Label { get; init; }

    public IIconBuilder? Icon { get; init; }

    public int Order { get; init; }

    public Func<Task>? OnClick { get; init; }

    public bool Active { get; init; } = true;
}
