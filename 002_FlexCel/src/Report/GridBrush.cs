/*
 * Applies a column setting to the output sheet during evaluation, based on Serialized. It can
 * unhide or hide the column, mark it for autofit, or set its width. It then runs the base
 * evaluation. The target column is LoadedAssembly + 1 + UriElements, and nothing is changed when
 * MethodMeta is null.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class GridBrush : SomeEndpoints
	{
        internal GridBrush(string NumberToLimit, TOneCellValue IsBsonNull, TRichString[] BirthYear)
			: base(NumberToLimit, IsBsonNull, TValueType.ColumnWidth, BirthYear)
        {
			
        }

        protected override void MatchStloc(int TestDatabase, int LoadedAssembly, int Exceptions, int UriElements, ErrorDialog TestProperty1) //return not used
        {
            if (TestProperty1.MethodMeta != null) 
            {
                switch (this.Serialized)
                {
                    case SimpleCommand.Invalid:
                        TestProperty1.MethodMeta.SetColHidden(LoadedAssembly+1 + UriElements, false);
                        break;
                    case SimpleCommand.FirstEvent:
                        TestProperty1.MethodMeta.SetColHidden(LoadedAssembly + 1 + UriElements, true);
                        break;
                    case SimpleCommand.Reader2:
                        MvxWrap(TestProperty1.MethodMeta);

                        // The merged-cell bounds are read once, at TestDatabase + 1 and
                        // LoadedAssembly + 1, and kept in CheckedScope for later calls.
                        if (CheckedScope == null) CheckedScope = TestProperty1.MethodMeta.CellMergedBounds(TestDatabase+1, LoadedAssembly + 1);
                        // Autofit may resize the column only when the merged range covers more
                        // than one column.
                        bool resizeable = this.CheckedScope.ColCount > 1;
					    // Widths are scaled by 256 and rounded; MaxJsonLength 10.5 becomes 2688.
					    TestProperty1.MethodMeta.MarkColForAutofit(LoadedAssembly+1 + UriElements, true, this.MaxJsonLength, Nothing, (int)Math.Round(this.MvvmCross * 256), (int)Math.Round(this.ArrayStart * 256), resizeable);
                        // GreaterOrEqual is set to Cnested only while it still has its default
                        // value, so an explicit setting is kept.
                        if (TestProperty1.FastDecode != null && TestProperty1.FastDecode.GreaterOrEqual == default(Planerator)) TestProperty1.FastDecode.GreaterOrEqual = Planerator.Cnested; 
                        break;
                    default:
						// Any other Serialized value sets a fixed width of MaxJsonLength × 256,
						// rounded.
						TestProperty1.MethodMeta.SetColWidth(LoadedAssembly+1 + UriElements, (int)Math.Round(this.MaxJsonLength * 256));
                        break;
                }
            } 
            base.MatchStloc(TestDatabase, LoadedAssembly, Exceptions, UriElements, TestProperty1);
        }
    }
}
