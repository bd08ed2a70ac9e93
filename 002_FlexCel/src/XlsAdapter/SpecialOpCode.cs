/*
 * Moves row and column coordinates of references relative to the cell range ReadAsInt32. The
 * offsets, counts and flags are fixed in the constructor and kept in readonly fields. The
 * overrides handle one cell (OnPostShutdown), an area's corners (DoRead), a row/column pair
 * (TestPut, ParseUri) and index references remapped through DayOfMonth's tables (NoAreaUrl,
 * PreOrder, AddDelegate, BuildGraph). A coordinate whose position against ReadAsInt32 qualifies
 * goes to Dirname or AppendItem with TheName × RowCount rows or DataSorted × ColCount columns.
 * BoostHtml or AppendItem then adds the OneLineBlock or NotFoundValue offset. StartValue, when
 * set, is told the final coordinates.
 */
using System;
using FlexCel.Core;
using FlxCellRange = FlexCel.Core.TXlsCellRange;

namespace FlexCel.XlsAdapter
{
    internal class SpecialOpCode: RouteAttribute
    {
        /// <summary>
        /// Every position test is made against this range. Its Top, Left, RowCount and ColCount
        /// feed the origins and counts passed to Dirname and AppendItem.
        /// </summary>
        private readonly TXlsCellRange ReadAsInt32;
        #region Constructors

        /// <summary>
        /// RouteName must not be null, because its Flash value is read here. That bool is copied
        /// into Months, so later changes to RouteName.Flash are not seen.
        /// </summary>
        internal SpecialOpCode(TXlsCellRange Values5, int ProcessId, int TheBool2, int IsExplicit, int BeginCount, FooLayout RouteName, bool Inputs, bool SizeOfToken, int OtherId, int RequestUri, TheLoadMethod Clients): base()
        {
            ReadAsInt32 = Values5;
            ConsumerKey = OtherId;
            PreJitDeny = RequestUri;
            TheName = ProcessId;
            DataSorted = TheBool2;
            OneLineBlock = IsExplicit;
            NotFoundValue = BeginCount;
            DayOfMonth = RouteName;
            BadSignature = Inputs;
            OriginalPanel = SizeOfToken;
            Months = RouteName.Flash;
            StartValue = Clients; 
        }

        #endregion
        /// <summary>
        /// ConsumerKey is added to rows through AddExpression and compared with ReadAsInt32.Top.
        /// PreJitDeny is the column counterpart, added through UsesFormatter and compared with
        /// Left.
        /// </summary>
        private readonly int ConsumerKey;
        private readonly int PreJitDeny;
        /// <summary>
        /// TheName multiplies RowCount for row shifts, and DataSorted does the same for columns
        /// with ColCount. In DoRead a negative value with both other-axis corners inside the range
        /// takes the IsStoreToArray/StreamCopyTo path. A positive value goes through Dirname, and
        /// zero leaves that axis alone.
        /// </summary>
        private readonly int TheName;
        private readonly int DataSorted;
        private readonly int NotFoundValue;
        /// <summary>
        /// OneLineBlock and NotFoundValue are the extra row and column offsets applied through
        /// BoostHtml and AppendItem.
        /// </summary>
        private readonly int OneLineBlock;
        private readonly FooLayout DayOfMonth;
        /// <summary>
        /// BadSignature selects between the index remapping paths in AddDelegate, PreOrder,
        /// BuildGraph and EventPublished.
        /// </summary>
        private readonly bool BadSignature;
        private readonly bool OriginalPanel;
        /// <summary>
        /// This listener is optional; when it is null, no coordinate or index is reported.
        /// </summary>
        private readonly TheLoadMethod StartValue;
        private readonly bool Months;
        #region Routines

        /// <summary>
        /// Remaps the index held in Duration.IsCount. When RequiresSSL is null nothing changes and
        /// Nonces stays false.
        /// </summary>
        protected override void AddDelegate(FileActions Duration, out bool Nonces)
        {
            Nonces = false;
            if (DayOfMonth.RequiresSSL != null)
            {
                // The tables differ here, so the index is translated by DefineProxy. A negative
                // result is replaced through TestMinimal, 65535 is stored without notifying
                // StartValue, and any other value is stored and reported. For example, 7 sets
                // IsCount to 7 and passes AddAssemblies(7) to StartValue.
                if (DayOfMonth.CallCount != DayOfMonth.RequiresSSL)
                {		
                    int Result = DayOfMonth.CallCount.DefineProxy(Duration.IsCount, DayOfMonth);

                    if (Result < 0)
                    {                
                        Duration.IsCount = DayOfMonth.CallCount.TestMinimal(DayOfMonth.NullStatement.CustomerÆøå, 65535);					
                    }
                    else if (Result == 65535)
                    {
                        Duration.IsCount = Result;
                    }
                    else
                    {
                        Duration.IsCount = Result;
                        if (StartValue != null) StartValue.LoadReferences(DayOfMonth.CallCount.AddAssemblies(Result));
                    }
                }
                else
                {
                    // The tables are the same here, so the index is only looked up. Nonces tells
                    // whether it equals MemberNames. With BadSignature set, an index equal to
                    // ClassKeyword is rewritten through TestMinimal. StartValue is notified even
                    // when IsCount is unchanged.
                    int AC1 = DayOfMonth.RequiresSSL.WrappedLines(Duration.IsCount);
                    Nonces = AC1 == DayOfMonth.MemberNames;
                    if (BadSignature && AC1 == DayOfMonth.ClassKeyword)
                    {                
                        Duration.IsCount = DayOfMonth.RequiresSSL.TestMinimal(DayOfMonth.CaseClauseRole.CustomerÆøå, DayOfMonth.MemberNames);					
                    }
                    if (StartValue != null) StartValue.LoadReferences(DayOfMonth.CallCount.AddAssemblies(Duration.IsCount));
                }
            }
        }

        /// <summary>
        /// Scans from the end, so the highest matching index wins. A match needs EnvVar2Value equal
        /// to PurgingStorage and Asserts equal, ignoring case under the current culture. The stored
        /// position is one-based: index 3 gives ResolveLinkTos 4. With no match, MyChild is
        /// untouched.
        /// </summary>
        private bool GetCallSite(int PurgingStorage, EndsWithSlash MyChild, NLogEvents BytesCopied)
        {
            for (int i = DayOfMonth.BytesCopied.SomeBoolean - 1; i >= 0; i--)
            {
                NLogEvents Found = DayOfMonth.BytesCopied[i];
                if (Found.EnvVar2Value == PurgingStorage && string.Equals(Found.Asserts,BytesCopied.Asserts, StringComparison.CurrentCultureIgnoreCase))
                {                
                    MyChild.ResolveLinkTos = i + 1;
                    return true;
                }
            }		
            return false;
        }

        protected override void PreOrder(EndsWithSlash IsMetaData)
        {
            if (DayOfMonth.RequiresSSL != null && DayOfMonth.Address1 != null)
            {
                // ResolveLinkTos is one-based, hence the - 1.
                NLogEvents LastPage = DayOfMonth.Address1[IsMetaData.ResolveLinkTos - 1];
                int Key = LastPage.EnvVar2Value;
                if (DayOfMonth.RequiresSSL != DayOfMonth.CallCount)
                {
                    // If no existing entry with the same Asserts and StringUpper exists, a new one
                    // is built and placed through VisitColor.
                    if (!GetCallSite(DayOfMonth.StringUpper, IsMetaData, LastPage))
                    {
                        int EmptyArrays = DayOfMonth.StringUpper;
                        // The new entry keeps a negative EnvVar2Value only when RequestLimit is
                        // set or GreenChannel.SelectLambda is 0. Otherwise it uses StringUpper.
                        if (LastPage.EnvVar2Value < 0) {if (LastPage.RequestLimit || LastPage.GreenChannel.SelectLambda == 0) EmptyArrays = LastPage.EnvVar2Value;}

                        NLogEvents FilterEnd = NLogEvents.Test2x1(LastPage.Asserts, EmptyArrays);
                        int NewPosition;
                        // The slot gets FindChain's result only when VisitColor returns true, but
                        // ResolveLinkTos becomes NewPosition + 1 either way.
                        if (DayOfMonth.BytesCopied.VisitColor(FilterEnd, out NewPosition)) 
                            DayOfMonth.BytesCopied[NewPosition] = LastPage.FindChain(EmptyArrays, OneLineBlock, NotFoundValue, DayOfMonth);
        
                        IsMetaData.ResolveLinkTos = NewPosition + 1;									
                    }
        
                }
                else if (BadSignature)
                {
                    // Only entries keyed by ClassKeyword, or by a negative key, are redirected to
                    // a MemberNames entry. GetCallSite's result is ignored, so without a match
                    // ResolveLinkTos keeps its old value.
                    if (Key == DayOfMonth.ClassKeyword || Key < 0)  {GetCallSite(DayOfMonth.MemberNames, IsMetaData, LastPage);}
                }
            }
        }

        private void DeleteToken(LeafList FilterStart)
        {
            // Acts only when the tables differ. ResolveLinkTos is copied into Proj for the ref
            // call to CompareScalar and written back, alongside the new IsCount.
            if (DayOfMonth.RequiresSSL != null && DayOfMonth.RequiresSSL != DayOfMonth.CallCount)
            {
                int Proj = FilterStart.ResolveLinkTos;
                FilterStart.IsCount = DayOfMonth.CallCount.CompareScalar(FilterStart.IsCount, ref Proj, DayOfMonth);
                FilterStart.ResolveLinkTos = Proj;
            }
        }

        protected override void NoAreaUrl(LeafList TcpSecEndPoint)
        {
            int index = TcpSecEndPoint.IsCount;
            if (DayOfMonth.RequiresSSL != null)
            {
                // When RecordLogging accepts the index, PreOrder rewrites ResolveLinkTos first and
                // AddDelegate rewrites IsCount after it; AddDelegate's out flag is unused.
                // Otherwise DeleteToken handles the reference.
                if (DayOfMonth.RequiresSSL.RecordLogging(index))
                {
                    PreOrder(TcpSecEndPoint);        
                    bool Ok;
                    AddDelegate(TcpSecEndPoint, out Ok);
                }
                else DeleteToken(TcpSecEndPoint);
            }            
        }

        protected override void BuildGraph(TDrawingObjectData Quotes)
        {
            // IsAmbiguous is mapped through GetProjection whenever BadSignature is set or
            // NameField is not Register.
            if (BadSignature || DayOfMonth.NameField != DayOfMonth.Register)
                Quotes.IsAmbiguous = DayOfMonth.NameField.TheJson.GetProjection(Quotes.IsAmbiguous);
            else
            {
                int AC1 = DayOfMonth.MemberNames;
                // Otherwise IsAmbiguous is mapped only when MemberNames equals StringUpper and an
                // offset is nonzero. The mapping uses ReadAsInt32 offset to row Top + OneLineBlock
                // and column Left + NotFoundValue, so Top 3, Left 2, OneLineBlock 5 and
                // NotFoundValue 0 give row 8, column 2.
                if (AC1 == DayOfMonth.StringUpper && (OneLineBlock != 0 || NotFoundValue != 0))
                    Quotes.IsAmbiguous = DayOfMonth.NameField.TheJson.GDCTest(Quotes.IsAmbiguous, ReadAsInt32.Offset(ReadAsInt32.Top + OneLineBlock, ReadAsInt32.Left + NotFoundValue));
            }
        }

        /// <summary>
        /// Nothing happens when InnerSteps is set and WindowSettings is not. Otherwise ResourceHash
        /// runs unless OriginalPanel and WindowSettings are both true and EnumBraceStyle is false.
        /// For example, InnerSteps false, WindowSettings true, OriginalPanel true and
        /// EnumBraceStyle true still runs it.
        /// </summary>
        private void BoostHtml(MockObj BreakAfter, ref int WholeWords, int MarginSize, int CreatedForm, bool WindowSettings, bool EnumBraceStyle)
        {
            if (BreakAfter.InnerSteps && !WindowSettings) return;

            if (!OriginalPanel || !WindowSettings || EnumBraceStyle)
                // ReSharper disable once RedundantArgumentDefaultValue
                BreakAfter.ResourceHash(ref WholeWords, -1, MarginSize, CreatedForm, true);
        }        


        protected override void OnPostShutdown(OpenCommand IntRange, bool SomeOtherParam)
        {
            // Handles one cell. With SomeOtherParam set, a coordinate with InnerSteps on and its
            // own flag off first gets ConsumerKey or PreJitDeny added. The row's flag is
            // IsRunningDebug and the column's is SafeBStrArray.
            int cell1R = IntRange.NextPosition;
            int cell1C = IntRange.Runtime;

            if (SomeOtherParam)
            {
                bool EnableRow2 = IntRange.InnerSteps && !IntRange.IsRunningDebug;
                bool EnableCol2 =  IntRange.InnerSteps && !IntRange.SafeBStrArray;

                if (EnableRow2)
                {
                    cell1R = MockObj.AddExpression(ConsumerKey + cell1R, ServiceBuilder.SeqNoComparer); //This might overflow
                }

                if (EnableCol2)
                {				
                    cell1C =  MockObj.UsesFormatter(PreJitDeny + cell1C, ServiceBuilder.SeqNoComparer); //This might overflow
                }

                
                // The position tests use both the stored offsets and the adjusted cell. A row
                // counts only when it is >= Top and its column is in the range; a column likewise
                // needs to be >= Left and its row in the range.
                bool IsInCol = ConsumerKey >= ReadAsInt32.Top && ReadAsInt32.HasCol(PreJitDeny);
                bool IsInRow = PreJitDeny >= ReadAsInt32.Left && ReadAsInt32.HasRow(ConsumerKey);

                bool IsInCol2 = cell1R >= ReadAsInt32.Top && ReadAsInt32.HasCol(cell1C);
                bool IsInRow2 = cell1C >= ReadAsInt32.Left && ReadAsInt32.HasRow(cell1R);

                // Dirname rewrites the cell's field, passed by ref, and returns the working value
                // used by the border test below. The count is TheName × RowCount, for example 2 ×
                // 3 = 6.
                cell1R = Dirname(IntRange, ref IntRange.NextPosition, cell1R, ReadAsInt32.Top, TheName * ReadAsInt32.RowCount, ConsumerKey, EnableRow2, IsInCol2, IsInCol, FlxConsts.Max_Rows, true);
                cell1C = Dirname(IntRange, ref IntRange.Runtime, cell1C, ReadAsInt32.Left, DataSorted * ReadAsInt32.ColCount, PreJitDeny, EnableCol2, IsInRow2, IsInRow, FlxConsts.Max_Columns, true);
            }

            // This is true only when Months is set and the cell lies inside ReadAsInt32. It lets
            // BoostHtml move a coordinate even when OriginalPanel is set.
            bool RangeBorders = Months && ReadAsInt32.HasRow(cell1R) && ReadAsInt32.HasCol(cell1C);
            BoostHtml(IntRange, ref IntRange.NextPosition, OneLineBlock, FlxConsts.Max_Rows, IntRange.IsRunningDebug, RangeBorders);
            BoostHtml(IntRange,ref IntRange.Runtime, NotFoundValue, FlxConsts.Max_Columns, IntRange.SafeBStrArray, RangeBorders);			

            if (StartValue != null)
            {
                StartValue.IsInvocable(IntRange.NextPosition);
                StartValue.TestGreenInfo(IntRange.Runtime);
            }
        }

        protected override void DoRead(MyIdSerializer CompletionText, bool BackTitle)
        {
            // Handles an area. Despite their names, cell1R and cell1C are the two rows
            // (AssemblyTask, Chunk0) and cell2R and cell2C are the two columns (FakeDnsEnv,
            // Fragments). This shows in the ConsumerKey/Max_Rows and PreJitDeny/Max_Columns used
            // with each.
            int cell1R = CompletionText.AssemblyTask;
            int cell1C = CompletionText.Chunk0;
            int cell2R = CompletionText.FakeDnsEnv;
            int cell2C = CompletionText.Fragments;

            if (BackTitle)
            {
                bool EnableRow1 = CompletionText.InnerSteps && !CompletionText.WriteOnly;
                bool EnableCol1 = CompletionText.InnerSteps && !CompletionText.Saturation;
                bool EnableRow2 = CompletionText.InnerSteps && !CompletionText.MaxToken;
                bool EnableCol2 = CompletionText.InnerSteps && !CompletionText.AllFiles;

                if (EnableRow1) cell1R = MockObj.AddExpression(ConsumerKey + cell1R, ServiceBuilder.SeqNoComparer);//This might overflow
                if (EnableCol1) cell2R = MockObj.UsesFormatter(PreJitDeny + cell2R, ServiceBuilder.SeqNoComparer);//This might overflow
                if (EnableRow2) cell1C = MockObj.AddExpression(ConsumerKey + cell1C, ServiceBuilder.SeqNoComparer);//This might overflow		 		
                if (EnableCol2) cell2C = MockObj.UsesFormatter(PreJitDeny + cell2C, ServiceBuilder.SeqNoComparer);//This might overflow
                		
                bool TotalColCalc = ReadAsInt32.HasCol(cell2R) && ReadAsInt32.HasCol(cell2C);
                // With both columns inside the range and a negative TheName, IsStoreToArray
                // handles the area as a whole. A positive TheName sends each row corner through
                // Dirname, and 0 keeps the adjusted rows.
                if (TotalColCalc && TheName < 0)
                {
                    CompletionText.IsStoreToArray(ConsumerKey, TheName, ReadAsInt32);
                }
                else
                {
                    if(TheName > 0)
                    {
                        bool IsInCol1 = ConsumerKey >= ReadAsInt32.Top && ReadAsInt32.HasCol(PreJitDeny);
            			
                        bool IsInCol2 = cell1R >= ReadAsInt32.Top && TotalColCalc;
                        // The second row also has to differ from Max_Rows to count as inside.
                        bool IsInCol12 = cell1C >= ReadAsInt32.Top && cell1C != FlxConsts.Max_Rows && TotalColCalc;
            			
                        cell1R = Dirname(CompletionText, ref CompletionText.AssemblyTask, cell1R, ReadAsInt32.Top, TheName * ReadAsInt32.RowCount, ConsumerKey, EnableRow1, IsInCol2, IsInCol1, FlxConsts.Max_Rows, true);
                        cell1C = Dirname(CompletionText, ref CompletionText.Chunk0, cell1C, ReadAsInt32.Top, TheName * ReadAsInt32.RowCount, ConsumerKey, EnableRow2, IsInCol12, IsInCol1, FlxConsts.Max_Rows, true);
                    }

                }

                bool TotalRowCalc = ReadAsInt32.HasRow(cell1R) && ReadAsInt32.HasRow(cell1C);
                // Columns mirror the rows: StreamCopyTo for a negative DataSorted with both rows
                // in range, and Dirname for each column when DataSorted is positive.
                if (TotalRowCalc && DataSorted < 0)
                {                
                    CompletionText.StreamCopyTo(PreJitDeny, DataSorted, ReadAsInt32);
                }
                else
                {
                    if(DataSorted > 0)
                    {

                        bool IsInRow1 = PreJitDeny >= ReadAsInt32.Left && ReadAsInt32.HasRow(ConsumerKey);

                        bool IsInRow2 = cell2R >= ReadAsInt32.Left && TotalRowCalc;
                        // The second column is excluded when it equals Max_Columns.
                        bool IsInRow3 = cell2C >= ReadAsInt32.Left && cell2C != FlxConsts.Max_Columns && TotalRowCalc;

                        // The column corners pass ReadAsInt32.Left as their origin, as the
                        // membership tests above are measured against Left.
                        cell2R = Dirname(CompletionText, ref CompletionText.FakeDnsEnv, cell2R, ReadAsInt32.Left, DataSorted * ReadAsInt32.ColCount, PreJitDeny, EnableCol1, IsInRow2, IsInRow1, FlxConsts.Max_Columns, true);
                        cell2C = Dirname(CompletionText, ref CompletionText.Fragments, cell2C, ReadAsInt32.Left, DataSorted * ReadAsInt32.ColCount, PreJitDeny, EnableCol2, IsInRow3, IsInRow1, FlxConsts.Max_Columns, true);
                    }
                }
            }

            // Each corner gets its own border test: the first is (cell1R, cell2R) and the second
            // is (cell1C, cell2C).
            bool RangeBorders = Months && ReadAsInt32.HasRow(cell1R) && ReadAsInt32.HasCol(cell2R);
            bool RangeBorders2 = Months && ReadAsInt32.HasRow(cell1C) && ReadAsInt32.HasCol(cell2C);

            BoostHtml(CompletionText, ref CompletionText.AssemblyTask, OneLineBlock, FlxConsts.Max_Rows, CompletionText.WriteOnly, RangeBorders);
            BoostHtml(CompletionText,ref CompletionText.FakeDnsEnv, NotFoundValue, FlxConsts.Max_Columns, CompletionText.Saturation, RangeBorders);

            BoostHtml(CompletionText, ref CompletionText.Chunk0, OneLineBlock, FlxConsts.Max_Rows, CompletionText.MaxToken, RangeBorders2);
            BoostHtml(CompletionText,ref CompletionText.Fragments, NotFoundValue, FlxConsts.Max_Columns, CompletionText.AllFiles, RangeBorders2);

            // Both rows are reported through IsInvocable and both columns through TestGreenInfo.
            if (StartValue != null)
            {
                StartValue.IsInvocable(CompletionText.AssemblyTask);
                StartValue.IsInvocable(CompletionText.Chunk0);
                StartValue.TestGreenInfo(CompletionText.FakeDnsEnv);
                StartValue.TestGreenInfo(CompletionText.Fragments);
            }
            
        }

        protected override void SetEndpoint(EventBus HttpSession, PartitionKind DeletedCount, bool MyCollection)
        {
            // DeletedCount and MyCollection are not used; only these two calls are made, in this
            // order.
            HttpSession.OnMouseUp();
            HttpSession.GetChild();
        }

        protected override void TestPut(AllowRole LocalVarToken)
        {
            // TestPut and ParseUri both pass their row/column field pair to EventPublished by
            // reference.
            EventPublished(ref LocalVarToken.Fingerprint, ref LocalVarToken.PageBlob);
        }

        protected override void ParseUri(Option CustomProperty)
        {
            EventPublished(ref CustomProperty.MarshalAs, ref CustomProperty.NoRequest);
        }

        private void EventPublished(ref int RememberMe, ref int RequestUrl)
        {
            // Hostname is set to -2 before any test, even when no shift follows.
            if (StartValue != null)StartValue.Hostname = -2;

            // Shifts happen only when ClassKeyword equals MemberNames and BadSignature is off. The
            // row moves first, so the column's HasRow test sees the moved row. After each shift,
            // AppendItem adds the extra offset with -1 as its origin.
            if (DayOfMonth.ClassKeyword == DayOfMonth.MemberNames && !BadSignature)
            {
                if (RememberMe >= ReadAsInt32.Top && ReadAsInt32.HasCol(RequestUrl))
                    AppendItem(ref RememberMe, ReadAsInt32.Top, TheName * ReadAsInt32.RowCount, FlxConsts.Max_Rows);

                AppendItem(ref RememberMe, -1, OneLineBlock, FlxConsts.Max_Rows);

                if (RequestUrl >= ReadAsInt32.Left && ReadAsInt32.HasRow(RememberMe))
                    AppendItem(ref RequestUrl, ReadAsInt32.Left, DataSorted * ReadAsInt32.ColCount, FlxConsts.Max_Columns);

                AppendItem(ref RequestUrl, -1, NotFoundValue, FlxConsts.Max_Columns);
            }
        }
        #endregion
    }
}
