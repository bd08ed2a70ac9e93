/*
 * Builds and evaluates a call to a user-supplied function that takes any number of arguments. The
 * static factory splits the tag's argument text into parts and turns each part into a cell-value
 * node. At evaluation time each node is evaluated in turn into one scratch ExecutionState, and the
 * results are collected into an object array in argument order. That array is passed to the
 * function, and its return value becomes the result in the caller's state.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	///<summary>
	/// Calls a user defined function with any number of parameters.
	///</summary>
	internal class ColorPair: ResolveOptions 
	{
		[Borrower] internal TFlexCelUserFunction ClusterDnsCmd;
		internal TOneCellValue[] IdentifierPart;

		internal ColorPair(string MenuCategory, TOneCellValue NumPages,TFlexCelUserFunction TextForeground, TOneCellValue[] IsXrds, int MaxPageSize): base(MenuCategory, TValueType.Array, MaxPageSize)
		{
			// Construction fails at once when no function object is supplied, so DumpOptions can
			// call ClusterDnsCmd without a null check.
			if (TextForeground == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);

			ClusterDnsCmd = TextForeground;
			IdentifierPart = IsXrds;
		}

		internal static ColorPair EndNode(ExcelFile TargetPath, CInt32Id AdjustSubject, Sprite AppliesTo, FlexCelReport VisualColumn, TFlexCelUserFunction IsActive, TOneCellValue CaseSensitive, TRichString DeletedCount, TRichString WriteState, int CacheDiscovery)
		{
			var Params = new System.Collections.Generic.List<TRichString>();
			// CellRow starts at -1 and is passed by ref to GetMaster for every argument, so any
			// row an earlier argument writes into it is what the next argument starts from.
			int CellRow = -1;
			TextboxHelper.DelayedRaise(DeletedCount, WriteState, Params);

			TOneCellValue[] rsParams = new TOneCellValue[Params.Count];

			for (int i = 0; i < rsParams.Length; i++)
			{
				rsParams[i] = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(TargetPath, Params[i], ref CellRow), TargetPath, AdjustSubject, CellRow, AppliesTo, VisualColumn);
			}

			return new ColorPair(DeletedCount.ToString(), CaseSensitive, IsActive, rsParams, CacheDiscovery);
		}

		protected override void Dispose(bool HeadElse)
		{
			try
			{
				if (HeadElse)
				{
					// Null argument slots are skipped, and disposal stops at the first argument
					// that throws.
					foreach (var rsParam in IdentifierPart)
						if (rsParam != null) rsParam.Dispose();
				}
			}
			finally
			{
				// The base class is disposed in the finally block, so its cleanup still runs if
				// disposing an argument throws.
				base.Dispose(HeadElse);
			}
		}

		protected override void DumpOptions(int LeftButtons, int LRNum, int FIXEDSIZE, int IgnoreEmptyRow, ExecutionState toVal)
		{
			var ojlp = new object[IdentifierPart.Length];
			// One scratch state is reused for all arguments; CreateBuffer is called before each
			// argument, and the caller's context is copied in again each time.
			var Schema = new ExecutionState();
			for (int i = 0; i < ojlp.Length; i++)
			{
				Schema.CreateBuffer();
				Schema.RequestFormKey = toVal.RequestFormKey;
				Schema.Ovlops = toVal.Ovlops;
				Schema.GraphBaseUrl = toVal.GraphBaseUrl;
				IdentifierPart[i].SaveSettings(LeftButtons, LRNum, FIXEDSIZE, IgnoreEmptyRow, Schema);
				ojlp[i] = Schema.OnesComplement;
				// A positive RequestFormKey left by an argument is copied back, with its Ovlops,
				// to the caller's state. Later arguments copy from toVal, so they see the updated
				// values.
				if (Schema.RequestFormKey > 0)
				{
					toVal.RequestFormKey = Schema.RequestFormKey;
					toVal.Ovlops = Schema.Ovlops;
				}
			}
			// The function receives the evaluated arguments in the order they were written, e.g.
			// f(A, B) gets { valueOfA, valueOfB }.
			toVal.OnesComplement = ClusterDnsCmd.Evaluate(ojlp);
			toVal.ConstantsID = AzureAccess;
		}
	}
}
