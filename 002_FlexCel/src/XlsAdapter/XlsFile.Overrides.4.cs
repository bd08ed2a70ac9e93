using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	public partial class XlsFile
	{
		#region Name and function lookups of the formula parser
		internal override NancyFxSection SetNavigator()
		{
			return HttpPortCmd.SpeakingClock.NameTracker;
		}

		internal override FlexCel.Core.LazySeq InflateMember(string functionName)
		{
			return FindUserDefinedFunction(functionName);
		}

		internal override void IsCharacter(string functionName, out int externSheetIndex, out int nameIndex)
		{
			HttpPortCmd.SpeakingClock.ExternSheetCached.GetLastLine2(functionName, out externSheetIndex, out nameIndex);
		}

		internal override int OpenMaster(int externSheetIndex, string name)
		{
			return HttpPortCmd.SpeakingClock.ExternSheetCached.PrintText(externSheetIndex, name);
		}

		internal override int PragmaWarning(int sheet)
		{
			return HttpPortCmd.SpeakingClock.ExternSheetCached.OnDestroyed(SheetCount, sheet);
		}

		internal override int LinkedResource(string sheets, bool isArrayFormula, bool allowExternal, bool allowBooks)
		{
			string firstSheet = sheets;
			string lastSheet = sheets;
			int colon = sheets.IndexOf(':');
			if (colon >= 0)
			{
				firstSheet = sheets.Substring(0, colon);
				lastSheet = sheets.Substring(colon + 1);
			}
			int first = GetSheetIndex(firstSheet, false);
			int last = GetSheetIndex(lastSheet, false);
			if (first < 1 || last < 1) return -1;
			return HttpPortCmd.SpeakingClock.ExternSheetCached.FindRoot(SheetCount, first - 1, last - 1);
		}

		internal override int FiltersTest(string bookAndSheets, bool readOnly, bool isArrayFormula, bool allowExternal, bool allowBooks, bool forName, out bool isLocal, out int localSheet)
		{
			// "[Book]Sheet1:Sheet2", "[Book]" or a plain book name (for names in other books).
			string bookName = bookAndSheets;
			string sheets = null;
			if (bookAndSheets.StartsWith("[", StringComparison.Ordinal))
			{
				int close = bookAndSheets.IndexOf(']');
				if (close < 0) { isLocal = false; localSheet = -1; return -1; }
				bookName = bookAndSheets.Substring(1, close - 1);
				sheets = bookAndSheets.Substring(close + 1);
				if (sheets.Length == 0) sheets = null;
			}

			string ownName = ActiveFileName == null ? null : System.IO.Path.GetFileName(ActiveFileName);
			isLocal = string.Equals(bookName, ownName, StringComparison.OrdinalIgnoreCase);
			if (isLocal)
			{
				if (sheets == null)
				{
					localSheet = -1;
					return PragmaWarning(0xFFFF);
				}
				string firstSheet = sheets;
				int colon = sheets.IndexOf(':');
				if (colon >= 0) firstSheet = sheets.Substring(0, colon);
				localSheet = GetSheetIndex(firstSheet, false) - 1;
				return LinkedResource(sheets, isArrayFormula, allowExternal, allowBooks);
			}

			localSheet = -1;
			string first = sheets;
			string last = sheets;
			if (sheets != null)
			{
				int colon = sheets.IndexOf(':');
				if (colon >= 0)
				{
					first = sheets.Substring(0, colon);
					last = sheets.Substring(colon + 1);
				}
			}
			return HttpPortCmd.SpeakingClock.ExternSheetCached.CreatePopup(bookName, first, last);
		}

		internal override int CreateSalt(string name, int sheet, int options)
		{
			// sheet is 1-based here (0 for the workbook); names keep it 0-based, negative for a global name. Indexes returned are 0-based.
			return AddNameIfMissing(name, sheet - 1, options);
		}

		internal override void TestMinValue(string functionName, int sheet, bool isFutureFunction, out int nameIndex)
		{
			// A function that lives in the workbook (or a future function) is referenced through a hidden name that holds it.
			int options = TXlsNamedRange.HiddenFlag | TXlsNamedRange.FunctionFlag;
			if (!isFutureFunction) options |= TXlsNamedRange.ProcFlag;
			nameIndex = AddNameIfMissing(functionName, sheet < 0 ? -1 : sheet, options);
		}

		private int AddNameIfMissing(string name, int nameSheet, int options)
		{
			PropertyCase names = HttpPortCmd.SpeakingClock.NameTracker;
			int index = names.CouldBeJson(nameSheet, name);
			if (index >= 0) return index;
			return names.FixWhitespace(new TXlsNamedRange(name, nameSheet, 0, 0, 0, 0, 0, options), this, HttpPortCmd.SpeakingClock);
		}
		#endregion

		#region Defined names read by the evaluator
		internal override FlexCel.Core.JpegFormat IsRelativePath(int nameIndex, out string rangeText, out bool isGlobal, out bool givesNA)
		{
			PropertyCase names = HttpPortCmd.SpeakingClock.NameTracker;
			if (nameIndex < 1 || nameIndex > names.Count)
			{
				rangeText = null;
				isGlobal = true;
				givesNA = true;
				return null;
			}
			ProcessState name = names[nameIndex - 1];
			isGlobal = name.MachineHash < 0 || name.MachineHash == 0xFFFF;
			givesNA = false;
			// A name that stands for a function (of the workbook or an add-in) gives the function's name instead of a range to evaluate.
			rangeText = (name.OptionFlags & (TXlsNamedRange.FunctionFlag | TXlsNamedRange.ProcFlag)) != 0 ? name.Name : null;
			return name.RefKeywordRole;
		}

		internal override FlexCel.Core.JpegFormat OpenAsync(int namePosition, int nameIndex, out string bookName, out string nameText, out int sheetIndex, out bool isFunction, out bool isInvalid)
		{
			bookName = null;
			nameText = null;
			sheetIndex = -1;
			isFunction = false;
			isInvalid = false;

			Router3 externs = HttpPortCmd.SpeakingClock.ExternSheetCached;
			bool isExternal = false;
			if (namePosition >= 0)
			{
				if (namePosition >= externs.k11dafd3b5fd84704b6eb68642e619926) { isInvalid = true; return null; }
				int firstSheet, lastSheet;
				string externBook;
				externs.ListBranches(namePosition, out firstSheet, out lastSheet, out isExternal, out externBook);
			}

			if (!isExternal)
			{
				PropertyCase names = HttpPortCmd.SpeakingClock.NameTracker;
				if (nameIndex < 1 || nameIndex > names.Count) { isInvalid = true; return null; }
				return names[nameIndex - 1].RefKeywordRole;
			}

			// A name of another book, or a function of an add-in.
			nameText = externs.GetILLabel(namePosition, nameIndex, out bookName, out sheetIndex);
			isFunction = externs.b146693ab6d9644aaa12687b0eec000e9[externs.GetSystemMenu(namePosition)].IsAddIn;
			return null;
		}

		internal override object SetPinvokeMap(int nameIndex, int sheetIndex, FlexCel.Core.BoxedCast mode, ProxyBase calcState, SparkleWatcher calcStack)
		{
			// nameIndex is 1-based as FindNamedRange returns it; sheetIndex is the 1-based sheet of a local name, 0 or less for a global one.
			PropertyCase names = HttpPortCmd.SpeakingClock.NameTracker;
			if (nameIndex < 1 || nameIndex > names.Count) return TFlxFormulaErrorValue.ErrRef;
			FlexCel.Core.JpegFormat tokens = names[nameIndex - 1].RefKeywordRole;
			if (tokens == null || tokens.IsBsonDateTime) return TFlxFormulaErrorValue.ErrName;

			int sheet = sheetIndex > 0 ? sheetIndex : ActiveSheet;
			OrderLine context = new OrderLine(this, sheet, 0, 0, 0, 0, 1, 1, true);
			return tokens.ReplaceChar1(context, mode, calcState, calcStack);
		}
		#endregion
	}
}
