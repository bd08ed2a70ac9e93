/*
 * Holds the settings and parts of one xlsx chart space as a drawing-object data item, and makes
 * copies of it. Command5 copies scalar fields directly and each present part through its own copy
 * method, with the shapes drawn over the chart copied through the target's registry. The remaining
 * methods forward to PicasaWeb, whose ValidateHour walk applies each operation to the chart's
 * fills and series. PicasaWeb and NumBuffer are used without a null check, so both must be set
 * before Command5 runs, and PicasaWeb must be set before any forwarding method runs.
 */
using System.Runtime.CompilerServices;
using FlexCel.Core;
using Thread2 = FlexCel.XlsAdapter.TXlsxChartSpace;

namespace FlexCel.XlsAdapter
{
    internal class TXlsxChartSpace: TDrawingObjectData
    {
        #region Table Attributes

		internal bool ManagedMask;
		internal string TriggerCapsule;
		internal bool OnStage;
		internal int EnvVarKey;
	    internal DotChildC QueryRemain;
	    internal ResolveContext FpStartup;
	    internal TXlsxChartProtection TitleStr;
	    internal OneRowTable PicasaWeb;
	    internal TObjectProperties HabitIndex;
	    internal TShapeTextBody NumBuffer;
	    internal TSheetPageSetup AffineCell;
	    internal SparkleBackend RsaStatic;
        /// <summary>
        /// DefTag is not copied by Command5, so a copy's DefTag stays null until something assigns
        /// it.
        /// </summary>
        [Borrower]
        internal TChartSheet DefTag;

        #endregion

        /// <summary>
        /// A chart.
        /// </summary>
        internal override FlexCel.Core.CopyStatus ResultAt { get { return FlexCel.Core.CopyStatus.TemplateMatch; } }

        #region Copy/Dispose Members

        /// <summary>
        /// Command5 copies this through GetRootScope, including when it is null.
        /// </summary>
        public TKeptXmlElementList DispatchKey;

        internal TXlsxChartSpace Command5(TCopyContext w, TDrawingContext registry)
        {
            TXlsxChartSpace toRet = new TXlsxChartSpace();

			toRet.ManagedMask = ManagedMask;
			toRet.TriggerCapsule = TriggerCapsule;
			toRet.OnStage = OnStage;
			toRet.EnvVarKey = EnvVarKey;
	        // QueryRemain and FpStartup are shallow copies made with MemberwiseClone, so
	        // reference-typed fields inside them are shared with the source.
	        if (QueryRemain != null) toRet.QueryRemain = QueryRemain.RemoveHistory();
	        if (FpStartup != null) toRet.FpStartup = FpStartup.Activate();
	        if (TitleStr != null) toRet.TitleStr = TitleStr.IsEntryPoint();
            // This is called without a null check, unlike QueryRemain, FpStartup and the other
            // parts.
            toRet.PicasaWeb = PicasaWeb.Dominates(w);
	        if (HabitIndex != null) toRet.HabitIndex = (TObjectProperties)HabitIndex.Clone();
            toRet.NumBuffer = NumBuffer.PeekMessage();
	        if (AffineCell != null) toRet.AffineCell = AffineCell.ContainsGetter(w);
	        // Each shape entry gets a fresh copy whose drawing comes from registry.Payment rather
	        // than from this chart, so one registry serves every shape.
	        if (RsaStatic != null) toRet.RsaStatic = RsaStatic.ListTables(registry);
	        
            toRet.DispatchKey = TKeptXmlElementList.GetRootScope(DispatchKey);
            return toRet;
        }

        /// <summary>
        /// Each forwarding method below hands its arguments straight to the matching OneRowTable
        /// method; none of them touches the chart space's own fields.
        /// </summary>
        internal void GetMappers()
        {
            PicasaWeb.ObjectFromYaml();
        }

        internal void RecordHandled(int row, int col, TCopyContext w)
		{
			PicasaWeb.GetOrCreate(row, col, w);
		}

        internal void TestAndGtLt(TCopyContext w)
        {
            PicasaWeb.GetDockBar(w);
        }

        internal void ExitReadLock(TXlsCellRange cellRange, int rowIndex, int colIndex, TCopyContext w)
        {
            PicasaWeb.GetRanges(cellRange, rowIndex, colIndex, w);
        }

        internal void GetImports(TXlsCellRange cellRange, int rowIndex, int colIndex, TCopyContext w)
        {
            PicasaWeb.ComputeCtor(cellRange, rowIndex, colIndex, w);
        }

        internal void IsReady(string namespaceUri, string localName)
        {
            PicasaWeb.SetAlgorithmId(namespaceUri, localName);
        }

        internal bool DocumentQuery()
        {
            // Returns true when any fill or series visited by PicasaWeb's walk reports true.
            return PicasaWeb.TestMovePoint();
        }

		#endregion

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref DotChildC n5cafd08aa10b448eb37e829c411e6434 => ref QueryRemain;
        /// <summary>
        /// These are ref returns, so callers can replace the field itself, for example with a new
        /// instance or null.
        /// </summary>
        internal ref ResolveContext k99cca5bff33c446f9fa15b9a400c33f8 => ref FpStartup;
        internal ref TShapeTextBody y6dee35628a76416aa40ca54b1a747f89 => ref NumBuffer;
        internal ref TObjectProperties eb4d7f2d843ed4c01bcf6116583bb041e => ref HabitIndex;
        internal ref TSheetPageSetup ac39bf00519da4bef8c7374dc6feac815 => ref AffineCell;
        internal ref TXlsxChartProtection a92449646becb468c9be57775126e9346 => ref TitleStr;
        internal ref SparkleBackend p0c332ef182ab4972b7061aa207b8e855 => ref RsaStatic;
        internal ref string m468ced5954504770baf05d1a9ce5eef8 => ref TriggerCapsule;
        internal ref TKeptXmlElementList h3fed545c772c4d7d951906e5bae2a1cc => ref DispatchKey;
        #endregion

        #region Members under the names the xlsx chart (XlsxChart) uses
        /// <summary>The shape properties of the chart space (its spPr: the frame's line and fill), HabitIndex.</summary>
        internal ref TObjectProperties endShould => ref HabitIndex;
        /// <summary>The text properties of the chart space (its txPr: the default fonts), NumBuffer.</summary>
        internal ref TShapeTextBody transport => ref NumBuffer;
        /// <summary>The shapes drawn over the chart (its userShapes part), RsaStatic; null when it has none.</summary>
        internal ref SparkleBackend TargetDrawings => ref RsaStatic;
        #endregion
    }
}
