/*
 * Internal enum of four members; declaration order sets their implicit values.
 */
namespace FlexCel.Report
{
	internal enum ToggleSwitch
	{
        ToAdd,
        NoRepeat,
        WaitTimeout,
        AssetPath,

	}
}
