using System;
using FlexCel.Core;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
#if (DESKTOP)
using System.Drawing.Imaging;
#else
using ExCSS;
#endif


namespace FlexCel.Render
{
  internal partial class SpecialPath : Immortal
  {

    internal void JobsPaused(ExcelChart HandlerName, SetOperation Browser)
    {
      StateEquals.Test3x1(OrderDate);
      StateEquals.EndOperation();
      try
      {
        ExplicitLayout = HandlerName.Style;
        FileBasename = HandlerName.IsXlsxChart;

        GetIdGenerator(HandlerName);

        TChartOptions[] ChartOptions = HandlerName.ChartOptions;
        TChart3DOptions Chart3DOptions = HandlerName.Chart3DOptions;
        TChartAxis[] ChartAxis = HandlerName.GetChartAxis();
        TDataLabel[] MyDataLabel = HandlerName.GetDataLabels();
        TDataLabel ChartTitle = HandlerName.GetTitle();

        SecondEnum AllCustomFonts = new SecondEnum(MyDataLabel, ChartOptions);

        bool UseDXChartLayout = (HandlerName.PlotArea != null && HandlerName.PlotArea.LayoutAsExcel2003); //this does not mean the chart is for Excel 2003, it can be an xlsx chart too.
        DataApi DataApi = new DataApi(EmptyRecords, UseDXChartLayout);
        TUIRectangle MaximumChartSpace = InKeywordRole;

        TUIRectangle AvailableDataRect = HandleChanged(MaximumChartSpace, !FileBasename, DataApi);
        if (AvailableDataRect.Height <= 0 || AvailableDataRect.Width <= 0) return;

        //some of the series can be hidden, so the array is trimmed after it is filled.
        ChartSeries[] Local_SeriesValues = new ChartSeries[HandlerName.SeriesCount];
        int Local_SeriesValues_Count = 0;
        for (int i = 1; i <= Local_SeriesValues.Length; i++)
        {
          ChartSeries s = HandlerName.GetSeries(i, false, true, true);
          if (!s.DataValuesHidden)
          {
            Local_SeriesValues[Local_SeriesValues_Count] = s;
            TChartType CheckType = HandlerName.ChartOptions[Local_SeriesValues[Local_SeriesValues_Count].ChartOptionsIndex].ChartType;
            if (CheckType == TChartType.Scatter || CheckType == TChartType.Bubble) OnFileActivity(Local_SeriesValues[Local_SeriesValues_Count]);
            Local_SeriesValues_Count++;
          }
        }
        if (Local_SeriesValues_Count != HandlerName.SeriesCount)
        {
          ChartSeries[] S1 = new ChartSeries[Local_SeriesValues_Count];
          Array.Copy(Local_SeriesValues, S1, Local_SeriesValues_Count);
          Local_SeriesValues = S1;
        }

        object[][] CellValues = null; //we get this values later, after we get the series info.

#region  inicializers for plotformat.
      int[] SeriesValuesLen = null;
      MongoMessage[] MarkerRects = null; //all the size needed to paint the markers.
      MongoMessage[] SerieExtraRects = null;
      int[] MarkerRectsLen = null;
#endregion

      //Calc err bars.
      for (int i = 0; i < Local_SeriesValues.Length; i++)
      {
        if (Local_SeriesValues[i].VerticalErrorBars != null && Local_SeriesValues[i].DataValues != null)
          Local_SeriesValues[i].VerticalErrorBars.CalcErrorValues(Local_SeriesValues.Length, Local_SeriesValues[i].DataValues.Length, (j, r) => { return Local_SeriesValues[j].DataValues[r] is double ? (double)Local_SeriesValues[j].DataValues[r] : 0; }, (j, r) => { return Local_SeriesValues[j].DataValues[r] != null; }, i);

        if (Local_SeriesValues[i].HorizontalErrorBars != null && Local_SeriesValues[i].CategoriesValues != null)
          Local_SeriesValues[i].HorizontalErrorBars.CalcErrorValues(Local_SeriesValues.Length, Local_SeriesValues[i].CategoriesValues.Length, (j, r) => { return Local_SeriesValues[j].CategoriesValues[r] is double ? (double)Local_SeriesValues[j].CategoriesValues[r] : 0; }, (j, r) => { return Local_SeriesValues[j].CategoriesValues[r] is double; }, i);
      }

      TUIRectangle ByteValue = TUIRectangle.Empty; //this is the plot rectangle after auto adjustment when specifiying plotarea original positions.

#region      Separate labels
      ChunkFooter SpaRoom2 = new ChunkFooter(this, Calltype, null, HandlerName, MaximumChartSpace, AvailableDataRect, MaximumChartSpace, Browser, EmptyRecords, ChartOptions, Local_SeriesValues, CellValues, null, UseDXChartLayout, GradientOutput, FileBasename);
      bool IsBarType = BuildModule(ChartOptions, Local_SeriesValues);

      //We measure all the series so that we can autoscale the axis if this is needed.
      Unsubscribed = new TextMap(ChartOptions, Local_SeriesValues);

      PopType PopType = new PopType(this, Calltype, StateEquals, HandlerName, MaximumChartSpace, AvailableDataRect, Local_SeriesValues, Browser, EmptyRecords, ChartOptions, IsBarType, UseDXChartLayout, GradientOutput, Unsubscribed);

      bool UsePies = ReadInt64(ChartOptions);
      if (Local_SeriesValues.Length == 1 || (UsePies && Local_SeriesValues.Length > 0)) ChartTitle = GetUnixTime(ChartTitle, Local_SeriesValues[0], HandlerName.DefaultTitleFont);

      SplitName(ChartTitle, MaximumChartSpace, AvailableDataRect, SpaRoom2, DataApi, HandlerName.DefaultTitleFont);
      double ChartTitlePixelsToOmit = StubPipeline(ChartTitle, MaximumChartSpace, AvailableDataRect, SpaRoom2, DataApi, HandlerName.DefaultTitleFont);

      PopType.OpenBrace(ChartTitlePixelsToOmit);
#endregion

#region      GetExactValues from MongoMessage.
      //we will repeat the following process up to 3 times. It is the only
      //way to be sure ActualValue values are initialized and we have reduced rect to 
      //the smallest size possible (because changing plot area size can affect label measure and viceversa).
      for (int GiveUp = 0; GiveUp < 3; GiveUp++)
      {
        TUIRectangle OldPlotRect = ByteValue;
        ByteValue = GetPopDelta(Browser, HandlerName.PlotArea, ChartAxis, SerieExtraRects, MarkerRects, ref MaximumChartSpace, PopType, SpaRoom2, ChartTitle, ref CellValues, DataApi, ChartOptions, ListFiles(MyDataLabel), HandlerName.DefaultTitleFont, HandlerName.DefaultFont, AvailableDataRect);
        if (ByteValue.Height <= 0 || ByteValue.Width <= 0) return;
        if (ByteValue == OldPlotRect) break;

        ScrollToHome(HandlerName, Browser, ByteValue, Local_SeriesValues, ChartOptions, ChartAxis, out SeriesValuesLen, out MarkerRects, out MarkerRectsLen, ref CellValues, out SerieExtraRects);
      }

      if (SerieExtraRects == null || MarkerRects == null) return;

      for (int i = 0; i < MarkerRects.Length; i++)
      {
        if (Double.IsNaN(MarkerRects[i].HookFormSubmit) || Double.IsInfinity(MarkerRects[i].HookFormSubmit)) return;
        if (Double.IsNaN(MarkerRects[i].IsCheckable) || Double.IsInfinity(MarkerRects[i].IsCheckable)) return;
      }

      for (int i = 0; i < SerieExtraRects.Length; i++)
      {
        if (Double.IsNaN(SerieExtraRects[i].HookFormSubmit) || Double.IsInfinity(SerieExtraRects[i].HookFormSubmit)) return;
        if (Double.IsNaN(SerieExtraRects[i].IsCheckable) || Double.IsInfinity(SerieExtraRects[i].IsCheckable)) return;
      }

      //Last check to see if data is not smaller than what Excel2007 calculated.
      if (HashSmall(ref ByteValue, HandlerName, AvailableDataRect, MaximumChartSpace, ChartOptions))
        ScrollToHome(HandlerName, Browser, ByteValue, Local_SeriesValues, ChartOptions, ChartAxis, out SeriesValuesLen, out MarkerRects, out MarkerRectsLen, ref CellValues, out SerieExtraRects);
#endregion

      if (ByteValue.Width <= 1 || ByteValue.Height <= 1) return;
      {
#region Format serie
#region Occlude
        WarningRegions Occlude = new WarningRegions(StateEquals, ByteValue, InKeywordRole, AvailableDataRect, EmptyRecords); //once we have the markers rectangle, we can initialize the second AvoidList to a good size.

        TChartPlotArea PlotArea = HandlerName.PlotArea;

        bool IsPie = false;
        if (ChartOptions.Length != 0 && !HandlerName.IsXlsxChart) IsPie = ChartOptions[0].ChartType == TChartType.Pie;

        ForAll(Occlude, PlotArea);

        if (!IsPie && !UsePies) 
        {
          for (int i = SerieExtraRects.Length - 1; i >= 0; i--)
            ReadReference(Occlude, SerieExtraRects[i], MarkerRects[i]);
        }
        
        GetUriString(Occlude, PlotArea);
#endregion

        bool DataLabelWarning = false;

        TUIRectangle[][] LabelPoss = new TUIRectangle[SeriesValuesLen.Length][];
        for (int i = 0; i < SeriesValuesLen.Length; i++)
          LabelPoss[i] = new TUIRectangle[SeriesValuesLen[i]];

        StateEquals.EndOperation();
        try
        {
          StateEquals.Test3x1(MixedUnits(ByteValue));
          Rounding(Occlude, Browser, HandlerName, ChartOptions, ByteValue, Local_SeriesValues, SeriesValuesLen, MarkerRects, SerieExtraRects, MarkerRectsLen, AllCustomFonts, MaximumChartSpace, PlotArea, ref DataLabelWarning, LabelPoss);
        }
        finally
        {
          StateEquals.DockTarget();
        }

        IsAnonymous(Occlude, MaximumChartSpace, ByteValue, Browser, SerieExtraRects, MarkerRects, PlotArea, true, !DataLabelWarning);

#region Paint Items
        ChunkFooter SpaRoom3 = new ChunkFooter(this, Calltype, StateEquals, HandlerName, MaximumChartSpace, AvailableDataRect, MaximumChartSpace, Browser, EmptyRecords, ChartOptions, Local_SeriesValues, CellValues, Occlude, UseDXChartLayout, GradientOutput, FileBasename);
        SpaRoom3.SortBundles(ChartTitle, AllCustomFonts, LabelPoss);

        for (int i = 0; i < SerieExtraRects.Length; i++)
        {
          if (SerieExtraRects[i].NonceLength)
          {
            GetTwoArgs(SerieExtraRects[i], MarkerRects[i], MaximumChartSpace, AvailableDataRect, ByteValue, DataApi, SpaRoom2, HandlerName.DefaultAxisTitleFont);
            PostProcess(HandlerName, SpaRoom3, SerieExtraRects[i].OriginalSize);
          }          
        }
        for (int i = 0; i < MarkerRects.Length; i++)
        {
          if (MarkerRects[i].NonceLength)
          {
            GetTwoArgs(MarkerRects[i], SerieExtraRects[i], MaximumChartSpace, AvailableDataRect, ByteValue, DataApi, SpaRoom2, HandlerName.DefaultAxisTitleFont);
            PostProcess(HandlerName, SpaRoom3, MarkerRects[i].OriginalSize);
          }
        }
        PopType.NotOfType(ChartTitlePixelsToOmit);
#endregion
#endregion
      }

      }
      finally
      {
      StateEquals.DockTarget();
      }
    }

    private static void PostProcess(ExcelChart Us, ChunkFooter Rend, TDataLabel TagValue)
    {
      Rend.AddDistinct(TagValue, null, Us.DefaultAxisTitleFont, TUIRectangle.Empty, false);
    }

    private void ScrollToHome(ExcelChart HandlerName, SetOperation Browser, TUIRectangle Param1, ChartSeries[] PropertyList, TChartOptions[] MessageHandler, TChartAxis[] ApplicationName, out int[] ListFile, out MongoMessage[] Qx, out int[] GuidValue, ref object[][] BasicBehavior, out MongoMessage[] Qy)
    {
      GetBlendOps(Param1, Browser, HandlerName, PropertyList, MessageHandler, ApplicationName, out ListFile, out Qx, out GuidValue, ref BasicBehavior);
      Forward1(Param1, Browser, HandlerName, PropertyList, MessageHandler, ApplicationName, ListFile, Qx, out Qy);
      Unprotect(Qy, ListFile, Browser, Param1);
    }

    /// <summary>
    /// XlsBlib does not calculate chart data and it can end up with a value smaller than the real one.
    /// We just assure the chart is at least as big, so it looks reasonable and is not clipped.
    /// </summary>
    private bool HashSmall(ref TUIRectangle ShowModuleName, ExcelChart Exclude, TUIRectangle ObjectCount, TUIRectangle PressAnyKey, TChartOptions[] IsStaticCall)
    {
      if (Exclude.PlotArea == null || Exclude.PlotArea.CalculatedPosition.WidthMode == TChartRelativeMode.None ||
        Exclude.PlotArea.CalculatedPosition.HeightMode == TChartRelativeMode.None || Exclude.PlotArea.CalculatedPosition.X2 <= 0 ||
        Exclude.PlotArea.CalculatedPosition.Y2 <= 0) return false;

      if (Exclude.PlotArea.Position.LayoutTarget == TChartLayoutTarget.Inner)
      {
        if (!Exclude.PlotArea.Position.IsAutomatic) return false;

      }
      TUIRectangle DataRect = Exclude.PlotArea.CalculatedPosition.CalcRect(new TPointF(0, 0), ObjectCount);
      DataRect = SortAscending(ShowModuleName, DataRect);
      DataRect = SortAscending(DataRect, PressAnyKey);

      DataRect = GetNoneIntent(IsStaticCall, DataRect.X, DataRect.Y, DataRect.Right, DataRect.Bottom);
      if (DataRect.Height <= 1 || DataRect.Width <= 1) return false;

      if (ShowModuleName == DataRect) return false;

      ShowModuleName = DataRect;
      return true;
    }

    public TUIRectangle IsComplete()
    {
      DataApi DataApi = new DataApi(EmptyRecords, !FileBasename);
      return HandleChanged(InKeywordRole, !FileBasename, DataApi);
    }

    private static TUIRectangle HandleChanged(TUIRectangle SpeechRegion, bool ReadOutEvents, DataApi FoundRoutes)
    {
      TUIRectangle AvailableDataRect = SpeechRegion;
      if (ReadOutEvents)
        AvailableDataRect.Inflate(-FoundRoutes.TabsToSpaces, -FoundRoutes.TabsToSpaces);

      return AvailableDataRect;
    }

    private TDataLabel GetUnixTime(TDataLabel JoinVariable, ChartSeries CurrentVersion, TFlxChartFont VersionFile)
    {
      if (JoinVariable == null || JoinVariable.LabelValues == null || JoinVariable.LabelValues.Length == 0 || GetNodeSeq(JoinVariable))
      {
        if (CurrentVersion != null)
        {
          TDataLabel TitleLabel = JoinVariable == null? new TDataLabel(): (TDataLabel)JoinVariable.Clone();
          TitleLabel.LinkedTo = TLinkOption.ChartTitle;
          TitleLabel.LabelValues = new object[] { CurrentVersion.TitleValue };
          if (TitleLabel.TextOptions != null && TitleLabel.TextOptions.Font == null) TitleLabel.TextOptions.Font = VersionFile;

          return TitleLabel;
        }
      }

      if (JoinVariable.TextOptions != null && JoinVariable.TextOptions.Font == null)
      {
        TDataLabel XlFilename = (TDataLabel)JoinVariable.Clone();
        XlFilename.TextOptions.Font = new TFlxChartFont();
        XlFilename.TextOptions.Font.Scale = 1;
        XlFilename.TextOptions.Font.Font = new TFlxFont("Arial", 360, Colors.Black, TFlxFontStyles.None, TFlxUnderline.None, 0, 0, TFontScheme.None);
        return XlFilename;
      }

      return JoinVariable;
    }

    private static bool GetNodeSeq(TDataLabel Frames)
    {
      if (Frames.LabelValues.Length != 1) return false;
      string S = Frames.LabelValues[0] as string; //no need to trim it, only white space not empty string.
      if (S == null && ! (Frames.LabelValues[0] is String)) return false;    //This could be a formula.
      return String.IsNullOrEmpty(S);
    }

    private TDataLabel ListFiles(TDataLabel[] GroupKeyword)
    {
      if (GroupKeyword == null) return null;
      for (int StringAppend = 0; StringAppend < GroupKeyword.Length; StringAppend++)
      {
        if (GroupKeyword[StringAppend] != null && GroupKeyword[StringAppend].DataPointIndex == -1) return GroupKeyword[StringAppend];
      }
      return null;
    }

    private static bool ReadInt64(TChartOptions[] AsInt32)
    {
      bool Result = false;
      for (int Checkpoint = 0; Checkpoint < AsInt32.Length; Checkpoint++)
      {
        if (AsInt32[Checkpoint].ChartType != TChartType.Pie) return false;
        Result = true;
      }

      return Result;
    }

    private void SplitName(TDataLabel Filepath, TUIRectangle Applies, TUIRectangle LocalInstance, ChunkFooter SpaRoom13, DataApi PocoChild, TFlxChartFont ConnectTimeout)
    {
      if (Filepath == null) return;
      if (Filepath.LabelOptions == null || Filepath.LabelOptions.Deleted) return;
      if (Filepath.TextOptions == null) return;

      TUIRectangle PutSessionData = DataApi.TestOrNull(ref Applies, PocoChild.OpenId);
      TUIRectangle TitleRect = StartAccepting(PutSessionData, Filepath, SpaRoom13, "Chart Title", ConnectTimeout, LocalInstance);
      TPointF PointF = new TPointF((Applies.Width - TitleRect.Width) / 2, PocoChild.IsCount);

      if (Filepath.LabelOptions.Position != TLabelPos.Default) PointF = GetStartOffset(PointF, Filepath, Applies, LocalInstance, LocalInstance, 4000, false, 1, 1);
      FilterEndpoint(Applies, ref PointF, TitleRect);
      Filepath.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor,
        PointF.X / Applies.Width, PointF.Y / Applies.Height, TitleRect.Width / Applies.Width, TitleRect.Height / Applies.Height);
      Filepath.EnclosingRect = CopyStream(Applies, Filepath.EnclosingRect, PointF, TitleRect.Width, TitleRect.Height); //This is not correct, but it's only a prediction of the enclosing rect.
    }

    private static void FilterEndpoint(TUIRectangle ByteValue, ref TPointF Breakpoints, TUIRectangle Symmetry)
    {
      if (Breakpoints.X < 0) Breakpoints.X = 0;
      if (Breakpoints.X + Symmetry.Width > ByteValue.Width) Breakpoints.X = ByteValue.Width - Symmetry.Width;
      if (Breakpoints.Y < 0) Breakpoints.Y = 0;
      if (Breakpoints.Y + Symmetry.Height > ByteValue.Height) Breakpoints.Y = ByteValue.Height - Symmetry.Height;
    }

    private TPointF GetStartOffset(TPointF EmailSubject, TDataLabel ConsumedData, TUIRectangle Inherited, TUIRectangle SenderName, TUIRectangle Minute, double JoinExpression, bool IsLcid, double BasisSet, double ProvenancePath)
    {
      TPointF Origin = new TPointF(Inherited.Left + EmailSubject.X, Inherited.Top + EmailSubject.Y);
      if (ConsumedData.PositionZeroBased.HasValue)
      {
        TUIRectangle Rect = ConsumedData.PositionZeroBased.Value.CalcRect(Origin, Inherited);
        return new TPointF(Rect.X - Inherited.Left, Rect.Y - Inherited.Top);
      }

      TXlsChartLabelPosition Position = ConsumedData.PositionXls;

      if (Position.PointIs0to4000) return new TPointF(Inherited.Left - Inherited.Left + SenderName.Width * Position.Point.X / 4000, Inherited.Top - Inherited.Top + SenderName.Height * Position.Point.Y / 4000);
      double Row = IsLcid ? Position.Point.Y : Position.Point.X;
      double Col = IsLcid ? Position.Point.X : Position.Point.Y;
      double XOff = Origin.X - Inherited.Left + BasisSet * Minute.Width * Row / JoinExpression;
      double YOff = Origin.Y - Inherited.Top + ProvenancePath * Minute.Height * Col / JoinExpression;
      return new TPointF(XOff, YOff);
    }

    private void GetTwoArgs(MongoMessage SomeString, MongoMessage OutputFiles, TUIRectangle Transport, TUIRectangle IsFatalEnabled, TUIRectangle ReadLocalTime, DataApi IsReplicaSet, ChunkFooter ValueInt, TFlxChartFont ShouldShow)
    {
      if (SomeString.OriginalSize == null) return;
      if (SomeString.OriginalSize.LabelOptions == null || SomeString.OriginalSize.LabelOptions.Deleted) return;
      if (SomeString.OriginalSize.TextOptions == null) return;

      double XOff, YOff;

      double Width = SomeString.EventMessage.Width;
      double Height = SomeString.EventMessage.Height;
      if (Width == 0 || Height == 0)
      {
        SomeString.EventMessage = StartAccepting(Transport, SomeString.OriginalSize, ValueInt, "Axis Title", ShouldShow, IsFatalEnabled);
        Width = SomeString.EventMessage.Width;
        Height = SomeString.EventMessage.Height;
      }
      TChartLegendPos ChartLegendPlacement = ForwardChar4(SomeString, OutputFiles);

      if (SomeString.TpType)
      {
        XOff = ReadLocalTime.Left + ReadLocalTime.Width / 2 - Width / 2;
        if (ChartLegendPlacement == TChartLegendPos.Top)
        {
          double Discarded = SomeString.OriginalSize.LabelOptions != null && SomeString.OriginalSize.LabelOptions.CanOverlapWithChart ? 0 : Height;
          if (SomeString.BlockSize != null && SomeString.BlockSize.Value < ReadLocalTime.Top) YOff = SomeString.BlockSize.Value - Discarded - IsReplicaSet.StartsLine; //this is the point where the title ends.
          else YOff = ReadLocalTime.Top - Discarded;
        }
        else
        {
          double ExtraPadding = SomeString.OriginalSize.LabelOptions != null && SomeString.OriginalSize.LabelOptions.CanOverlapWithChart ? Height : 0;
          if (SomeString.IsFatalEnabled != null && SomeString.IsFatalEnabled.Value > ReadLocalTime.Bottom) YOff = SomeString.IsFatalEnabled.Value - ExtraPadding + IsReplicaSet.StartsLine;
          else YOff = ReadLocalTime.Bottom - ExtraPadding;
        }
      }
      else
      {
        YOff = ReadLocalTime.Top + ReadLocalTime.Height / 2 - Height / 2;
        if (ChartLegendPlacement == TChartLegendPos.Left)
        {
          double Discarded = SomeString.OriginalSize.LabelOptions != null && SomeString.OriginalSize.LabelOptions.CanOverlapWithChart ? 0 : Width;
          if (SomeString.RecOEM != null && SomeString.RecOEM.Value < ReadLocalTime.Left) XOff = SomeString.RecOEM.Value - Discarded - IsReplicaSet.PhotoId; //this is the point where the title ends.
          else XOff = ReadLocalTime.Left - Discarded;
        }
        else
        {
          double ExtraPadding = SomeString.OriginalSize.LabelOptions != null && SomeString.OriginalSize.LabelOptions.CanOverlapWithChart ? Width : 0;
          if (SomeString.SavedLocation != null && SomeString.SavedLocation.Value > ReadLocalTime.Right) XOff = SomeString.SavedLocation.Value - ExtraPadding + IsReplicaSet.PhotoId;
          else XOff = ReadLocalTime.Right - ExtraPadding;
        }
      }

      TPointF EmailSubject = new TPointF(XOff - Transport.Left, YOff - Transport.Top);

      if (SomeString.OriginalSize.LabelOptions.Position != TLabelPos.Default)
      {
        MongoMessage Primary = SomeString.TpType ? SomeString : OutputFiles;
        MongoMessage Misc2 = !SomeString.TpType ? SomeString : OutputFiles;

        double Primary1Mult = Primary.SystemCore && Primary != SomeString ? -1 : 1;
        double Misc2Mult = Misc2.SystemCore && Misc2 != SomeString ? 1 : -1;

        EmailSubject = GetStartOffset(EmailSubject, SomeString.OriginalSize, Transport, IsFatalEnabled, ReadLocalTime, 1000, SomeString.TpType, Primary1Mult, Misc2Mult);
      }
      FilterEndpoint(Transport, ref EmailSubject, new TUIRectangle(0, 0, Width, Height));
      SomeString.OriginalSize.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor,
        EmailSubject.X / Transport.Width, EmailSubject.Y / Transport.Height, Width / Transport.Width, Height / Transport.Height);
      SomeString.OriginalSize.EnclosingRect = CopyStream(Transport, SomeString.OriginalSize.EnclosingRect, EmailSubject, Width, Height); //This is not correct, but it's only a prediction of the enclosing rect.
    }


    private TUIRectangle CopyStream(TUIRectangle NextChar, TUIRectangle CacheFilename, TPointF ChainIndex, double MinRange, double IsNestedPublic)
    {
      double Xoff = ChainIndex.X + MinRange / 2;
      double Yoff = ChainIndex.Y + IsNestedPublic / 2;

      return new TUIRectangle(NextChar.Left + Xoff - CacheFilename.Width / 2, NextChar.Top + Yoff - CacheFilename.Height / 2, CacheFilename.Width, CacheFilename.Height);
    }

    private double StubPipeline(TDataLabel ByteBuffer, TUIRectangle DataTypeId, TUIRectangle TextArea, ChunkFooter MultiMedia, DataApi FullLength, TFlxChartFont Exponent)
    {
      if (ByteBuffer == null) return 0;
      if (ByteBuffer.LabelOptions == null || ByteBuffer.LabelOptions.Deleted) return 0;
      if (ByteBuffer.TextOptions == null) return 0;
      if (ByteBuffer.LabelOptions.CanOverlapWithChart) return 0;
      if (!ByteBuffer.PositionZeroBased.HasValue) return 0;

      double Bottom = ByteBuffer.PositionZeroBased.Value.Y2 == 0 ? 0 : FullLength.IsCount;
      return ByteBuffer.PositionZeroBased.Value.Y2 * DataTypeId.Height + Bottom;
    }

    private TUIRectangle GetPopDelta(SetOperation WatermarkText, TChartPlotArea CheckedToken, TChartAxis[] ValidationData, MongoMessage[] OnFound, MongoMessage[] InnerValidator, ref TUIRectangle LastWarning, PopType CryptoKeyStore, ChunkFooter ToolbarIcon, TDataLabel OtherGuid, ref object[][] ModifierTokens, DataApi ShippingCode, TChartOptions[] GlobalSettings, TDataLabel IsEmptyElement, TFlxChartFont UseCheckpoints, TFlxChartFont InnerBehavior, TUIRectangle Multiply)
    {
      TUIRectangle Outer;
      TUIRectangle Inner = TUIRectangle.Empty;
      TUIRectangle Bounds;

      bool IsPositionAutomatic = CheckedToken == null || CheckedToken.Position.IsAutomatic;
      if (IsPositionAutomatic)
      {
        Outer = OnDrop(LastWarning, OtherGuid, ShippingCode);
        Outer = WriteRsrc(Outer, ShippingCode, CryptoKeyStore);

        Inner = Outer;
        Outer = BitXor(LastWarning, Outer, Multiply, ToolbarIcon, OnFound, InnerValidator, ShippingCode, InnerBehavior);
        Bounds = Outer;
      }
      else
      {
        TUIRectangle Max = CheckedToken.Position.RectangleStartsAtZero ? LastWarning : Multiply; //because in Excel, when you modify the middle it starts from 0s.

        TChartRelativeRectangle Pos = CheckedToken.Position.Rectangle;

        double WidthFactor = Pos.WidthMode == TChartLayoutMode.Factor ? Pos.X2 : Pos.X2 * 2 - 1;
        if (WidthFactor < 0) WidthFactor = 0;

        double HeightFactor = Pos.HeightMode == TChartLayoutMode.Factor ? Pos.Y2 : Pos.Y2 * 2 - 1;
        if (HeightFactor < 0) HeightFactor = 0;

        TPointF MaxPos = new TPointF(Max.Left + Max.Width * (1 - WidthFactor) / 2, Max.Top + Max.Height * (1 - HeightFactor) / 2);

        Outer = Pos.CalcRect(MaxPos, Max);
        Outer = SortAscending(Outer, LastWarning);

        if (CheckedToken.Position.LayoutTarget == TChartLayoutTarget.Outer)
          Outer = UpdateEvent(WatermarkText, ValidationData, OnFound, InnerValidator, ToolbarIcon, ref ModifierTokens, ShippingCode, Outer, Outer, TUIRectangle.Empty, false, Outer);

        Bounds = LastWarning;
      }
      
      Outer = UpdateEvent(WatermarkText, ValidationData, OnFound, InnerValidator, ToolbarIcon, ref ModifierTokens, ShippingCode, Bounds, Outer, Inner, true, Multiply);
      
      if (IsPositionAutomatic) Outer = ToScalarArray(Inner, Outer, ShippingCode.NullableInt);

      Outer = GetNoneIntent(GlobalSettings, Outer.X, Outer.Y, Outer.Right, Outer.Bottom);

      if (IsPositionAutomatic) Outer = TestFindAll(GlobalSettings, IsEmptyElement, Outer);
      return Outer;
    }

    private TUIRectangle SortAscending(TUIRectangle ExcludePaths, TUIRectangle RotateZoom)
    {
      if (ExcludePaths.Left >= RotateZoom.Left && ExcludePaths.Right <= RotateZoom.Right && ExcludePaths.Top >= RotateZoom.Top && ExcludePaths.Bottom <= RotateZoom.Bottom) return ExcludePaths;
      return TUIRectangle.FromLTRB(Math.Max(ExcludePaths.Left, RotateZoom.Left), Math.Max(ExcludePaths.Top, RotateZoom.Top), Math.Min(ExcludePaths.Right, RotateZoom.Right), Math.Min(ExcludePaths.Bottom, RotateZoom.Bottom));
    }

  }
}
