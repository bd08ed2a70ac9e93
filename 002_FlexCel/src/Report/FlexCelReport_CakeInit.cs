/*
 * These classes are DateFormat subclasses that each act on the output file after the base
 * AfterScenario step. SparkleGitBin merges a cell range that comes from a named range or from an
 * expression evaluated per record. Int128 inserts a horizontal page break. StreamAccess stores two
 * percentages between 0 and 100. WithType looks up a column value in another data source, using a
 * key computed per record. FakeTableIndex pairs a DataView with a cached key array that PathsEqual
 * compares against.
 */
using System;
using System.Xml;
using FlexCel.Core;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
	internal class SparkleGitBin: DateFormat
	{
		private int IfRange;
		private int JsPersistent;
		private int SharedKeyLite;
		private int PrevInAEL;
		private TOneCellValue UrlTemplate;

		internal SparkleGitBin(ExcelFile EscChar, AzureADGraph Folders, NameVariables BinaryNull, FlexCelReport IsToken, string Localization, TOneCellValue Yellow, string AsBsonArray) : base(Localization, TValueType.MergeRange, -1)
		{
			// A name that resolves as a named range fixes the merge bounds now, and UrlTemplate
			// then stays null.
			if (FindConditions(EscChar, AsBsonArray)) return;

			int Error = -1;
			UrlTemplate = ObjectDef.GetAdapters(ObjectDef.IsInterface(EscChar, new TRichString(AsBsonArray), ref Error), EscChar, Folders, Error, BinaryNull, IsToken);
		}

		private bool FindConditions(ExcelFile EventId, string LastLine)
		{
			TXlsNamedRange ra = EventId.GetNamedRange(LastLine, -1, EventId.ActiveSheet);
			// If the name is not found with the active sheet, a second lookup passes 0 in place of
			// ActiveSheet.
			if (ra == null) ra = EventId.GetNamedRange(LastLine, -1, 0);
			if (ra != null)
			{
				IfRange = ra.Top;
				JsPersistent = ra.Left;
				SharedKeyLite = ra.Bottom;
				PrevInAEL = ra.Right;
				return true;
			}
			return false;
		}

		protected override void AfterScenario(int Ncols, int Nrows, int row, int col, CanAssignArray AlignItems)
		{
			if (UrlTemplate != null)
			{
				CanAssignArray arr = new CanAssignArray();
				UrlTemplate.Comeback(Ncols, Nrows, 0, 0, arr);
				string s = RealTimer.NoSemiColon3(arr.DeftypeSym);

				// FindConditions also stores the bounds itself when the evaluated text names a
				// range in the target file. Only otherwise is the text parsed as cell references.
				if (AlignItems.VariableName != null && !FindConditions(AlignItems.VariableName, s))
				{
					string[] Refs = s.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));

					// Accepts one part, a single cell, or two parts, two corners. Any other count
					// is reported as an invalid reference.
					if (Refs == null || Refs.Length != 2 && Refs.Length != 1) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, s);

					TCellAddress a = new TCellAddress(Refs[0]);

					IfRange = a.Row;
					JsPersistent = a.Col;

					// With one part, a still holds the first cell, so the bottom-right corner
					// equals the top-left corner.
					if (Refs.Length > 1)
					{
						a = new TCellAddress(Refs[1]);

					}

					SharedKeyLite = a.Row;
					PrevInAEL = a.Col;

				}
			}

			// Bounds are offset by the current row and column. For example, top 2, left 1, bottom
			// 3, right 4 with row 10 and col 0 merges 12,1 to 13,4.
			if (AlignItems.VariableName != null) AlignItems.VariableName.MergeCells(IfRange + row, JsPersistent + col, SharedKeyLite + row, PrevInAEL + col);
			base.AfterScenario(Ncols, Nrows, row, col, AlignItems);
		}
	}


	internal class Int128 : DateFormat
	{
		internal Int128(string CanExecute, TOneCellValue SetIsSpecified) : base(CanExecute, TValueType.HPageBreak, -1)
		{
		}

		protected override void AfterScenario(int ILRanges, int TrueBool, int orders, int original_event, CanAssignArray KeyboardId)
		{
			// The break goes at ILRanges + 1 + orders. For example, 5 and 3 insert it at row 9.
			if (KeyboardId.VariableName != null) KeyboardId.VariableName.InsertHPageBreak(ILRanges + 1 + orders, true);
			base.AfterScenario(ILRanges, TrueBool, orders, original_event, KeyboardId);
		}
	}


	internal class StreamAccess: DateFormat
	{
		private int TrueTypeFont;
		private int IsectStart;

		internal StreamAccess(string PairwiseUnique, TOneCellValue TargetElement, string ReturnTo, string Md5HashRef) : base(PairwiseUnique, TValueType.AutoPageBreaks, -1)
		{
			// ReturnTo defaults to 20 and Md5HashRef defaults to 95. Each is checked against the 0
			// to 100 range and reported with its own error code.
			IsectStart = FindName(ReturnTo, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			TrueTypeFont = FindName(Md5HashRef, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

		private static int FindName(string PreviousNodes, int Binary, FlxErr IsInteger)
		{
			int Pos = -1;

			if (PreviousNodes == null || PreviousNodes.Length == 0)
				Pos = Binary;
			else
			{
				double a;
				// Parsing uses the invariant culture and the cast truncates. For example, "33.7"
				// gives 33, while "150" fails the range check below.
				if (LookupGroup.OnLoaded(PreviousNodes, System.Globalization.CultureInfo.InvariantCulture, out a)) Pos = (int)a; else FlxMessages.ThrowException(IsInteger, PreviousNodes);
			}
			if (Pos < 0 || Pos > 100) FlxMessages.ThrowException(IsInteger, PreviousNodes);
			return Pos;
		}

		internal static StreamAccess FindSeatType(TRichString OperatorType, TOneCellValue Sub2ProperName, TRichString ParentAssembly)
		{
			List<TRichString> args = new List<TRichString>();
			ObjectDef.TestNotGT(OperatorType, ParentAssembly, args);

			// One or two arguments are allowed. A missing argument becomes null and falls back to
			// its default in FindName.
			if (args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, OperatorType);

			string Script = args.Count < 1 ? null : RealTimer.NoSemiColon3(args[0]);
			string Markup = args.Count < 2 ? null : RealTimer.NoSemiColon3(args[1]);
			return new StreamAccess(OperatorType.ToString(), Sub2ProperName, Script, Markup);
		}

		protected override void AfterScenario(int InMemory, int Value5, int TabCount, int Person, CanAssignArray Author)
		{
			// These values are written after the base call, so they replace anything the base step
			// stored in those fields.
			base.AfterScenario(InMemory, Value5, TabCount, Person, Author);
			Author.Expressions = IsectStart;
			Author.Streams = TrueTypeFont;
		}

	}


	internal class WithType : DateFormat
	{
		private TOneCellValue TargetPos;
		private int ShouldEmbedUrl;
		private XshdElement ClassType;
		private string DefinesEnv;

		private WithType(string OAuthChannel, TOneCellValue HttpSession, string ButtonText, string IsDebuggable, TOneCellValue PropertyMapped, string NextInChain, int TargetKeyword, FlexCelReport ExitKindToken, string Defines) : base(OAuthChannel, TValueType.Lookup, TargetKeyword)
		{
			TargetPos = PropertyMapped;
			// The data source is resolved once, when the object is built. An unknown source or
			// column name is reported here rather than for each record.
			ClassType = ExitKindToken.HasNullCheck(ButtonText);

			if (ClassType == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, ButtonText, Defines);
			ShouldEmbedUrl = ClassType.JobTitle.GetColumn(NextInChain);
			if (ShouldEmbedUrl < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, NextInChain, ButtonText);
			DefinesEnv = IsDebuggable;
		}

		protected override void Dispose(bool DrawFrame)
		{
			try
			{
				// TargetPos is disposed only on an explicit dispose, and the finally block runs
				// base.Dispose even if that disposal throws.
				if (DrawFrame && TargetPos != null) TargetPos.Dispose();
			}
			finally
			{ base.Dispose(DrawFrame); }
		}

		internal static WithType ParseComment(ExcelFile ThreadId, AzureADGraph PrivateRead, NameVariables NextChar, FlexCelReport ViewData, TOneCellValue WriteState, TRichString BreakAfter, TRichString HasBeenStopped)
		{
			TRichString[] Pars = new TRichString[4];
			int error = -1;
			// Pars gets the data source name, the value passed to Lookup, the key expression, and
			// the column name, in that order.
			ObjectDef.SetRefValue(BreakAfter, HasBeenStopped, Pars);

			int defCodeStart = -1;
			// The font of the first RTF run is kept only when that run starts at character 0.
			// Otherwise -1 goes to the base constructor.
			if (BreakAfter.RTFRunCount > 0 && BreakAfter.RTFRun(0).FirstChar == 0)
			{
				defCodeStart = BreakAfter.RTFRun(0).FontIndex;
			}

			return new WithType(BreakAfter.ToString(), WriteState,
				Pars[0].ToString(),
				Pars[1].ToString(),
				ObjectDef.GetAdapters(ObjectDef.IsInterface(ThreadId, Pars[2], ref error), ThreadId, PrivateRead, error, NextChar, ViewData),
				Pars[3].ToString(), defCodeStart, ViewData, BreakAfter.ToString());
		}

		protected override void AfterScenario(int IdCodeKey, int RParToken, int SymMethod, int Domain, CanAssignArray IsRootClass)
		{
			IsRootClass.TextTop = ElementMap;
			CanAssignArray arr = new CanAssignArray(IsRootClass.SchedThread);
			TargetPos.Comeback(IdCodeKey, RParToken, SymMethod, Domain, arr);

			object o = null;

			// An array result supplies several key values at once. Any other result is wrapped as
			// a single key.
			object[] vals = arr.DeftypeSym as object[];
			if (vals != null)
				o = ClassType.JobTitle.Lookup(ShouldEmbedUrl, DefinesEnv, vals);
			else
				o = ClassType.JobTitle.Lookup(ShouldEmbedUrl, DefinesEnv, new object[] { arr.DeftypeSym });

			if (o == null) {IsRootClass.DeftypeSym = null; return;}

			object old = o;
			string s = old as string;

			// Carriage returns become spaces. For example, "a\r\nb" is stored as "a \nb".
			if (s != null && s.IndexOf('\r') >= 0)
			{
				old = s.Replace('\r',' ');
			}

			IsRootClass.DeftypeSym = old;
		}
	}


	internal class FakeTableIndex: IDisposable
	{
		internal DataView DoWhilePattern;
		internal DataRowView DwExStyle;
		internal object[] Culture;

		internal FakeTableIndex(DataView PaintBrushes)
		{
			DoWhilePattern = PaintBrushes;
		}

		/// <summary>
		/// No cached key never matches. Elements are compared with Equals, and a null element
		/// matches only null.
		/// </summary>
		internal bool PathsEqual(object[] HandlerName)
		{
			if (Culture == null) return false;
			if (HandlerName == null || Culture.Length != HandlerName.Length) return false;
			for (int i = 0; i < Culture.Length; i++)
			{
				if (Culture[i] == null)
				{
					if (HandlerName[i] != null) return false;
				}
				else if (!Culture[i].Equals(HandlerName[i])) return false;
			}
			return true;
		}

		#region IDisposable Members

		public void Dispose()
		{
			// The view is released and cleared, so a second call only repeats SuppressFinalize.
			if (DoWhilePattern != null)DoWhilePattern.Dispose();
			DoWhilePattern = null;
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
