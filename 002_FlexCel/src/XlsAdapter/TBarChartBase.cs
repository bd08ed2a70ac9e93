/*
 * Abstract base for bar charts: the constructor fixes the chart type to Bar. It holds stacking,
 * status and flag fields plus an optional list of WordParser items in OVERRIDE. The count, add,
 * remove and get overrides work on that list, and the add override creates it on first use.
 */
using System.Security;
using FlexCel.Core;
using System.Drawing.Imaging;

namespace FlexCel.XlsAdapter
{
    internal abstract class TBarChartBase : LeafReal128
    {
        protected TBarChartBase()
            : base(TChartType.Bar)
        {
        }

        internal PdbFunction CompleteLast = PdbFunction.DefaultStatus;
        internal TStackedMode SimpleOperand;
        internal bool Mocks;
	    internal BlobAttributes<WordParser> OVERRIDE;
        
        /// <summary>
        /// Copies into AskForEndTime rather than returning a new object. When this OVERRIDE is
        /// null, the target keeps whatever list it already had.
        /// </summary>
        public void TryReadLast(TBarChartBase AskForEndTime)
        {
            this.FormatJson(AskForEndTime);
            AskForEndTime.CompleteLast = this.CompleteLast;
            AskForEndTime.SimpleOperand = this.SimpleOperand;
            AskForEndTime.Mocks = this.Mocks;
			if (this.OVERRIDE != null) AskForEndTime.OVERRIDE = this.OVERRIDE.WriteCss();
        }

	    public override int VisitNewLine()
	    {
		    // A list never created counts as 0 items.
		    return OVERRIDE?.ExportedTypes ?? 0;
	    }
	    public override void CreateContract()
	    {
		    if (this.OVERRIDE == null) this.OVERRIDE = new BlobAttributes<WordParser>();
		    this.OVERRIDE.OnConnected(new WordParser());
	    }

	    public override void TestAddressOf(int Bodies)
	    {
		    if (this.OVERRIDE != null)
		    {
			    // An index at or past the count is ignored. Example: with 2 items,
			    // TestAddressOf(2) removes nothing.
			    if (this.OVERRIDE.ExportedTypes > Bodies)
			    {
				    this.OVERRIDE.NodeToEnd(Bodies);
			    }
		    }
	    }

	    public override FileMetadata CheckComImport(int IsInUpdate)
	    {
		    // Needs at least one CreateContract call first, since OVERRIDE is not checked for null
		    // here.
		    return OVERRIDE[IsInUpdate];
	    }
    }
}
