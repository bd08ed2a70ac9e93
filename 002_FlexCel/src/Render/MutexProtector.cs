/*
 * Renders chart data labels: it builds each label's text from series values, measures and anchors
 * the text box, draws its frame and text, and can draw a leader line back to the data point.
 * AddDefaultItem is the entry point: it draws free-standing labels through Singularize, then sends
 * each series' point chunks through DoEscapeTest into FireIn. FireIn gets its text from
 * MetadataHeaps, anchors the box with ConvertToSByte, tests it with WithAttribute and draws
 * leaders with SortChildren. One RadialBlurData per series is passed to every FireIn call for that
 * series and is read through SetCharBuffer, ShortName and ParseAsset and handed each final box
 * through HasBookmark. AddFault and ParseTo replace the drawing target and bounds that all later
 * calls read.
 */
using System;
using System.Drawing;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Label renderer built on CommandA; the inherited Ambience receives the drawing calls and the
	/// inherited EsConnection serves as the bounds for sizing and clamping.
	/// </summary>
	internal class MutexProtector: CommandA
	{

		#region Privates

		/// <summary>
		/// Series data indexed by series number; DoEscapeTest drops labels whose SeriesIndex is not
		/// below its length, and MetadataHeaps range-checks most of its reads against it.
		/// </summary>
		internal ChartSeries[] TheValue;
		/// <summary>
		/// Adjusts the anchor and box of labels whose drivers report PartitionState; replaced by
		/// AddFault.
		/// </summary>
		private DataReportBase GrfMode;

		/// <summary>
		/// Length, in drawing units, of the elbow segment that SortChildren puts between a leader
		/// line and the label edge it attaches to.
		/// </summary>
		internal const double OpenIdBox = 5;

		#endregion

		#region Constructors
		/// <summary>
		/// Stores the series array and the DataReportBase; every other argument goes to the base.
		/// </summary>
		internal MutexProtector(Indent ctx, ExcelFile wb, GroupBy gb, ExcelChart ch, TUIRectangle rect, EventTable sst, double ChartScale, TChartOptions[] cOptions, ChartSeries[] RefersTo, DataReportBase rdf): base(ctx, wb, gb, ch, rect, sst, ChartScale, cOptions)
		{
			TheValue = RefersTo;
			GrfMode = rdf;
		}
		#endregion


		#region Protected Members

		/// <summary>
		/// Draws all data labels in two phases. Labels in the array that are not linked as
		/// DataLabel are drawn first as standalone labels. Then each series with a non-null chunk
		/// list is drawn in index order, with one RadialBlurData shared by all of its points.
		/// </summary>
		internal void AddDefaultItem(TDataLabel[] labels, TableAttribute snh, Driver[] db, Driver[] dataFormats)
		{
			if (labels != null)
			{
				for (int ptNum = 0; ptNum < labels.Length; ptNum++)
				{
					if (labels[ptNum].LinkedTo != TLinkOption.DataLabel) Singularize(labels[ptNum]);
				}
			}

			for (int series = 0; series < TheValue.Length; series++)
			{
				// A null result means the series has no labels, and it is skipped.
				PlainStylizer plainText = snh.ObjectToString(series, TheValue[series].ChartOptionsIndex);
				if (plainText == null) continue;
				RadialBlurData LastStatus = new RadialBlurData();
				// A StartLine past the last index means no switch point; with ABSTRACT = 4 it is
				// 5, so the backward loop below does nothing.
				int StartLine = plainText.ABSTRACT + 1;
				// Forward pass: points are drawn from 0 upward until the first chunk whose
				// ThrowError.X is below its MultipleStatus.DebugDirectory; that chunk is left for
				// the backward pass.
				for (int i = 0; i <= plainText.ABSTRACT; i++)
				{
					FixedTextChunk ftp = plainText[i];
					if (ftp != null && ftp.MultipleStatus != null && ftp.ThrowError.X < ftp.MultipleStatus.DebugDirectory )
					{
						StartLine = i;
						break;
					}
					DoEscapeTest(series, ftp, LastStatus, i, true);
				}

				// GetRedirect is called only when a switch point was found, just before the
				// backward pass.
				if (StartLine <= plainText.ABSTRACT) LastStatus.GetRedirect();
				// Backward pass from the last point down to the switch point. With ABSTRACT = 4
				// and a switch at 2, the forward pass draws 0 and 1 and this pass draws 4, 3, 2,
				// so each point is drawn once.
				for (int i = plainText.ABSTRACT; i >= StartLine; i--)
				{
					FixedTextChunk ftp = plainText[i];
					DoEscapeTest(series, ftp, LastStatus, i, false);
				}
			}
		}

		/// <summary>
		/// Filters one point chunk and forwards it to FireIn with its stored rectangle, alignment
		/// modes and drivers.
		/// </summary>
		private void DoEscapeTest(int TestValue, FixedTextChunk IsInternal, RadialBlurData String3, int Highlight, bool IsInMemory)
		{
			// Null chunks, deleted labels and labels whose SeriesIndex lies past the series array
			// are skipped without drawing.
			if (IsInternal != null && !IsInternal.InstanceSeed.LabelOptions.Deleted && IsInternal.InstanceSeed.SeriesIndex < TheValue.Length)
			{
				TFlxChartFont dLabFont = Arrays.DefaultLabelFont;
				// A negative SeriesIndex falls back to the looped series, while the chart options
				// index always comes from the looped series.
				int s = IsInternal.InstanceSeed.SeriesIndex; if (s < 0) s = TestValue;
				FireIn(IsInternal.InstanceSeed, s, TheValue[TestValue].ChartOptionsIndex, IsInternal.ServerInstance, Highlight, IsInternal.AddValue, IsInternal.Faults, IsInternal.RPRealmUri, IsInternal.FoldData, IsInternal.Label4, IsInternal, IsInternal.ExternAlias, IsInternal.Adjustments, dLabFont, String3, IsInMemory);
			}
			return;
		}

		/// <summary>
		/// Builds the rich text of one label, or null when nothing should be shown. Invoked is the
		/// series, ConnectFailure the point, AsLocalTime the chart options index and SchedName the
		/// point's percentage. If TextInput rejects any piece, the whole label becomes null.
		/// </summary>
		internal TRichString MetadataHeaps(Driver SecurePassword, TDataLabel KnownKeys, int Invoked, int AsLocalTime, int ConnectFailure, double SchedName)
		{
			TChartType ct = TChartType.Bar;
			// An out-of-range options index leaves Bar in place, which changes how TextInput
			// treats #N/A.
			if (IsInUse != null && AsLocalTime < IsInUse.Length) ct = IsInUse[AsLocalTime].ChartType;

			switch (KnownKeys.LabelOptions.DataType)
			{
				case TLabelDataValue.Manual:
					// Manual labels use only the first stored value; an empty array gives no
					// label, and a value that is already rich text is returned unchanged.
					object[] vals = KnownKeys.LabelValues;
					if (vals == null || vals.Length == 0) return null;
					TRichString retval = vals[0] as TRichString;
					if (retval !=null) return retval;

					return TextInput(vals[0], KnownKeys.NumberFormat, ct);

				case TLabelDataValue.SeriesInfo:

					// Labels linked to the chart title show the series title with an empty format
					// and ignore the flags below.
					if (KnownKeys.LinkedTo == TLinkOption.ChartTitle)
					{
						object val = null;
						if (Invoked >= 0 && Invoked < TheValue.Length) val = TheValue[Invoked].TitleValue;
						if (val != null)
						{
							string format = string.Empty;
							return TextInput(val, format, ct);
						}
						
						return null;
					}


					// "; " is the default separator; each part after the first one added is
					// prefixed with it.
					TRichString separator = new TRichString("; ");
					if (KnownKeys.LabelOptions.Separator != null) separator = new TRichString(KnownKeys.LabelOptions.Separator);



					TRichString retVal = null;
					if (KnownKeys.LabelOptions.ShowSeriesName)
					{
						if (retVal == null) retVal = new TRichString();
						else retVal += separator;
						object title = null;
						if (Invoked >= 0 && Invoked < TheValue.Length) title = TheValue[Invoked].TitleValue;
						// The title and the series number go through SQLiteDelegate.MatchMembers;
						// a null result adds only the separator.
						object val = SQLiteDelegate.MatchMembers(title, TheValue[Invoked].SeriesNumber);
						if (val != null)
						{
							string format = MongoHash.DateOf(string.Empty, null, SecurePassword);
							TRichString t = TextInput(val, format, ct);
							if (t == null) return null;
							retVal += t;
						}
					}

					if (KnownKeys.LabelOptions.ShowCategories)
					{
						if (retVal == null) retVal = new TRichString();
						else retVal += separator;
						if (Invoked >=0 && Invoked < TheValue.Length)
						{
							// Categories come from the series' CategoriesValues when present;
							// otherwise this point's text is fetched through
							// BoundRemotely.BuildNodeModel.
							object[] cats = TheValue[Invoked].CategoriesValues;
							object val = null;
							if (cats !=null)
							{
								if (ConnectFailure >=0 && ConnectFailure < cats.Length) val = cats[ConnectFailure];
							}
							else
							{
								string catText;
								TUIColor catColor = TUIColor.Empty;
								BoundRemotely.BuildNodeModel(SecurePassword, ConnectFailure, 1, out catColor, out catText);
								val = catText;
							}

							if (val != null)
							{
								string format = null;
								string[] catFormats = TheValue[Invoked].CategoriesFormats;
								if (catFormats != null && ConnectFailure >= 0 && ConnectFailure < catFormats.Length) format = catFormats[ConnectFailure];

								string NumberFormatDef = null;
								// When percentages are shown, the category is formatted with a
								// null format instead of the label or category format.
								if ( !KnownKeys.LabelOptions.ShowPercents) NumberFormatDef = MongoHash.DateOf(KnownKeys.NumberFormat, format, SecurePassword);

								TRichString t = TextInput(val, NumberFormatDef, ct);
								if (t == null) return null;
								retVal += t;
							}

						}
					}


					bool sv = KnownKeys.LabelOptions.ShowValues;
					if (sv || (KnownKeys.LabelOptions.ShowPercents && SchedName == 0)) //if show values is not true and there is no percent we show the value always.
					{
						// When only percentages are shown and SchedName is 0, this branch still
						// formats the value so that a rejected value suppresses the label, but the
						// value text is not appended.
						if (sv)
						{
							if (retVal == null) retVal = new TRichString();
							else retVal += separator;
						}
						
						if (Invoked >=0 && Invoked < TheValue.Length)
						{
							object[] dataVals = TheValue[Invoked].DataValues;
							if (dataVals!= null && ConnectFailure >=0 && ConnectFailure < dataVals.Length)
							{
								string format = null;
								string[] valFormats = TheValue[Invoked].DataFormats;
								if (valFormats != null && ConnectFailure >= 0 && ConnectFailure < valFormats.Length) format = valFormats[ConnectFailure];

								string NumberFormatDef = null;
								if (!KnownKeys.LabelOptions.ShowPercents) NumberFormatDef = MongoHash.DateOf(KnownKeys.NumberFormat, format, SecurePassword);

								TRichString t = TextInput(dataVals[ConnectFailure], NumberFormatDef, ct);
								if (t == null) return null;
								if (sv) retVal += t;
							}
						}
					}

					if (KnownKeys.LabelOptions.ShowPercents)
					{
						// With categories shown and values hidden, the percentage starts a new
						// line instead of following the separator.
						if (retVal == null) retVal = new TRichString();
						else if (KnownKeys.LabelOptions.ShowCategories && !KnownKeys.LabelOptions.ShowValues) retVal += new TRichString("\n");
						else retVal += separator;
						string NumberFormatDef = MongoHash.DateOf(KnownKeys.NumberFormat, null, SecurePassword);
						// A null or empty format falls back to "0%".
						if (NumberFormatDef == null || NumberFormatDef.Length == 0) NumberFormatDef = "0%";
						TRichString t = TextInput(SchedName, NumberFormatDef, ct);
						if (t == null) return null;
						retVal += t;
					}

					// If none of the four flags is set, retVal stays null and no label is drawn.
					return retVal;

				default:
					return null;	//Don't show
			}
		}

		/// <summary>
		/// Formats one label value, handling empty cells and formula errors; null means the label
		/// is suppressed, and the color output of FormatValue is ignored.
		/// </summary>
		private TRichString TextInput(object stringValue, string numberFormat, TChartType ct)
		{
			TUIColor Dummy = TUIColor.Empty;
			bool BarChart = (ct == TChartType.Bar);
			if (stringValue == null) 
			{
				// A null value gives no label under NotPlotted and a formatted zero under Zero;
				// any other setting formats the null itself.
				switch (Arrays.PlotEmptyCells)
				{
					case TPlotEmptyCells.NotPlotted:
						return null;
					case TPlotEmptyCells.Zero:
						return TFlxNumberFormat.FormatValue(0, numberFormat, ref Dummy, Pdbver);

				}

			}

			if (stringValue is TFlxFormulaErrorValue)
			{
				TFlxFormulaErrorValue err = (TFlxFormulaErrorValue)stringValue;
				// #N/A hides the label on every chart type except Bar, where it is formatted as it
				// is; any other error shows a formatted zero.
				if (err == TFlxFormulaErrorValue.ErrNA)
				{
					if (!BarChart) return null;
				}
				else return TFlxNumberFormat.FormatValue(0, numberFormat, ref Dummy, Pdbver);
			}
			return TFlxNumberFormat.FormatValue(stringValue, numberFormat, ref Dummy, Pdbver);
		}

		/// <summary>
		/// Offsets the label from EsConnection by TextOptions X and Y in units of 1/4000 of its
		/// width and height: with a width of 800 and X = 1000, the left edge sits 200 units in.
		/// </summary>
		private TUIRectangle FillDefaults(TDataLabel f, double Width, double Height)
		{
			TDataLabelPosition pos = f.LabelOptions.Position;
			return new TUIRectangle(EsConnection.Left + EsConnection.Width * f.TextOptions.X / 4000.0,  EsConnection.Top + EsConnection.Height * f.TextOptions.Y / 4000.0,  Width,  Height);

		}


		/// <summary>
		/// Default label width of one fifth of the given width, e.g. 100 for a width of 500.
		/// </summary>
		internal static double TryGetVal(TUIRectangle OpenWindows)
		{
			return OpenWindows.Width / 5;
		}

		/// <summary>
		/// Uses the same 1/4000 placement as FillDefaults, but relative to the given rectangle,
		/// with a fifth of its width and its full height.
		/// </summary>
		internal static TUIRectangle ResetVisited(TUIRectangle ContentToShow, TDataLabel FormId)
		{
			double w = TryGetVal(ContentToShow);
			return new TUIRectangle(ContentToShow.Left + ContentToShow.Width * FormId.TextOptions.X / 4000.0,  ContentToShow.Top + ContentToShow.Height * FormId.TextOptions.Y / 4000.0,  w,  ContentToShow.Height);
		}

		/// <summary>
		/// Moves a chunk's stored ServerInstance point only in MDPARENT mode and only when NewSign
		/// is false. The X shift is toX * l.Width * X1 / 1000 (1 * 400 * 250 / 1000 = 100), Y works
		/// the same way, and the result is clamped inside j. Returns whether the point moved.
		/// </summary>
		internal static bool ComputeCtor(TUIRectangle j, TUIRectangle l, FixedTextChunk LaunchingNew, bool NewSign, double toX, double toY)
		{
			TChartLabelPosition pos = LaunchingNew.InstanceSeed.TextOptions.Position;
			switch (pos.TopLeftMode)
			{
				case TChartLabelPositionMode.MDPARENT:
					if (NewSign) return false;
					LaunchingNew.ServerInstance.X += toX * l.Width * pos.X1 / 1000.0;
					if (LaunchingNew.ServerInstance.X < j.X) LaunchingNew.ServerInstance.X = j.X;
					if (LaunchingNew.ServerInstance.X > j.Right) LaunchingNew.ServerInstance.X = j.Right;

					LaunchingNew.ServerInstance.Y += toY * l.Height * pos.Y1 / 1000.0;
					if (LaunchingNew.ServerInstance.Y < j.Y) LaunchingNew.ServerInstance.Y = j.Y;
					if (LaunchingNew.ServerInstance.Y > j.Bottom) LaunchingNew.ServerInstance.Y = j.Bottom;
				
					return true;



				case TChartLabelPositionMode.MDFX:
				case TChartLabelPositionMode.MDABS:
				case TChartLabelPositionMode.MDKTH:
				case TChartLabelPositionMode.MDCHART:
				default:
					return false;
			}

		}


		/// <summary>
		/// Draws a label that is not attached to a data point; null and deleted labels are skipped,
		/// and FireIn gets no point chunk, so there is no relocation and no leader line.
		/// </summary>
		internal void Singularize(TDataLabel DivisibleBy)
		{
			if (DivisibleBy == null) return;
			if (DivisibleBy.LabelOptions != null && DivisibleBy.LabelOptions.Deleted) return;

			TUIRectangle r = FillDefaults(DivisibleBy, EsConnection.Width, EsConnection.Height);

			//Do NOT make it smaller, let it take the whole space to have as many points cut off as possible.

			r.Width = EsConnection.Right - r.Left - 10;
			RadialBlurData LastStatus = new RadialBlurData();
			// The series index comes from the label itself, while the options index, point and
			// percentage are all 0, so MetadataHeaps reads the first options entry and point 0.
			FireIn(DivisibleBy, DivisibleBy.SeriesIndex, 0, r, 0, 0, TypeOfMethod.ExternalIpCmd, MvxViewModel.Printer, 0, 0, null, null, null, null, LastStatus, true);
		}

		/// <summary>
		/// Measures, places and draws one label. The order is: build and measure the text, anchor
		/// the box with ConvertToSByte, possibly re-anchor it at the chunk's fallback point, nudge
		/// it inside the bounds, hand it to TextEditor, then draw the frame, the text and the
		/// leader. Returns without drawing for a null label, null text or no laid-out lines.
		/// </summary>
		internal void FireIn(TDataLabel RetryPolicy, int InputFile, int Extends, TUIRectangle CollectionType, int SourceTypes, double Performers, TypeOfMethod Property2, MvxViewModel StateValue, double PrimaryKey, double ErrorUri, FixedTextChunk BeginLine, Driver ILRanges, Driver Visible, TFlxChartFont ProperName, RadialBlurData TextEditor, bool TagName)
		{
			if (RetryPolicy == null) return;
			int groupAngle = 0;

			// Unless the respective mode is GlobalMixIn, the incoming size is reset before
			// measuring to a fifth of the bounds' width and their full height.
			if (Property2 != TypeOfMethod.GlobalMixIn) CollectionType.Width = TryGetVal(EsConnection);
			if (StateValue != MvxViewModel.GlobalMixIn) CollectionType.Height = EsConnection.Height;

			THFlxAlignment hAlign = THFlxAlignment.center;
			TVFlxAlignment vAlign = TVFlxAlignment.center;

			if (RetryPolicy.TextOptions != null)
			{
				hAlign = RetryPolicy.TextOptions.HAlign;
				vAlign = RetryPolicy.TextOptions.VAlign;
				groupAngle = RetryPolicy.TextOptions.Rotation;
			}

			bool rightToLeft;

			TUIFont f;
			TUITextDecoration dec;

			// The label's own font takes priority; otherwise the caller's font or the default
			// label font is used, scaled by IsLeaf.
			if (RetryPolicy.TextOptions != null && RetryPolicy.TextOptions.Font != null)
			{
				f = StateUnfocused.RoundtripAsync(RetryPolicy.TextOptions.Font.Font, RetryPolicy.TextOptions.Font.Scale * IsLeaf);
				dec = ExcelFont.ConvertTextDecoration(RetryPolicy.TextOptions.Font.Font);
			}
			else
			{
				TFlxChartFont dLabFont = Arrays.DefaultLabelFont;
				if (ProperName != null) dLabFont = ProperName;
				f = StateUnfocused.RoundtripAsync(dLabFont.Font, dLabFont.Scale * IsLeaf);
				dec = ExcelFont.ConvertTextDecoration(dLabFont.Font);
			}

			UrlStatus str = new UrlStatus(MetadataHeaps(null, RetryPolicy, InputFile, Extends, SourceTypes, Performers), TFlxReadingOrder.Context);
			if (str.ResponseStream == null) return;

			bool vertical;
			// GetMemberValue turns Rotation into degrees and reports vertical text; the sine and
			// cosine are computed once and reused by both anchoring passes.
			double groupAngle1 = FixedField.GetMemberValue(groupAngle, out vertical, false);
			double Sin = Math.Sin(groupAngle1 * Math.PI / 180);
			double Cos = Math.Cos(groupAngle1 * Math.PI / 180);

			

			QValue WrapOption = QValue.TriggersByKey;
			ParseMode vAlignIndex = ParseMode.ConvertVisitor;


			FixedField.GetMutexName(hAlign, ref WrapOption, out rightToLeft);
			FixedField.GetStringIndex(vAlign, groupAngle1, ref vAlignIndex);

			TUISize size;
			MessageBase al;
			TypeParameter fForBox;
			CompilerAssign.IsDeleteRight(Ambience, StateUnfocused, IsLeaf, CollectionType, 0, true, groupAngle1, vertical, str, f, null, out size, out al, out fForBox);
			// No laid-out lines means there is nothing to draw.
			if (al.Count <= 0) return;
			

			double[] WriteWriter, aux2;
			TUIRectangle BackgroundRect;
			double dx, dy;

			ConvertToSByte(ref CollectionType, Property2, StateValue, PrimaryKey, ErrorUri, vAlign, rightToLeft, str, vertical, groupAngle1, Sin, Cos, size, al, ref WrapOption, vAlignIndex, out WriteWriter, out aux2, out BackgroundRect, out dx, out dy);


			// DidTagsChange shifts the box and the line positions by dx and dy, which are then
			// zeroed so each later shift starts from zero.
			CompilerAssign.DidTagsChange(ref BackgroundRect, WriteWriter, aux2, dx, dy);

			dx = 0;
			dy = 0;
			bool didAssignPoint = false;
			// For automatic positions with a fallback status, the box is tested against the wedge
			// centred at DebugDirectory/FnMode from Points to DefaultContext; if any corner falls
			// outside it, the label is re-anchored at ReadPoint using the status' own modes and
			// fractions.
			if (CheckSwitch(RetryPolicy.LabelOptions.Position) && BeginLine != null && BeginLine.MultipleStatus != null && ! WithAttribute(BackgroundRect, BeginLine.MultipleStatus.DebugDirectory, BeginLine.MultipleStatus.FnMode, BeginLine.MultipleStatus.IdMemberMap, BeginLine.MultipleStatus.Points, BeginLine.MultipleStatus.DefaultContext))
			{
				CollectionType = BeginLine.MultipleStatus.ReadPoint;
				if (Property2 != TypeOfMethod.GlobalMixIn) CollectionType.Width = TryGetVal(EsConnection);
				if (StateValue != MvxViewModel.GlobalMixIn) CollectionType.Height = EsConnection.Height;
				ConvertToSByte(ref CollectionType, BeginLine.MultipleStatus.DefaultCulture, BeginLine.MultipleStatus.FInlSpec, BeginLine.MultipleStatus.AccessToken, BeginLine.MultipleStatus.Improvements, vAlign, rightToLeft, str, vertical, groupAngle1, Sin, Cos, size, al, ref WrapOption, vAlignIndex, out WriteWriter, out aux2, out BackgroundRect, out dx, out dy);
				didAssignPoint = true;
				CompilerAssign.DidTagsChange(ref BackgroundRect, WriteWriter, aux2, dx, dy);
				dx = 0;
				dy = 0;

			}

			bool justified = false;
			//try a different text placement if text doesn't fit.
			if (CheckSwitch(RetryPolicy.LabelOptions.Position) && TextEditor.SetCharBuffer() && didAssignPoint)
			{
				// Only relocated automatic labels reach this step, and only when ShortName accepts
				// the box; ParseAsset proposes a shift, which is then clamped so the box stays
				// within EsConnection.
				if (TextEditor.ShortName(BackgroundRect))
				{
					TextEditor.ParseAsset(BeginLine.MultipleStatus.DebugDirectory, BeginLine.MultipleStatus.FnMode, BackgroundRect, out dx, out dy, TagName);

					// With the box at X = 5, a proposed dx of -10 and bounds starting at 0, dx
					// becomes -5 and the left edge lands on the bounds. Right and bottom are
					// clamped last, so they win when the box is larger than the bounds.
					if (BackgroundRect.X + dx < EsConnection.X)  dx = EsConnection.X - BackgroundRect.X;						
					if (BackgroundRect.Y + dy < EsConnection.Y)  dy = EsConnection.Y - BackgroundRect.Y;						
					if (BackgroundRect.Right + dx > EsConnection.Right) dx = EsConnection.Right - BackgroundRect.Right;						
					if (BackgroundRect.Bottom + dy > EsConnection.Bottom) dy = EsConnection.Bottom - BackgroundRect.Bottom;						
			
					CollectionType.X += dx;
					CollectionType.Y += dy;

					justified = true;
					CompilerAssign.DidTagsChange(ref BackgroundRect, WriteWriter, aux2, dx, dy);
					dx = 0;
					dy = 0;
				}
			}

			// The final box is handed to the shared per-series state before anything is drawn.
			TextEditor.HasBookmark(BackgroundRect);
			// Because && binds tighter than ||, GrfMode adjusts the anchor and box when either
			// driver is non-null with PartitionState set.
			if (ILRanges != null && ILRanges.PartitionState || Visible != null && Visible.PartitionState)
			{
				GrfMode.GetSymbols(ILRanges, Visible, ref CollectionType);
				GrfMode.WritePages(ILRanges, Visible, ref BackgroundRect, ref WriteWriter, ref aux2, al, Sin, Cos);
			}					

			

			// The frame and background are drawn before the text, so the text is painted over
			// them.
			PopulateStream(BackgroundRect, RetryPolicy);
			TUIColor FontColor = Colors.Black;
			if (RetryPolicy.TextOptions != null && RetryPolicy.TextOptions.TextColor != null) FontColor = RetryPolicy.TextOptions.TextColor.FgColor;

			// TestInt64Shell and IsClosureType bracket the PostMetadata call that draws the text.
			Ambience.TestInt64Shell();
			CompilerAssign.PostMetadata(Pdbver, Ambience, StateUnfocused, IsLeaf, true, ref CollectionType, ref EsConnection, ref CollectionType, ref BackgroundRect, 0, hAlign, vAlign, groupAngle1, FontColor, new JArray(TFlxFontStyles.None), str, size, al, f, dec, fForBox, WriteWriter, aux2, 1);
			Ambience.IsClosureType();


			// Because | binds tighter than &&, the leader is drawn for a non-null chunk with
			// IsInChange when the position is not automatic or the label was relocated; justified
			// lets short leaders through.
			if (BeginLine != null && BeginLine.IsInChange && !CheckSwitch(RetryPolicy.LabelOptions.Position) | didAssignPoint) SortChildren(BeginLine, BackgroundRect, justified, TextEditor);

	

		}

		/// <summary>
		/// True for the two automatic positions, which are the only ones allowed relocation and
		/// justification.
		/// </summary>
		private bool CheckSwitch(TDataLabelPosition HandlesClause)
		{
			return HandlesClause == TDataLabelPosition.AutoPie || HandlesClause == TDataLabelPosition.Automatic;
		}

		/// <summary>
		/// Lays out the text box with AppendToLog, pads it and anchors it at ReflectedType's
		/// top-left point. ArchiveEvery and ReadRole return the shift that moves the box into
		/// place, and ReflectedType moves by the same fraction of the box size.
		/// </summary>
		private void ConvertToSByte(ref TUIRectangle ReflectedType, TypeOfMethod Bookmark, MvxViewModel EnumValue, double WriteState, double RemoveMethod, TVFlxAlignment Translations, bool NewRangeStop, UrlStatus IsSharedKey, bool SpriteImage, double Images, double IdGenerator, double IncludeLength, TUISize MenuOrder, MessageBase DefaultValue, ref QValue SomeString, ParseMode IdentityInsert, out double[] Translator, out double[] InputProperty, out TUIRectangle LoadedAssembly, out double ArchiveEvery, out double ReadRole)
		{
			LoadedAssembly = CompilerAssign.AppendToLog(out Translator, out InputProperty, IsSharedKey, IdentityInsert, ref SomeString, 0, Images, ReflectedType, 0, MenuOrder, NewRangeStop, SpriteImage, IdGenerator, IncludeLength, DefaultValue, Pdbver.Linespacing, Translations, false);
			
			

			// Pads the text by 2.5 horizontally and 1.25 vertically before anchoring, so the
			// offsets include the padding.
			LoadedAssembly.Inflate(2.5, 1.25);


			ArchiveEvery = 0;
			// Horizontal anchor: ProxyTypes puts the right edge at the point, GlobalIgnore centres
			// the box, and other modes use WriteState as the fraction. With point X 100, box left
			// 90, width 40 and ProxyTypes, ArchiveEvery = 100 - 90 - 40 = -30, so the box spans 60
			// to 100.
			switch (Bookmark)
			{
				case TypeOfMethod.ProxyTypes:
					ArchiveEvery = ReflectedType.Left - LoadedAssembly.Left - LoadedAssembly.Width;
					ReflectedType.X -= LoadedAssembly.Width;
					break;
				case TypeOfMethod.GlobalIgnore:
					ArchiveEvery = ReflectedType.Left - LoadedAssembly.Left - LoadedAssembly.Width / 2;
					ReflectedType.X -= LoadedAssembly.Width / 2;
					break;
				default:
					ArchiveEvery = ReflectedType.Left - LoadedAssembly.Left - LoadedAssembly.Width * WriteState;
					ReflectedType.X -= LoadedAssembly.Width * WriteState;
					break;

			}


			ReadRole = 0;
			// The vertical anchor works the same way: GenericType puts the bottom at the point,
			// LogPosition centres the box, and other modes use RemoveMethod.
			switch (EnumValue)
			{
				case MvxViewModel.GenericType:
					ReadRole = ReflectedType.Top - LoadedAssembly.Top - LoadedAssembly.Height;
					ReflectedType.Y -= LoadedAssembly.Height;
					break;
				case MvxViewModel.LogPosition:
					ReadRole = ReflectedType.Top - LoadedAssembly.Top - LoadedAssembly.Height / 2;
					ReflectedType.Y -= LoadedAssembly.Height / 2;
					break;
				default:
					ReadRole = ReflectedType.Top - LoadedAssembly.Top - LoadedAssembly.Height * RemoveMethod;
					ReflectedType.Y -= LoadedAssembly.Height * RemoveMethod;
					break;

			}
		}

		/// <summary>
		/// True only when all four corners of the box lie strictly inside the angle range HasAwait
		/// to RouteResolver as seen from (NullPointer, BindingParser).
		/// </summary>
		public static bool WithAttribute(TUIRectangle CreatorMaps, double NullPointer, double BindingParser, double IsInMemberBody, double HasAwait, double RouteResolver)
		{
			if (!BoundLerp(NullPointer, BindingParser, CreatorMaps.Left, CreatorMaps.Top, HasAwait, RouteResolver)) return false;
			if (!BoundLerp(NullPointer, BindingParser, CreatorMaps.Right, CreatorMaps.Top, HasAwait, RouteResolver)) return false;
			if (!BoundLerp(NullPointer, BindingParser, CreatorMaps.Left, CreatorMaps.Bottom, HasAwait, RouteResolver)) return false;
			if (!BoundLerp(NullPointer, BindingParser, CreatorMaps.Right, CreatorMaps.Bottom, HasAwait, RouteResolver)) return false;
			return true;
		}

		private static bool BoundLerp(double DBPassword, double RealObject, double Processes, double ResizePalette, double SimpleValue, double RawBytes)
		{
			//check if the line formed by point x,y (0) and x1,y1 crosses the region defined by angleStart/angleStart + angleWidth. If anyone is equal, returns false.
			
			if (DBPassword == Processes && RealObject == ResizePalette) return false;
			// The corner's angle is normalised and compared strictly, so a corner exactly on a
			// boundary ray counts as outside.
			double ang = GetTypeName(Math.Atan2(ResizePalette - RealObject, Processes - DBPassword), SimpleValue, RawBytes);
			return ang > SimpleValue && ang < RawBytes;
		}

		/// <summary>
		/// Shifts an angle by whole turns toward the range. For a range of 0 to π/2 and an angle of
		/// -π/4, adding 2π gives 7π/4, which is above the end, so it drops back to -π/4; that is
		/// below the start, and the caller treats it as outside.
		/// </summary>
		private static double GetTypeName(double IsFreeOfCharge, double ShowSelection, double LogOutput)
		{
			//Translates ang to be between angleStart/angleStart + 2pi
			double res = IsFreeOfCharge;
			while (res < ShowSelection) res += 2 * Math.PI;
			while (res > LogOutput) res -= 2 * Math.PI;
			return res;

		}

		/// <summary>
		/// Paints the fill and border of the label frame over the given box; the brush and pen are
		/// disposed after the call.
		/// </summary>
		private void PopulateStream(TUIRectangle CallCount, TDataLabel NotFor)
		{
			using (TUIBrush br = MongoHash.StopWatching(Ambience, Pdbver, CallCount, NotFor.Frame, TUIColor.Empty))
			using (TUIPen pen = BoundRemotely.GetNewEnum(NotFor.Frame, TUIColor.Empty))
			{
				Ambience.TransformUri(pen, br, CallCount.X, CallCount.Y, CallCount.Width, CallCount.Height);
			}
		}

		/// <summary>
		/// Squared distance between two points, e.g. 25 for (0,0) and (3,4); callers compare it
		/// with squared lengths.
		/// </summary>
		private static double SetRenderers(TPointF IsGeneral, TPointF HasLayoutInfo)
		{
			return (IsGeneral.X - HasLayoutInfo.X) * (IsGeneral.X - HasLayoutInfo.X) + (IsGeneral.Y - HasLayoutInfo.Y) * (IsGeneral.Y - HasLayoutInfo.Y);
		}

		/// <summary>
		/// Draws a leader from the data point ThrowError to the label box. The candidates are the
		/// middle of the left or right edge when the box lies beside the point, and the middle of
		/// the top or bottom edge when it lies above or below; each has an elbow OpenIdBox units
		/// outward.
		/// </summary>
		private void SortChildren(FixedTextChunk IsGroupJoin, TUIRectangle HasFixedSize, bool TextBuffer, RadialBlurData TotalSize)
		{
			TPointF topMidPoint = TPointF.Empty;
			TPointF topOutPoint = TPointF.Empty;

			TPointF midTopPoint = TPointF.Empty;
			TPointF midOutPoint = TPointF.Empty;

			if (HasFixedSize.Left > IsGroupJoin.ThrowError.X) 
			{
				topMidPoint = new TPointF(HasFixedSize.Left, (HasFixedSize.Top + HasFixedSize.Bottom) / 2);
				topOutPoint = new TPointF(topMidPoint.X - OpenIdBox, topMidPoint.Y);
				// JobWasExecuted keeps the elbow between the point and the edge: with the point at
				// X 100 and the box's left edge at 103, the elbow at 98 becomes 100.
				topOutPoint.X = JobWasExecuted(IsGroupJoin.ThrowError.X, topMidPoint.X, topOutPoint.X);
			}
			if (HasFixedSize.Right < IsGroupJoin.ThrowError.X) 
			{
				topMidPoint = new TPointF(HasFixedSize.Right, (HasFixedSize.Top + HasFixedSize.Bottom) / 2);
				topOutPoint = new TPointF(topMidPoint.X + OpenIdBox, topMidPoint.Y);
				topOutPoint.X = JobWasExecuted(IsGroupJoin.ThrowError.X, topMidPoint.X, topOutPoint.X);
			}
			if (HasFixedSize.Top > IsGroupJoin.ThrowError.Y) 
			{
				midTopPoint = new TPointF((HasFixedSize.Right + HasFixedSize.Left) / 2, HasFixedSize.Top);
				midOutPoint = new TPointF(midTopPoint.X, midTopPoint.Y - OpenIdBox);
				midOutPoint.Y = JobWasExecuted(IsGroupJoin.ThrowError.Y, midTopPoint.Y, midOutPoint.Y);
			}
			if (HasFixedSize.Bottom < IsGroupJoin.ThrowError.Y) 
			{
				midTopPoint = new TPointF((HasFixedSize.Right + HasFixedSize.Left) / 2, HasFixedSize.Bottom);
				midOutPoint = new TPointF(midTopPoint.X, midTopPoint.Y + OpenIdBox);
				midOutPoint.Y = JobWasExecuted(IsGroupJoin.ThrowError.Y, midTopPoint.Y, midOutPoint.Y);
			}

			TPointF newTopPoint;
			TPointF newOutPoint;

			// If the point lies inside the box or on its edges, there is no candidate and nothing
			// is drawn.
			if (topMidPoint == TPointF.Empty)
			{
				if (midTopPoint == TPointF.Empty) return;
				newTopPoint = midTopPoint;
				newOutPoint = midOutPoint;
			}
			else if (midTopPoint != TPointF.Empty)
			{
				// When both candidates exist, the one with the lower EscapingQuotes count wins; on
				// a tie the edge nearer the point wins.
				int horiz = TotalSize.EscapingQuotes(topMidPoint, IsGroupJoin.ThrowError);
				int vert = TotalSize.EscapingQuotes(midTopPoint, IsGroupJoin.ThrowError);
				if (horiz < vert)
				{
					newTopPoint = topMidPoint;
					newOutPoint = topOutPoint;
				}
				else if (horiz > vert)
				{
					newTopPoint = midTopPoint;
					newOutPoint = midOutPoint;
				}
				else if (SetRenderers(topMidPoint, IsGroupJoin.ThrowError) < SetRenderers(midTopPoint, IsGroupJoin.ThrowError))
				{
					newTopPoint = topMidPoint;
					newOutPoint = topOutPoint;
				}
				else
				{
					newTopPoint = midTopPoint;
					newOutPoint = midOutPoint;
				}
			}
			else
			{
				newTopPoint = topMidPoint;
				newOutPoint = topOutPoint;
			}

			// A three-point elbow line is used when the point is farther from the elbow than the
			// elbow is from the edge; otherwise a straight two-point line is drawn.
			bool horizontal = (SetRenderers(IsGroupJoin.ThrowError, newOutPoint) > SetRenderers(newOutPoint, newTopPoint));
			// Leaders shorter than 14 scaled units are skipped unless the label was justified;
			// with IsLeaf at 1 the limit is a squared distance of 196.
			if (!TextBuffer && SetRenderers(newTopPoint, IsGroupJoin.ThrowError) < 14 * 14 * IsLeaf * IsLeaf) return;

			TPointF[] points;
			if (horizontal)
			{
				points = new TPointF[3]; points[0] = IsGroupJoin.ThrowError; points[1] = newOutPoint; points[2] = newTopPoint;
			}
			else
			{
				points = new TPointF[2]; points[0] = IsGroupJoin.ThrowError; points[1] = newTopPoint;
			}

			// The pen comes from the chunk's NonVariant and is disposed after drawing.
			using (TUIPen pen = BoundRemotely.ConvertAlias(IsGroupJoin.NonVariant, null))
			{
				
				Ambience.InsertMany(pen, points);
			}

		}
		

		/// <summary>
		/// Clamps HasNamed into the interval between GroupByAlias and ViewData, whichever order the
		/// two ends come in.
		/// </summary>
		private double JobWasExecuted(double GroupByAlias, double ViewData, double HasNamed)
		{
			//here we have 3 numbers: The start of the interval, the middle and the end.
			//we need to get the middle one to not be so close to an end that is usually displayed in a color close to the background
			//but not exactly the background (because then it will look as if there where nothing there.
			if (GroupByAlias < ViewData) //interval is sorted.
			{
				if (HasNamed > ViewData) return ViewData; // it is beyond the end. Then the value goes to the end.
				if (HasNamed < GroupByAlias) return GroupByAlias; //it is before the interval. Then the value goes to the begining.
			}
			else //interval is reversed
			{
				if (HasNamed > GroupByAlias) return GroupByAlias; // it is beyond the end. Then the value goes to the end.
				if (HasNamed < ViewData) return ViewData; //it is before the interval. Then the value goes to the begining.
			}

			return HasNamed; //it is contained in the interval. Leave value at its current position.
		}

		#endregion

		/// <summary>
		/// Replaces the drawing target and the DataReportBase for later calls.
		/// </summary>
		internal void AddFault(GroupBy LastPoint, DataReportBase CallbackUrl)
		{
			Ambience = LastPoint;
			GrfMode = CallbackUrl;
		}

		/// <summary>
		/// Replaces the bounds used for sizing, clamping and standalone placement.
		/// </summary>
		internal void ParseTo(TUIRectangle DateTime1)
		{
			EsConnection = DateTime1;
		}
    }
}
