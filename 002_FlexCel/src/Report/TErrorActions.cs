namespace FlexCel.Report;

/// <summary>
/// Determines the behavior when an error is find while parsing a template..
/// </summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1714:FlagsEnumsShouldHavePluralNames")] 
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1069:EnumsShouldNotHaveDuplicatedValues")]
[System.Flags]
#pragma warning disable CA1008 // Enums should have zero value
public enum TErrorActions
#pragma warning restore CA1008 // Enums should have zero value
{

	/// <summary>
	/// Raise an error when there are too many page breaks.
	/// </summary>
	ErrorOnTooManyPageBreaks = 0x0001,

	/// <summary>
	/// Do not take any action. 
	/// </summary>
	None = 0x0000
}
