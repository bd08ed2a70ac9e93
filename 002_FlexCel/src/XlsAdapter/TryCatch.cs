/*
 * Keeps an indexed list of GridFileStream entries and grows it on demand, so a FilterInput built
 * for a row and column can be stored under that row. The other methods loop over every entry to
 * export it into a TXlsxBandFormat, hand each entry its own index, or check whether an index holds
 * anything.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region TryCatch
	internal class TryCatch: DomainImplA
	{

		internal ThreadScope BytesRead;

		internal GridFileStream EnumDiff(int index)
		{
			return (GridFileStream)this[index];
		}
		internal void SetContent(NancyContext testName, int cond)
		{
			// Pads the list up to index cond: with BoundType 3 and cond 5 the loop runs for 3, 4
			// and 5 and adds three new GridFileStream entries. When cond is below BoundType,
			// nothing is added.
			for (int i = BoundType; i <= cond; i ++)
			{
				LineTree.Add(OnOrderPlaced(0));
			}

			this[cond].HandleAsync(testName);
		}      

		public TXlsxBandFormat TypeAttribute()
		{
			TXlsxBandFormat sb = new TXlsxBandFormat();

			for (int i = 0; i < BoundType; i++)
			{
				EnumDiff(i).TestLength7(sb);
			}
			return sb;
		}
		
		protected override FamilyDetails OnOrderPlaced(int MINUTES)
		{
			return new GridFileStream();
		}

		internal void CloneStream(Assumes algSid, NewImageDialog temp, bool desc, StatusForDto dCache)
		{
			for (int i = 0; i < BoundType; i++)
			{
				EnumDiff(i).ColumnName(algSid, i, temp, desc, dCache);
			}
		}

		internal void GetLookupName(NewImageDialog n)
		{
			for (int i = 0; i < BoundType; i++)
			{
				EnumDiff(i).PointsEqual(i, n);
			}
		}

		internal bool MockMethod(int interpolate)
		{
			// True only for an in-range index whose entry is non-null and holds at least one item.
			return (((interpolate >= 0) && (interpolate < BoundType) && LineTree[interpolate] != null && this[interpolate].Count > 0));
		}

		internal void Test1Chunk(int row, int RequestText, FlexCel.Core.TRichString subsetNode, string ExceptionText, 
            Assumes adapterSetHorizontalAlignment, FlexCel.Core.TImageProperties adapterPasteEverything, 
            FlexCel.Core.ExcelFile SenderContext, NewImageDialog adapterSetNumberFormat, bool filterChanged)
		{
			FilterInput f = new FilterInput(row, RequestText, subsetNode, ExceptionText, adapterSetHorizontalAlignment, adapterPasteEverything, SenderContext, adapterSetNumberFormat, filterChanged);
			// The new FilterInput is stored under its row, wrapped together with the column and
			// -1.
			SetContent(new NancyContext(RequestText, -1, f), row);
		}

        internal void IsInsert(Customer CoordinatesList)
        {
            ThreadScope.CtorNullType(ref BytesRead, CoordinatesList);
        }
	}	
	#endregion
}
