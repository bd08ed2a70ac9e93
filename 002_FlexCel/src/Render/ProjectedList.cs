using FlexCel.Core;
using System;
using System.IO;

namespace FlexCel.Render
{
    internal class ProjectedList
    {
		#region Vars    
            public GroupBy ExpandedSQL;
            public ExcelFile Subsystems;
            public TShapeProperties Sub2ProperName;
            public ViewModel VerFEBuild;        
            public TUIRectangle PerfCounter;
            public TClippingStyle NoEncryption;
            public double DestroyEvent;
		    public bool Timestamps;

            #endregion

        #region Constructor
        public ProjectedList(GroupBy IncludeOutput, ExcelFile LoadedTriggers, TShapeProperties FilteredItems, ViewModel ServerCount, TUIRectangle IsRecurContext, double JumpOrigins, TClippingStyle AddAccessor, bool Probability)
        {
            ExpandedSQL = IncludeOutput;
            Subsystems = LoadedTriggers;
            Sub2ProperName = FilteredItems;
            VerFEBuild = ServerCount;
            PerfCounter = IsRecurContext;
            DestroyEvent = JumpOrigins;
            NoEncryption = AddAccessor;
            Timestamps = Probability;
        }
        #endregion

        #region Properties
        public TShapeType JobRunTime {get{return Sub2ProperName.ShapeType;}}
        #endregion

        #region Colors
        private static TUIColor GetColor(ExcelFile Xls, TShapeProperties ShapeProps, uint ColorValue, double Opacity, bool IsFill, out bool IsEmpty, int Level)
        {
            TUIColor Result = GetRawColor(Xls, ShapeProps, ColorValue, IsFill, out IsEmpty, Level);
            if (Opacity < 1)
            {
                return TUIColor.FromArgb((int)Math.Round(Opacity * 255), Result.R, Result.G, Result.B);
            }
            return Result;
        }

        private static TUIColor GetRawColor(ExcelFile Xls, TShapeProperties ShapeProps, uint ColorValue, bool IsFill, out bool IsEmpty, int Level)
        {
            IsEmpty = false;
            int Flags = (int)((ColorValue & 0xFF000000) >> 24);
            if ((Flags & 1) != 0)
            {
                return TUIColor.FromArgb((int)(ColorValue & 0xFF), (int)((ColorValue & 0xFF00) >> 8), (int)((ColorValue & 0xFF0000) >> 16));
            }

            if ((Flags & 8) != 0)
            {
                int PaletteIndex = (int)(ColorValue & 0xFFFF) - 7;
                if (PaletteIndex > 0 && PaletteIndex <= Xls.ColorPaletteCount)
                {
                    return Xls.GetColorPalette(PaletteIndex);
                }
                if (PaletteIndex == Xls.ColorPaletteCount + 1 & IsFill)
                {
                    IsEmpty = true;
                    return TUIColor.FromArgb(255, 0, 0, 0);
                }
                if (IsFill) return Colors.White;
                return Colors.Black;
            }

            if ((Flags & 16) != 0)
            {
                return GetSchemeColor(Xls, ShapeProps, ColorValue, Level);
            }

            return TUIColor.FromArgb((int)(ColorValue & 0xFF), (int)((ColorValue & 0xFF00) >> 8), (int)((ColorValue & 0xFF0000) >> 16));
        }

        private static TUIColor GetSystemColor(long Index)
        {
            switch (Index)
            {
                case 0: return OPWrapper1.IListProperty;
                case 1: return OPWrapper1.Memento;
                case 2: return OPWrapper1.FinishTask;
                case 3: return OPWrapper1.NullTwo;
                case 4: return OPWrapper1.Energy;
                case 5: return OPWrapper1.CloseAll;
                case 6: return OPWrapper1.Trigger;
                case 7: return OPWrapper1.DeletedSize;
                case 8: return OPWrapper1.PageCount;
                case 9: return OPWrapper1.ReferencedType;
                case 10: return OPWrapper1.ContentType;
                case 11: return OPWrapper1.ParameterCount;
                case 12: return OPWrapper1.Updated;
                case 13: return OPWrapper1.Translator;
                case 14: return OPWrapper1.LocalInstance;
                case 15: return OPWrapper1.ActualSize;
                case 16: return OPWrapper1.FaqBlank;
                case 17: return OPWrapper1.NumberOfYields;
                case 18: return OPWrapper1.DatabaseReset;
                case 19: return OPWrapper1.CharacterClass;
                default: return TUIColor.Empty;
            }
        }

        private static int ClampAdd(int Value, int Delta)
        {
            int Result = Value + Delta;
            if (Result < 0) Result = 0;
            if (Result > 255) Result = 255;
            return Result;
        }

        private static TUIColor AddToColor(TUIColor Color, int Delta)
        {
            return TUIColor.FromArgb(Color.A, ClampAdd(Color.R, Delta), ClampAdd(Color.G, Delta), ClampAdd(Color.B, Delta));
        }

        private static TUIColor AddToComponents(TUIColor Color, int DeltaR, int DeltaG, int DeltaB)
        {
            return TUIColor.FromArgb(Color.A, ClampAdd(Color.R, DeltaR), ClampAdd(Color.G, DeltaG), ClampAdd(Color.B, DeltaB));
        }

        private static int ScaleComponent(int Value, double Factor)
        {
            int Result = (int)(Value * Factor);
            if (Result < 0) return 0;
            if (Result > 255) return 255;
            return Result;
        }

        private static TUIColor Darken(TUIColor Color, double Factor)
        {
            return TUIColor.FromArgb(Color.A, ScaleComponent(Color.R, Factor), ScaleComponent(Color.G, Factor), ScaleComponent(Color.B, Factor));
        }

        private static TUIColor Lighten(TUIColor Color, double Factor)
        {
            return TUIColor.FromArgb(Color.A, 255 - ScaleComponent(255 - Color.R, Factor), 255 - ScaleComponent(255 - Color.G, Factor), 255 - ScaleComponent(255 - Color.B, Factor));
        }

        private static TUIColor GetSchemeColor(ExcelFile Xls, TShapeProperties ShapeProps, long ColorValue, int Level)
        {
            if (Level > 20) return TUIColor.Empty;
            if (ColorValue <= 20) return GetSystemColor(ColorValue);

            TUIColor Result = TUIColor.Empty;
            if ((ColorValue & 0xFF) <= 20) Result = GetSystemColor(ColorValue & 0xFF);
            if ((ColorValue & 0x8000) != 0) Result = Colors.Gray;

            int Param = (int)((ColorValue & 0xFF0000) >> 16);
            bool IsEmpty;

            switch (ColorValue & 0xFF)
            {
                case 0xF0:
                    Result = GetColor(Xls, ShapeProps, (uint)ShapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0),
                        ShapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsEmpty, Level + 1);
                    break;
                case 0xF1:
                    if (!ShapeProps.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3))
                    {
                        Result = GetColor(Xls, ShapeProps, (uint)ShapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0),
                            ShapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsEmpty, Level + 1);
                    }
                    else
                    {
                        Result = GetColor(Xls, ShapeProps, (uint)ShapeProps.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080),
                            ShapeProps.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out IsEmpty, Level + 1);
                    }
                    break;
                case 0xF2:
                    Result = GetColor(Xls, ShapeProps, (uint)ShapeProps.ShapeOptions.AsLong(TShapeOption.lineColor, 0),
                        ShapeProps.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out IsEmpty, Level + 1);
                    break;
                case 0xF3:
                    Result = GetColor(Xls, ShapeProps, (uint)ShapeProps.ShapeOptions.AsLong(TShapeOption.shadowColor, 0),
                        ShapeProps.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsEmpty, Level + 1);
                    break;
                case 0xF5:
                    Result = GetColor(Xls, ShapeProps, (uint)ShapeProps.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0),
                        ShapeProps.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out IsEmpty, Level + 1);
                    break;
                case 0xF6:
                    Result = GetColor(Xls, ShapeProps, (uint)ShapeProps.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0),
                        1, true, out IsEmpty, Level + 1);
                    break;
                case 0xF7:
                    Result = GetColor(Xls, ShapeProps, (uint)ShapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0),
                        ShapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsEmpty, Level + 1);
                    break;
                case 0xFF:
                    Result = TUIColor.FromArgb((int)((ColorValue & 0xFF00) >> 8), (int)((ColorValue & 0xFF0000) >> 16), (int)((ColorValue & 0xFF000000) >> 24));
                    break;
            }

            switch (ColorValue & 0xF00)
            {
                case 0x100:
                    Result = Darken(Result, Param / 255d);
                    break;
                case 0x200:
                    Result = Lighten(Result, Param / 255d);
                    break;
                case 0x300:
                    Result = AddToColor(Result, Param);
                    break;
                case 0x400:
                    Result = AddToColor(Result, -Param);
                    break;
                case 0x500:
                    Result = AddToComponents(TUIColor.FromArgb(Param, Param, Param), -Result.R, -Result.G, -Result.B);
                    break;
                case 0x600:
                    {
                        int R = Result.R < Param ? 0 : 255;
                        int G = Result.G < Param ? 0 : 255;
                        int B = Result.B < Param ? 0 : 255;
                        Result = TUIColor.FromArgb(Result.A, R, G, B);
                    }
                    break;
            }

            if ((ColorValue & 0x4000) != 0)
            {
                Result = TUIColor.FromArgb(Result.R ^ 128, Result.G ^ 128, Result.B ^ 128);
            }
            if ((ColorValue & 0x2000) != 0)
            {
                Result = TUIColor.FromArgb(255 - Result.R, 255 - Result.G, 255 - Result.B);
            }

            return Result;
        }
        #endregion

        #region Public Methods
        protected bool IsNotEmpty(bool CurrentIndent)
        {
            return !(VerFEBuild.TaskCount !=0 && CurrentIndent);
        }
        #endregion

        #region Protected Methods
        private static TUIColorBlend ReflectColorBlend(TUIColorBlend Blend, double Focus)
        { 
            int NumElements = Blend.Count;
            TUIColorBlend NewCb = new TUIColorBlend(NumElements*2 -1);
            for (int i = 0; i< NumElements; i++)
            {
                NewCb[i] = new TUIGradientStop((1d - Blend[NumElements - i -1].Position)*Focus, Blend[NumElements - 1 - i].Color);
                NewCb[2*(NumElements) - 2 - i] = new TUIGradientStop(Focus + Blend[NumElements - i -1].Position*(1-Focus), Blend[NumElements - 1 - i].Color);
            }

            return NewCb;
        }

        private static TUIColorBlend GetShadeColors(ExcelFile Xls, TShapeProperties ShapeProps, byte[] ShadeColors, double Opacity1, double Opacity2,
            byte[] GradientAlpha, double FillFocus, bool Swap, bool ReverseShade, TUIColor FirstColor, TUIColor LastColor, bool IsShape)
        {
            int Count = 0;
            if (ShadeColors != null && ShadeColors.Length > 0)
            {
                Count = (ShadeColors.Length - 6) / 8;
            }

            TUIColorBlend Result = new TUIColorBlend(Count);
            int Pos = 6;
            for (int i = 0; i < Count; i++)
            {
                bool IsEmpty;
                double Opacity;
                if (GradientAlpha == null || GradientAlpha.Length != Count)
                {
                    Opacity = Opacity1 + (Opacity2 - Opacity1) * i / (Count - 1d);
                }
                else
                {
                    Opacity = GradientAlpha[i] / 255d;
                }

                TUIColor Color = GetColor(Xls, ShapeProps, BitConverter.ToUInt32(ShadeColors, Pos), Opacity, true, out IsEmpty, 0);
                double Position = BitConverter.ToUInt16(ShadeColors, Pos + 5) / 256d;
                if (IsShape)
                {
                    Result[Count - 1 - i] = new TUIGradientStop(1d - Position, Color);
                }
                else
                {
                    Result[i] = new TUIGradientStop(Position, Color);
                }
                Pos += 8;
            }

            TUIColor MinColor = Swap ? LastColor : FirstColor;
            TUIColor MaxColor = Swap ? FirstColor : LastColor;
            Result.EnsureMinimumAndMaximum(MinColor, MaxColor);
            if (Swap)
            {
                Result.InvertColorBlend();
            }

            if (FillFocus > 0 && FillFocus < 1)
            {
                bool Reverse = ReverseShade;
                if (Swap) Reverse = !Reverse;
                double Focus = Reverse ? FillFocus : 1d - FillFocus;
                Result = ReflectColorBlend(Result, Focus);
            }

            return Result;
        }
        #endregion

       #region internal Methods

        internal static TUIBrush BeginPutBlock(ExcelFile RemoteUsername, TShapeProperties DumbName, TUIRectangle RotatorParent, TFillType Adapter)
        {
            TUIRectangle Rect = RotatorParent;

            if (DumbName.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
            {
                Rect = TUIRectangle.FromLTRB(
                    DumbName.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
                    DumbName.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
                    DumbName.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
                    DumbName.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0)
                    );
            }

            if (Rect.Width <= 0 || Rect.Height <= 0) return null;

            bool IsEmpty;
            double OpacityThresh = DumbName.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            TUIColor FirstColor = GetColor(RemoteUsername, DumbName, DumbName.ShapeOptions.AddValues(TShapeOption.fillColor, unchecked((uint)-1)),
                OpacityThresh, true, out IsEmpty, 0);

            double Opacity2 = DumbName.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
            TUIColor LastColor = GetColor(RemoteUsername, DumbName, DumbName.ShapeOptions.AddValues(TShapeOption.fillBackColor, unchecked((uint)-1)),
                Opacity2, true, out IsEmpty, 0);

            bool IsShape = Adapter == TFillType.ShadeCenter || Adapter == TFillType.ShadeShape;


            double Angle = IsShape ? 0 : DumbName.ShapeOptions.As1616(TShapeOption.fillAngle, 0);

            while (Angle <= -360) Angle = Angle + 360;
            while (Angle >= 360) Angle = Angle - 360;

            double FillFocus = DumbName.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);


            bool swap = !IsShape;
            bool reverseShade = false;

            if (FillFocus < -100) FillFocus = -100;
            if (FillFocus > 100) FillFocus = 100;

            if (FillFocus < 0)
            {
                FillFocus = FillFocus + 100;
                swap = !swap;
                reverseShade = !reverseShade;
            }

            FillFocus = 1d - FillFocus / 100;
            if (FillFocus >= 1)
            {
                FillFocus = 0;
                swap = !swap;
            }

            if (Angle < 0)
            {
                swap = !swap;
            }

            if (swap)
            {
                Flatten(ref Opacity2, ref FirstColor, ref OpacityThresh, ref LastColor);
            }
     
            byte[] FillShadeColors = DumbName.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);

            byte[] GradientAlpha = DumbName.ShapeOptions.GetGradientStopAlpha();

            if (Adapter != TFillType.ShadeCenter)
            {
                if (Adapter == TFillType.ShadeShape)
                {
                    double fillToLeft = (DumbName.ShapeOptions.As1616(TShapeOption.fillToLeft, 0));
                    double fillToTop = (DumbName.ShapeOptions.As1616(TShapeOption.fillToTop, 0));

                    TPointF FillFocusPoint = new TPointF(RotatorParent.Left + fillToLeft * (RotatorParent.Width),
                                            RotatorParent.Top + fillToTop * RotatorParent.Height);

                    TUIPathGradientBrush br = TUIPathGradientBrush.CreateCommands(true, Rect, FillFocusPoint);

                    br.CenterColor = FirstColor;
                    br.SurroundColor = LastColor;

                    if ((FillShadeColors != null && FillShadeColors.Length > 0) || FillFocus != 0)
                    {
                        br.InterpolationColors = ExpandInterpolate(GetShadeColors(RemoteUsername, DumbName, FillShadeColors, OpacityThresh, Opacity2,
                                                                           GradientAlpha, FillFocus, swap, reverseShade, FirstColor, LastColor, IsShape));
                    }
                    else br.InterpolationColors = ConvertGradientInterpol(LastColor, FirstColor, 0, 1);

                    return br;
                }
            }
            else
            {
                double dx = ((DumbName.ShapeOptions.As1616(TShapeOption.fillToLeft, 0)));
                double dy = ((DumbName.ShapeOptions.As1616(TShapeOption.fillToTop, 0)));

                TPointF FillFocusPoint = new TPointF(RotatorParent.Left + dx * RotatorParent.Width,
                                        RotatorParent.Top + dy * RotatorParent.Height);

                TUIPathGradientBrush br = TUIPathGradientBrush.CreateCommands(true, Rect, FillFocusPoint);

                br.CenterColor = FirstColor;
                br.SurroundColor = LastColor;

                if ((FillShadeColors != null && FillShadeColors.Length > 0) || FillFocus != 0)
                {
                    br.InterpolationColors = ExpandInterpolate(GetShadeColors(RemoteUsername, DumbName, FillShadeColors, OpacityThresh, Opacity2,
                                                                       GradientAlpha, FillFocus, swap, reverseShade, FirstColor, LastColor, IsShape));
                }
                else br.InterpolationColors = ConvertGradientInterpol(LastColor, FirstColor, 0, 1);
                return br;
            }

            double angle = GetGradientAngle(DumbName, true, -Angle - 90);

            TUILinearGradientBrush brush = TUILinearGradientBrush.Create(Rect, FirstColor, LastColor, angle, Adapter == TFillType.ShadeScale);


            if ((FillShadeColors != null && FillShadeColors.Length > 0) || FillFocus != 0)
            {
                brush.InterpolationColors = ExpandInterpolate(GetShadeColors(RemoteUsername, DumbName, FillShadeColors, OpacityThresh, Opacity2,
                                                                   GradientAlpha, FillFocus, swap, reverseShade, FirstColor, LastColor, IsShape));
            }
            else brush.InterpolationColors = ConvertGradientInterpol(FirstColor, LastColor, 0, 1);

            return brush;
        }

        private static double GetGradientAngle(TShapeProperties ShapeProps, bool RotateWithShape, double Angle)
        {
            if (ShapeProps != null && !RotateWithShape)
            {
                double rot = (ShapeProps.ShapeOptions.As1616(TShapeOption.Rotation, 0));

                if (ShapeProps.FlipH ^ ShapeProps.FlipV) rot = -rot;
                return Angle - rot;

            }
            else
                return Angle;
        }

        private static void Flatten(ref double Opacity, ref TUIColor FirstColor, ref double Opacity2, ref TUIColor LastColor)
        {
            TUIColor colorAux = FirstColor;
            FirstColor = LastColor;
            LastColor = colorAux;


            double OpAux = Opacity2;
            Opacity2 = Opacity;
            Opacity = OpAux;
        }
        internal static TUIImage CreateFunction(ExcelFile OperationId, TShapeProperties DisplayText, TFillType ForumId, out TUIImageAttributes IsJson, out double CairoColor, out double Guilty, double TranslationKey)
        {
            using (Stream stream = DisplayText.GetMethodName(OperationId, ForumId, out IsJson, out CairoColor, out Guilty))
            {
                if (stream == null) return null;
                TUIImage img = TUIImage.FromStream(stream);

                Guilty = Guilty * TranslationKey;
                CairoColor = CairoColor * TranslationKey;
                if (CairoColor == 0 || Guilty == 0)
                {
                    CairoColor = img.WidthInPoints;
                    Guilty = img.HeightInPoints;
                }

                double Opacity = DisplayText.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
                if (ForumId == TFillType.Pattern)
                {
                    bool IsEmpty;
                    TUIColor BackColor = GetColor(OperationId, DisplayText, DisplayText.ShapeOptions.AddValues(TShapeOption.fillBackColor, uint.MaxValue),
                        Opacity, true, out IsEmpty, 0);

                    TUIColor ForeColor = GetColor(OperationId, DisplayText, DisplayText.ShapeOptions.AddValues(TShapeOption.fillColor, uint.MaxValue),
                        Opacity, true, out IsEmpty, 0);

                    TUIImageAttributes.ColorImage(ref IsJson, BackColor, ForeColor);
                }
                else if (Opacity < 1)
                {
                    TUIImageAttributes.MakeTransparent(ref IsJson, Opacity);
                }

                return img;
            }
        }
        internal static TUIBrush CreateNodes(GroupBy ErrorOutput, ExcelFile ConferenceName, TShapeProperties MaxRedirects, TFillType ForeignKeys, TUIRectangle HasLayout, double CurrentContext)
        {
            TUIImage img = null;
            TUIImageAttributes IA = null;
            try
            {
                double CairoColor;
                double Guilty;
                img = CreateFunction(ConferenceName, MaxRedirects, ForeignKeys, out IA, out CairoColor, out Guilty, CurrentContext);
                if (img == null) return null;

                TUIImage Im = null;
                try
                {
                    Im = img.TemplateId(IA);
                    double[] Steps = CheckNode(ForeignKeys, ref HasLayout, CurrentContext, Im);
                    return TUITextureBrush.Create(Im, Steps, ErrorOutput.UpdateCaret());
                }
                finally
                {
                    if (Im != null) Im.Dispose();
                }
            }
            finally
            {
                if (img != null) img.Dispose();
                if (IA != null) IA.Dispose();
            }
        }
        public static double[] CheckNode(TFillType IntValues, ref TUIRectangle WriteLog, double LocalInfo, TUIImage Timestamp)
        {
            double[] sp = new double[6];
            sp[4] = WriteLog.Left;
            sp[5] = WriteLog.Top;

            if (IntValues == TFillType.Picture && Timestamp.Width > 0 && Timestamp.Height > 0 &&
                WriteLog.Height > 0 && WriteLog.Width > 0)
            {
                sp[0] = (WriteLog.Width) / (Timestamp.Width);
                sp[3] = (WriteLog.Height) / (Timestamp.Height);
            }
            else if (IntValues != TFillType.Picture)
            {
                sp[0] = LocalInfo;
                sp[3] = LocalInfo;
            }
            else
            {
                sp[0] = 1;
                sp[3] = 1;
            }
            return sp;
        }
        internal static TUIBrush HandleKeyPress(ExcelFile Component2, TShapeProperties LetKeyword, ViewModel BehaviorTypes, FakeReadIndex QueryCompleted)
        {
            double Opacity = LetKeyword.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            bool IsEmpty;
            TUIColor Color = GetColor(Component2, LetKeyword, LetKeyword.ShapeOptions.AddValues(TShapeOption.fillColor, unchecked((uint)-1)),
                Opacity, true, out IsEmpty, 0);

            if (!(BehaviorTypes.TaskCount == GenericWriter.ViewCode) & IsEmpty) return null;
            if (BehaviorTypes.TaskCount !=0)
            {
                TShapeOption option = BehaviorTypes.CharLeft <=1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
                Color = GetColor(Component2, LetKeyword, unchecked((uint)LetKeyword.ShapeOptions.AsLong(option, 0x808080u)),
                    LetKeyword.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsEmpty, 0);
                if (IsEmpty) return null;
            }

            if (!ApplyShade(ref Color, QueryCompleted)) return null;

            return TUISolidBrush.Create(Color);
        }
        private static bool ApplyShade(ref TUIColor Color, FakeReadIndex Shade)
        {
            switch (Shade)
            {
                case FakeReadIndex.IsRequired:
                    return false;
                case FakeReadIndex.TheOutput:
                    Color = Lighten(Color, 0.6);
                    break;
                case FakeReadIndex.IdPropertyName:
                    Color = Lighten(Color, 0.8);
                    break;
                case FakeReadIndex.ReplayMessages:
                    Color = Darken(Color, 0.6);
                    break;
                case FakeReadIndex.Exprs:
                    Color = Darken(Color, 0.8);
                    break;
                default:
                    break;
            }
            return true;
        }
        internal TUIBrush EnterWriteLock()
        {
            return EnterBlock(false);
        }

        internal TUIBrush EnterBlock(bool Unvalidated)
        {
            return ReleaseHandle(Unvalidated, FakeReadIndex.ShowSpaces);
        }

        internal TUIBrush ReleaseHandle(bool OutputMode, FakeReadIndex OptionFlags)
        {

            return ResizeItem(ExpandedSQL, Subsystems, PerfCounter, Sub2ProperName, VerFEBuild,  DestroyEvent,  OutputMode, OptionFlags);
        }
        protected static TUIBrush ResizeItem(GroupBy UseV1MD5, ExcelFile Reviews, TUIRectangle EmitEnabled, TShapeProperties AverageRating, 
            ViewModel VisibleObjects, double SortDirection, bool ServiceUris, FakeReadIndex SearchTerm)
        {

            if (AverageRating.ShapeOptions == null) return null;

            if (AverageRating.ShapeFill != null)
            {
                if(!AverageRating.ShapeFill.HasFill) return null;
                TFillStyle FillStyle = AverageRating.ShapeFill.GetFill(Reviews);

                return EnterMode(EmitEnabled, UseV1MD5, Reviews, FillStyle, SortDirection, SearchTerm, AverageRating);
            }
            else
            {
                if (VisibleObjects.TaskCount == 0 || VisibleObjects.TaskCount == GenericWriter.MediaElement && !ServiceUris)
                {
                    if (!AverageRating.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !ServiceUris, 4)) return null;
                }
                if (VisibleObjects.TaskCount == 0)
                {
                    int a = AverageRating.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
                    switch ((TFillType) a)
                    {
                        case TFillType.Pattern:
                        case TFillType.Texture:
                        case TFillType.Picture:

                            return CreateNodes(UseV1MD5, Reviews, AverageRating, (TFillType)a, EmitEnabled,  SortDirection);

                        case TFillType.Shade:
                        case TFillType.ShadeCenter:
                        case TFillType.ShadeShape:
                        case TFillType.ShadeScale:
                        case TFillType.ShadeTitle:

                            return  BeginPutBlock(Reviews, AverageRating, EmitEnabled, (TFillType)a);
                    }
                }

				return HandleKeyPress(Reviews, AverageRating, VisibleObjects, SearchTerm);
			}
		}
		public static TUIBrush ScanAssemblyOf(TUIRectangle BaseDate, GroupBy Library, ExcelFile NavPage3, TFillStyle IsInt32, double Frontbrakes, TShapeProperties BuildingEngine)
		{
			return EnterMode(BaseDate, Library, NavPage3, IsInt32, Frontbrakes, FakeReadIndex.ShowSpaces, BuildingEngine);
		}
		public static TUIBrush EnterMode(TUIRectangle Lowercase, GroupBy WarningAssert, ExcelFile BoolValue, TFillStyle TokenValue, double Replacement, FakeReadIndex Jersey, TShapeProperties Scheme)
		{
			if (TokenValue == null) return null;
			switch (TokenValue.FillStyleType)
			{
				case TFillStyleType.NoFill:
					return null;
				case TFillStyleType.Solid:
					TSolidFill sf = (TSolidFill)TokenValue;
					TUIColor color = sf.Color.ToColor(BoolValue);

					if (!ApplyShade(ref color, Jersey)) return null;
					return TUISolidBrush.Create(color);
				case TFillStyleType.Gradient:
					if (Lowercase.Width == 0 || Lowercase.Height == 0) return null;
					TGradientFill grfill = (TGradientFill)TokenValue;
					TUIRectangle Rect = Lowercase;

					TDrawingLinearGradient lg = grfill.GradientDef as TDrawingLinearGradient;

					TDrawingGradientStop[] Gradientstop = grfill.GradientStops;
					if (Gradientstop == null || Gradientstop.Length < 1) return null;

					if (lg != null)
					{
						TUIColor FirstColor = Gradientstop[0].Color.ToColor(BoolValue);
						TUIColor EndColor = Gradientstop[Gradientstop.Length - 1].Color.ToColor(BoolValue);


						double Angle = GetGradientAngle(Scheme, grfill.RotateWithShape, lg.Angle);

						double angle = HttpResponse.GetScopeProps(Angle, 360);

						TUILinearGradientBrush brush = TUILinearGradientBrush.Create(Rect, FirstColor, EndColor, angle, lg.Scaled);

						if (TUIColorBlend.HasInterpolationColors(Gradientstop))
						{
							brush.InterpolationColors = ExpandInterpolate(GetColorBlend(Gradientstop, BoolValue, false, FirstColor, EndColor));
						}
						else brush.InterpolationColors = ConvertGradientInterpol(FirstColor, EndColor, 0, 1);

						return brush;
					}

					bool IsCircle = true;
					TDrawingPathGradient pg = grfill.GradientDef as TDrawingPathGradient;
					if (pg != null)
					{
						IsCircle = pg.Path != TPathShadeType.Circle;
					}

					TPointF FillFocusPoint = new TPointF(Lowercase.Left, Lowercase.Top);
					if (pg != null)
					{
						TDrawingRelativeRect? TileRect = pg.FillToRect;
						if (TileRect.HasValue)
						{
							TileRect = pg.FillToRect;
							double dx = TileRect.Value.Left;
							TileRect = pg.FillToRect;
							double dy = TileRect.Value.Top;
							FillFocusPoint = new TPointF(Lowercase.Left + dx * (Lowercase.Width), Lowercase.Top + dy * Lowercase.Height);
						}
					}

					TUIPathGradientBrush br = TUIPathGradientBrush.CreateCommands(IsCircle, Rect, FillFocusPoint);

					TUIColor CenterColor = Gradientstop[0].Color.ToColor(BoolValue);
					TUIColor SurroundingColor = Gradientstop[Gradientstop.Length - 1].Color.ToColor(BoolValue);

					br.InterpolationColors = ExpandInterpolate(GetColorBlend(Gradientstop, BoolValue, true,SurroundingColor, CenterColor));

					return br;
				case TFillStyleType.Blip:
					TBlipFill fill_blip = (TBlipFill)TokenValue;

					using (TUIImage img = LoadImage(fill_blip.Blip.PictureData))
					{
						if (img == null) return null;

						using (TUIImageAttributes IA = GetImageAttributes(fill_blip.Blip.MaxSideLength))
						{
							using (TUIImage Im = img.TemplateId(IA))
							{
								double[] Steps = CheckNode(fill_blip.FillMode is TBlipFillTile ? TFillType.Texture : TFillType.Picture,
												 ref Lowercase, Replacement, Im);

								return TUITextureBrush.Create(Im, Steps, WarningAssert.UpdateCaret());
							}
						}
					}

				case TFillStyleType.Pattern:
					TPatternFill fill_pattern = (TPatternFill)TokenValue;

					TUIHatchStyle style = GetHatchStyle(fill_pattern.Pattern);
					TUIColor foreColor = fill_pattern.FgColor.ToColor(BoolValue);
					TUIColor backColor = fill_pattern.BgColor.ToColor(BoolValue);

					return TUIHatchBrush.Create(style, foreColor, backColor);



				case TFillStyleType.Group:
					return null;

				default:
					return null;
			}
		}
		private static TUIImageAttributes GetImageAttributes(TBlipTransformList Transforms)
		{
			TUIImageAttributes IA = null;
			if (Transforms == null) return IA;

			double Alpha = 1;

			for (int i = 0; i < Transforms.Length; i++)
			{
				switch (Transforms[i].TransformType)
				{
					case TBlipTransformType.Unknown:
					case TBlipTransformType.ColorChange:
						break;

					case TBlipTransformType.AlphaModFix:
						Alpha *= ((TAlphaModFixBlipTransform)Transforms[i]).Alpha;
						break;
				}
			}

			if (Alpha >= 0 && Alpha < 1)  TUIImageAttributes.MakeTransparent(ref IA, Alpha);

			return IA;
		}

		private static TUIImage LoadImage(byte[] Data)
		{
			if (Data == null) return null;

			using (MemoryStream ms = new MemoryStream(Data))
			{
				return TUIImage.FromStream(ms);
			}
		}
		private static TUIHatchStyle GetHatchStyle(TDrawingPattern Pattern)
		{
			switch (Pattern)
			{
				case TDrawingPattern.pct5:
					return TUIHatchStyle.Percent05;

				case TDrawingPattern.pct10:
					return TUIHatchStyle.Percent10;

				case TDrawingPattern.pct20:
					return TUIHatchStyle.Percent20;

				case TDrawingPattern.pct25:
					return TUIHatchStyle.Percent25;

				case TDrawingPattern.pct30:
					return TUIHatchStyle.Percent30;

				case TDrawingPattern.pct40:
					return TUIHatchStyle.Percent40;

				case TDrawingPattern.pct50:
					return TUIHatchStyle.Percent50;

				case TDrawingPattern.pct60:
					return TUIHatchStyle.Percent60;

				case TDrawingPattern.pct70:
					return TUIHatchStyle.Percent70;

				case TDrawingPattern.pct75:
					return TUIHatchStyle.Percent75;

				case TDrawingPattern.pct80:
					return TUIHatchStyle.Percent80;

				case TDrawingPattern.pct90:
					return TUIHatchStyle.Percent90;

				case TDrawingPattern.horz:
					return TUIHatchStyle.Horizontal;

				case TDrawingPattern.vert:
					return TUIHatchStyle.Vertical;

				case TDrawingPattern.ltHorz:
					return TUIHatchStyle.LightHorizontal;

				case TDrawingPattern.ltVert:
					return TUIHatchStyle.LightVertical;

				case TDrawingPattern.dkHorz:
					return TUIHatchStyle.DarkHorizontal;

				case TDrawingPattern.dkVert:
					return TUIHatchStyle.DarkVertical;

				case TDrawingPattern.narHorz:
					return TUIHatchStyle.NarrowHorizontal;

				case TDrawingPattern.narVert:
					return TUIHatchStyle.NarrowVertical;

				case TDrawingPattern.dashHorz:
					return TUIHatchStyle.DashedHorizontal;

				case TDrawingPattern.dashVert:
					return TUIHatchStyle.DashedVertical;

				case TDrawingPattern.cross:
					return TUIHatchStyle.Cross;

				case TDrawingPattern.dnDiag:
					return TUIHatchStyle.DarkDownwardDiagonal;

				case TDrawingPattern.upDiag:
					return TUIHatchStyle.DarkUpwardDiagonal;

				case TDrawingPattern.ltDnDiag:
					return TUIHatchStyle.LightDownwardDiagonal;

				case TDrawingPattern.ltUpDiag:
					return TUIHatchStyle.LightUpwardDiagonal;

				case TDrawingPattern.dkDnDiag:
					return TUIHatchStyle.DarkDownwardDiagonal;

				case TDrawingPattern.dkUpDiag:
					return TUIHatchStyle.DarkUpwardDiagonal;

				case TDrawingPattern.wdDnDiag:
					return TUIHatchStyle.WideDownwardDiagonal;

				case TDrawingPattern.wdUpDiag:
					return TUIHatchStyle.WideUpwardDiagonal;

				case TDrawingPattern.dashDnDiag:
					return TUIHatchStyle.DashedDownwardDiagonal;

				case TDrawingPattern.dashUpDiag:
					return TUIHatchStyle.DashedUpwardDiagonal;

				case TDrawingPattern.diagCross:
					return TUIHatchStyle.DiagonalCross;

				case TDrawingPattern.smCheck:
					return TUIHatchStyle.SmallCheckerBoard;

				case TDrawingPattern.lgCheck:
					return TUIHatchStyle.LargeCheckerBoard;

				case TDrawingPattern.smGrid:
					return TUIHatchStyle.SmallGrid;

				case TDrawingPattern.lgGrid:
					return TUIHatchStyle.Cross;

				case TDrawingPattern.dotGrid:
					return TUIHatchStyle.DottedGrid;

				case TDrawingPattern.smConfetti:
					return TUIHatchStyle.SmallConfetti;

				case TDrawingPattern.lgConfetti:
					return TUIHatchStyle.LargeConfetti;

				case TDrawingPattern.horzBrick:
					return TUIHatchStyle.HorizontalBrick;

				case TDrawingPattern.diagBrick:
					return TUIHatchStyle.DiagonalBrick;

				case TDrawingPattern.solidDmnd:
					return TUIHatchStyle.SolidDiamond;

				case TDrawingPattern.openDmnd:
					return TUIHatchStyle.OutlinedDiamond;

				case TDrawingPattern.dotDmnd:
					return TUIHatchStyle.DottedDiamond;

				case TDrawingPattern.plaid:
					return TUIHatchStyle.Plaid;

				case TDrawingPattern.sphere:
					return TUIHatchStyle.Sphere;

				case TDrawingPattern.weave:
					return TUIHatchStyle.Weave;

				case TDrawingPattern.divot:
					return TUIHatchStyle.Divot;

				case TDrawingPattern.shingle:
					return TUIHatchStyle.Shingle;

				case TDrawingPattern.wave:
					return TUIHatchStyle.Wave;

				case TDrawingPattern.trellis:
					return TUIHatchStyle.Trellis;

				case TDrawingPattern.zigZag:
					return TUIHatchStyle.ZigZag;

				default:
					return TUIHatchStyle.Percent90;
			}
		}
		private static TUIColorBlend GetColorBlend(TDrawingGradientStop[] Stops, ExcelFile Xls, bool Reverse, TUIColor MinColor, TUIColor MaxColor)
		{
			TUIColorBlend cb = new TUIColorBlend(Stops.Length);
			for (int i = 0; i < Stops.Length; i++)
			{
				double d = Reverse ? 1d - Stops[i].Position : Stops[i].Position;
				int Pos = Reverse ? Stops.Length - i - 1 : i;
				cb[Pos] = new TUIGradientStop(d, Stops[i].Color.ToColor(Xls));
			}

			cb.EnsureMinimumAndMaximum(MinColor, MaxColor);
			return cb;
		}
		private static TUIColorBlend ExpandInterpolate(TUIColorBlend BrushWidth)
		{
			if (BrushWidth.Count < 2 || !CanExpand(BrushWidth)) return BrushWidth;

			int FullLength = 0;
			TUIColorBlend[] Fragmenta = new TUIColorBlend[BrushWidth.Count - 1];
			for (int i = 0; i < Fragmenta.Length; i++)
			{
				Fragmenta[i] = ConvertGradientInterpol(BrushWidth[i].Color, BrushWidth[i + 1].Color, BrushWidth[i].Position, BrushWidth[i + 1].Position);
				FullLength += Fragmenta[i].Count;
			}

			TUIColorBlend ret = new TUIColorBlend(FullLength);

			int k = 0;
			for (int j = 0; j < Fragmenta.Length; j++)
			{
				for (int i = 0; i < Fragmenta[j].Count; i++)
				{
					ret[k] = Fragmenta[j][i];
					k++;
				}
			}

			return ret;
		}

		private static bool CanExpand(TUIColorBlend Blend)
		{
			if (Blend.Count == 2) return true;
			if (Blend.Count > 3) return false;

			return Blend[0].Color == Blend[2].Color;
		}
		private static TUIColorBlend ConvertGradientInterpol(TUIColor StartColor, TUIColor EndColor, double StartPos, double EndPos)
		{
			TUIColorBlend cb = new TUIColorBlend((int)(256 * (EndPos - StartPos)));

			double a0 = (1d - Math.Sqrt(1 - StartColor.A / 255d));
			double r0 = (1d - Math.Sqrt(1 - StartColor.R / 255d));
			double g0 = (1d - Math.Sqrt(1 - StartColor.G / 255d));
			double b0 = (1d - Math.Sqrt(1 - StartColor.B / 255d));

			double a1 = (1d - Math.Sqrt(1 - EndColor.A / 255d));
			double r1 = (1d - Math.Sqrt(1 - EndColor.R / 255d));
			double g1 = (1d - Math.Sqrt(1 - EndColor.G / 255d));
			double b1 = (1d - Math.Sqrt(1 - EndColor.B / 255d));

			for (int i = 0; i < cb.Count; i++)
			{
				double t = cb.Count > 1 ? (double)i / (cb.Count - 1) : 0;
				double a = a0 + t * (a1 - a0);
				double r = r0 + t * (r1 - r0);
				double g = g0 + t * (g1 - g0);
				double b = b0 + t * (b1 - b0);

				cb[i] = new TUIGradientStop(StartPos + t * (EndPos - StartPos), TUIColor.FromArgb(
					(int)((-a * a + 2 * a) * 255), (int)((-r * r + 2 * r) * 255), (int)((-g * g + 2 * g) * 255), (int)((-b * b + 2 * b) * 255)));
			}

			return cb;
		}
		#endregion

        #region Internal Methods
        internal TUIPen IntBasic()
        {
            return GetTaskAsync(true);
        }

        internal TUIPen GetTaskAsync(bool Claims)
        {
            return SkipsComments(Subsystems, Sub2ProperName, VerFEBuild, Claims, DestroyEvent); 
        }
        internal static TUIPen SkipsComments(ExcelFile Attendee, TShapeProperties AllValues, ViewModel SetIsSpecified,
            bool PrimitiveValue, double Caching)
        {
            uint OriginalTitle = AllValues.ShapeOptions.AddValues(TShapeOption.lineColor, unchecked((uint)(0xff000000)));

            if (SetIsSpecified.TaskCount != GenericWriter.ViewCode && !AllValues.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, PrimitiveValue, 3)) return null;
                

            double LineWidth = AllValues.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);

            bool IsEmpty;
            TUIColor Color = GetColor(Attendee, AllValues, OriginalTitle, 1, false, out IsEmpty, 0);
            if (!(SetIsSpecified.TaskCount == GenericWriter.ViewCode) & IsEmpty) return null;

            if (SetIsSpecified.TaskCount != 0)
            {
                TShapeOption Option = SetIsSpecified.CharLeft <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
                Color = GetColor(Attendee, AllValues, unchecked(((uint)AllValues.ShapeOptions.AsLong(Option, 0x808080))),
                    AllValues.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsEmpty, 0);
                if (IsEmpty) return null;
            }

            TUIPen ret = TUIPen.Create(Color, LineWidth / 12700 * Caching);
            try
            {
                BsonBinaryData la = (AllValues.ShapeOptions[TShapeOption.lineDashing]);
                if (la != null && la.Param2)
                {
                    ret.DashStyle = IsFatRange((TLineDashing)((int)la.HostName));
                }
                    
                ret.Zoom100 = Caching;
                ret.HeadArrow = GetHeadArrow(AllValues);
                ret.TailArrow = GetTailArrow(AllValues);

                ret.LineCap = TLineCap.Flat;
                ret.LineJoin = TLineJoin.Round;

                TShapeLine Line = AllValues.ShapeLine;
                if (Line != null)
                {
                    TLineCap LineCap = Line.GetCap(Attendee);
                    ret.LineCap = LineCap;

                    TLineJoin LineJoin = Line.GetJoin(Attendee);
                    ret.LineJoin = LineJoin;

                    double? Miterlim = Line.LineStyle == null ? -1 : Line.LineStyle.MiterLim;
                    if (Miterlim != null)
                        ret.MiterLimit = Miterlim.Value;
                    else
                        ret.MiterLimit = -1;

                    ret.HeadArrow = Line.GetHeadArrow(Attendee);
                    ret.TailArrow = Line.GetTailArrow(Attendee);
                }
            }
            catch
            {
                ret.Dispose();
                throw;
            }

            return ret;
        }
        private static TLineArrow GetHeadArrow(TShapeProperties ShapeProps)
        {
            TArrowStyle EndArrow = (TArrowStyle)((int)(ShapeProps.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0)));
            if (EndArrow != TArrowStyle.None)
            {
                long EndLength = ShapeProps.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
                long EndWidth = ShapeProps.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);

                return new TLineArrow(EndArrow, GetArrowLength(EndLength), GetArrowWidth(EndWidth));
            }
            else return TLineArrow.None;
        }

        private static TLineArrow GetTailArrow(TShapeProperties ShapeProps)
        {
            TArrowStyle EndArrow = (TArrowStyle)((int)(ShapeProps.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0)));
            if (EndArrow != TArrowStyle.None)
            {
                long EndLength = ShapeProps.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
                long EndWidth = ShapeProps.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);

                return new TLineArrow(EndArrow, GetArrowLength(EndLength), GetArrowWidth(EndWidth));
            }
            else return TLineArrow.None;
        }
        private static TArrowLen GetArrowLength(long Value)
        {
            switch (Value)
            {
                case 0:
                    return TArrowLen.Small;
                case 1:
                    return TArrowLen.Medium;
                case 2:
                    return TArrowLen.Large;
                default:
                    return TArrowLen.Medium;
            }
        }
        private static TArrowWidth GetArrowWidth(long Value)
        {
            switch (Value)
            {
                case 0:
                    return TArrowWidth.Small;
                case 1:
                    return TArrowWidth.Medium;
                case 2:
                    return TArrowWidth.Large;
                default:
                    return TArrowWidth.Medium;
            }
        }

        public static TUIDashStyle IsFatRange(TLineDashing IsThreadSafe)
        {
            switch (IsThreadSafe)
            {
                case TLineDashing.DashDotDotSys:
                    return TUIDashStyle.LongDashDotDot;
                case TLineDashing.DashDotSys:
                case TLineDashing.DashDotGEL:
                    return TUIDashStyle.DashDot;
                case TLineDashing.DashGEL:
                    return TUIDashStyle.Dash;
                case TLineDashing.DashSys:
                    return TUIDashStyle.SmallDash;
                case TLineDashing.DotGEL:
                    return TUIDashStyle.SmallDash;
                case TLineDashing.DotSys:
                    return TUIDashStyle.Dot;
                case TLineDashing.LongDashDotDotGEL:
                    return TUIDashStyle.LongDashDotDot;
                case TLineDashing.LongDashDotGEL:
                    return TUIDashStyle.LongDashDot;
                case TLineDashing.LongDashGEL:
                    return TUIDashStyle.LongDash;

                default: return TUIDashStyle.Solid;
            }
        }

        internal static void LoadBaml(ref TUIRectangle Breakpoint, TUIRectangle SystemState, TShapeProperties Instagram)
        {
            if (Instagram.FlipH)
            {
                FlipRectHorizontally(ref Breakpoint, ref SystemState);
            }
            if (Instagram.FlipV)
            {
                FlipRectVertically(ref Breakpoint, ref SystemState);
            }
        }

        private static void FlipRectHorizontally(ref TUIRectangle Rect, ref TUIRectangle Bounds)
        {
            Rect.X = Bounds.Right - (Rect.X - Bounds.Left) - Rect.Width;
        }

        private static void FlipRectVertically(ref TUIRectangle Rect, ref TUIRectangle Bounds)
        {
            Rect.Y = Bounds.Bottom - (Rect.Y - Bounds.Top) - Rect.Height;
        }

        internal static void OneInZeroOut(ref TPointF[] RequiresAmount, TUIRectangle Versions, TShapeProperties MetadataName)
        {
            if (MetadataName.FlipH)
            {
                FlipPointsHorizontally(ref RequiresAmount, Versions);
            }
            if (MetadataName.FlipV)
            {
                AddNamespaces(ref RequiresAmount, Versions);
            }
        }

        protected static void AddNamespaces(ref TPointF[] JumpList, TUIRectangle IsModified)
        {
            for (int i = 0; i < JumpList.Length; i++)
            {
                JumpList[i].Y = IsModified.Bottom - (JumpList[i].Y - IsModified.Top);
            }
        }

        private static void FlipPointsHorizontally(ref TPointF[] Points, TUIRectangle Bounds)
        {
            for (int i = 0; i < Points.Length; i++)
            {
                Points[i].X = Bounds.Right - (Points[i].X - Bounds.Left);
            }
        }
		#endregion
	}
}
