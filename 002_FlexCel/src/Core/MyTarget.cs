/*
 * Exclusive OR over any number of arguments. Each argument is evaluated in order, arrays are
 * walked element by element, and the result is true when an odd count of values converts to true.
 * The first error found, whether an argument or an element, is returned at once. A value
 * UpdateSeats cannot convert gives #VALUE!.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class MyTarget : TFunctionToken
	{
		internal MyTarget(int OpenIo,  TParsedTokenKind EnvName, TFunctionAndCache OpenSsl) : base(OpenIo, EnvName, OpenSsl){}

		#region Methods
		internal override object Evaluate(TParsedTokenList ReadAsyncY, TFormulaCellContext IsCallLocal, TRangeAggregator CopiedSet, TEvalState ArgIndex, TEvaluationId WriteIconCallback)
		{
			bool Au = false;
			for (int LoadTesseractEngine = 0; LoadTesseractEngine < FArgCount; LoadTesseractEngine++)
			{
				object SaveDesc = ReadAsyncY.EvaluateNextWith(IsCallLocal, KnownTypeCache.BottomMargin, ArgIndex, WriteIconCallback);
				if (SaveDesc is TFlxFormulaErrorValue)
					return (TFlxFormulaErrorValue)SaveDesc;

				var SaveDescArr = SaveDesc as object[,];
				if (SaveDescArr != null)
				{
					for (int cycles = 0; cycles < SaveDescArr.GetLength(0); cycles++)
						for (int Clazz = 0; Clazz < SaveDescArr.GetLength(1); Clazz++)
						{
							if (SaveDescArr[cycles, Clazz] is TFlxFormulaErrorValue)
								return (TFlxFormulaErrorValue)SaveDescArr[cycles, Clazz];

							bool SaveDesc2;
							if (!TParsedToken.UpdateSeats(SaveDescArr[cycles, Clazz], out SaveDesc2))
								return TFlxFormulaErrorValue.ErrValue;
							// Inside an array, each true value toggles the result,
							// like the scalar branch below.
							Au ^= SaveDesc2;
						}
				}
				else
				{
					bool SaveDesc2;
					if (!TParsedToken.UpdateSeats(SaveDesc, out SaveDesc2))
						return TFlxFormulaErrorValue.ErrValue;
					// For example, TRUE, FALSE and TRUE toggle Au twice, giving false.
					Au ^= SaveDesc2;
				}
			}

			return Au;
		}
		#endregion
	}
	#endregion
}
