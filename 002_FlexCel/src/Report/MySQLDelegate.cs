/*
 * Token holding a list of argument tokens; its evaluation yields an object array with one result
 * per argument, in order. ParsePrototype splits the tag text into items and compiles each one.
 * CtorNullStore then evaluates them through one shared FieldGetter.
 */
using System;

namespace FlexCel.Report
{
	internal class MySQLDelegate : Endpoint
	{
		internal TOneCellValue[] ArgExpr;

		internal MySQLDelegate(string LastReading, TOneCellValue ObjectsToParse, TOneCellValue[] IfMatchETag): base(LastReading, TValueType.Array, -1)
		{
			ArgExpr = IfMatchETag;
		}

		internal static MySQLDelegate ParsePrototype(FlexCel.Core.ExcelFile IListProperty, Enable InstanceType, SeatUnassigned HResult, FlexCelReport IncludeOutput,
			TOneCellValue HasClrType, FlexCel.Core.TRichString Copyright, FlexCel.Core.TRichString NickNames)
		{
			var lstRef = new System.Collections.Generic.List<FlexCel.Core.TRichString>();
			// Passed by ref to every TestSetAliases call, so a change made while parsing one item
			// carries into the next.
			int noAlias = -1;

			DefaultImpl.SkipAssembly(Copyright, NickNames, lstRef);

			var UserId = new TOneCellValue[lstRef.Count];
			for (int i = 0; i < UserId.Length; i++)
			{
				UserId[i] = DefaultImpl.NameConflict(DefaultImpl.TestSetAliases(IListProperty, lstRef[i], ref noAlias), IListProperty, InstanceType, noAlias, HResult, IncludeOutput);
			}

			return new MySQLDelegate(Copyright.ToString(), HasClrType, UserId);
		}

		#region Overrides of BaseFormula
        protected override void CtorNullStore(int ReservedSeats, int FullLength, int DefaultTitle, int IndexSizes, FieldGetter EndTag)
		{
			var inData = new object[ArgExpr.Length];
			// One getter is reused for all arguments; PrepareRequest runs on it before each
			// argument, and ButtonDummy is copied from the caller each time.
			var PaymentHash=new FieldGetter();
			for (int i = 0; i < inData.Length; i++)
			{
				PaymentHash.PrepareRequest();
				PaymentHash.ButtonDummy=EndTag.ButtonDummy;
				ArgExpr[i].VisitNewLine(ReservedSeats, FullLength, DefaultTitle, IndexSizes, PaymentHash);
				// Each slot takes whatever SatFactor the argument left, so the array order matches
				// the argument order.
				inData[i] = PaymentHash.SatFactor;
			}

			// An empty argument list yields an empty array.
			EndTag.SatFactor = inData;
			EndTag.Function = CurrentStatus;
		}
		#endregion
	}

}
