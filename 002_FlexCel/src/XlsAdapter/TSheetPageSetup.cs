/*
 * Stores a sheet's page setup (headers and footers, two bool flags, four margins, and printer,
 * setup and print size records) and writes it to an xls stream. ClearSubject writes the parts in a
 * fixed order and AddOAuthData returns their total size, so the two must stay in step. The
 * constructor marks the margins and print size as unset, and WriteRaw fills in what a save needs.
 * ContainsGetter makes a copy that does not share the header object or the two records.
 */
using System;

namespace FlexCel.XlsAdapter
{

    //*******************************************************************
    //
    /// <summary>
    /// NOT PART OF THE API
    /// </summary>
    internal class TSheetPageSetup
    //*******************************************************************
    {

        public FlexCel.Core.THeaderAndFooter OpenId20;

        /// <summary>
        /// SWITCH and MdFamORAssem are each written as a record of their own after the footer, and
        /// AddOAuthData counts them as two flag records.
        /// </summary>
        public bool SWITCH;

        public bool MdFamORAssem;
        /// <summary>
        /// The four margins start at -1 (unset). ClearSubject still writes all four, and
        /// AddOAuthData counts all four.
        /// </summary>
        public double ReplayFromByte;
        public double BindingModes;
        public double ApiPath;
        public double AdalCachePaths;


        public WriteOperation InXmlCloseTag;

        public TSetupRecord PwdChar;

        public StatMetadata InsertionPoint;

        public TSheetPageSetup()
        {
            ReplayFromByte = -1;
            BindingModes = -1;
            ApiPath = -1;
            AdalCachePaths = -1;

            // LoopCondition marks the print size as not set. ClearSubject skips the print size
            // record while it holds, and WriteRaw may replace it.
            InsertionPoint = StatMetadata.LoopCondition;

            OpenId20 = new FlexCel.Core.THeaderAndFooter();
            // New headers and footers start with scaling to the document turned on.
            OpenId20.ScaleWithDoc = true;
            PwdChar = new TSetupRecord();
           


        }

        #region Names the record reader uses
        /// <summary>The headers and footers (HEADER, FOOTER and HEADERFOOTER records).</summary>
        internal FlexCel.Core.THeaderAndFooter Table1 { get { return OpenId20; } }

        /// <summary>The left margin in inches (LEFTMARGIN record, 38); -1 when not set.</summary>
        internal double Secure { get { return ReplayFromByte; } set { ReplayFromByte = value; } }

        /// <summary>The right margin in inches (RIGHTMARGIN record, 39); -1 when not set.</summary>
        internal double TextTop { get { return BindingModes; } set { BindingModes = value; } }

        /// <summary>The top margin in inches (TOPMARGIN record, 40); -1 when not set.</summary>
        internal double BuiltInLibs { get { return ApiPath; } set { ApiPath = value; } }

        /// <summary>The bottom margin in inches (BOTTOMMARGIN record, 41); -1 when not set.</summary>
        internal double FinishButton { get { return AdalCachePaths; } set { AdalCachePaths = value; } }

        /// <summary>The page setup record (SETUP, 161).</summary>
        internal TSetupRecord CastConverters { get { return PwdChar; } set { PwdChar = value; } }

        /// <summary>The printer settings record (PLS, 77).</summary>
        internal WriteOperation ButtonReset { get { return InXmlCloseTag; } set { InXmlCloseTag = value; } }

        /// <summary>
        /// How a chart prints (PRINTSIZE record, 51), in the values the reader has for it: the same numbers, -1 when
        /// not set.
        /// </summary>
        internal GeoNearHits Sharded { get { return (GeoNearHits)(int)InsertionPoint; } set { InsertionPoint = (StatMetadata)(int)value; } }
        #endregion

        /// <summary>
        /// Copy in which InXmlCloseTag, PwdChar and the headers and footers are copied again.
        /// </summary>
        internal TSheetPageSetup ContainsGetter(TCopyContext webApiActivity)
        {
            // MemberwiseClone copies the margins, flags and print size as values. The header
            // object and the two records still point at the original until they are replaced
            // below.
            TSheetPageSetup clone = (TSheetPageSetup)this.MemberwiseClone();

            if (OpenId20 != null)
            {
                // A new header object gets each property copied in turn, so the clone and the
                // source no longer share one header object.
                FlexCel.Core.THeaderAndFooter hf = new FlexCel.Core.THeaderAndFooter();
                hf.AlignMargins = OpenId20.AlignMargins;
                hf.ScaleWithDoc = OpenId20.ScaleWithDoc;
                hf.DiffFirstPage = OpenId20.DiffFirstPage;
                hf.DiffEvenPages = OpenId20.DiffEvenPages;
                hf.DefaultHeader = OpenId20.DefaultHeader;
                hf.DefaultFooter = OpenId20.DefaultFooter;
                hf.FirstHeader = OpenId20.FirstHeader;
                hf.FirstFooter = OpenId20.FirstFooter;
                hf.EvenHeader = OpenId20.EvenHeader;
                hf.EvenFooter = OpenId20.EvenFooter;
                clone.OpenId20 = hf;
            }

            // CopyOrNull is used because either record may be null, and a null stays null in the
            // copy.
            clone.InXmlCloseTag = (WriteOperation)TBaseRecord.CopyOrNull(InXmlCloseTag, webApiActivity);
            clone.PwdChar = (TSetupRecord)TBaseRecord.CopyOrNull(PwdChar, webApiActivity);

            return clone;
        }

        internal void ClearSubject(IXlsStreamWriter recordAndFormatting, TSaveData backChainType, Guid searchGuid)
        {
            // The order of writes here is the order in the file. AddOAuthData sums the same parts
            // in the same order.
            TraceLogWriter.OnEnterScript(recordAndFormatting, TBiffRecordId.DisposeMe, OpenId20.DefaultHeader);
            TraceLogWriter.OnEnterScript(recordAndFormatting, TBiffRecordId.Delicious, OpenId20.DefaultFooter);
            MachineKey45.LaunchProcess(recordAndFormatting, SWITCH);
            TVCenterRecord.NewPartition(recordAndFormatting, MdFamORAssem);
            EventProperty.CloseEnum(recordAndFormatting, ReplayFromByte);
            SelectQuery.TestAggregate(recordAndFormatting, BindingModes);
            SelectionMode.RenderView(recordAndFormatting, ApiPath);
            TYPE_ENUM.SetTypeface(recordAndFormatting, AdalCachePaths);

            if (InXmlCloseTag != null) InXmlCloseTag.SaveToStream(recordAndFormatting, backChainType, 0);

            if (PwdChar != null) PwdChar.SaveToStream(recordAndFormatting, backChainType, 0);

            // The print size record is written only when a print size has been set.
            if (InsertionPoint != StatMetadata.LoopCondition) BitSet.Remove2(recordAndFormatting, InsertionPoint);


            // The remaining header and footer data goes last, after all the records above.
            ThrowUtil.FromName(recordAndFormatting, searchGuid, OpenId20);




        }
        internal int AddOAuthData()
        {
            // Each term is the size of one write in ClearSubject, in the same order. A null record
            // adds 0.
            return
                TraceLogWriter.EndScope(OpenId20.DefaultHeader)
                + TraceLogWriter.EndScope(OpenId20.DefaultFooter)
                + TFlagRecord.SourceFor()
                + TFlagRecord.SourceFor()
                + TMarginRecord.ExistingEvent(ReplayFromByte)
                + TMarginRecord.ExistingEvent(BindingModes)
                + TMarginRecord.ExistingEvent(ApiPath)
                + TMarginRecord.ExistingEvent(AdalCachePaths)
                + (InXmlCloseTag != null ? InXmlCloseTag.TotalStreamSize() : 0)
                + (PwdChar == null ? 0 : PwdChar.TotalStreamSize())
                + BitSet.CreateMultiple(InsertionPoint)
                + ThrowUtil.DoResolveCore(OpenId20);

        }

        internal void WriteRaw(bool preserveFile)
        {
            // Makes sure a SETUP record exists, so ClearSubject always has one to write after
            // this.
            if (PwdChar == null) PwdChar = new TSetupRecord();
            // With preserveFile, an unset print size becomes BuildinUsers so a record is written
            // for it. Without preserveFile it stays unset and is skipped.
            if (preserveFile && InsertionPoint == StatMetadata.LoopCondition) InsertionPoint = StatMetadata.BuildinUsers;

        }
    }
}
