/*
 * Calls a user-defined function from a template tag. The factory splits the parameter text into a
 * variable number of arguments and parses each one into a cell value expression. Evaluation
 * computes every argument in order and passes the results to the function's Evaluate as an object
 * array. This instance owns the argument expressions and disposes them.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using FlexCel.Report;

namespace FlexCel.Report
{
	internal class TypeDefinition:Require
	{
		/// <summary>
		/// Function called at evaluation; the constructor throws when it is null.
		/// </summary>
		internal TFlexCelUserFunction LayoutText;
		/// <summary>
		/// One parsed expression per argument, in template order; this instance owns them.
		/// </summary>
		internal TOneCellValue[] CacheOrder;

		internal TypeDefinition(string Context, TOneCellValue ParentValue, TFlexCelUserFunction UserFunction, TOneCellValue[] Params, int FontIndex):base(Context, TValueType.Array, FontIndex)
		{
			if (UserFunction == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);

			LayoutText = UserFunction;
			CacheOrder = Params;
		}

		/// <summary>
		/// Creates a call to a user-defined function from the template file.
		/// Every parameter is evaluated and the results are passed to the function.
		/// </summary>
		/// <returns>A new userfunction</returns>
		internal static TypeDefinition CreateGeometry(ExcelFile Xls, EventNumber Events, FieldSpec Band, FlexCelReport Report, TFlexCelUserFunction UserFunction, TOneCellValue ParentValue, TRichString Expression, TRichString ParamText, int FontIndex)
		{
			List<TRichString> Pars = new List<TRichString>();
			int ARow = -1;
			// The number of pieces found sets the argument count, and none gives an empty array.
			UrlEndpoints.GDCTest2(Expression, ParamText, Pars);
			TOneCellValue[] Arr = new TOneCellValue[Pars.Count];

			for (int i = 0; i < Arr.Length; i++)
			{
				// ARow is not reset between arguments, so each MergeTo call starts from the value
				// the previous argument left.
				Arr[i] = UrlEndpoints.TestEnUs(UrlEndpoints.MergeTo(Xls, Pars[i], ref ARow), Xls, Events, ARow, Band, Report);
			}
			return new TypeDefinition(Expression.ToString(),
				ParentValue,
				UserFunction,
				Arr,
				FontIndex);		
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Null argument slots are skipped during disposal.
					foreach (TOneCellValue oc in CacheOrder)
					{
						if (oc != null) oc.Dispose();
					}

				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void SetStrictMode(int Row, int Col, int RowOfs, int ColOfs, BindResult Output)
		{
			object[] ArrPars = new object[CacheOrder.Length];
			// One holder serves every argument; before each one, RSeqCountWorks is called on it
			// and Prepare1 is copied from Output.
			BindResult PartA = new BindResult();

			for (int i = 0; i < ArrPars.Length; i++)
			{
				PartA.RSeqCountWorks();
				PartA.Prepare1 = Output.Prepare1;
				CacheOrder[i].InitObj3(Row, Col, RowOfs, ColOfs, PartA);
				// The result is copied out at once, because the next argument overwrites the
				// holder.
				ArrPars[i] = PartA.Aspect34;
			}
			Output.Aspect34 = LayoutText.Evaluate(ArrPars);
			// The evaluation context is set only after Evaluate returns.
			Output.EvalContext = Tabbed;
		}
	}
}
