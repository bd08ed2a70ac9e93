using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

#if (WPF)
namespace FlexCel.Render
#elif (MONOTOUCH)
namespace FlexCel.Drawing
#elif (UWP)
namespace FlexCel.Graphics
#elif (NETCOREAPP3_0)
namespace FlexCel.Drawing
#else
namespace FlexCel.Draw
#endif
{

    #region TSubModule2

    /// <summary>
    /// Interface to a GDI+ surface
    /// </summary>
    internal class SubModule2: SimpleProperty
    {
        private System.Drawing.Graphics Filename;

        private System.Drawing.StringFormat LastAccessed;
        private System.Drawing.StringFormat GenericAll;
        private Stack<GraphicsState> SearchTextBox;

        private TUIBrush DefaultGen;
        private TUIBrush ParamDef;
        private TUIPen StepComplete;

        private int CreatedBundle;

        internal SubModule2(System.Drawing.Graphics OnKeyword)
        {
            Filename = OnKeyword;
            SearchTextBox = new Stack<GraphicsState>();
        }

        private StringFormat SwapAnchors(TFlxReadingOrder NavigateToData)
        {
            switch (NavigateToData)
            {
                case TFlxReadingOrder.Context:
                    return LastAccessed;
                case TFlxReadingOrder.LeftToRight:
                    return LastAccessed;
                case TFlxReadingOrder.RightToLeft:
                    return GenericAll;
                default:
                    return LastAccessed;
            }
        }

        #region IBaseSurface 


        public void RestoreAsync()
        {
            CreatedBundle++;

            if (CreatedBundle > 1) return;

            DefaultGen = TUISolidBrush.Create(Colors.Black);
            ParamDef = TUISolidBrush.Create(Colors.White);
            StepComplete = TUIPen.Create(Colors.Black);


            using (StringFormat T = StringFormat.GenericTypographic)
            {
                LastAccessed = (StringFormat)T.Clone();
                try
                {
                    LastAccessed.Alignment = StringAlignment.Near;
                    LastAccessed.Trimming = StringTrimming.None;
                    LastAccessed.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                    LastAccessed.FormatFlags &= ~StringFormatFlags.NoWrap;
                    LastAccessed.LineAlignment = StringAlignment.Far;
                }
                catch
                {
                    LastAccessed.Dispose();
                    LastAccessed = null;
                    throw;
                }

                GenericAll = (StringFormat)LastAccessed.Clone();
                try
                {
                    GenericAll.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                catch
                {
                    GenericAll.Dispose();
                    GenericAll = null;
                    throw;
                }
            }
        }

        public void Equality()
        {
            CreatedBundle--;
            
            if (CreatedBundle > 0) return;
            
            if (DefaultGen != null) DefaultGen.Dispose();
            DefaultGen = null;

            if (ParamDef != null) ParamDef.Dispose();
            ParamDef = null;

            if (StepComplete != null) StepComplete.Dispose();
            StepComplete = null;

            if (LastAccessed != null) LastAccessed.Dispose();
            LastAccessed = null;

            if (GenericAll != null) GenericAll.Dispose();
            GenericAll = null;
        }

        public TUIRectangle Values6
        {
            get
            {
                return Filename.ClipBounds;
            }
        }

        public void BindCommand(double IsSetter, double NestedDocument, double Changed)
        {
            if (LinearDiamond.TestSerialize1(IsSetter, NestedDocument)) return;

            using (var M = Filename.Transform)
            {
                M.RotateAt((float)-Changed, new PointF((float)IsSetter, (float)NestedDocument), MatrixOrder.Prepend);
                Filename.Transform = M;
            }

        }

        public int AcceptTypes { get { return 0; } }
        public TUIBrush RedirectUrl { get { return DefaultGen; } }
        public TUIBrush LeaseStatus { get { return ParamDef; } }
        public TUIPen UnsavedValue { get { return StepComplete; } }
        public bool Divide { get { return false; } }

        public TPointF ColorCompare(TPointF DateProperty)
        {
            LinearDiamond.Test1Handler(ref DateProperty);

            using (Matrix M = Filename.Transform)
            {
                float[] F = M.Elements;
                return new TPointF(F[0] * DateProperty.X + F[2] * DateProperty.Y + F[4], F[1] * DateProperty.X + F[3] * DateProperty.Y + F[5]);
            }
        }

        #endregion//IBaseSurface 

        #region ISurface Members

        public TPointF GetBookmark(TPointF Value5, double[] ExpirationTime)
        {
            return new TPointF(
                ExpirationTime[0] * Value5.X + ExpirationTime[2] * Value5.Y + ExpirationTime[4],
                ExpirationTime[1] * Value5.X + ExpirationTime[3] * Value5.Y + ExpirationTime[5]);
        }


        public double[] RegisterVar()
        {
            using (Matrix M = Filename.Transform)
            {
                return MedianData.TestWhereBNot(M.Elements);
            }
        }

        public void TestReverse(double OhlohUser, double OpenIdChannel)
        {
            using (Matrix M = Filename.Transform)
            {
                M.Scale((float)OhlohUser, (float)OpenIdChannel, MatrixOrder.Prepend);
                Filename.Transform = M;
            }
        }

        public void NameEquals()
        {
            GetTriggerKeys();
        }

        public void SoftWait()
        {
            GatherComments();
        }

        public void GetTriggerKeys()
        {
            SearchTextBox.Push(Filename.Save());
        }

        public void GatherComments()
        {
            Filename.Restore(SearchTextBox.Pop());
        }

        public void AddDependency(Purchase LineCount, TUIFont Ignore, TUITextDecoration ConstructorMap,
            TUIBrush IsModifiable, ref double EscChar, double Claims, bool Values3, double InMemorySize, ReactiveList PublicKey)
        {
            if (LinearDiamond.TestSerialize1(EscChar, Claims)) return;

            string TBusyEvents = LineCount.ModeKindImpl.Value.Replace('\n', '\0');
            TFlxReadingOrder D5 = LineCount.Exception2();
            double WindowLessTest = ReadFieldRVA(TBusyEvents, Ignore, ref EscChar, Claims, Values3, InMemorySize, D5, PublicKey);
            TestBsonInt64(Ignore, ConstructorMap, IsModifiable, Claims, TBusyEvents, D5, WindowLessTest);
        }

        private Font Shutdown(Font EventType, TUITextDecoration LightColor)
        {
            if (LightColor.IsEmpty) return EventType;
            return new Font(EventType, EventType.Style | ToByteArray(LightColor));
        }

        private FontStyle ToByteArray(TUITextDecoration FormIndex)
        {
            FontStyle FS = FontStyle.Regular;
            if (FormIndex.Underline != TFlxUnderline.None)
                FS |= FontStyle.Underline;

            if (FormIndex.Strikeout != TDecoration.None)
                FS |= FontStyle.Strikeout;

            return FS;
        }

        private double ReadFieldRVA(string Certificate, TUIFont Millis, ref double NamespaceUri, double QuoteName, bool FavoriteSites, 
            double NormalizedUri, TFlxReadingOrder AString, ReactiveList JobStoreClass)
        {
            double FX0 = NamespaceUri;
            if (FavoriteSites)
            {
                Purchase Formatted = new Purchase((TRichString)Certificate, AString);
                double Width = this.LengthWorks(Formatted, Millis, new TPointF(NamespaceUri, QuoteName), JobStoreClass).Width;
                if (AString == TFlxReadingOrder.RightToLeft)
                    NamespaceUri -= Width;
                else
                    NamespaceUri += Width;
            }
            if (AString == TFlxReadingOrder.RightToLeft)
                return FX0 + NormalizedUri;

            return FX0;
        }

        public double EqualityEnum(double Resident, TFlxReadingOrder HasFiles)
        {
            if (HasFiles == TFlxReadingOrder.RightToLeft) return -Resident;
            return Resident;
        }

        public void PrintToken(Purchase AddNewLayer, TUIFont TargetProperty, TUITextDecoration FontHeight, TUIPen MenuBar, 
            TUIBrush ResponseType, ref double IsNestedPublic, double RestCMD, bool TimeHours, double RuntimeVersion, 
            ReactiveList ParentControls)
        {
            if (LinearDiamond.TestSerialize1(IsNestedPublic, RestCMD)) return;


            string TBusyEvents = AddNewLayer.ModeKindImpl.Value.Replace('\n', '\0');
            TFlxReadingOrder D5 = AddNewLayer.Exception2();
            double WindowLessTest = ReadFieldRVA(TBusyEvents, TargetProperty, ref IsNestedPublic, RestCMD, TimeHours, RuntimeVersion, D5, ParentControls);


            if (ResponseType != null)
                TestBsonInt64(TargetProperty, FontHeight, ResponseType, RestCMD, TBusyEvents, D5, WindowLessTest);

            if (MenuBar != null)
            {
                using (GraphicsPath GP = new GraphicsPath())
                {
                    GP.AddString(TBusyEvents, ((TGdipUIFont)TargetProperty).FontFamily, ((int)TargetProperty.Style | ((int)ToByteArray(FontHeight))), 
                        (float)TargetProperty.SizeInPoints, new PointF((float)WindowLessTest, (float)RestCMD), SwapAnchors(D5));
                    Filename.DrawPath(((TGdipUIPen)MenuBar).Handle, GP);
                }
            }
        }

        private void TestBsonInt64(TUIFont SetMethod, TUITextDecoration ZoomComboBox, TUIBrush DBProvider, 
            double LineItems, string Studio, TFlxReadingOrder BigInteger, double Entries)
        {
            Font F = null;
            Font G = ((TGdipUIFont)SetMethod).Handle;
            try
            {
                F = Shutdown(G, ZoomComboBox);
                Filename.DrawString(Studio, F, ((IGdipUIBrush)DBProvider).Handle, (float)Entries, (float)LineItems, SwapAnchors(BigInteger));
            }
            finally
            {
                if (F != null && !object.ReferenceEquals(F, G)) F.Dispose();
            }
        }

        public TUISize LengthWorks(Purchase BsonNull, TUIFont GoToFileReturn, TPointF HasImage, ReactiveList BadExtension)
        {
            LinearDiamond.Test1Handler(ref HasImage);

            string TBusyEvents = BsonNull.ModeKindImpl.Value.Replace('\n', '\0');

            return Filename.MeasureString(TBusyEvents, ((TGdipUIFont)GoToFileReturn).Handle, 
                new PointF((float)HasImage.X, (float)HasImage.Y), SwapAnchors(BsonNull.Exception2()));
        }

        public TUISize GetAll(Purchase OrderType, TUIFont Value4, ReactiveList JumpList)
        {
            if (string.IsNullOrEmpty(OrderType.ModeKindImpl))
            {
                var H = StartService(Purchase.WwwForm, Value4, JumpList);
                H.Width = 0;
                return H;
            }

            return StartService(OrderType, Value4, JumpList);
        }

        public TUISize StartService(Purchase PressAnyKey, TUIFont RequestId, ReactiveList CurrentTool)
        {
            string TBusyEvents = PressAnyKey.ModeKindImpl.Value.Replace('\n', '\0'); 

            return Filename.MeasureString(TBusyEvents, ((TGdipUIFont)RequestId).Handle, 
                new PointF(0, 0), SwapAnchors(PressAnyKey.Exception2()));
        }

        public double ReadElemValue(TUIFont LastUsedAt)
        {
            return LastUsedAt.FontDescent();
        }

        public double Inherits(TUIFont Subject)
        {
            return Subject.FontLinespacing();
        }

        public void GroupContains(TUIPen NumberToTake, TPointF[] UrlPath)
        {
            if (NumberToTake == null || UrlPath == null || UrlPath.Length <= 1) return;

            PointF[] P = MedianData.GetEntry(UrlPath);
            if (P == null) return;

            Filename.DrawLines(((TGdipUIPen)NumberToTake).Handle, P);
        }

        internal static void GetStartPoint(ref double ChunkHeader, ref double Workspaces, ref double Param1, ref double Principal)
        {
            if (Param1 < 0)
            {
                Param1 = -Param1;
                ChunkHeader -= Param1;
            }

            if (Principal < 0)
            {
                Principal = -Principal;
                Workspaces -= Principal;
            }
        }

        public void NewDate(TUIBrush Updateable, TUIRectangle IsThis)
        {
            IsThis.MakePositive();
            if (LinearDiamond.CreateList(ref IsThis))  return;
            if (Updateable != null)
                Filename.FillRectangle(((IGdipUIBrush)Updateable).Handle, IsThis);
        }

        public void GetTokenString(TUIBrush Endpoints, TUIRectangle TypeParameters, TClippingStyle HttpEndPoint)
        {
            TypeParameters.MakePositive();
            if (LinearDiamond.CreateList(ref TypeParameters)) return;
            if (Endpoints == null) return;

            if (HttpEndPoint == TClippingStyle.None)
            {
                Filename.FillRectangle(((IGdipUIBrush)Endpoints).Handle, TypeParameters);
                return;
            }

            using (GraphicsPath GP = new GraphicsPath())
            {
                GP.AddRectangle(TypeParameters);

                switch (HttpEndPoint)
                {
                    case TClippingStyle.Exclude:
                        Filename.SetClip(GP, CombineMode.Exclude);
                        break;
                    case TClippingStyle.Include:
                        Filename.SetClip(GP, CombineMode.Intersect);
                        break;
                }
            }
        }

        public void AppendPolygon(TUIBrush Footer, double MaxAge, double Employee, double CheckedToken, double GitCommitId)
        {
            GetStartPoint(ref MaxAge, ref Employee, ref CheckedToken, ref GitCommitId);
            if (LinearDiamond.RouteExecuting(ref MaxAge, ref Employee, ref CheckedToken, ref GitCommitId)) return;
            if (Footer == null) return;

            Filename.FillRectangle(((IGdipUIBrush)Footer).Handle, (float)MaxAge, (float)Employee, (float)CheckedToken, (float)GitCommitId);
        }

        public void OnRealized(TUIPen LayoutNames, double ColumnType, double FormKey, double IsMethodOwned, double Authors)
        {
            GetStartPoint(ref ColumnType, ref FormKey, ref IsMethodOwned, ref Authors);
            if (LinearDiamond.RouteExecuting(ref ColumnType, ref FormKey, ref IsMethodOwned, ref Authors)) return;
            if (LayoutNames == null) return;

            Filename.DrawRectangle(((TGdipUIPen)LayoutNames).Handle, (float)ColumnType, (float)FormKey, (float)IsMethodOwned, (float)Authors);
        }

        public void AsCombination(TUIPen Marker, TUIBrush ActiveArgument, double MaxJsonLength, double Slider, double ListBox, double AllowOverflow)
        {
            GetStartPoint(ref MaxJsonLength, ref Slider, ref ListBox, ref AllowOverflow);
            if (LinearDiamond.RouteExecuting(ref MaxJsonLength, ref Slider, ref ListBox, ref AllowOverflow)) return;

            if (ActiveArgument != null)
                Filename.FillRectangle(((IGdipUIBrush)ActiveArgument).Handle, (float)MaxJsonLength, (float)Slider, (float)ListBox, (float)AllowOverflow);

            if (Marker != null)
                Filename.DrawRectangle(((TGdipUIPen)Marker).Handle, (float)MaxJsonLength, (float)Slider, (float)ListBox, (float)AllowOverflow);
        }

        public void ShouldHave(TUIPen TokenEndpoint, TUIBrush Images, TPointF[] BaseStream)
        {
            OnGetPing(TokenEndpoint, Images, BaseStream, TClippingStyle.None);
        }

        public void OnGetPing(TUIPen LocalIndex, TUIBrush SaveAll, TPointF[] ParentFolder, TClippingStyle RealMethodName)
        {
            TheFirstRoute(LocalIndex, SaveAll, new TPointF[][] { ParentFolder }, RealMethodName);
        }

        public void TheFirstRoute(TUIPen HasResources, TUIBrush Relations, TPointF[][] ShippingCode, TClippingStyle MemberMapping)
        {
            if (ShippingCode == null || ShippingCode.Length < 1) return;

            if (Relations != null)
            {
                using (GraphicsPath GP = new GraphicsPath())
                {
                    for (int i = 0; i < ShippingCode.Length; i++)
                    {
                        PointF[] B = GetPart(ref ShippingCode[i]);
                        if (B != null) 
                        {
                            GP.StartFigure();
                            GP.AddBeziers(B);
                            GP.CloseFigure();
                        }
                    }
                    
                    if (GP.PointCount == 0) return;

                    switch (MemberMapping)
                    {
                        case TClippingStyle.Include:
                            Filename.SetClip(GP, CombineMode.Intersect);
                            break;
                        case TClippingStyle.Exclude:
                            Filename.SetClip(GP, CombineMode.Exclude);
                            break;
                        default:
                            Filename.FillPath(((IGdipUIBrush)Relations).Handle, GP);
                            break;
                    }
                }
            }

            if (HasResources != null && MemberMapping == TClippingStyle.None)
            {
                for (int i = 0; i < ShippingCode.Length; i++)
                {
                    PointF[] B = GetPart(ref ShippingCode[i]);
                    if (B != null)  Filename.DrawBeziers(((TGdipUIPen)HasResources).Handle, B); //Do not print bounding box in clipping regions. We can't know how the printer will handle it.
                }
            }
        }

        private static PointF[] GetPart(ref TPointF[] SearchMode)
        {
            if (SearchMode.Length < 4 || ((SearchMode.Length - 4) % 3) != 0)
            {
                int Y2 = 4;
                if (SearchMode.Length > Y2)
                {
                    Y2 = 7 + (SearchMode.Length - 5) / 3 * 3;
                }
                TPointF[] Y2F = new TPointF[Y2];
                Array.Copy(SearchMode, Y2F, SearchMode.Length);
                for (int i = SearchMode.Length; i < Y2; i++)
                {
                    Y2F[i] = SearchMode[SearchMode.Length - 1];
                }
                SearchMode = Y2F;
            }
            return MedianData.GetEntry(SearchMode);
        }

        //A variation of DrawBeziers, where the polygon is described by its points
        public void TestGenerate(TUIPen ShowModifiers, TUIBrush ResultUrl, TPointF[] EpochNumber)
        {
            IdStrategyUsed(ShowModifiers, ResultUrl, EpochNumber, TClippingStyle.None);
        }
        public void IdStrategyUsed(TUIPen NodeType, TUIBrush FlyWeight, TPointF[] EndpointOrder, TClippingStyle PropertyMap)
        {
            PointF[] P = MedianData.GetEntry(EndpointOrder);
            if (P == null) return;

            if (FlyWeight != null)
            {
                if (PropertyMap == TClippingStyle.None)
                    Filename.FillPolygon(((IGdipUIBrush)FlyWeight).Handle, P);
                else
                {
                    using (GraphicsPath GP = new GraphicsPath())
                    {
                        GP.AddLines(P);

                        switch (PropertyMap)
                        {
                            case TClippingStyle.Exclude:
                                Filename.SetClip(GP, CombineMode.Exclude);
                                break;
                            case TClippingStyle.Include:
                                Filename.SetClip(GP, CombineMode.Intersect);
                                break;
                        }
                    }
                }
            }
            if (NodeType != null && PropertyMap == TClippingStyle.None)
                Filename.DrawPolygon(((TGdipUIPen)NodeType).Handle, P);
        }

        public void ForMember(TUIPen Artist, TPointF[] InputBuilders)
        {
            if (Artist == null) return;
            PointF[] P = MedianData.GetEntry(InputBuilders);
            if (P == null) return;

            Filename.DrawBeziers(((TGdipUIPen)Artist).Handle, P);
        }


        public void OnLayerRemoved(TUIImage KeyFile, TUIRectangle CloseInput, TUIRectangle Tagger, long BirthdayDT, int PrepareRecord, int WholeWords, int TopExpression, TUIColor CopiedFiles, Stream Endpoints)
        {
            if (LinearDiamond.CreateList(ref Tagger)) return;
            if (LinearDiamond.CreateList(ref CloseInput)) return;
            if (KeyFile.Height <= 0 || KeyFile.Width <= 0) return;

            bool Format = !(PrepareRecord == 0 && WholeWords == 65536 && TopExpression == 0 && CopiedFiles == TUIColor.Empty);

            System.Drawing.Imaging.ImageAttributes IA = null;
            try
            {
                if (BirthdayDT != -1)
                {
                    long c = BirthdayDT;
                    Color C = Color.FromArgb((int)(c & 0xff), (int)((c & 0xff00) >> 8), (int)((c & 0xff0000) >> 16));
                    IA = new System.Drawing.Imaging.ImageAttributes();
                    IA.SetColorKey(C, C);
                }

                if (TopExpression != 0)
                {
                    if (IA == null) IA = new System.Drawing.Imaging.ImageAttributes();
                    IA.SetGamma((uint)TopExpression / 65536.0f);
                }

                if (Format || Tagger.Top != 0 || Tagger.Left != 0 || Tagger.Width != KeyFile.Width || Tagger.Height != KeyFile.Height || IA != null)
                {
                    System.Drawing.Image V0 = ((TGdipUIImage)KeyFile).Handle;
                    try
                    {
                        if (KeyFile.RawFormat == TXlsImgType.Wmf || KeyFile.RawFormat == TXlsImgType.Unknown)
                        {
                            V0 = TGdipUIImage.RasterizeWMF(((TGdipUIImage)KeyFile).Handle);
                        }

                        if (Format)
                        {
                            if (CopiedFiles != TUIColor.Empty)
                                TGdipUIImage.MakeImageGray(ref IA, CopiedFiles);
                            else TGdipUIImage.AdjustImage(ref IA, PrepareRecord, WholeWords);
                        }

                        PointF[] P = new PointF[] { new PointF((float)CloseInput.Left, (float)CloseInput.Top), new PointF((float)CloseInput.Right, (float)CloseInput.Top), 
												new PointF((float)CloseInput.Left, (float)CloseInput.Bottom)};
                        Filename.DrawImage(V0, P, Tagger, GraphicsUnit.Pixel, IA);
                    }
                    finally
                    {
                        if (!object.ReferenceEquals(V0, ((TGdipUIImage)KeyFile).Handle)) V0.Dispose();
                    }
                }
                else
                {
                    bool ExternalError = false;
                    try
                    {
                        Filename.DrawImage(((TGdipUIImage)KeyFile).Handle, CloseInput);
                    }
                    catch (ExternalException ee)
                    {
                        if (FlexCelTrace.MainToolBar)
                            FlexCelTrace.ShortDateTest(new TRenderMetafileError(ee.Message));
                        ExternalError = true;
                    }

                    if (ExternalError)
                    {
                        using (System.Drawing.Image WmfImage = TGdipUIImage.RasterizeWMF(((TGdipUIImage)KeyFile).Handle))
                            Filename.DrawImage(WmfImage, CloseInput);
                    }
                }
            }
            finally
            {
                if (IA != null) IA.Dispose();
            }
        }

        #endregion

        #region IDrawSurface Members

        public void ResolveIn(TUIPen IsRuntime, double Invoker, double CreateStream, double SomeField2, double Breakpoints)
        {
            LinearDiamond.TestLength2(ref Invoker, ref CreateStream);
            LinearDiamond.TestLength2(ref SomeField2, ref Breakpoints);

            if (IsRuntime == null) return;
            Filename.DrawLine(((TGdipUIPen)IsRuntime).Handle, (float)Invoker, (float)CreateStream, (float)SomeField2, (float)Breakpoints);
        }

        public void ErrorMessage4(TUIRectangle TargetObject)
        {
            LinearDiamond.CreateList(ref TargetObject);
            Filename.SetClip(TargetObject, CombineMode.Intersect);
        }

        public void PeekTriggers(TUIRectangle NextTableName)
        {
            LinearDiamond.CreateList(ref NextTableName);
            Filename.SetClip(NextTableName, CombineMode.Replace);
        }

        public void GetBookmarks()
        {
            Filename.ResetClip();
        }

        #endregion

        #region Non Implemented methods (for FlxPdfDocument use)
        public void SendPut(double CanSeek, double Forename, double Assets, double ArrayIndex, string CompensationId, string RangeStop) { } 
        public void CreateHandler(double RawOptions, double ArrayLength, double Expando, double IsFailed, int PropertyB, double PrimaryKey, double IsVector) {} 
        public void GetAncestors(double DequeueCount, double ListItemValue, double GenericList, double Optimization, string IsUnpausing) {}
        public void ClearAsync(InsideBehavior IsAnsiClass, string ClosingBracket){} 
        public void CanParse(int ObjectsToParse, int ConnectionMode){} 
        public void FindValueIndex(){}
        public void DependencyFor(){}
        public void GetMaximaPair(int GameObject, int ExceptionType){}
        #endregion

    }

    #endregion//TSubModule2
    
    #region TMedianData
    internal static class MedianData
    {
        public static PointF[] GetEntry(TPointF[] SymbolStream)
        {
            bool Empty = true;
            PointF[] P = new PointF[SymbolStream.Length];

            for (int i = 0; i < SymbolStream.Length; i++)
            {
                if (!LinearDiamond.Test1Handler(ref SymbolStream[i]))
                    Empty = false;

                P[i] = new PointF((float)SymbolStream[i].X, (float)SymbolStream[i].Y);
            }

            if (Empty) return null;

            return P;
        }

        internal static double[] TestWhereBNot(float[] Value1)
        {
            if (Value1 == null) return new double[0];
            double[] Res = new double[Value1.Length];
            for (int i = 0; i < Value1.Length; i++)
                Res[i] = Value1[i];
            return Res;
        }

        internal static Color[] LogsFor(TUIColor[] PageRanges)
        {
            if (PageRanges == null) return new Color[0];
            Color[] Res = new Color[PageRanges.Length];
            for (int i = 0; i < PageRanges.Length; i++)
                Res[i] = (Color)PageRanges[i];
            return Res;
        }

        internal static TUIColor[] RemoveFor(Color[] Stepper)
        {
            if (Stepper == null) return new TUIColor[0];
            TUIColor[] Res = new TUIColor[Stepper.Length];
            for (int i = 0; i < Stepper.Length; i++)
                Res[i] = (TUIColor)Stepper[i];
            return Res;
        }

        internal static ColorBlend PartialAction(TUIColorBlend NoInlining)
        {
            ColorBlend CB = new ColorBlend(NoInlining.Count);
            for (int i = 0; i < NoInlining.Count; i++)
            {
                CB.Positions[i] = (float)NoInlining[i].Position;
                CB.Colors[i] = (Color)NoInlining[i].Color;
            }
            return CB;
        }

        internal static TUIColorBlend SansInterface(ColorBlend CanUndo)
        {
            TUIColorBlend BC = new TUIColorBlend(CanUndo.Positions.Length);
            for (int i = 0; i < CanUndo.Positions.Length; i++)
            {
                BC[i] = new TUIGradientStop(CanUndo.Positions[i], (TUIColor)CanUndo.Colors[i]);
            }
            return BC;
        }

    }
    #endregion
}
