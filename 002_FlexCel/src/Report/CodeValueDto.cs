/*
 * Turns the text arguments of a global autofit setting into five typed values when the node is
 * built, and copies those values onto the shared settings object each time the node runs. The
 * constructor checks each argument against the ReportTag keywords or reads it as a number. When an
 * argument matches nothing, it reports a FlxErr code through FlxMessages.ThrowException.
 * AddNamespaces handles the first-cell and last-cell merged modes, which take an optional signed
 * offset. RunProcess calls the base first and then writes the stored values to EndTimeOfDay only
 * when that object exists.
 */
using System;
namespace FlexCel.Report
{
	internal class CodeValueDto : FileParameter
	{
		/// <summary>
		/// Only the on keyword sets this; the off keyword leaves it at its default value.
		/// </summary>
		EffectHelper Bundle;
		bool   VarianceMask;
		double IsSingleton;
		int    DwMinor;
		FlexCel.Core.TAutofitMerged Implicit;

		internal CodeValueDto(string FileID, TOneCellValue ValueDouble, string Opener, string IsRemoveOn, string WholeSalePrice, string Declaration, string BadExtension): base(FileID, TValueType.AutofitSettings, -1)
		{
			// Keywords are compared ignoring case, so any capitalization of the on or off tag is
			// accepted.
			if(string.Equals(Opener, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
			{
				Bundle = EffectHelper.NlogAssembly;
			}
			else if(!string.Equals(Opener, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
			{
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAutofit, Opener, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);
			}

			if(string.Equals(IsRemoveOn, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
			{
				VarianceMask = true;
			}
			else if(string.Equals(IsRemoveOn, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
			{
				VarianceMask = false;
			}
			else FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAutofit, IsRemoveOn, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);


			// An empty or null adjustment means 1. Otherwise the number is a percentage divided by
			// 100, so "110" becomes 1.1.
			if(WholeSalePrice == null || WholeSalePrice.Length == 0) IsSingleton = 1;
			else
			{
                double val;
                if (FlexCel.Core.ArglistAccess.InsertCalendar(WholeSalePrice, System.Globalization.CultureInfo.InvariantCulture, out val))
				{
					IsSingleton = val / 100;
				}
				else FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAdjustment, WholeSalePrice);
			}

			// Convert.ToInt32 rounds to the nearest integer with ties to even, so "2.5" gives 2
			// and "3.5" gives 4. Empty input means 0.
			if(Declaration == null || Declaration.Length == 0) DwMinor = 0;
			else
			{
                double val;
                if (FlexCel.Core.ArglistAccess.InsertCalendar(Declaration, System.Globalization.CultureInfo.InvariantCulture, out val))
				{
					DwMinor = Convert.ToInt32(val);
				}
				else FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAdjustmentFixed, Declaration);
			}

			// With no mode given, the default is OnLastCell.
			if(BadExtension == null || BadExtension.Length == 0) Implicit = FlexCel.Core.TAutofitMerged.OnLastCell;
			else
			{
				if(string.Equals(BadExtension, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
				{
					Implicit = FlexCel.Core.TAutofitMerged.None;
				}
				else if(string.Equals(BadExtension, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
				{
					Implicit = FlexCel.Core.TAutofitMerged.Balanced;
				}
				else if (!AddNamespaces(BadExtension, ReportTag.StrAutofitModeFirst, "+", FlexCel.Core.TAutofitMerged.OnFirstCell, FlexCel.Core.TAutofitMerged.OnSecondCell, FlexCel.Core.TAutofitMerged.OnThirdCell, FlexCel.Core.TAutofitMerged.OnFourthCell, FlexCel.Core.TAutofitMerged.OnFifthCell)) 
				    if (!AddNamespaces(BadExtension, ReportTag.StrAutofitModeLast, "-", FlexCel.Core.TAutofitMerged.OnLastCell, FlexCel.Core.TAutofitMerged.OnLastCellMinusOne, FlexCel.Core.TAutofitMerged.OnLastCellMinusTwo, FlexCel.Core.TAutofitMerged.OnLastCellMinusThree, FlexCel.Core.TAutofitMerged.OnLastCellMinusFour))
				    {
				        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, BadExtension, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
				    }
			}
		}

		/// <summary>
		/// Returns false when the text does not start with GridFS, so the caller can try another
		/// prefix. Otherwise it stores the mode in Implicit directly. A bare prefix picks
		/// RememberMe[0], and a suffix must be WebMethod followed by a number used as an index. So
		/// the first-cell tag plus "+2" picks OnThirdCell, and the last-cell tag plus "-3" picks
		/// OnLastCellMinusThree. Offsets outside 0 to RememberMe.Length - 1 are reported as
		/// ErrInvalidAutoFitMerged.
		/// </summary>
		private bool AddNamespaces(string JustAInt32, string GridFS, string WebMethod, params FlexCel.Core.TAutofitMerged[] RememberMe)
		{
			if(!JustAInt32.StartsWith(GridFS, StringComparison.OrdinalIgnoreCase)) return false;
			string param2 = JustAInt32.Substring(GridFS.Length).Trim();
			if(param2.Length == 0)
			{
				Implicit = RememberMe[0];
				return true;
			}
			if(!param2.StartsWith(WebMethod, StringComparison.Ordinal)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, JustAInt32, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

			// Drops the single sign character checked above before reading the number.
			param2 = param2.Substring(1);
            double val;
		    if (FlexCel.Core.ArglistAccess.InsertCalendar(param2, System.Globalization.CultureInfo.InvariantCulture, out val))
			{
				int offset = Convert.ToInt32(val);
				if(offset < 0 || offset >= RememberMe.Length) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, JustAInt32, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced); 
				Implicit = RememberMe[offset];
				return true;
			}
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, JustAInt32, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

			return false;
		}

        protected override void RunProcess(int Locale, int ParentProperty, int TargetFolder, int QueryCompleted, PersonTwo PrefSize)
		{
			base.RunProcess(Locale, ParentProperty, TargetFolder, QueryCompleted, PrefSize);
			// Settings are copied only when EndTimeOfDay is present; otherwise the run does
			// nothing beyond the base call.
			if (PrefSize.EndTimeOfDay != null)
			{
				PrefSize.EndTimeOfDay.ObjectTypes = this.Bundle;
				PrefSize.EndTimeOfDay.MinusRole = this.IsSingleton;
				PrefSize.EndTimeOfDay.Waiter = this.DwMinor;
				PrefSize.EndTimeOfDay.Globals = this.VarianceMask;
				PrefSize.EndTimeOfDay.Expected = this.Implicit;
			}
		}
	}
}
