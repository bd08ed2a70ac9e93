/*
 * Formats a value with a number format code and returns the resulting text. The format code is
 * read before the value, and an error in either is returned at once. Values that convert to
 * numbers are formatted as doubles. TFlxNumberFormat.ShowVars does the formatting, and its colour
 * and format-detail outputs are not used.
 */
using System.Globalization;

namespace FlexCel.Core
{
	internal sealed class ClassOverrides : CSDemo
	{
		#region Constructors
		internal ClassOverrides(OAuthProvider Authenticator, TrampolineSym ColorOutHigh) : base(2, Authenticator, ColorOutHigh)
		{
		}
		#endregion

		#region Overrides
		internal override object TryGetType(ChangePassword Following, DoubleOps RatingsCount, MisfireHandler PreviousTool, TEvalState BundleState, CodeTimer TheItems)
		{
			object oformatCode = Following.Reshow(RatingsCount, BundleState, TheItems);
			if (oformatCode is TFlxFormulaErrorValue) return oformatCode;

			string sFormatCode = LogWriter.RemoveHandlers(oformatCode);
			object ovalue = Following.Reshow(RatingsCount, BundleState, TheItems);
			if (ovalue is TFlxFormulaErrorValue) return ovalue;

			double value = 0;
			bool convToDouble = false;
			if (NotFound.RefreshHandler(ovalue, out value, RatingsCount.TableName)) 
			{
				// Only doubles, strings, rich strings and null are replaced by the converted
				// number; other types that convert keep their original value.
				convToDouble = ovalue is double  || ovalue is string || ovalue is TRichString || ovalue == null;
				if (convToDouble) ovalue = value;
			}

			// A numeric value with an empty format code gives an empty string rather than the
			// number.
			if (convToDouble && string.IsNullOrEmpty(sFormatCode)) return "";

			CultureInfo localSettings = FlexCelConfig.LocalizedTEXTFunction?CultureInfo.CurrentCulture:CultureInfo.InvariantCulture;

			TUIColor nc = TUIColor.Empty;
			bool isPercent, isDateTime;
			int decDigits;
			TAdaptativeFormats aFormat;

			return TFlxNumberFormat.ShowVars(localSettings, ovalue, sFormatCode, ref nc,null,new FrameProcSym(), out isPercent, out isDateTime, out decDigits, out aFormat, false, "###################", false).ToString();
		}
		#endregion
	}
}
