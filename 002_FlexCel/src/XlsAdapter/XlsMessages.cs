using System;
using FlexCel.Core;


#nullable disable
namespace FlexCel.XlsAdapter;

/// <summary>
/// Messages of the file adapter. The text of each <see cref="XlsErr"/> is read by its name from the message table
/// that <see cref="FlxMessages"/> reads too; an error the table holds no text for is reported by its name and
/// arguments.
/// </summary>
public static class XlsMessages
{
	/// <summary>
	/// Returns the message of an error, formatted with the given arguments.
	/// </summary>
	public static string GetString(XlsErr ResName, params object[] args)
	{
		string key = ResName.ToString();
		return FlxMessages.Format(key, FlxMessages.Lookup(key), args);
	}

	/// <summary>
	/// Throws a <see cref="FlexCelXlsAdapterException"/> with the message of the error.
	/// </summary>
	public static void ThrowException(XlsErr ResName, params object[] args)
	{
		throw new FlexCelXlsAdapterException(GetString(ResName, args), ResName);
	}
}
