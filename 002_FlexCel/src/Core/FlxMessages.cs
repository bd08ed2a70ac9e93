using System;
using System.Globalization;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Messages of the core engine. The text of each <see cref="FlxErr"/> and <see cref="FlxMessage"/> is read, by its
/// name, from the message table in FlexCel.Resources.
/// </summary>
public static class FlxMessages
{
	private static readonly global::FlexCel.Resources.MessageTexts Table = new global::FlexCel.Resources.MessageTexts();

	/// <summary>
	/// Returns the text of a key, or null when the table has none for it.
	/// </summary>
	internal static string Lookup(string key)
	{
		try
		{
			return Table.GetText(key);
		}
		catch (Exception)
		{
			return null; //the table throws for keys it does not hold.
		}
	}

	/// <summary>
	/// Formats a message with its arguments. A key that the table does not hold gives the key followed by the
	/// arguments, so no information is lost.
	/// </summary>
	internal static string Format(string key, string template, object[] args)
	{
		if (template == null)
		{
			if (args == null || args.Length == 0) return key;
			string[] s = new string[args.Length];
			for (int i = 0; i < args.Length; i++) s[i] = Convert.ToString(args[i], CultureInfo.CurrentCulture);
			return key + ": " + String.Join(", ", s);
		}

		if (args == null || args.Length == 0) return template;
		return String.Format(CultureInfo.CurrentCulture, template, args);
	}

	/// <summary>
	/// Returns the message of an error, formatted with the given arguments.
	/// </summary>
	public static string GetString(FlxErr ResName, params object[] args)
	{
		string key = ResName.ToString();
		return Format(key, Lookup(key), args);
	}

	/// <summary>
	/// Returns a text, such as the default name of a series, formatted with the given arguments.
	/// </summary>
	public static string GetString(FlxMessage ResName, params object[] args)
	{
		string key = ResName.ToString();
		return Format(key, Lookup(key), args);
	}

	/// <summary>
	/// Throws a <see cref="FlexCelCoreException"/> with the message of the error.
	/// </summary>
	public static void ThrowException(FlxErr ResName, params object[] args)
	{
		throw new FlexCelCoreException(GetString(ResName, args), ResName);
	}

	/// <summary>
	/// Throws a <see cref="FlexCelCoreException"/> for a conditional format that
	/// <see cref="TConditionalFormat.CheckIsValid"/> rejects: the message is the one of the <see cref="CondFmtError"/>,
	/// read by its name like the others.
	/// </summary>
	public static void ThrowException(CondFmtError ResName, params object[] args)
	{
		string key = ResName.ToString();
		throw new FlexCelCoreException(Format(key, Lookup(key), args), FlxErr.ErrInvalidValue);
	}

	/// <summary>
	/// Throws a <see cref="FlexCelCoreException"/> with the message of the error and the exception that caused it.
	/// </summary>
	public static void ThrowException(Exception inner, FlxErr ResName, params object[] args)
	{
		throw new FlexCelCoreException(GetString(ResName, args), ResName, inner);
	}
}
