/*
 * A link annotation that jumps to a page of the same document. It stores the target page number
 * and two coordinates. /Subtype /Link, /Dest and a "Page n" /Contents are written only when
 * LastMember.GetCredentials(Organization) is false. Otherwise only the common annotation keys are
 * written. The destination array is built from GetEventProps for the page, then /XYZ, the two
 * coordinates and null.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// A PDF Action to a Page.
	/// </summary>
	internal class LeaseAction : JobDataMap
	{
		#region Fields
		private readonly int Organization;
		private readonly double CommentsBox;
		private readonly double UnreadChar;
		#endregion

		#region Constructors
		internal LeaseAction(double Profile, double Boolean1, double SeatInfoId,
			double BodyRegion, int AnyElement, double Runner, double SpaManiPedi)
			: base(Profile, Boolean1, SeatInfoId, BodyRegion)
		{
			Organization = AnyElement;
			CommentsBox = Runner;
			UnreadChar = SpaManiPedi;
		}
		#endregion

		internal override void GetUnvisited(Widget1 ZoomToWindow, DifferentItem2 ElementMethod, TCoverageFormat1 LastMember)
		{
			ResolveOrThrow(ZoomToWindow, ElementMethod);
			// When this check is true the annotation is still written, but it has no link keys and
			// so has no target.
			if (!LastMember.GetCredentials(Organization))
			{
				OAuthChannel.LoadSettings(ZoomToWindow, TPdfToken.SubtypeName, TPdfToken.LinkName);

				OAuthChannel.EditSeat(ZoomToWindow, TPdfToken.DestName, GetTaskID(LastMember));
				// For example, Organization 3 gives Contents "Page 3", formatted with invariant
				// culture.
				OAuthChannel.LogonUser(ZoomToWindow, TPdfToken.ContentsName, "Page " + Organization.ToString(CultureInfo.InvariantCulture));
			}
			DisposeOutPts(ZoomToWindow, ElementMethod);
		}

		private string GetTaskID(TCoverageFormat1 FooBar)
		{
			string Res = IconCache.MapWithRemap2(FooBar.GetEventProps(Organization));

            // A null third XYZ value means the zoom is left unchanged. The coordinates are
            // formatted by LeafSkip.IfUrlContains.
            return TPdfTokens.GetString(TPdfToken.OpenArray) + Res + TPdfTokens.GetString(TPdfToken.XYZName) + " " + LeafSkip.IfUrlContains(CommentsBox) + " " + LeafSkip.IfUrlContains(UnreadChar) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
		}
	}
}
