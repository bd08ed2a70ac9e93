/*
 * Holds one stored item that is either a formula, plain text or nothing, reads and writes it as a
 * byte record, and evaluates it into values and display formats. CompatMixins keeps an 8-byte
 * header in four int fields and the parsed tokens in AliasScope. SetLineLength chooses the kind
 * from the source text and records it in RpElement. ValueTypes evaluates the tokens, then
 * GetTeamAdmins, Rounding and RemoveBuffer2 flatten the values and collect cell formats;
 * CenterViewOn and SchedulePurge reshape the values and formats into matrices. EvalState and
 * CurvesDialog record CompatMixins and BarEvent objects as they are added or removed, and the
 * three AccountStrings subclasses read and write values at fixed positions of their data.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

using num = System.Double;
using numInt = System.Int32;


#pragma warning disable 219, 1591

namespace FlexCel.XlsAdapter
{
   internal class CompatMixins: CompileHogan
   {
        /// <summary>
        /// Cache shared by GetChain and Test2x2x2. DoAsPostAsync creates or resets it, DoDelete
        /// drops it when either of its two markers is not -1, and MouseUp leaves copies without
        /// one.
        /// </summary>
        private TypedValue NumSizes;

        /// <summary>
        /// Parsed tokens of the formula. PostComments greater than zero means there is something to
        /// evaluate, and most public members check that first.
        /// </summary>
        private FlexCel.Core.ChangePassword AliasScope;

        /// <summary>
        /// Header byte 0. OnStateChange sets it from IncludeOutput, and GetIdAsync writes it as the
        /// low byte of the first ushort.
        /// </summary>
        internal int KeepUsername;
        /// <summary>
        /// Header byte 1. SetLineLength stores the kind here: 0 when there is no text, 1 for plain
        /// text held in DefaultX, 2 for a formula held in AliasScope. HandleSee switches on it.
        /// </summary>
        internal int RpElement;
        /// <summary>
        /// UInt16 at offset 4. MouseUp translates it between the source and target Initializers
        /// when they differ.
        /// </summary>
        internal int OutOfMemory;
        /// <summary>
        /// UInt16 at offset 2. SetLineLength changes only bit 0 and keeps the other bits.
        /// </summary>
        internal int LastAccessed;

        private CompatMixins(int AddinManager): base(AddinManager)
        {
        }

        /// <summary>
        /// Builds the item from a stored record: the byte array holds the 8-byte header and the
        /// token data that follows it.
        /// </summary>
        internal static CompatMixins MapReduceMax(DateAuto DefaultKey, int InMemorySize, byte[] Brands, FlexCel.Core.TextMap ListItemText)
        {
            return new CompatMixins(DefaultKey, InMemorySize, Brands, ListItemText);
        }

        /// <summary>
        /// Builds a new item from source text. The fixed id 4177 goes to the base class, and
        /// AliasScope starts as an empty token holder until SetLineLength parses a formula into it.
        /// The text kind, OutOfMemory and bit 0 of LastAccessed all come from SetLineLength.
        /// </summary>
        internal static CompatMixins OnStateChange(FlexCel.Core.ExcelFile InstanceType, byte IncludeOutput, string HttpForbidden, NLogHttpModule ParentControls, int FloatProperty, bool TestContext)
        {
            CompatMixins Result = new CompatMixins(4177);
            Result.AliasScope = new FlexCel.Core.ChangePassword(FlexCel.Core.PersonalInfo.ToHttpCall<FlexCel.Core.NotFound>());
            Result.KeepUsername = IncludeOutput;
            Result.SetLineLength(InstanceType, HttpForbidden, ParentControls, FloatProperty, TestContext);
            return Result;
        }

        /// <summary>
        /// Reads the header little-endian: byte 0, byte 1, a ushort at 2 and a ushort at 4. The
        /// ushort at 6 goes to ReadInternal with start offset 8. A buffer shorter than 8 bytes
        /// throws before any parsing starts.
        /// </summary>
        private CompatMixins(DateAuto PageCount, int LocalName, byte[] BlobName, FlexCel.Core.TextMap IsPointer): this(LocalName)
        {
            KeepUsername = BlobName[0];
            RpElement = BlobName[1];
            LastAccessed = FlexCel.Core.LittleEndian.GetUInt16(BlobName, 2);
            OutOfMemory = FlexCel.Core.LittleEndian.GetUInt16(BlobName, 4);

            bool IsThreadSafe;
            bool IsClass;
            AliasScope = CompileSass.ReadInternal(PageCount, -1, -1, BlobName, 8, FlexCel.Core.LittleEndian.GetUInt16(BlobName, 6), false, IsPointer, out IsThreadSafe, out IsClass);

        }

      /// <summary>
      /// Evaluates the tokens against AcceptWildcard at DesiredValue. It returns null when there
      /// are no tokens, the result wrapped in a one-element array for a scalar, and a raw or
      /// flattened object[] for a 2-D result. MobilePhone receives the number formats when
      /// NumberToTake is set, or when the result has more than one row and more than one column.
      /// Classification reports an empty matrix.
      /// </summary>
      public static object ValueTypes(FlexCel.Core.ChangePassword RunProjections, FlexCel.Core.ExcelFile AcceptWildcard, int DesiredValue, bool NumberToTake, ref string[] MobilePhone, bool Street2, ref bool MainMenu, bool Protection, out bool Classification, bool NumPages, string Inventory)
       {
          Classification = false;
          if (RunProjections.PostComments == 0)
             return null;

          DoubleOps CallDialog = new DoubleOps(AcceptWildcard, DesiredValue, 0, 0, 0, 0, 0, 0, true);

          // Protection selects between the two evaluation modes. The result is an object[,] when
          // the formula yields a range or array.
          object Result = TextEngine.AssertHasFile(Protection? SeatTypeName.Operator : SeatTypeName.Finally, RunProjections, CallDialog, false);

          object[,] Results = Result as object[,];

          if (NumberToTake ||  CompatMixins.GetColumnsTest(Results))
          {
             // A second evaluation with a null mode and the final flag true returns the referenced
             // cells (a TCellRef, a pair of them, or a ParserService), not their values, so
             // Rounding can read each cell's format.
             object NamesPointer = TextEngine.AssertHasFile(null, RunProjections, CallDialog, true);
             MobilePhone = CompatMixins.Rounding(AcceptWildcard, NamesPointer);
          }
          if (Results != null)
          {
             // A matrix with zero rows or zero columns sets Classification and returns the
             // placeholder from ToHttpCall, not an array.
             if (Results.GetLength(0) == 0 || Results.GetLength(1) == 0)
             {
                Classification = true;
                return PersonalInfo.ToHttpCall<object>();
             }
             if (NumPages)
                return Results;
             else
                return CompatMixins.GetTeamAdmins(AcceptWildcard, NumberToTake, ref MobilePhone, Street2, ref MainMenu, Results, Inventory);
          }

          return new object[1] {Result};
       }

       /// <summary>
       /// Flattens a 2-D value matrix into one entry per row or per column. When an entry spans
       /// several cells they are turned into text and joined with "\n". The incoming UserID picks
       /// rows as entries when there are several rows and several columns. It is overwritten with
       /// the choice made unless CatchToken is set.
       /// </summary>
       public static object[] GetTeamAdmins(FlexCel.Core.ExcelFile KeystoreName, bool BrushWidth, ref string[] WorkersHandler, bool CatchToken, ref bool UserID, object[,] CurrentVal, string RemoveDevices)
       {
          int IsDashStyle = 0;
          int OrderToken = 1;

          // With a single row, the entries must be its columns. With several columns and UserID
          // false, they are also columns. IsDashStyle 0 means entries are rows, 1 means entries
          // are columns.
          if (CurrentVal.GetLength(0) <= 1)
          {
             IsDashStyle = 1;
             OrderToken = 0;
          }
          else if (CurrentVal.GetLength(1) > 1 && !UserID)
           {
             IsDashStyle = 1;
             OrderToken = 0;
          }

          if (!CatchToken)
             UserID = IsDashStyle == 0;

          // Maximum is the number of cells per entry and Extent the number of entries. For 3 rows
          // by 2 columns taken as rows, Extent is 3 and Maximum is 2.
          int Maximum = CurrentVal.GetLength(OrderToken);
          int Extent = CurrentVal.GetLength(IsDashStyle);

          object[] GroupRenderer = new object[Extent];

          for (int Filters = 0; Filters < Extent; Filters++)
             for (int Lower = 0; Lower < Maximum; Lower++)
             {
                // Whatever the orientation, the matrix is indexed as [row, column].
                object SelectedText = (IsDashStyle == 0? CurrentVal[Filters, Lower] : CurrentVal[Lower, Filters]);

                if (Lower == 0)
                   GroupRenderer[Filters] = SelectedText;
                else
                {
                   // DoSuspendLayout is the row, IsFixed the column and MaxFirst the column count,
                   // so TryMoveToAnyOf always looks up the formats in row-major order.
                   int DoSuspendLayout = (IsDashStyle == 0? Filters: Lower);
                   int IsFixed = (IsDashStyle == 0? Lower: Filters);
                   int MaxFirst = (IsDashStyle == 0? Maximum : Extent);

                   // Each new cell is put in front of the text built so far. Cells a, b, c give
                   // "b\na" and then "c\nb\na", so the joined text lists the cells in reverse.
                   // Once the accumulated value is a string, TryMoveToAnyOf returns it unchanged.
                   GroupRenderer[Filters] = CompatMixins.TryMoveToAnyOf(KeystoreName, SelectedText, WorkersHandler, DoSuspendLayout, IsFixed, MaxFirst, RemoveDevices) + "\n" + CompatMixins.TryMoveToAnyOf(KeystoreName, GroupRenderer[Filters], WorkersHandler, DoSuspendLayout, 0, MaxFirst, RemoveDevices);
                }
             }

          // After joining, entries no longer match single cells. The format array is replaced by
          // one with a null slot per entry, so its length equals the returned array.
          if (BrushWidth)
             if (Maximum > 1)
             {
                WorkersHandler = new string[GroupRenderer.Length];
             }

          return GroupRenderer;
       }

       /// <summary>
       /// True only for a non-null matrix with more than one row and more than one column. A single
       /// row or a single column gives false.
       /// </summary>
       private static bool GetColumnsTest(object[,] Runner)
       {
          if (Runner == null)
             return false;

          bool IsOneRow = (Runner.GetLength(0) > 1);
          bool IsOneColumn = (Runner.GetLength(1) > 1);

          return (IsOneRow && IsOneColumn);
       }

       /// <summary>
       /// Returns strings unchanged. Any other value is formatted with the number format at
       /// row-major index IsPrimary*Extent+IsFixed; row 1, column 2 of a 3-column block gives index
       /// 5. A missing array or an index out of range uses an empty format. The color from the
       /// formatter is discarded.
       /// </summary>
       private static string TryMoveToAnyOf(FlexCel.Core.ExcelFile Verifier, object SelectedText, string[] DataTokens, int IsPrimary, int IsFixed, int Extent, string NewRangeStart)
       {
          string AsText = SelectedText as string;

          if (AsText != null)
             return AsText;

          int ObjFilterNames = (IsPrimary * Extent) + IsFixed;

          string FormatString = (DataTokens != null && ObjFilterNames < DataTokens.Length? DataTokens[ObjFilterNames]: string.Empty);

          TUIColor AsFont = TUIColor.Empty;

          return FlexCel.Core.LogWriter.RemoveHandlers(TFlxNumberFormat.NextLeaf(SelectedText, FormatString, ref AsFont, Verifier, false, NewRangeStart));
       }

       /// <summary>
       /// The record size is the 8-byte header plus the encoded token length plus the ImageLoader
       /// length of DefaultX, if present. GetIdAsync writes the header and tokens that this counts.
       /// </summary>
       internal override int InvokeCompiler()
        {
         int Len = (DefaultX == null)? 0: (int)DefaultX.ImageLoader;
         return 8 + CompileSass.ReadDigit(AliasScope, TypeSpecTable.SetOnly) + Len;
        }


        /// <summary>
        /// Same as InvokeCompiler but uses AddedItems from DefaultX and adds 4 more.
        /// </summary>
        internal override int WhenLoop()
        {
         int Len = (DefaultX == null)? 0: (int)DefaultX.AddedItems;
         return 8 + CompileSass.ReadDigit(AliasScope, TypeSpecTable.SetOnly) + Len + 4;
        }


        #region ExcelWrapper Methods

       /// <summary>
       /// Collects the visible format of every cell in the box spanned by two TCellRef corners.
       /// Each coordinate is put in order with Min/Max, so the corners may be given in either
       /// order. Spans of 2 in Current, 3 in Connection and 1 in Forwarders give 6 formats.
       /// Forwarders varies fastest, then Connection, then Current.
       /// </summary>
       private static string[] RemoveBuffer2(FlexCel.Core.ExcelFile MINUTES, FlexCel.Core.TCellRef[] NextCommandId)
       {
            int CounterSamples = Math.Min(NextCommandId[0].Connection, NextCommandId[1].Connection);
            int ChangeSignal = Math.Max(NextCommandId[0].Connection, NextCommandId[1].Connection);
            int Filters = Math.Min(NextCommandId[0].Forwarders, NextCommandId[1].Forwarders);
            int MainDiv = Math.Max(NextCommandId[0].Forwarders, NextCommandId[1].Forwarders);
            int EvalState = Math.Min(NextCommandId[0].Current, NextCommandId[1].Current);
            int ToFill = Math.Max(NextCommandId[0].Current, NextCommandId[1].Current);

            string[] FontList = new string[(ChangeSignal - CounterSamples + 1) * (MainDiv - Filters + 1) * (ToFill - EvalState + 1)];

            int Count = 0;

            for (int Row = EvalState; Row <= ToFill; Row++)
                for (int Col = CounterSamples; Col <= ChangeSignal; Col++)
                    for (int Lower = Filters; Lower <= MainDiv; Lower++) 
                    {
                        FontList[Count] = MINUTES.GetCellVisibleFormatDef (Row, Col, Lower).Format;
                        ++Count;
                    }		

            return FontList;
        }

        #endregion



        /// <summary>
        /// Writes the record in the layout the constructor reads: a length of token bytes plus 8,
        /// four header ushorts, then the encoded tokens, followed by whatever DefaultX writes. The
        /// checked casts throw OverflowException if a value or the length does not fit a ushort,
        /// rather than writing a truncated value.
        /// </summary>
        internal override void GetIdAsync(PlainStylizer PluralName, ProdTypeB ExtentCount, int DuplicateLayer)
        {
                int NumPath;
                byte[] WriteCode = AtomController.IsSatisfiedBy(ExtentCount.PtMaxPosition.VolumeInfo, AliasScope, TypeSpecTable.SetOnly, out NumPath);
                checked
                {
                    PluralName.InitAttributes((ushort)MaxDepth, (ushort)(WriteCode.Length + 8));
                }
                // KeepUsername and RpElement are packed as low and high byte of one ushort,
                // matching bytes 0 and 1 of the read side.
                PluralName.MakeUsingScope(checked((ushort)(KeepUsername + (RpElement <<8))));
                PluralName.MakeUsingScope(checked((ushort)LastAccessed));
                PluralName.MakeUsingScope(checked((ushort)OutOfMemory));
                // NumPath, reported by the encoder, goes in the fourth header slot that the
                // constructor reads at offset 6.
                PluralName.MakeUsingScope(checked((ushort)NumPath));
                PluralName.GetLastLine2(WriteCode, WriteCode.Length);

                if (DefaultX != null) DefaultX.GetBitmap(PluralName, ExtentCount, DuplicateLayer);
        }

        /// <summary>
        /// Copies the item for another context. The token holder is copied with DeleteTeam and the
        /// cache is not carried over. OutOfMemory is translated through text only when the source
        /// and target Initializers holders both exist and are different objects; otherwise the base
        /// copy's value stays.
        /// </summary>
        internal override FlexCel.Core.Shortie MouseUp(NLogHttpModule WrappedProxy, MvxImageCache CharacterClass)
        {
            CompatMixins Result = (CompatMixins)base.MouseUp(WrappedProxy, CharacterClass);

            if (AliasScope != null) Result.AliasScope = AliasScope.DeleteTeam();

            IsNotPartial NUnit = CharacterClass.BaseClass;
            IsNotPartial CertHash = CharacterClass.UnaryAddress;

            if (NUnit != CertHash && NUnit != null && CertHash != null)
            {
                string NirvanaCreds = NUnit.Initializers.FormatText(OutOfMemory);
                Result.OutOfMemory = CertHash.Initializers.SetJSMode(NirvanaCreds);
            }

            Result.NumSizes = null;
            
            return Result;
        }

        /// <summary>
        /// Drops the cache when either of its markers differs from -1. A cache with both markers at
        /// -1 is kept.
        /// </summary>
        public void DoDelete()
        {
            if (NumSizes != null)
                if (NumSizes.LoBounds != -1 || NumSizes.SymbolReader != -1)
                    NumSizes = null;
        }

        /// <summary>
        /// Ensures a cache exists before a token update. A new one is created the first time, after
        /// that the existing one is reset.
        /// </summary>
        private void DoAsPostAsync()
        {
            if (NumSizes == null)
                NumSizes = new TypedValue();
            else
                NumSizes.TestMinLocal();
        }

        /// <summary>
        /// Shifts the tokens for a change in Throttle. When both ResponseType and TrackingNumber
        /// are zero and a cache exists, FindOrderSeats may finish the job and skip the update.
        /// Otherwise the cache is reset and passed to ExitThread. A token error is raised again as
        /// ErrBadChartFormula carrying the token.
        /// </summary>
        private void GetChain(FlexCel.Core.TXlsCellRange Throttle, int IndentBlocks, int ScrollMode, int ResponseType, int TrackingNumber,MvxImageCache FontHeight)
        {
            try
            {
                if (NumSizes != null && ResponseType == 0 && TrackingNumber == 0)
                    if (NumSizes.FindOrderSeats(Throttle, FontHeight, IndentBlocks, ScrollMode)) return;

                DoAsPostAsync();

                CompileSass.ExitThread (AliasScope, Throttle, -1, -1, IndentBlocks, ScrollMode, ResponseType, TrackingNumber, FontHeight, false, NumSizes);
            }
            catch (ETokenException e)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, new object[] { e.Token });
            }
        }

        /// <summary>
        /// Like GetChain without the cache shortcut: the cache is always reset before AwaitAwait
        /// runs.
        /// </summary>
        private void Test2x2x2(FlexCel.Core.TXlsCellRange Int64N, int IsSorted, int IsListCreated, MvxImageCache QueryUrl)
        {
            try
            {
                DoAsPostAsync();

                CompileSass.AwaitAwait (AliasScope, Int64N, -1, -1, IsSorted, IsListCreated, QueryUrl, NumSizes);
            }
            catch (ETokenException e)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, new object[] { e.Token });
            }
        }


        /// <summary>
        /// These wrappers do nothing when there are no tokens. AliasScope must be non-null, since
        /// it is read before the check.
        /// </summary>
        internal void GetPackages(FlexCel.Core.TXlsCellRange SubName, int ConferenceName, int IsReusable, MvxImageCache HasNestedTypes)
        {
            if (AliasScope.PostComments > 0)
                GetChain(SubName,  ConferenceName,  IsReusable,  0 ,  0 ,  HasNestedTypes);
        }


        internal void BodyAsXml(FlexCel.Core.TXlsCellRange CorModule2, int TheProperty, int EffectiveName, MvxImageCache BestPhoto)
        {
            if (AliasScope.PostComments > 0)
                Test2x2x2(CorModule2, TheProperty, EffectiveName, BestPhoto);
        }
        internal void IsUnicode(string HasYield, string MaxRecursions)
        {
            if (AliasScope.PostComments > 0)
                AliasScope.SetData(HasYield, MaxRecursions);
        }
        internal void KillProcess(MvxImageCache ImagePathName)
        {
            if (AliasScope.PostComments > 0)
            {
                try
                {
                    CompileSass.OnAnyFailure(AliasScope, ImagePathName);
                }
                catch (ETokenException e)
                {
                    XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, new object[] { e.Token });
                }
            }
        }
        /// <summary>
        /// Uses a fixed range with a zero start and -1 ends. ConversationId and IsInReplace go in
        /// as ResponseType and TrackingNumber, so GetChain uses its cache shortcut only when both
        /// are zero.
        /// </summary>
        internal void TestUpdateMany(int ConversationId, int IsInReplace, MvxImageCache ExpandedIcon)
        {
            if (AliasScope.PostComments > 0)
                GetChain(new FlexCel.Core.TXlsCellRange (0, 0, -1, -1), 0, 0, ConversationId, IsInReplace, ExpandedIcon);
        }
        internal bool Rebuild()
        {
            try
            {
                return CompileSass.HasValidClaims(AliasScope, false);
            }
            catch (ETokenException e)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, new object[] { e.Token });
            }
            return false;
        }

        internal void IsEntryPoint(GcStats CancelCommand)
        {
            try
            {
                CompileSass.RoundUp (AliasScope, CancelCommand);
            }
            catch (ETokenException e)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, new object[] { e.Token });
            }
        }


        /// <summary>
        /// Turns the cell reference from the second evaluation into formats. A single cell gives
        /// one entry, a two-corner pair gives its whole box, and a ParserService gives the boxes of
        /// its areas concatenated. Any other object, or a ParserService with no formats, gives
        /// null.
        /// </summary>
        private static string[] Rounding(FlexCel.Core.ExcelFile ModifierToken, object FidOrder)
        {
            FlexCel.Core.TCellRef TimeStamps = FidOrder as FlexCel.Core.TCellRef;
            if (TimeStamps != null)
            {
                return new string[] { ModifierToken.GetCellVisibleFormatDef(TimeStamps.Current, TimeStamps.Connection, TimeStamps.Forwarders).Format };
            }

            FlexCel.Core.TCellRef[] SecondModule = FidOrder as FlexCel.Core.TCellRef[];
            if (SecondModule != null && SecondModule.Length == 2)
                return CompatMixins.RemoveBuffer2(ModifierToken, SecondModule);

            ParserService BaseConnection = FidOrder as ParserService;
            if (BaseConnection != null)
            {
                List<string> RenderState = new List<string>();
                // Areas are visited from the last index down to the first, so the formats of the
                // last area come first.
                for (int Filters = BaseConnection.OldNode - 1; Filters >= 0; Filters--)
                {
                    string[] QuickEdit = CompatMixins.RemoveBuffer2(ModifierToken, BaseConnection[Filters]);
                    if (QuickEdit != null && QuickEdit.Length > 0)
                        for (int Lower = 0; Lower < QuickEdit.Length; Lower++)
                            RenderState.Add(QuickEdit[Lower]);
                }

                if (RenderState.Count == 0)
                    return null;

                return RenderState.ToArray();
            }

            return null;
        }




       #region Excel event handlers

       /// <summary>
       /// Parses the formula text against the active sheet and replaces AliasScope with the parsed
       /// tokens. GetContentNode must run before CutToSecond takes the result.
       /// </summary>
       internal void GenerateTime(FlexCel.Core.ExcelFile HasResources, string RegexType)
        {
            FlexCel.Core.ScenarioBase Helper = new FlexCel.Core.ScenarioBase(HasResources, HasResources.ActiveSheet, true, RegexType, true, false, true, HasResources.SheetName, FlexCel.Core.TFmReturnType.Ref, true);
            Helper.GetContentNode();
            AliasScope = Helper.CutToSecond();
        }

        #endregion


        #region Excel drop-down code

        /// <summary>
        /// FormatJson with the list-oriented flags fixed (ResolvedLinkTo false, BigNumber true,
        /// MaxDocuments false), cast to object[].
        /// </summary>
        internal object[] KeyDown1(int HttpConflict, FlexCel.Core.ExcelFile Counter9, int DoIndent, ReplayNetwork Manufacture, bool NullTwo, out string[] SourceContext, bool MessageCounter)
        {
            bool KeyIndex = true;
            bool Base;

            return (object[])FormatJson(HttpConflict, Counter9, DoIndent, Manufacture, NullTwo, out SourceContext, false, ref KeyIndex, MessageCounter, out Base, false);
        }

        /// <summary>
        /// Uses the same kind codes as RpElement. For 1 it returns the stored text from the
        /// ByteEnum as a one-element array. For 2 it evaluates the tokens through ValueTypes. Any
        /// other code, or a 1 without a ByteEnum, returns null.
        /// </summary>
        internal object FormatJson(int LocationImage, FlexCel.Core.ExcelFile ViewDispatcher, int EmptyContent, ReplayNetwork IsByReference, bool IsBase, out string[] IsInternal, bool ResolvedLinkTo, ref bool BigNumber, bool ReflectionName, out bool WriteCount2, bool MaxDocuments)
        {
            WriteCount2 = false;
            IsInternal = null;
            switch (LocationImage)
            {
                
                case 1: ByteEnum ToDateString; if (IsByReference.RunAsync<ByteEnum>(out ToDateString)) return new object[1] {ToDateString.LBracketToken}; break;

                case 2: return CompatMixins.ValueTypes(AliasScope, ViewDispatcher, EmptyContent, IsBase, ref IsInternal, ResolvedLinkTo, ref BigNumber, ReflectionName, out WriteCount2, MaxDocuments, "");
            }

            return null;
        }

        /// <summary>
        /// Builds a string matrix of formats shaped like the value: 2-D stays 2-D, a list becomes
        /// one column, and a scalar becomes 1×1. Positions without a format stay null.
        /// </summary>
        public static string[,] CenterViewOn(bool SmartInterior, object ConnectTimeout, string[] HoistedThis)
        {
            object[,] ValueMatrix = ConnectTimeout as object[,];
            if (ValueMatrix != null)
            {
                int FormatIndex = -1;
                string[,] MatrixResult = new string[ValueMatrix.GetLength(0), ValueMatrix.GetLength(1)];
                for (int Row = 0; Row < ValueMatrix.GetLength(0); Row++)
                    for (int Col = 0; Col < ValueMatrix.GetLength(1); Col++)
                    {
                        // SmartInterior reads the formats column by column, otherwise the counter
                        // runs row by row. For 2 rows by 3 columns, cell (1,0) takes index 1 in
                        // the first case and index 3 in the second.
                        if (SmartInterior)
                            FormatIndex = Col * ValueMatrix.GetLength(0) + Row;
                        else
                            FormatIndex++;

                        if (HoistedThis != null && FormatIndex < HoistedThis.Length)
                            MatrixResult[Row, Col] = HoistedThis[FormatIndex];
                    }
                return MatrixResult;
            }

            object[] ValueList = ConnectTimeout as object[];
            if (ValueList != null)
            {
                string[,] ListResult = new string[ValueList.Length, 1];
                for (int Row = 0; Row < ValueList.Length; Row++)
                    if (HoistedThis != null && Row < HoistedThis.Length)
                        ListResult[Row, 0] = HoistedThis[Row];
                return ListResult;
            }

            string[,] SingleResult = new string[1, 1];
            if (HoistedThis != null && HoistedThis.Length > 0)
                SingleResult[0, 0] = HoistedThis[0];
            return SingleResult;
        }

        /// <summary>
        /// Normalizes a value into a 2-D array. Null stays null, a list becomes one column, and a
        /// scalar becomes 1×1.
        /// </summary>
        public static object[,] SchedulePurge(bool RBracketToken, object DialogName)
        {
            if (DialogName == null)
                return null;

            object[,] ValueMatrix = DialogName as object[,];
            if (ValueMatrix != null)
            {
                // && binds tighter than ||, so the matrix is kept when it has a single column, or
                // when RBracketToken is set and it has more than one row. A 1×3 matrix is
                // therefore always transposed to 3×1.
                if (RBracketToken && ValueMatrix.GetLength(0) != 1 || ValueMatrix.GetLength(1) == 1)
                    return ValueMatrix;

                object[,] Transposed = new object[ValueMatrix.GetLength(1), ValueMatrix.GetLength(0)];
                for (int Row = 0; Row < ValueMatrix.GetLength(0); Row++)
                    for (int Col = 0; Col < ValueMatrix.GetLength(1); Col++)
                        Transposed[Col, Row] = ValueMatrix[Row, Col];
                return Transposed;
            }

            object[] ValueList = DialogName as object[];
            if (ValueList != null)
            {
                object[,] ListResult = new object[ValueList.Length, 1];
                for (int Row = 0; Row < ValueList.Length; Row++)
                    ListResult[Row, 0] = ValueList[Row];
                return ListResult;
            }

            return new object[,] { { DialogName } };
        }


       #endregion


       #region Excel formula code

       /// <summary>
       /// Returns the text form of the item: the stored text for kind 1 (null if DefaultX holds no
       /// ByteEnum), the formula text from ToolBoxWidget.Ordering for kind 2, and null for kind 0.
       /// </summary>
       internal string HandleSee(MasterWithList CompletionText, FlexCel.Core.ProductsModule BackingField)
        {
            switch (RpElement)
            {
                
                case 1: ByteEnum ToDateString; if (DefaultX != null && DefaultX.RunAsync<ByteEnum>(out ToDateString)) return ToDateString.LBracketToken; break;

                case 2: return ToolBoxWidget.Ordering(AliasScope, 0, 0, CompletionText, BackingField);
            }

            return null;
        }

	  /// <summary>
	  /// Sets the item from source text. Text that starts with the text of the fmEQ token is parsed
	  /// as a formula. Other non-null text is stored as a ByteEnum in DefaultX. Null only sets the
	  /// kind to 0, leaving AliasScope and DefaultX as they are.
	  /// </summary>
	  internal void SetLineLength(FlexCel.Core.ExcelFile TopLeftPoint, string SecondOne, NLogHttpModule AverageRating, int CommandLine, bool IsCancel)
        {
            // Removes any earlier ByteEnum first so at most one text value remains. Walking
            // backward keeps the indices not yet visited valid while entries are deleted.
            if (DefaultX != null)
                for (int Filters = DefaultX.Changing-1; Filters >=0 ; Filters--)
                    if (DefaultX[Filters] is ByteEnum) DefaultX.GetScriptState(Filters);

            if (SecondOne == null)
                RpElement = 0;
            else if (SecondOne.StartsWith(ClassB.ReadVariables(TFormulaToken.fmEQ), StringComparison.Ordinal))
            {
                RpElement = 2;
                GenerateTime(TopLeftPoint, SecondOne);
            }
            else
            {
                RpElement = 1;

                // Creates DefaultX on first use. EvalState casts AverageRating to CurvesDialog, so
                // another NLogHttpModule type would throw InvalidCastException.
                if (DefaultX == null) GetObjectIndex(new EvalState(AverageRating));
                DefaultX.TestMapByte(ByteEnum.CheckNumeric (SecondOne));
            }

            OutOfMemory = CommandLine;

            // Only bit 0 changes: it is cleared when IsCancel is true and set otherwise. A value
            // of 6 with IsCancel false becomes 7.
            if (IsCancel)
                LastAccessed &= ~1;
            else
                LastAccessed |= 1;
        }

        #endregion
    }

    /// <summary>
    /// Empty base type used as a handle. EvalState expects the instance to be a CurvesDialog.
    /// </summary>
    internal class NLogHttpModule
    {
    	
    }
    /// <summary>
    /// Pairs a LayoutRenderer and a FileChunk. Each method passes straight through to the
    /// LayoutRenderer, except GetJsonPath, which works on the FileChunk.
    /// </summary>
    internal class CurvesDialog : NLogHttpModule
    {
       internal readonly LayoutRenderer CancelMessages;
       internal readonly FileChunk PreviousTasks;

       internal CurvesDialog(LayoutRenderer CanvasSize, FileChunk MaximumValue)
       {
          CancelMessages = CanvasSize;
          PreviousTasks = MaximumValue;
       }

       internal void EmitEmbedded()
       {
          CancelMessages.RelocateSymURL();
       }


       internal void DoAsserts(int PropInt, int NeedLocation, MvxImageCache IsDefType)
       {
          CancelMessages.AsJson(PropInt, NeedLocation, IsDefType);
       }

       internal void RemoveItem(FlexCel.Core.TXlsCellRange BaseDeleteTask, int CommitCalled, int SpaPackage1, MvxImageCache ListItemValue)
       {
          CancelMessages.FindTypeMember(BaseDeleteTask, CommitCalled, SpaPackage1, ListItemValue);
       }

       internal void ReadResources(FlexCel.Core.TXlsCellRange RegisterValue, int ShowLines, int HandlerName, MvxImageCache Evening)
       {
          CancelMessages.GetHttpHandler(RegisterValue, ShowLines, HandlerName, Evening);
       }

       internal void ReadFileLines(string Orientation, string Resident)
       {
          CancelMessages.AddWidget(Orientation, Resident);
       }

       internal void FromDirectory(MvxImageCache BlockStack)
       {
          CancelMessages.VerifyAccess(BlockStack);
       }

       internal bool PopToken()
       {
          return CancelMessages.SegmentEquals();
       }

       internal void Activated(GcStats TypeParsers)
       {
          CancelMessages.RunAnimateHide(TypeParsers);
       }

       internal void GetJsonPath()
       {
          PreviousTasks.GetAccessors();
       }
   }

    /// <summary>
    /// Ordered list of BarEvent objects that EvalState fills and empties as they are added or
    /// removed. GetAccessors merges the entries.
    /// </summary>
    internal class FileChunk
   {
        protected readonly List<BarEvent> IntKey;
        internal FileChunk()
        {
            IntKey = new List<BarEvent>();
        }

        internal void Append(BarEvent SpaWaxing)
        {
            IntKey.Add(SpaWaxing);
        }

        /// <summary>
        /// List.Remove drops the first equal entry and does nothing if there is none.
        /// </summary>
        internal void GetXsdType(BarEvent ImageName)
        {
            IntKey.Remove(ImageName);
        }

        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException from the list. Entries
        /// can only be replaced here, not added.
        /// </summary>
        protected void ValidateNull(BarEvent AsBsonDateTime, int WhiteSpaceText)
        {
            IntKey[WhiteSpaceText] = AsBsonDateTime;
        }

        internal BarEvent this[int IsProbingOnly]
        {
            set { ValidateNull(value, IsProbingOnly); }
            get { return IntKey[IsProbingOnly]; }
        }
        internal int Deletions
        {
            get { return IntKey.Count; }
        }
      public void GetAccessors()
     {
        // Works on a snapshot and goes backward. RemoveAt(Filters) only shifts positions above
        // Filters, which were already visited, so snapshot and list indices match for every
        // remaining step.
        BarEvent[] all = IntKey.ToArray();
        for(int Filters = all.Length - 1; Filters >= 0; Filters--)
           {
              int OnlyAllowedBySettings = all[Filters].ResetVisited();
              // Only items whose target index is in range and not their own are merged into that
              // item and removed; the others stay.
              if (OnlyAllowedBySettings >= 0 && OnlyAllowedBySettings < all.Length && OnlyAllowedBySettings != Filters)
              {
                 all[OnlyAllowedBySettings].LogWithEventID(all[Filters]);
                 IntKey.RemoveAt(Filters);
              }
           }
     }
    }
    /// <summary>
    /// A ReplayNetwork that owns one CurvesDialog. As CompatMixins and BarEvent objects are added
    /// or removed, it passes them to that dialog's LayoutRenderer or FileChunk.
    /// </summary>
    internal class EvalState : ReplayNetwork
    {
        private readonly CurvesDialog Closes;
        internal EvalState()
        {
           Closes = new CurvesDialog(new LayoutRenderer(), new FileChunk());	
        }

        internal EvalState(NLogHttpModule NumberReturned)
        {
           Closes = (CurvesDialog)NumberReturned;
        }

        /// <summary>
        /// The new EvalState shares the given CurvesDialog and does not create its own. The cast
        /// throws if TimeMillis is not one.
        /// </summary>
        internal override ReplayNetwork Test247(NLogHttpModule TimeMillis)
        {
           return new EvalState((NLogHttpModule)(CurvesDialog)TimeMillis);
        }

        internal CurvesDialog X86Module()
        {
           return Closes;
        }

        /// <summary>
        /// After the base handling, a CompatMixins is passed to the LayoutRenderer and a BarEvent
        /// is appended to the FileChunk. Other objects get only the base handling.
        /// </summary>
        internal override void DeleteBranch(FlexCel.Core.Shortie ToolToolBar, int AllRules)
        {
            base.DeleteBranch(ToolToolBar, AllRules);
            CompatMixins RadiusMax = ToolToolBar as CompatMixins;

            if (RadiusMax != null)
                Closes.CancelMessages.RemoveRight (RadiusMax);
            else
            {
                BarEvent SpaWaxing = ToolToolBar as BarEvent;
                if (SpaWaxing != null)
                    Closes.PreviousTasks.Append (SpaWaxing);
            }
        }

        /// <summary>
        /// Reverses DeleteBranch. For a CompatMixins the method returns right after PerformDown, so
        /// its IsEverAssigned children are not visited here. Other CompileHogan objects have each
        /// child removed in turn, with its index.
        /// </summary>
        internal override void GetRedirect(FlexCel.Core.Shortie Iterations, int VisualLineMode)
        {
            base.GetRedirect(Iterations, VisualLineMode);
            CompatMixins RadiusMax = Iterations as CompatMixins;

            if (RadiusMax != null)
            {
                Closes.CancelMessages.PerformDown (RadiusMax);
                return;
            }
            else
            {
                BarEvent SpaWaxing = Iterations as BarEvent;
                if (SpaWaxing != null)
                    Closes.PreviousTasks.GetXsdType (SpaWaxing);
            }

            CompileHogan Last = Iterations as CompileHogan;
            if (Last != null && Last.IsEverAssigned != null)
                for (int Filters = 0; Filters < Last.IsEverAssigned.Changing; Filters++)
                   Last.IsEverAssigned.GetRedirect(Last.IsEverAssigned[Filters], Filters);
        }
       internal void SortArray()
       {
          Closes.EmitEmbedded();
       }

       internal void CombinedAsset(int FirstSegment, int BooleanValue, MvxImageCache FindCoffeeShop)
       {
          Closes.DoAsserts(FirstSegment, BooleanValue, FindCoffeeShop);
       }

       internal void UnbindRoot(FlexCel.Core.TXlsCellRange Durable, int ExtraElements, int StrokeShape, MvxImageCache Decimal1)
       {
          Closes.RemoveItem(Durable, ExtraElements, StrokeShape, Decimal1);
       }

       internal void TestMapInt64(FlexCel.Core.TXlsCellRange IsAutoClass, int DifferentProp, int Issuer, MvxImageCache SerializedType)
       {
          Closes.ReadResources(IsAutoClass, DifferentProp, Issuer, SerializedType);
       }

       internal void ForwardChar3(string RangeValidator, string NewRangeStop)
       {
          Closes.ReadFileLines(RangeValidator, NewRangeStop);
       }

       internal void FindSetting(MvxImageCache Column1)
       {
          Closes.FromDirectory(Column1);
       }

       internal bool IsListType()
       {
          return Closes.PopToken();
       }

       internal void GetSentences4(GcStats DefaultLocator)
       {
          Closes.Activated(DefaultLocator);
       }

       /// <summary>
       /// A CompileHogan is copied through its own MouseUp with this EvalState's CurvesDialog,
       /// which is how CompatMixins.MouseUp receives its module. Other objects are copied with
       /// Shortie.GetOperator.
       /// </summary>
       protected override FlexCel.Core.Shortie DoSecondPhase(FlexCel.Core.Shortie MenuIcon, MvxImageCache ResizeWithGrip)
       {
         CompileHogan Last = MenuIcon as CompileHogan;
         if (Last != null)
            return Last.MouseUp (Closes, ResizeWithGrip);
         else
            return FlexCel.Core.Shortie.GetOperator(MenuIcon, ResizeWithGrip);
       }
    }






    /// <summary>
    /// An AccountStrings record that reads values at fixed positions and tracks its entry in an
    /// IsNotPartial holder through ScrollMode.
    /// </summary>
    internal class FormPrompt: AccountStrings
    {
        internal IsNotPartial ScrollMode;
        internal FormPrompt(int Devices, byte[] MinimumValue, OptionValue FinallyToken): base(Devices, MinimumValue, FinallyToken)
        {
        }

        internal int Coolness
        {
            get { return RenderZoomIn(6); }
        }
        internal int AsNullableGuid
        {
            set { VerifyFormat(8, value); }
            get { return RenderZoomIn(8); }
        }

        /// <summary>
        /// The copy is bound to the target holder from ImExplicit, or keeps the current one when
        /// that is null. RemoveJob must run before ScrollMode is replaced, since it reads from the
        /// old holder.
        /// </summary>
        internal override FlexCel.Core.Shortie MouseUp(NLogHttpModule AsGuid, MvxImageCache ImExplicit)
        {
            FormPrompt Test2x2 = (FormPrompt)base.MouseUp(AsGuid, ImExplicit);

            IsNotPartial NewPointer = ImExplicit.UnaryAddress;
            if (NewPointer== null) NewPointer = ScrollMode;

            Test2x2.RemoveJob(ScrollMode, NewPointer, ImExplicit);
            Test2x2.ScrollMode = NewPointer;

            return Test2x2;
        }

        /// <summary>
        /// Maps the stored value to an index in the old ExplicitThis list: 4 becomes 0, values
        /// above 4 drop by one, and anything out of range becomes 0. A value of 6 gives index 5,
        /// and 3 stays 3. That entry is copied with Nodes cleared and added to the new list. The
        /// new position is written back both to the copy and to the Setters of the old entry.
        /// </summary>
        void RemoveJob(IsNotPartial RegistrantName, IsNotPartial LastExpr, MvxImageCache OutputCache)
        {
            int Test2x2x2 = AsNullableGuid;
            if (Test2x2x2 == 4) Test2x2x2 = 0;
            if (Test2x2x2 > 4) Test2x2x2--;
            if (Test2x2x2 < 0 || Test2x2x2 >= RegistrantName.ExplicitThis.Changing) Test2x2x2 = 0;

            CommandBuilder Alignment2 = (CommandBuilder)FlexCel.Core.Shortie.GetOperator(RegistrantName.ExplicitThis[Test2x2x2], OutputCache);
            Alignment2.Nodes = false;

            AsNullableGuid = LastExpr.ExplicitThis.SumAggregate(Alignment2);

            RegistrantName.ExplicitThis[Test2x2x2].Setters = AsNullableGuid;

        }
    }
    /// <summary>
    /// Exposes four long values at positions 0, 4, 8 and 12 and two int values at positions 10 and
    /// 14 of the record data.
    /// </summary>
    internal class JaggedArray : AccountStrings
    {
        internal JaggedArray(int SelectLambda, byte[] OffLabel, OptionValue TestMember): base(SelectLambda, OffLabel, TestMember)
        {
        }

        internal long MySyntaxErrors
        {
            set { ResetDbType(0, value); }
            get { return SetTextLength(0); }
        }

        internal long RankCode
        {
            set { ResetDbType(4, value); }
            get { return SetTextLength(4); }
        }

        internal long WriteCount2
        {
            set { ResetDbType(8, value); }
            get { return SetTextLength(8); }
        }

        internal long IsLarge
        {
            set { ResetDbType(12, value); }
            get { return SetTextLength(12); }
        }

        internal int BehaviorType
        {
            get { return RenderZoomIn(10); }
        }

        internal int UseRegexText
        {
            get { return RenderZoomIn(14); }
        }

    }
   /// <summary>
   /// A record holding a count followed by pairs of values that BeginExists reads as TRTFRun
   /// entries.
   /// </summary>
   internal class FakeUser : AccountStrings
   {
      internal FakeUser(int IsXrds, byte[] Object2, OptionValue DataWorkQ): base(IsXrds, Object2, DataWorkQ)
      {
      }

      /// <summary>
      /// Reads the count at position 0 and returns null when it is zero or less. Each run takes two
      /// values, FirstChar then FontIndex, 2 positions apart. A count of 2 reads positions 2, 4, 6
      /// and 8.
      /// </summary>
      internal TRTFRun[] BeginExists()
      {
         int Count = RenderZoomIn(0);
         if (Count <= 0) return null;

         TRTFRun[] Result = new TRTFRun[Count];
         int Pos = 2;
         for (int Filters=0; Filters<Result.Length; Filters++)
         {
            Result[Filters].FirstChar = RenderZoomIn (Pos);
            Pos += 2;
            Result[Filters].FontIndex = RenderZoomIn(Pos);
            Pos += 2;
         }
         return Result;
      }

      /// <summary>
      /// After the base copy, CopyFile receives the source and target holders from Briefcase, the
      /// values 2 and 4, the ConsumerId of this object and, by reference, the ConsumerId of the
      /// copy.
      /// </summary>
      internal override FlexCel.Core.Shortie MouseUp(NLogHttpModule OpenIdChannel, MvxImageCache Briefcase)
      {
         FakeUser Result = (FakeUser)base.MouseUp (OpenIdChannel, Briefcase);

         IsNotPartial V750 = Briefcase.BaseClass;
         IsNotPartial V760 = Briefcase.UnaryAddress;

         CompileHogan.CopyFile (2, 4, V750, V760, ConsumerId, ref Result.ConsumerId);


         return Result;
      }
   }
}
