/*
 * Writes the header of a PDF stream object in a fixed order. It writes the dictionary opener, then
 * a Length entry whose value is the CallObj token formatted with the given number, then any extra
 * entries, an optional FlateDecode filter, the dictionary closer and the stream keyword.
 * ImportInto and ParseArguments pass null for the optional parts. After the stream data, GetLambda
 * writes a newline and endstream.
 */
#nullable enable
using System.Buffers;
using FlexCel.Core;

namespace FlexCel.Pdf;

internal static class GuidUtil
{
	public static void ImportInto(SecondChrome writer, int length, bool compress)
	{
		ParseArguments(writer, length, compress, null, null);
	}

	public static void ParseArguments(SecondChrome writer, int length, bool compress, TPdfToken[]? keys, string[]? values)
	{
		ParseGateCall(writer, length, compress, keys, values, null);
	}

	public static void ParseGateCall(SecondChrome writer, int length, bool compress, TPdfToken[]? keys, string[]? values, bool[]? quoted)
	{
		NLogApiMerger.GetTokenSecret(writer);
		HtmlOptions.ClearHandlers(writer, TPdfTokens.GetString(TPdfToken.LengthName) + " ");
		BodyExpr.ConvertEnum(writer, length);
		if (keys != null)
		{
			// keys and values are read by the same index, so values must be at least as long as
			// keys, and so must quoted when it is given.
			for (int i = 0; i < keys.Length; i++)
			{
				// A true quoted entry writes the value between string delimiters through
				// ScanGetter; otherwise the value text follows the key after a space.
				if (quoted == null || !quoted[i])
				{
					NLogApiMerger.Intercept(writer, keys[i], values![i]);
				}
				else
				{
					NLogApiMerger.ScanGetter(writer, keys[i], values![i]);
				}
			}
		}
		if (compress)
		{
			ReadMapping(writer);
		}
		NLogApiMerger.AddFieldLayout(writer);
		GetTokenName(writer);
	}

	public static void ReadMapping(SecondChrome writer)
	{
		NLogApiMerger.HandleCreated(writer, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
	}

	public static void GetTokenName(SecondChrome writer)
	{
		HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.Stream));
	}

	public static void GetLambda(SecondChrome writer)
	{
		HtmlOptions.ClearHandlers(writer, TPdfTokens.NewLine);
		HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.EndStream));
	}
}
