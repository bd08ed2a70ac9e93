using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Texts of the core engine that are not errors. Each name is the key of its text in the message table.
/// </summary>
public enum FlxMessage
{
	/// <summary>
	/// Default name of a chart series, followed by its number.
	/// </summary>
	TxtSeries,

	/// <summary>
	/// Text for times before noon.
	/// </summary>
	TxtDefaultTimeAMString,

	/// <summary>
	/// Text for times after noon.
	/// </summary>
	TxtDefaultTimePMString,
}
