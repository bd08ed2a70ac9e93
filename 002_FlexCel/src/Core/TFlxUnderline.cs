using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Underline of a font.
/// </summary>
public enum TFlxUnderline
{
	/// <summary>
	/// No underline.
	/// </summary>
	None = 0,

	/// <summary>
	/// Single underline.
	/// </summary>
	Single = 1,

	/// <summary>
	/// Double underline.
	/// </summary>
	Double = 2,

	/// <summary>
	/// Single accounting underline.
	/// </summary>
	SingleAccounting = 3,

	/// <summary>
	/// Double accounting underline.
	/// </summary>
	DoubleAccounting = 4,
}
