namespace FlexCel.Render;
/// <summary>
/// Specify which borders to paint a sheet selector.
/// </summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1714:FlagsEnumsShouldHavePluralNames")] 
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1069:EnumsShouldNotHaveDuplicatedValues")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
[System.Flags]
#pragma warning disable CA1008 // Enums should have zero value
public enum TSheetSelectorPosition
#pragma warning restore CA1008 // Enums should have zero value
{
	/// <summary>
	/// A sheet selector will be painted at the left.
	/// </summary>
	Left = 0x1,

	/// <summary>
	/// A sheet selector will be painted at the right.
	/// </summary>
	Right = 0x2,

	/// <summary>
	/// A sheet selector will be painted at the top.
	/// </summary>
	Top = 0x4,

	/// <summary>
	/// A sheet selector will be painted at the bottom.
	/// </summary>
	Bottom = 0x8,

	/// <summary>
	/// No sheet selector.
	/// </summary>
	None = 0,
}
