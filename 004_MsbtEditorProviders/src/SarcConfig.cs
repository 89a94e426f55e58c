/*
 * Holds SARC settings: whether to check file alignment before saving, and the alignment table used
 * both for that check and for writing. Merge layers another SarcConfig over this one.
 */
using AeonSake.NintendoTools.FileFormats;
using MsbtEditor.Core;

namespace MsbtEditor.Providers
{
    public sealed class SarcConfig : ConfigBase
    {
        public bool CheckAlignment { get; set; } = false;

        /// <summary>Alignment table specifying alignment requirements of contained files.</summary>
        public AlignmentTable Alignment { get; set; } = new();

        public override void Merge(ConfigBase other)
        {
            // Config types other than SarcConfig are ignored, and in that case base.Merge is not
            // called either.
            if (other is not SarcConfig config)
                return;

            Alignment.Merge(config.Alignment);
            CheckAlignment = config.CheckAlignment;

            base.Merge(other);
        }
    }
}
