using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Strength of a theme formatting (line, fill or effect) taken from a style matrix.
/// </summary>
public enum TFormattingType
{
	/// <summary>
	/// No formatting.
	/// </summary>
	None = 0,

	/// <summary>
	/// Subtle formatting.
	/// </summary>
	Subtle = 1,

	/// <summary>
	/// Moderate formatting.
	/// </summary>
	Moderate = 2,

	/// <summary>
	/// Intense formatting.
	/// </summary>
	Intense = 3,

	/// <summary>
	/// Formatting chosen automatically.
	/// </summary>
	Automatic = 4,

	/// <summary>
	/// Formatting is hidden.
	/// </summary>
	Hidden = 5,
}
