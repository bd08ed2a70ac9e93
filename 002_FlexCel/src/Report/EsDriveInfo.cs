/*
 * Handles the AutoPageBreaks tag. It parses up to two optional numbers: a percent that defaults to
 * 20 and a page scale that defaults to 95. Each must be between 0 and 100. ExpandCapacity copies
 * both into the output after the base step runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	/// <summary>
	/// An AutoPageBreaks node.
	/// </summary>
	internal sealed class EsDriveInfo: BrushSorter
	{
		#region Private Methods
		internal EsDriveInfo(string LastSendTime, TOneCellValue MapFunction, string WrappedMap, string OnlyInC): 
			base(LastSendTime, TValueType.AutoPageBreaks, -1)
		{
			MimeMapping = FindFieldProps(WrappedMap, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			ResizeCursorW = FindFieldProps(OnlyInC, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

		/// <summary>
		/// Empty or null text yields the default. Other text is parsed with the invariant culture
		/// and truncated by the int cast, so "33.7" becomes 33. The 0–100 check runs after parsing,
		/// and text that does not parse throws HoistedVariant.
		/// </summary>
		private static int FindFieldProps(string FillShape, int OtherGuid, FlxErr HoistedVariant)
		{
			int Result = -1;
			if (FillShape == null || FillShape.Length == 0) Result = OtherGuid;
			else
			{ 
				double v = 0;
				if (BlowUpModule.EnumToString(FillShape, CultureInfo.InvariantCulture, out v)) 
					Result = (int)v;
				else 
					FlxMessages.ThrowException(HoistedVariant, FillShape);				
			}

			if (Result < 0 || Result > 100) FlxMessages.ThrowException(HoistedVariant, FillShape);
			return Result;			
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// More than two arguments throws. A missing argument is passed on as null so that
		/// FindFieldProps substitutes its default.
		/// </summary>
		internal static EsDriveInfo CreateItems(TRichString Decimal1, TOneCellValue Permissions, TRichString BreakAfter)
		{
			List<TRichString> Tokens = new List<TRichString>();
			DropPlace.SendDelete(Decimal1, BreakAfter, Tokens);
			if (Tokens.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Decimal1);

            string PercentS;
			if (Tokens.Count < 1) PercentS = null;
			else PercentS = CV_special.EnumeratorTest(Tokens[0]); 

			string PageScaleS;
			if (Tokens.Count < 2) PageScaleS = null;
			else PageScaleS = CV_special.EnumeratorTest(Tokens[1]);

			return new EsDriveInfo(Decimal1.ToString(), Permissions, PercentS, PageScaleS);
		}
		#endregion

		#region Overrides
		/// <summary>
		/// CLIHeader receives the percent and Level4 the page scale.
		/// </summary>
		protected override void ExpandCapacity(int UploadScript, int BackContent, int NullableDouble, int BlogDate, RootDest GetName)
		{
			base.ExpandCapacity(UploadScript, BackContent, NullableDouble, BlogDate, GetName);
			GetName.CLIHeader = MimeMapping;
			GetName.Level4 = ResizeCursorW;
		}
		#endregion

        #region Private Fields
        private int ResizeCursorW;
        private int MimeMapping;
        #endregion
    }
}
