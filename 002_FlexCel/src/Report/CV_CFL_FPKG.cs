/*
 * Calls a user-defined function from a report expression. GetSentences3 splits the argument text
 * into parts, compiles each part into its own value and stores the values with the function.
 * MyMethod evaluates the arguments in order and passes the results as an object array to
 * TFlexCelUserFunction.Evaluate. It then stores the return value in the caller's context.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class CV_CFL_FPKG: FuncBuilder
	{
		internal TFlexCelUserFunction Prepares1;
		internal TOneCellValue[] DetailColumn;

		internal CV_CFL_FPKG(string Dropped, TOneCellValue SeatTypeId, TFlexCelUserFunction MaximumValue, TOneCellValue[] NoDefaultValue, int FireTimestamp)
            : base(Dropped, TValueType.Array, FireTimestamp)
		{
			// A missing function is reported here, so later calls can use Prepares1 without a null
			// check.
			if (MaximumValue == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
			Prepares1 = MaximumValue;
			DetailColumn = NoDefaultValue;
		}

		internal static CV_CFL_FPKG GetSentences3(ExcelFile DefaultFlags, OracleDelegate AddComments, UnaryPixelOp IsCharSetAuto, FlexCelReport CustomState, TFlexCelUserFunction HasFile, TOneCellValue TrueExpr, TRichString AsLocalTime, TRichString EscChar, int Verifier)
		{
			List<TRichString> Params = new List<TRichString>();
			// ObjectReceiver is declared once, so whatever FromRgbColor leaves in it after one
			// argument becomes the starting value for the next.
			int ObjectReceiver = -1;
			EventSpec.GetFirstLine(AsLocalTime, EscChar, Params);

			TOneCellValue[] Pars = new TOneCellValue[Params.Count];
			for (int i = 0; i < Pars.Length; i++)
				Pars[i] = EventSpec.Polygon(EventSpec.FromRgbColor(DefaultFlags, Params[i], ref ObjectReceiver), DefaultFlags, AddComments, ObjectReceiver, IsCharSetAuto, CustomState);

			return new CV_CFL_FPKG(AsLocalTime.ToString(), TrueExpr, HasFile, Pars, Verifier);
		}

		protected override void Dispose(bool IsExpando)
		{
			try
			{
				if (IsExpando)
				{
					foreach (TOneCellValue Par in DetailColumn)
					{
						if (Par != null) Par.Dispose();					
					}
				}
			}
			finally
			{
				base.Dispose(IsExpando);
			}
		}

		protected override void MyMethod(int FSyncTrue, int Ordered, int SingleEntry, int ControllerType, XmlFoldStart RotatorParent)
		{
			object[] Pars = new object[DetailColumn.Length];

            XmlFoldStart TempParams = new XmlFoldStart();
			for (int i = 0; i < Pars.Length; i++)
			{
                // TempParams is reused for every argument and reset first, so one argument's
                // result does not carry into the next.
                TempParams.InTimeZone();

				TempParams.GoodUri = RotatorParent.GoodUri;
				TempParams.DesaturateOp = RotatorParent.DesaturateOp;
                TempParams.FullVersion = RotatorParent.FullVersion;

				DetailColumn[i].ParseBuffer(FSyncTrue, Ordered, SingleEntry, ControllerType, TempParams);
				Pars[i] = TempParams.AdoAdapter;
				// A positive GoodUri from an argument is passed up together with its DesaturateOp;
				// when several arguments set it, the last one wins.
				if (TempParams.GoodUri > 0)
				{
					RotatorParent.GoodUri = TempParams.GoodUri;
					RotatorParent.DesaturateOp = TempParams.DesaturateOp;
				}
			}
			// Every argument is evaluated before the function is called, in the order the
			// arguments were written.
			RotatorParent.AdoAdapter = Prepares1.Evaluate(Pars);
			RotatorParent.GenericMi = Chunk;
		}
	}
}
