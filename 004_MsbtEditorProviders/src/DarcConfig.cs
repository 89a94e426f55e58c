/*
 * Holds per-game DARC settings: the alignment table used when writing, and whether to verify
 * alignment before saving.
 */
using AeonSake.NintendoTools.FileFormats;
using MsbtEditor.Core;

namespace MsbtEditor.Providers;

/// <summary>
/// Configuration settings for Darc container files.
/// </summary>
public sealed class DarcConfig : ConfigBase
{
    public AlignmentTable Alignment { get; set; } = new();
    
    public bool CheckAlignment { get; set; } = false;
    
    /// <summary>
    /// Anything but a DarcConfig is ignored, base fields included. Alignment is merged while
    /// CheckAlignment is simply overwritten.
    /// </summary>
    public override void Merge(ConfigBase other)
    {
        if (other is not DarcConfig config)
        {
            return;
        }
        
        Alignment.Merge(config.Alignment);
        CheckAlignment = config.CheckAlignment;
        base.Merge(other);
    }
}
