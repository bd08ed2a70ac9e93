/*
 * Base for link-style entries that write a PDF annotation object followed by an empty appearance
 * form. A subclass first calls MarkReachable to take the annotation id. In TestIncDouble it then
 * calls AreEqual, adds its own entries to the still-open dictionary, and calls GetCurrentKey.
 * GetCurrentKey closes the dictionary and writes the appearance object whose id AreEqual took.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Generic annotation
	internal abstract class LeafUShort : SqlCeDialect
	{
		internal int AnnotId;
		internal int ApId;
		internal double left;
		internal double top;
		internal double right;
		internal double bottom;

		internal abstract void TestIncDouble(CatchClause pdfc, XshdSpan nextToken, PushNegation aTable);

		protected LeafUShort(double left, double top, double right, double bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		/// <summary>
		/// Subclasses that need more ids override this, but they still return AnnotId.
		/// </summary>
		internal virtual int MarkReachable(XshdSpan nextToken)
		{
			AnnotId = nextToken.ConvertCast();
			return AnnotId;
		}

		protected void AreEqual(CatchClause pdfc, XshdSpan nextToken)
		{
			DockedPane.Calculate(nextToken, pdfc, AnnotId);
			SqlCeDialect.EvenPow(pdfc);
			SqlCeDialect.LoadCodeFor(pdfc, TPdfToken.TypeName, TPdfToken.AnnotName);
			SqlCeDialect.DetectFileType(pdfc, TPdfToken.RectName, Resizer.GetCref(new TUIRectangle(left, top, right, bottom), true));
			// M, the modification date, is whatever SparkleRepo.PeekReturnsVal returns, not a date
			// passed in.
			DateTime offset = SparkleRepo.PeekReturnsVal();
			SqlCeDialect.DetectFileType(pdfc, TPdfToken.MName, SparkleRepo.ArrayFor(offset));
			// F 4 is the Print flag, so the annotation prints with the page; the Border0 token is
			// written for the border entry.
			SqlCeDialect.TryFindColumn(pdfc, TPdfToken.FName, 4);
			SqlCeDialect.LoadCodeFor(pdfc, TPdfToken.BorderName, TPdfToken.Border0);
			BeginAnnotCoords(pdfc, nextToken);
		}

		private void BeginAnnotCoords(CatchClause pdfc, XshdSpan nextToken)
		{
			// The appearance id is taken only here, after any ids MarkReachable took, and the N
			// entry of AP points to it.
			ApId = nextToken.ConvertCast();
			FancyReader.EnumeratorTest(pdfc, BarResolver.GetMethodInfo(TPdfToken.APName));
			SqlCeDialect.EvenPow(pdfc);
			SqlCeDialect.DetectFileType(pdfc, TPdfToken.NName, DockedPane.SchemaChanged(ApId));
			SqlCeDialect.AddUIElement(pdfc);
		}

		protected void GetCurrentKey(CatchClause pdfc, XshdSpan nextToken)
		{
			SqlCeDialect.AddUIElement(pdfc);
			DockedPane.MergeImpl(pdfc);
			ApCoords(pdfc, nextToken);
		}

		private void ApCoords(CatchClause xrefc, XshdSpan id)
		{
			// Writes an empty form XObject with Length 0 and a BBox from 0,0 to right,bottom, so
			// the appearance draws nothing.
			DockedPane.Calculate(id, xrefc, ApId);
			SqlCeDialect.EvenPow(xrefc);
			SqlCeDialect.TryFindColumn(xrefc, TPdfToken.LengthName, 0);
			SqlCeDialect.LoadCodeFor(xrefc, TPdfToken.TypeName, TPdfToken.XObjectName);
			SqlCeDialect.LoadCodeFor(xrefc, TPdfToken.SubtypeName, TPdfToken.FormName);
			SqlCeDialect.DetectFileType(xrefc, TPdfToken.BBoxName, Resizer.NoColoringTest(new TUIRectangle(0, 0, right, bottom), true));
			SqlCeDialect.AddUIElement(xrefc);
			DispatchReader.CastToString(xrefc);
			DispatchReader.Extend(xrefc);
			DockedPane.MergeImpl(xrefc);
		}
	}
	#endregion
}
