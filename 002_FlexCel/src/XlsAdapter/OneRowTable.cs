/*
 * Holds the parts of an xlsx chart beside the chart space's own settings: title, three walls, plot
 * area, legend, blank-cell handling and visible-only plotting, plus kept XML elements. Dominates
 * builds a copy that duplicates each present part through that part's own copy method.
 * ValidateHour walks the title's background fill and the plot area's series and error-bar entries.
 * Each later method reuses that walk by passing one action for fills and one for series, so all of
 * them reach the same objects in the same order. TXlsxChartSpace forwards its calls here through
 * its PicasaWeb field.
 */
using System;
using FlexCel.Core;
using Masters = System.Data.DataTableCollection;
using Thread2 = FlexCel.XlsAdapter.TXlsxChartSpace;

namespace FlexCel.XlsAdapter
{
    internal class OneRowTable
    {
        /// <summary>
        /// Also reachable as Title; its BackgroundImage is the first fill ValidateHour visits.
        /// </summary>
        internal TXlsxChartTitle Background;
        /// <summary>
        /// Also reachable as AutoTitleDeleted; null is kept distinct from false and copied
        /// unchanged.
        /// </summary>
        internal Boolean? VerticalFontLayout;
		internal TXlsxPivotFormats pageStatus;
		internal TwitterConfig distributeTrigger;
        /// <summary>
        /// The three walls are also reachable as Floor, SideWall and BackWall, and Dominates copies
        /// each one through its own GetTotalBytes call.
        /// </summary>
        internal TXlsxChartWall RightBuffer;
        internal TXlsxChartWall HandlerCtors;
        internal TXlsxChartWall ParentList;
        internal TPlotArea CLIHeader;
        internal SeatUpdated ChartLegend;
        internal bool ValueNames;
        internal TPlotEmptyCells PlotEmptyCells;
        internal Boolean? PlotVisOnly;

        /// <summary>
        /// Kept XML elements, added one at a time by FromAll and copied by Dominates.
        /// </summary>
        public TKeptXmlElementList DispatchKey;

        internal OneRowTable Dominates(TCopyContext w)
        {
            // Parts that are null in the source are skipped and stay null in the copy.
            OneRowTable toRet = new OneRowTable();
            if (Background != null) toRet.Background = Background.GetNewInstance();

            toRet.VerticalFontLayout = VerticalFontLayout;
            if (pageStatus != null) toRet.pageStatus = pageStatus.ReturnNode();
            if (distributeTrigger != null) toRet.distributeTrigger = distributeTrigger.RelativeUrls();
            if (RightBuffer != null) toRet.RightBuffer = RightBuffer.GetTotalBytes();
            if (HandlerCtors != null) toRet.HandlerCtors = HandlerCtors.GetTotalBytes();
            if (ParentList != null) toRet.ParentList = ParentList.GetTotalBytes();
            if (CLIHeader != null) toRet.CLIHeader = CLIHeader.GetLeaseStatus();
            if (ChartLegend != null) toRet.ChartLegend = ChartLegend.DerefWraps2();
            toRet.ValueNames = ValueNames;
            toRet.PlotEmptyCells = PlotEmptyCells;
            toRet.PlotVisOnly = PlotVisOnly;
            // Unlike the parts above, DispatchKey is passed to GetRootScope even when it is null.
            toRet.DispatchKey = TKeptXmlElementList.GetRootScope(DispatchKey); return toRet;
        }

        internal void FromAll(TKeptXmlElement t)
        {
            // DispatchKey is passed by ref, so the helper can assign a new list to the field
            // rather than only add to the existing one.
            TKeptXmlElementList.ForProperty(ref DispatchKey, t);
        }

        /// <summary>
        /// Visit order: the title's background image when both exist, then each series of the plot
        /// area in index order, then for each error-bar entry its XValue background image and the
        /// fill InvertSetting returns, skipping whichever is null. With no plot area only the
        /// title's image is visited. The walls, legend and other parts are not visited at all.
        /// </summary>
        internal void ValidateHour(Action<MethodGetter> ffillAction, Action<TChartGroupBase> fseriesAction)
        {
            if (Background != null)
            {
                if (Background.BackgroundImage != null)
                {
                    ffillAction(Background.BackgroundImage);
                }
            }
            
			if (CLIHeader != null)
            {
				// Series are visited before any error-bar entry. _yDataSeries and _errBars are
				// read without a null check whenever CLIHeader is set.
				for (int i = 0; i < CLIHeader._yDataSeries.Count; i++) fseriesAction(CLIHeader._yDataSeries[i]);

                for (int i = 0; i < CLIHeader._errBars.Count; i++)
                {
                    if (CLIHeader._errBars[i].XValue != null && CLIHeader._errBars[i].XValue.BackgroundImage != null)
                    {
                        ffillAction(CLIHeader._errBars[i].XValue.BackgroundImage);
                    }
                    // This is taken after the XValue image, so within one entry the two fills are
                    // visited in that order.
                    MethodGetter yDataSeries = CLIHeader._errBars[i].InvertSetting();
                    if (yDataSeries != null)  ffillAction(yDataSeries);
                }
            }
        }

        internal void ObjectFromYaml()
        {
            ValidateHour(delegate(MethodGetter frgb) {frgb.IsCorrupt(); },
                delegate(TChartGroupBase fseries) {fseries.AllAssetsEqual();} 
            );
        }

        /// <summary>
        /// row, col and w are captured by both delegates, so every visited fill and series receives
        /// the same values.
        /// </summary>
        internal void GetOrCreate(int row, int col, TCopyContext w)
        {
            ValidateHour(delegate(MethodGetter frgb) {frgb.WriteAttribute(row, col, w); },
                delegate(TChartGroupBase fseries) {fseries.ReadElement(row, col, w);} 
            );
        }

        internal void GetDockBar(TCopyContext w)
        {
            ValidateHour(delegate(MethodGetter frgb) {frgb.SetAnchor(w); },
                delegate(TChartGroupBase fseries) {fseries.PopTail(w);} 
            );
        }

        internal void GetRanges(TXlsCellRange cellRange, int rowIndex, int colIndex, TCopyContext w)
        {
            ValidateHour(delegate(MethodGetter frgb) {frgb.MergeInto(cellRange, rowIndex, colIndex, w); },
                delegate(TChartGroupBase fseries) {fseries.CommitNext(cellRange, rowIndex, colIndex, w);} 
            );
        }

        internal void ComputeCtor(TXlsCellRange cellRange, int rowIndex, int colIndex, TCopyContext w)
        {
            ValidateHour(delegate(MethodGetter frgb) {frgb.IsKeyDown(cellRange, rowIndex, colIndex, w); },
                delegate(TChartGroupBase fseries) {fseries.GetNodeByIndex(cellRange, rowIndex, colIndex, w);} 
            );
        }

        internal void SetAlgorithmId(string namespaceUri, string localName)
        {
            ValidateHour(delegate(MethodGetter frgb) {frgb.BitXor(namespaceUri, localName); },
                delegate(TChartGroupBase fseries) {fseries.Input6(namespaceUri, localName);} );
        }

        internal bool TestMovePoint()
        {
            bool ret =false;
            // ret is captured and can only be set to true, so the result is true if any visited
            // fill or series reports true. The walk does not stop early, so a true from the first
            // series still lets every later item run its check.
            ValidateHour(delegate(MethodGetter frgb) {if (frgb.StatusMessage7()) ret = true; },
                delegate(TChartGroupBase fseries) {if (fseries.BgraToUInt32()) ret = true;} );
            return ret;
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref TXlsxChartTitle h20d0092834564a959a92d10b653699ea => ref Background;
        internal ref Boolean? i1b1801cd7bcd47ab85f6b3ec1dc10308 => ref VerticalFontLayout;
        internal ref TXlsxPivotFormats v470735a74ae74c368fa586738d582521 => ref pageStatus;
        internal ref TwitterConfig nf4d4288358f4402b9c0015b1f716fdd1 => ref distributeTrigger;
        internal ref TXlsxChartWall c72a019eea81e4d3e82023212920d3f94 => ref RightBuffer;
        internal ref TXlsxChartWall c9e054628738749a68e7eb150c95b4b45 => ref HandlerCtors;
        internal ref TXlsxChartWall mee0539774e864d5ba0776df6261f30e0 => ref ParentList;
        internal ref SeatUpdated f7fd9a38339494c00b6ba326d60f37b70 => ref ChartLegend;
        internal ref bool xed5526ddc9ab4bc19cd33ae70c73578b => ref ValueNames;
        internal ref TPlotEmptyCells s62bab3f38bfe4aa3ab73cfe121dad44b => ref PlotEmptyCells;
        internal ref Boolean? h1f7b6d806c5749a7aeb8cd6252334bb8 => ref PlotVisOnly;
        internal ref TKeptXmlElementList r75d048a552034718bb935c2ef724f09d => ref DispatchKey;
        /// <summary>
        /// These are second names for fields above and give the same storage as the hashed-name
        /// members.
        /// </summary>
        internal ref SeatUpdated Legend => ref ChartLegend;
        internal ref TXlsxChartTitle Title => ref Background;
        internal ref Boolean? AutoTitleDeleted => ref VerticalFontLayout;
        internal ref TXlsxChartWall Floor => ref RightBuffer;
        internal ref TXlsxChartWall SideWall => ref HandlerCtors;
        internal ref TXlsxChartWall BackWall => ref ParentList;
        internal ref TPlotEmptyCells StatusErros => ref PlotEmptyCells;

        /// <summary>
        /// Only visible cells are plotted (plotVisOnly); the file format's default, true, when the file doesn't say.
        /// </summary>
        internal bool PositiveNegative
        {
            get { return PlotVisOnly ?? true; }
            // Any assignment stores a non-null value, so once a value is set through this property
            // the "not stated" null cannot be restored this way.
            set { PlotVisOnly = value; }
        }
        #endregion
    }
}
