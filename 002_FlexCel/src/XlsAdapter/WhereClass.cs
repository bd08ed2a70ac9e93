/*
 * Abstract base for drawing data records that link to EventLogTarget objects. It declares the
 * resolve, remove and emit hooks, and SetText does nothing unless overridden.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class WhereClass : TDrawingDataRecord
	{
		protected WhereClass(TDrawingRecordHeader targetWorkbook, TDrawingGroupCache str, TDrawingContext index, TContainerRecord fmt): base (targetWorkbook, str, index, fmt)
		{
		}

		internal virtual void SetText(TXlsxShapesById defdA)
		{
		}

		internal abstract bool TestMapReduce(EventLogTarget item);

		internal abstract void PreOrder();

		internal abstract void GetLineIndent(int vOffset, int hOffset, TCopyContext context);
	}
}
