/*
 * Builds and evaluates a report tag that calls a user function. At build time each parameter in
 * the tag is parsed once into its own cell value. At evaluation time every parameter is evaluated
 * in turn, the results go to the function as an object array, and its return value becomes the
 * tag's result. The parameter values are disposed with this object; the function, marked Borrower,
 * is not.
 */
using System;
using System.Security;
using System.Collections;
using System.Collections.Generic;

using FlexCel.Core;


namespace FlexCel.Report
{
	internal class MemberMap : CaseExpr
	{
		[Borrower]
		internal TFlexCelUserFunction Effect;
		internal TOneCellValue[] HasQuery;

		internal MemberMap(string TagText, TOneCellValue Parent, TFlexCelUserFunction aFunction, TOneCellValue[] aParams, int FontIndex)
			:base(TagText, TValueType.Array, FontIndex)
		{
			// A null function is rejected here, so FileDelete can call Effect without checking it.
			if(aFunction==null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
			Effect = aFunction;
			HasQuery = aParams;
		}

		internal static MemberMap AddPluralRule(ExcelFile Workbook, PersonList Stack, PreludeScript DataSet, FlexCelReport FlxReport, TFlexCelUserFunction UserFunction, TOneCellValue Parent, TRichString Tag, TRichString ParamStr, int FontIndex)
		{
			List<TRichString> Parameters = new List<TRichString>();
			int LastPos = -1;

			ThrowUtil.MakeSafeValue(Tag, ParamStr, Parameters);

			TOneCellValue[] Params = new TOneCellValue[Parameters.Count];

			for (int i = 0; i < Params.Length; i++)
			{
				// LastPos is passed by ref to every parse, so each parameter starts from wherever
				// the previous parse left it.
				Params[i] = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(Workbook, Parameters[i], ref LastPos), 
					Workbook, Stack, LastPos, DataSet, FlxReport);
			}

            return new MemberMap(Tag.ToString(), Parent, UserFunction, Params, FontIndex);
		}

		protected override void Dispose(bool disposing)
		{

			try
			{
				if (disposing)
				{
					foreach (TOneCellValue c in HasQuery)
					{
						if (c != null) c.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Result)
		{
			object[] MapParams = new object[HasQuery.Length];
			Emitter em = new Emitter();

			for (int i = 0; i < MapParams.Length; i++)
			{
				// One emitter serves all parameters, so it is reset and reseeded from Result each
				// time. A parameter reporting Analytics above zero copies that value and its
				// offset back to Result, and the last such parameter wins.
				em.UnpackPointer();
				em.Analytics = Result.Analytics;
				em.ClassNameRegex = Result.ClassNameRegex;

				em.ScrollMode = Result.ScrollMode;
				HasQuery[i].TestBitmap(Row, Col, RowOffset, ColOffset, em);
				MapParams[i] = em.CopyAborted;

				if (em.Analytics > 0)
				{
					Result.Analytics = em.Analytics;
					Result.ClassNameRegex = em.ClassNameRegex;
				}
			}
			Result.CopyAborted = Effect.Evaluate(MapParams);

			Result.SENTINEL = DoAddTask;
		}
	}
}
