/*
 * Builds and evaluates an include tag for a report. GetCallback splits the tag text into five
 * parameters and evaluates the first three. It then lets the report's OnGetInclude handler supply
 * the included data and checks the static/dynamic and copy-mode options. Everything is wrapped in
 * a DelayedOption held by a new CommandBuilder. When a cell is written, ForWriter hands that
 * DelayedOption and the two copy flags to the output as a ConstantExpr, and Dispose releases the
 * DelayedOption.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CommandBuilder : CSharpParser
	{
		internal DelayedOption ServerInstance;
		/// <summary>
		/// True when the include copies rows (copy mode rows or rows-and-cols); TAKING is the
		/// matching flag for columns.
		/// </summary>
		private bool MissCount;
		private bool TAKING;

		internal CommandBuilder(string LastCheckpoint, TOneCellValue CssClass, DelayedOption SelectionEnd, bool DumbName, bool SmallThumbnail):
			base(LastCheckpoint, TValueType.Include, -1)
		{
			ServerInstance = SelectionEnd;
			MissCount = DumbName;
			TAKING = SmallThumbnail;
		}

		internal static CommandBuilder GetCallback(ExcelFile ReflectionName, HomeEndpoint ClientState, CookieValue OneTimeMode, FlexCelReport ErrorPrinter, TOneCellValue FontWeight, TRichString IsWriteable, TRichString MessageId)
		{
			TRichString[] no = new TRichString[5];
			DbiModuleInfo.GetChunkName(IsWriteable, MessageId, no, true);

			// Only the first three parameters are required and evaluated; parameters 3 and 4 are
			// optional keywords read as plain text below. A parameter that evaluates to a value is
			// replaced by that value's text, formatted in the current culture.
			for (int i = 0; i < 3; i++)
			{
				if (no[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
				TOneCellValue v = DbiModuleInfo.Test3655Case4(no[i].ToString(), ReflectionName, ClientState, -1, OneTimeMode, ErrorPrinter);
				if (v != null)
				{
					AdoOptions w = new AdoOptions();
					v.GetFieldIndex(0, 0, 0, 0, w);
					if (w != null)
					{
						no[i] = new TRichString(Convert.ToString(w.HashCodeUpper, CultureInfo.CurrentCulture));
					}

				}
			}

			GetIncludeEventArgs args = new GetIncludeEventArgs(ReflectionName, no[0].ToString(), null);
			ErrorPrinter.OnGetInclude(args);

			// A handler that fills IncludeData takes over supplying the data, so FileName is
			// cleared. Otherwise DelayedOption.AddPlugin produces the data from the event args.
			if (args.IncludeData == null)
			{
				args.IncludeData = DelayedOption.AddPlugin(args, ReflectionName);
			}
			else
			{
				args.FileName = string.Empty;
			}

			string com = no[3] == null ? string.Empty : no[3].ToString(CultureInfo.InvariantCulture);
			bool staticInclude = string.Equals(com, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			// An empty option counts as dynamic, so only an explicit static keyword selects a
			// static include; matching ignores case.
			bool dynamicInclude = com.Length == 0 || string.Equals(com, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!staticInclude && !dynamicInclude)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, com, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);
			}

			string copyMethod = no[4] == null ? string.Empty : no[4].ToString(CultureInfo.InvariantCulture);
			bool copyRows = string.Equals(copyMethod, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool copyCols = string.Equals(copyMethod, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool copyRowsAndCols = string.Equals(copyMethod, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);

			// An empty copy mode is allowed and leaves both copy flags false; a mode of
			// rows-and-cols sets both.
			if (copyMethod.Length > 0 && !copyRows && !copyCols && !copyRowsAndCols)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, copyMethod, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);
			}


			return new CommandBuilder(IsWriteable.ToString(), FontWeight,
				new DelayedOption(args.IncludeData, no[1].ToString(), DbiModuleInfo.GetTableLength(no[2].ToString(), IsWriteable.ToString()),
					OneTimeMode, MessageId.ToString(), ErrorPrinter.NoConflicts + 1, ErrorPrinter.BlobSizeHeader(), args.FileName, staticInclude, ErrorPrinter),
					copyRows ? true : copyRowsAndCols, copyCols ? true : copyRowsAndCols
				);
		}

		protected override void Dispose(bool ConditionType)
		{
			try
			{
				if (ConditionType)
				{
					if (ServerInstance != null) ServerInstance.Dispose();
					ServerInstance = null;
				}
			}
			finally
			{
				base.Dispose(ConditionType);
			}
		}

		protected override void ForWriter(int Contexts, int MergePolicy, int TestStream, int HasParameters, AdoOptions WarningAssert)
		{
			base.ForWriter(Contexts, MergePolicy, TestStream, HasParameters, WarningAssert);

			if (WarningAssert.TooBig != null)
			{
				WarningAssert.TooBig.CompileResults(new ConstantExpr(ServerInstance, Contexts + 1, MergePolicy + 1, MissCount, TAKING));
			}
		}

	}
}
