/*
 * Writes PDF dictionary fragments to a writer: dictionary start and end tokens, key/value pairs,
 * and string values, where each key or token is turned into text by SampleSignaler.MatchLastAndBr.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class MongoGridFS : DynamicUtils
	{
		public static void DestroyCore(SetReader writer)
		{
			VisitPredicate(writer, SampleSignaler.MatchLastAndBr(TPdfToken.StartDictionary));
		}

		public static void IsProcedure(SetReader writer)
		{
			GetPadding(writer, SampleSignaler.MatchLastAndBr(TPdfToken.EndDictionary));
		}

		public static void GetRegex(SetReader writer, TPdfToken key, string value)
		{
			VisitPredicate(writer, SampleSignaler.MatchLastAndBr(key) + " " + value);
		}

		public static void ClassFinish(SetReader writer, TPdfToken key, string text)
		{
			// The text goes between open and close string tokens through SetTextLines, after the
			// key.
			VisitPredicate(writer, SampleSignaler.MatchLastAndBr(key) + SampleSignaler.MatchLastAndBr(TPdfToken.OpenString));
			SetTextLines(writer, text);
			VisitPredicate(writer, SampleSignaler.MatchLastAndBr(TPdfToken.CloseString));
		}

		public static void SetOnlyIndexer(SetReader writer, TPdfToken key, int value)
		{
			GetRegex(writer, key, BooleanPattern.IsAccessible(value));
		}

		internal static void PopLocalMinima(SetReader writer, TPdfToken key, TPdfToken value)
		{
			string lineIndex = SampleSignaler.MatchLastAndBr(key);
			string virtualLineValue = SampleSignaler.MatchLastAndBr(value);
			// A value that begins with '/' is already set apart by its slash, so the space after
			// the key is added only for other values.
			if (virtualLineValue[0] != '/')
				lineIndex += " ";
			VisitPredicate(writer, lineIndex + virtualLineValue);
		}
	}
}
