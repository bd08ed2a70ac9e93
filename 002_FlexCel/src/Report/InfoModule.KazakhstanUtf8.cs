/*
 * Implements a SWITCH tag. The factory reads the selector from the first argument, then pairs of
 * match value and result, and an odd trailing argument becomes a default case. At each cell FindAs
 * evaluates the selector and walks the cases in order. It returns the first result whose match
 * value compares equal. Described writes #N/A when none match.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Report
{
	#region SwitchFct
	internal class InfoModule : TFormatDictionaries
	{
		private TOneCellValue ParsedFiles;
		private FubuFile[] ValueBacking;
		/// <summary>
		/// Set from the workbook's OptionsDates1904 and used when converting both sides of a
		/// comparison.
		/// </summary>
		private bool MaxIterCnt;

		internal InfoModule(string Matching, TOneCellValue StartsWithAny, TOneCellValue NewLineType, FubuFile[] TypeSystem, bool SmtpServer) :
			base(Matching, TValueType.SWITCH, -1)
		{
			ParsedFiles = NewLineType;
			ValueBacking = TypeSystem;
			MaxIterCnt = SmtpServer;
		}

		protected override void Dispose(bool PreviousLine)
		{
			try
			{
				if (PreviousLine)
				{
					if (ParsedFiles != null)
						ParsedFiles.Dispose();
					if (ValueBacking != null)
						for (int i = 0; i < ValueBacking.Length; i++)
							if (ValueBacking[i].LeadingSpace != null)
								ValueBacking[i].LeadingSpace.Dispose();
				}
			}
			finally
			{
				base.Dispose(PreviousLine);
			}
		}

		internal static InfoModule GetDecimal(ExcelFile IsCustom, JsonTokenType TestStreamName, int NextInChain, LayoutParser PublicKeyToken, FlexCelReport OldPlan, TOneCellValue ReadSymbols, TRichString FooValue, TRichString StartTags)
		{
			List<TRichString> args = new List<TRichString>();
			ManualEncoding.GetFileContent(FooValue, StartTags, args);

			if (args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, FooValue.ToString());

			// Example: five arguments give two cases, args[1] to args[2] and args[3] to args[4].
			// Four arguments give args[1] to args[2] and then a default returning args[3]. Fewer
			// than three arguments were rejected above.
			FubuFile[] Arr = new FubuFile[(args.Count) / 2];
			int cnt = 0;
			for (int i = 0; i < Arr.Length; i++)
			{
				int ci = 1 + i * 2;
				// A match value exists only when a result argument follows it; otherwise this slot
				// is the default and ci already points at its result.
				if (ci < args.Count - 1)
				{
					Arr[i].PlatformTags = args[ci].ToString();
					Arr[i].IntProperty1 = new ContinueKind(args[ci].ToString(), IsCustom, PublicKeyToken, OldPlan, TestStreamName);

					ci++;
				}
				else Arr[i].PlatformTags = "(default)";

				int Pos = NextInChain;
				Arr[i].LeadingSpace = ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(IsCustom, args[ci], ref Pos), IsCustom, TestStreamName, Pos, PublicKeyToken, OldPlan);
			}

			cnt = NextInChain;
			return new InfoModule(FooValue.ToString(), ReadSymbols, ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(IsCustom, args[0], ref cnt),
				IsCustom, TestStreamName, cnt, PublicKeyToken, OldPlan), Arr, IsCustom.OptionsDates1904);
		}

		protected override void Described(int ByKeyword, int DateTimeValue, int HasSecurity, int ModelResult, SingletonCache InlineResults)
		{
			base.Described(ByKeyword, DateTimeValue, HasSecurity, ModelResult, InlineResults);
			TOneCellValue T = FindAs(ByKeyword, DateTimeValue, HasSecurity, ModelResult, InlineResults.StartMouseXY, InlineResults.LineBottom);

			if (T == null)
				InlineResults.ShouldHandle = TFlxFormulaErrorValue.ErrNA;
			else
				T.UnclosedTest(ByKeyword, DateTimeValue, HasSecurity, ModelResult, InlineResults);
		}

		internal override TOneCellValue FindAs(int IsEmail, int CellEditor, int CommentUri, int PageCount, SafeMode CopyMerged, int AccessorSecond)
		{
			// The selector is evaluated into a fresh holder so its value does not touch the
			// caller's result.
			SingletonCache Rs = new SingletonCache(CopyMerged);
			ParsedFiles.UnclosedTest(IsEmail, CellEditor, CommentUri, PageCount, Rs);

			for (int i = 0; i < ValueBacking.Length; i++)
			{
				// A default case has no match expression and matches at once; being last, it fires
				// only after every earlier case failed.
				if (ValueBacking[i].IntProperty1 == null || GetCreator(Rs.ShouldHandle, ValueBacking[i].IntProperty1.FlushCallback(IsEmail, CellEditor, CommentUri, PageCount, CopyMerged, AccessorSecond)))
				{
					if (CopyMerged != null)
					{
						CopyMerged.Asymmetric("(switch)" + Snippet.Randomize(Rs.ShouldHandle) + " = " + ValueBacking[i].PlatformTags, true);
					}

					return ValueBacking[i].LeadingSpace;
				}
			}

			return null;
		}

		private bool GetCreator(object DocumentHeight, object ShowTitleBar)
		{
			// Both values are converted with the workbook date flag before comparing. An error
			// result means no match, and a zero result means equal.
			object comp = CountComparer.Attach(TExcelTypes.ConvertToAllowedObject(DocumentHeight, MaxIterCnt), TExcelTypes.ConvertToAllowedObject(ShowTitleBar, MaxIterCnt));
			if (comp is TFlxFormulaErrorValue)  return false;

			return (int) comp == 0;
		}

	}
	#endregion
}
