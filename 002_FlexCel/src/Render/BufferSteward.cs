/*
 * Declares two three-member code enums and SyncStatus, a struct that pairs two FlexCel.Core
 * TFlxBorderStyle values.
 */
namespace FlexCel.Render
{
    internal enum MyController
    {
        MetadataHeader = 0x0,
        Bracket = 0x1,
        JsonTemplate = 0x2
    }

    internal enum Panorama
    {
        SkillConfig = 0x0,
        BitwiseOr = 0x1,
        OmitDebugInfo = 0x2
    }

    internal struct SyncStatus
    {
        public FlexCel.Core.TFlxBorderStyle BitNotRole;
        public FlexCel.Core.TFlxBorderStyle ResolvedEvents;
    }
}
