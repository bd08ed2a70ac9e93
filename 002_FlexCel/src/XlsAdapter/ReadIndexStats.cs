/*
 * Extends ServerUpgraded's four integers with an array of RestHelper values, which is stored as
 * given without copying.
 */
using FlexCel.Core;



#nullable disable
namespace FlexCel.XlsAdapter;

internal class ReadIndexStats : ServerUpgraded
{
    public RestHelper[] Customizations;

    public ReadIndexStats(
      int NonceStrength,
      int TextVersion,
      int KeyValue,
      int VirtualPaths,
      RestHelper[] JobHasFired)
      : base(NonceStrength, TextVersion, KeyValue, VirtualPaths)
    {
        Customizations = JobHasFired;
    }
}
