/*
 * Returns the weekday number of a date serial. With one input the mode is 1. With two, the first
 * input, rounded, is the mode and must be 1 to 3 (else #NUM!), and the second input is the serial.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class MvxCommand: ArrayComparer
	{

		internal MvxCommand(int FontSize, TParsedTokenKind IsPrivate, TFunctionAndCache EraseSelection): base(FontSize, IsPrivate, EraseSelection)
		{
			
		}

		protected override object BinaryFold(double[] FubuRequest, bool AcceptWildcard)
		{
			int RetMessage2 = 1;
			double HttpStream = FubuRequest[0];

			if (FubuRequest.Length > 1)
			{
				RetMessage2 = (int)Math.Round(FubuRequest[0]);
				if (RetMessage2 < 1 || RetMessage2 > 3) return TFlxFormulaErrorValue.ErrNum;
				HttpStream = FubuRequest[1];
			}

			return ReadRetType(RetMessage2, HttpStream, AcceptWildcard);
		}

		private static object ReadRetType(int MapValue, double Subtype, bool ActualName)
		{
			var MetaStruct0 = FlxDateTime.FromOADate(Subtype, ActualName);
			// DayOfWeek runs from Sunday 0 to Saturday 6. Mode 1 gives Sunday 1 to Saturday 7,
			// mode 2 gives Monday 1 to Sunday 7, and mode 3 gives Monday 0 to Sunday 6; a
			// Wednesday gives 4, 3 and 2 respectively.
			switch (MapValue)
			{
				case 1:
					return (int)MetaStruct0.DayOfWeek + 1.0;
				case 2:
					{
						double ItemGroup = (int)MetaStruct0.DayOfWeek;
						if (ItemGroup == 0) return 7.0;

						return ItemGroup;
					}
				case 3: //weekday mode 3
					{
						double ConsumerType1 = (int)MetaStruct0.DayOfWeek;
						if (ConsumerType1 == 0) return 6.0;

						return ConsumerType1 - 1.0;
					}
				default:
					return TFlxFormulaErrorValue.ErrNum;
			}
		}
	}
}
