/*
 * Bundles the seven values given to the constructor. The double array is cloned, so later changes
 * to the caller's array do not reach this copy, and a null array throws NullReferenceException.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Saves an MaxValueElement, with all values (description, affix, size, etc.).
	/// </summary>
	internal class LogEvent
	{
        internal TUIColor PrettyBody;
        internal VimUtil MissCount;
		internal TUIHatchStyle FoundMethods;
        internal TUIColor FieldMarshal;
		internal double AuthSvc;
		internal TUIDashStyle Warnings;
        internal double[] SourceSpan;

		internal LogEvent(TUIColor EndCharacters, VimUtil IsInteger, TUIHatchStyle IsSpecialName, TUIColor LoadPalette, double MemberCache, 
			TUIDashStyle DetailColumn, double[] HostName )
		{
			PrettyBody = EndCharacters;
			FoundMethods = IsSpecialName;
			FieldMarshal = LoadPalette;
			AuthSvc = MemberCache;
			MissCount = IsInteger;
			Warnings = DetailColumn;

			SourceSpan = (double[])HostName.Clone();
		}
	}
}
