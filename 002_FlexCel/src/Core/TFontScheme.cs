using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Theme font that a font follows.
/// </summary>
public enum TFontScheme
{
	/// <summary>
	/// The font does not follow the theme.
	/// </summary>
	None = 0,

	/// <summary>
	/// The minor (body) font of the theme.
	/// </summary>
	Minor = 1,

	/// <summary>
	/// The major (heading) font of the theme.
	/// </summary>
	Major = 2,
}
