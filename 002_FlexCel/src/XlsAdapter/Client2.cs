using System.Runtime.CompilerServices;
using FlexCel.Core;
using Thread2 = FlexCel.XlsAdapter.Client2;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Chart settings that can be copied with a workbook and shifted when rows, columns or ranges
    /// move; the shift calls all go through PicasaWeb.
    /// </summary>
    internal class Client2: AttributedNode
    {
        #region Table Attributes

		internal bool ManagedMask;
		internal string TriggerCapsule;
		internal bool OnStage;
		internal int EnvVarKey;
	    internal DotChildC QueryRemain;
	    internal ResolveContext FpStartup;
	    internal LeafList TitleStr;
	    internal OneRowTable PicasaWeb;
	    internal TObjectProperties HabitIndex;
	    internal BlockSym32 NumBuffer;
	    internal VenueResponse AffineCell;
	    internal SparkleBackend RsaStatic;
        [Borrower]
        internal NewLineFinder DefTag;

        #endregion

        #region Copy/Dispose Members

        public BitVector16 DispatchKey;

        /// <summary>
        /// Builds a copy for another workbook; w and registry are handed to the parts that need the
        /// target context.
        /// </summary>
        internal Client2 Command5(OAuthWorkflow w, EditTextBox registry)
        {
            Client2 toRet = new Client2();

			toRet.ManagedMask = ManagedMask;
			toRet.TriggerCapsule = TriggerCapsule;
			toRet.OnStage = OnStage;
			toRet.EnvVarKey = EnvVarKey;
	        // Optional parts are copied only when present; null stays null in the copy.
	        if (QueryRemain != null) toRet.QueryRemain = QueryRemain.RemoveHistory();
	        if (FpStartup != null) toRet.FpStartup = FpStartup.Activate();
	        if (TitleStr != null) toRet.TitleStr = TitleStr.IsEntryPoint();
            // PicasaWeb and NumBuffer are copied without a null check, so both must be set before
            // copying.
            toRet.PicasaWeb = PicasaWeb.Dominates(w);
	        if (HabitIndex != null) toRet.HabitIndex = (TObjectProperties)HabitIndex.Clone();
            toRet.NumBuffer = NumBuffer.PeekMessage();
	        if (AffineCell != null) toRet.AffineCell = AffineCell.ContainsGetter(w);
	        if (RsaStatic != null) toRet.RsaStatic = RsaStatic.ListTables(registry);
	        
            // The defined-field flags are copied too, so the copy records the same set of fields
            // as present.
            toRet.DispatchKey = BitVector16.GetRootScope(DispatchKey);
            return toRet;
        }

        internal void GetMappers()
        {
            PicasaWeb.ObjectFromYaml();
        }

        /// <summary>
        /// The remaining methods only forward to PicasaWeb, which walks fills and series.
        /// </summary>
        internal void RecordHandled(int row, int col, OAuthWorkflow w)
		{
			PicasaWeb.GetOrCreate(row, col, w);
		}

        internal void TestAndGtLt(OAuthWorkflow w)
        {
            PicasaWeb.GetDockBar(w);
        }

        internal void ExitReadLock(TXlsCellRange cellRange, int rowIndex, int colIndex, OAuthWorkflow w)
        {
            PicasaWeb.GetRanges(cellRange, rowIndex, colIndex, w);
        }

        internal void GetImports(TXlsCellRange cellRange, int rowIndex, int colIndex, OAuthWorkflow w)
        {
            PicasaWeb.ComputeCtor(cellRange, rowIndex, colIndex, w);
        }

        internal void IsReady(string namespaceUri, string localName)
        {
            PicasaWeb.SetAlgorithmId(namespaceUri, localName);
        }

        internal bool DocumentQuery()
        {
            return PicasaWeb.TestMovePoint();
        }

		#endregion
    }
}
