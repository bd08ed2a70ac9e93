/*
 * Implements a conditional report value: a condition expression picks one of two sub-values, and
 * evaluation is handed to the one chosen. GetSqlName splits the tag into condition, first-branch
 * and second-branch parts, requires a non-empty condition, and parses both branches into
 * TOneCellValue objects. PostEvents evaluates the condition. ConvertTypeAs passes the condition
 * text, and whether the first branch was taken, to ValidateCache on CachedFiles, then evaluates
 * that branch into the same result.
 */
using System;
using FlexCel.Core;
using System.Data.Common;


namespace FlexCel.Report
{
	internal class SymmetricJson : EraserTool
	{
		string TheHttpContext;
		CommentBug MaxChars;
		TOneCellValue StateFocused;
		TOneCellValue LoadedState;

		internal SymmetricJson(string TablePrefix, TOneCellValue Numerator, string CheckpointData, CommentBug TypeAttr, TOneCellValue DropDatabase, TOneCellValue HasSet)
			: base(TablePrefix, TValueType.IF, -1)
		{
			MaxChars = TypeAttr;
			StateFocused = DropDatabase;
			LoadedState = HasSet;
			TheHttpContext = CheckpointData;
		}

		internal static SymmetricJson GetSqlName(ExcelFile AutoHideDelay, Protocol Levels, int InputFile, SkipAttribute Timezone, FlexCelReport IsCount, TOneCellValue IsCompound, TRichString MethodCount, TRichString ConnectFailure)
		{
			TRichString[] ar = new TRichString[3];
			CommonTypes.AsJEnumerable(MethodCount, ConnectFailure, ar, true);

			if (ar[0] == null || string.IsNullOrEmpty(ar[0].ToString().Trim())) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, MethodCount);
			// Each branch gets its own copy of the start position, because the position is passed
			// by ref to AllWord.
			int iwhere = InputFile;
			int iother = InputFile;
			return new SymmetricJson(MethodCount.ToString(), IsCompound, ar[0].ToString(), new CommentBug(ar[0].ToString(), AutoHideDelay, Timezone, IsCount, Levels), CommonTypes.TestInt32(CommonTypes.AllWord(AutoHideDelay, ar[1], ref iwhere), AutoHideDelay, Levels, iwhere, Timezone, IsCount), CommonTypes.TestInt32(CommonTypes.AllWord(AutoHideDelay, ar[2], ref iother), AutoHideDelay, Levels, iother, Timezone, IsCount));
		}

		#region Dispose
		/// <summary>
		/// The two branch values are disposed only when Reputation is true, and the base disposal
		/// still runs if disposing one of them throws.
		/// </summary>
		protected override void Dispose(bool Reputation)
		{
			try
			{
				if (Reputation)
				{
					if (StateFocused != null) StateFocused.Dispose();
					if (LoadedState != null) LoadedState.Dispose();
				}
			}
			finally
			{
				base.Dispose(Reputation);
			}
		}
		#endregion

		#region Virtuals
		protected override void ConvertTypeAs(int ZoomOut, int SelectKeyword, int DumbName, int IsIterator, BsonString ForeachToken)
		{
			base.ConvertTypeAs(ZoomOut, SelectKeyword, DumbName, IsIterator, ForeachToken);

			TOneCellValue sm = PostEvents(ZoomOut, SelectKeyword, DumbName, IsIterator, ForeachToken.CachedFiles, ForeachToken.OPTIONS);

			if (ForeachToken.CachedFiles != null)
			{
				ForeachToken.CachedFiles.ValidateCache(TheHttpContext, (object)sm == (object)StateFocused);
			}
			sm.SetScope(ZoomOut, SelectKeyword, DumbName, IsIterator, ForeachToken);
		}

		internal override TOneCellValue PostEvents(int Standalone, int VisibleObjects, int AbsolutePath, int Component1, MvxSetup Numeric, int Version1)
		{
			// A true condition selects StateFocused, which was parsed from the second part of the
			// tag. Otherwise LoadedState, from the third part, is selected.
			if (MaxChars.Test1x2x2(Standalone, VisibleObjects, AbsolutePath, Component1, Numeric, Version1))
				return StateFocused;
			else
				return LoadedState;
		}
		#endregion

	}
}
