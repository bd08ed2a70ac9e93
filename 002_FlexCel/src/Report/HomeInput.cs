/*
 * Reads the settings of a global autofit tag and applies them to the output's Excluded settings
 * when evaluated. The constructor checks an on/off switch and a keep/don't-keep switch,
 * case-insensitively. It converts an adjustment percent into a factor and reads a fixed adjustment
 * rounded to an int. It also picks a merged-cell autofit mode. EndProperty parses the numbered
 * "first"/"last" mode forms.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	internal sealed class HomeInput: BrushSorter
	{
		#region Private Methods
		/// <summary>
		/// An off switch leaves Watchers at its default value, while on sets FConstant. An empty
		/// adjustment means a factor of 1.0; "110" gives 1.1. The fixed adjustment goes through
		/// Convert.ToInt32, which rounds half to even, so 2.5 becomes 2.
		/// </summary>
		internal HomeInput(string NoSpellCheck, TOneCellValue BoolValue, string Nearest, string LastMember, string DefaultWidth, string MarginSize, string Formatters) :
			base(NoSpellCheck, TValueType.AutofitSettings, -1)
		{
			if (String.Equals(Nearest, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
			{
				Watchers = PdbScope.FConstant;
			}
			else if (!String.Equals(Nearest, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, Nearest, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff); 
			}

			if (String.Equals(LastMember, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
			{
				GroupFocus = true;
			}
			else if (String.Equals(LastMember, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
			{
				GroupFocus = false;
			}
			else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, LastMember, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

			if (DefaultWidth == null || DefaultWidth.Length == 0) 			
				HexFloat = 1.0;
			else
			{
				double DefaultWidthD = 0;
				if (BlowUpModule.EnumToString(DefaultWidth, CultureInfo.InvariantCulture, out DefaultWidthD))
				{
					HexFloat = DefaultWidthD / 100.0;
				}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, DefaultWidth);
				}
			}


			if (MarginSize == null || MarginSize.Length == 0) 			
				ZoomManually = 0;
			else
			{
				double MarginSizeD = 0;
				if (BlowUpModule.EnumToString(MarginSize, CultureInfo.InvariantCulture, out MarginSizeD))
				{
					ZoomManually = Convert.ToInt32(MarginSizeD);
				}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, MarginSize);
				}
			}


			// With no mode given, the mode is OnLastCell.
			if (Formatters == null || Formatters.Length == 0) 			
				HttpEntity = TAutofitMerged.OnLastCell;
			else
			{
				if (String.Equals(Formatters, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
					HttpEntity = TAutofitMerged.None;
				else if (String.Equals(Formatters, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
					HttpEntity = TAutofitMerged.Balanced;
				else if (EndProperty(Formatters, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell))
				{}
				else if (EndProperty(Formatters, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
				{}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Formatters, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
				}
			}

		}

		/// <summary>
		/// Returns false only when the text does not start with the prefix. After the prefix, empty
		/// text selects ThisParameter[0]. Otherwise the text must start with the sign, and the
		/// rounded number after it picks an entry from 0 to 4: the first prefix with "+2" gives
		/// OnThirdCell, and the last prefix with "-1" gives OnLastCellMinusOne. Any other number
		/// throws.
		/// </summary>
		private bool EndProperty(string PreviousTool, string RemovedItems, string Sublocation, params TAutofitMerged[] ThisParameter)
		{
			if (!PreviousTool.StartsWith(RemovedItems, StringComparison.OrdinalIgnoreCase)) return false;
			string NumText = PreviousTool.Substring(RemovedItems.Length).Trim();
			if (NumText.Length == 0)
			{
				HttpEntity = ThisParameter[0];
				return true;
			}
			
			if (!NumText.StartsWith(Sublocation, StringComparison.Ordinal))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, PreviousTool, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			}

			NumText = NumText.Substring(1);
			double N = 0;
			if (BlowUpModule.EnumToString(NumText, CultureInfo.InvariantCulture, out N))
			{
				int NNum = Convert.ToInt32(N);
				if (NNum < 0 || NNum >= ThisParameter.Length)
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, PreviousTool, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);					
				}
				HttpEntity = ThisParameter[NNum];
				return true;

			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, PreviousTool, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			return false;
		}

		#endregion

		#region Overrides
		/// <summary>
		/// When the output carries no Excluded settings object, nothing is applied.
		/// </summary>
		protected override void ExpandCapacity(int Easting, int IsCacheValid, int TitleCaps, int AllowEmpty, RootDest AInteger)
		{
			base.ExpandCapacity(Easting, IsCacheValid, TitleCaps, AllowEmpty, AInteger);
			if (AInteger.Excluded != null)
			{
				AInteger.Excluded.Broker = Watchers;
				AInteger.Excluded.Dbtype = HexFloat;
				AInteger.Excluded.InternalTcp = ZoomManually;
				AInteger.Excluded.AuthOffset = GroupFocus;
				AInteger.Excluded.ProtectedField = HttpEntity;
			}			
		}
        #endregion

        #region Private Fields
        private PdbScope Watchers;
        private bool GroupFocus;
        private double HexFloat;
        private int ZoomManually;
        private TAutofitMerged HttpEntity;
        #endregion
    }
}
