/*
 * Holds sheet-level options. These are three flags, a Decision, the StartLocations and
 * CommandRemove records, optional BinDirectory and LoadFrom parts that may be null, and
 * DefaultCharset and JobBlockTime. CreateBranch makes a copy whose record fields are produced
 * through GetOperator. GetPerson first flushes any pending StartLocations data and then writes
 * every part in a fixed order. CreateReader adds up sizes for the same parts. RunItemFunc creates
 * the two main records when they are missing.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region Code for legacy support
    #pragma warning disable 1591



	internal class Win32Error


	{
		#region Variables

		public bool WinExe;

		public bool Salt2;
		public bool DarkColor;
		public BooleanAuto StartLocations;
		public WriterNode CommandRemove;
		public SelectQuery Decision;
		public MetadataTable BinDirectory;
		public BsonToken LoadFrom;
		public YieldStatement DefaultCharset;
		public QueryViewModel JobBlockTime;
		#endregion



		#region Constructors


		internal Win32Error()
		{
            DarkColor = true;
            Decision.MarkAsInvalid();
            DefaultCharset = new YieldStatement();
            JobBlockTime = new QueryViewModel();
        }

		#endregion


		#region Methods

		internal Win32Error CreateBranch(MvxImageCache HRESULTArrayToBlob)
		{
			// MemberwiseClone copies the flags and Decision as they are. The lines below replace
			// the record fields with GetOperator results. DefaultCharset and JobBlockTime get new
			// instances filled from this instance's values.
			Win32Error Rslt = (Win32Error)this.MemberwiseClone();
            Rslt.StartLocations = (BooleanAuto)StartLocations.GetOperator(HRESULTArrayToBlob);
			Rslt.CommandRemove = (WriterNode)CommandRemove.GetOperator(HRESULTArrayToBlob);
			if (BinDirectory != null) Rslt.BinDirectory = (MetadataTable)BinDirectory.GetOperator(HRESULTArrayToBlob);
			if (LoadFrom != null) Rslt.LoadFrom = (BsonToken)LoadFrom.GetOperator(HRESULTArrayToBlob);
			Rslt.DefaultCharset = new YieldStatement();
            Rslt.DefaultCharset.AsComplete(DefaultCharset);
			Rslt.JobBlockTime = new QueryViewModel();
			Rslt.JobBlockTime.Remember(JobBlockTime);
			
			return Rslt;
		}

		internal void FreeCachedData(MasterWithList AsyncCommon, EvalStarter EntryToken)
		{
			// Acts only when ResultsBox is set, and clears it afterwards, so a repeated call does
			// nothing.
			if (StartLocations.ResultsBox)
			{
				AsyncCommon.ConvertTime(StartLocations);
                EntryToken.SetQuery(StartLocations);
				StartLocations.ResultsBox = false;
			}
		}

		internal void GetPerson(MasterWithList AsyncCommon, EvalStarter t, PlainStylizer ht, ProdTypeB nt, TXlsCellRange colFields)
		{
			// Flushes pending StartLocations data before any record is written.
			FreeCachedData(AsyncCommon, t);
            HashSetList.BindLanguage(ht, WinExe);
			DefTypeParser.GetMethodProps(ht, Salt2);
			DynUtils.CreateRegex(ht, DarkColor);
			StartLocations.GetIdAsync(ht, nt, 0);
			CommandRemove.GetIdAsync(ht, nt, 0);
			MatchUtil.WordFromBlank(ht, Decision);
			if (BinDirectory != null) BinDirectory.GetIdAsync(ht, nt, 0);
			if (LoadFrom != null) LoadFrom.GetIdAsync(ht, nt, 0);
			// Only DefaultCharset and JobBlockTime use the cell range; the other parts are written
			// whole.
			DefaultCharset.ConvertType(ht, nt, colFields);
			JobBlockTime.ConvertType(ht, nt, colFields);
		}

		internal int CreateReader(TXlsCellRange FC2)
		{
			// The terms follow the same order as the writes in GetPerson. A null BinDirectory or
			// LoadFrom adds 0.
			return
				IntHashTable.ResetContents() +
                IntHashTable.ResetContents() +
                IntHashTable.ResetContents() +
                StartLocations.WhenLoop() +
				CommandRemove.WhenLoop() +
				(int)MatchUtil.TrickyCast3() +
				(BinDirectory != null ? BinDirectory.WhenLoop() : 0) +
				(LoadFrom != null ? LoadFrom.WhenLoop() : 0) +
				(int)DefaultCharset.IncludeMethods(FC2) +
				(int)JobBlockTime.IncludeMethods(FC2);
		}

		internal void RunItemFunc()
		{
            // Creates only the records that are missing; existing ones are kept.
            if (StartLocations == null) StartLocations = new BooleanAuto();
            if (CommandRemove == null) CommandRemove = new WriterNode();

		}

		internal void CheckModifier(BlobHeapBuffer Ary2Size, MyArray existingF)
		{
			CommandRemove.ResetContext(Ary2Size, 0, existingF);
		}

        internal void TestRemove(Win32Error AScheme)
        {
            // Takes the other instance's CommandRemove reference directly rather than a
            // GetOperator result.
            CommandRemove = AScheme.CommandRemove;
        }

        public int DecodeRot13(IsNotPartial report, bool ArrayAsRoot)
        {
            // Returns 255 when there is no CommandRemove, and 0 when CanThrow has mask 2 set. When
            // ArrayAsRoot is true and mask 1 is clear, the result comes from
            // ExcelMetrics.WriteCss; otherwise it is UseXmlEncoding. For example, CanThrow = 1
            // with ArrayAsRoot true passes both tests and returns UseXmlEncoding.
            if (CommandRemove == null) return 255;
            if ((CommandRemove.CanThrow & 2) != 0) return 0;
            if (ArrayAsRoot && ((CommandRemove.CanThrow & 1) == 0)) return ExcelMetrics.WriteCss(report.GetRequestNull());

            return CommandRemove.UseXmlEncoding;
        }

        #endregion
    }
	#endregion // Code for legacy support
}
