/*
 * Builds an array value from a list of parameter texts. AddScope splits the parameters into a list
 * and parses each entry into its own cell value. ReadXmlString later evaluates each one through a
 * scratch helper and gives the caller an object array with one result per element, in parameter
 * order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Report;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Will hold an array value.
	/// </summary>
	internal class AARole: ReadIndexStats
	{
		internal TOneCellValue[] StateExecuting;

		internal AARole(string KeepRule, TOneCellValue ContainerType, TOneCellValue[] SelectColumns): base(KeepRule, TValueType.Array,-1)
		{
			this.StateExecuting=SelectColumns;
		}

		internal static AARole AddScope(ExcelFile Models, SetterBinder OverflowAction, PullOperation IsErrorEnabled, FlexCelReport Counter9, TOneCellValue OfType, TRichString TypeInstance, TRichString CustomMapper)
		{
			System.Collections.Generic.List<TRichString> TRichStringList = new List<TRichString>();
			int ActualParams = -1;
			// ActualParams is passed by reference to every LengthIs60 call, so a value left by one
			// element carries into the next.
			RecType.AddPutRoute(TypeInstance, CustomMapper, TRichStringList);

			TOneCellValue[] ArrayR = new TOneCellValue[TRichStringList.Count];
			for (int i = 0; i < ArrayR.Length; i++)
				ArrayR[i] = RecType.GetInterceptor(RecType.LengthIs60(Models, TRichStringList[i], ref ActualParams), Models, OverflowAction, ActualParams, IsErrorEnabled, Counter9);

			return new AARole(TypeInstance.ToString(), OfType, ArrayR);
		}

		protected override void  ReadXmlString(int FauxHomePath, int Mapped1, int WindowSettings, int Hierarchical, UpdateHelper Datetime)
		{
			object[] DateTimeAdapter= new object[StateExecuting.Length];
			var k = new UpdateHelper();

			for (int i=0; i<DateTimeAdapter.Length; i++)
			{
				// The helper is reset before each element so one result cannot leak into the next;
				// only WriterSource is copied from the caller.
				k.EnsureIsZero();
				k.WriterSource=Datetime.WriterSource;
				this.StateExecuting[i].AndTest(FauxHomePath, Mapped1, WindowSettings, Hierarchical, k);
				DateTimeAdapter[i]=k.FdReservedMask;
			}

			Datetime.FdReservedMask=DateTimeAdapter;
            Datetime.NodeFactory = this.LockSlim;
		}
	}
}
