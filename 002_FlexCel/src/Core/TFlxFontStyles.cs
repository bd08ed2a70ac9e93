using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Styles of a font. They can be combined.
/// </summary>
[Flags]
public enum TFlxFontStyles
{
	/// <summary>
	/// No style.
	/// </summary>
	None = 0,

	/// <summary>
	/// Same as None.
	/// </summary>
	Normal = None,

	/// <summary>
	/// Bold.
	/// </summary>
	Bold = 1,

	/// <summary>
	/// Italic.
	/// </summary>
	Italic = 2,

	/// <summary>
	/// Struck out.
	/// </summary>
	StrikeOut = 4,

	/// <summary>
	/// Superscript.
	/// </summary>
	Superscript = 8,

	/// <summary>
	/// Subscript.
	/// </summary>
	Subscript = 16,

	/// <summary>
	/// Outline (Mac only).
	/// </summary>
	Outline = 32,

	/// <summary>
	/// Shadow (Mac only).
	/// </summary>
	Shadow = 64,

	/// <summary>
	/// Condensed.
	/// </summary>
	Condense = 128,

	/// <summary>
	/// Extended.
	/// </summary>
	Extend = 256,
}
