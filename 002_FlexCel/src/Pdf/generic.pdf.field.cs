/*
 * Two annotation kinds built on LeafUShort. The first is a link to a URI, whose action is a
 * separate object; the second jumps to a page and position in the same document. Each writes the
 * shared annotation start, then its own entries, then lets the base close the dictionary and write
 * the appearance. The URI link then writes its action object, whose id MarkReachable took right
 * after the annotation id.
 */
using System;
using System.Text;
using System.Globalization;


namespace FlexCel.Pdf
{
	#region Links
	internal class HeapNode : LeafUShort
	{
		/// <summary>
		/// Simple Link
		/// </summary>
		internal HeapNode(double Left, double Top, double Right, double Bottom, string Uri)
			: base(Left, Top, Right, Bottom)
		{
			// The URI becomes bytes through NotReallyAView.GuidNull, passes through
			// StreamHelpers.ReverseString, and is turned back into text wrapped in the open and
			// close string tokens. s holds this processed form for the action, while _Uri keeps
			// the raw text for Contents.
			byte[] b = StreamHelpers.ReverseString(FlexCel.Core.NotReallyAView.GuidNull.GetBytes(Uri));
			s = BarResolver.GetMethodInfo(TPdfToken.OpenString) + FlexCel.Core.NotReallyAView.GuidNull.GetString(b, 0, b.Length) + BarResolver.GetMethodInfo(TPdfToken.CloseString);
			_Uri = Uri;
		}

		string s;
		string _Uri;

		internal override int MarkReachable(XshdSpan nextToken)
		{
			base.MarkReachable(nextToken);			
			// Both ids are taken before anything is written so the annotation can reference the
			// action, and the annotation id is still the one returned.
			LinkActionId = nextToken.ConvertCast();
			return AnnotId;			
		}

		int LinkActionId;

		internal override void TestIncDouble(CatchClause pdfc, XshdSpan nextToken, PushNegation aTable)
		{
			AreEqual(pdfc, nextToken);

			SqlCeDialect.LoadCodeFor(pdfc, TPdfToken.SubtypeName, TPdfToken.LinkName);
			SqlCeDialect.DetectFileType(pdfc, TPdfToken.AName, DockedPane.SchemaChanged(LinkActionId));
			SqlCeDialect.TestLength2(pdfc, TPdfToken.ContentsName, _Uri);
			GetCurrentKey(pdfc, nextToken);

			WriteLinkAction(pdfc, nextToken);
		}

		private void WriteLinkAction(CatchClause xrefc, XshdSpan id)
		{
			DockedPane.Calculate(id, xrefc, LinkActionId);
			SqlCeDialect.EvenPow(xrefc);
			// The action body is the LinkData format string with s inserted, formatted with
			// invariant culture.
			FancyReader.EnumeratorTest(xrefc, string.Format(System.Globalization.CultureInfo.InvariantCulture, BarResolver.GetMethodInfo(TPdfToken.LinkData), s));
			SqlCeDialect.AddUIElement(xrefc);
			DockedPane.MergeImpl(xrefc);
		}
	}
	#endregion

	#region ArrayNode
	internal class ArrayNode : LeafUShort
	{
		int _DestPage;
		double _LeaveX;
		double _LeaveY;

		/// <summary>
		/// Opens page at page destPage and position (leaveX, leaveY).
		/// </summary>
		internal ArrayNode(double Left, double Top, double Right, double Bottom, int Page, double LeaveX, double LeaveY)
			: base(Left, Top, Right, Bottom)
		{
			_DestPage = Page;
			_LeaveX = LeaveX;
			_LeaveY = LeaveY;
		}

		internal override void TestIncDouble(CatchClause pdfc, XshdSpan nextToken, PushNegation aTable)
		{
			AreEqual(pdfc, nextToken);
			// When BindInt returns true for the destination page, only the base entries are
			// written: there is no Subtype, Dest or Contents.
			if (!aTable.BindInt(_DestPage))
			{
				SqlCeDialect.LoadCodeFor(pdfc, TPdfToken.SubtypeName, TPdfToken.LinkName);
				SqlCeDialect.DetectFileType(pdfc, TPdfToken.DestName, GetDest(aTable));
				SqlCeDialect.TestLength2(pdfc, TPdfToken.ContentsName, "Page " + _DestPage.ToString(CultureInfo.InvariantCulture));
			}
			GetCurrentKey(pdfc, nextToken);
		}

		private string GetDest(PushNegation pp)
		{
			// The destination is an array of the page reference from MakeService, the XYZ name,
			// LeaveX, LeaveY and null, where a null zoom in PDF keeps the current zoom. For
			// example, LeaveX 72 and LeaveY 700 open that page at x 72, y 700.
			string res = DockedPane.SchemaChanged(pp.MakeService(_DestPage));

			return BarResolver.GetMethodInfo(TPdfToken.OpenArray) + res + BarResolver.GetMethodInfo(TPdfToken.XYZName) + " " +
                Resizer.SkipShouldSkip(_LeaveX) + " " + Resizer.SkipShouldSkip(_LeaveY) + " null" + BarResolver.GetMethodInfo(TPdfToken.CloseArray);
		}
	}
	#endregion
}
