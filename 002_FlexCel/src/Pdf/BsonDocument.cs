/*
 * Holds a fixed set of values supplied to the constructor; the double array is cloned, so later
 * changes to the caller's array don't reach the stored one.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class BsonDocument
	{
		internal TUIColor Resolving;
		internal ExplainPlan MessageFormat;
		internal TUIHatchStyle PftEvenOdd;
		internal TUIColor Disposed;
		internal double NonAjax;
		internal TUIDashStyle OutStr;
		internal double[] InlineKeyword;

		internal BsonDocument(TUIColor LocalIndex, ExplainPlan Indexes, TUIHatchStyle Charset, TUIColor AppDomains, double Minimum, TUIDashStyle AccessorSecond, double[] CorObjectValue)
		{
			Resolving = LocalIndex;
			PftEvenOdd = Charset;
			Disposed = AppDomains;
			NonAjax = Minimum;
			MessageFormat = Indexes;
			OutStr = AccessorSecond;
			// Clone is called on the argument, so a null array throws here.
			InlineKeyword = (double[])CorObjectValue.Clone();
		}
	}
}
