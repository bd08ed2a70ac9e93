/*
 * Names ten consecutive integer values, 0 to 9, with no gaps, so each value from 0 to 9 has
 * exactly one name.
 */
namespace FlexCel.XlsAdapter
{
    internal enum ActionHandlers
    {
        Subsystems = 0,
        YubicoPanel = 1,
        DefaultWeight = 2,
        ProvRsaFull = 3,
        ConfigItems = 4,
        RegSave = 5,
        LastChange = 6,
        Covariant = 7,
        Installer = 8,
        ReadName = 9
    }
}
