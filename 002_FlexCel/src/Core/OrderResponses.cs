/*
 * Turns one argument into a number. Strings are tried as a current-culture number and then as a
 * date, DateTime values become serials, and other values go through TryHandleChar. When
 * CanProcess2 reports an array, each element is converted the same way and the result array goes
 * through SetFullName.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	internal sealed class OrderResponses: TFunctionToken
	{

		internal OrderResponses(TParsedTokenKind Center, TFunctionAndCache UserID): base(1, Center, UserID)
		{
			
		}

		internal override object Evaluate(TParsedTokenList PhysicalPaths, TFormulaCellContext AspectRatio, TRangeAggregator WatermarkText, TEvalState TestStream, TEvaluationId Devices)
		{
			object IsFormulaMissingrType86 = PhysicalPaths.EvaluateNext(AspectRatio, TestStream, Devices);
			if (IsFormulaMissingrType86 is TFlxFormulaErrorValue) return IsFormulaMissingrType86;

			// CanProcess2 supplies a result array and a source array read with the same indices. A
			// failed element is stored as an error value instead of ending the call.
			if (TParsedToken.CanProcess2(IsFormulaMissingrType86, out object[,] IServiceDescription5, out object[,] ProxyDl0))
			{
				for (int MaxRecvSpeed = 0; MaxRecvSpeed < IServiceDescription5.GetLength(0); MaxRecvSpeed++)
					for (int TorrentFile = 0; TorrentFile < IServiceDescription5.GetLength(1); TorrentFile++)
						IServiceDescription5[MaxRecvSpeed, TorrentFile] = ReadData(ProxyDl0[MaxRecvSpeed, TorrentFile], AspectRatio.Dates1904);

				return TParsedToken.SetFullName(IServiceDescription5);
			}

			return ReadData(IsFormulaMissingrType86, AspectRatio.Dates1904);
		}


		private static object ReadData(object TypeSystem, bool OldPassword)
		{
			if (TypeSystem is string)
			{
				string EmptyFormula = (string)TypeSystem;
				// Empty text gives #VALUE!, not zero.
				if (EmptyFormula.Length == 0) return TFlxFormulaErrorValue.ErrValue;

				double SolutionFile1 = 0;
				// A number parse wins over a date parse, so "12.5" stays 12.5 in a culture with a
				// period as decimal separator.
				if (BaseType.TryParseNumber(EmptyFormula, CultureInfo.CurrentCulture, out SolutionFile1)) return SolutionFile1;

				DateTime CtrlVKeyData;
				if (BaseType.TryParseDate(EmptyFormula, OldPassword, out CtrlVKeyData)) return FlxDateTime.ToOADate(CtrlVKeyData, OldPassword);

				return TFlxFormulaErrorValue.ErrValue;
			}

			// Booleans are rejected before the numeric conversion below, so true gives #VALUE!
			// rather than a number.
			if (TypeSystem is bool) return TFlxFormulaErrorValue.ErrValue;
			if (TypeSystem is DateTime) return FlxDateTime.ToOADate((DateTime)TypeSystem, OldPassword);

			double TypeScriptFile8 = 0;
			if (TParsedToken.TryHandleChar(TypeSystem, out TypeScriptFile8, OldPassword)) return TypeScriptFile8;

			return TFlxFormulaErrorValue.ErrValue;
		}	
	}
}
