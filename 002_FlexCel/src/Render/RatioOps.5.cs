using FlexCel.Core;
using FlexCel.Report;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
#if(FRECORE)
using Pdfr = FlexCel.Pdf;
#endif

namespace FlexCel.Render
{
    internal partial class RatioOps : ParentType
    {
        #region Public Methods (1)

        internal override void ExtensionTest4(RpcTypes Type, int Index, int n, string Separator, double i, out TUIColor LogFileMutex, out string ReturnStr)
        {
            ReturnStr = null;

            LogFileMutex = SeqNoComparer.GetColorTheme(TThemeColor.Dark1).ToColor(SeqNoComparer);

            if (Type == null) Type = new RpcTypes(1, 1, 1, 1, false, false, false, false);

            if (Type.FileBasename != null)
                LogFileMutex = Type.FileBasename.LabelColor.ToColor(this.SeqNoComparer);

            string f = SwitchMode5(Type, Index, n);
            if (String.IsNullOrEmpty(f))
                f = VerifyInternal(Type.PromptText, Type.NativeInt, Type, SameBundle);

            if (Type.MaxFileAge == null)
            {
                double Value = Type.FManaged ? Math.Pow(Type.Connecting, Type.ConditionType + Index * i) : Type.FHasLongJmp + Index * i;

                if (Type.NoSpec)
                    Value = XmlModeInfo.IsValidUrl(Type.FHasLongJmp, Type.VerFEBuild, (int)i * Index, SeqNoComparer.OptionsDates1904);

                bool IgnoreBackslash;
                bool IgnoreOpenBracket;
                int LastLiteralChar;
                TRichString Text = TestSort((object)Value, f, ref LogFileMutex, this.SeqNoComparer, out IgnoreBackslash, out IgnoreOpenBracket, out LastLiteralChar, false);
                if (Type.AgeLabel && LastLiteralChar > 0)
                    Text = TryAction((object)(Value / 100), f, ref LogFileMutex, this.SeqNoComparer, false);

                ReturnStr = Text == null ? String.Empty : Text.ToString(System.Globalization.CultureInfo.CurrentCulture);

                if (Type.AgeLabel && LastLiteralChar == 0)
                    ReturnStr += "%";
                return;
            }

            IsComAttribute(Type, Index, n, Separator, i, ref LogFileMutex, out ReturnStr, f);
        }

        #endregion Public Methods

        #region Private Methods

        private static void ToUnixTime(RpcTypes C, TUIRectangle SD, ListItem Graph, ModelDto3[,] Headers, TUIBrush Brush)
        {
            for (int c = Headers.GetLength(1) - 2; c >= 0; c--)
                for (int r = 0; r < Headers.GetLength(0); r++)
                {
                    ModelDto3 cur = Headers[r, c];
                    if (r < Headers.GetLength(0) && !String.IsNullOrEmpty(cur.Baseline))
                        DependsOnMsSql(Graph, SD, C, Brush, Headers[r, c].Helper);
                }
        }
        private void Rulesets(TUIFont fo, TUITextDecoration te, TUIRectangle RightAligned, UnknownType BaseAssignment, ListItem InnerScanner, ModelDto3[,] Headers, bool ReplaceReference)
        {
            for (int c = Headers.GetLength(1) - 2; c >= 0; c--)
                for (int r = 0; r < Headers.GetLength(0); r++)
                {
                    ModelDto3 cur = Headers[r, c];
                    if (r < Headers.GetLength(0) && !String.IsNullOrEmpty(cur.Baseline))
                    {
                        TUIRectangle sRectF = cur.Implicit;
                        double angle = ReplaceReference ? 0 : 90;

                        THFlxAlignment ha = ReplaceReference ? THFlxAlignment.center : THFlxAlignment.left;
                        TVFlxAlignment va = ReplaceReference ? TVFlxAlignment.top : TVFlxAlignment.center;

                        this.Archive.SaveState();
                        try
                        {
                            InsertPosition.SyncUpBase(this.SeqNoComparer, InnerScanner.AfterTaskAdded, BaseAssignment, this.NavPage3, this.BreakTargets,
                                cur.Implicit, RightAligned, sRectF, cur.Implicit, 0, ha, va, angle, cur.ModifierTable,
                                new FubuMode(TFlxFontStyles.None), cur.DeleteToDo, cur.AllStream, fo, te, cur.NoAction, cur.Tokenizer,
                                cur.ProxyType, 1);
                        }
                        finally
                        {
                            this.Archive.RestoreState();
                        }
                    }
                }
        }

        private void SetContainer(TUIRectangle sRectF, bool IsRow, RpcTypes PanelProperties, RpcTypes BorderStyle,
            ListItem InnerScanner, ModelDto3[,] Headers, double InternalPercentage)
        {
            double rOrigin = InnerScanner.TraceTransfer(PanelProperties, BorderStyle, InternalPercentage, !PanelProperties.NonExactMatch);
            HashSet<double> Used = new HashSet<double>();

            using (TUIPen p = this.Inverse(PanelProperties.StateReadOnly))
            {
                for (int c = 0; c < Headers.GetLength(1) - 1; c++)
                {
                    for (int r = 0; r < Headers.GetLength(0); r++)
                    {
                        if (r < Headers.GetLength(0) && !String.IsNullOrEmpty(Headers[r, c].Baseline))
                        {
                            if (PanelProperties.NonExactMatch)
                            {
                                double x = InnerScanner.TraceTransfer(PanelProperties, BorderStyle, Headers[r, c].Implicit.Left, true);
                                if (!Used.Contains(x))
                                {
                                    Used.Add(x);
                                    double y = rOrigin;
                                    double yy = IsRow ? Headers[r, c].Implicit.Bottom : Headers[r, c].Implicit.Top;
                                    InnerScanner.AfterTaskAdded.DrawLine(p, x, y, x, yy);
                                }
                            }
                            else
                            {
                                double y = InnerScanner.TraceTransfer(PanelProperties, BorderStyle, Headers[r, c].Implicit.Bottom, false);
                                if (!Used.Contains(y))
                                {
                                    Used.Add(y);
                                    double x = rOrigin;
                                    double xx = IsRow ? Headers[r, c].Implicit.Left : Headers[r, c].Implicit.Right;
                                    InnerScanner.AfterTaskAdded.DrawLine(p, x, y, xx, y);
                                }
                            }
                        }
                    }

                    if (c == 0)
                    {
                        TUIRectangle NextHeader = SetMin(PanelProperties.NonExactMatch, sRectF, Headers, 0, 0);
                        if (PanelProperties.NonExactMatch)
                        {
                            double yy = IsRow ? NextHeader.Bottom : NextHeader.Top;
                            double y = rOrigin;
                            if (!Used.Contains(sRectF.Left))
                            {
                                InnerScanner.AfterTaskAdded.DrawLine(p, sRectF.Left, y, sRectF.Left, yy);
                                Used.Add(sRectF.Left);
                            }

                            if (!Used.Contains(sRectF.Right))
                            {
                                InnerScanner.AfterTaskAdded.DrawLine(p, sRectF.Right, y, sRectF.Right, yy);
                                Used.Add(sRectF.Right);
                            }
                        }
                        else
                        {
                            double xx = IsRow ? NextHeader.Left : NextHeader.Right;
                            double x = rOrigin;
                            if (!Used.Contains(sRectF.Top))
                            {
                                InnerScanner.AfterTaskAdded.DrawLine(p, x, sRectF.Top, xx, sRectF.Top);
                                Used.Add(sRectF.Top);
                            }

                            if (!Used.Contains(sRectF.Bottom))
                            {
                                InnerScanner.AfterTaskAdded.DrawLine(p, x, sRectF.Bottom, xx, sRectF.Bottom);
                                Used.Add(sRectF.Bottom);
                            }
                        }
                    }
                }
            }
        }

        private static TUIRectangle SetMin(bool addSep, TUIRectangle SCmax, ModelDto3[,] Headers, int OpenId, int MaxLevel)
        {
            for (int cL = OpenId + 1; cL < Headers.GetLength(0); cL++)
                for (int l = MaxLevel; l >= 0; l--)
                    if (!TrySetMember(Headers[cL, l], addSep)) return Headers[cL, l].Implicit;

            if (addSep)
                return new TUIRectangle(SCmax.Right, SCmax.Bottom, 0, 0);

            return new TUIRectangle(SCmax.Left, SCmax.Top, 0, 0);
        }

        private static bool TrySetMember(ModelDto3 model, bool Rename)
        {
            if (String.IsNullOrEmpty(model.Baseline)) return true;
            if (Rename && model.Implicit.Left == 0) return true;
            if (!Rename && model.Implicit.Top == 0) return true;
            return false;
        }

        private static void ReadElement(RpcTypes processContainer, int Win, int IsEmpty, ModelDto3[,] grid, double ProxyBase, double ProxyBounds)
        {
            for (int x = 0; x < Win; x++)
                if (IsEmpty < grid.GetLength(0) && !String.IsNullOrEmpty(grid[IsEmpty, x].Baseline))
                {
                    if (processContainer.NonExactMatch)
                        grid[IsEmpty, x].Implicit = new TUIRectangle((ProxyBase + ProxyBounds) / 2, 0, 0, 0);
                    else
                        grid[IsEmpty, x].Implicit = new TUIRectangle(0, (ProxyBase + ProxyBounds) / 2, 0, 0);
                }
        }

        private bool StaleQueries(RpcTypes Context, double MaxF, double MinF, out ModelDto3[,] Values)
        {
            bool IsCircular = TestOut(Context);
            Values = null;
            if (IsCircular)
            {
                Values = new ModelDto3[Context.MaxFileAge.GetLength(0), Context.MaxFileAge.GetLength(1)];
                for (int ser = 0; ser < Context.MaxFileAge.GetLength(0); ser++)
                    for (int cat = 0; cat < Context.MaxFileAge.GetLength(1); cat++)
                        if (!PutBlockAsync(Context, ser, out int UseBullet2))
                        {
                            TUIColor Contents;
                            string ReturnStr;
                            this.ExtensionTest4(Context, ser, cat, "\n", MaxF, out Contents, out ReturnStr);
                            Values[ser, cat] = new ModelDto3();
                            Values[ser, cat].Baseline = ReturnStr;
                            Values[ser, cat].ModifierTable = Contents;
                        }
            }
            return IsCircular;
        }

        private static bool PutBlockAsync(RpcTypes C, int f, out int Mod)
        {
            Mod = 1;
            if (C.FileBasename == null || C.FileBasename.LabelPosition == TLabelPosition.None) return true;

            if (C.StateReadOnly != null   && C.StateReadOnly.DoNotDrawLabelsIfNotDrawingAxis)
            {
                if (C.StateReadOnly.MainAxis == null || C.StateReadOnly.MainAxis.Line == null || !C.StateReadOnly.MainAxis.Line.HasLine) return true;
            }

            if (C.PropertyTest != null)
            {
                Mod = C.PropertyTest.LabelFrequency;
            }

            if (Mod > 0 && f % Mod != 0) return true;

            return false;
        }

        private void InitializeIoC(ListItem IElement, UnknownType FilePath, TUIRectangle SD, TUIRectangle unset, RpcTypes HeadingID, RpcTypes ContentHTML,
            TUIBrush ColorElements, double MakeFileCwd, bool IsVisibleTest, TUIFont DataIsCellType, TUITextDecoration HitMarker, TUISize RowCount,
            double FIdentifier, int TotalLength, int StringLength, double PropertyTest, double Root, ref string RegexTest, ref string PathTail, ref TUIColor GridStyle,
            bool Line)
        {
            int Mod;
            if (PutBlockAsync(HeadingID, TotalLength, out Mod)) return;
            bool addlp = IsVisibleTest ^ ContentHTML.CountryType;

            TUIColor artist;
            string artists;
            string Separator = HeadingID.Padlock ? " " : "\n";

            if (TotalLength == 0)
                this.ExtensionTest4(HeadingID, TotalLength, StringLength, Separator, PropertyTest, out artist, out artists);
            else
            {
                artists = PathTail;
                artist = GridStyle;
            }

            this.ExtensionTest4(HeadingID, TotalLength + Mod, StringLength, Separator, PropertyTest, out GridStyle, out PathTail);

            THFlxAlignment ha = THFlxAlignment.center;
            TVFlxAlignment va = IsVisibleTest ? TVFlxAlignment.top : TVFlxAlignment.bottom;
            if (!HeadingID.NonExactMatch)
            {
                ha = IsVisibleTest ? THFlxAlignment.right : THFlxAlignment.left;
                va = TVFlxAlignment.center;
            }

            bool RotationSet;
            int Rotation = CollectMethods(HeadingID, out RotationSet);
            bool Vertical;
            double LabelWidth = Math.Abs(Root);
            double LabelOffset = LabelWidth / 2;
            double Angle = JTokenType.HeaderKeyPress(Rotation, out Vertical, false);
            double EffAngle = HeadingID.Padlock ? 0 : Angle;

            if (HeadingID.NonExactMatch)
            {
                if (EffAngle != 90 && EffAngle != -90)
                {
                    bool DEv = (EffAngle > 0 && addlp) || (EffAngle < 0 && !addlp);
                    bool exv = (EffAngle > 0 && !addlp) || (EffAngle < 0 && addlp);

                    if ((DEv && !HeadingID.Occupancy) || (exv && HeadingID.Occupancy))
                    {
                        ha = THFlxAlignment.right; LabelOffset = LabelWidth;
                    }
                    else if ((DEv && HeadingID.Occupancy) || (exv && !HeadingID.Occupancy))
                    {
                        ha = THFlxAlignment.left; LabelOffset = 0;
                    }
                }
                else
                {
                    if (!IsVisibleTest) va = TVFlxAlignment.bottom;
                }
            }
            else
            {
                if (Angle != 90 && Angle != -90)
                {
                    bool Repeat = (Angle > 0 & addlp) || (Angle < 0 & !addlp);
                    bool DFRange = (Angle > 0 & !addlp) || (Angle < 0 & addlp);

                    if ((Repeat && !HeadingID.Occupancy) || (DFRange && HeadingID.Occupancy))
                    {
                        va = TVFlxAlignment.top;
                        LabelOffset = 0;
                    }
                    else if ((Repeat && HeadingID.Occupancy) || (DFRange && !HeadingID.Occupancy))
                    {
                        va = TVFlxAlignment.bottom;
                        LabelOffset = LabelWidth;
                    }
                }
                else
                {
                    if (!IsVisibleTest) ha = THFlxAlignment.right;
                }
            }

            double SinAlpha = Math.Sin(Angle * Math.PI / 180);
            double CosAlpha = Math.Cos(Angle * Math.PI / 180);

            EnumContainer Unit = EnumContainer.AmOrPm;
            FlowBranching Developer = FlowBranching.LogFilePath;

            JTokenType.InvokeCompiler(ha, ref Unit, out bool stagger);
            JTokenType.Enqueue(va, Angle, ref Developer);

            TUIRectangle BoxEx = BuildPool(IElement, FilePath, SD, unset, HeadingID, ContentHTML, MakeFileCwd, DataIsCellType, RowCount, FIdentifier,
                addlp, Mod, LabelOffset, LabelWidth, artists, Angle, Vertical, TotalLength, out TTextAndUnicodeInfo Certify, out TUISize PopSize, out CallStackItem Expanded, out AXmlText MessageId);

            if (Expanded.Expanded && String.IsNullOrEmpty(RegexTest) && String.IsNullOrEmpty(PathTail) && Mod == 1)
            {
                Mod = 4;
                BoxEx = BuildPool(IElement, FilePath, SD, unset, HeadingID, ContentHTML, MakeFileCwd, DataIsCellType, RowCount, FIdentifier,
                    addlp, Mod, LabelOffset, LabelWidth, artists, Angle, Vertical, TotalLength, out Certify, out PopSize, out Expanded, out MessageId);
            }

            RegexTest = artists;

            if (Expanded.Count <= 0) return;

            if (Expanded.Expanded && !RotationSet && HeadingID.CbLines != 45 && Line)
            {
                HeadingID.CbLines = 45;
                return;
            }

            TUIRectangle BoxIn = InsertPosition.InsertBatch(out double[] StyleCheck, out double[] LazyInitWrapper, Certify, Developer, ref Unit,
                0, Angle, BoxEx, 0, PopSize, stagger, Vertical, SinAlpha, CosAlpha, Expanded, this.SeqNoComparer.Linespacing, va, false);

            BoxIn = Detail(HeadingID, IsVisibleTest, RowCount, BoxIn, BoxEx, ref StyleCheck, ref LazyInitWrapper, TotalLength);
            TestAny(ref HeadingID.TpSize, BoxIn);
            BoxIn = ToBigInteger(IElement, HeadingID, ContentHTML, BoxIn, Expanded, SinAlpha, CosAlpha, ref StyleCheck, ref LazyInitWrapper);
            DependsOnMsSql(IElement, SD, HeadingID, ColorElements, BoxIn);
            TestAny(ref HeadingID.Socket, BoxIn);

            InsertPosition.SyncUpBase(this.SeqNoComparer, IElement.AfterTaskAdded, FilePath, this.NavPage3, this.BreakTargets, BoxIn, SD,
                 BoxIn, BoxIn, 0, ha, va, Angle, artist, new FubuMode(TFlxFontStyles.None), PopSize, Expanded, DataIsCellType,
                HitMarker, MessageId, StyleCheck, LazyInitWrapper, 1);
        }

        private static void DependsOnMsSql(ListItem C, TUIRectangle SW, RpcTypes UB, TUIBrush Brush, TUIRectangle sRectF)
        {
            if (UB.FileBasename != null && UB.FileBasename.BackgroundMode == TBackgroundMode.Opaque)
                if (!(sRectF.Right <= SW.Left || sRectF.Left >= SW.Right || sRectF.Top >= SW.Bottom || sRectF.Bottom <= SW.Top))
                    C.AfterTaskAdded.FillRectangle(Brush, sRectF);
        }

        private static TUIRectangle Detail(RpcTypes Type, bool includePI, TUISize ObjSize, TUIRectangle HR, TUIRectangle DMetricsFullHeight, ref double[] TransitionCount, ref double[] ResourceLocale, int Index)
        {
            TUIRectangle OP = HR;

            if (Type.NonExactMatch && Type.Padlock)
            {
                if (Index == 0)
                    InsertPosition.AddArguments(ref OP, TransitionCount, ResourceLocale, 0, -HR.Height);
                else
                {
                    double aRd = Type.NotInScriipt - Type.FHasLongJmp + 1;
                    double roy = Type.Occupancy ? -1 : 1;

                    if (Index * 2 < aRd)
                        InsertPosition.AddArguments(ref OP, TransitionCount, ResourceLocale, roy * HR.Width / 2, -HR.Height / 2);
                    else if (Index * 2 > aRd)
                        InsertPosition.AddArguments(ref OP, TransitionCount, ResourceLocale, -roy * HR.Width / 2, -HR.Height / 2);
                }
            }
            else
            {
                if (Type.NonExactMatch && !includePI)
                    InsertPosition.AddArguments(ref OP, TransitionCount, ResourceLocale, 0, -DMetricsFullHeight.Height - 1.6 * ObjSize.Height);

                if (!Type.NonExactMatch && includePI)
                    InsertPosition.AddArguments(ref OP, TransitionCount, ResourceLocale, -DMetricsFullHeight.Width - 2 * ObjSize.Width, 0);
            }

            return OP;
        }

        private static TUIRectangle ToBigInteger(ListItem P, RpcTypes Modernization, RpcTypes LineNo,
            TUIRectangle HK, CallStackItem Expanded, double Mk, double V, ref double[] TransitionCount, ref double[] ResourceLocale)
        {
            TUIRectangle OP = HK;

            if (Modernization.Padlock)
            {
                if (Modernization.NonExactMatch || (object)P.AfterTaskAdded is ActionLog)
                    return OP;
                else
                {
                    if (Modernization.Occupancy)
                    {
                        TUIRectangle sourceRec = P.ColonAssign;
                        double oy = sourceRec.Top;
                        double cy = sourceRec.Bottom;
                        double hy = cy + oy - OP.Top - OP.Bottom;

                        InsertPosition.AddArguments(ref OP, TransitionCount, ResourceLocale, 0, hy);
                    }

                    return OP;
                }
            }
            else
            {
                if (LineNo.Occupancy || Modernization.Occupancy)
                    P.GetRandom(Modernization, LineNo, ref OP, ref TransitionCount, ref ResourceLocale, Expanded, Mk, V);

                return OP;
            }
        }

        private TUIRectangle BuildPool(ListItem InnerScanner, UnknownType BaseAssignment, TUIRectangle InnerRectange, TUIRectangle BC, RpcTypes PC,
            RpcTypes NX, double BeginID, TUIFont PDCache, TUISize BJSon, double DivHeight, bool FirstTry, int OnCell, double SawIssueNode,
            double CountWithDesp, string DefaultROP, double HasIossPrefix, bool ShowParam, int TrackIndex, out TTextAndUnicodeInfo Text,
            out TUISize isnCident, out CallStackItem Expanded, out AXmlText CropMarks)
        {
            TUIRectangle RectF;

            if (PC.NonExactMatch)
            {
                if (PC.Padlock)
                {
                    TPointF Center = new TPointF((BC.Left + BC.Right) / 2, (BC.Top + BC.Bottom) / 2);
                    TPointF Top = new TPointF(Center.X, BC.Top - 2 * this.NavPage3);

                    double aRd = PC.NotInScriipt - PC.FHasLongJmp + 1;
                    double angle = -(TrackIndex / aRd) * 2 * Math.PI;
                    if (PC.Occupancy) angle = -angle;
                    double cosa = Math.Cos(angle);
                    double sina = Math.Sin(angle);
                    TPointF pos = this.Test3x2(Center, sina, cosa, Top);
                    RectF = new TUIRectangle(pos.X - CountWithDesp / 2, pos.Y, CountWithDesp, BC.Height);
                }
                else
                {
                    double x = BeginID;
                    InnerScanner.MakeParameters(NX, ref x, 0);

                    double offsetTop = BJSon.Height - Archive.FontLinespacing(PDCache) - Archive.FontDescent(PDCache);
                    double y = BeginID + offsetTop;
                    double Height = FirstTry ? InnerRectange.Bottom - (x + offsetTop) : x - offsetTop - InnerRectange.Top;

                    RectF = new TUIRectangle(DivHeight - OnCell * SawIssueNode, y, OnCell * CountWithDesp, Height);
                }
            }
            else
            {
                double x = BeginID;
                InnerScanner.TestDistinctDZ(NX, ref x, 0);
                double Width = FirstTry ? x - BJSon.Width - InnerRectange.Left : InnerRectange.Right - x - BJSon.Width;

                RectF = new TUIRectangle(BeginID + BJSon.Width, DivHeight - OnCell * SawIssueNode, Width, OnCell * CountWithDesp);
            }

            Text = new TTextAndUnicodeInfo(new TRichString(DefaultROP), TFlxReadingOrder.Context);

            InsertPosition.TestParse(InnerScanner.AfterTaskAdded, BaseAssignment, this.NavPage3, RectF, 0, true, HasIossPrefix,
                ShowParam, Text, PDCache, null, out isnCident, out Expanded, out CropMarks);

            return RectF;
        }

        private static int CollectMethods(RpcTypes TypeOptions, out bool Mark)
        {
            int? MaxAngle = null;

            if (TypeOptions.FileBasename != null) MaxAngle = TypeOptions.FileBasename.Rotation;
            Mark = MaxAngle != null;

            if (MaxAngle == null) return GetFileSet(TypeOptions);

            return (int)MaxAngle;
        }

        private static int GetFileSet(RpcTypes Type)
        {
            if (!Type.NonExactMatch) return 0;

            return Type.CbLines;
        }

        private static void TestAny(ref MagicWandTool IndexRect, TUIRectangle sRectF)
        {
            if (IndexRect.NotAcceptable == null || IndexRect.NotAcceptable > sRectF.Left) IndexRect.NotAcceptable = sRectF.Left;
            if (IndexRect.SegmentChunks == null || IndexRect.SegmentChunks > sRectF.Top) IndexRect.SegmentChunks = sRectF.Top;
            if (IndexRect.ChunkHeader == null || IndexRect.ChunkHeader < sRectF.Right) IndexRect.ChunkHeader = sRectF.Right;
            if (IndexRect.UnknownBang == null || IndexRect.UnknownBang < sRectF.Bottom) IndexRect.UnknownBang = sRectF.Bottom;
        }

        private static TRichString TryAction(object Value, string Format, ref TUIColor Color, ExcelFile Workbook, bool Flag)
        {
            bool IgnoreBackslash;
            bool IgnoreOpenBracket;
            int LastLiteralChar;
            return TestSort(Value, Format, ref Color, Workbook, out IgnoreBackslash, out IgnoreOpenBracket, out LastLiteralChar, Flag);
        }

        private static TRichString TestSort(object Value, string Format, ref TUIColor Color, ExcelFile Workbook,
            out bool IgnoreBackslash, out bool IgnoreOpenBracket, out int LastLiteralChar, bool Flag)
        {
            TAdaptativeFormats AdaptativeFormats;
            return TFlxNumberFormat.IsPluginLoaded(System.Globalization.CultureInfo.InvariantCulture, Value, Format, ref Color, Workbook, default(Disable),
                out IgnoreBackslash, out IgnoreOpenBracket, out LastLiteralChar, out AdaptativeFormats, Flag, "", false);
        }

        private void IsComAttribute(RpcTypes Type, int Index, int n, string Separator, double i, ref TUIColor Color, out string ReturnStr, string f)
        {
            int Row = (int)(Index * i);
            if (Row >= Type.MaxFileAge.GetLength(0))
            {
                ReturnStr = String.Empty;
                return;
            }

            if (n >= 0)
            {
                if (n < Type.MaxFileAge.GetLength(1))
                {
                    ReturnStr = JsonException.IdentityTest1(TryAction(Type.MaxFileAge[Row, n], f, ref Color, this.SeqNoComparer, false));
                    return;
                }
                ReturnStr = "";
                return;
            }

            ReturnStr = "";
            for (int k = 0; k < Type.MaxFileAge.GetLength(1); k++)
            {
                int Col = Separator != " " ? Type.MaxFileAge.GetLength(1) - 1 - k : k;
                f = SwitchMode5(Type, Index, Col);
                if (String.IsNullOrEmpty(f))
                    f = VerifyInternal(Type.PromptText, Type.NativeInt, Type, SameBundle);

                if (ReturnStr != "") ReturnStr += Separator;
                ReturnStr += JsonException.IdentityTest1(TryAction(Type.MaxFileAge[Row, Col], f, ref Color, this.SeqNoComparer, false));
            }
        }

        private static string SwitchMode5(RpcTypes Type, int Row, int Col)
        {
            if (!Type.TotalFileSize && !TestOut(Type)) return null;
            if (Type.PeekToken == null) return null;
            if (Row >= Type.PeekToken.GetLength(0)) return null;
            if (Col >= Type.PeekToken.GetLength(1)) return null;
            if (Col < 0) return null;

            return Type.PeekToken[Row, Col];
        }

        private void CurrentSearch3(ListItem Renderer, TUIRectangle SD1, RpcTypes PodType, RpcTypes MaxAge, double Index)
        {
            if (PodType.StateReadOnly == null) return;

            using (TUIPen p = this.Inverse(PodType.StateReadOnly))
                this.EnsureStopped(Renderer, p, SD1, SD1, Index, MaxAge, PodType, TaskCheckpoint.InlineSig);
        }
        private static TUIRectangle GetScopeProps(TTickType TickType, TUIRectangle PvD, bool ShowError, double Family, double Toolbars, bool Required)
        {
            double sx = 0;
            double ex = 0;

            switch (TickType)
            {
                case TTickType.Inside: sx = -Toolbars; break;
                case TTickType.Outside: ex = Toolbars; break;
                case TTickType.Cross: sx = -Toolbars; ex = Toolbars; break;
            }

            if (!Required)
            {
                double t = ex;
                ex = -sx;
                sx = -t;
            }

            if (ShowError)
                return TUIRectangle.FromLTRB(PvD.Left, Family + sx, PvD.Right, Family + ex);
            else
                return TUIRectangle.FromLTRB(Family - sx, PvD.Top, Family - ex, PvD.Bottom);
        }

        #endregion Private Methods
    }
}
