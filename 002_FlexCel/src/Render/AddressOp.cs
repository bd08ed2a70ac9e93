/*
 * Chart data labels are laid out and drawn, with optional mirroring of their coordinates inside a
 * reference rectangle. AddressOp.SkipTakeSource walks the standalone labels and each series' point
 * labels and sends every label that is not deleted to GetTPForType. GetTPForType builds the text
 * with BeginingOfLine and CreateCore, then measures it and shifts it to its anchor. When either
 * BehaviorSpec has OptionSet, it mirrors the box through the shared DebugTarget. It then draws the
 * frame, the text and an optional leader line on Discriminator. DebugTarget's drawing helpers
 * apply the same mirroring before handing shapes to its OrderItem.
 */
#region Using directives



using System;
using System.Collections.Generic;
using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
    /// <summary>
    /// Wraps an OrderItem drawing target and mirrors coordinates inside the TrsutedAuth rectangle
    /// before each drawing call.
    /// </summary>
    internal sealed class DebugTarget
    {
        /// <summary>
        /// Receives every drawing call after its coordinates have been mirrored.
        /// </summary>
        internal OrderItem SearchForNode;

        /// <summary>
        /// Reference rectangle for all mirroring: a span is reflected across the centre of this
        /// rectangle.
        /// </summary>
        internal TUIRectangle TrsutedAuth;

        internal TUIRectangle GuidField;

        internal DebugTarget(OrderItem InsertSQL, TUIRectangle CanPage, TUIRectangle IsArbiter)
        {
            SearchForNode = InsertSQL;
            TrsutedAuth = CanPage;
            GuidField = IsArbiter;
        }

        internal TUISize Prepare2(string Descrption, TUIFont IndentSize)
        {
            return SearchForNode.TypesOf(Descrption, IndentSize);
        }

        /// <summary>
        /// Handles the horizontal axis for a spec whose PackagesFile is true, and returns true
        /// whenever that spec applies, even if OptionSet is false. The reflection maps the span [x,
        /// x+width] to its mirror image; for example, with Left=10, Right=110, x=20 and width 30,
        /// the result is 10+110-20-30=70, so [20,50] becomes [70,100].
        /// </summary>
        internal bool ArgumentsAll(BehaviorSpec Deletejob, ref double Nickname, double Percent)
        {
            if (Deletejob != null && Deletejob.PackagesFile)
            {
                if (Deletejob.OptionSet)
                {
                    Nickname = TrsutedAuth.Left + TrsutedAuth.Right - Nickname - Percent;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first spec that claims the horizontal axis (non-null with PackagesFile) decides the
        /// result, and the second is only consulted when the first does not. If neither applies,
        /// the value comes back unchanged.
        /// </summary>
        internal double CreateRuns(BehaviorSpec Adjustments, BehaviorSpec IsReadonly, double ScopeVariables, double Factories)
        {
            if (!ArgumentsAll(Adjustments, ref ScopeVariables, Factories))
            {
                ArgumentsAll(IsReadonly, ref ScopeVariables, Factories);
            }
            return ScopeVariables;
        }

        /// <summary>
        /// Counterpart of ArgumentsAll for the vertical axis: it applies only to a spec whose
        /// PackagesFile is false, and reflects the span [y, y+height] across the vertical centre of
        /// TrsutedAuth.
        /// </summary>
        internal bool ColorLiterals(BehaviorSpec MaxLevel, ref double IsSingleton, double DomainWildcard)
        {
            if (MaxLevel != null && !MaxLevel.PackagesFile)
            {
                if (MaxLevel.OptionSet)
                {
                    IsSingleton = TrsutedAuth.Top + TrsutedAuth.Bottom - IsSingleton - DomainWildcard;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The same first-match fallback as CreateRuns, but for the vertical axis.
        /// </summary>
        internal double GetFlashPolicy(BehaviorSpec ShowArguments, BehaviorSpec ElseBlock, double FormatMessage, double MainModule)
        {
            if (!ColorLiterals(ShowArguments, ref FormatMessage, MainModule))
            {
                ColorLiterals(ElseBlock, ref FormatMessage, MainModule);
            }
            return FormatMessage;
        }

        /// <summary>
        /// Mirrors both the position and the extent of the rectangle in place; the width and height
        /// are kept.
        /// </summary>
        internal void AbortSession(BehaviorSpec ScanInterval, BehaviorSpec Business, ref TUIRectangle Length)
        {
            Length.X = CreateRuns(ScanInterval, Business, Length.Left, Length.Width);
            Length.Y = GetFlashPolicy(ScanInterval, Business, Length.Top, Length.Height);
        }

        /// <summary>
        /// Mirrors a laid-out text box. The vertical delta of the box is added to every entry of
        /// ResourceFiles so that those values move with it. Each UseDBLocks entry is then mirrored
        /// horizontally, using as its width the rotated extent TheMedia*UsingScopes -
        /// CloseOutput*NumberOfErrors of the matching CurrentEntries item. CurrentEntries must
        /// therefore have at least as many items as UseDBLocks.
        /// </summary>
        internal void ExistingEvent(BehaviorSpec Breakpoints, BehaviorSpec RequestedUrl, ref TUIRectangle DateProperty, ref double[] UseDBLocks, ref double[] ResourceFiles, ContinueType CurrentEntries, double NumberOfErrors, double UsingScopes)
        {
            // The old Y is kept so that the shift applied to ResourceFiles is exactly the distance
            // the box moved.
            double a = DateProperty.Y;
            DateProperty.Y = GetFlashPolicy(Breakpoints, RequestedUrl, DateProperty.Y, DateProperty.Height);
            for (int b = 0; b < ResourceFiles.Length; b++)
            {
                ResourceFiles[b] += DateProperty.Y - a;
            }
            for (int c = 0; c < UseDBLocks.Length; c++)
            {
                UseDBLocks[c] = CreateRuns(Breakpoints, RequestedUrl, UseDBLocks[c], CurrentEntries[c].TheMedia * UsingScopes - CurrentEntries[c].CloseOutput * NumberOfErrors);
            }
            // X is mirrored last; nothing above depends on it.
            DateProperty.X = CreateRuns(Breakpoints, RequestedUrl, DateProperty.X, DateProperty.Width);
        }

        /// <summary>
        /// Fills the mirrored rectangle with the brush; the width and height pass through
        /// unchanged.
        /// </summary>
        internal void ConvertToInt(BehaviorSpec MinimumItems, BehaviorSpec IgnoreProxy, TUIBrush TriggerFlags, TUIRectangle OAuthTokens)
        {
            SearchForNode.AddFirst(TriggerFlags, CreateRuns(MinimumItems, IgnoreProxy, OAuthTokens.Left, OAuthTokens.Width), GetFlashPolicy(MinimumItems, IgnoreProxy, OAuthTokens.Top, OAuthTokens.Height), OAuthTokens.Width, OAuthTokens.Height);
        }

        internal void RunAnimateHide(BehaviorSpec CanAccept, BehaviorSpec ScrollOffset, TUIBrush RepeatInterval, double CorAppDomain2, double UnderlyingList, double VariableInfo, double ManagedType)
        {
            SearchForNode.AddFirst(RepeatInterval, CreateRuns(CanAccept, ScrollOffset, CorAppDomain2, VariableInfo), GetFlashPolicy(CanAccept, ScrollOffset, UnderlyingList, ManagedType), VariableInfo, ManagedType);
        }

        /// <summary>
        /// Draws a rectangle with both a pen and a brush after mirroring; GetActiveFrame uses the
        /// same FindEventNode call on the canvas for label frames.
        /// </summary>
        internal void GetExactType(BehaviorSpec OriginalAssets, BehaviorSpec SmallThumbnail, TUIPen PropInt, TUIBrush ShowMinButton, double CorModule, double HttpGone, double IsSilhouette, double DateTimeField)
        {
            SearchForNode.FindEventNode(PropInt, ShowMinButton, CreateRuns(OriginalAssets, SmallThumbnail, CorModule, IsSilhouette), GetFlashPolicy(OriginalAssets, SmallThumbnail, HttpGone, DateTimeField), IsSilhouette, DateTimeField);
        }

        internal void TestNotEqual(BehaviorSpec SourceVersion, BehaviorSpec Combinator, TUIImage ErrorReason, double IsFriend, double JoinIdentifier, double Mechanism, double ModifierTokens)
        {
            // A null image draws nothing.
            if (ErrorReason == null) { return; }
            // The destination is the mirrored rectangle and the source covers the whole image,
            // from (0,0) to its full size.
            SearchForNode.GetDefault(ErrorReason, new TUIRectangle(CreateRuns(SourceVersion, Combinator, IsFriend, Mechanism), GetFlashPolicy(SourceVersion, Combinator, JoinIdentifier, ModifierTokens), Mechanism, ModifierTokens), new TUIRectangle(0, 0, ErrorReason.Width, ErrorReason.Height), -1, 0, 65536, 0, TUIColor.Empty, null);
        }

        internal void ReadFatSection(BehaviorSpec Stylizer, BehaviorSpec Localities, TUIPen DoubleNull, double IdentifierType, double WarningsCount, double OrderId, double ResponseStatus)
        {
            // Each end of the line is mirrored as a point with zero extent, so the line is
            // reflected without being offset.
            SearchForNode.Filtered(DoubleNull, CreateRuns(Stylizer, Localities, IdentifierType, 0), GetFlashPolicy(Stylizer, Localities, WarningsCount, 0), CreateRuns(Stylizer, Localities, OrderId, 0), GetFlashPolicy(Stylizer, Localities, ResponseStatus, 0));
        }

        internal void Test1x0(BehaviorSpec BackTitle, BehaviorSpec Remaining, string CronExpression, TUIFont FriendId, TUIBrush MetaWriteRole, double IntProperty1, double PrefixString, double IsImplicit, double ConsumerId)
        {
            // The height passed for the vertical mirror is the negated ConsumerId, so Y maps to
            // Top+Bottom-Y+ConsumerId.
            SearchForNode.TextBoxLoaded(CronExpression, FriendId, MetaWriteRole, CreateRuns(BackTitle, Remaining, IntProperty1, IsImplicit), GetFlashPolicy(BackTitle, Remaining, PrefixString, -ConsumerId), TFlxReadingOrder.Context);
        }

        /// <summary>
        /// The points are copied only when a spec can actually mirror, so the caller's array is
        /// never modified. Without OptionSet, the original array is passed straight through.
        /// </summary>
        internal void AddBookmark(BehaviorSpec CorType, BehaviorSpec ReleaseNotes, TUIPen LongValue, TUIBrush IsApproved, TPointF[] Typename)
        {
            TPointF[] a = Typename;
            if ((CorType != null && CorType.OptionSet) || (ReleaseNotes != null && ReleaseNotes.OptionSet))
            {
                a = new TPointF[Typename.Length];
                for (int b = 0; b < Typename.Length; b++)
                {
                    a[b] = new TPointF(CreateRuns(CorType, ReleaseNotes, Typename[b].X, 0), GetFlashPolicy(CorType, ReleaseNotes, Typename[b].Y, 0));
                }
            }
            SearchForNode.CommonMethods(LongValue, IsApproved, a);
        }

        /// <summary>
        /// Same copy-then-mirror pattern as AddBookmark, sending the points to PageData.
        /// </summary>
        internal void IsSpacing(BehaviorSpec CaseToken, BehaviorSpec SomeOtherParam, TUIPen Bindings, TUIBrush FavoriteTeams, TPointF[] Manifest)
        {
            TPointF[] a = Manifest;
            if ((CaseToken != null && CaseToken.OptionSet) || (SomeOtherParam != null && SomeOtherParam.OptionSet))
            {
                a = new TPointF[Manifest.Length];
                for (int b = 0; b < Manifest.Length; b++)
                {
                    a[b] = new TPointF(CreateRuns(CaseToken, SomeOtherParam, Manifest[b].X, 0), GetFlashPolicy(CaseToken, SomeOtherParam, Manifest[b].Y, 0));
                }
            }
            SearchForNode.PageData(Bindings, FavoriteTeams, a);
        }

        /// <summary>
        /// Same copy-then-mirror pattern, for a pen-only NoCycle call.
        /// </summary>
        internal void ApplyChanges(BehaviorSpec ExcludedDates, BehaviorSpec SaveAs, TUIPen IsBsonDocument, TPointF[] NextTableName)
        {
            TPointF[] a = NextTableName;
            if ((ExcludedDates != null && ExcludedDates.OptionSet) || (SaveAs != null && SaveAs.OptionSet))
            {
                a = new TPointF[NextTableName.Length];
                for (int b = 0; b < NextTableName.Length; b++)
                {
                    a[b] = new TPointF(CreateRuns(ExcludedDates, SaveAs, NextTableName[b].X, 0), GetFlashPolicy(ExcludedDates, SaveAs, NextTableName[b].Y, 0));
                }
            }
            SearchForNode.NoCycle(IsBsonDocument, a);
        }
    }

    internal class TempDirectory : List<CorSymAddrKind>
    {
    }

    /// <summary>
    /// Pairs a string with an integer; TempDirectory is a list of these pairs.
    /// </summary>
    internal class CorSymAddrKind
    {
        internal string PreviousPolicy;

        internal int AwaitingStx;
        internal CorSymAddrKind(string CamelCased, int NamespaceUri)
        {
            PreviousPolicy = CamelCased;
            AwaitingStx = NamespaceUri;
        }
    }

    /// <summary>
    /// Lays out and draws chart data labels. It uses the inherited First rectangle as its reference
    /// area and Discriminator as the canvas.
    /// </summary>
    internal class AddressOp : PrepareAck
  {
    /// <summary>
    /// Per-series data (titles, names, categories, values and their formats), indexed by series
    /// number.
    /// </summary>
    private ChartSeries[] DerivedClass;
    /// <summary>
    /// Shared mirroring helper used whenever a label's specs request mirroring.
    /// </summary>
    private DebugTarget InnerObjects;


    internal const double OptionsRequest = 5;

    internal AddressOp(OpenIdStrings ControllerType, ExcelFile Plugin, OrderItem Jobgroup, ExcelChart Iteration, TUIRectangle CaseSensitive, TUIRectangle Value5, ControlColor Actual, double TypeCount, TChartOptions[] TotalTime, ChartSeries[] ConferenceName, DebugTarget CanTransform)
      : base(ControllerType, Plugin, Jobgroup, Iteration, CaseSensitive, Value5, Actual, TypeCount, TotalTime)
    {
      DerivedClass = ConferenceName;
      InnerObjects = CanTransform;
    }

    /// <summary>
    /// Standalone labels (those not linked as data labels) are drawn first, then every point label
    /// of every series. For each series, the label collection is indexed from 0 to lab.Mapper
    /// inclusive.
    /// </summary>
    internal void SkipTakeSource(TDataLabel[] FormatterType, OAuthTools PauseRequested, BehaviorSpec[] ErrorUri, BehaviorSpec[] Events)
    {
      if (FormatterType != null)
      {
          for (int scIdx = 0; scIdx < FormatterType.Length; scIdx++)
          {
              if (FormatterType[scIdx].LinkedTo != TLinkOption.DataLabel)
              {
                  WithContext(FormatterType[scIdx]);
              }
          }
      }

      for (int i = 0; i < DerivedClass.Length; i++)
      {
        MyWrapper lab = PauseRequested.ComputeIndex(i, DerivedClass[i].ChartOptionsIndex);
        // The cast to object forces a reference null check, bypassing any overloaded == on
        // MyWrapper.
        if ((object)lab == null) continue;

        for (int j = 0; j <= lab.Mapper; j++)
        {
          DatabaseHelper pos = lab[j];
          if (pos == null) continue;
          if (pos.NoResponse.LabelOptions.Deleted) continue;
          // Labels that point past the known series are skipped rather than indexing DerivedClass
          // out of range.
          if (pos.NoResponse.SeriesIndex >= DerivedClass.Length) continue;

          TFlxChartFont font = RouteData.DefaultLabelFont;
          int seriesIndex = pos.NoResponse.SeriesIndex;
          // A negative series index means the label belongs to the series whose collection is
          // being walked.
          if (seriesIndex < 0) seriesIndex = i;

          GetTPForType(pos.NoResponse, seriesIndex, DerivedClass[i].ChartOptionsIndex, pos.DecimalCtor, j, pos.MethodProps, pos.StoredContext, pos.InlineVar, pos.GitVersion, pos.ClosesExprs, pos, pos.InitObj, pos.IsVirtualCall, font);
        }
      }
    }

    /// <summary>
    /// Returns the label text, or null when nothing should be drawn. The parameters are the series
    /// index (IsMasterResult), the chart options index (MessageVersion), the point index
    /// (ContainerPath) and the percent value (EolMarker).
    /// </summary>
    internal TRichString BeginingOfLine(BehaviorSpec ExecutingQuery, TDataLabel IsPartialPart, int IsMasterResult, int MessageVersion, int ContainerPath, double EolMarker)
    {
      TChartType type = TChartType.Bar;
      // Bar is the chart type used when there is no chart options entry; CreateCore treats #N/A
      // differently for it.
      if (ModifierRole != null && MessageVersion < ModifierRole.Length) type = ModifierRole[MessageVersion].ChartType;

      switch (IsPartialPart.LabelOptions.DataType)
      {
        case TLabelDataValue.Manual:
          object[] text = IsPartialPart.LabelValues;
          // A manual label with no values has no text.
          if (text == null || text.Length == 0) return null;

          TRichString richText = text[0] as TRichString;
          if (richText != null) return richText;

          return CreateCore(text[0], IsPartialPart.NumberFormat, type);

        case TLabelDataValue.SeriesInfo:
          {
            // A title-linked label shows the series title, formatted with an empty format string.
            if (IsPartialPart.LinkedTo == TLinkOption.ChartTitle)
            {
              object title = null;
              if (IsMasterResult >= 0 && IsMasterResult < DerivedClass.Length) title = DerivedClass[IsMasterResult].TitleValue;
              if (title != null)
              {
                string format = string.Empty;
                return CreateCore(title, format, type);
              }
              return null;
            }

            // The parts are joined by the label's own separator, or "; " by default. For example,
            // ShowSeriesName and ShowValues with the name "Sales" and the value 12 give "Sales;
            // 12".
            TRichString sep = new TRichString("; ");
            if (IsPartialPart.LabelOptions.Separator != null) sep = new TRichString(IsPartialPart.LabelOptions.Separator);
            TRichString res = null;

            if (IsPartialPart.LabelOptions.ShowSeriesName)
            {
              if (res == null) res = new TRichString(); else res += sep;

              object seriesName = null;
              if (IsMasterResult >= 0 && IsMasterResult < DerivedClass.Length) seriesName = MapExpr.IsAccessibleAs(DerivedClass[IsMasterResult].TitleValue, DerivedClass[IsMasterResult].SeriesNumber);
              if (seriesName != null)
              {
                string format = OpenIdStrings.TestSave(string.Empty, null, ExecutingQuery);
                TRichString f = CreateCore(seriesName, format, type);
                // A null from any part suppresses the whole label, not just that part.
                if (f == null) return null;
                res += f;
              }
            }

            if (IsPartialPart.LabelOptions.ShowCategories)
            {
              if (res == null) res = new TRichString(); else res += sep;
              if (IsMasterResult >= 0 && IsMasterResult < DerivedClass.Length)
              {
                object[] cat = DerivedClass[IsMasterResult].CategoriesValues;

                object category = null;
                if (cat != null)
                {
                  if (ContainerPath >= 0 && ContainerPath < cat.Length) category = cat[ContainerPath];
                }
                else
                {
                  // Without category values, the category text is taken from Handler.GetArgument
                  // for this point index.
                  string number;
                  TUIColor col2 = TUIColor.Empty;
                  Handler.GetArgument(ExecutingQuery, ContainerPath, 1, out col2, out number);
                  category = number;
                }

                if (category != null)
                {
                  string autoFormat = null;
                  string[] fmts = DerivedClass[IsMasterResult].CategoriesFormats;
                  if (fmts != null && ContainerPath >= 0 && ContainerPath < fmts.Length) autoFormat = fmts[ContainerPath];

                  string format = null;
                  // When percents are shown, no number format is applied to the category.
                  if (!IsPartialPart.LabelOptions.ShowPercents) format = OpenIdStrings.TestSave(IsPartialPart.NumberFormat, autoFormat, ExecutingQuery);
                  TRichString f = CreateCore(category, format, type);
                  if (f == null) return null;
                  res += f;
                }
              }
            }
            bool showValue = IsPartialPart.LabelOptions.ShowValues;
            // The value is also evaluated when only a zero percent is shown. The value is then not
            // appended, but an empty cell that CreateCore turns into null still suppresses the
            // whole label.
            if (showValue || (IsPartialPart.LabelOptions.ShowPercents && EolMarker == 0))
            {
              if (showValue)
              {
                if (res == null) res = new TRichString(); else res += sep;
              }
              if (IsMasterResult >= 0 && IsMasterResult < DerivedClass.Length)
              {
                object[] vals = DerivedClass[IsMasterResult].DataValues;
                if (vals != null && ContainerPath >= 0 && ContainerPath < vals.Length)
                {
                  string autoFormat = null;
                  string[] fmts = DerivedClass[IsMasterResult].DataFormats;
                  if (fmts != null && ContainerPath >= 0 && ContainerPath < fmts.Length) autoFormat = fmts[ContainerPath];

                  string format = null;
                  if (!IsPartialPart.LabelOptions.ShowPercents) format = OpenIdStrings.TestSave(IsPartialPart.NumberFormat, autoFormat, ExecutingQuery);
                  TRichString f = CreateCore(vals[ContainerPath], format, type);
                  if (f == null) return null;
                  if (showValue) res += f;
                }
              }
            }

            if (IsPartialPart.LabelOptions.ShowPercents)
            {
              if (res == null) res = new TRichString();
              else
              {
                // A label with categories and a percent but no value puts the percent on a new
                // line instead of after the separator.
                if (IsPartialPart.LabelOptions.ShowCategories && !IsPartialPart.LabelOptions.ShowValues) res += new TRichString("\n"); else res += sep;
              }
              string format = OpenIdStrings.TestSave(IsPartialPart.NumberFormat, null, ExecutingQuery);
              // Percent labels without an explicit format use "0%".
              if (format == null || format.Length == 0) format = "0%";
              TRichString f = CreateCore(EolMarker, format, type);
              if (f == null) return null;
              res += f;
            }

            return res;
          }
        default:
          return null;
      }
    }

    /// <summary>
    /// Formats a single label value. Null means an empty cell: it returns null when empty cells are
    /// not plotted, formats 0 when they plot as zero, and otherwise formats the null as given.
    /// </summary>
    private TRichString CreateCore(object value, string format, TChartType type)
    {
      TUIColor col = TUIColor.Empty;
      bool isBar = type == TChartType.Bar;
      if (value == null)
      {
        switch (RouteData.PlotEmptyCells)
        {
          case TPlotEmptyCells.NotPlotted:
            return null;

          case TPlotEmptyCells.Zero:
            return TFlxNumberFormat.FormatValue(0, format, ref col, HttpMethods);
        }
      }

      if (value is TFlxFormulaErrorValue)
      {
        TFlxFormulaErrorValue err = (TFlxFormulaErrorValue)value;
        // Formula errors other than #N/A are shown as 0.
        if (err != TFlxFormulaErrorValue.ErrNA)
        {
          return TFlxNumberFormat.FormatValue(0, format, ref col, HttpMethods);
        }
        // #N/A yields no label, except on bar charts, where it is formatted like any other value.
        if (!isBar) return null;
      }

      return TFlxNumberFormat.FormatValue(value, format, ref col, HttpMethods);
    }

    /// <summary>
    /// Positions a rectangle inside First from the text options, in units of 1/4000 of First's
    /// size; for example, Width=400 and X=1000 give an offset of 100. The extent comes from the
    /// arguments.
    /// </summary>
    private TUIRectangle OnGetPing(TDataLabel HasDynamic, double DocComment, double IsLinkMetaData)
    {
        var pos = HasDynamic.LabelOptions.Position;
        return new TUIRectangle(First.Left + First.Width * HasDynamic.TextOptions.X / 4000.0, First.Top + First.Height * HasDynamic.TextOptions.Y / 4000.0, DocComment, IsLinkMetaData);
    }

    /// <summary>
    /// A default label width of one fifth of the rectangle's width.
    /// </summary>
    internal static double TypeName(TUIRectangle CurrentNode)
    {
      return CurrentNode.Width / 5.0;
    }

    /// <summary>
    /// Same 1/4000 placement as OnGetPing, but relative to the given rectangle and sized one fifth
    /// of its width by its full height.
    /// </summary>
    internal static TUIRectangle ParseRuntime(TUIRectangle ProfileFields, TDataLabel FileName)
    {
      TUIRectangle r = new TUIRectangle(ProfileFields.Left + ProfileFields.Width * FileName.TextOptions.X / 4000.0, ProfileFields.Top + ProfileFields.Height * FileName.TextOptions.Y / 4000.0, TypeName(ProfileFields), ProfileFields.Height);
      return r;
    }

    /// <summary>
    /// Only the MDPARENT mode moves the label. It returns false without moving when IsCached is
    /// set, and it returns false for every other mode. The offset is a scale times the parent's
    /// size times X1 or Y1 in thousandths; for example, TopFrames 1, width 200 and X1=100 add 20.
    /// The result is then clamped inside IndexValue, and the method returns true.
    /// </summary>
    internal static bool SaveLayouts(TUIRectangle IndexValue, TUIRectangle IsCheckable, DatabaseHelper FieldType, bool IsCached, double TopFrames, double Substitution)
    {
      TChartLabelPosition labelPosition = FieldType.NoResponse.TextOptions.Position;

      switch (labelPosition.TopLeftMode)
      {
        case TChartLabelPositionMode.MDFX: break;
        case TChartLabelPositionMode.MDABS: break;
        case TChartLabelPositionMode.MDPARENT:
          if (IsCached) { return false; }
          FieldType.DecimalCtor.X += TopFrames * IsCheckable.Width * labelPosition.X1 / 1000.0;
          if (FieldType.DecimalCtor.X < IndexValue.X) FieldType.DecimalCtor.X = IndexValue.X;
          if (FieldType.DecimalCtor.X > IndexValue.Right) FieldType.DecimalCtor.X = IndexValue.Right;

          FieldType.DecimalCtor.Y += Substitution * IsCheckable.Height * labelPosition.Y1 / 1000.0;
          if (FieldType.DecimalCtor.Y < IndexValue.Y) FieldType.DecimalCtor.Y = IndexValue.Y;
          if (FieldType.DecimalCtor.Y > IndexValue.Bottom) FieldType.DecimalCtor.Y = IndexValue.Bottom;
          return true;

        case TChartLabelPositionMode.MDKTH: break;
        case TChartLabelPositionMode.MDCHART: break;
        default:
          break;
      }
      return false;
    }

    /// <summary>
    /// Draws a standalone label. Null or deleted labels are ignored.
    /// </summary>
    internal void WithContext(TDataLabel FindBy)
    {
      if (FindBy == null) return;
      if (FindBy.LabelOptions != null && FindBy.LabelOptions.Deleted) return;

      TUIRectangle dest = OnGetPing(FindBy, First.Width, First.Height);

      // The box stretches from its computed left edge to 10 units before the right edge of First.
      dest.Width = First.Right - dest.Left - 10;
      // A standalone label has no point value or percent, no mirroring specs and no leader line.
      GetTPForType(FindBy, FindBy.SeriesIndex, 0, dest, 0, 0, ExecuteMethod.ReferencedType, OpenIdLogin.WrappedObject, 0, 0, null, null, null, null);
    }

    /// <summary>
    /// Draws one label in order: measure, align, optionally mirror, frame, text, then leader line.
    /// Foreground and MaxDocuments choose how the box is anchored horizontally and vertically.
    /// MiddleName and MethodCount are the anchor fractions used by the default cases.
    /// </summary>
    internal void GetTPForType(TDataLabel FilterStart, int Geometries, int CanDragDrop, TUIRectangle RemoveAccessor, int InheritsType, double AutoReload, ExecuteMethod Foreground, OpenIdLogin MaxDocuments, double MiddleName, double MethodCount, DatabaseHelper States, BehaviorSpec Connections, BehaviorSpec ValueTwo, TFlxChartFont Counter7)
    {
      if (FilterStart == null) return;
      int rotation = 0;
      // Non-default anchor modes replace the incoming size with a fifth of First's width and the
      // full height of First.
      if (Foreground != ExecuteMethod.Default) RemoveAccessor.Width = TypeName(First);
      if (MaxDocuments != OpenIdLogin.Default) RemoveAccessor.Height = First.Height;

      THFlxAlignment halign = THFlxAlignment.center;
      TVFlxAlignment valign = TVFlxAlignment.center;
      if (FilterStart.TextOptions != null)
      {
        halign = FilterStart.TextOptions.HAlign;
        valign = FilterStart.TextOptions.VAlign;
        rotation = FilterStart.TextOptions.Rotation;
      }


      bool isVertical;
      TUIFont font;
      if (FilterStart.TextOptions != null && FilterStart.TextOptions.Font != null)
      {
        // The label's own font wins over the default. Counter7 overrides only the default font,
        // and the scale is multiplied by MasterInfo.
        font = ClassOrStruct.EmptyToNull(FilterStart.TextOptions.Font.Font, FilterStart.TextOptions.Font.Scale * MasterInfo);
      }
      else
      {
        TFlxChartFont df = RouteData.DefaultLabelFont;
        if (Counter7 != null) df = Counter7;
        font = ClassOrStruct.EmptyToNull(df.Font, df.Scale * MasterInfo);
      }

      TRichString t = BeginingOfLine(null, FilterStart, Geometries, CanDragDrop, InheritsType, AutoReload);
      // No text means nothing is drawn, not even the frame.
      if (t == null) return;
      bool noGdi;
      // The sine and cosine are also passed to ExistingEvent so that it can compute the rotated
      // width of each line.
      double angle = PintaCanvas.PreCommit(rotation, out noGdi);
      double a = Math.Sin(angle * Math.PI / 180);
      double acos = Math.Cos(angle * Math.PI / 180);
      TUISize textSize;
      ContinueType lines;
      ShadeFunction transform;

      FileChunk frameOdd = FileChunk.OAuthPanel;
      UnixUtils frameOddCap = UnixUtils.CryptoPassword;
      PintaCanvas.IListCopyTo(halign, ref frameOdd, out isVertical);
      PintaCanvas.MixinImportant(valign, angle, ref frameOddCap);
      WhileStatement.WaitForResult(Discriminator, ClassOrStruct, MasterInfo, RemoveAccessor, 0, true, angle, noGdi, t, font, null, out textSize, out lines, out transform);
      // Text that yields no lines after measuring draws nothing.
      if (lines.Count <= 0) return;
      double[] charBounds, lineBounds;
      TUIRectangle bounds = WhileStatement.DatePartial(out charBounds, out lineBounds, t, frameOddCap, ref frameOdd, 0, angle, RemoveAccessor, 0, textSize, isVertical, noGdi, a, acos, lines, HttpMethods.Linespacing, valign);
      // Padding around the text gives room for the frame.
      bounds.Inflate(2.5, 5);

      double dx = 0;
      switch (Foreground)
      {
        // The box is moved so that its right edge sits on the anchor X. For example, WriterField
        // instead centres it: Left=100, bounds.Left=98 and width 40 give dx=-18 and a new X of 80.
        case ExecuteMethod.SCHEME:
          dx = RemoveAccessor.Left - bounds.Left - bounds.Width;
          RemoveAccessor.X -= bounds.Width;
          break;

        case ExecuteMethod.WriterField:
          dx = RemoveAccessor.Left - bounds.Left - bounds.Width / 2;
          RemoveAccessor.X -= bounds.Width / 2;
          break;

        default:
          dx = RemoveAccessor.Left - bounds.Left - bounds.Width * MiddleName;
          RemoveAccessor.X -= bounds.Width * MiddleName;
          break;

      }

      double dy = 0;
      switch (MaxDocuments)
      {
        // Same scheme vertically: anchor at the bottom, at the centre, or at the MethodCount
        // fraction.
        case OpenIdLogin.IsUnhandled:
          dy = RemoveAccessor.Top - bounds.Top - bounds.Height;
          RemoveAccessor.Y -= bounds.Height;
          break;

        case OpenIdLogin.Keyvals:
          dy = RemoveAccessor.Top - bounds.Top - bounds.Height / 2;
          RemoveAccessor.Y -= bounds.Height / 2;
          break;

        default:
          dy = RemoveAccessor.Top - bounds.Top - bounds.Height * MethodCount;
          RemoveAccessor.Y -= bounds.Height * MethodCount;
          break;
      }

      // Text bounds and per-line offsets are shifted together so that they stay consistent with
      // the moved box.
      WhileStatement.InsertExamples(ref bounds, charBounds, lineBounds, dx, dy);

      // Mirroring runs after anchoring, so that the final positions are the ones that get
      // reflected.
      if ((Connections != null && Connections.OptionSet) || (ValueTwo != null && ValueTwo.OptionSet))
      {
        InnerObjects.AbortSession(Connections, ValueTwo, ref RemoveAccessor);
        InnerObjects.ExistingEvent(Connections, ValueTwo, ref bounds, ref charBounds, ref lineBounds, lines, a, acos);
      }

      // The frame is drawn before the text so that the text appears on top of it.
      GetActiveFrame(bounds, FilterStart);

      TUIColor col = Colors.Black;
      if (FilterStart.TextOptions != null && FilterStart.TextOptions.TextColor != null) col = FilterStart.TextOptions.TextColor.FgColor;

      // These two calls bracket the text drawing on the canvas.
      Discriminator.Initialise();
      WhileStatement.GetTableNames(HttpMethods, Discriminator, ClassOrStruct, MasterInfo, true, ref RemoveAccessor, ref First, ref RemoveAccessor, ref bounds, 0, halign, valign, angle, col, new NancyContext(TFlxFontStyles.None), t, textSize, lines, font, transform, charBounds, lineBounds, TFlxReadingOrder.Context);
      Discriminator.ReadCodeWScope();
      // A leader line is drawn only for label entries that request it.
      if (States != null && States.OneToMany) FreeCachedData(States, bounds);
    }

    private void GetActiveFrame(TUIRectangle ToolbarIcon, TDataLabel WrappedMap)
    {

      // Both drawing objects are disposed when the frame has been drawn.
      using (TUIBrush brush1 = OpenIdStrings.CanParse(Discriminator, HttpMethods, ToolbarIcon, WrappedMap.Frame, TUIColor.Empty))
      {
        using (TUIPen pen = Handler.ThrowIfFrozen(WrappedMap.Frame, TUIColor.Empty))
        {
          Discriminator.FindEventNode(pen, brush1, ToolbarIcon.X, ToolbarIcon.Y, ToolbarIcon.Width, ToolbarIcon.Height);
        }
      }
    }

    /// <summary>
    /// Returns the squared distance; it is only compared, so no square root is needed.
    /// </summary>
    private static double WriteLog(TPointF DotToken, TPointF SimpleVersion)
    {
      return (DotToken.X - SimpleVersion.X) * (DotToken.X - SimpleVersion.X) + (DotToken.Y - SimpleVersion.Y) * (DotToken.Y - SimpleVersion.Y);
    }


    /// <summary>
    /// Draws a leader line from the label's anchor point to the middle of the closest side of the
    /// label box. It finishes with a 5-unit stub pointing straight out from that side. Sides are
    /// tried left, right, top, bottom, and a tie keeps the earlier side.
    /// </summary>
    private void FreeCachedData(DatabaseHelper PositionTagger, TUIRectangle Assistant)
    {
      TPointF start = new TPointF(Assistant.Left, (Assistant.Top + Assistant.Bottom) / 2.0);
      TPointF end = new TPointF(start.X - 5, start.Y);

      TPointF other = new TPointF(Assistant.Right, (Assistant.Top + Assistant.Bottom) / 2.0);
      if (WriteLog(other, PositionTagger.CacheOrder) < WriteLog(start, PositionTagger.CacheOrder))
      {
        start = other;
        end = new TPointF(start.X + 5, start.Y);
      }

      other = new TPointF((Assistant.Right + Assistant.Left) / 2.0, Assistant.Top);
      if (WriteLog(other, PositionTagger.CacheOrder) < WriteLog(start, PositionTagger.CacheOrder))
      {
        start = other;
        end = new TPointF(start.X, start.Y - 5);
      }

      other = new TPointF((Assistant.Right + Assistant.Left) / 2.0, Assistant.Bottom);
      if (WriteLog(other, PositionTagger.CacheOrder) < WriteLog(start, PositionTagger.CacheOrder))
      {
        start = other;
        end = new TPointF(start.X, start.Y + 5);
      }

      // The path runs from the anchor point to the stub end and then to the box edge.
      TPointF[] path = new TPointF[] { PositionTagger.CacheOrder, end, start };

      using (TUIPen useLines = Handler.AppendToLog(PositionTagger.AllVisualLines, null))
        Discriminator.NoCycle(useLines, path);
    }
  }
}
