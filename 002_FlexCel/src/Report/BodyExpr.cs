/*
 * Turns the text arguments of a global autofit setting into typed values. When the expression
 * runs, it copies those values onto the RecordType object of the evaluation context. The
 * constructor compares each argument with fixed keywords from ReportTag, ignoring case, and parses
 * the numeric ones with the invariant culture. Any other text is reported through
 * FlxMessages.ThrowException. CheckLiteral handles the merged-cell mode, where a keyword may be
 * followed by a signed offset. MyMethod runs the base evaluation first and then writes the five
 * stored settings.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	internal class BodyExpr: FuncBuilder
	{
		private MyLogger DllImport;
		/// <summary>
		/// Holds the keep or don't-keep choice; it has no default, so one of the two keywords must
		/// be given.
		/// </summary>
		private bool FHasSEH;
		private double CharSetUnicode;
		private int Confidential;
        private TAutofitMerged CreationDate;

		internal BodyExpr(string IsBuffering, TOneCellValue Translation, string EndKey, string Dependency, string ConfigPath, string StartCalled, string HasWidget)
            : base(IsBuffering, TValueType.AutofitSettings, -1)
		{
			// Only the "on" keyword sets DllImport; "off" leaves it at its default value, and any
			// other text is reported as an invalid global autofit.
			if (String.Equals(EndKey, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))DllImport = MyLogger.Creators;
			else if (!String.Equals(EndKey, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, EndKey, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);

			if (String.Equals(Dependency, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))FHasSEH = true;
			else if (String.Equals(Dependency, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))FHasSEH = false;
			else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, Dependency, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

			//Percent
			if (ConfigPath == null || ConfigPath.Length == 0) CharSetUnicode = 1;
			else
			{
				double x = 0;
				// The percentage is stored as a factor: "110" gives 110 / 100.0 = 1.1, while a
				// null or empty argument gives 1.
				if (RequireJs.GetTestBitmap(ConfigPath, CultureInfo.InvariantCulture, out x)) CharSetUnicode = x / 100.0;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, ConfigPath);
			}

			//FixedCell
			if (StartCalled == null || StartCalled.Length == 0) Confidential = 0;
			else
			{
				double x = 0;
				// Convert.ToInt32 rounds to the nearest integer, with ties going to the even
				// number, so "2.5" becomes 2 and "3.5" becomes 4; a null or empty argument gives
				// 0.
				if (RequireJs.GetTestBitmap(StartCalled, CultureInfo.InvariantCulture, out x)) Confidential = Convert.ToInt32(x);
				else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, StartCalled);
			}

			//MergeCell values.
			if (HasWidget == null || HasWidget.Length == 0) CreationDate = TAutofitMerged.OnLastCell;
			else if (String.Equals(HasWidget, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))CreationDate = TAutofitMerged.None;
			else if (String.Equals(HasWidget, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))CreationDate = TAutofitMerged.Balanced;
			else if (!CheckLiteral(HasWidget, ReportTag.StrAutofitModeFirst, "+",
				TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell)
				&& !CheckLiteral( HasWidget, ReportTag.StrAutofitModeLast, "-",
                TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
				FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, HasWidget, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
		}
		/// <summary>
		/// Tries one keyword form of the merged-cell mode and returns false when the text does not
		/// start with SessionHandle, so the constructor can move on to the next form. The
		/// first-cell form is tried before the last-cell form, and an empty argument never gets
		/// here because it already means OnLastCell. A bare keyword selects OverloadedData[0].
		/// Otherwise the rest of the text must be the sign in IgnoreProxy followed by a number,
		/// used as an index, so the last-cell keyword plus "-2" selects OnLastCellMinusTwo.
		/// </summary>
		private bool CheckLiteral(string ReferencedType, string SessionHandle, string IgnoreProxy, params TAutofitMerged[] OverloadedData)
		{
			if (!ReferencedType.StartsWith(SessionHandle, StringComparison.OrdinalIgnoreCase)) return false;

			string Temp = ReferencedType.Substring(SessionHandle.Length).Trim();
			if (Temp.Length == 0) 
			{
				CreationDate = OverloadedData[0];
				return true;
			}

			// Text after the keyword that does not start with the expected sign, such as "-" after
			// the first-cell keyword, is reported as invalid.
			if (!Temp.StartsWith(IgnoreProxy, StringComparison.Ordinal)) FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, ReferencedType, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

			// Drops the one-character sign so only the number is parsed.
			Temp = Temp.Substring(1);
			double res = 0;
			if (RequireJs.GetTestBitmap(Temp, CultureInfo.InvariantCulture, out res))
			{
				int i = Convert.ToInt32(res);
				// Indexes outside 0 to 4 are reported; "+0" picks the same entry as the bare
				// keyword.
				if (i< 0 || i >=OverloadedData.Length) FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, ReferencedType, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
				CreationDate = OverloadedData[i];
				return true;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, ReferencedType, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			return false;
		}
		protected override void MyMethod(int MaxDistance, int TypeCount, int MapFunction, int LivePreview, XmlFoldStart IsDebugEnabled)
		{
			// The base evaluation runs before the settings are copied.
			base.MyMethod(MaxDistance, TypeCount, MapFunction, LivePreview, IsDebugEnabled);
			// The settings are copied only when the context carries a RecordType; otherwise this
			// call does not use the stored values.
			if (IsDebugEnabled.RecordType != null)
			{
				IsDebugEnabled.RecordType.TheBinder = DllImport;
                IsDebugEnabled.RecordType.EButton = CharSetUnicode;
                IsDebugEnabled.RecordType.LockerObj = Confidential;
                IsDebugEnabled.RecordType.YieldBlock = FHasSEH;
                IsDebugEnabled.RecordType.FPrivate = CreationDate;
			}
		}
	}
}
