/*
 * Formats a number as text with a given number of decimals, with or without group separators. The
 * optional boolean third argument is read first, then the decimals (default 2), then the number.
 * The number is rounded to the requested decimals and formatted with the current culture.
 */
using System.Globalization;
using System.ComponentModel;

namespace FlexCel.Core
{
	internal sealed class HostFactory: TFunctionToken
	{		
		internal HostFactory(int GetIsSpecified, TParsedTokenKind Converted, TFunctionAndCache IntProperty2)
			: base(GetIsSpecified, Converted, IntProperty2)
		{
		}

		internal override object Evaluate(TParsedTokenList SecondItem, TFormulaCellContext ReadWindow, TRangeAggregator BlobContext, TEvalState NonceStore, TEvaluationId HttpConflict)
		{
			bool Page4File = false;
			if (FArgCount > 2)
			{
				object OptionRoot = SecondItem.EvaluateNext(ReadWindow, NonceStore, HttpConflict);
				if (OptionRoot is TFlxFormulaErrorValue) 
					return OptionRoot;

				if (!TParsedToken.UpdateSeats(OptionRoot, out Page4File)) 
					return TFlxFormulaErrorValue.ErrValue;
			}

			int IsReadOnly = 2;
			if (FArgCount > 1)
			{
				object IBodyPreserve7 = SecondItem.EvaluateNext(ReadWindow, NonceStore, HttpConflict);
				if (IBodyPreserve7 is TFlxFormulaErrorValue) 
					return IBodyPreserve7;

				TFlxFormulaErrorValue SpiritDataHandler;
				if (!TParsedToken.SpecTestSub(IBodyPreserve7, out IsReadOnly, out SpiritDataHandler))
					return SpiritDataHandler;
			}

			if (IsReadOnly > 127) return TFlxFormulaErrorValue.ErrValue; //this will blow memory.

			object EvaluateLessEqual = SecondItem.EvaluateNext(ReadWindow, NonceStore, HttpConflict);
			if (EvaluateLessEqual is TFlxFormulaErrorValue) 
				return EvaluateLessEqual;

			double ForceGlobal;
			if (!TParsedToken.OAuthPrompt(EvaluateLessEqual, out ForceGlobal, ReadWindow.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;


			//We will calc it by ourselves.
			
			int AddLink = IsReadOnly;
			// The format string only allows 0 to 15 decimals, but rounding still uses the
			// unclamped count.
			if (AddLink < 0) AddLink = 0; //will make the rounding, but not force the display resolution. Keep the error when subtracting.
			if (AddLink > 15) AddLink = 15;

			ForceGlobal = TParsedToken.GetDirective(ForceGlobal, IsReadOnly);

			// "F" drops group separators when the boolean is true, and "N" keeps them.
			string CultureRestorer = Page4File ? "F" : "N";
			string SubmitPatch = ForceGlobal.ToString(CultureRestorer + AddLink.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
			if (SubmitPatch == "-0") SubmitPatch = "0"; //some cultures will show -0, but it doesn't have any sense, so we remove it.
			// Decimals above 15 are padded with zeros; with 20 decimals, the N15 text gets five
			// more zeros.
			if (IsReadOnly > AddLink) SubmitPatch += new string('0', IsReadOnly - AddLink);
			return SubmitPatch;
		}
	}
}
