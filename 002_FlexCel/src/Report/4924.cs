/*
 * Helpers for report tags. UpdateRegistry sorts how two cell ranges relate to each other. JObject
 * deletes a one-row strip of cells and then shifts the tracked positions to match. SeatUpdated
 * holds two tokens and two cell values, and VisitImport evaluates one of those values as a number.
 * CompletionData splits a string on a separator string.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
 using System.Globalization;

 namespace FlexCel.Report
 {
	internal static class MvxRequestedBy
	{
		/// <summary>
		/// The tests run in order: equal, then disjoint, then first contains second, then second
		/// contains first, else partial overlap. Equality must come first because equal ranges
		/// would also pass both containment tests. For example, (1,1,5,5) against (2,2,3,3) is not
		/// equal and not disjoint, so it returns First.
		/// </summary>
		internal static TryStatement UpdateRegistry(TXlsCellRange AccessorAdd, TXlsCellRange Completed)
		{
			bool CheckMode = AccessorAdd.Left == Completed.Left && AccessorAdd.Top == Completed.Top && AccessorAdd.Right == Completed.Right && AccessorAdd.Bottom == Completed.Bottom;

			if (CheckMode) return TryStatement.NonAjax;

			bool RefsB = AccessorAdd.Right < Completed.Left || AccessorAdd.Left > Completed.Right || AccessorAdd.Bottom < Completed.Top || AccessorAdd.Top > Completed.Bottom;

			if (RefsB) return TryStatement.ReferenceRegex;

			bool ParsersB = AccessorAdd.Left <= Completed.Left && AccessorAdd.Top <= Completed.Top && AccessorAdd.Right >= Completed.Right && AccessorAdd.Bottom >= Completed.Bottom;

			if (ParsersB) return TryStatement.First;

			bool ParsersNotB = Completed.Left <= AccessorAdd.Left && Completed.Top <= AccessorAdd.Top && Completed.Right >= AccessorAdd.Right && Completed.Bottom >= AccessorAdd.Bottom;

			if (ParsersNotB) return TryStatement.GetPointer;

			return TryStatement.FileIsDirty;
		}

	}

	internal class JObject: RectangleTool
	{
		internal JObject(int EndRegexType, int ClientCorrId, int WriteCallCount): base(TableBehaviors.Default, EndRegexType, ClientCorrId)
		{
			DarkCyan = WriteCallCount;
		}

		internal int DarkCyan;

		internal override void TestSkipWhile(ExcelFile EntryAssemblyName, VaryByAdded DStreamReader, MiniObject ActualHeight)
		{
			// The range starts and ends on row OmitRootObject+EndAttributes and spans columns
			// HeadRevision+Matchers through DarkCyan+Matchers, so only one row is deleted.
			EntryAssemblyName.DeleteRange(new TXlsCellRange(OmitRootObject +DStreamReader.EndAttributes, HeadRevision +DStreamReader.Matchers, OmitRootObject +DStreamReader.EndAttributes, DarkCyan +DStreamReader.Matchers), TFlxInsertMode.ShiftRangeDown);
			ActualHeight.MoveToElement(-1, HeadRevision+ DStreamReader.Matchers, DarkCyan +DStreamReader.Matchers, DStreamReader.Matchers);
			// One item has been removed, so ConditionalOr is decremented to keep the count in
			// step.
			--ActualHeight.ConditionalOr;
		}
	}

	internal class SeatUpdated
	{
		internal LocatedToken IsFolder;
		internal LocatedToken Configurator;
		internal TOneCellValue ContactsCreate;
		internal TOneCellValue Primes;

		internal SeatUpdated(LocatedToken CleanShutdown, LocatedToken CompletionText, TOneCellValue Substring, TOneCellValue EmailValidator)
		{
			ContactsCreate = Substring;
			IsFolder = CleanShutdown;
			Primes = EmailValidator;
			Configurator = CompletionText;
		}

		/// <summary>
		/// A null value gives 0. Otherwise the value is evaluated at offset zero against the given
		/// workbook, and the result is converted using the current culture.
		/// </summary>
		internal static double VisitImport(ExcelFile Company, TOneCellValue ThisParam)
		{
			if (ThisParam == null) return 0;

			FloatConstant size = new FloatConstant();
			size.Readable = Company;
			ThisParam.XmlInputIs(0, 0, 0, 0, size);
			return Convert.ToDouble(size.TypeRole, CultureInfo.CurrentCulture);
		}
	}

	internal static class CompletionData
	{
		/// <summary>
		/// Splits a string into an array of substrings, using another string.
		/// </summary>
		internal static string[] Substitute12(string HistorySize, string IsOriginalFile)
		{
			// A null or empty separator, or null input, gives an empty array rather than an
			// exception.
			if (HistorySize == null || IsOriginalFile == null || IsOriginalFile.Length == 0)
				return new string[0];

			var Result = new List<string>();
			int CurPos = 0;
			// Example with "a,,b" split on ",": the parts are "a" (pos 1), "" (pos 2) and "b"
			// (IndexOf is -1, so it takes the end), giving three parts. A trailing separator adds
			// no empty part, since the loop exits when CurPos reaches the length. An empty input
			// still gives one "" because do-while runs once.
			do
			{
				int nextPos = HistorySize.IndexOf(IsOriginalFile, CurPos, StringComparison.Ordinal);
				if (nextPos < 0) nextPos = HistorySize.Length;
				Result.Add(HistorySize.Substring(CurPos, nextPos - CurPos));
				CurPos = nextPos + IsOriginalFile.Length;
			} while (CurPos < HistorySize.Length);

			return Result.ToArray();
		}

	}
}
