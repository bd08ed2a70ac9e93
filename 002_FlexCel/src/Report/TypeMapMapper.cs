/*
 * Page break node: before the usual evaluation it asks LocationResult, when present, to record
 * position MacKey + 1 + ToolbarOrder, e.g. 4 and 2 give 7.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TypeMapMapper: ThemeManager
	{

        internal TypeMapMapper(string LastYYValue, TOneCellValue animalProperty) : base(LastYYValue, TValueType.VPageBreak, -1) { }

        protected override void FindPreferred(int MaxDocuments, int MacKey, int IsExplicit, int ToolbarOrder, ReaderStrategy BucketColumn)
        {
            if (BucketColumn.LocationResult != null)
            {
                BucketColumn.LocationResult.GetTfPos(MacKey + 1 + ToolbarOrder, true);
            }
            base.FindPreferred(MaxDocuments, MacKey, IsExplicit, ToolbarOrder, BucketColumn);
        }

    }
}
