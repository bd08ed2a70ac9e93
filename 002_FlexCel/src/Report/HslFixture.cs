/*
 * Evaluates a user-defined function for a report cell. The factory splits the tag's parameters and
 * turns each one into a cell value. VisitBinary evaluates those values in order and passes the
 * results as an array to the function's Evaluate. Any positive DivideInteger that an argument
 * reports is carried back to the caller's context.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class HslFixture: Migration
	{
		[Borrower]
		internal TFlexCelUserFunction method;
        internal TOneCellValue[] argument;
        internal HslFixture(string dataField, TOneCellValue formulaCell, TFlexCelUserFunction userFunction, TOneCellValue[] arguments, int type)
            : base(dataField, TValueType.Array, type)
		{
			// A missing function is rejected here, so VisitBinary can call method without a null
			// check.
			if (userFunction == null)
				FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
			
			method = userFunction;
            argument = arguments;
		}

		internal static HslFixture Test2x1x1(ExcelFile ctx, PdbFile prevContext, DefaultImpl src, FlexCelReport report, TFlexCelUserFunction userFunction, TOneCellValue formulaCell, TRichString dataField, TRichString dataSource, int type)
		{
			List<TRichString> par = new List<TRichString>();
			// The same sheet variable is passed by ref to each argument in turn, so a sheet found
			// while reading one argument carries over to the next.
			int sheet = -1;	

			DenialReason.OnReceiving(dataField, dataSource, par);

			TOneCellValue[] args = new TOneCellValue[par.Count];
			for (int i = 0; i < args.Length; i++)
				args[i] = DenialReason.EnsureSize(DenialReason.GroupEquals(ctx, par[i], ref sheet), ctx, prevContext, sheet, src, report);

			return new HslFixture(dataField.ToString(), formulaCell, userFunction, args, type);
		}
		
		/// <summary>
		/// Only the arguments are disposed, and null entries are skipped. The function object is
		/// left alone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            try
            {
                if (disposing)
                    foreach (TOneCellValue n in argument)
                        if (n != null) n.Dispose();

            }
            finally
            {
                base.Dispose(disposing);
            }
        }

		protected override void VisitBinary(int row, int col, int rowOffset, int colOffset, CaseLabel c)
		{
			object[] a = new object[argument.Length];
			// A single context object is reused for every argument. Each pass calls ParseType on
			// it and then copies the caller's DivideInteger, ReturnToArgs and MetaInfo into it.
			CaseLabel c2 = new CaseLabel();

			for (int i = 0; i < a.Length; i++)
			{
				c2.ParseType();
				c2.DivideInteger = c.DivideInteger;
				c2.ReturnToArgs = c.ReturnToArgs;
				c2.MetaInfo = c.MetaInfo;
				argument[i].CanBeVolatile(row, col, rowOffset, colOffset, c2);
				a[i] = c2.Doers;
				// When more than one argument reports a positive DivideInteger, the last one wins
				// along with its ReturnToArgs.
				if (c2.DivideInteger > 0)
				{
					c.DivideInteger = c2.DivideInteger;
					c.ReturnToArgs = c2.ReturnToArgs;
				}
			}

			c.Doers = method.Evaluate(a);
            c.Adapter = ClaimedIdLabel;
		}
	}
}
