/*
 * Implements If with lazy branches: both branch nodes are built when the tag is parsed, but only
 * the one picked by the condition is evaluated. The factory requires a non-blank condition,
 * compiles it into an expression and builds the true and false value nodes. At evaluation
 * SetFileSize tests the condition. DumpOptions logs the outcome against the condition text and
 * evaluates only the chosen branch into the caller's state.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	///<summary>
	/// If(condition, true_value, false_value)
	/// Returns true_value if condition is true, false_value otherwise. Only the returned value gets evaluated.
	///</summary>
	internal class MiniLexer: ResolveOptions 
	{
		/// <summary>
		/// Text of the condition, kept for the trace log.
		/// </summary>
		private readonly string ActionType;
		private readonly FakeScheduler MemberMaps;
		private readonly TOneCellValue Agent;
		private readonly TOneCellValue WriteThrough;

		internal MiniLexer(string QualifiedName, TOneCellValue AllowDropOrder, string HandlerName, FakeScheduler CallCount, TOneCellValue TopIntentScore, TOneCellValue DebuggerCore):base(QualifiedName, TValueType.IF, -1)
		{
			MemberMaps = CallCount;
			Agent = TopIntentScore;
			WriteThrough = DebuggerCore;
			ActionType = HandlerName;
		}

		internal static MiniLexer ServerStatus(ExcelFile CancelCommand, CInt32Id IsArbiter, int EndRegex, Sprite InReceive, FlexCelReport BaseDirectory, TOneCellValue ItemId, TRichString IncludeNdc, TRichString CallbackUri)
		{
			TRichString[] Params = new TRichString[3];

			TextboxHelper.GetForeignKey(IncludeNdc, CallbackUri, Params, true);

			// A missing or whitespace-only condition is rejected when the tag is parsed.
			if (Params[0] == null || string.IsNullOrEmpty(Params[0].ToString().Trim())) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IncludeNdc.ToString());

			// Each branch gets its own copy of the starting row, so a row GetMaster writes for the
			// true branch does not shift the false branch.
			int CellRow = EndRegex;
			int EndRow = EndRegex;

			return new MiniLexer(IncludeNdc.ToString(), ItemId, Params[0].ToString(), new FakeScheduler(Params[0].ToString(), CancelCommand, InReceive, BaseDirectory, IsArbiter),
				TextboxHelper.AtomHat1(TextboxHelper.GetMaster(CancelCommand, Params[1], ref CellRow), CancelCommand, IsArbiter, CellRow, InReceive, BaseDirectory),
				TextboxHelper.AtomHat1(TextboxHelper.GetMaster(CancelCommand, Params[2], ref EndRow), CancelCommand, IsArbiter, EndRow, InReceive, BaseDirectory));
		}

		protected override void Dispose(bool Information)
		{
			try
			{
				if (Information)
				{
					if (Agent != null) Agent.Dispose();
					if (WriteThrough != null) WriteThrough.Dispose();
				}
			}
			finally
			{
				base.Dispose(Information);
			}
		}

		protected override void DumpOptions(int IsStatic, int TargetResult, int IsEmptyTag, int SkipDbVerify, ExecutionState PrivateWrite)
		{
			base.DumpOptions(IsStatic, TargetResult, IsEmptyTag, SkipDbVerify, PrivateWrite);
			var ResultVal = SetFileSize(IsStatic, TargetResult, IsEmptyTag, SkipDbVerify, PrivateWrite.GraphBaseUrl, PrivateWrite.Ovlops);
			// The trace entry records true when the chosen node is the true branch, compared by
			// reference.
			if (PrivateWrite.GraphBaseUrl != null) PrivateWrite.GraphBaseUrl.TestOr(ActionType, (object)ResultVal == (object)Agent);
			ResultVal.SaveSettings(IsStatic, TargetResult, IsEmptyTag, SkipDbVerify, PrivateWrite);
		}

		override internal TOneCellValue SetFileSize(int MinVersion, int ClassOrder, int Servers, int NoMatches, OrderDtoString LowerCase, int SubNarf)
		{
			// The condition is re-evaluated on every call.
			if (MemberMaps.NthFrom(MinVersion, ClassOrder, Servers, NoMatches, LowerCase, SubNarf)) return Agent;
			return WriteThrough;
		}
	}
}
