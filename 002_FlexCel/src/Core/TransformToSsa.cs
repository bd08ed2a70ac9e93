/*
 * Repeats a text a given number of times. The count is evaluated first and must convert to an int
 * and be non-negative. The second argument is turned into text and appended count times, so a
 * count of 0 gives an empty string.
 */
using System.Text;

namespace FlexCel.Core
{
	internal sealed class TransformToSsa: TFunctionToken
	{

		internal TransformToSsa(TParsedTokenKind Compress, TFunctionAndCache IsString): base(2, Compress, IsString)
		{
			
		}

		internal override object Evaluate(TParsedTokenList IsDefaultValue, TFormulaCellContext Previous, TRangeAggregator ErrorMessages, TEvalState OriginalItems, TEvaluationId CommandType)
		{
			object Formed4_7 = IsDefaultValue.EvaluateNext(Previous, OriginalItems, CommandType);
			if (Formed4_7 is TFlxFormulaErrorValue) return Formed4_7;

			if (!TParsedToken.ApplyInputType(Formed4_7, out int ModifiedClass2, out TFlxFormulaErrorValue State6)) return State6;
			if (ModifiedClass2 < 0) return TFlxFormulaErrorValue.ErrValue;

			object MessageTypeHints = IsDefaultValue.EvaluateNext(Previous, OriginalItems, CommandType);
			if (MessageTypeHints is TFlxFormulaErrorValue) return MessageTypeHints;

			string FontCacheBasePath = ReactiveList.ValueToText(MessageTypeHints);
			// A result longer than 32767 characters is #VALUE!.
			if ((long)FontCacheBasePath.Length*ModifiedClass2 > 32767) return TFlxFormulaErrorValue.ErrValue;
			// The limit check multiplies in long so a huge count cannot wrap around int; "ab"
			// repeated 20000 times is 40000 characters and fails. A product that passes is small
			// enough to size the builder.
			var Distribution6 = new StringBuilder(FontCacheBasePath.Length*ModifiedClass2+1);

			for (int Initiator = 0; Initiator < ModifiedClass2; Initiator++)
				Distribution6.Append(FontCacheBasePath);

			return Distribution6.ToString();
		}
	}
}
