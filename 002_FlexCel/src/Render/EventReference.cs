using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

#if (WPF)
using PixelFormat = FlexCel.Render.GraphicsUtils.PixelFormat;
using Bitmap = FlexCel.Render.GraphicsUtils.Bitmap;

#endif

namespace FlexCel.Render
{
    internal class EventReference: EqualValidator
    {

        internal const double AssigmentsId = 72.0;
        internal const double TagExpr = 0.72;
        internal const double VarsVar = 1.44;
        const double TotalSend = 0.18;

        protected ExcelFile NonceLock;
        protected bool HtmlFeedCodec;
        protected double Explicit;
        protected double Employees;
        protected double LoginButton;
        protected THidePrintObjects ReadEvent;
        protected GuidGenerator InnerContext;
        protected double EmptyTypeArray;
        protected TUIRectangle Oauth2Version;
        protected bool DwResetPeriod;
        protected EofReached IsDismissed;
        bool[] Chunks;
        protected SspiHandle Latch;
        protected TUIColor LogsEnv;
        int Compgenx;
        int MaxKey;
        int[] OriginalValue;
        AssignHash[] NoopEnvelope;
        MyWrapper[] CurrentFrame;
        protected TXlsMargins AttributeName;
        bool TableLocks;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public EventReference()
        {
            EmptyTypeArray = 1;
            Latch = new SspiHandle();
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="NewNonceLock">ExcelFile with the drawing.</param>
        /// <param name="NewReadEvent">What to avoid printing.</param>
        public EventReference(ExcelFile NewNonceLock, THidePrintObjects NewReadEvent): this()
        {
            UploadScript = NewNonceLock;
            ImageFormats = NewReadEvent;
        }

        /// <summary>
        /// The currently drawing ExcelFile.
        /// </summary>
        public ExcelFile UploadScript
        {
            get { return NonceLock; }
            set { NonceLock = value; }
        }

        /// <summary>
        /// Number of rows to print
        /// </summary>
        public int StartCalled
        {
            get
            {
                return GetScanner();
            }
        }

        /// <summary>
        /// Number of columns to print.
        /// </summary>
        public int TagSets
        {
            get
            {
                return GetLocalCount();
            }
        }

        public void DoLoadList(GuidGenerator ConceptId)
        {
            InnerContext = ConceptId;
        }

        /// <summary>
        /// What objects should be printed
        /// </summary>
        public THidePrintObjects ImageFormats
        {
            get { return ReadEvent; }
            set { ReadEvent = value; }
        }

        /// <summary>
        /// If true style and colors will not be applied when drawing, so you can easily see data in black and white.
        /// </summary>
        public bool BearerToken
        {
            get { return TableLocks; }
            set { TableLocks = value; }
        }

        static protected void GetResultsAs(JobDataMap ReceivedEvents, SqliteDialect IsUserDefined)
        {
            ReceivedEvents.ScrollToHome();

            while (!ReceivedEvents.SetRowCells())
            {
                InputBehavior sr = ReceivedEvents.TestReconnect();

                if (InputBehavior.GetImageSource(sr.Constraints) != Tracks.TheSecondChain && !((object)sr is StringExpr))
                {
                    SocketProxy z = (object)sr as SocketProxy;
                    if (z != null && !z.InvokeDispose())
                    {
                        if (z.AsyncStepInto(0) != 0 || z.FindError(0) != FlxConsts.Max_Rows)
                        {
                            IsUserDefined.GenericRead = z.AsyncStepInto(0) + 1;
                            IsUserDefined.UserEventType = z.FindError(0) + 1;
                        }
                        else if (z.DrawChannel(0) != 0 || z.ItemQuestion1(0) != FlxConsts.Max_Columns)
                        {
                            IsUserDefined.CSharpLegacy = z.DrawChannel(0) + 1;
                            IsUserDefined.Prepared = z.ItemQuestion1(0) + 1;
                        }
                    }
                    else return;
                }
            }
        }

        private SqliteDialect EmitLoad(TXlsCellRange Expiry)
        {
            if (NonceLock == null) return new SqliteDialect(2, 1, 2, 1);
            bool OldIgnore = NonceLock.IgnoreFormulaText;
            try
            {
                UploadScript.IgnoreFormulaText = true;
                TXlsNamedRange nr = NonceLock.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, NonceLock.ActiveSheet);
                if (nr == null) return new SqliteDialect(2, 1, 2, 1);

                JobDataMap oref = nr.ReturnNode(UploadScript, 1);
                SqliteDialect Result = new SqliteDialect(2, 1, 2, 1);
                GetResultsAs(oref, Result);
                if (Result.GenericRead < Expiry.Top) Result.GenericRead = Expiry.Top;
                if (Result.UserEventType > Expiry.Bottom) Result.UserEventType = Expiry.Bottom;
                if (Result.CSharpLegacy < Expiry.Left) Result.CSharpLegacy = Expiry.Left;
                if (Result.Prepared > Expiry.Right) Result.Prepared = Expiry.Right;

                return Result;
            }
            finally
            {
                NonceLock.IgnoreFormulaText = OldIgnore;
            }
        }

        private TUIColor MakeSnippet(TExcelColor ReleaseNotes)
        {
            return ReleaseNotes.ToColor(UploadScript, Colors.Black);
        }

        private TFlxFormat CreateBlendOp(int XOffset, int DummyProp, bool IsMetaData)
        {
            return Latch.GetAssociation(NonceLock, XOffset, DummyProp, IsMetaData);
        }

        private TFlxFormat SetEnv (int LargeImage, int LayoutNames)
        {
 	        return CreateBlendOp(LargeImage, LayoutNames, false);
        }

        private bool WriteLine (int IsDestructor, int OpenImpl)
        {
 	        object cvalue = CreateFunc(IsDestructor, OpenImpl);
            switch (TExcelTypes.ObjectToCellType(cvalue))
            {
                case TCellType.Bool:
                case TCellType.Number:
                case TCellType.Blank:
                case TCellType.Error:
                case TCellType.Date:
                    return false;

                case TCellType.String:
                case TCellType.Unknown:
                    return true;

                case TCellType.Formula:
                    TFormula f = cvalue as TFormula;
                    if (f != null)
                    {
                        if (HtmlFeedCodec) return false;
                        return TExcelTypes.ObjectToCellType(f.Result) == TCellType.String;
                    }
                    break;
            }

            return false;
        }

        private bool PathIsRoot(int DateEntered, int Between)
        {
            if (LoginButton < 0.9) return false;
            
            TFlxFormat fmt = SetEnv(DateEntered, Between);
            if (fmt.HAlignment == THFlxAlignment.right || fmt.WillWrap || fmt.Rotation == 255) return false;

            if (!WriteLine(DateEntered, Between)) return false;

            if (PopPosition(DateEntered, Between)) return false;
            if (PopPosition(DateEntered, Between + 1)) return false;

            return true;
        }

        private bool GetChunk(int LParToken, int HttpNotFound)
        {
            if (LoginButton < 0.9) return false;

            TFlxFormat fmt = SetEnv(LParToken, HttpNotFound);
            if (fmt.HAlignment == THFlxAlignment.left || fmt.WillWrap || fmt.Rotation == 255) return false;

            if (!WriteLine(LParToken, HttpNotFound)) return false;

            if (PopPosition(LParToken, HttpNotFound)) return false;
            if (PopPosition(LParToken, HttpNotFound - 1)) return false;

            return true;
        }

        private void CompareTypeIs()
        {
            Chunks = new bool[NonceLock.FormatCount];

            for (int i = Chunks.Length - 1; i >= 0; i--)
            {
 		        TFlxFormat f = NonceLock.GetFormat(i);
                Chunks[i] = f.FillPattern.Pattern != TFlxPatternStyle.None ||
                    f.Borders.Top.Style != TFlxBorderStyle.None ||
                    f.Borders.Left.Style != TFlxBorderStyle.None ||
                    f.Borders.Right.Style != TFlxBorderStyle.None ||
                    f.Borders.Bottom.Style != TFlxBorderStyle.None ||
                    (f.Borders.DiagonalStyle != TFlxDiagonalBorder.None);
            }
        }

        private bool ArrayDecimal(int IsJson)
        {
            if (IsJson < 0 || IsJson >= Chunks.Length) return false;
            return Chunks[IsJson];
        }

        private void GetMean(ref int ExternToken, ref int AXFormats)
        {
            TCellMergedState ms = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange r = NonceLock.CellMergedNext(ref ms);
                if (r == null) break;

                if (AXFormats < r.Right) AXFormats = r.Right;
                if (ExternToken < r.Bottom) ExternToken = r.Bottom;

            }
        }

        private int EndingDailyAt()
        {
            int Result = 0;
            for (int i=NonceLock.RowCount; i >= 1; i--)
            {
                if (NonceLock.GetRowHeight(i, true) != 0)
                {
                    for (int j=NonceLock.ColCountInRow(i); j >= 1; j--)
                    {
                        int FormatIndex = -1;
                        Object cvalue = NonceLock.GetCellValueIndexed(i, j, ref FormatIndex);

                        if (cvalue != null || ArrayDecimal(FormatIndex))
                        {
                            int cColIndex = NonceLock.ColFromIndex(i, j);
                            if (!NonceLock.GetColHidden(cColIndex)&& cColIndex > Result)
                            {
                                Result = cColIndex;
                                break;
                            }
                        }
                    }
                }

            }
            return Result;
        }

        static private void RotateImage(List<TClientAnchor> SmtpPassword, TShapeProperties Configurates)
        {
            if (Configurates.Anchor != null) 
            {
                SmtpPassword.Add(Configurates.Anchor);
                return;
            }

            for (int i = 1; i <= Configurates.ChildrenCount; i++)
            {
                RotateImage(SmtpPassword, Configurates.Children(i));
            }
        }

        private int GetLocalCount()
        {
            if (NonceLock.SheetType == TSheetType.Chart) return 1;
            InnerContext.FindToken();
            try
            {
                GetTaskID(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);
                int TagCacheEntries = Command4();

                TUIRectangle Pi = InnerContext.Navigate;
                CompareTypeIs();
                int MaxCol = EndingDailyAt();
                int MaxRow = FlxConsts.Max_Rows;
                GetMean(ref MaxRow, ref MaxCol);

                ValidateObject(new TXlsCellRange(1, 1, NonceLock.RowCount, MaxCol + 1), 0);

                if (MaxCol > 0)
                {
                    double Left = 0;
                    for (int i = 1; i < MaxCol; i++)
                    {
                        Left += ChangeTheme(i);
                    }

                    double Right = Left + ChangeTheme(MaxCol);

                    double Top = 0, Bottom = 0;

                    int RowCount = NonceLock.RowCount;
                    if (RowCount > 0)
                    {
                        for (int i = 1; i < RowCount; i++)
                        {
                            Top += NonceLock.GetRowHeight(i, true) / Employees;
                        }

                        Bottom = Top + NonceLock.GetRowHeight(RowCount, true) / Employees;
                        ModuleLoader MultipleRowKeys = new ModuleLoader();

                        bool Accepted = false;
                        for (int R = 1; R <= RowCount; R++)
                        {
                            if (NonceLock.IsEmptyRow(R) || NonceLock.GetRowHeight(R, true) == 0)
                            {
                                Top = Bottom;
                                if (R < RowCount) Bottom += NonceLock.GetRowHeight(R + 1, true) / Employees;
                                continue;
                            }

                            do
                            {
                                TUIRectangle r = TUIRectangle.FromLTRB(Left, Top, Right, Bottom);

                                double OldEtol = EmptyTypeArray;
                                try
                                {
                                    EmptyTypeArray = 1;
                                    RespondNull(MaxCol, R, MaxCol, R, r, Pi, MultipleRowKeys, false, false, StringOperator.TableNonce);
                                }
                                finally
                                {
                                    EmptyTypeArray = OldEtol;
                                }

                                Accepted = true;
                                if (MaxCol < TagCacheEntries && MultipleRowKeys.ContainsKey(ClassB.TryGetIndex(R, MaxCol)))
                                {
                                    Left = Right;
                                    double Width = 0;
                                    for (; Width == 0 && (MaxCol < TagCacheEntries && MultipleRowKeys.ContainsKey(ClassB.TryGetIndex(R, MaxCol))); MaxCol++, Width = ChangeTheme(MaxCol))
                                    {
                                    }

                                    Right += Width;
                                    Accepted = false;
                                }
                            } while (!Accepted);

                            Top = Bottom;

                            if (R < RowCount)
                            {
                                Bottom += NonceLock.GetRowHeight(R + 1, true) / Employees;
                            }
                        }
                    }
                }

                int ObjectCount = NonceLock.ObjectCount;
                for (int i = 1; i <= ObjectCount; i++)
                {
                    TShapeProperties shp = NonceLock.GetObjectProperties(i, false);
                    if (shp.Print && shp.Visible && shp.ObjectType != TObjectType.Comment)
                    {
                        List<TClientAnchor> ClientAnchors = new List<TClientAnchor>();
                        RotateImage(ClientAnchors, shp);
                        foreach (TClientAnchor a in ClientAnchors)
                        {
                            if (a != null && a.Col2 > MaxCol) MaxCol = a.Col2;
                        }
                    }
                }

                return MaxCol;
            }
            finally
            {
                InnerContext.DispatchTo();
            }
        }

        private int Command4()
        {
            int TagCacheEntries = FlxConsts.Max_Columns + 1;
            for (; TagCacheEntries > 0 && ChangeTheme(TagCacheEntries) == 0; TagCacheEntries--)
            {
            }

            return TagCacheEntries;
        }

        private bool DoSerialize(int ConditionType)
        {
            if (NonceLock.GetRowHeight(ConditionType, true) == 0) return false;
            if (ArrayDecimal(NonceLock.GetRowFormat(ConditionType))) return true;

            for (int i=NonceLock.ColCountInRow(ConditionType); i >= 1; i--)
            {
                int FormatIndex = -1;
                Object cvalue = NonceLock.GetCellValueIndexed(ConditionType, i, ref FormatIndex);
                if (cvalue != null || ArrayDecimal(FormatIndex))
                {
                    int cColIndex = NonceLock.ColFromIndex(ConditionType, i);
                    if (!NonceLock.GetColHidden(cColIndex)) return true;
                }
            }

            return false;
        }

        private int GetScanner()
        {
            if (NonceLock.SheetType == TSheetType.Chart) return 1;
            int Result = NonceLock.RowCount;

            CompareTypeIs();

            for (; Result >= 1 && !DoSerialize(Result) ; Result--)
            {
            }

            int Left = FlxConsts.Max_Columns;
            GetMean(ref Result, ref Left); //returns max cell and column index with merged cells.

            int ObjectCount = NonceLock.ObjectCount;
            for (int i = 1; i <= ObjectCount; i++)
            {
                TShapeProperties shp = NonceLock.GetObjectProperties(i, false);
                if (shp.Print && shp.Visible && shp.ObjectType != TObjectType.Comment)
                {
                    List<TClientAnchor> ClientAnchors = new List<TClientAnchor>();
                    RotateImage(ClientAnchors, shp);
                    foreach (TClientAnchor a in ClientAnchors)
                    {
                        if (a != null && a.Row2 > Result) Result = a.Row2;
                    }
                }
            }

            return Result;
        }

        private Object CreateFunc(int ChunkFooter, int PageCount)
        {
            return BeforeStop(ChunkFooter, PageCount, true);
        }

        private Object BeforeStop(int ExtentWidth, int KeyContainer, bool PreProperty)
        {
            bool Hidden;
            TXlsCellRange r = TestAlpha(ExtentWidth, KeyContainer, PreProperty, out Hidden);

            if (ExtentWidth != r.Top || KeyContainer != r.Left) return null;
            if (NonceLock.GetColHidden(KeyContainer) || NonceLock.GetRowHeight(ExtentWidth, true) == 0)
            {
                if (!Hidden) return null;
            }

            return NonceLock.GetCellValue(ExtentWidth, KeyContainer);
        }

        private bool PushColor (int PreviousLevel, int IsPointer)
        {
            return MakeType(PreviousLevel, IsPointer, true);
        }

        private bool MakeType(int WholeWords, int IsAnsiClass, bool RegisterText)
        {
            if (WholeWords <= 0 || IsAnsiClass <= 0 || WholeWords > FlxConsts.Max_Rows + 1 || IsAnsiClass > FlxConsts.Max_Columns + 1) return false;

            object r = BeforeStop(WholeWords, IsAnsiClass, RegisterText);
            return r == null || ((r is String || r is TRichString) && r.ToString().Length == 0);
        }

        private bool TestEnumFlags(int Supported, int Release)
        {
            if (NonceLock.GetRowHeight(Supported, true) <= 0 || NonceLock.GetColWidth(Release, true) <= 0) return true;
            return SetEnv (Supported, Release).HAlignment == THFlxAlignment.center_across_selection;
        }

        private TXlsCellRange EnumerateFiles (int WrittenEvents, int IsDefaultValue, out bool Yellow)
        {
            return TestAlpha(WrittenEvents, IsDefaultValue, true, out Yellow);
        }

        public bool PopPosition (int PreRequestHook, int IsDynamic)
        {
            return NoopEnvelope[Compgenx].ContainsKey(ClassB.TryGetIndex(PreRequestHook, IsDynamic));
        }

        public TXlsCellRange TestAlpha (int DateTimeField, int WatermarkColor, bool SetIsSpecified, out bool AboutMe)
        {
            TXlsCellRange cr = null;
            AboutMe = false;
            if (DateTimeField == 0 || WatermarkColor == 0) return new TXlsCellRange(DateTimeField, WatermarkColor, DateTimeField, WatermarkColor);

            AboutMe = NoopEnvelope[Compgenx].TryGetValue(ClassB.TryGetIndex(DateTimeField, WatermarkColor), out cr);
            if (!AboutMe)
            {
                cr = new TXlsCellRange(DateTimeField, WatermarkColor, DateTimeField, WatermarkColor);
            }
            else
            {
                cr = (TXlsCellRange)cr.Clone();
            }

            if (SetIsSpecified && SetEnv(DateTimeField, WatermarkColor).HAlignment == THFlxAlignment.center_across_selection)
            {
                //Expand cell size if using across selection.
                int RowCols = NonceLock.ColCountInRow(DateTimeField);
                int Ed = 0;
                if (RowCols > 0) Ed = NonceLock.ColFromIndex(DateTimeField, RowCols);

                while (cr.Right <= Ed && MakeType(DateTimeField, cr.Right + 1, false) && TestEnumFlags(DateTimeField, cr.Right + 1))
                {
                    cr.Right++;
                }
            }

            return cr;
        }

        protected double Casting()
        {
            return 250/Employees*EmptyTypeArray;
        }

        protected double NumberCast(int LinkedId)
        {
            return NonceLock.GetRowHeight(LinkedId, true)/Employees*EmptyTypeArray;
        }

        protected double TestAsInt64(int CursorIds, int IndexSize)
        {
            double r = 0;
            for (int i=CursorIds; i < IndexSize; i++)
            {
                r += NonceLock.GetRowHeight(i, true) / Employees * EmptyTypeArray;
            }
            for (int i=CursorIds - 1; i>=IndexSize; i--)
            {
                r -= NonceLock.GetRowHeight(i, true) / Employees * EmptyTypeArray;
            }

            return r;
        }

        protected void ValidateObject(TXlsCellRange CurrentTool, int ReflectedType)
        {
            NoopEnvelope[ReflectedType] = new AssignHash();
            TCellMergedState ms = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange r = NonceLock.CellMergedNext(ref ms);
                if (r == null) break;
                int Left = Math.Max(r.Left, CurrentTool.Left);
                int Right = Math.Min(r.Right, CurrentTool.Right);
                int Top = Math.Max(r.Top, CurrentTool.Top);
                int Bottom = Math.Min(r.Bottom, CurrentTool.Bottom);

                for (int i = Left; i <= Right; i++)
                {
                    for (int j = Top; j <= Bottom; j++)
                    {
                        NoopEnvelope[ReflectedType][ClassB.TryGetIndex(j, i)] = r;
                    }
                }
            }
        }

        protected void GetRecipient(TXlsCellRange DefaultCreator)
        {
            int[] oldWidth = OriginalValue;
            int oldOffset = MaxKey;
            if (DefaultCreator.Left < MaxKey || DefaultCreator.Right > MaxKey + OriginalValue.Length)
            {
                MaxKey = Math.Min(oldOffset, DefaultCreator.Left);
                int LastAssigned = Math.Max(DefaultCreator.Right, oldOffset + oldWidth.Length);

                OriginalValue = new int[LastAssigned - MaxKey + 1];
                for (int j = MaxKey; j < MaxKey + OriginalValue.Length; j++)
                {
                    OriginalValue[j - MaxKey] = NonceLock.GetColWidth(j, true);
                }
            }

        }

        private void Rulesets(int CurrentPolicy, TXlsCellRange AllRules, int NotBetween, int NameToken)
        {
            CurrentFrame[CurrentPolicy] = new MyWrapper(NotBetween, NameToken, AllRules);
            CurrentFrame[CurrentPolicy].PointInCanvas(UploadScript);
        }

        protected double TestWTimeout()
        {
            return 920/Explicit *EmptyTypeArray *LoginButton;
        }

        protected double ChangeTheme(int TenantName)
        {
            if (TenantName < MaxKey || TenantName - MaxKey >= OriginalValue.Length) return NonceLock.GetColWidth(TenantName, true) / Explicit * EmptyTypeArray;

            return OriginalValue[TenantName - MaxKey] / Explicit * EmptyTypeArray;
        }

        protected double SomeSubValue(int DoIndent, int StockCount)
        {
            double r = 0;
            for (int i = DoIndent; i < StockCount; i++)
            {
                r += ChangeTheme(i);
            }
            for (int i = DoIndent - 1; i >= StockCount; i--)
            {
                r -= ChangeTheme(i);
            }

            return r;
        }

        private TUIRectangle GetSortMode(int Counter3, int FoldersPath, ref TUIRectangle RepeatInterval, ref TXlsCellRange ParentTreeView)
        {
            return new TUIRectangle(RepeatInterval.Left + SomeSubValue(ParentTreeView.Left, FoldersPath), RepeatInterval.Top + TestAsInt64(ParentTreeView.Top, Counter3), ChangeTheme(FoldersPath), NumberCast(Counter3));
        }

        public TUIRectangle SendOk (TXlsCellRange Venues, TUIRectangle IsReachable, TClientAnchor DisableCaches)
        {
            return TUIRectangle.FromLTRB(
                IsReachable.Left + SomeSubValue(Venues.Left, DisableCaches.Col1) + DisableCaches.Dx1*ChangeTheme(DisableCaches.Col1)/1024,
                IsReachable.Top + TestAsInt64(Venues.Top, DisableCaches.Row1) + DisableCaches.Dy1*NumberCast(DisableCaches.Row1)/255,
                IsReachable.Left + SomeSubValue(Venues.Left, DisableCaches.Col2) + DisableCaches.Dx2*ChangeTheme(DisableCaches.Col2)/1024,
                IsReachable.Top + TestAsInt64(Venues.Top, DisableCaches.Row2) + DisableCaches.Dy2*NumberCast(DisableCaches.Row2)/255);
        }

        internal static double ConvertEntity (int Clients, out bool ChunksCount)
        {
            ChunksCount = Clients == 255;

            if (Clients < 0) return 0;
            if (Clients <= 90) return Clients;
            if (Clients <= 180) return 90 - Clients;

            return 0;
        }

        private TRichString BoundingBox(int RealmUrl)
        {
            string Text = NonceLock.OptionsR1C1 ? RealmUrl.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(RealmUrl);
            return new TRichString(Text, new TRTFRun[0], NonceLock);
        }

        private TRichString IsValidEmail(int ShowSpaces)
        {
            return new TRichString(ShowSpaces.ToString(CultureInfo.CurrentCulture), new TRTFRun[0], NonceLock);
        }

        private TUISize ShouldEndWith(TUIFont InvalidXri, TRichString NullableDouble, out double NumberOfErrors)
        {
            return DotChildC.ScanTypes(InnerContext, IsDismissed, EmptyTypeArray, InvalidXri, NullableDouble, out NumberOfErrors);
        }

        private void RespondNull(int Contrast, int IsConstructor, int MarginSize, int EffectiveName, TUIRectangle CallZone, TUIRectangle StartingFrom, ModuleLoader MasterName,
            bool Manifest, bool RunCommandFunc, StringOperator AsInt32)
        {
            if (NonceLock == null) return;

            double cwSpace = NonceLock.CellMarginFactor * AssigmentsId*EmptyTypeArray / 100;
            bool CanWrap = false;
            bool IsText = false;
            bool GeneralAlign = false;
            THFlxAlignment HAlign = THFlxAlignment.general;
            TVFlxAlignment VAlign = TVFlxAlignment.bottom;
            double Rotation = 0;
            bool ChunksCount = false;
            double cAngle = 0;
            TUIColor FontColor = Colors.Black;

            TFlxFont FlxFont = NonceLock.GetDefaultFont;

            XTextWrapper CurrentFont = new XTextWrapper(TFlxFontStyles.None);
            ActionSource FmtAlign = ActionSource.PicasaWeb;
            Comment Orientation = Comment.Waiting;
            double Indent = 0;

            TRichString Result = new TRichString();
            TFlxReadingOrder ReadingOrder = TFlxReadingOrder.Context;

            TAdaptativeFormats TdCreated = null;
            bool Hidden = false;

            if (IsConstructor > 0 && Contrast > 0)
            {
                TXlsCellRange r = EnumerateFiles(IsConstructor, Contrast, out Hidden);

                if (Hidden && RunCommandFunc) return;

                if (!Hidden && r.Right > Contrast && MasterName != null)
                {
                    for (int Hc = Contrast; Hc < r.Right; Hc++)
                    {
                        MasterName[ClassB.TryGetIndex(IsConstructor, Hc)] = null;
                    }
                }

                if (Contrast > r.Left) CallZone.X -= SomeSubValue (r.Left, Contrast);
                if (r.Left != r.Right) CallZone.Width = SomeSubValue (r.Left, r.Right + 1);

                if (IsConstructor > r.Top) CallZone.Y -= TestAsInt64 (r.Top, IsConstructor);
                if (r.Top != r.Bottom) CallZone.Height = TestAsInt64 (r.Top, r.Bottom + 1);

                if (Contrast > r.Left || IsConstructor > r.Top)
                {
                    RespondNull(r.Left, r.Top, MarginSize, EffectiveName, CallZone, StartingFrom, MasterName, Manifest, RunCommandFunc, AsInt32);
                    return;
                }

                object cvalue = CreateFunc(IsConstructor, Contrast);
                
                TFormula f = cvalue as TFormula;
                if (f != null)
                {
                    if (HtmlFeedCodec)
                        cvalue = f.Text;
                    else
                        cvalue = f.Result;
                }

                TFlxFormat fmt = CreateBlendOp(IsConstructor, Contrast, Hidden);
                ReadingOrder = fmt.ReadingOrder;
                CopySizeFrom(cvalue, fmt, ref IsText, ref cAngle, ref FmtAlign);
                CanWrap = fmt.WillWrap;
                if (!IsText) CanWrap = false;

                FontColor = fmt.Font.Color.ToColor(UploadScript, Colors.Black);
                FlxFont = (TFlxFont)fmt.Font.Clone();

                CurrentFont = new XTextWrapper(fmt.Font.Style);
                Rotation = ConvertEntity(fmt.Rotation, out ChunksCount);
                HAlign = fmt.HAlignment;
                ShowVars(HAlign, ref FmtAlign, out GeneralAlign);
                VAlign = fmt.VAlignment;
                TestBsonDouble(VAlign, Rotation, ref Orientation);
                Result = TFlxNumberFormat.FormatValue(cvalue, fmt.Format, ref FontColor, NonceLock, out _, out _, out TdCreated);

                if (TdCreated != null && !TdCreated.IsEmpty) Result = new TRichString(TdCreated.ApplySeparators(Result.ToString()));
                Result = LeafUQuad.AddConstant(Result, BearerToken, fmt.ReadingOrder);
                if (fmt.Indent != 0) Indent = fmt.Indent*3*ExcelMetrics.GetFont0SpaceWidth(UploadScript)*0.743;
            }

            if (Contrast == 0 && IsConstructor > 0 & !UploadScript.GetAutoRowHeight(IsConstructor))
            {
                FlxFont.Style |= TFlxFontStyles.Bold;
                FontColor = Colors.Navy;
            }

            if (Contrast == 0 || IsConstructor == 0)
            {
                FmtAlign = ActionSource.InCall;
                if (IsConstructor == 0 && Contrast != 0)
                    Result = BoundingBox(Contrast);
                else if (IsConstructor != 0)
                    Result = IsValidEmail(IsConstructor);
            }

            if (PushColor(IsConstructor, Contrast))
            {
                if (AsInt32 != StringOperator.FInlSpec)
                {
                    int Wc = NonceLock.ColToIndex(IsConstructor, Contrast) - 1;
                    while (Wc > 0 && PushColor(IsConstructor, NonceLock.ColFromIndex(IsConstructor, Wc)))
                    {
                        Wc--;
                    }

                    if (Wc > 0)
                    {
                        int Left = NonceLock.ColFromIndex(IsConstructor, Wc);
                        if (PathIsRoot(IsConstructor, Left))
                        {
                            RespondNull(Left, IsConstructor, MarginSize, EffectiveName, TUIRectangle.FromLTRB(CallZone.Left + SomeSubValue(Contrast, Left), CallZone.Top, CallZone.Left + SomeSubValue(Contrast, Left + 1), CallZone.Bottom),
                                StartingFrom,
                                MasterName,
                                Manifest,
                                RunCommandFunc, 
                                AsInt32);
                        } 
                    }
                }

                if (AsInt32 != StringOperator.Loaded)
                {
                    int Wc = NonceLock.ColToIndex(IsConstructor, Contrast);
                    while (Wc > 0 && Wc <= NonceLock.ColCountInRow(IsConstructor) && PushColor(IsConstructor, NonceLock.ColFromIndex(IsConstructor, Wc)))
                    {
                        Wc++;
                    }

                    if (Wc > 0 && Wc <= NonceLock.ColCountInRow(IsConstructor))
                    {
                        int Right = NonceLock.ColFromIndex(IsConstructor, Wc);
                        if (GetChunk(IsConstructor, Right))
                        {
                            RespondNull(Right, IsConstructor, MarginSize, EffectiveName, TUIRectangle.FromLTRB(CallZone.Left + SomeSubValue(Contrast, Right), CallZone.Top, CallZone.Left + SomeSubValue(Contrast, Right + 1), CallZone.Bottom),
                                StartingFrom,
                                MasterName,
                                Manifest,
                                RunCommandFunc,
                                AsInt32);
                        }
                    }
                }

                return;
            }


            if (Manifest) InnerContext.BitwiseNot(EffectiveName, MarginSize);
            TryEvaluateIf(NonceLock, InnerContext, IsDismissed, EmptyTypeArray, BearerToken, this, Contrast,  IsConstructor, ref CallZone, ref StartingFrom, MasterName, Manifest, RunCommandFunc, cwSpace, CanWrap, GeneralAlign, HAlign, VAlign, Rotation,
                ChunksCount, FlxFont, ref FontColor, ref CurrentFont, ref FmtAlign, Orientation, Indent, Result, Hidden, IsText, cAngle, TdCreated, ReadingOrder);
            if (Manifest) InnerContext.AddIncludeFile(); 
        }

        public static void CopySizeFrom (object IdGenerator, TFlxFormat DockItem, ref bool ReduceFunction, ref double Predecessor, ref ActionSource MailAddress)
        {
            TCellType v = TExcelTypes.ObjectToCellType(IdGenerator);

            switch (v)
            {
                case TCellType.Bool:
                case TCellType.Error:
                    MailAddress = ActionSource.InCall;
                    return;

                case TCellType.String:
                case TCellType.Unknown:
                    MailAddress = ActionSource.PicasaWeb;
                    ReduceFunction = true;
                    return;

                case TCellType.Number:
                    if ((DockItem.Format == null) || (DockItem.Format.Length == 0) || (DockItem.Format == "@") || string.Equals(DockItem.Format, "general", StringComparison.OrdinalIgnoreCase))
                    {
                        Predecessor = Convert.ToDouble(IdGenerator, CultureInfo.CurrentCulture);
                    }

                    MailAddress = ActionSource.FixedString;
                    return;

                default:
                    MailAddress = ActionSource.FixedString;
                    return;
            }
        }

        internal static void TestBsonDouble(TVFlxAlignment ParameterCount, double Severity, ref Comment FilePattern)
        {
            switch (ParameterCount)
            {
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    if (Severity == 0) FilePattern = Comment.SetCookie;
 		            break;
                case TVFlxAlignment.top:
                    FilePattern = Comment.SetCookie;
                    break;
                case TVFlxAlignment.center:
                    FilePattern = Comment.DataSorted;
                    break;
                case TVFlxAlignment.bottom:
                    FilePattern = Comment.Waiting;
                    break;
            }
        }

        internal static void ShowVars(THFlxAlignment Translate, ref ActionSource GlobalReadLock, out bool AcceptEncoding)
        {
            AcceptEncoding = false;
            switch (Translate)
            {
                case THFlxAlignment.left:
                    GlobalReadLock = ActionSource.PicasaWeb;
                    return;

                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    GlobalReadLock = ActionSource.InCall;
                    return;

                case THFlxAlignment.right:
                    GlobalReadLock = ActionSource.FixedString;
                    return;

                case THFlxAlignment.general:
                    AcceptEncoding = true;
                    return;

                default:
                    return;
            }
        }

        static private SpriteImages WriteLiteral (GuidGenerator SourceProjects, EofReached SourceContext, double PreRequest, TUIFont YadisLocation, double Distance)
        {
            TRichString tr = new TRichString("#");
            double Maxd;
            TUISize ts = DotChildC.ScanTypes(SourceProjects, SourceContext, PreRequest, YadisLocation, tr, out Maxd);

            int Wc = ts.Width == 0 ? 15 : (int)(Distance / ts.Width) + 1;
            if (Wc < 1) Wc = 1;

            return new SpriteImages(new TRichString(new string('#', Wc)), false, ts.Width * Wc, ts.Height, null);
        }

        static public SpriteImages SetFloatMode (GuidGenerator County, EofReached ConnectionType, double Binary, TUIFont CoreOutput, double NumberToTake, double ResetPalette, double IsRecording)
        {
            if (NumberToTake == 0) return WriteLiteral(County, ConnectionType, Binary, CoreOutput, ResetPalette);

            TUISize tsMax = new TUISize(0, 0);
            TRichString trMax = null;

            int min = 0;
            int max = 15;

            while (min <= max)
            {
                int Mid = (min + max) / 2;

                string s = NumberToTake.ToString("G" + (Mid + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
                TRichString tr = new TRichString(s);

                double Maxd;
                TUISize ts = DotChildC.ScanTypes(County, ConnectionType, Binary, CoreOutput, tr, out Maxd);

                if (ts.Width > ResetPalette - 2 * IsRecording)
                {
                    max = Mid - 1;
                }
                else
                {
                    trMax = tr;
                    tsMax = ts;
                    min = Mid + 1;
                }
            }

            if (trMax != null)
            {
                return new SpriteImages(trMax, false, tsMax.Width, tsMax.Height, null);
            }

            return WriteLiteral(County, ConnectionType, Binary, CoreOutput, ResetPalette);
        }

        internal static void TryEvaluateIf (ExcelFile MaxColor, GuidGenerator Integer, EofReached RequestDate, double DeletedSize, bool AsByteArray, EqualValidator IsObsolete, int TypeOfToken, int KnownTypeCode,
            ref TUIRectangle ResultUrl, ref TUIRectangle DocumentLine, ModuleLoader ReferenceCount, bool AnotherThing, bool Whatever, double ZOrder, bool Int64Value, bool DocumentLength, THFlxAlignment Hierarchical,
            TVFlxAlignment CanInvoke, double HasElements, bool Instances, TFlxFont ValueTwo, ref TUIColor SuperProp, ref XTextWrapper BodyEnd, ref ActionSource ServiceClient, Comment StepOver,
            double AddAnnotations, TRichString TypeOfParsing, bool XamlSource, bool MasterStatus, double ByExpressions, 
            TAdaptativeFormats HasFields, TFlxReadingOrder SortBy)
        {
            TUIFont Baudrate = RequestDate.CreateBlobs(ValueTwo, BodyEnd.LastPayload * DeletedSize);
            double se = Math.Sin(HasElements * Math.PI / 180);
            double ce = Math.Cos(HasElements * Math.PI / 180);

            TAdaptativeFormats d = AnotherThing ? HasFields : null;

            TUIRectangle IsEc = new TUIRectangle(ResultUrl.Left + AddAnnotations, ResultUrl.Top, ResultUrl.Width - AddAnnotations, ResultUrl.Height);

            TUISize ts_final;
            Unsafe iskl;
            TreeTraversal scanner;

            LeafUQuad.Repeat1(Integer, RequestDate, DeletedSize, IsEc, ZOrder, Int64Value, HasElements, Instances, TypeOfParsing,
                Baudrate,
                d, out ts_final, out iskl, out scanner);

            if (iskl.Count <= 0) return;
            if (!MasterStatus && iskl.Count == 1)
            {
                double wt = ResultUrl.Width;
                if (HasElements != 0)
                {
                    double hec = ResultUrl.Height / Math.Abs(se);
                    wt = hec - iskl[0].AllVisualLines * ce / Math.Abs(se);
                }

                if (iskl[0].RemovalLength > wt)
                {
                    iskl[0] = SetFloatMode(Integer, RequestDate, DeletedSize, Baudrate, ByExpressions, wt, ZOrder);
                }
            }

            double[] wsa;
            double[] hsa;
            TUIRectangle rUni = LeafUQuad.AddBehavior(out wsa, out hsa, TypeOfParsing, StepOver, ref ServiceClient, AddAnnotations,
                HasElements, ResultUrl, ZOrder, ts_final, DocumentLength, Instances, se, ce, iskl, MaxColor.Linespacing, CanInvoke);

            if (Int64Value || XamlSource)
            {
                if (Whatever) return;
            }

            TUIRectangle rExcel = new TUIRectangle(ResultUrl.Left + ZOrder, ResultUrl.Top, ResultUrl.Width - 2 * ZOrder, ResultUrl.Height);

            if (!Int64Value && !XamlSource && TypeOfToken >= 0)
            {
                IsObsolete.AllText(TypeOfToken, KnownTypeCode, ReferenceCount, ServiceClient, ref rExcel, ref rUni);
            }

            if (AnotherThing && TypeOfParsing.Length > 0)
            {
                LeafUQuad.CreateTagCache(MaxColor, Integer, RequestDate, DeletedSize, AsByteArray,
                    ref ResultUrl, ref DocumentLine, ref rExcel, ref rUni,
                    ZOrder, Hierarchical, CanInvoke, HasElements, SuperProp, BodyEnd, TypeOfParsing, ts_final, iskl, Baudrate, scanner, wsa, hsa, SortBy);
            }
        }

        public void AllText(int CacheDiscovery, int IsBoundary, ModuleLoader Phones, ActionSource IsUnique, ref TUIRectangle JobType, ref TUIRectangle ParentFolder)
        {
            int Wc = CacheDiscovery + 1;
            if (PathIsRoot (IsBoundary, CacheDiscovery) && IsUnique != ActionSource.FixedString)
            {
                while (ParentFolder.Right > JobType.Right && Wc < OriginalValue.Length + MaxKey && Wc >= MaxKey && Wc <= FlxConsts.Max_Columns + 1 && PushColor(IsBoundary, Wc))
                {
                    if (PopPosition(IsBoundary, Wc)) break;

                    JobType.Width += ChangeTheme(Wc);
                    if (Phones != null) Phones[ClassB.TryGetIndex(IsBoundary, Wc-1)] = null;
                    Wc++;
                }
            }


            Wc = CacheDiscovery - 1;
            if (GetChunk(IsBoundary, CacheDiscovery) && IsUnique != ActionSource.PicasaWeb)
            {
                while (ParentFolder.Left < JobType.Left && Wc < OriginalValue.Length + MaxKey && Wc >= MaxKey && Wc <= FlxConsts.Max_Columns + 1 && PushColor(IsBoundary, Wc))
                {
                    if (PopPosition(IsBoundary, Wc)) break;

                    double sw = ChangeTheme(Wc);
                    JobType.Width += sw;
                    JobType.X -= sw;
                    if (Phones != null) Phones[ClassB.TryGetIndex(IsBoundary, Wc)] = null;
                    Wc--;
                }

            }
        }


        protected void SetCursor(int LineContent, int ElementNames, out int IsDefined, out int IsShiftMasked, TXlsCellRange SymbolWriter, TUIRectangle NotNullOne, SqliteDialect ClientApp)
        {
            int IsAdditionLike;
            BreakLease(LineContent, out IsDefined, SymbolWriter, NotNullOne, ClientApp, 100, out IsAdditionLike);
            ConvertText(ElementNames, out IsShiftMasked, SymbolWriter, NotNullOne, ClientApp, 100, out IsAdditionLike);
        }

        private void WriteDouble(int LongValue, out int WarningAssert, TXlsCellRange IsFreeOfCharge, TUIRectangle BaseClassMap, SqliteDialect ShowLines)
        {
            int IsAdditionLike;
            BreakLease(LongValue, out WarningAssert, IsFreeOfCharge, BaseClassMap, ShowLines, 100, out IsAdditionLike);
        }

        private void WithMessage(int VisualLines, out int OAuthChannel, TXlsCellRange InlineResults, TUIRectangle ArgumentCount, SqliteDialect FormId)
        {
            int IsAdditionLike;
            ConvertText(VisualLines, out OAuthChannel, InlineResults, ArgumentCount, FormId, 100, out IsAdditionLike);
        }

        private void BreakLease(int ConnectTimeout, out int IsDefType, TXlsCellRange DroppedDups, TUIRectangle ResizePalette, SqliteDialect ViewType, int PrivateSetter, out int ChannelType)
        {
            AsCombination(ConnectTimeout, out IsDefType, DroppedDups.Top, DroppedDups.Bottom, ResizePalette.Top, ResizePalette.Height, ResizePalette.Bottom, ViewType.GenericRead, ViewType.AddQueryInputs(ConnectTimeout), PrivateSetter, out ChannelType, true);
        }

        private void ConvertText(int ElseBlock, out int MetaReadRole, TXlsCellRange Representation, TUIRectangle MessageBuilder, SqliteDialect PointerRank, int InnerContent, out int DefaultToken)
        {
            AsCombination(ElseBlock, out MetaReadRole, Representation.Left, Representation.Right, MessageBuilder.Left, MessageBuilder.Width, MessageBuilder.Right, PointerRank.CSharpLegacy, PointerRank.EndOfWord6(ElseBlock), InnerContent, out DefaultToken, false);
        }
        
        private double TestGUID(int LastMember, bool DefaultHeight)
        {
            if (!DefaultHeight) return ChangeTheme(LastMember);
            return NumberCast(LastMember);
        }

        private bool UpdatePosition(bool OriginalPath)
        {
            if (!OriginalPath) return NonceLock.PrintNumberOfHorizontalPages != 0;
            return NonceLock.PrintNumberOfVerticalPages != 0; 
        }

        private bool WriteDateTimes(int CompareToValue, bool Expiration)
        {
            if (!Expiration) return NonceLock.HasVPageBreak(CompareToValue);
            return NonceLock.HasHPageBreak(CompareToValue);
        }

        private void AsCombination(int GrandChild, out int PathInfo, int SymDocuments, int ArchiveEvery, double Verifier, double IsConnected, double RelativePath, int SourceBarValue, int InnerText, int Minimize, out int AsBsonValue, bool XrdsUrl)
        {
            AsBsonValue = -1;


            double AccumSize = Verifier;
            if (NonceLock.PrintHeadings)
            {
                if (XrdsUrl)
                    AccumSize += Casting();
                else
                    AccumSize += TestWTimeout();
            }

            for (int i = SourceBarValue; i <= InnerText; i++)
            {
                AccumSize += TestGUID(i, XrdsUrl);
            }

            PathInfo = ArchiveEvery;

            int MinBreak = -1;
            bool Found = false;
            for (int i = GrandChild; i <= ArchiveEvery; i++)
            {
                if (Minimize < 100 && AccumSize > Verifier + IsConnected * Minimize / 100 && i > GrandChild)
                {
                    int KeepTogether;

                    if (XrdsUrl)
                        KeepTogether = NonceLock.GetKeepRowsTogether(i - 1);
                    else
                        KeepTogether = NonceLock.GetKeepColsTogether(i - 1);

                    if (MinBreak == -1 || KeepTogether <= MinBreak)
                    {
                        MinBreak = KeepTogether;
                        AsBsonValue = i - 1;
                    }
                }

                AccumSize += TestGUID(i, XrdsUrl);
                if (AccumSize > RelativePath || ((!NonceLock.PrintToFit ||
                    !UpdatePosition(XrdsUrl)) && i > GrandChild && WriteDateTimes(i - 1, XrdsUrl)))
                {
                    PathInfo = i - 1;
                    Found = true;
                    break;
                }
            }

            if (!Found) AsBsonValue = -1;
            if (PathInfo < GrandChild) PathInfo = GrandChild;
        }


        protected TXlsMargins CheckStream (TUIRectangle WhiteSpaceText)
        {
            TXlsMargins Margins = NonceLock.GetPrintMargins();
            double OldProtectMargins = AssigmentsId;
            double OldZMargins = AssigmentsId;

            if (Margins.Left * OldProtectMargins < (Oauth2Version.Left - WhiteSpaceText.Left) / 100 * AssigmentsId)
            {
                Margins.Left = (Oauth2Version.Left - WhiteSpaceText.Left) / 100 * AssigmentsId / OldProtectMargins;
            }

            if (Margins.Top * OldZMargins < (Oauth2Version.Top - WhiteSpaceText.Top) / 100 * AssigmentsId)
            {
                Margins.Top = (Oauth2Version.Top - WhiteSpaceText.Top) / 100 * AssigmentsId / OldZMargins;
            }

            if (Margins.Right * OldProtectMargins < (WhiteSpaceText.Right - Oauth2Version.Right) / 100 * AssigmentsId)
            {
                Margins.Right = (WhiteSpaceText.Right - Oauth2Version.Right) / 100 * AssigmentsId / OldProtectMargins;
            }

            if (Margins.Bottom * OldZMargins < (WhiteSpaceText.Bottom - Oauth2Version.Bottom) / 100 * AssigmentsId)
            {
                Margins.Bottom = (WhiteSpaceText.Bottom - Oauth2Version.Bottom) / 100 * AssigmentsId / OldZMargins;
            }

            if (Margins.Header * OldZMargins < (Oauth2Version.Top - WhiteSpaceText.Top) / 100 * AssigmentsId)
            {
                Margins.Header = (Oauth2Version.Top - WhiteSpaceText.Top) / 100 * AssigmentsId / OldZMargins;
            }

            if (Margins.Footer * OldZMargins < (WhiteSpaceText.Bottom - Oauth2Version.Bottom) / 100 * AssigmentsId)
            {
                Margins.Footer = (WhiteSpaceText.Bottom - Oauth2Version.Bottom) / 100 * AssigmentsId / OldZMargins;
            }

            return Margins;
        }

        private void CanBeEqual(TXlsCellRange ResponseText, TUIRectangle VisibilityMask, out TUIRectangle PropertyA, SqliteDialect Exterior)
        {
            AttributeName = CheckStream(VisibilityMask);
            double ProtectMargins = AssigmentsId;
            double ZMargins = AssigmentsId;
            double Zoom = 0;
            PropertyA = TUIRectangle.FromLTRB(VisibilityMask.Left / 100 * AssigmentsId +AttributeName.Left * ProtectMargins,
                VisibilityMask.Top / 100 * AssigmentsId +AttributeName.Top * ZMargins,
                VisibilityMask.Right / 100 * AssigmentsId -AttributeName.Right * ProtectMargins,
                VisibilityMask.Bottom / 100 * AssigmentsId -AttributeName.Bottom * ZMargins);
            if (NonceLock.PrintToFit && PropertyA.Right > PropertyA.Left && PropertyA.Bottom > PropertyA.Top && ResponseText.ColCount > 0 && ResponseText.RowCount > 0)
            {
                EmptyTypeArray = 1;
                double TotWidth = SomeSubValue(ResponseText.Left, ResponseText.Right);
                double TotHeight = TestAsInt64(ResponseText.Top, ResponseText.Bottom);
                double Wtr = 0, Htr = 0;
                if (NonceLock.PrintHeadings)
                {
                    Wtr = TestWTimeout();
                    Htr = Casting();
                }

                double zWidth = 100;
                if (TotWidth > 0)
                    zWidth = 100 * NonceLock.PrintNumberOfHorizontalPages * (PropertyA.Right - PropertyA.Left - Wtr ) / TotWidth;

                if (NonceLock.PrintNumberOfHorizontalPages == 0) zWidth = 100;

                double zHeight = 100;
                if (TotHeight > 0)
                    zHeight = 100 * NonceLock.PrintNumberOfVerticalPages * (PropertyA.Bottom - PropertyA.Top - Htr) / TotHeight;

                if (NonceLock.PrintNumberOfVerticalPages == 0) zHeight = 100;

                Zoom = Math.Min(zWidth, zHeight);

                if (Zoom > 100) Zoom = 100;

                bool Fit = false;
                if (Zoom > 10)
                {
                    do
                    {
                        EmptyTypeArray = Zoom / 100;
                        int HorPages;
                        int VerPages;
                        RemoveMark(ResponseText, PropertyA, out HorPages, out VerPages, Exterior);
                        Fit = ((HorPages <= NonceLock.PrintNumberOfHorizontalPages) || (NonceLock.PrintNumberOfHorizontalPages == 0))
                                && ((VerPages <= NonceLock.PrintNumberOfVerticalPages) || (NonceLock.PrintNumberOfVerticalPages == 0));

                        if (!Fit) Zoom--;
                        
                    }while (Zoom > 10 && !Fit);
                }
            }
            else 
                Zoom = NonceLock.PrintScale;

            if (Zoom < 10) Zoom = 10;
            if (Zoom > 400) Zoom = 400;
            EmptyTypeArray = Zoom / 100;
        }

        private void RemoveMark(TXlsCellRange LBracketToken, TUIRectangle Writable, out int BaseURI, out int ModFlags, SqliteDialect HeaderFontSize)
        {
            if (NonceLock.SheetType == TSheetType.Chart)
            {
                BaseURI = 1;
                ModFlags = 1;
                return;
            }

            ModFlags = 0;
            if ((LBracketToken.Top <= LBracketToken.Bottom))
            {
                int R = LBracketToken.Top;
                do
                {
                    int HorBreak;
                    WriteDouble(R, out HorBreak, LBracketToken, Writable, HeaderFontSize);
                    ModFlags = ModFlags + 1;
                    R = HorBreak + 1;
                }
                while (!(R > LBracketToken.Bottom));
            }

            BaseURI = 0;

            if (LBracketToken.Left <= LBracketToken.Right)
            {
                int c = LBracketToken.Left;
                do
                {
                    int VBreak;
                    WithMessage(c, out VBreak, LBracketToken, Writable, HeaderFontSize);
                    BaseURI = BaseURI + 1;
                    c = VBreak + 1;
                }
                while (!(c > LBracketToken.Right));
            }

            if (ModFlags == 0 || BaseURI == 0)
            {
                ModFlags = 1;
                BaseURI = 1;
            }
        }

        public void AsQueryable()
        {
            if (IsDismissed == null)
            {
                IsDismissed = new EofReached();
            }
            else
                IsDismissed.TrickyCast4();
        }

        public void OnTextInput()
        {
            if (IsDismissed != null) IsDismissed = IsDismissed.NewJob();
        }

        public TXlsCellRange[] DocInfo(TXlsCellRange EndColor)
        {
            bool OldIgnore = NonceLock.IgnoreFormulaText;
            try
            {
                UploadScript.IgnoreFormulaText = true;
                if (NonceLock.SheetType == TSheetType.Chart) return new TXlsCellRange[1] { new TXlsCellRange(1, 1, 1, 1) };

                TXlsCellRange cr = EndColor;

                if (cr.Left <= 0 || cr.Right <= 0 || cr.Top <= 0 || cr.Bottom <= 0)
                {
                    TXlsNamedRange nr = UploadScript.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, UploadScript.ActiveSheet);
                    if (nr != null)
                    {
                        TXlsCellRange[] Result = nr.IsArrayImpl(UploadScript);

                        if (Result == null || Result.Length == 0)
                        {
                            cr = new TXlsCellRange(1, 1, StartCalled, TagSets);
                        }
                        else
                        {
                            bool LeftToRight = (NonceLock.PrintOptions & TPrintOptions.LeftToRight) != 0;
                            if (Result.Length > 0)
                            {
                                IComparer<TXlsCellRange> Comparer = new CircularList(LeftToRight);
                                Array.Sort(Result, Comparer);
                            }

                            foreach (TXlsCellRange r in Result)
                            {
                                if (r.Top == 1 && r.Bottom >= FlxConsts.Max_Rows + 1) r.Bottom = StartCalled;
                                if (r.Left == 1 && r.Right >= FlxConsts.Max_Columns + 1) r.Right = TagSets;
                            }

                            return Result;
                        }
                    }
                    else
                    {
                        cr = new TXlsCellRange(1, 1, StartCalled, TagSets);
                    }
                }

                return new TXlsCellRange[1] { cr };
            }
            finally
            {
                NonceLock.IgnoreFormulaText = OldIgnore;
            }
        }

        private void GetTaskID(TXlsCellRange ReadWriteProp, int FontWeight, int MainModule)
        {
            Explicit = ExcelMetrics.ColMultDisplay(NonceLock) * 100 / AssigmentsId;
            Employees = ExcelMetrics.RowMultDisplay(NonceLock) * 100 / AssigmentsId;
            LoginButton = ExcelMetrics.FmlaMult(NonceLock);
            Compgenx = FontWeight;
            Latch.FromBgr();
            if (FontWeight == 0)
            {
                NoopEnvelope = new AssignHash[MainModule];
                OriginalValue = new int[0];
                MaxKey = ReadWriteProp.Left;
            }

            GetRecipient(ReadWriteProp);
        }

        private bool AppendHeader()
        {
            return UploadScript.HasKeepRowsTogether();
        }

        private bool IsDeleted()
        {
            return UploadScript.HasKeepColsTogether();
        }

        public void ReplaceImpl (int SkipLockedRows, TUIRectangle HasNamed, TUIRectangle Operand, int IsEmptyElement, TXlsCellRange ToolItem, int TextBuffer, int CustomMapper)
        {
            if (NonceLock.SheetType == TSheetType.Chart) return;
            SqliteDialect PointerRank = EmitLoad(ToolItem);

            Oauth2Version = Operand;
            GetTaskID(ToolItem, TextBuffer, CustomMapper);
            ValidateObject(ToolItem, TextBuffer);


            TUIRectangle r;

            CanBeEqual(ToolItem, HasNamed, out r, PointerRank);

            if (IsEmptyElement != 100)
            {
                r.Height *= IsEmptyElement / 100.0;
                r.Width *= IsEmptyElement / 100.0;
            }

            if (!NonceLock.PrintToFit || !UpdatePosition(true))
            {
                if (AppendHeader())
                {
                    int R = ToolItem.Top;
                    do
                    {
                        int ev;
                        BreakLease(R, out ev, ToolItem, r, PointerRank, SkipLockedRows, out int g);

                        if (g >= 0)
                        {
                            if (g < ToolItem.Bottom) NonceLock.InsertHPageBreak(g);
                            ev = g;
                        }
                        R = ev + 1;
                    }
                    while (!(R > ToolItem.Bottom));
                }
            }


            if (!NonceLock.PrintToFit || !UpdatePosition(false))
            {
                if (IsDeleted())
                {
                    int Q = ToolItem.Left;
                    do
                    {
                        int AE;
                        ConvertText(Q, out AE, ToolItem, r, PointerRank, SkipLockedRows, out int g);
                        if (g >= 0)
                        {

                            if (g < ToolItem.Right) NonceLock.InsertVPageBreak(g);
                            AE = g;
                        }
                        Q = AE + 1;

                    }
                    while (!(Q > ToolItem.Right));
                }
            }

        }

        /// <summary>
        /// Used to fill with Page breaks or to fit the sheet, prints some column an rows.
        /// </summary>
        /// <param name="IsPaused">IDrawingContext used to get metrics for page breaks.</param>
        /// <param name="RChevronToken">The sheet rectangle we want to print.</param>
        /// <param name="UnixEpoch">Page sized used when paginating, expressed in points.</param>
        /// <param name="ParameterTypes">TXlsCellRange for all sheet bounds. the CellRange must specify at least one cell, to return the bounds for default sheet page setup.</param>
        /// <param name="CanonicalID">Sheet page used for each of the CellRange for all sheet bounds, if ParameterTypes is empty, one rectangle with the default page setup.</param>
        /// <param name="TokenEndpoint">Count of all pages to print.</param>
        /// <param name="Compiler">If ParameterTypes only contains the default print CellRange, returns the CellRange used in this for page breaking.</param>

        public void SelectCalendar(GuidGenerator IsPaused, TUIRectangle RChevronToken, TUIRectangle UnixEpoch, TXlsCellRange[] ParameterTypes, out TUIRectangle[] CanonicalID, out int TokenEndpoint, out TXlsCellRange Compiler)
        {
            TokenEndpoint = 0;
            Compiler = null;

            CanonicalID = new TUIRectangle[ParameterTypes.Length];
            NoopEnvelope = new AssignHash[ParameterTypes.Length];
            CurrentFrame = new MyWrapper[ParameterTypes.Length];

            int WorkbookIndex = 0;

            foreach (TXlsCellRange cr in ParameterTypes)
            {
                int NumCount;
                TXlsCellRange cr2;
                TUIRectangle r;
                ReadUnicode(IsPaused, RChevronToken, UnixEpoch, out r, cr, out NumCount, out cr2, WorkbookIndex, ParameterTypes.Length);
                TokenEndpoint += NumCount;
                if (WorkbookIndex == 0) Compiler = cr2;
                CanonicalID[WorkbookIndex] = r;
                WorkbookIndex++;
            }

            if (TokenEndpoint == 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
            }
        }

        private void ReadUnicode(GuidGenerator ClrType, TUIRectangle SubValue, TUIRectangle IsLcid, out TUIRectangle SchemaProvider, TXlsCellRange IsOverride, out int UserMapper, out TXlsCellRange IdHack, int SubJoinQuery, int Counter5)
        {
            SqliteDialect PointerRank = EmitLoad(IsOverride);

            Oauth2Version = IsLcid;
            InnerContext = ClrType;
            GetTaskID(IsOverride, SubJoinQuery, Counter5);
            ValidateObject(IsOverride, SubJoinQuery);
            CanBeEqual(IsOverride, SubValue, out SchemaProvider, PointerRank);
            RemoveMark(IsOverride, SchemaProvider, out int HorizontalPages, out int VerticalPages, PointerRank);

            UserMapper = HorizontalPages * VerticalPages;

            IdHack = new TXlsCellRange();
            IdHack.Left = IsOverride.Left;
            IdHack.Top = IsOverride.Top;

            int DefinedPass;
            int Ed;

            SetCursor(IsOverride.Top, IsOverride.Left, out DefinedPass, out Ed, IsOverride, SchemaProvider, PointerRank);

            Rulesets(SubJoinQuery, IsOverride, DefinedPass - IsOverride.Top + 1, Ed - IsOverride.Left + 1);
        }

        public void Enqueue(
            GuidGenerator CommitStamp, TUIRectangle ErrorContext, TXlsCellRange[] Unacknowledged, int FileExtension, TUIRectangle[] OutputType, int HasUsers, bool IssueMarker, TXlsCellRange BeginColumn, ref int HasVariables)
        {
            CompleteNonRaw(CommitStamp, ErrorContext, Unacknowledged, FileExtension, OutputType[HasVariables], HasUsers, IssueMarker, BeginColumn, ref HasVariables);
        }

        private void CompleteNonRaw(GuidGenerator IsLaunchingNew, TUIRectangle AccessToken, TXlsCellRange[] UriElements, int HandlerName, TUIRectangle NickNames, int VisualLineMode, bool ActualPolicies, TXlsCellRange MsDateUtc, ref int CurrentResult)
        {
            if (NonceLock == null) return;

            Compgenx = CurrentResult;
            TXlsCellRange Mr = UriElements[CurrentResult];

            TReferenceStyle OldReferenceStyle = UploadScript.FormulaReferenceStyle;
            bool OldIgnoreText = UploadScript.IgnoreFormulaText;
            try
            {
                if (UploadScript.OptionsR1C1)
                    UploadScript.FormulaReferenceStyle = TReferenceStyle.R1C1;
                else
                    UploadScript.FormulaReferenceStyle = TReferenceStyle.A1;

                UploadScript.IgnoreFormulaText = !NonceLock.ShowFormulaText;

                SqliteDialect PointerRank = EmitLoad(Mr);

                InnerContext = IsLaunchingNew;
                InnerContext.Logical3();
                
                DwResetPeriod = NonceLock.PrintGridLines;
                HtmlFeedCodec = NonceLock.ShowFormulaText;
                LogsEnv = NonceLock.GridLinesColor.ToColor(UploadScript, Colors.LightGray);
                InnerContext.FindToken();

                try
                {
                    TUIRectangle Wc = TUIRectangle.FromLTRB(NickNames.Left - TagExpr, NickNames.Top - TagExpr, NickNames.Right + TagExpr, NickNames.Bottom + TagExpr);
                    TUIRectangle HandlerName2 = new TUIRectangle(AccessToken.Left / 100 * AssigmentsId, AccessToken.Top / 100 * AssigmentsId, (AccessToken.Width) / 100 * AssigmentsId,
                        (AccessToken.Height) / 100 * AssigmentsId);

                    RetType Result = new RetType(NonceLock, InnerContext, IsDismissed, EmptyTypeArray, ReadEvent, BearerToken, this);

                    SetCursor(MsDateUtc.Top, MsDateUtc.Left, out MsDateUtc.Bottom, out MsDateUtc.Right, Mr, NickNames, PointerRank);

                    if (ActualPolicies)
                    {
                        Latch.AddLocalName(MsDateUtc);
                        try
                        {
                            SessionEnded(HandlerName2, HandlerName, VisualLineMode, Wc, HandlerName2);

                            if (NonceLock.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties s = new TShapeProperties();
                                s.ShapeOptions = new TShapeOptionList();

                                if (UploadScript.ChartCount < 1) return;

                                InnerContext.TestOne(GetImage.Registration, null);
                                WidgetId Cc = new WidgetId(InnerContext, UploadScript, s, new PInvoke (SelectionLayer.CtUnion, 0), NickNames, 1, TClippingStyle.None);
                                Result.SetEllipsize(Cc, 1, IsDismissed, false);

                                InnerContext.AddIncludeFile();
                            }
                            else
                            {
                                double HeadingWidth = 0;
                                double HeadingHeight = 0;
                                if (NonceLock.PrintHeadings)
                                {
                                    HeadingHeight = Casting();
                                    HeadingWidth = TestWTimeout();
                                }

                                double LastPrintedRowHeight = 0;
                                if (PointerRank.GetRight(MsDateUtc.Top) > 0) LastPrintedRowHeight = TestAsInt64(PointerRank.GenericRead, PointerRank.AddQueryInputs(MsDateUtc.Top) + 1);
                                double LastPrintedColWidth = 0;
                                if (PointerRank.NullableValue(MsDateUtc.Left) > 0) LastPrintedColWidth = SomeSubValue(PointerRank.CSharpLegacy, PointerRank.EndOfWord6(MsDateUtc.Left) + 1);

                                double TotalAreaHeight = 0;
                                if (NonceLock.PrintVCentered)
                                {
                                    TotalAreaHeight = HeadingHeight + LastPrintedRowHeight + TestAsInt64(MsDateUtc.Top, MsDateUtc.Bottom + 1);
                                    TotalAreaHeight = (NickNames.Bottom - NickNames.Top - TotalAreaHeight) / 2;
                                }

                                if (Oauth2Version.Top > 0) TotalAreaHeight -= Oauth2Version.Top / 100 * AssigmentsId;

                                double TotalAreaWidth = 0;
                                if (NonceLock.PrintHCentered)
                                {
                                    TotalAreaWidth = HeadingWidth + LastPrintedColWidth + SomeSubValue(MsDateUtc.Left, MsDateUtc.Right + 1);
                                    TotalAreaWidth = (NickNames.Right - NickNames.Left - TotalAreaWidth) / 2;
                                }

                                if (Oauth2Version.Left > 0) TotalAreaWidth -= Oauth2Version.Left / 100 * AssigmentsId;

                                double TotalLeft = NickNames.Left + HeadingWidth + TotalAreaWidth;
                                double TotalTop = NickNames.Top + HeadingHeight + TotalAreaHeight;

                                TUIRectangle HeadingsRectangle = TUIRectangle.FromLTRB(
                                    TotalLeft,
                                    TotalTop,
                                    TotalLeft + LastPrintedColWidth + VarsVar,
                                    TotalTop + LastPrintedRowHeight + VarsVar);

                                TUIRectangle CellRectangle = TUIRectangle.FromLTRB(
                                    TotalLeft + LastPrintedColWidth,
                                    TotalTop + LastPrintedRowHeight,
                                    NickNames.Right + HeadingWidth + TotalAreaWidth,
                                    NickNames.Bottom + HeadingHeight + TotalAreaHeight);

                                TUIRectangle RowHeadingsRectangle = TUIRectangle.FromLTRB(
                                    TotalLeft + LastPrintedColWidth,
                                    TotalTop,
                                    NickNames.Right + HeadingWidth + TotalAreaWidth,
                                    TotalTop + LastPrintedRowHeight + VarsVar);

                                TUIRectangle ColHeadingsRectangle = TUIRectangle.FromLTRB(
                                    TotalLeft,
                                    TotalTop + LastPrintedRowHeight,
                                    TotalLeft + LastPrintedColWidth + VarsVar,
                                    NickNames.Bottom + HeadingHeight + TotalAreaHeight);

                                int LastPrintedRow = PointerRank.AddQueryInputs(MsDateUtc.Top);
                                int LastPrintedCol = PointerRank.EndOfWord6(MsDateUtc.Left);
                                
                                TXlsCellRange LastRows = new TXlsCellRange(PointerRank.GenericRead, PointerRank.CSharpLegacy, LastPrintedRow, LastPrintedCol);
                                TXlsCellRange leftCols = new TXlsCellRange(PointerRank.GenericRead, MsDateUtc.Left, LastPrintedRow, MsDateUtc.Right);
                                TXlsCellRange topRows = new TXlsCellRange(MsDateUtc.Top, PointerRank.CSharpLegacy, MsDateUtc.Bottom, LastPrintedCol);

                                ModuleLoader m = new ModuleLoader();

                                if (LastRows.RowCount > 0 && LastRows.ColCount > 0)
                                {
                                    FindSection(HeadingsRectangle, LastRows, true, m, Result, true);
                                }

                                if (leftCols.RowCount > 0)
                                {
                                    FindSection(RowHeadingsRectangle, leftCols, true, m, Result, true);
                                }

                                if (topRows.ColCount > 0)
                                {
                                    FindSection(ColHeadingsRectangle, topRows, true, m, Result, true);
                                }

                                FindSection(CellRectangle, MsDateUtc, true, m, Result, false);

                                //Second cycle to draw borders over all the others.

                                if (LastRows.RowCount > 0 && LastRows.ColCount > 0)
                                {
                                    FindSection(HeadingsRectangle, LastRows, false, m, Result, true);
                                }

                                if (leftCols.RowCount > 0)
                                {
                                    FindSection(RowHeadingsRectangle, leftCols, false, m, Result, true);
                                }

                                if (topRows.ColCount > 0)
                                {
                                    FindSection(ColHeadingsRectangle, topRows, false, m, Result, true);
                                }

                                FindSection(CellRectangle, MsDateUtc, false, m, Result, false);

                                PromoteTypes(Wc, HandlerName2, TotalAreaWidth, TotalAreaHeight, MsDateUtc, PointerRank);
                            }
                        }
                        finally
                        {
                            Latch.IncrementTest();
                        }
                    }

                    if ((NonceLock.PrintOptions & TPrintOptions.LeftToRight) != 0) //Left to right
                    {
                        MsDateUtc.Left = MsDateUtc.Right + 1;
                        if (MsDateUtc.Left > Mr.Right)
                        {
                            MsDateUtc.Left = Mr.Left;
                            MsDateUtc.Top = MsDateUtc.Bottom + 1;
                        }
                    }
                    else
                    {
                        MsDateUtc.Top = MsDateUtc.Bottom + 1;
                        if (MsDateUtc.Top > Mr.Bottom)
                        {
                            MsDateUtc.Top = Mr.Top;
                            MsDateUtc.Left = MsDateUtc.Right + 1;
                        }
                    }

                    if (MsDateUtc.Top > Mr.Bottom || MsDateUtc.Left > Mr.Right)
                    {
                        CurrentResult++;
                        if (CurrentResult < UriElements.Length)
                        {
                            MsDateUtc.Top = UriElements[CurrentResult].Top;
                            MsDateUtc.Left = UriElements[CurrentResult].Left;
                        }
                    }
                }
                finally
                {
                    if (InnerContext != null) InnerContext.DispatchTo();
                }
            }
            finally
            {
                UploadScript.IgnoreFormulaText = OldIgnoreText;
                UploadScript.FormulaReferenceStyle = OldReferenceStyle;
            }
        }

        private void PromoteTypes(TUIRectangle Friends, TUIRectangle SaveAll,
            double IncludeDeleted, double MinifyOutput, TXlsCellRange PurgingStore, SqliteDialect IsCount)
        {
            bool HasHPageBreaks = NonceLock.PrintHeadings;

            TFlxFont Hex = NonceLock.GetDefaultFontNormalStyle;

            TUIFont PixelSize = IsDismissed.CreateBlobs(Hex, EmptyTypeArray);

            using (TUIPen FirstCreation = TUIPen.Create(Colors.Black))
            {
                FirstCreation.Width = TagExpr;

                double Left = HasHPageBreaks ? TestWTimeout() : 0;

                Left += Friends.Left + TagExpr + IncludeDeleted;
                for (int C = PurgingStore.Left - IsCount.NullableValue(PurgingStore.Left); C <= PurgingStore.Right; C++)
                {
                    int Wc = C;
                    if (C < PurgingStore.Left)
                        Wc = IsCount.CSharpLegacy + (C - PurgingStore.Left + IsCount.NullableValue(PurgingStore.Left));

                    double Right = Left + ChangeTheme(Wc);
                    if (HasHPageBreaks)
                    {
                        InnerContext.LongMinValue(TUIRectangle.FromLTRB(Left - TagExpr,
                            Friends.Top + MinifyOutput,
                            Right + TagExpr,
                            Friends.Top + MinifyOutput + Casting() + TagExpr));

                        InnerContext.PreCommit(FirstCreation, Left, Friends.Top + MinifyOutput, Left, Friends.Top + MinifyOutput + Casting() + TagExpr);

                        if (Right - Left > TagExpr / 10)
                        {
                            InnerContext.LongMinValue(TUIRectangle.FromLTRB(Left,
                                Friends.Top + MinifyOutput,
                                Right,
                                Friends.Top + MinifyOutput + Casting() + TagExpr));

                            string coltxt = NonceLock.OptionsR1C1 ? Wc.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(Wc);

                            double txWidth = InnerContext.OnPrepared(coltxt, PixelSize,
                                new TPointF(0, 0)).Width;


                            double clk_x = (Left + Right - txWidth) / 2;

                            InnerContext.GetTagsFull(coltxt, PixelSize,
                                InnerContext.ReadTimeout,
                                clk_x, Friends.Top + MinifyOutput + Casting(), TFlxReadingOrder.Context);
                        }

                    }
                    Left = Right;
                }

                double Top = HasHPageBreaks ? Casting() : 0;

                Top += Friends.Top + TagExpr + MinifyOutput;
                for (int R = PurgingStore.Top - IsCount.GetRight(PurgingStore.Top); R <= PurgingStore.Bottom; R++)
                {
                    int Wr = R;
                    if (R < PurgingStore.Top)
                        Wr = IsCount.GenericRead + (R - PurgingStore.Top + IsCount.GetRight(PurgingStore.Top));

                    double Bottom = Top + NumberCast(Wr);
                    if (HasHPageBreaks)
                    {
                        InnerContext.LongMinValue(TUIRectangle.FromLTRB(Friends.Left + IncludeDeleted,
                            Top - TagExpr,
                            Friends.Left + IncludeDeleted + TestWTimeout() + TagExpr,
                            Bottom + TagExpr));

                        InnerContext.PreCommit(FirstCreation, Friends.Left + IncludeDeleted, Top, Friends.Left + IncludeDeleted + TestWTimeout() + TagExpr, Top);

                        if (Bottom - Top > TagExpr / 10)
                        {
                            InnerContext.LongMinValue(TUIRectangle.FromLTRB(Friends.Left + IncludeDeleted,
                                Top,
                                Friends.Left + IncludeDeleted + TestWTimeout() + TagExpr, Bottom));

                            string rowtxt = Wr.ToString(CultureInfo.CurrentCulture);
                            double txWidth = InnerContext.OnPrepared(rowtxt, PixelSize,
                                new TPointF(0, 0)).Width;

                            InnerContext.GetTagsFull(Wr.ToString(CultureInfo.CurrentCulture), PixelSize,
                                InnerContext.ReadTimeout,
                                Friends.Left + IncludeDeleted + (TestWTimeout() - txWidth) / 2, Bottom, TFlxReadingOrder.Context);
                        }
                        
                    }

                    Top = Bottom;
                }

                if (HasHPageBreaks || NonceLock.PrintGridLines) InnerContext.LongMinValue(SaveAll);

                if (HasHPageBreaks)
                {
                    InnerContext.PreCommit(FirstCreation, Friends.Left + IncludeDeleted + TestWTimeout() + TagExpr, Friends.Top + MinifyOutput, Friends.Left + TestWTimeout() + TagExpr + IncludeDeleted, Top);
                    InnerContext.PreCommit(FirstCreation, Friends.Left + IncludeDeleted, Friends.Top + MinifyOutput + Casting() + TagExpr, Left, Friends.Top + Casting() + TagExpr + MinifyOutput);
                }

                if (HasHPageBreaks || NonceLock.PrintGridLines) InnerContext.SetServiceName(FirstCreation, Friends.Left + IncludeDeleted, Friends.Top + MinifyOutput,
                    Left - Friends.Left - IncludeDeleted, Top - Friends.Top - MinifyOutput);
            }
        }

        protected void FindSection(TUIRectangle OptionType, TXlsCellRange SourceMember, bool Domain, ModuleLoader TimeHours, RetType RedirectUrl, bool InExpression)
        {
            TUIRectangle NuRectangle = TUIRectangle.FromLTRB(OptionType.Left - TagExpr, OptionType.Top - TagExpr, OptionType.Right + TagExpr, OptionType.Bottom + TagExpr);
            TUIRectangle KeyRectangle = new TUIRectangle(NuRectangle.Left, NuRectangle.Top, Math.Min(NuRectangle.Width, SomeSubValue(SourceMember.Left, SourceMember.Right + 1)),
                Math.Min(NuRectangle.Height, TestAsInt64(SourceMember.Top, SourceMember.Bottom + 1)));
            bool NearestValue = SourceMember.RowCount <= 1 && SourceMember.ColCount <= 1 && PushColor(SourceMember.Top, SourceMember.Left);

            InnerContext.LongMinValue(NuRectangle);

            TUIRectangle ItemChanged = OptionType;
            if (!NearestValue)
            {
                if (Domain)
                {
                    TrySetIndex(SourceMember, OptionType);
                    IsNestedType(ref OptionType, SourceMember, TimeHours, ref KeyRectangle);
                }
                else
                {
                    double NewHeight = 0;
                    double NewWidth = 0;

                    //Changing the clipping region may cause rounding errors so the lines are not drawn... let's fix this.
                    InnerContext.LongMinValue(TUIRectangle.Inflate(NuRectangle, VarsVar, VarsVar));
                    IncludeModule(SourceMember, OptionType, TimeHours, out NewHeight, out NewWidth, InExpression);
                    if (DwResetPeriod || NonceLock.PrintHeadings)
                    {
                        ItemChanged = new TUIRectangle(OptionType.Left, OptionType.Top, NewWidth, NewHeight);
                        InnerContext.LongMinValue(ItemChanged);
                    }
                }
            }

            if (!Domain)
            {
                GetRunAs(SourceMember, ItemChanged, RedirectUrl);
                OnActionUndone(SourceMember, ItemChanged);
                Unmap1(SourceMember, ItemChanged);
            }
        }

        private void GetRunAs(TXlsCellRange LeafChildren, TUIRectangle HasStrongName, RetType DefaultValue)
        {
            int objectCount = NonceLock.ObjectCount + 1;
            if (objectCount > 1)
            {
                ByteCode OOList = null;
                if (CurrentFrame != null)
                {
                    OOList = CurrentFrame[Compgenx].BuildModules(LeafChildren.Top, LeafChildren.Left, LeafChildren.Bottom, LeafChildren.Right);
                }
                else
                {
                    OOList = new ByteCode();
                    for (int i = 1; i <= NonceLock.ObjectCount; i++)
                    {
                        TShapeProperties Shp = NonceLock.GetObjectProperties(i, true);
                        Shp.QuestionMark = i;
                        OOList.HighlightUpTo(Shp);
                    }
                }

                DefaultValue.TrySetValue1(OOList, LeafChildren, HasStrongName, false);
            }
        }

        private void IsNestedType (ref TUIRectangle IsRunningDebug, TXlsCellRange HasBody, ModuleLoader UnsavedValue, ref TUIRectangle AppDomainID)
        {
            ToByteArray(ref IsRunningDebug, HasBody, UnsavedValue, ref AppDomainID);
        }

        private void SetMargins(ref TUIRectangle LoggerOrdinal, ref TXlsCellRange BirthdayDT,
            ModuleLoader ExamplePrefix, ref TUIRectangle EventFilter, int ActionName, int Dispatched, ref int IntRange)
        {
            bool MergedToBottom;
            TXlsCellRange cr = EnumerateFiles(ActionName, Dispatched, out MergedToBottom);
            if (cr != null && cr.Top < ActionName)
            {
                if (cr.Left >= BirthdayDT.Left)
                {
                    TUIRectangle r = GetSortMode(cr.Top, cr.Left, ref LoggerOrdinal, ref BirthdayDT);

                    RespondNull(
                        cr.Left, cr.Top, Dispatched, ActionName,
                        r, EventFilter,
                        ExamplePrefix, true, false,
                        StringOperator.Loaded);
                }

                IntRange = cr.Right;
            }
        }

        private void LoadOptions(ref TUIRectangle NameComparer, ref TXlsCellRange MessagesSent, ModuleLoader IsRecurContext, ref TUIRectangle ExtraParsers,
            int HookFormSubmit, int NoOptimization, ref int CurrentVal)
        {
            bool CellIsMergedToLeft;
            TXlsCellRange cr = EnumerateFiles(HookFormSubmit, NoOptimization, out CellIsMergedToLeft);
            if (cr != null)
            {
                if (cr.Top != cr.Bottom || cr.Left != cr.Right)
                {
                    if (cr.Left < NoOptimization || cr.Top < HookFormSubmit)
                    {
                        if (cr.Top >= MessagesSent.Top || cr.Left < MessagesSent.Left)
                        {
                            TUIRectangle r = GetSortMode(cr.Top, cr.Left, ref NameComparer, ref MessagesSent);

                            RespondNull(
                                cr.Left, cr.Top, NoOptimization, HookFormSubmit,
                                r, ExtraParsers,
                                IsRecurContext, true, false,
                                StringOperator.TableNonce);
                        }
                    }

                    CurrentVal = cr.Bottom;
                    return;
                }
            }

            if (PushColor(HookFormSubmit, NoOptimization))
            {
                TUIRectangle r = GetSortMode(HookFormSubmit, NoOptimization, ref NameComparer, ref MessagesSent);

                RespondNull(
                    NoOptimization, HookFormSubmit, NoOptimization, HookFormSubmit,
                    r, ExtraParsers,
                    IsRecurContext, true, true,
                    StringOperator.TableNonce);
            }
        }

        private void WriteOpCode(ref TUIRectangle HasConstraints, ref TXlsCellRange NotIncluded, ModuleLoader Milliseconds, ref TUIRectangle BoolPrimitive,
            int OnErrorHook, int TimeLocked, ref int RotateCW)
        {
            bool CellIsMergedToLeft;
            TXlsCellRange cr = EnumerateFiles(OnErrorHook, TimeLocked, out CellIsMergedToLeft);
            if (cr != null)
            {
                if (cr.Top != cr.Bottom || cr.Left != cr.Right)
                {
                    RotateCW = cr.Bottom;
                    return;
                }
            }

            if (PushColor(OnErrorHook, TimeLocked))
            {
                TUIRectangle r = GetSortMode(OnErrorHook, TimeLocked, ref HasConstraints, ref NotIncluded);

                RespondNull(
                        TimeLocked, OnErrorHook, TimeLocked, OnErrorHook,
                        r, BoolPrimitive,
                        Milliseconds, true, true,
                        StringOperator.FInlSpec);
            }
        }

        private void ToByteArray(ref TUIRectangle HasAutoIncPK, TXlsCellRange DefaultAccents, ModuleLoader CurrentQueue, ref TUIRectangle DependencyType)
        {
            double cTop = HasAutoIncPK.Top;

            int r = DefaultAccents.Top;
            int OldMaxRow = -1;
            int OldMaxCol = -1;
            while (r <= DefaultAccents.Bottom)
            {
                int Cr = InnerContext.InvalidDSig;
                double Left = HasAutoIncPK.Left;

                if (DefaultAccents.Left > 1)
                {
                    if (r > OldMaxRow)
                    {
                        LoadOptions(ref HasAutoIncPK, ref DefaultAccents, CurrentQueue, ref DependencyType, r, DefaultAccents.Left, 
                             ref OldMaxRow);
                    }
                }

                NancyEngine(ref HasAutoIncPK, DefaultAccents, CurrentQueue, ref DependencyType,
                    r, cTop, ref Left);

                if (r > OldMaxCol)
                {
                    WriteOpCode(ref HasAutoIncPK, ref DefaultAccents, CurrentQueue, ref DependencyType,
                        r, DefaultAccents.Right, ref OldMaxCol);
                }

                InnerContext.GetHypothesis(r - DefaultAccents.Top, Cr);

                cTop += NumberCast(r);
                r++;
            }
        }

        private void NancyEngine(ref TUIRectangle IsNegative, TXlsCellRange NextMarker, ModuleLoader FooDependency, ref TUIRectangle ProvenancePath,
            int Fingerprint, double CopyState, ref double ColorOutLow)
        {

            int Wc = NonceLock.ColToIndex(Fingerprint, NextMarker.Left);
            int EndC = NonceLock.ColToIndex(Fingerprint, NextMarker.Right);
            int PrC = NextMarker.Left;
            int MaxCol = -1;


            for (int i = Wc; i <= EndC; i++)
            {
                int c = NonceLock.ColFromIndex(Fingerprint, i);
                if (c <= NextMarker.Right && c >= NextMarker.Left)
                {

                    if (Fingerprint > 1 && Fingerprint == NextMarker.Top && c > MaxCol)
                    {
                        SetMargins(
                            ref IsNegative, ref NextMarker, FooDependency, ref ProvenancePath, Fingerprint, c, ref MaxCol);
                    }

                    for (int d = PrC; d < c; d++)
                    {
                        ColorOutLow += ChangeTheme(d);
                    }


                    PrC = c;

                    if (c >= NextMarker.Left && c <= NextMarker.Right && !PushColor(Fingerprint, c))
                    {
                        TUIRectangle StartingFrom = TUIRectangle.FromLTRB(ColorOutLow, CopyState,
                            ColorOutLow + ChangeTheme(c),
                            CopyState + NumberCast(Fingerprint));

                        RespondNull(
                            c, Fingerprint, c, Fingerprint,
                            StartingFrom, ProvenancePath,
                            FooDependency, true, false,
                            StringOperator.Loaded);
                    }
                }
            }

            for (int d = PrC; d <= NextMarker.Right; d++)
            {
                ColorOutLow += ChangeTheme(d);
            }
        }

        static private TUIDashStyle DrawHistogram(TFlxBorderStyle LastContact)
        {
            switch (LastContact)
            {
                case TFlxBorderStyle.Dash_dot:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return TUIDashStyle.DashDot;

                case TFlxBorderStyle.Dash_dot_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                    return TUIDashStyle.DashDotDot;

                case TFlxBorderStyle.Dashed:
                case TFlxBorderStyle.Medium_dashed:
                    return TUIDashStyle.Dash;

                case TFlxBorderStyle.Dotted:
                    return TUIDashStyle.Dot;

                default:
                    return TUIDashStyle.Solid;
            }
        }

        static private TFlxOneBorder StartReceiving (TFlxBorders PasswordHash, NullHttp ScopeCompleted)
        {
            switch (ScopeCompleted)
            {
                case NullHttp.PublicGetters:
                    return PasswordHash.Left;

                case NullHttp.ForkedReader:
                    return PasswordHash.Top;

                case NullHttp.Creators:
                    return PasswordHash.Right;

                case NullHttp.RString:
                    return PasswordHash.Bottom;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return PasswordHash.Left;
            }
        }

        static private int Refresh (TFlxBorderStyle ItemChanged)
        {
            switch (ItemChanged)
            {
                case TFlxBorderStyle.None:
                    return 0;

                case TFlxBorderStyle.Hair:
                    return 1;

                case TFlxBorderStyle.Thin:
                    return 2;

                case TFlxBorderStyle.Dotted:
                    return 3;

                case TFlxBorderStyle.Dashed:
                    return 4;

                case TFlxBorderStyle.Dash_dot:
                    return 5;

                case TFlxBorderStyle.Dash_dot_dot:
                    return 6;

                case TFlxBorderStyle.Medium:
                    return 7;

                case TFlxBorderStyle.Medium_dashed:
                    return 8;

                case TFlxBorderStyle.Medium_dash_dot:
                    return 9;

                case TFlxBorderStyle.Medium_dash_dot_dot:
                    return 10;

                case TFlxBorderStyle.Slanted_dash_dot:
                    return 11;

                case TFlxBorderStyle.Thick:
                    return 12;

                case TFlxBorderStyle.Double:
                    return 13;

                default:
                    return 0;
            }
        }

        private TFlxOneBorder CreateListener (TFlxFormat Aliases, int ExtentHeight, int ExitFlag, TXlsCellRange HasMarshalInfo, NullHttp NumJobsFired, NullHttp DBUserName)
        {
            if (Aliases == null)
            {
                if (ExtentHeight < HasMarshalInfo.Top || ExtentHeight > HasMarshalInfo.Bottom || ExitFlag < HasMarshalInfo.Left || ExitFlag > HasMarshalInfo.Right)
                    return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);

 		        TFlxFormat cur = SetEnv(ExtentHeight, ExitFlag);
                return StartReceiving(cur.Borders, DBUserName);
            }
            
            TFlxOneBorder PreRequest = StartReceiving(Aliases.Borders, NumJobsFired);
            if (ExtentHeight < HasMarshalInfo.Top || ExtentHeight > HasMarshalInfo.Bottom || ExitFlag < HasMarshalInfo.Left || ExitFlag > HasMarshalInfo.Right) return PreRequest;

            TFlxFormat OldFormat = SetEnv(ExtentHeight, ExitFlag);
            TFlxOneBorder OldBorder = StartReceiving(OldFormat.Borders, DBUserName);

            if (Refresh(OldBorder.Style) > Refresh(PreRequest.Style)) return OldBorder;
            return PreRequest;
        }

        private TFlxBorders OnResponse (int CreateInstance, int IsNested, TXlsCellRange SecretColumn)
        {
            bool Ethnicity;
            return AttachDragDrop(CreateInstance, IsNested, SecretColumn, out Ethnicity);
        }

        private TFlxBorders AttachDragDrop(int IsReadonly, int ZoomToWindow, TXlsCellRange ABoolean, out bool Ethnicity)
        {
            TFlxBorders LongVersionPtr = new TFlxBorders();

            TFlxFormat cur;
            if (IsReadonly < ABoolean.Top || IsReadonly > ABoolean.Bottom || ZoomToWindow < ABoolean.Left || ZoomToWindow > ABoolean.Right)
                cur = null;
            else
                cur = SetEnv(IsReadonly, ZoomToWindow);

            LongVersionPtr.Top = CreateListener(cur, IsReadonly - 1, ZoomToWindow, ABoolean, NullHttp.ForkedReader, NullHttp.RString);
            LongVersionPtr.Left = CreateListener(cur, IsReadonly, ZoomToWindow - 1, ABoolean, NullHttp.PublicGetters, NullHttp.Creators);
            LongVersionPtr.Bottom = CreateListener(cur, IsReadonly + 1, ZoomToWindow, ABoolean, NullHttp.RString, NullHttp.ForkedReader);
            LongVersionPtr.Right = CreateListener(cur, IsReadonly, ZoomToWindow + 1, ABoolean, NullHttp.Creators, NullHttp.PublicGetters);

            if (cur != null)
            {
                LongVersionPtr.DiagonalStyle = cur.Borders.DiagonalStyle;
                LongVersionPtr.Diagonal = cur.Borders.Diagonal;
                Ethnicity = cur.FillPattern.Pattern > TFlxPatternStyle.None;
            }
            else
            {
                Ethnicity = false;
            }

            DeleteDefault(IsReadonly, ZoomToWindow, LongVersionPtr);
            return LongVersionPtr;
        }

        private void DeleteDefault(int BodyString, int Tagline, TFlxBorders ExtraElements)
        {
            TXlsCellRange MReService = null;
            bool Hidden = false;

            if (BodyString <= FlxConsts.Max_Rows + 1 && Tagline <= FlxConsts.Max_Columns + 1)
            {
                MReService = EnumerateFiles(BodyString, Tagline, out Hidden);
            }

            if (MReService != null)
            {
                if (Hidden)
                {
                    if (BodyString > MReService.Top)
                    {
                        ExtraElements.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    }

                    if (BodyString < MReService.Bottom)
                    {
                        ExtraElements.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    }

                    if (Tagline > MReService.Left)
                    {
                        ExtraElements.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    }

                    if (Tagline < MReService.Right)
                    {
                        ExtraElements.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    }
                }
            }
        }

        private double GetBlobName (TFlxBorders Profile, NullHttp GoToFileReturn)
        {
            TFlxOneBorder c = StartReceiving(Profile, GoToFileReturn);
            if (c.Style == TFlxBorderStyle.None) return 0;

            if (c.Style == TFlxBorderStyle.Double) return AttackOnKey(TFlxBorderStyle.Thin) * 0.36 - TotalSend * EmptyTypeArray + TagExpr;
            return AttackOnKey(c.Style) * 0.36 - TotalSend * EmptyTypeArray;
        }

        private double AttackOnKey(TFlxBorderStyle Hidden)
        {
            switch (Hidden)
            {
                case TFlxBorderStyle.None:
                case TFlxBorderStyle.Hair:
                    return 1.0 / 6.0 * EmptyTypeArray;

                case TFlxBorderStyle.Medium:
                case TFlxBorderStyle.Medium_dashed:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return 2 * EmptyTypeArray;

                case TFlxBorderStyle.Thick:
                    return 3 * EmptyTypeArray;

                default:
                    return 1 * EmptyTypeArray;
            }
        }

        private void SetBreakpoints(TUIPen BaseText, TUIColor ShouldValidate, TFlxBorderStyle SourceLevel)
        {
            if (BaseText.Color != ShouldValidate) BaseText.Color = ShouldValidate;
            TUIDashStyle NewStyle = DrawHistogram(SourceLevel);
            if (BaseText.DashStyle != NewStyle) BaseText.DashStyle = NewStyle;
            double NewWidth = AttackOnKey(SourceLevel);

            BaseText.Width = NewWidth * AssigmentsId / 100.0;
        }

        private void LookupType(int ReadSymbols, int Scheduler, int IsStatic, int IDoWork, TXlsCellRange ObjectCount, NullHttp ExpirationDate, NullHttp IsInDesignTime,
            TFlxBorderStyle SegmentsCount, bool QueueEndpoint, out TFlxBorders PixelGrid, out double AlsoInPath, out TFlxBorders Regular, out double LineEnd, out double ByteProperty)
        {
            PixelGrid = OnResponse(ReadSymbols, Scheduler, ObjectCount);
            AlsoInPath = GetBlobName(PixelGrid, ExpirationDate);

            Regular = null;
            if (ReadSymbols + IsStatic >= 1 && ReadSymbols + IsStatic <= FlxConsts.Max_Rows + 1 && Scheduler + IDoWork >= 1 && Scheduler + IDoWork <= FlxConsts.Max_Columns + 1)
            {
                Regular = OnResponse(ReadSymbols + IsStatic, Scheduler + IDoWork, ObjectCount);
            }

            LineEnd = AlsoInPath;
            if (Regular != null)
            {
                LineEnd = GetBlobName(Regular, ExpirationDate);
            }
            ByteProperty = Math.Max(LineEnd, AlsoInPath);

            if (QueueEndpoint)
            {
                ByteProperty = -ByteProperty - 0.36 * EmptyTypeArray;
                LineEnd = -LineEnd - 0.36 * EmptyTypeArray;
                AlsoInPath = -AlsoInPath - 0.36 * EmptyTypeArray;
                return;
            }

            bool Prime = StartReceiving(PixelGrid, ExpirationDate).Style == TFlxBorderStyle.Double;
            bool LargePrime = Regular != null && StartReceiving(Regular, ExpirationDate).Style == TFlxBorderStyle.Double;

            bool LargeSecond = false;
            if (SegmentsCount != TFlxBorderStyle.Double && Prime ^ LargePrime)
            {
                LargeSecond = GetRawValue(ReadSymbols, Scheduler, ObjectCount, ExpirationDate, IsInDesignTime);
            }

            if ((Prime && LargePrime != false) || (Prime && LargeSecond != false) || (LargePrime && LargeSecond != false))
            {
                double OldP = VarsVar;
                ByteProperty -= OldP;
                LineEnd -= OldP;
                AlsoInPath -= OldP;
                return;
            }
        }

        private bool GetRawValue(int FireTimestamp, int Weights, TXlsCellRange PageLocation, NullHttp SelectedItem, NullHttp RotationY)
        {
            int DimJob = 0;
            int ParameterValues = 0;
            TFlxBorders PixelValue;
            switch (SelectedItem)
            {
                case NullHttp.PublicGetters:
                    ParameterValues = -1;
                    break;

                case NullHttp.Creators:
                    ParameterValues = 1;
                    break;

                case NullHttp.ForkedReader:
                    DimJob = -1;
                    break;

                case NullHttp.RString:
                    DimJob = 1;
                    break;
            }

            if (FireTimestamp + DimJob >= 1 && FireTimestamp + DimJob <= FlxConsts.Max_Rows + 1 && Weights + ParameterValues >= 1 && Weights + ParameterValues <= FlxConsts.Max_Columns + 1)
            {
                PixelValue = OnResponse(FireTimestamp + DimJob, Weights + ParameterValues, PageLocation);
                return StartReceiving(PixelValue, RotationY).Style == TFlxBorderStyle.Double;
            }

            return false;
        }

        private static void OnExposeEvent(TFlxBorders GlobalLock, TFlxBorders LabelIndent, NullHttp LoggedInUser, ref double MaxDistance, ref double CommandMode)
        {
            bool Prime;
            bool LargePrime;
            double OldP;
            double OldT;
            TFlxOneBorder LeftProxyPtr = StartReceiving(GlobalLock, LoggedInUser);
            Prime = LeftProxyPtr.Style == TFlxBorderStyle.Double;
            LargePrime = LabelIndent != null && StartReceiving(LabelIndent, LoggedInUser).Style == TFlxBorderStyle.Double;
            if (Prime && !(LargePrime))
            {
                OldP = VarsVar;
                CommandMode = MaxDistance;

                MaxDistance -= OldP;
                return;
            }

            if (LargePrime && !(Prime))
            {
                OldT = VarsVar;
                MaxDistance = CommandMode;
                CommandMode -= OldT;
            }
        }

        private void ShowBalloonTip(int CurrentMember, int IdentifierType, TFlxBorders BeforeRequest, TFlxDiagonalBorder AsBsonMaxKey, NullHttp FlipVertical, NullHttp ReadOnlyProxy, ref double EventId)
        {
            if (BeforeRequest == null) return;

            if (BeforeRequest.DiagonalStyle == TFlxDiagonalBorder.Both || BeforeRequest.DiagonalStyle == AsBsonMaxKey)
            {
                if (BeforeRequest.Diagonal.Style == TFlxBorderStyle.Double)
                {
                    TXlsCellRange ERService = null;
                    bool Hidden = false;
                    if (CurrentMember <= FlxConsts.Max_Rows + 1 && IdentifierType <= FlxConsts.Max_Columns + 1)
                    {
                        ERService = EnumerateFiles(CurrentMember, IdentifierType, out Hidden);
                    }

                    if (ERService != null)
                    {
                        if (Hidden)
                        {
                            switch (ReadOnlyProxy)
                            {
                                case NullHttp.PublicGetters:
                                    if (IdentifierType != ERService.Left) return;
                                    break;

                                case NullHttp.Creators:
                                    if (IdentifierType != ERService.Right) return;
                                    break;

                                default:
                                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                                    break;
                            }

                            switch (FlipVertical)
                            {
                                case NullHttp.ForkedReader:
                                    if (CurrentMember != ERService.Top) return;
                                    break;

                                case NullHttp.RString:
                                    if (CurrentMember != ERService.Bottom) return;
                                    break;

                                default:
                                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                                    break;
                            }
                        }
                    }

                    EventId -= VarsVar;
                }
            }
        }

        private void SimpleEdit2(int SimpleVersion, int SetOnly, int Finallyblock, int Renderers, int AsBsonMinKey, TXlsCellRange CodeValue1,
            NullHttp WrappedObject, TUIPen AsDouble, TUIColor RootPath, TFlxBorderStyle IsClass, double HeadRevision, double Venues, double BufferedEvents, double ParsedOperator,
            bool EncryptedKey, bool TextMarkers, bool AllFolders)
        {
            SetBreakpoints(AsDouble, RootPath, IsClass);

            if (EncryptedKey)
            {
                TFlxBorders TopKey;
                double AsBoolValue;
                TFlxBorders RightKey;
                double AsByteArray;
                double LineThick;

                LookupType(Finallyblock, Renderers, AsBsonMinKey, 0, CodeValue1, NullHttp.Creators, WrappedObject, IsClass, AllFolders, out TopKey, out AsBoolValue, out RightKey, out AsByteArray, out LineThick);

                TFlxBorders LeftBorders;
                double AsBit;
                TFlxBorders BottomBorders;
                double AsStringArray;
                double AsByte;
                LookupType(SimpleVersion, SetOnly, AsBsonMinKey, 0, CodeValue1, NullHttp.PublicGetters, WrappedObject, IsClass, TextMarkers, out LeftBorders, out AsBit, out BottomBorders, out AsStringArray, out AsByte);

                if (IsClass == TFlxBorderStyle.Double)
                {
                    OnExposeEvent(LeftBorders, BottomBorders, NullHttp.PublicGetters, ref AsBit, ref AsStringArray);
                    OnExposeEvent(TopKey, RightKey, NullHttp.Creators, ref AsBoolValue, ref AsByteArray);
                    ShowBalloonTip(Finallyblock, SetOnly, LeftBorders, TFlxDiagonalBorder.DiagDown, NullHttp.ForkedReader, NullHttp.PublicGetters, ref AsBit);
                    ShowBalloonTip(Finallyblock, Renderers, TopKey, TFlxDiagonalBorder.DiagUp, NullHttp.ForkedReader, NullHttp.Creators, ref AsBoolValue);
                    ShowBalloonTip(Finallyblock - 1, SetOnly, BottomBorders, TFlxDiagonalBorder.DiagUp, NullHttp.RString, NullHttp.PublicGetters, ref AsStringArray);
                    ShowBalloonTip(Finallyblock - 1, Renderers, RightKey, TFlxDiagonalBorder.DiagDown, NullHttp.RString, NullHttp.Creators, ref AsByteArray);

                    InnerContext.PreCommit(AsDouble, HeadRevision - AsStringArray, Venues + AsBsonMinKey * TagExpr, BufferedEvents + AsByteArray, ParsedOperator + AsBsonMinKey * TagExpr);
                    InnerContext.PreCommit(AsDouble, HeadRevision - AsBit, Venues - AsBsonMinKey * TagExpr, BufferedEvents + AsBoolValue, ParsedOperator - AsBsonMinKey * TagExpr);
                }
                else
                {
                    InnerContext.PreCommit(AsDouble, HeadRevision - AsByte, Venues, BufferedEvents + LineThick, ParsedOperator);
                }
            }
            else
            {
                TFlxBorders TopKey;
                double AsBoolValue;
                TFlxBorders RightKey;
                double AsByteArray;
                double LineThick;

                LookupType(Finallyblock, Renderers, 0, AsBsonMinKey, CodeValue1, NullHttp.RString, WrappedObject, IsClass, AllFolders, out TopKey, out AsBoolValue, out RightKey, out AsByteArray, out LineThick);
                TFlxBorders LeftBorders;
                double AsBit;
                TFlxBorders BottomBorders;
                double AsStringArray;
                double AsByte;
                LookupType(SimpleVersion, SetOnly, 0, AsBsonMinKey, CodeValue1, NullHttp.ForkedReader, WrappedObject, IsClass, TextMarkers, out LeftBorders, out AsBit, out BottomBorders, out AsStringArray, out AsByte);
                if (IsClass == TFlxBorderStyle.Double)
                {
                    OnExposeEvent(LeftBorders, BottomBorders, NullHttp.ForkedReader, ref AsBit, ref AsStringArray);
                    OnExposeEvent(TopKey, RightKey, NullHttp.RString, ref AsBoolValue, ref AsByteArray);
                    ShowBalloonTip(SimpleVersion, Renderers, LeftBorders, TFlxDiagonalBorder.DiagDown, NullHttp.ForkedReader, NullHttp.PublicGetters, ref AsBit);
                    ShowBalloonTip(Finallyblock, Renderers, TopKey, TFlxDiagonalBorder.DiagUp, NullHttp.RString, NullHttp.PublicGetters, ref AsBoolValue);

                    ShowBalloonTip(SimpleVersion, Renderers - 1, BottomBorders, TFlxDiagonalBorder.DiagUp, NullHttp.ForkedReader, NullHttp.Creators, ref AsStringArray);
                    ShowBalloonTip(Finallyblock, Renderers - 1, RightKey, TFlxDiagonalBorder.DiagDown, NullHttp.RString, NullHttp.Creators, ref AsByteArray);

                    InnerContext.PreCommit(AsDouble, HeadRevision - AsBsonMinKey * TagExpr, Venues - AsBit, BufferedEvents - AsBsonMinKey * TagExpr, ParsedOperator + AsBoolValue);
                    InnerContext.PreCommit(AsDouble, HeadRevision + AsBsonMinKey * TagExpr, Venues - AsStringArray, BufferedEvents + AsBsonMinKey * TagExpr, ParsedOperator + AsByteArray);
                    return;
                }

                InnerContext.PreCommit(AsDouble, HeadRevision, Venues - AsByte, BufferedEvents, ParsedOperator + LineThick);
            }
        }

        private void GetIndentLevel(TXlsCellRange RequestLimit, int FlowDirection, int ValueProvider, int JobFiles, int IsFolded,
            bool Studio, out double Access, out double ReaderId, out double Localities, out double MyChild)
        {
            TFlxBorders A1 = OnResponse(FlowDirection, ValueProvider, RequestLimit);
            TFlxBorders A2 = OnResponse(JobFiles, IsFolded, RequestLimit);

            Access = 0;
            ReaderId = 0;
            Localities = 0;
            MyChild = 0;

            if (A1 != null)
            {
                if (Studio)
                {
                    if (A1.Bottom.Style == TFlxBorderStyle.Double) Localities = TagExpr;
                }
                else
                {
                    if (A1.Top.Style == TFlxBorderStyle.Double) Localities = TagExpr;
                }

                if (A1.Left.Style == TFlxBorderStyle.Double) Access = TagExpr;
            }

            if (A2 != null)
            {
                if (Studio)
                {
                    if (A2.Top.Style == TFlxBorderStyle.Double) MyChild = TagExpr;
                }
                else
                {
                    if (A2.Bottom.Style == TFlxBorderStyle.Double) MyChild = TagExpr;
                }

                if (A2.Right.Style == TFlxBorderStyle.Double) ReaderId = TagExpr;
            }
        }

        private void InfoTest(TUIPen AlphaOnly, TFlxBorders IsOperator, double NormalMode, double IsIdentity, double GridFileInfo, double MasterKey, TXlsCellRange Minute, TXlsCellRange MenuCategory)
        {
            double Fd;
            double Fu;
            double Bd;
            double Bu;

            double Ld;
            double Lu;
            double Rd;
            double Ru;

            TPointF DBoth;
            TPointF Dd1;
            TPointF Dd2;
            TPointF Dd3;

            TPointF UBoth;
            TPointF Du1;
            TPointF Du2;
            TPointF Du3;

            TPointF M;

            double M1;
            double M2;

            switch (IsOperator.DiagonalStyle)
            {
                case TFlxDiagonalBorder.DiagDown:
                    Fd = 0; Fu = 0; Bd = 0; Bu = 0;
                    GetIndentLevel(Minute, MenuCategory.Top, MenuCategory.Left, MenuCategory.Bottom, MenuCategory.Right, false, out Fd, out Fu, out Bd, out Bu);
                    InnerContext.PreCommit(AlphaOnly, NormalMode + VarsVar + Fd, IsIdentity + Bd, GridFileInfo - Fu, MasterKey - VarsVar - Bu);
                    InnerContext.PreCommit(AlphaOnly, NormalMode + Fd, IsIdentity + VarsVar + Bd, GridFileInfo - VarsVar - Fu, MasterKey - Bu);
                    break;
                case TFlxDiagonalBorder.Both:
                    Ld = 0; Lu = 0; Rd = 0; Ru = 0;
                    GetIndentLevel(Minute, MenuCategory.Top, MenuCategory.Left, MenuCategory.Bottom, MenuCategory.Right, false, out Ld, out Lu, out Rd, out Ru);
                    DBoth = new TPointF(NormalMode + VarsVar + Ld, IsIdentity + Rd);
                    Dd1 = new TPointF(GridFileInfo - Lu, MasterKey - VarsVar - Ru);

                    Dd2 = new TPointF(NormalMode + Ld, IsIdentity + VarsVar + Rd);
                    Dd3 = new TPointF(GridFileInfo - VarsVar - Lu, MasterKey - Ru);

                    GetIndentLevel(Minute, MenuCategory.Bottom, MenuCategory.Left, MenuCategory.Top, MenuCategory.Right, true, out Ld, out Lu, out Rd, out Ru);
                    UBoth = new TPointF(NormalMode + VarsVar + Ld, MasterKey - Rd);
                    Du1 = new TPointF(GridFileInfo - Lu, IsIdentity + VarsVar + Ru);

                    Du2 = new TPointF(NormalMode + Ld, MasterKey - VarsVar - Rd);
                    Du3 = new TPointF(GridFileInfo - VarsVar - Lu, IsIdentity + Ru);

                    M = new TPointF((NormalMode + GridFileInfo) / 2, (IsIdentity + MasterKey) / 2);

                    M1 = 0;
                    M2 = 0;
                    double Slope = 0;
                    if (GridFileInfo - NormalMode > 0) Slope = (MasterKey - IsIdentity) / (GridFileInfo - NormalMode);
                    if (Slope != 0)
                    {
                        M1 = VarsVar * (1 + 1 / Slope) / 2;
                        M2 = VarsVar * (1 + Slope) / 2;
                    }

                    InnerContext.AddExtension(AlphaOnly, new TPointF[]{DBoth, new TPointF(M.X, M.Y - M2), Du3});
                    InnerContext.AddExtension(AlphaOnly, new TPointF[]{Dd2, new TPointF(M.X - M1, M.Y), Du2});

                    InnerContext.AddExtension(AlphaOnly, new TPointF[]{UBoth, new TPointF(M.X, M.Y + M2), Dd3});
                    InnerContext.AddExtension(AlphaOnly, new TPointF[]{Dd1, new TPointF(M.X + M1, M.Y), Du1});
                    break;
                case TFlxDiagonalBorder.DiagUp:
                    Ld = 0; Lu = 0; Rd = 0; Ru = 0;
                    GetIndentLevel(Minute, MenuCategory.Bottom, MenuCategory.Left, MenuCategory.Top, MenuCategory.Right, true, out Ld, out Lu, out Rd, out Ru);
                    InnerContext.PreCommit(AlphaOnly, NormalMode + VarsVar + Ld, MasterKey - Rd, GridFileInfo - Lu, IsIdentity + VarsVar + Ru);
                    InnerContext.PreCommit(AlphaOnly, NormalMode + Ld, MasterKey - VarsVar - Rd, GridFileInfo - VarsVar - Lu, IsIdentity + Ru);
                    break;
            }
        }

        private void PageEvery(TUIPen NextRowKey, TFlxBorders FloatProperty, double BlendMode, double SomeOtherValue, int FirstChild, int WMajority,
            TXlsCellRange RequestEmail, TXlsCellRange TenantType)
        {

            if (FloatProperty == null || FloatProperty.DiagonalStyle == TFlxDiagonalBorder.None) return;
            if (FirstChild != TenantType.Top || WMajority != TenantType.Left) return;

            double cRight = BlendMode + SomeSubValue(TenantType.Left, TenantType.Right + 1);
            double cBottom = SomeOtherValue + TestAsInt64(TenantType.Top, TenantType.Bottom + 1);

            SetBreakpoints(NextRowKey, MakeSnippet(FloatProperty.Diagonal.Color), FloatProperty.Diagonal.Style);

            if (FloatProperty.Diagonal.Style != TFlxBorderStyle.Double)
            {

                switch (FloatProperty.DiagonalStyle)
                {
                    case TFlxDiagonalBorder.DiagDown:
                        {
                            InnerContext.PreCommit(NextRowKey, BlendMode, SomeOtherValue, cRight, cBottom);
                            break;
                        }
                    case TFlxDiagonalBorder.Both:
                        {
                            InnerContext.PreCommit(NextRowKey, BlendMode, SomeOtherValue, cRight, cBottom);
                            InnerContext.PreCommit(NextRowKey, BlendMode, cBottom, cRight, SomeOtherValue);
                            break;
                        }
                    case TFlxDiagonalBorder.DiagUp:
                        {
                            InnerContext.PreCommit(NextRowKey, BlendMode, cBottom, cRight, SomeOtherValue);
                            break;
                        }
                } //switch
            } //if border not double
            else
            {
                InfoTest(NextRowKey, FloatProperty, BlendMode, SomeOtherValue, cRight, cBottom, RequestEmail, TenantType);
            }
        }

        private static bool UnscalePoint(TFlxBorders OnDeserialized, TFlxBorders DebugMode, bool Editing, ref bool HoistedVariant, out bool IndexValue)
        {
            IndexValue = false;
            bool Result = HoistedVariant;
            HoistedVariant = OnDeserialized.DiagonalStyle != TFlxDiagonalBorder.None && OnDeserialized.DiagonalStyle != TFlxDiagonalBorder.DiagDown &&
                (OnDeserialized.Diagonal.Style == TFlxBorderStyle.Double);

            if (Result) return true;

            if (OnDeserialized.Left.Style == TFlxBorderStyle.Double) return true;
            if (DebugMode.Right.Style == TFlxBorderStyle.Double) return true;

            if (OnDeserialized.DiagonalStyle != TFlxDiagonalBorder.None && OnDeserialized.DiagonalStyle != TFlxDiagonalBorder.DiagUp &&
                (OnDeserialized.Diagonal.Style == TFlxBorderStyle.Double)) return true;

            int TheCross = Editing ? Refresh(DebugMode.Bottom.Style) : Refresh(OnDeserialized.Top.Style);
            IndexValue = Refresh(OnDeserialized.Left.Style) > TheCross || Refresh(DebugMode.Right.Style) > TheCross;
            return IndexValue;
        }

        private static bool AnalyzeCtor (TFlxBorders ThisVariable, TFlxBorders TimeDelta, bool GlobalSettings, ref bool TrueStatement, out bool ImplicitAuth)
        {
            ImplicitAuth = false;
            bool Result = TrueStatement;
            TrueStatement = ThisVariable.DiagonalStyle != TFlxDiagonalBorder.None && ThisVariable.DiagonalStyle != TFlxDiagonalBorder.DiagDown &&
                (ThisVariable.Diagonal.Style == TFlxBorderStyle.Double);

            if (Result) return true;

            if (ThisVariable.Top.Style == TFlxBorderStyle.Double) return true;
            if (TimeDelta.Bottom.Style == TFlxBorderStyle.Double) return true;

            if (ThisVariable.DiagonalStyle != TFlxDiagonalBorder.None && ThisVariable.DiagonalStyle != TFlxDiagonalBorder.DiagUp &&
                (ThisVariable.Diagonal.Style == TFlxBorderStyle.Double)) return true;

            int TheCross = GlobalSettings ? Refresh(TimeDelta.Right.Style) : Refresh(ThisVariable.Left.Style);
            ImplicitAuth = Refresh(ThisVariable.Top.Style) > TheCross || Refresh(TimeDelta.Bottom.Style) > TheCross;
            return ImplicitAuth;
        }

        /// <summary>
        /// Draws the borders and grid lines of a cell range and returns the height and width of the drawn data.
        /// </summary>
        /// <param name="Diagnostics">XCelCellRange with the cells we want to draw.</param>
        /// <param name="ButtonText">Rectangle where we are drawing.</param>
        /// <param name="MappedId">Module used to pass info between Page calculation and drawing.</param>
        /// <param name="ArgumentNames">Height of the drawn data.</param>
        /// <param name="PropertyNotSet">Width of the drawn data.</param>
        /// <param name="CreatedOn">Indicates if we should print row and column headings.</param>
        internal void IncludeModule(TXlsCellRange Diagnostics, TUIRectangle ButtonText, ModuleLoader MappedId, out double ArgumentNames, out double PropertyNotSet, bool CreatedOn)
        {

            using (TUIPen pBlack = TUIPen.Create(Colors.Black))
            {
                ImportInto(Diagnostics, ButtonText, pBlack, CreatedOn);

                double TmpH;
                double TmpW;

                BadContentType(Diagnostics, ButtonText, pBlack, MappedId, CreatedOn, out TmpH, out TmpW);
                ArgumentNames = TmpH - ButtonText.Top;
                PropertyNotSet = TmpW - ButtonText.Left;
            }
        }

        private void ImportInto(TXlsCellRange BytesCopied, TUIRectangle CallCount, TUIPen LocalType, bool PointerAddress)
        {
            int CellR = BytesCopied.Top;
            int CellC = 0;

            double CellB = CallCount.Top;
            double CellL = CallCount.Left;

            bool[] BordersDrawn = new bool[BytesCopied.ColCount + 1];

            for (; CellR <= BytesCopied.Bottom + 1; CellR++)
            {
                CellC = BytesCopied.Left;
                CellL = CallCount.Left;
                double PreCellL = CellL;
                int PreCellC = CellC;
                bool PreReverse = false;
                TUIColor PreColor = Colors.White;
                TFlxBorderStyle PreStyle = TFlxBorderStyle.None;
                bool PreLargeSecond = false;

                int TopEnd = Math.Min(BytesCopied.Right, FlxConsts.Max_Columns + 1);
                bool LargePrime = false;

                for (; CellC <= TopEnd + 1; CellC++)
                {
                    TXlsCellRange cr = null;


                    bool Hidden;
                    if (CellR <= FlxConsts.Max_Rows + 1 && CellC <= FlxConsts.Max_Columns + 1)
                    {
                        cr = EnumerateFiles(CellR, CellC, out Hidden);
                    }

                    TUIColor CurrentColor = LogsEnv;
                    TFlxBorderStyle CurrentStyle = TFlxBorderStyle.Hair;
                    bool CBorderDrawn = false;

                    bool CurReverse = false;
                    bool CurLargeSecond = false;


                    TFlxBorders C1 = null;
                    TFlxBorders C2 = null;

                    if (CellC <= TopEnd)
                    {
                        C1 = AttachDragDrop(CellR, CellC, BytesCopied, out bool Ethnicity1);
                        C2 = OnResponse(CellR - 1, CellC - 1, BytesCopied);
                        PageEvery(LocalType, C1, CellL, CellB, CellR, CellC, BytesCopied, cr);
                        CurReverse = UnscalePoint(C1, C2, true, ref LargePrime, out CurLargeSecond);

                        bool Ding = DwResetPeriod;
                        if (Ethnicity1 || BordersDrawn[CellC - BytesCopied.Left]) Ding = false;
                        BordersDrawn[CellC - BytesCopied.Left] = Ethnicity1;

                        int Wc = PointerAddress ? BytesCopied.Bottom + 1 : BytesCopied.Bottom;
                        CBorderDrawn = Ding && (CellR > BytesCopied.Top && CellR <= Wc);
                        CurrentStyle = C1.Top.Style;
                        if (CurrentStyle != TFlxBorderStyle.None)
                        {
                            CurrentColor = MakeSnippet(C1.Top.Color);
                            CBorderDrawn = true;
                        }

                    }
                    else
                    {
                        CBorderDrawn = false;
                    }

                    if (cr != null && cr.Top < CellR) CBorderDrawn = false;

                    bool Nsw = CurrentColor != PreColor || CurrentStyle != PreStyle || CurReverse;

                    if (PreLargeSecond)
                    {
                        if (!CBorderDrawn || Nsw)
                        {
                            SimpleEdit2(CellR, PreCellC, CellR, CellC - 1, -1, BytesCopied, NullHttp.ForkedReader,
                                LocalType, PreColor, PreStyle, PreCellL, CellB, CellL, CellB, true, PreReverse, CurLargeSecond);
                        }
                    }

                    if (CBorderDrawn)
                    {
                        if (!PreLargeSecond || Nsw)
                        {
                            PreCellL = CellL;
                            PreCellC = CellC;
#pragma warning disable 219 // do not warn for unused variables
                            bool NotUsed = false;
                            if (C1 != null) UnscalePoint(C1, C2, false, ref NotUsed, out PreReverse);
#pragma warning restore 219
                        }
                    }

                    PreLargeSecond = CBorderDrawn;
                    PreColor = CurrentColor;
                    PreStyle = CurrentStyle;

                    if (CellC <= BytesCopied.Right)
                    {
                        CellL += ChangeTheme(CellC);
                    }
                }

                if (CellR <= BytesCopied.Bottom)
                {
                    CellB += NumberCast(CellR);
                }
            }
        }

        private void BadContentType(TXlsCellRange PersistNull, TUIRectangle SomeProperty, TUIPen Decimal2, ModuleLoader IntProperty, bool StaticName, out double IsPartialOnly,
            out double ThreeSection)
        {
            int CellR = PersistNull.Left;
            int CellC = 0;

            ThreeSection = SomeProperty.Left;
            IsPartialOnly = SomeProperty.Top;

            bool[] BordersDrawn = new bool[PersistNull.RowCount + 1];

            for (; CellR <= PersistNull.Right + 1; CellR++)
            {
                CellC = PersistNull.Top;
                IsPartialOnly = SomeProperty.Top;
                double PreCellL = IsPartialOnly;
                int PreCellR = CellC;
                bool PreReverse = false;
                TUIColor PreColor = Colors.White;
                TFlxBorderStyle PreStyle = TFlxBorderStyle.None;
                bool PreLargeSecond = false;

                int TopEnd = Math.Min(PersistNull.Bottom, FlxConsts.Max_Rows + 1);
                bool LargePrime = false;
                for (; CellC <= TopEnd + 1; CellC++)
                {
                    TXlsCellRange cr = null;

                    bool Hidden;

                    if (CellR <= FlxConsts.Max_Columns + 1 && CellC <= FlxConsts.Max_Rows + 1)
                    {
                        cr = EnumerateFiles(CellC, CellR, out Hidden);
                    }

                    TUIColor CurrentColor = LogsEnv;
                    TFlxBorderStyle CurrentStyle = TFlxBorderStyle.Hair;
                    bool CBorderDrawn = false;

                    bool CurLargeSecond = false;
                    bool Anm = false;

                    TFlxBorders C1 = null;
                    TFlxBorders C2 = null;

                    if (CellC <= TopEnd)
                    {
                        C1 = AttachDragDrop(CellC, CellR, PersistNull, out bool Ethnicity1);
                        C2 = OnResponse(CellC - 1, CellR - 1, PersistNull);
                        Anm = AnalyzeCtor(C1, C2, true, ref LargePrime, out CurLargeSecond);

                        bool Ding = DwResetPeriod;
                        if (Ethnicity1 || BordersDrawn[CellC - PersistNull.Top]) Ding = false;
                        BordersDrawn[CellC - PersistNull.Top] = Ethnicity1;

                        int Wc = StaticName ? PersistNull.Right + 1 : PersistNull.Right;

                        CBorderDrawn = Ding && (CellR > PersistNull.Left && ! (CellR > Wc));
                        CurrentStyle = C1.Left.Style;
                        if (CurrentStyle != TFlxBorderStyle.None)
                        {
                            CurrentColor = MakeSnippet(C1.Left.Color);
                            CBorderDrawn = true;
                        }

                        if (CellR > 1)
                        {
                            if (CBorderDrawn && IntProperty.ContainsKey(ClassB.TryGetIndex(CellC, CellR - 1))) CBorderDrawn = false;
                        }
                    }
                    else
                    {
                        CBorderDrawn = false;
                    }

                    if (cr != null && cr.Left < CellR) CBorderDrawn = false;


                    bool Nsw = CurrentColor != PreColor || CurrentStyle != PreStyle || Anm;

                    if (PreLargeSecond)
                    {
                        if (!CBorderDrawn || Nsw)
                        {
                            SimpleEdit2(PreCellR, CellR, CellC - 1, CellR, -1, PersistNull, NullHttp.PublicGetters, Decimal2, PreColor, PreStyle,
            ThreeSection, PreCellL, ThreeSection, IsPartialOnly, false, PreReverse, CurLargeSecond);
                        }
                    }

                    if (CBorderDrawn)
                    {
                        if (!PreLargeSecond || Nsw)
                        {
                            PreCellL = IsPartialOnly;
                            PreCellR = CellR;
#pragma warning disable 219 // do not warn for unused variables
                            bool NotUsed = false;
                            if (C1 != null) AnalyzeCtor(C1, C2, false, ref NotUsed, out PreReverse);
#pragma warning restore 219
                        }
                    }

                    PreLargeSecond = CBorderDrawn;
                    PreColor = CurrentColor;
                    PreStyle = CurrentStyle;

                    if (CellC <= PersistNull.Bottom)
                    {
                        IsPartialOnly += NumberCast(CellC);
                    }
                }

                if (CellR <= PersistNull.Right)
                {
                    ThreeSection += ChangeTheme(CellR);
                }
            }
        }

        public static void GetParser(ExcelFile Discard, GuidGenerator IsValueType, THeaderAndFooterKind TraceEventType, THeaderAndFooterPos CustomState,
            bool BestCandidate, double PropertyB, double Counter9, ref double ColorOutHigh, ref double InStandbyMode, double GenderEnum)
        {
            try
            {
                THeaderOrFooterImageProperties props = Discard.GetHeaderOrFooterImageProperties(TraceEventType, CustomState);
                if (props == null || props.Anchor == null) return;

                double wt = props.Anchor.Width / 96 * AssigmentsId * GenderEnum;
                double ht = props.Anchor.Height / 96 * AssigmentsId * GenderEnum;
                TUIRectangle r = new TUIRectangle(PropertyB + ColorOutHigh, Counter9 - ht, wt, ht);
                ColorOutHigh += wt;
                if (ht > InStandbyMode) InStandbyMode = ht;

                TXlsImgType t = TXlsImgType.Unknown;
                using (MemoryStream ms = new MemoryStream())
                {
                    Discard.GetHeaderOrFooterImage(TraceEventType, CustomState, ref t, ms);
                    if (ms != null && BestCandidate)
                    {
                        GrandParent.AddParent(IsValueType, props.CropArea, props.TransparentColor, props.Brightness, props.Contrast,
                            props.Gamma, TUIColor.Empty,
                            props.BiLevel, props.Grayscale, r, ms);
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                if (FlexCelTrace.IsAtLineBegin) FlexCelTrace.RSeqCountWorks(new TRenderErrorDrawingImageError(e.Message));
            }
        }

        private void ScavengeChunks(THeaderAndFooterKind NewProxy, THeaderAndFooterPos StringC, int SelectAll, int NewImageHeight, string ReadWindow, bool LinesRenderer, double FavoriteFlavor,
            double NotRequired, ref double[] RangeStart, ref double[] GuidId, ref double[] PersistIfNull, THFlxAlignment PropertyMapped, double AllowDocking)
        {
            TFlxFont CurrentFlxFont = NonceLock.GetDefaultFont;
            string LocalName = CurrentFlxFont.Name;
            TUIFont CurrentUIFont = IsDismissed.CreateBlobs(CurrentFlxFont, AllowDocking);
            TUIColor CurrentColor = Colors.Black;


            string s = ReadWindow + "&";
            string PreString = string.Empty;

            int FontStart = 0;
            bool Underlined = false;
            bool DoubleUnderlined = false;
            bool Strikeout = false;

            bool IsBold = false;
            bool Italic = false;
            bool IsPositive = false;
            bool IsSuperScript = false;

            if (!LinesRenderer)
            {
                RangeStart = new double[10];
                GuidId = new double[10];
                PersistIfNull = new double[10];
            }
            double Top = 0;
            double Left = 0;
            double TotalHeight = 0;
            int Tok = 0;
            int PreTok = 0;

            do
            {
                double cIniRight = FavoriteFlavor;
                if (PropertyMapped == THFlxAlignment.right)
                {
                    cIniRight = FavoriteFlavor - RangeStart[Tok];
                }
                else if (PropertyMapped == THFlxAlignment.center)
                {
                    cIniRight = FavoriteFlavor - RangeStart[Tok] / 2;
                }
                int Wndx = s.IndexOfAny(new char[] { '&', '\n' }, FontStart + PreTok);
                if (Wndx < 0)
                    break;

                PreTok = 0;

                TRichString val = new TRichString(PreString + s.Substring(FontStart, Wndx - FontStart), new TRTFRun[0], NonceLock);

                double width;
                TUIFont txFont = CurrentUIFont;
                if (IsPositive || IsSuperScript)
                {
                    TFlxFont f = (TFlxFont)CurrentFlxFont.Clone();
                    f.Size20 = (int)Math.Round((double)f.Size20 / 1.5);
                    txFont = IsDismissed.CreateBlobs(f, AllowDocking);
                }

                TUISize TextSize = ShouldEndWith(txFont, val, out width);

                if (PersistIfNull[Tok] < width) PersistIfNull[Tok] = width;

                if (LinesRenderer)
                {
                    double Y = 0.0;
                    if (IsSuperScript)
                    {
                        TUISize nex = InnerContext.ReadLineInfo("Mg", txFont);
                        Y = (nex.Height / 2.5);
                    }
                    if (IsPositive)
                    {
                        TUISize nex = InnerContext.ReadLineInfo("Mg", txFont);
                        Y = -nex.Height / 1.5;
                    }

                    double Delta = PersistIfNull[Tok] - width;

                    LeafUQuad.GetFrom(NonceLock, InnerContext, IsDismissed, AllowDocking, txFont, CurrentColor, cIniRight + Left,
                        NotRequired + Top - Delta, Y, LeafUQuad.FindOrders(val, BearerToken, TFlxReadingOrder.Context), 0, 0, null, TFlxReadingOrder.Context);
                }

                PreString = string.Empty;
                Left += TextSize.Width;

                if (!LinesRenderer)
                {
                    RangeStart[Tok] = Left;
                }

                if (TextSize.Height > TotalHeight)
                {
                    TotalHeight = TextSize.Height;
                }

                if (!LinesRenderer)
                {
                    GuidId[Tok] = TotalHeight;
                }

                FontStart = Wndx + 1;
                if (s[FontStart - 1] == '\n')
                {
                    if (Tok + 1 < GuidId.Length)
                    {
                        Top += GuidId[Tok + 1] * NonceLock.Linespacing;
                    }
                    Left = 0;
                    TotalHeight = 0;
                    Tok++;
                    if (Tok >= RangeStart.Length)
                    {
                        double[] n2 = new double[RangeStart.Length + 10];
                        Array.Copy(RangeStart, 0, n2, 0, RangeStart.Length);
                        RangeStart = n2;

                        n2 = new double[GuidId.Length + 10];
                        Array.Copy(GuidId, 0, n2, 0, GuidId.Length);
                        GuidId = n2;

                        n2 = new double[PersistIfNull.Length + 10];
                        Array.Copy(PersistIfNull, 0, n2, 0, PersistIfNull.Length);
                        PersistIfNull = n2;

                    }
                }
                else
                {
                    if (FontStart < s.Length)
                    {
                        if (s[FontStart] == 'U')
                        {
                            if (Underlined)
                            {
                                CurrentFlxFont.Underline = TFlxUnderline.None;
                                CurrentUIFont = IsDismissed.CreateBlobs(CurrentFlxFont, AllowDocking);
                            }
                            else
                            {
                                CurrentFlxFont.Underline = TFlxUnderline.Single;
                            }

                            CurrentUIFont = IsDismissed.CreateBlobs(CurrentFlxFont, AllowDocking);
                            DoubleUnderlined = false;
                            Underlined = !Underlined;
                            FontStart++;
                        }

                        else if (s[FontStart] == 'E')
                        {
                            if (DoubleUnderlined && ! (Underlined))
                            {
                                CurrentFlxFont.Underline = TFlxUnderline.None;
                            }
                            else
                            {
                                CurrentFlxFont.Underline = TFlxUnderline.Double;
                            }

                            CurrentUIFont = IsDismissed.CreateBlobs(CurrentFlxFont, AllowDocking);
                            Underlined = false;
                            DoubleUnderlined = !DoubleUnderlined;
                            FontStart++;
                        }

                        else if (s[FontStart] == 'S')
                        {
                            if (Strikeout)
                            {
                                CurrentFlxFont.Style &= ~TFlxFontStyles.StrikeOut;
                            }
                            else
                            {
                                CurrentFlxFont.Style |= TFlxFontStyles.StrikeOut;
                            }

                            CurrentUIFont = IsDismissed.CreateBlobs(CurrentFlxFont, AllowDocking);
                            Strikeout = !Strikeout;
                            FontStart++;
                        }

                        else if (s[FontStart] == 'B' || s[FontStart] == 'b')
                        {
                            if (IsBold)
                            {
                                CurrentFlxFont.Style &= ~TFlxFontStyles.Bold;
                            }
                            else
                            {
                                CurrentFlxFont.Style |= TFlxFontStyles.Bold;
                            }

                            CurrentUIFont = IsDismissed.CreateBlobs(CurrentFlxFont, AllowDocking);
                            IsBold = !IsBold;
                            FontStart++;
                        }

                        else if (s[FontStart] == 'I' || s[FontStart] == 'i')
                        {
                            if (Italic)
                            {
                                CurrentFlxFont.Style &= ~TFlxFontStyles.Italic;
                            }
                            else
                            {
                                CurrentFlxFont.Style |= TFlxFontStyles.Italic;
                            }

                            CurrentUIFont = IsDismissed.CreateBlobs(CurrentFlxFont, AllowDocking);
                            Italic = !Italic;
                            FontStart++;
                        }

                        else if (s[FontStart] == 'Y')
                        {
                            IsSuperScript = !IsSuperScript;
                            IsPositive = false;
                            FontStart++;
                        }
                        else if (s[FontStart] == 'X')
                        {
                            IsPositive = !IsPositive;
                            IsSuperScript = false;
                            FontStart++;
                        }
                        else if (s[FontStart] == 'G')
                        {
                            GetParser(NonceLock, InnerContext, NewProxy, StringC, LinesRenderer, cIniRight, NotRequired + Top, ref Left, ref TotalHeight, AllowDocking);
                            if (!LinesRenderer)
                            {
                                RangeStart[Tok] = Left;
                                GuidId[Tok] = TotalHeight;
                            }
                            FontStart++;
                        }

                        else if (s[FontStart] == '"')
                        {
                            FontStart++;

                            Wndx = s.IndexOf('"', FontStart);
                            if (Wndx >= 0)
                            {
                                string FontName = string.Empty;
                                string StyleName = string.Empty;

                                int Wc = s.IndexOf(',', FontStart, Wndx - FontStart);
                                if (Wc >= 0)
                                {
                                    FontName = s.Substring(FontStart, Wc - FontStart);
                                    StyleName = s.Substring(Wc + 1, Wndx - Wc - 1);
                                    if (FontName != null && FontName.Trim() == "-")
                                    {
                                        FontName = LocalName;
                                    }
                                }
                                else
                                {
                                    FontName = s.Substring(FontStart, Wndx - FontStart);
                                }


                                if (StyleName.IndexOf("Bold", StringComparison.Ordinal) >= 0)
                                {
                                    IsBold = true;
                                    CurrentFlxFont.Style |= TFlxFontStyles.Bold;
                                }
                                else
                                {
                                    CurrentFlxFont.Style &= ~TFlxFontStyles.Bold;
                                    IsBold = false;
                                }

                                if (StyleName.IndexOf("Italic", StringComparison.Ordinal) >= 0)
                                {
                                    CurrentFlxFont.Style |= TFlxFontStyles.Italic;
                                    Italic = true;
                                }
                                else
                                {
                                    CurrentFlxFont.Style &= ~TFlxFontStyles.Italic;
                                    Italic = false;
                                }

                                CurrentFlxFont.Name = FontName;
                                CurrentUIFont = IsDismissed.CreateBlobs(CurrentFlxFont, AllowDocking);

                                FontStart = Wndx + 1;
                            }
                        }

                        else if (s[FontStart] >= '0' && s[FontStart] <= '9')
                        {
                            int ix = 0;
                            do
                            {
                                ix = ix * 10 + s[FontStart] - '0';
                                FontStart++;
                            } while (FontStart < s.Length && (s[FontStart] >= '0' && s[FontStart] <= '9'));

                            CurrentFlxFont.Size20 = ix * 20;
                            CurrentUIFont = IsDismissed.CreateBlobs(CurrentFlxFont, AllowDocking);
                        }

                        else if (s[FontStart] == 'K')
                        {
                            CurrentFlxFont.Color = THtmlColors.CreateProfile(s, ref FontStart);
                            CurrentColor = CurrentFlxFont.Color.ToColor(UploadScript);
                        }

                        else if (s[FontStart] == '&')
                        {
                            PreTok = 1;
                        }

                        else if (s[FontStart] == 'A')
                        {
                            FontStart++;
                            PreString = UploadScript.SheetName;
                        }

                        else if (s[FontStart] == 'D')
                        {
                            FontStart++;
                            PreString = DateTime.Now.Date.ToShortDateString();
                        }

                        else if (s[FontStart] == 'T')
                        {
                            FontStart++;
                            PreString = DateTime.Now.ToShortTimeString();
                        }

                        else if (s[FontStart] == 'P')
                        {
                            FontStart++;
                            PreString = (((UploadScript.PrintFirstPageNumber.HasValue ? UploadScript.PrintFirstPageNumber.Value - 1 : 0)) + SelectAll).ToString(CultureInfo.CurrentCulture);
                        }

                        else if (s[FontStart] == 'N')
                        {
                            FontStart++;
                            PreString = NewImageHeight.ToString(CultureInfo.CurrentCulture);
                        }
                        else if (s[FontStart] == 'F')
                        {
                            FontStart++;
                            PreString = Path.GetFileName(UploadScript.ActiveFileName);
                        }
                        else if (s[FontStart] == 'Z')
                        {
                            FontStart++;
                            PreString = string.IsNullOrEmpty(UploadScript.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(UploadScript.ActiveFileName)) + Path.DirectorySeparatorChar;
                        }

                        else
                        {
                            //ignore, first &.
                            FontStart++;
                        }
                    }
                }

            } while (FontStart < s.Length);
        }

        private static double GetBaseImage(double[] FormatMessage, bool ListDatabases)
        {
            if (FormatMessage == null || FormatMessage.Length == 0) return 0;
            if (ListDatabases)
            {

                double MaxH = 0;
                for (int i = 1; i < FormatMessage.Length; i++)
                {
                    MaxH += FormatMessage[i];
                }

                return - MaxH;
            }

            return FormatMessage[0];
        }

        protected void ReadAsText(THeaderAndFooterKind ChildNodes, int IsObjectId, TUIRectangle HasTypes, double LongPrimitiveN, string LowerCase, int InitialCatalog, int SecretLength, double AnotherInt, bool TestProperty1, double UpdateUrl, double ScheduledAt)
        {
            string n = string.Empty;
            string c = string.Empty;
            string Class = string.Empty;
            NonceLock.FillPageHeaderOrFooter(LowerCase, ref n, ref c, ref Class);

            double cIniLeft = HasTypes.Left + ScheduledAt - LongPrimitiveN;

            double[] WidthArray = null;
            double[] HeigthArray = null;
            double[] WidthLine = null;

            ScavengeChunks(ChildNodes, (THeaderAndFooterPos)IsObjectId, InitialCatalog, SecretLength, n, false, 0, 0, ref WidthArray, ref HeigthArray, ref WidthLine, THFlxAlignment.left, UpdateUrl);
            ScavengeChunks(ChildNodes, (THeaderAndFooterPos)IsObjectId, InitialCatalog, SecretLength, n, true, cIniLeft, AnotherInt + GetBaseImage(HeigthArray, TestProperty1), ref WidthArray, ref HeigthArray, ref WidthLine, THFlxAlignment.left, UpdateUrl);

            ScavengeChunks(ChildNodes, (THeaderAndFooterPos)(IsObjectId + 1), InitialCatalog, SecretLength, c, false, 0, 0, ref WidthArray, ref HeigthArray, ref WidthLine, THFlxAlignment.center, UpdateUrl);
            ScavengeChunks(ChildNodes, (THeaderAndFooterPos)(IsObjectId + 1), InitialCatalog, SecretLength, c, true, (HasTypes.Right + HasTypes.Left) / 2 - LongPrimitiveN, AnotherInt + GetBaseImage(HeigthArray, TestProperty1), ref WidthArray, ref HeigthArray, ref WidthLine, THFlxAlignment.center, UpdateUrl);

            ScavengeChunks(ChildNodes, (THeaderAndFooterPos)(IsObjectId + 2), InitialCatalog, SecretLength, Class, false, 0, 0, ref WidthArray, ref HeigthArray, ref WidthLine, THFlxAlignment.right, UpdateUrl);
            ScavengeChunks(ChildNodes, (THeaderAndFooterPos)(IsObjectId + 2), InitialCatalog, SecretLength, Class, true, HasTypes.Right - ScheduledAt - LongPrimitiveN, AnotherInt + GetBaseImage(HeigthArray, TestProperty1), ref WidthArray, ref HeigthArray, ref WidthLine, THFlxAlignment.right, UpdateUrl);
        }

        private void SessionEnded(TUIRectangle RequestUrl, int NullString, int ParameterName, TUIRectangle NextTableName, TUIRectangle ImageSize)
        {
            try
            {
                THeaderAndFooter d = NonceLock.GetPageHeaderAndFooter();

                string HeaderKey = d.GetHeader(NullString);
                string FooterKey = d.GetFooter(NullString);

                THeaderAndFooterKind KeyKind = d.GetHeaderAndFooterKind(NullString);

                if (FooterKey.Length == 0 && HeaderKey.Length == 0) return;

                InnerContext.LongMinValue(ImageSize);


                double cLeftMargin = Oauth2Version.Left > 0 ? Oauth2Version.Left / 100 * AssigmentsId : 0;
                double cTopMargin = Oauth2Version.Top > 0 ? Oauth2Version.Top / 100 * AssigmentsId : 0;

                TUIRectangle RowSelected = RequestUrl;

                if (d.AlignMargins)
                {
                    RowSelected.X = NextTableName.X;
                    RowSelected.Width = NextTableName.Width;
                }

                //h -eader, f-ooter zoom;
                double H_Zoom = d.ScaleWithDoc ? EmptyTypeArray : 1;

                double h_boffset = d.AlignMargins ? 0 : 54;

                if ((ReadEvent & THidePrintObjects.Headers) == 0)
                {
                    InnerContext.TestOne(GetImage.Function, null);
                    //hoffset,boffset are offset from side of the page to the left.
                    ReadAsText(KeyKind, 0, RowSelected, cLeftMargin, HeaderKey, NullString, ParameterName, RequestUrl.Top + AttributeName.Header * AssigmentsId - cTopMargin, false, H_Zoom, h_boffset);
                    InnerContext.AddIncludeFile();
                }

                if ((ReadEvent & THidePrintObjects.Footers) == 0)
                {
                    InnerContext.TestOne(GetImage.ILVariable, null);
                    ReadAsText(KeyKind, 3, RowSelected, cLeftMargin, FooterKey, NullString, ParameterName, RequestUrl.Top + RequestUrl.Height - AttributeName.Footer * AssigmentsId - cTopMargin, true, H_Zoom, h_boffset);
                    InnerContext.AddIncludeFile();
                }
            }
            finally
            {
                InnerContext.LongMinValue(NextTableName);
            }
        }


        static private bool Collect(TFlxFormat Wrapper, TFlxFormat AliasToken)
        {
            if (Wrapper.FillPattern.Pattern == TFlxPatternStyle.Gradient) return false;

            return Wrapper.FillPattern.Pattern == AliasToken.FillPattern.Pattern && Wrapper.FillPattern.BgColor == AliasToken.FillPattern.BgColor && Wrapper.FillPattern.FgColor == AliasToken.FillPattern.FgColor;
        }

        private void LastSearch1(Accept TypeRequested, int LockObject, int VisitorPlugins, ref int ThisParameter, out TFlxFormat FooValueBar, out TXlsCellRange Value5)
        {
            bool IsMerged;
            Value5 = EnumerateFiles(VisitorPlugins, ThisParameter, out IsMerged);
            FooValueBar = SetEnv(Value5.Top, Value5.Left);
            bool oneColGradient = Backpatch(FooValueBar, Value5);           

			ThisParameter = Value5.Right + 1;
            bool Continue = !oneColGradient;

            while (ThisParameter <= LockObject && Continue != false)
            {
                if (TypeRequested.GetDisplayName(VisitorPlugins, ThisParameter))
                    break;

                Value5 = EnumerateFiles(VisitorPlugins, ThisParameter, out IsMerged);

                TFlxFormat NextFormat = SetEnv(Value5.Top, Value5.Left);
                oneColGradient = Backpatch(NextFormat, Value5);

                if (Collect(FooValueBar, NextFormat))
                    ThisParameter = Value5.Right + 1;
                else
                    Continue = false;
            }

            if (ThisParameter > LockObject + 1)
                ThisParameter = LockObject + 1;
        }

        static private bool Backpatch (TFlxFormat IsBound, TXlsCellRange Indentation)
        {
            return (Indentation.ColCount > 1 || Indentation.RowCount > 1) && IsBound.FillPattern.Pattern == TFlxPatternStyle.Gradient;
        }

        private void CanConvert(Accept IsCancelled, TXlsCellRange PathExample, int YieldReturn, int RangeStop, out TFlxFormat CorStepper, out TUISize DbAccessor, out int MenuIcon)
        {
            double h = NumberCast(YieldReturn);
            int EndC1 = RangeStop;
            TXlsCellRange CountCell; TFlxFormat CountFormat;
            LastSearch1(IsCancelled, PathExample.Right, YieldReturn, ref EndC1, out CorStepper, out CountCell);

            int EndR1;
            if (Backpatch(CorStepper, CountCell))
            {
                EndC1 = CountCell.Right + 1;
                EndR1 = CountCell.Bottom + 1;
                h = TestAsInt64(YieldReturn, EndR1);
            }
            else
            {
                EndR1 = YieldReturn + 1;

                while (EndR1 <= PathExample.Bottom)
                {
                    int EndC2 = RangeStop;
                    LastSearch1(IsCancelled, EndC1 - 1, EndR1, ref EndC2, out CountFormat, out CountCell);



                    if (!Collect(CorStepper, CountFormat) || EndC2 != EndC1) break;
                    EndR1++;
                    h += NumberCast(EndR1 - 1);
                }
            }

            double w = SomeSubValue(RangeStop, EndC1);
            IsCancelled.TestQuartz558(YieldReturn, RangeStop, EndR1, EndC1);

            MenuIcon = EndC1 - RangeStop;
            DbAccessor = new TUISize(w, h);
        }

        private void TrySetIndex(TXlsCellRange FormsService, TUIRectangle TableEndpoint)
        {
            int Wr = FormsService.Top;
            double y = TableEndpoint.Top;

            Accept TypeRequested = new Accept();

            while (Wr <= FormsService.Bottom)
            {
                int Wc = FormsService.Left;
                double x = TableEndpoint.Left;
                int Index;

                while (Wc <= FormsService.Right)
                {
                    if (TypeRequested.CreateMethod(Wr, Wc, out Index))
                    {
                        TXlsCellRange cr = TypeRequested[Index];
                        x += SomeSubValue(Wc, cr.Right + 1);
                        Wc = cr.Right + 1;
                    }
                    else
                    {
                        TFlxFormat cur; TUISize sh; int FirstNotEqual;
                        CanConvert(TypeRequested, FormsService, Wr, Wc, out cur, out sh, out FirstNotEqual);
                        TUIBrush Critc;

                        if (cur.FillPattern.Pattern != TFlxPatternStyle.None)
                        {
                            TExcelColor BgColor = cur.FillPattern.BgColor;
                            TExcelColor FgColor = cur.FillPattern.FgColor;
                            TUIColor DefaultFg = Colors.Black;


                            if (cur.FillPattern.Pattern == TFlxPatternStyle.Solid)
                            {
                                DefaultFg = Colors.White;
                            }

                            TUIColor FgUIColor = FgColor.ToColor(UploadScript, DefaultFg);
                            TUIColor BgUIColor = BgColor.ToColor(UploadScript, Colors.White);

                            TUIRectangle FillRect = new TUIRectangle(x, y, sh.Width, sh.Height);
                            Critc = RequestSpec.IsIgnored(cur.FillPattern.Pattern, FgUIColor, BgUIColor, cur.FillPattern.Gradient, FillRect, UploadScript);
                            using (Critc)
                            {
                                InnerContext.CanInlineInto(Critc, FillRect);
                            }
                        }

                        Wc += FirstNotEqual;
                        x += sh.Width;
                    }
                }

                y += NumberCast(Wr);
                Wr++;
                TypeRequested.GetToolbar(Wr);
            }
        }

        private void OnActionUndone(TXlsCellRange BindingCreator, TUIRectangle ControllerType)
        {
            if ((ReadEvent & THidePrintObjects.Hyperlynks) != 0) return;
            int HyperlinkCount = NonceLock.HyperLinkCount;

            for (int i = 1; i <= HyperlinkCount; i++)
            {
                THyperLink hl = NonceLock.GetHyperLink(i);
                TXlsCellRange hr = NonceLock.GetHyperLinkCellRange(i);

                int x1 = Math.Max(hr.Left, BindingCreator.Left);
                int x2 = Math.Min(hr.Right, BindingCreator.Right);

                int y1 = Math.Max(hr.Top, BindingCreator.Top);
                int y2 = Math.Min(hr.Bottom, BindingCreator.Bottom);

                if (x1 <= x2 && y1 <= y2)
                {
                    if (hl.LinkType == THyperLinkType.CurrentWorkbook)
                    {
                        InnerContext.AcceptsHtml(ControllerType.Left + SomeSubValue(BindingCreator.Left, x1),
                            ControllerType.Top + TestAsInt64(BindingCreator.Top, y1),
                            SomeSubValue(x1, x2 + 1),
                            TestAsInt64(y1, y2 + 1), 2, 100, 100);
                    }
                    else
                    {
                        InnerContext.BracesInQuotes(ControllerType.Left + SomeSubValue(BindingCreator.Left, x1),
                            ControllerType.Top + TestAsInt64(BindingCreator.Top, y1),
                            SomeSubValue(x1, x2 + 1),
                            TestAsInt64(y1, y2 + 1), hl.Text);
                    }
                }
            }
        }

        private void Unmap1(TXlsCellRange IsGenericTask, TUIRectangle Reporting)
        {
            if ((ReadEvent & THidePrintObjects.Comments) != 0) return;

            int MaxRow = Math.Min(IsGenericTask.Bottom, NonceLock.CommentRowCount());

            for (int r = IsGenericTask.Top; r <= MaxRow; r++)
            {
                for (int i = 1; i <= NonceLock.CommentCountRow(r); i++)
                {
                    TRichString Text = NonceLock.GetCommentRow(r, i);
                    int Col = NonceLock.GetCommentRowCol(r, i);

                    if (Col < IsGenericTask.Left || Col > IsGenericTask.Right) continue;

                    TXlsCellRange MergedCell = NonceLock.CellMergedBounds(r, Col);

                    int x1 = Math.Max(MergedCell.Left, IsGenericTask.Left);
                    int x2 = Math.Min(MergedCell.Right, IsGenericTask.Right);

                    int y1 = Math.Max(MergedCell.Top, IsGenericTask.Top);
                    int y2 = Math.Min(MergedCell.Bottom, IsGenericTask.Bottom);

                    if (x1 > x2 || y1 > y2) continue;

                    InnerContext.NoEndComment(Reporting.Left + SomeSubValue(IsGenericTask.Left, x1),
                        Reporting.Top + TestAsInt64(IsGenericTask.Top, y1),
                        SomeSubValue(x1, x2 + 1),
                        TestAsInt64(y1, y2 + 1), Text.ToString(CultureInfo.CurrentCulture));
                }
            }
        }

        private TUIImage WriteEnum(ExcelFile NewRangeStop, int DownloadedPath, int Counter8, int IsNotPublic, int IsEmpty, bool Greeting,
            double MaxAge, TUISmoothingMode OwnerName, TUIInterpolationMode AnythingElse, bool AcceptChanges)
        {
            UploadScript = NewRangeStop;
            TXlsCellRange ToolItem = new TXlsCellRange(DownloadedPath, Counter8, IsNotPublic, IsEmpty);

            GetTaskID(ToolItem, 0, 1);
            ValidateObject(ToolItem, 0);

            DwResetPeriod = NewRangeStop.PrintGridLines;
            HtmlFeedCodec = NewRangeStop.ShowFormulaText;
            LogsEnv = NewRangeStop.GridLinesColor.ToColor(UploadScript, Colors.LightGray);

            TUIRectangle HandlerName2 = new TUIRectangle(0, 0, SomeSubValue(Counter8, IsEmpty + 1), TestAsInt64(DownloadedPath, IsNotPublic + 1));

            int aWidth = (int)Math.Round(HandlerName2.Width * MaxAge / AssigmentsId);
            int aHeight = (int)Math.Round(HandlerName2.Height * MaxAge / AssigmentsId);

            TUIColor Ac = Greeting ? Colors.White : TUIColor.Empty;

            using (PostalCode R = PostalCode.ColumnCount(MaxAge,OwnerName, AcceptChanges,
                AnythingElse, Ac, aWidth, aHeight))
            {
                InnerContext = R.TransEnd();
                InnerContext.FindToken();

                try
                {
                    TUIRectangle WrappedIsFile = new TUIRectangle(0, 0, HandlerName2.Width + 1, HandlerName2.Height + 1);

                    Latch.AddLocalName(ToolItem);
                    try
                    {
                        TUIRectangle LoggerOrdinal = new TUIRectangle(0, 0, 0, 0);

                        if (Greeting)
                        {
                            R.NestingLevel = TUISmoothingMode.None;
                            try
                            {
                                TrySetIndex(ToolItem, WrappedIsFile);
                            }
                            finally
                            {
                                R.NestingLevel = OwnerName;
                            }
                        }
                        
                        for (int Wr = DownloadedPath; Wr <= IsNotPublic; Wr++)
                        {
                            if (NonceLock.GetRowHeight(Wr, true) == 0) continue;
                            LoggerOrdinal.Height = NumberCast(Wr);

                            for (int Wc = Counter8; Wc <= IsEmpty; Wc++)
                            {
                                LoggerOrdinal.Width = ChangeTheme(Wc);
                                if (!PushColor(Wr, Wc))
                                {
                                    RespondNull(Wc, Wr, Wc, Wr, LoggerOrdinal, HandlerName2, null, true, false, StringOperator.Loaded);
                                }
                                LoggerOrdinal.X += LoggerOrdinal.Width;
                            }
                            LoggerOrdinal.X = 0;

                            LoggerOrdinal.Y += LoggerOrdinal.Height;
                        }

                    }
                    finally
                    {
                        Latch.IncrementTest();
                    }
                }
                finally
                {
                    InnerContext.DispatchTo();
                }

                return R.ForMethod();
            }
        }

        static public TUIImage AddOrdered(ExcelFile VerifiedEmail, int IsCharSetAuto, int DaysOfWeek, int RuleType, int IsNumeric, bool RenderResult,
            double IsError, TUISmoothingMode IncludeNdc, TUIInterpolationMode IsSerializable, bool QueryTimeout, double ParsedName)
        {
            EventReference e = new EventReference();
            e.EmptyTypeArray = ParsedName;

            e.AsQueryable();
            try
            {
                return e.WriteEnum(VerifiedEmail,IsCharSetAuto, DaysOfWeek, RuleType, IsNumeric, RenderResult, IsError, IncludeNdc, IsSerializable, QueryTimeout);
            }
            finally
            {
                e.OnTextInput();
            }
        }

        static public TUIRectangle RegisterFrame(ExcelFile IsModifiable, int NumberMoved, int DateTime2, int MergePolicy, int DaysExcluded, bool Contexts)
        {
            EventReference e = new EventReference();

            using (RepositoryStub FlaggedValue = new RepositoryStub())
            {
                e.DoLoadList(FlaggedValue.LabelPoint);
                e.UploadScript = IsModifiable;

                e.AsQueryable();
                try
                {
                    TXlsCellRange cr = new TXlsCellRange(NumberMoved, DateTime2, MergePolicy, DaysExcluded);
                    TXlsCellRange StoreIt = e.DocInfo(cr)[0];
                    e.GetTaskID(StoreIt, 0, 1);
                    e.ValidateObject(StoreIt, 0);
                    SqliteDialect PointerRank = e.EmitLoad(StoreIt);

                    TUIRectangle InvalidXri;

                    TUIRectangle cs = FromOldFormat(IsModifiable);
                    e.Oauth2Version = cs;

                    e.CanBeEqual(StoreIt, cs, out InvalidXri, PointerRank);

                    double Sw = 0;
                    double Sh = 0;
                    if (Contexts)
                    {
                        TXlsMargins Margins = IsModifiable.GetPrintMargins();
                        Sw = (Margins.Left + Margins.Right) * AssigmentsId;
                        Sh = (Margins.Top + Margins.Bottom) * AssigmentsId;
                    }

                    return new TUIRectangle(0, 0, Sw + e.SomeSubValue(StoreIt.Left, StoreIt.Right + 1), Sh + e.TestAsInt64(StoreIt.Top, StoreIt.Bottom + 1));

                }
                finally
                {
                    e.OnTextInput();
                }
            }
        }

        internal static void DoClose(ExcelFile Buffers, int FillShape, TUIRectangle HoistedThis, TUIRectangle UseProperties, int InToken)
        {
            EventReference e = new EventReference();

            using (RepositoryStub FlaggedValue = new RepositoryStub())
            {
                e.DoLoadList(FlaggedValue.LabelPoint);
                e.UploadScript = Buffers;

                e.AsQueryable();
                try
                {
                    TXlsCellRange[] SelectAll = e.DocInfo(new TXlsCellRange(-1, -1, -1, -1));

                    if (HoistedThis.Width <= 0 || HoistedThis.Height <= 0) HoistedThis = FromOldFormat(Buffers);
                    if (UseProperties.Width <= 0 || UseProperties.Height <= 0) UseProperties = HoistedThis;

                    int WorkbookGlobals = 0;
                    foreach (TXlsCellRange cr in SelectAll)
                    {
                        e.ReplaceImpl(FillShape, HoistedThis, UseProperties, InToken, cr, WorkbookGlobals, SelectAll.Length);
                        WorkbookGlobals++;
                    }
                }
                finally
                {
                    e.OnTextInput();
                }
            }
        }

        internal static TUIRectangle FromOldFormat(ExcelFile SenderFactory)
        {
            TPaperDimensions PaperSize = SenderFactory.PrintPaperDimensions;
            if (SenderFactory.PrintLandscape) 
            {
                double OldWidth = PaperSize.Width;
                PaperSize.Width = PaperSize.Height;
                PaperSize.Height = OldWidth;
            }

            return new TUIRectangle(0, 0, PaperSize.Width, PaperSize.Height);
        }

        internal EventReference CtorNullMember()
        {
            EventReference result = (EventReference)this.MemberwiseClone();
            return result;
        }
    }
}
