/*
 * Evaluates every argument of the tag and returns all results together as one object array, in
 * argument order. The factory converts each argument into a cell-value node. DumpOptions evaluates
 * each one into a scratch state that inherits only GraphBaseUrl from the caller, then stores the
 * array as the result.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	///<summary>
	/// Foreach(object expr,...)
	/// Forces the evaluation of several expressions and combines them into an array. A useful for series
	///</summary>
	internal class Foreach: ResolveOptions 
	{
		internal TOneCellValue[] EQUALS;

		internal Foreach(string IsProcessing, TOneCellValue TypeExpression, TOneCellValue[] Regular): base(IsProcessing, TValueType.Array, -1)
		{
			EQUALS = Regular;
		}

		internal static Foreach QueryableGroup(ExcelFile LargeImage, CInt32Id PropertyKeys, Sprite ElseToken, FlexCelReport SubProperty2, TOneCellValue ADouble, TRichString ResponseNonce, TRichString MainToolBar)
		{
			var Params = new System.Collections.Generic.List<TRichString>();
			// CellRow starts at -1 and is shared by reference across the arguments, so a row set
			// while resolving one argument carries into the next.
			int CellRow = -1;
			TextboxHelper.DelayedRaise(ResponseNonce, MainToolBar, Params);

			TOneCellValue[] rsParams = new TOneCellValue[Params.Count];

			for (int i = 0; i < rsParams.Length; i++)
			{
				rsParams[i] = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(LargeImage, Params[i], ref CellRow), LargeImage, PropertyKeys, CellRow, ElseToken, SubProperty2);
			}

			return new Foreach(ResponseNonce.ToString(), ADouble, rsParams);
		}

		protected override void DumpOptions(int ConversationId, int DatabaseReset, int AnotherId, int ExitFlag, ExecutionState LogWriter)
		{
			var ojlp = new object[EQUALS.Length];
			var Schema = new ExecutionState();
			for (int i = 0; i < ojlp.Length; i++)
			{
				// The scratch state is reused; CreateBuffer is called and GraphBaseUrl copied
				// before each argument. RequestFormKey and Ovlops are neither copied in nor passed
				// back here.
				Schema.CreateBuffer();
				Schema.GraphBaseUrl = LogWriter.GraphBaseUrl;
				EQUALS[i].SaveSettings(ConversationId, DatabaseReset, AnotherId, ExitFlag, Schema);
				ojlp[i] = Schema.OnesComplement;
			}
			// The result is the array itself, e.g. Foreach(1, 2) yields { 1, 2 }.
			LogWriter.OnesComplement = ojlp;
			LogWriter.ConstantsID = AzureAccess;
		}
	}
}
