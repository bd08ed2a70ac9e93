/*
 * Holds a set of drawing values given at construction. Every field is readonly except TheFilter.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ErrorTreeNode
	{
		internal readonly TUIColor Nextpage;
		internal readonly Assumes TokenDuration;
		internal readonly TUIHatchStyle ImageIdField;
		internal readonly TUIColor WwwForm;
		internal readonly double Level1;
		internal readonly TUIDashStyle TargetHost;
		internal readonly TLineCap BaseClassMap;
		internal readonly TLineJoin TextBottom;
		internal readonly double Corlib;
		internal double[] TheFilter;

		internal ErrorTreeNode(TUIColor StreetNumber, Assumes Descriptor, TUIHatchStyle IsManaged, TUIColor IndentSize,
			double IfNoneMatch, TUIDashStyle RequestHeaders, TLineCap FakeContainer, TLineJoin IsFirstPage, double OtherValue, double[] Principal)
		{
			Nextpage = StreetNumber;
			ImageIdField = IsManaged;
			WwwForm = IndentSize;
			Level1 = IfNoneMatch;
			TokenDuration = Descriptor;
			TargetHost = RequestHeaders;
			BaseClassMap = FakeContainer;
			TextBottom = IsFirstPage;
			Corlib = OtherValue;
			// The array is cloned, so later edits to the caller's Principal array do not reach
			// this object.
			TheFilter = (double[]) Principal.Clone();
		}
	}
}
