/*
 * Parses the show, hide, autofit or numeric argument of a row or column tag into fields that
 * derived classes read. The constructor reads the first argument. For autofit, it reads four more:
 * an adjustment percentage, a fixed amount, and two limits that are each either a keyword or a
 * number. Test3x0 parses each limit, and MapConstructor turns a keyword limit into -1 in the
 * matching field.
 */
using System;
using FlexCel.Core;
using System.Globalization;
using FlexCel.XlsAdapter;
using FlexCel.Report.DataMaps;

namespace FlexCel.Report
{
	/// <summary>
	/// Base class for cols and cells that verifies Show Hide and Autofit.
	/// </summary>
	internal abstract class Target2: FuncBuilder
	{
		protected double DebuggerHidden;
		protected int ThreadExecutor;
		protected MongoDefaults MultiplyRole;
		protected double FixedBoolArray;
		protected double RpElement;
		protected DbTypeLookup OrderStream;
		protected TXlsCellRange PositionInFile;
		/// <summary>
		/// Md5HashRef needs one element for show, hide or a number, and five when the first element
		/// is the autofit keyword.
		/// </summary>
		internal Target2(string NpgsqlLogMessage, TOneCellValue TestDatabase, TValueType AStringArray, TRichString[] Md5HashRef):
			base(NpgsqlLogMessage, AStringArray, -1)
		{
			double x = 0;
			string SetOption = LogEventInfo.CompareField(Md5HashRef[0]).Trim();
			if (String.Equals(SetOption, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
                OrderStream = DbTypeLookup.GuidString;
			else if (String.Equals(SetOption, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
                OrderStream = DbTypeLookup.DeclaredOnly;
			else if (String.Equals(SetOption, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
			{
                OrderStream = DbTypeLookup.ThePolicy;
				
				//The adjustment
                string AllProperties = LogEventInfo.CompareField(Md5HashRef[1]).Trim();
				if (AllProperties != null && AllProperties.Length > 0)
				{
					// The adjustment is a percentage, so "120" is stored as 1.2; an empty argument
					// gives 0.
					if (RequireJs.GetTestBitmap(AllProperties, CultureInfo.InvariantCulture, out x)) DebuggerHidden = x / 100.0;
					else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, AllProperties);
				}
				else
					DebuggerHidden = 0;

                string Include = LogEventInfo.CompareField(Md5HashRef[2]).Trim();
				if (Include != null && Include.Length > 0)
				{
					// Convert.ToInt32 rounds to the nearest integer, with ties going to the even
					// value, so "2.5" gives 2.
					if (RequireJs.GetTestBitmap(Include, CultureInfo.InvariantCulture, out x)) ThreadExecutor = Convert.ToInt32(x);
					else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, Include);

				}
				else
					ThreadExecutor = 0;

				//DontShrink / DontGrow
				MultiplyRole = MongoDefaults.GoodXri;
                // Both limits update the same MultiplyRole, so when both hold a keyword the second
                // one wins. A numeric limit leaves MultiplyRole unchanged and fills only its own
                // field.
                Test3x0(LogEventInfo.CompareField(Md5HashRef[3]).Trim(), ref MultiplyRole, out FixedBoolArray);
                Test3x0(LogEventInfo.CompareField(Md5HashRef[4]).Trim(), ref MultiplyRole, out RpElement);
			}
			else if (RequireJs.GetTestBitmap(SetOption, CultureInfo.InvariantCulture, out x))
			{
                // A bare number is kept as written, without the division by 100 that the autofit
                // adjustment gets.
                OrderStream = DbTypeLookup.Params;
				DebuggerHidden = x;
			}
			else 
				FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, SetOption, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);

		}

		private static void Test3x0(string Architecture, ref MongoDefaults Median, out double NumParams)
		{
			// NumParams is reset to 0 first, so a keyword or an empty argument leaves the limit at
			// 0.
			NumParams = 0;

			if (String.Equals(Architecture, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) Median = MongoDefaults.CountryLabel;
			else if (String.Equals(Architecture, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) Median = MongoDefaults.RecursionLimit;
			else if (Architecture != null && Architecture.Length > 0)
			{
				double x = 0;
				if (RequireJs.GetTestBitmap(Architecture, CultureInfo.InvariantCulture, out x))
				{
					NumParams = x;
					return;
				}
				// Reached only for non-empty text that is neither keyword nor a number.
				FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, Architecture, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
			}
		}
		protected void MapConstructor(ExcelFile Artist)
		{
            // Only a keyword limit changes a field: CountryLabel sets FixedBoolArray to -1 and
            // RecursionLimit sets RpElement to -1, while GoodXri keeps both numbers.
            switch (MultiplyRole)
            {
                case MongoDefaults.CountryLabel:
                    FixedBoolArray = -1;
                    break;
                case MongoDefaults.RecursionLimit:
                    RpElement = -1;
                    break;
            }
            return;
		}
	} //class
} //namespace
