/*
 * Lays out and draws chart data labels on DefaultResult. GetArgCount handles the standalone labels
 * through RefType and, for each series, the labels from IsParameter through GivenForm. GivenForm
 * builds the text with SendRaw, which joins series name, category, value and percentage, each
 * formatted through GetConstant. It then measures the text with its rotation and alignment, shifts
 * it by the anchor modes, and draws the frame, the text and an optional leader line from
 * GetRanges. IsClosureType and ResolveMeta replace the output, StateCounter and the plot rectangle
 * Registries that later placement reads.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{		
	#region QueryMessage
	internal class QueryMessage: NoopLogger
	{
		/// <summary>
		/// Serves as the vertical padding passed to r.Inflate in GivenForm and as the length of the
		/// short outward leg of the leader line in GetRanges.
		/// </summary>
		internal const double McNamespace = 5;


		/// <summary>
		/// Indexed by series index; SendRaw reads title, categories, values and formats from the
		/// entry at CoreOutput, checking bounds first.
		/// </summary>
		internal ChartSeries[] HasHeight;
		/// <summary>
		/// Used by GivenForm only when one of its two Montgomery arguments is PROTECTED.
		/// </summary>
		InNamespaceFn StateCounter;

		internal QueryMessage(TabTextElement FailCounter, ExcelFile ConferenceName, BulkUpdater EntireSurface, ExcelChart ValueIndex, TUIRectangle Contexts, MetricsLevel IsEmail, double ContextKey, TChartOptions[] CausedBy, ChartSeries[] PostComments, InNamespaceFn OutputCache): base (FailCounter, ConferenceName, EntireSurface, ValueIndex, Contexts, IsEmail, ContextKey, CausedBy)
		{
			HasHeight = PostComments;
			StateCounter = OutputCache;
		}

		#region Metrics
		/// <summary>
		/// Standalone labels are drawn first, except those linked to a data label, which are
		/// covered by the per-series pass below.
		/// </summary>
		internal void GetArgCount(TDataLabel[] ShortcutKey, TheLoadMethod IsParameter, Montgomery[] InferenceScore, Montgomery[] Lastname)
		{
			if (ShortcutKey != null)
			{
				for (int i = 0; i < ShortcutKey.Length; i++)
				{
					if (ShortcutKey[i].LinkedTo != TLinkOption.DataLabel) RefType(ShortcutKey[i]);
				}
			}
			for (int i = 0; i < HasHeight.Length; i++)
			{
				// A null result skips the series.
				DomainImplB ss = IsParameter.SetNormalColor(i, HasHeight[i].ChartOptionsIndex);
				if (ss == null) continue;

				TUIRectangle r = TUIRectangle.Empty;
				// The bound is inclusive, so PapePolicies is the last point index to visit.
				for (int j = 0; j <= ss.PapePolicies; j++)
				{
					MemberList o = ss[j];
					// Deleted labels and labels whose series index lies past the series array are
					// not drawn.
					if (o != null && !o.TransactionEnd.LabelOptions.Deleted && o.TransactionEnd.SeriesIndex < HasHeight.Length)
					{
						TFlxChartFont TFlxChartFont = DirectoryRoot.DefaultLabelFont;
						int si = o.TransactionEnd.SeriesIndex;
						// A negative series index makes the label use the series being walked.
						if (si < 0) si = i;
						// j becomes the point index and o.LocalRaw the percentage that SendRaw
						// formats. o.XRepeat is the starting box, o.Event1 and o.ServerBusy the
						// anchor modes, and o.Status and o.Female their fractions.
						GivenForm(o.TransactionEnd, si, HasHeight[i].ChartOptionsIndex, o.XRepeat, j, o.LocalRaw, o.Event1, o.ServerBusy, o.Status, o.Female, o, o.ExtraQuery, o.BaseCommitRev, TFlxChartFont, ref r);
					}
				}
			}
		}

		internal TRichString SendRaw(Montgomery IsBsonMaxKey, TDataLabel BreakBefore, int CoreOutput, int Authority, int MacKey, double Verifier)
		{
			TChartType TChartType = TChartType.Bar;
			// Bar is the default when the options index falls outside PTableFile. GetConstant
			// treats #N/A differently for Bar charts.
			if (PTableFile != null && Authority < PTableFile.Length) TChartType = PTableFile[Authority].ChartType;

			switch (BreakBefore.LabelOptions.DataType)
			{
				case TLabelDataValue.Manual:
					// A manual label shows only its first stored value, and a rich string is
					// returned as it stands.
					if (BreakBefore.LabelValues == null || BreakBefore.LabelValues.Length == 0) return null;
					TRichString rs = BreakBefore.LabelValues[0] as TRichString; //Custom rt 
					if (rs != null) return rs;
					return GetConstant(BreakBefore.LabelValues[0], BreakBefore.NumberFormat, TChartType);

				case TLabelDataValue.SeriesInfo:

					// A label linked to the chart title shows the series title value with no
					// number format.
					if (BreakBefore.LinkedTo == TLinkOption.ChartTitle)
					{
						object tview = null;
						if (CoreOutput >= 0 && CoreOutput < HasHeight.Length) tview = HasHeight[CoreOutput].TitleValue;
						if (tview == null) return null;
						return GetConstant(tview, String.Empty, TChartType);
					}

					// Parts are joined in the order name, category, value, percentage. Example:
					// name and value shown with no custom separator give "Sales; 12".
					TRichString sep = new TRichString("; ");
					if (BreakBefore.LabelOptions.Separator != null) sep = new TRichString(BreakBefore.LabelOptions.Separator);

					TRichString res = null;
                   

                    if (BreakBefore.LabelOptions.ShowSeriesName)
                    {
                        if (res == null) res = new TRichString();
                        else res += sep;
                        object nameValue = null;
                        if (CoreOutput >= 0 && CoreOutput < HasHeight.Length) nameValue = WCount.TranslateTake(HasHeight[CoreOutput].TitleValue, HasHeight[CoreOutput].SeriesNumber);
                        if (nameValue != null)
                        {
                            string dataFormat = AzureAD.IfDelete(string.Empty, null, IsBsonMaxKey);
                            TRichString cname = GetConstant(nameValue, dataFormat, TChartType);
                            // A part that formats to null, as an empty cell under NotPlotted does,
                            // suppresses the whole label.
                            if (cname == null) return null;
                            res += cname;
                        }
                    }

                    if (BreakBefore.LabelOptions.ShowCategories)
					{
						if (res == null) res = new TRichString();
						else res += sep;
						if (CoreOutput >= 0 && CoreOutput < HasHeight.Length)
						{
						    object[] categories = HasHeight[CoreOutput].CategoriesValues;
						    object catValue = null;
						    if (categories != null)
						    {
						        // An index outside the categories array leaves the category empty,
						        // and that part adds only its separator.
						        if (MacKey >= 0 && MacKey < categories.Length) catValue = categories[MacKey];
						    }
						    else
						    {
						        TUIColor textColor = TUIColor.Empty;
						        string tostr;
						        // With no stored categories, the category text comes from
						        // MaxCacheSize.DocumentBody for point MacKey.
						        MaxCacheSize.DocumentBody(IsBsonMaxKey, MacKey, 1, out textColor, out tostr);
						        catValue = tostr;
						    }

						    if (catValue != null)
						    {
						        string catFormat = null;
						        string[] cFormats = HasHeight[CoreOutput].CategoriesFormats;
						        if (cFormats != null && MacKey >= 0 && MacKey < cFormats.Length) catFormat = cFormats[MacKey];

						        string linkFormat = null;
						        // When percentages are shown, the category is formatted without
						        // the label's number format.
						        if (!BreakBefore.LabelOptions.ShowPercents) linkFormat = AzureAD.IfDelete(BreakBefore.NumberFormat, catFormat, IsBsonMaxKey);
						        TRichString cname = GetConstant(catValue, linkFormat, TChartType);
						        if (cname == null) return null;
						        res += cname;
						    }
						}
					}

					bool showvalues = BreakBefore.LabelOptions.ShowValues;
					// With values hidden but percentages shown and a zero percentage, the value is
					// still formatted so that a null result suppresses the label. That value is
					// never appended.
					if (showvalues || (BreakBefore.LabelOptions.ShowPercents && Verifier == 0))
					{
						if (showvalues)
						{
							if (res == null) res = new TRichString();
							else res += sep;
						}
						if (CoreOutput >= 0 && CoreOutput < HasHeight.Length)
						{
						    object[] values = HasHeight[CoreOutput].DataValues;
						    if (values != null && MacKey >= 0 && MacKey < values.Length)
						    {
						        string valueFormat = null;
						        string[] dFormats = HasHeight[CoreOutput].DataFormats;
						        if (dFormats != null && MacKey >= 0 && MacKey < dFormats.Length) valueFormat = dFormats[MacKey];
						        string linkFormat = null;
						        if (!BreakBefore.LabelOptions.ShowPercents) linkFormat = AzureAD.IfDelete(BreakBefore.NumberFormat, valueFormat, IsBsonMaxKey);
						        TRichString cname = GetConstant(values[MacKey], linkFormat, TChartType);
						        if (cname == null) return null;
						        if (showvalues) res += cname;
						    }
						}
					}

					if (BreakBefore.LabelOptions.ShowPercents)
					{
						if (res == null) res = new TRichString();
						else if (BreakBefore.LabelOptions.ShowCategories && !BreakBefore.LabelOptions.ShowValues) res += new TRichString("\n");
						else res += sep;
						
						string pcFormat = AzureAD.IfDelete(BreakBefore.NumberFormat, null, IsBsonMaxKey);
						// An empty or missing format falls back to "0%", so 0.25 shows as 25%.
						if (pcFormat == null || pcFormat.Length == 0) pcFormat = "0%";
						TRichString cname = GetConstant(Verifier, pcFormat, TChartType);
						if (cname == null) return null;
						res += cname;
					}
					return res;
			}
			// Data types other than Manual and SeriesInfo produce no text.
			return null;
		}

		TRichString GetConstant(object DotLocation, string DisableCaches, TChartType Renderer)
		{
			TUIColor textColor = TUIColor.Empty;
			bool bar = Renderer == Core.TChartType.Bar;
			if (DotLocation == null)
			{
				// Modes other than NotPlotted and Zero fall through and format the null value
				// itself.
				switch (DirectoryRoot.PlotEmptyCells)
				{
					case TPlotEmptyCells.NotPlotted:
						return null;
					case TPlotEmptyCells.Zero:
						return TFlxNumberFormat.FormatValue(0, DisableCaches, ref textColor, KvpType);
				}
			}

			if (DotLocation is TFlxFormulaErrorValue)
			{
				TFlxFormulaErrorValue val = (TFlxFormulaErrorValue)DotLocation;
				if (val == TFlxFormulaErrorValue.ErrNA)
				{
					// #N/A yields no text except on Bar charts, where it is formatted as it
					// stands. Every other error value is formatted as 0.
					if (!bar) return null;
				}
				else
				{
					return TFlxNumberFormat.FormatValue(0, DisableCaches, ref textColor, KvpType);
				}
			}
			return TFlxNumberFormat.FormatValue(DotLocation, DisableCaches, ref textColor, KvpType);
		}

		TUIRectangle InSearch1(TDataLabel WhenEmpty, double MachineName, double SeatInfoId)
		{
			// Label X and Y are in 1/4000 of the plot rectangle. Example: Left 100, Width 400, X
			// 2000 gives 100 + 400*2000/4000 = 300.
			return new TUIRectangle(Registries.Left + Registries.Width * WhenEmpty.TextOptions.X / 4000, Registries.Top + Registries.Height * WhenEmpty.TextOptions.Y / 4000, MachineName, SeatInfoId);
		}

		internal static double Cleanup(TUIRectangle GrandParent)
		{
			// Default label box width, one fifth of the given rectangle.
			return GrandParent.Width / 5;
		}

		internal static TUIRectangle ConstructUri(TUIRectangle PreferTable, TDataLabel IsPublic)
		{
			// Same 1/4000 placement as InSearch1, but on PreferTable, a fifth of its width and its
			// full height.
			TUIRectangle res = new TUIRectangle(PreferTable.Left + PreferTable.Width * IsPublic.TextOptions.X / 4000, PreferTable.Top + PreferTable.Height * IsPublic.TextOptions.Y / 4000, Cleanup(PreferTable), PreferTable.Height);
			return res;
		}
	
		#region Altbody
		/// <summary>
		/// Returns true only when the position mode is MDPARENT and CacheDiscovery is false. It
		/// then moves XRepeat by X1 and Y1 in thousandths of IntProperty3's size, scaled by
		/// PluginsPath and Reviews, and clamps it into TriggerFlags. Example: width 500, X1 100,
		/// PluginsPath 1 adds 50.
		/// </summary>
		internal static bool AtomDollar2(TUIRectangle TriggerFlags, TUIRectangle IntProperty3, MemberList CloseAll, bool CacheDiscovery, double PluginsPath, double Reviews)
		{
			TChartLabelPosition lp = CloseAll.TransactionEnd.TextOptions.Position;
			switch (lp.TopLeftMode)
			{
				case TChartLabelPositionMode.MDPARENT:
					if(CacheDiscovery) return false;
					CloseAll.XRepeat.X += PluginsPath * IntProperty3.Width * lp.X1 / 1000;
					if (CloseAll.XRepeat.X < TriggerFlags.X) CloseAll.XRepeat.X = TriggerFlags.X;
					if (CloseAll.XRepeat.X > TriggerFlags.Right) CloseAll.XRepeat.X = TriggerFlags.Right;
					CloseAll.XRepeat.Y += Reviews * IntProperty3.Height * lp.Y1 / 1000;
					if (CloseAll.XRepeat.Y < TriggerFlags.Y) CloseAll.XRepeat.Y = TriggerFlags.Y;
					if (CloseAll.XRepeat.Y > TriggerFlags.Bottom) CloseAll.XRepeat.Y = TriggerFlags.Bottom;
					return true;
				default:
					return false;
			}
		}
		#endregion

        internal void RefType(TDataLabel SourceFiles)
        {
            if (SourceFiles == null) return;
            if (SourceFiles.LabelOptions != null && SourceFiles.LabelOptions.Deleted) return;

            // The box starts at the label's stored position and stretches to 10 units short of the
            // plot's right edge.
            TUIRectangle Grandparent = InSearch1(SourceFiles, Registries.Width, Registries.Height);
            Grandparent.Width = Registries.Right - Grandparent.Left - 10;
            TUIRectangle j = TUIRectangle.Empty;
            // FHotPatch and RemoveFirst tell GivenForm to keep this width and height; point and
            // percentage are 0, and no leader line is drawn since no MemberList is passed.
            GivenForm(SourceFiles, SourceFiles.SeriesIndex, 0, Grandparent, 0, 0, MappingEngine.FHotPatch, SelectorButton.RemoveFirst, 0, 0, null, null, null, null, ref j);
        }

        internal void GivenForm(TDataLabel SomeField1, int IsHealthy, int BaseStream, TUIRectangle Trigger, int InnerSteps, double FieldSelection, MappingEngine CacheManager, SelectorButton ProfileValues, double Nested, double EndColumn, MemberList SubString, Montgomery IsModified, Montgomery ReplicaSetName, TFlxChartFont InReceive, ref TUIRectangle Queries)
		{
			if (SomeField1 == null) return;			

			int rotation = 0;
			// Unless an anchor mode says otherwise, the box is a fifth of the plot wide and the
			// full plot height tall.
			if (CacheManager != MappingEngine.FHotPatch) Trigger.Width = Cleanup(Registries);
			if (ProfileValues != SelectorButton.RemoveFirst) Trigger.Height = Registries.Height;
 
			THFlxAlignment TitleJustification = THFlxAlignment.center;
			TVFlxAlignment TitleArrangement = TVFlxAlignment.center;

			if (SomeField1.TextOptions != null)
			{
				TitleJustification = SomeField1.TextOptions.HAlign;
				TitleArrangement = SomeField1.TextOptions.VAlign;
				rotation = SomeField1.TextOptions.Rotation;
			}

            TUIFont TUIFont;

            // The label's own font wins; otherwise InReceive, then the chart's default label font,
            // scaled by UsedNamespaces.
            if (SomeField1.TextOptions != null && SomeField1.TextOptions.Font != null) TUIFont = IdPropertyName.TestDistinctDZ(SomeField1.TextOptions.Font.Font, SomeField1.TextOptions.Font.Scale * UsedNamespaces);
            else
            {
                TFlxChartFont p = DirectoryRoot.DefaultLabelFont;
                if (InReceive != null) p = InReceive;
                TUIFont = IdPropertyName.TestDistinctDZ(p.Font, p.Scale * UsedNamespaces);
            }

				

            TRichString ri = SendRaw(null, SomeField1, IsHealthy, BaseStream, InnerSteps, FieldSelection);
			if (ri == null) return;

            bool trim;
			// The returned angle is in degrees and is converted to radians for the sine and cosine
			// below.
			double angle = ModulusRing.GetStatsValues(rotation, out trim);

            double SedReplacements = Math.Sin(angle*Math.PI/180);
            double SedQuotes = Math.Cos(angle*Math.PI/180);

            TUISize TUISize;


            DoublePoint sl = DoublePoint.ReadImmediate;
            bool space;
            ModulusRing.FindControl(TitleJustification, ref sl, out space);

            OrderTotal FallbackLanguage = OrderTotal.Biography;
            ModulusRing.GetKeys(TitleArrangement, angle, ref FallbackLanguage);
            CsvQuotingMode CsvQuotingMode;
            Actions StatusFromAsync;

			MainModel.IncludeMethods(DefaultResult, IdPropertyName, UsedNamespaces, Trigger, 0, true, angle, trim, ri, TUIFont, null, out TUISize, out StatusFromAsync, out CsvQuotingMode);
			// An empty measurement result means nothing fits, so the label is skipped.
			if (StatusFromAsync.Count <= 0) return;

			double[] SymLinks;
			double[] symLinkNotes;
			TUIRectangle r = MainModel.ConvertArray(out SymLinks, out symLinkNotes, ri, FallbackLanguage, ref sl, 0, angle, Trigger, 0, TUISize, space, trim, SedReplacements, SedQuotes, StatusFromAsync, KvpType.Linespacing, TitleArrangement);
			
			r.Inflate(2.5, McNamespace);


			double dx = 0;
            // dx moves the measured box to its horizontal anchor. Example: Trigger.Left 100,
            // r.Left 0, width 40: EpochManager gives dx 60, ending the box at 100, and
            // PriorityClass gives dx 80, centering it on 100.
            switch (CacheManager)
            {
                case MappingEngine.EpochManager:                    
                    dx = Trigger.Left - r.Left - r.Width;
                    Trigger.X -= r.Width;
                    break;
                case MappingEngine.PriorityClass:
                    dx = Trigger.Left - r.Left - r.Width / 2;
                    Trigger.X -= r.Width / 2;
                    break;
                default:
                    dx = Trigger.Left - r.Left - r.Width * Nested;
                    Trigger.X -= r.Width * Nested;
                    break;
            }

			double dy =0;
			// Vertical counterpart of dx: SelectClause ends the box at Trigger.Top, BoolPrimitiveN
			// centers it, and otherwise EndColumn sets the fraction.
			switch(ProfileValues)
			{
                case SelectorButton.SelectClause:
                    dy = Trigger.Top - r.Top - r.Height;
                    Trigger.Y -= r.Height;
                    break;
                case SelectorButton.BoolPrimitiveN:
                    dy = Trigger.Top - r.Top - r.Height / 2;
                    Trigger.Y -= r.Height / 2;
                    break;
				default:
					dy = Trigger.Top - r.Top - r.Height * EndColumn;
                    Trigger.Y -= r.Height * EndColumn;
					break;
			}
			
            MainModel.TestUnaryMinus(ref r, SymLinks, symLinkNotes, dx, dy);


            // Queries receives the box before any StateCounter adjustment below.
            Queries = r;
			if((IsModified != null && IsModified.PROTECTED) || (ReplicaSetName != null && ReplicaSetName.PROTECTED))
			{
				StateCounter.ReadSymbol(IsModified, ReplicaSetName, ref Trigger);
				StateCounter.AcceptTypedRef(IsModified, ReplicaSetName, ref r, ref SymLinks, ref symLinkNotes, StatusFromAsync, SedReplacements, SedQuotes);
			}

            // The frame goes out before the text call, which is wrapped in OnKeyInputEnd and
            // FatalFormat on DefaultResult.
            DirectoryCopy(r, SomeField1);
			TUIColor TUIColor = Colors.Black;
			if (SomeField1.TextOptions != null && SomeField1.TextOptions.TextColor != null) TUIColor = SomeField1.TextOptions.TextColor.FgColor;

            DefaultResult.OnKeyInputEnd();
            MainModel.BindOrderBy(KvpType, DefaultResult, IdPropertyName, UsedNamespaces, true, ref Trigger, ref Registries, ref Trigger, ref r, 0, TitleJustification, TitleArrangement, angle, TUIColor, new NodeEndPoints(TFlxFontStyles.None), ri, TUISize, StatusFromAsync, TUIFont, CsvQuotingMode, SymLinks, symLinkNotes, TFlxReadingOrder.Context, 1);
            DefaultResult.FatalFormat();

			// The leader line is drawn only for a label with a MemberList whose SumFlushSize flag
			// is set.
			if (SubString != null && SubString.SumFlushSize) GetRanges(SubString, r);
        }

		#region Draw

        void DirectoryCopy(TUIRectangle ContinueToken, TDataLabel TokenValue)
        {
            // Brush and pen come from the label's Frame and are disposed after the single draw
            // call.
            using (TUIBrush f = AzureAD.LOWORD(DefaultResult, KvpType, ContinueToken, TokenValue.Frame, TUIColor.Empty))
            {
                using (TUIPen b = MaxCacheSize.AsInsert(TokenValue.Frame, TUIColor.Empty))
                {
                    DefaultResult.OutputJson3(b, f, ContinueToken.X, ContinueToken.Y, ContinueToken.Width, ContinueToken.Height);
                }
            }
        }

		#region Ranges
		/// <summary>
		/// Squared distance, enough for comparisons without a square root. Example: (0,0) to (3,4)
		/// gives 25.
		/// </summary>
		static double RelocateSymURL(TPointF ViewType, TPointF NavPage2)
		{
			return (ViewType.X - NavPage2.X) * (ViewType.X - NavPage2.X) + (ViewType.Y - NavPage2.Y) * (ViewType.Y - NavPage2.Y);
		}


		/// <summary>
		/// Picks the edge midpoint of the label box nearest to Phones.ResultMessage. Candidates are
		/// checked in the order left, right, top, bottom, and ties keep the earlier one. The line
		/// runs from that point through p2, McNamespace units outward, to the box. Example: box x
		/// 100..140, point (150,60) picks the right midpoint with p2 at (145,60).
		/// </summary>
		void GetRanges(MemberList Phones, TUIRectangle RuntimeVersion)
		{
			TPointF res = new TPointF(RuntimeVersion.Left, (RuntimeVersion.Top + RuntimeVersion.Bottom) / 2); //Default LeftMiddle
			TPointF p2 = new TPointF(res.X - McNamespace, res.Y);

			TPointF p1 = new TPointF(RuntimeVersion.Right, (RuntimeVersion.Top + RuntimeVersion.Bottom) / 2); //Right Middle
			if(RelocateSymURL(p1, Phones.ResultMessage) < RelocateSymURL(res, Phones.ResultMessage))
			{
				res = p1;
				p2 = new TPointF(res.X + McNamespace, res.Y);
			}

			p1 = new TPointF((RuntimeVersion.Right + RuntimeVersion.Left) / 2, RuntimeVersion.Top); //Top Center
			if(RelocateSymURL(p1, Phones.ResultMessage) < RelocateSymURL(res, Phones.ResultMessage))
			{
				res = p1;
				p2 = new TPointF(res.X, res.Y - McNamespace);
			}

			p1 = new TPointF((RuntimeVersion.Right + RuntimeVersion.Left) / 2, RuntimeVersion.Bottom); //Bottom Center
			if(RelocateSymURL(p1, Phones.ResultMessage) < RelocateSymURL(res, Phones.ResultMessage))
			{
				res = p1;
				p2 = new TPointF(res.X, res.Y + McNamespace);
			}

			using (TUIPen pen = MaxCacheSize.CreateTextMap(Phones.CreateOnly, null))
			{
                TPointF[] pl = new TPointF[] { Phones.ResultMessage, p2, res };
                DefaultResult.MainTeardown(pen, pl);
			}
		}
		#endregion

		/// <summary>
		/// Lets the same instance draw to another output with another StateCounter.
		/// </summary>
		internal void IsClosureType(BulkUpdater ExpectedUser, InNamespaceFn PingWindow)
		{
			this.DefaultResult = ExpectedUser;
			this.StateCounter = PingWindow;
		}
		#endregion

		internal void ResolveMeta(TUIRectangle Invoked)
		{
			// Registries drives label placement, default box sizes and the standalone label width
			// in RefType and GivenForm.
			this.Registries = Invoked;
		}
		#endregion
	}
	#endregion
}
