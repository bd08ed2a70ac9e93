/*
 * Base class for annotations. Subclasses must call it in this order: OnFocusItem takes the
 * annotation number, then ResolveOrThrow starts the dictionary and writes the common keys, then
 * the subclass adds its own keys, then DisposeOutPts. ResolveOrThrow writes /Type /Annot, /Rect,
 * /M, /F and /Border, then uses ReadCode to take a second number, LocalHost, for /AP /N.
 * DisposeOutPts ends the annotation and then writes the appearance form XObject under LocalHost.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class JobDataMap : OAuthChannel
	{
		#region Fields
		/// <summary>
		/// LambdaStart is what OnFocusItem returns, and GoNext uses it before the annotation keys.
		/// LocalHost is taken in ReadCode and used the same way for the appearance object.
		/// </summary>
		internal int LambdaStart;
		internal int LocalHost;

		/// <summary>
		/// These four values make the TUIRectangle for /Rect; the third and fourth also size the
		/// /BBox, with its origin at 0,0.
		/// </summary>
		internal double Attempt1;
		internal double StateArray;
		internal double JustADouble;
		internal double CntThreads;
		#endregion

		internal abstract void GetUnvisited(Widget1 VisualLength, DifferentItem2 DateRangeType, TCoverageFormat1 OtherGuid);

		#region Constructors
		protected JobDataMap(double IsNotPublic, double LowerDashes, double OptionTwo, double AskForAttendee)
		{
			Attempt1 = IsNotPublic;
			StateArray = LowerDashes;
			JustADouble = OptionTwo;
			CntThreads = AskForAttendee;
		}

		#endregion
		internal virtual int OnFocusItem(DifferentItem2 ClassName)
		{
			LambdaStart = ClassName.RemapMany();
			return LambdaStart;
		}

		protected void ResolveOrThrow(Widget1 NamespaceName, DifferentItem2 ImageName)
		{

			// The annotation object is keyed by LambdaStart, so OnFocusItem must already have run;
			// otherwise the field keeps its earlier value.
			IconCache.GoNext(ImageName, NamespaceName, LambdaStart);
			OAuthChannel.UpdatePosition(NamespaceName);

			OAuthChannel.LoadSettings(NamespaceName, TPdfToken.TypeName, TPdfToken.AnnotName);
			OAuthChannel.EditSeat(NamespaceName, TPdfToken.RectName, LeafSkip.ShowNoMeetings(new TUIRectangle(Attempt1, StateArray, JustADouble, CntThreads), true));
			
			System.DateTime Dt = GatesSample.AddCollection();
			OAuthChannel.EditSeat(NamespaceName, TPdfToken.MName, GatesSample.InvocableRule(Dt));
			
			// /F 4 is the Print annotation flag in the PDF format.
			OAuthChannel.ExistingEvent(NamespaceName, TPdfToken.FName, 4);
			OAuthChannel.LoadSettings(NamespaceName, TPdfToken.BorderName, TPdfToken.Border0);
		
			// ReadCode writes /AP inside the still-open annotation dictionary, so it has to come
			// before any call to DisposeOutPts.
			ReadCode(NamespaceName, ImageName);
		}
		
		private void ReadCode(Widget1 DbProvider, DifferentItem2 NoSpellCheck)
		{
			// A new number is taken each time ResolveOrThrow runs, so calling it twice gives the
			// appearance a different object number.
			LocalHost = NoSpellCheck.RemapMany();
			LeafEnumerate.TestUsername(DbProvider, TPdfTokens.GetString(TPdfToken.APName));
			OAuthChannel.UpdatePosition(DbProvider);
			OAuthChannel.EditSeat(DbProvider, TPdfToken.NName, IconCache.MapWithRemap2(LocalHost));
			OAuthChannel.ShiftByte(DbProvider);
		}

		protected void DisposeOutPts(Widget1 SafeMode, DifferentItem2 Latitude)
		{
			// This pairs with the GoNext and UpdatePosition in ResolveOrThrow to end the
			// annotation object before the appearance object begins.
			OAuthChannel.ShiftByte(SafeMode);
			IconCache.TestFalse(SafeMode);

			EvenSecondDate(SafeMode, Latitude);
		}

		private void EvenSecondDate(Widget1 SemicolonToken, DifferentItem2 BookMeeting)
		{
			IconCache.GoNext(BookMeeting, SemicolonToken, LocalHost);
			OAuthChannel.UpdatePosition(SemicolonToken);
			// /Length is written as the constant 0 here.
			OAuthChannel.ExistingEvent(SemicolonToken, TPdfToken.LengthName, 0);
			OAuthChannel.LoadSettings(SemicolonToken, TPdfToken.TypeName, TPdfToken.XObjectName);
			OAuthChannel.LoadSettings(SemicolonToken, TPdfToken.SubtypeName, TPdfToken.FormName);
			// Unlike /Rect, the BBox starts at 0,0 and uses only the third and fourth values.
			OAuthChannel.EditSeat(SemicolonToken, TPdfToken.BBoxName, LeafSkip.ObjectToString(new TUIRectangle(0, 0, JustADouble, CntThreads), true));
			OAuthChannel.ShiftByte(SemicolonToken);
			XmlMockAdapter.AssertArgument(SemicolonToken);
			XmlMockAdapter.RowSeparator(SemicolonToken);
			IconCache.TestFalse(SemicolonToken);
		}
	}
}
