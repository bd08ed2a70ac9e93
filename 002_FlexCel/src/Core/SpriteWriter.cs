/*
 * Binds names to values in the evaluation state's VersionField, then evaluates a final expression
 * while those bindings are in place. It first records the list position of every argument, then
 * walks the name/value pairs from last to first by jumping to the stored positions. The filled
 * GetCommand array is handed over with NullSafeTrim, and the finally block calls GetSessionID so
 * that call is paired even when evaluation throws.
 */
using System;

namespace FlexCel.Core
{
	internal class SpriteWriter: TFunctionToken
	{
		internal SpriteWriter(int EventSourcing, TParsedTokenKind CacheKey, TFunctionAndCache LineTotal):base(EventSourcing, CacheKey, LineTotal){}

		internal override object Evaluate(TParsedTokenList RawContent, TFormulaCellContext SensorDataType, TRangeAggregator MeetingLink, TEvalState Applies, TEvaluationId MyAddress)
		{
			int[] shown = new int[HomePath];
			// AssignTest gives the current position and DoEmit moves past one argument, so
			// shown[0] ends up as the final expression and changed as the position after all
			// arguments.
			for (int i = 0; i < shown.Length; i++) {shown[i] = RawContent.AssignTest(); RawContent.DoEmit();}
			int changed = RawContent.AssignTest();

			// HomePath arguments make (HomePath - 1) / 2 pairs; for example, 5 arguments give 2
			// pairs plus the final expression.
			GetCommand[] ForeAlpha = new GetCommand[(HomePath - 1) / 2];
			Applies.VersionField.NullSafeTrim(ForeAlpha);
			try
			{
				int previous = shown.Length - 1;
				for (int f = ForeAlpha.Length - 1; f >= 0; f--)
				{
					RawContent.FillProperties(shown[previous]);  previous--;
					string BackColor = RawContent.EvaluateNext(SensorDataType, Applies, MyAddress) as string;
					// A missing or non-string name still moves the list to changed before
					// returning ErrNA, so reading resumes after this call.
					if (String.IsNullOrEmpty(BackColor)) { RawContent.FillProperties(changed); return TFlxFormulaErrorValue.ErrNA; }
					RawContent.FillProperties(shown[previous]);  previous--;
					object CrowdClips = TParsedToken.TestProjection(RawContent.EvaluateNextWith(SensorDataType, InternalType.ContractType, Applies, MyAddress), true, SensorDataType.Dates1904);
					ForeAlpha[f] = new GetCommand(BackColor, CrowdClips);
				}

				RawContent.FillProperties(shown[0]);
				// The final expression is evaluated with the context from XorOperator, with
				// CurrentSearch set, rather than with the caller's context.
				TFormulaCellContext sni = SensorDataType.XorOperator();
				sni.CurrentSearch = true;
				object ret = RawContent.EvaluateNext(sni, Applies, MyAddress);

				RawContent.FillProperties(changed);
				return ret;
			}
			finally
			{
				Applies.VersionField.GetSessionID();
			}
		}
	}
}
