/*
 * Draws chart data labels. For each label it builds rich text from the label options and the
 * cached series data, lays that text out at a rotation inside a rectangle, shifts it to its
 * anchor, paints a framed background and the text, and can add a leader line toward a point.
 * LogicalOrTest is the entry point: it first draws the labels that are not linked to data points,
 * then walks the per-point label maps of every series. All drawing goes through the inherited
 * InsertColumns, ResultSet, MfcIndex, DefinesDefault and ValueDocument members. The series array
 * and the DefaultModel used for position adjustment are set once, by the constructor.
 */
using System;
using FlexCel.Core;
using System.Drawing;

namespace FlexCel.Render
{
	internal class DatabaseSchema: RopeCacheEntry
	{
		internal const double BsonType = 5;

		/// <summary>
		/// Used only in GetLanguage, to move the text box and its rectangle when either IndexerSpec
		/// passed there has OtherEntries set.
		/// </summary>
		private DefaultModel PreviousCount;

		internal DatabaseSchema(TintFunction InvalidXri, ExcelFile OpenRecent, HttpRoute OpenIdChannel, ExcelChart CollectionType, TUIRectangle JoinIdentifier, TUIRectangle TrackingCommit, Browser ToolbarIcon, double ClientUsername, TChartOptions[] TcpEndPoint, ChartSeries[] RawOptions, DefaultModel ConferenceCode) : base(InvalidXri, OpenRecent, OpenIdChannel, CollectionType, JoinIdentifier, TrackingCommit, ToolbarIcon, ClientUsername, TcpEndPoint)
		{
            Allowed = RawOptions;
            PreviousCount = ConferenceCode;
		}

        /// <summary>
        /// Per-series data indexed by series number. Every read in DrawSpline first checks the
        /// index against its length, so an out-of-range series just leaves that part of the label
        /// empty.
        /// </summary>
        private ChartSeries[] Allowed;

		/// <summary>
		/// Works in two passes. It first draws each entry of WriteRole whose LinkedTo is not
		/// DataLabel through SetFontFamily, which also returns early for null entries. It then asks
		/// BigInteger.TrueReturnsT for each series' map of point labels and draws every entry
		/// through GetLanguage.
		/// </summary>
		internal void LogicalOrTest(TDataLabel[] WriteRole, MockSmtpClient BigInteger, IndexerSpec[] RecentData, IndexerSpec[] IsBsonMaxKey)
		{
            if (WriteRole != null)
            {
                for (int i = 0; i < WriteRole.Length; i++)
                {
                    if (WriteRole[i].LinkedTo != TLinkOption.DataLabel)
                    {
                        SetFontFamily(WriteRole[i]);
                    }
                }
            }


            for (int serie = 0; serie < Allowed.Length; serie++)
            {
                PartialFactory LinkTime = BigInteger.TrueReturnsT(serie, Allowed[serie].ChartOptionsIndex);
                if (LinkTime != null)
                {
                    // The bound is inclusive because CacheOrder holds the largest key added. Keys
                    // that were never added come back as null from the indexer and are skipped on
                    // the next line.
                    for (int i = 0; i <= LinkTime.CacheOrder; i++)
                    {
                        FloorFunction BsonValue = LinkTime[i];
                        if (BsonValue == null) continue;

                        if (BsonValue.Field2.LabelOptions.Deleted) continue; //this could happen as datalabelfield only calls LabelsShown, and labels_shown doesn't know anything about LabelOptions.Deleted
                        if (BsonValue.Field2.SeriesIndex >= Allowed.Length) continue; //this could happen as datalabelfield only calls LabelsShown, and labels_shown doesn't know anything about SeriesDeleted

                        // Only a fallback: GetLanguage uses it when the label has no font of its
                        // own.
                        TFlxChartFont DefLabelFont = Columns.DefaultLabelFont;

                        int SeriesIndex = BsonValue.Field2.SeriesIndex;
                        // A negative SeriesIndex means the label belongs to the series being
                        // walked. For example, SeriesIndex -1 while serie is 2 makes the label
                        // read Allowed[2].
                        if (SeriesIndex < 0) SeriesIndex = serie;

                        // The loop index i becomes ClientId, which DrawSpline receives as the
                        // category or point index.
                        GetLanguage(BsonValue.Field2, SeriesIndex, BsonValue.NextInLML, i, BsonValue.CommentParser, BsonValue.IoDispatcher, BsonValue.TextLine, BsonValue.TextProperty, BsonValue.ParseTotal, BsonValue, BsonValue.ActiveObjects, BsonValue.CommitTimeout, DefLabelFont);
                    }
                }
            }
		}


		/// <summary>
		/// Builds the label text. For Manual labels it takes the first LabelValues entry and
		/// returns it unchanged if it is already rich text, otherwise it formats it. For SeriesInfo
		/// labels linked to the chart title it shows only the series title. Any other SeriesInfo
		/// label joins the enabled parts in a fixed order (series name, category, value, percent).
		/// A null result means nothing is to be drawn, and GetLanguage then stops.
		/// </summary>
		internal TRichString DrawSpline(IndexerSpec SourceCodeLine, TDataLabel NotifyChange, int ReplaceBanner, int StatusLine, double MD5Checksum)
		{
			TUIColor TextColor = TUIColor.Empty;
			switch (NotifyChange.LabelOptions.DataType)
			{ 
				case TLabelDataValue.Manual:
					object[] ManualLabel = NotifyChange.LabelValues;
					if (ManualLabel == null || ManualLabel.Length == 0) return null;
					TRichString rs = ManualLabel[0] as TRichString;
					if (rs != (TRichString)null) return rs;
					return TFlxNumberFormat.FormatValue(ManualLabel[0], NotifyChange.NumberFormat, ref TextColor, DefinesDefault);
				case TLabelDataValue.SeriesInfo:
					object LabelText;
					string LabelFormat;

					if (NotifyChange.LinkedTo == TLinkOption.ChartTitle)
					{
						LabelText = null;
						if (ReplaceBanner >= 0 && ReplaceBanner < Allowed.Length) LabelText = Allowed[ReplaceBanner].TitleValue;
						if (LabelText == null) return null; //Nothing to show

						LabelFormat = String.Empty;
						return TFlxNumberFormat.FormatValue(LabelText, LabelFormat, ref TextColor, DefinesDefault);
					}


					// Default separator between parts. LabelOptions.Separator replaces it when it
					// is set.
					TRichString FullLabel = new TRichString("; ");
					if (NotifyChange.LabelOptions.Separator != null) FullLabel = new TRichString(NotifyChange.LabelOptions.Separator);
					TRichString Ret = null;
					if (NotifyChange.LabelOptions.ShowSeriesName)
					{
						// Each part follows the same pattern: the first enabled part starts an
						// empty rich string, and every later part is first prefixed with the
						// separator. For example, with ShowSeriesName and ShowValues set and the
						// default separator, the result is "Name; 12".
						if (Ret == (TRichString)null) Ret = new TRichString();
						else Ret+= FullLabel;
						object SerieTitle = null;
						if (ReplaceBanner >= 0 && ReplaceBanner < Allowed.Length) SerieTitle = OrderDtoInt.GetMemberList(Allowed[ReplaceBanner].TitleValue, Allowed[ReplaceBanner].SeriesNumber);
						if (SerieTitle != null)
						{
                            // The format comes from OnStart with an empty number format and no
                            // series format.
                            string ValModif = TintFunction.OnStart(string.Empty, null, SourceCodeLine); //we do not want cells where the serie title label links, to override this.
                            Ret += TFlxNumberFormat.FormatValue(SerieTitle, ValModif, ref TextColor, DefinesDefault);
						}
					}
					if (NotifyChange.LabelOptions.ShowCategories)
					{
						if (Ret == (TRichString)null) Ret = new TRichString();
						else Ret+= FullLabel;
						if (ReplaceBanner >= 0 && ReplaceBanner < Allowed.Length)
						{
							object[] CategValues = Allowed[ReplaceBanner].CategoriesValues;
							object CategLabel = null;
							if (CategValues != null)
							{
								if (StatusLine >= 0 && StatusLine < CategValues.Length) CategLabel = CategValues[StatusLine];
							}
							else
							{
								string CategText;
								// When the series has no cached category values, the category text
								// is read through Delimiters.HasModifierKey for this point.
								// TextColor is overwritten by that call.
								Delimiters.HasModifierKey(SourceCodeLine, StatusLine, 1, out TextColor, out CategText);
								CategLabel = CategText;
							}

							if (CategLabel != null)
							{
								string CategFormat = null;
								string[] CategFormats = Allowed[ReplaceBanner].CategoriesFormats;
								if (CategFormats != null && StatusLine >= 0 && StatusLine < CategFormats.Length) CategFormat = CategFormats[StatusLine];

								string fulldefFormat = null;
								// While percents are also shown, the label's NumberFormat is kept
								// for the percent part, so the category is formatted with a null
								// format.
								if (!NotifyChange.LabelOptions.ShowPercents) fulldefFormat = TintFunction.OnStart(NotifyChange.NumberFormat, CategFormat, SourceCodeLine);
								Ret += TFlxNumberFormat.FormatValue(CategLabel, fulldefFormat, ref TextColor, DefinesDefault);
							}
						}
					}
					if (NotifyChange.LabelOptions.ShowValues)
					{
						if (Ret == (TRichString)null) Ret = new TRichString();
						else Ret+= FullLabel;
						if (ReplaceBanner >= 0 && ReplaceBanner < Allowed.Length)
						{
							object[] DataValues = Allowed[ReplaceBanner].DataValues;
							if (DataValues != null && StatusLine >= 0 && StatusLine < DataValues.Length)
							{
								string DataFormat = null;
								string[] DataFormats = Allowed[ReplaceBanner].DataFormats;
								if (DataFormats != null && StatusLine >= 0 && StatusLine < DataFormats.Length) DataFormat = DataFormats[StatusLine];

								string fulldefFormat = null;
								// Same rule as for categories: when the percent part is present,
								// the value is formatted without the label's NumberFormat.
								if (!NotifyChange.LabelOptions.ShowPercents) fulldefFormat = TintFunction.OnStart(NotifyChange.NumberFormat, DataFormat, SourceCodeLine);
								Ret += TFlxNumberFormat.FormatValue(DataValues[StatusLine], fulldefFormat, ref TextColor, DefinesDefault);
							}
						}
					}
					if (NotifyChange.LabelOptions.ShowPercents)
					{
						// When categories and percent are shown without values, the percent starts
						// a new line instead of following the separator, for example "East\n25%".
						if (Ret == (TRichString)null) Ret = new TRichString();
                        else if (NotifyChange.LabelOptions.ShowCategories && !NotifyChange.LabelOptions.ShowValues) Ret += new TRichString("\n");
                        else Ret += FullLabel;
                        string fulldefFormat = TintFunction.OnStart(NotifyChange.NumberFormat, null, SourceCodeLine);
						// An empty format falls back to "0%", so an MD5Checksum of 0.25 is shown
						// as 25%.
						if (fulldefFormat == null || fulldefFormat.Length == 0) fulldefFormat = "0%";
                        Ret += TFlxNumberFormat.FormatValue(MD5Checksum, fulldefFormat, ref TextColor, DefinesDefault);
					}
					return Ret;
				default:
					return null;
			}
		}

		/// <summary>
		/// Places the top-left corner at fractions of ValueDocument given in 1/4000 units. For
		/// example, X = 2000 puts the left edge halfway across. Width and height are taken as
		/// passed in.
		/// </summary>
		private TUIRectangle FileExists(TDataLabel Responses, double ExamplePrefix, double WithException)
		{
			TChartLabelPosition Label = Responses.LabelOptions.Position;

			return new TUIRectangle(ValueDocument.Left + ValueDocument.Width * Responses.TextOptions.X / 4000, ValueDocument.Top + ValueDocument.Height * Responses.TextOptions.Y / 4000, ExamplePrefix, WithException);
		}

		/// <summary>
		/// Default label width: one fifth of the rectangle's width. For example, a width of 500
		/// gives 100.
		/// </summary>
		internal static double Substitute2(TUIRectangle CreateStream)
		{
			return CreateStream.Width / 5;
		}

		/// <summary>
		/// Same 1/4000 placement as FileExists, but relative to the rectangle passed in, with a
		/// fifth of its width and its full height.
		/// </summary>
		internal static TUIRectangle GetModuleName(TUIRectangle HttpWebRequest, TDataLabel BarValue2)
		{
			TUIRectangle Area_ = new TUIRectangle(HttpWebRequest.Left + HttpWebRequest.Width * BarValue2.TextOptions.X / 4000, HttpWebRequest.Top + HttpWebRequest.Height * BarValue2.TextOptions.Y / 4000, Substitute2(HttpWebRequest), HttpWebRequest.Height);
			return Area_;
		}

		/// <summary>
		/// Only MDPARENT mode moves the point. It adds an offset in 1/1000 of OriginalObject's
		/// size, scaled by ThisVariable or IsBsonNull, and then clamps the result inside
		/// SecureTcpPort. For example, width 400, X1 = 250 and ThisVariable 1 give a shift of 100.
		/// The method returns false, leaving the point unchanged, when MaxSideLength is true or the
		/// mode is any other.
		/// </summary>
		internal static bool ReplaceImpl(TUIRectangle SecureTcpPort, TUIRectangle OriginalObject, FloorFunction ResponseFlag, bool MaxSideLength, double ThisVariable, double IsBsonNull)
		{
			TChartLabelPosition Label = ResponseFlag.Field2.TextOptions.Position;
			switch (Label.TopLeftMode)
			{ 
				case TChartLabelPositionMode.MDPARENT:
					if (MaxSideLength) return false;
					ResponseFlag.NextInLML.X += ThisVariable * OriginalObject.Width * Label.X1 / 1000;
					if (ResponseFlag.NextInLML.X < SecureTcpPort.X) ResponseFlag.NextInLML.X = SecureTcpPort.X;
					if (ResponseFlag.NextInLML.X > SecureTcpPort.Right) ResponseFlag.NextInLML.X = SecureTcpPort.Right;
					ResponseFlag.NextInLML.Y += IsBsonNull * OriginalObject.Height * Label.Y1 / 1000;
					if (ResponseFlag.NextInLML.Y < SecureTcpPort.Y) ResponseFlag.NextInLML.Y = SecureTcpPort.Y;
					if (ResponseFlag.NextInLML.Y > SecureTcpPort.Bottom) ResponseFlag.NextInLML.Y = SecureTcpPort.Bottom;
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
		/// Draws a label that is not tied to a data point. Null labels and labels marked Deleted
		/// are skipped.
		/// </summary>
		internal void SetFontFamily(TDataLabel VimBuffer)
		{
			if (VimBuffer == null) return; //Custom labels, like crossbar in boxplot.
			if (VimBuffer.LabelOptions != null && VimBuffer.LabelOptions.Deleted) return;

			TUIRectangle Principal = FileExists(VimBuffer, ValueDocument.Width, ValueDocument.Height);
            // Stretches the width to the right edge of ValueDocument, minus the margin.
            Principal.Width = ValueDocument.Right - Principal.Left - 10; //-10 is a margin.

			// Passes point index 0, percent 0, and no line entry or IndexerSpec, so no leader line
			// is drawn and no position adjustment is made.
			GetLanguage(VimBuffer, VimBuffer.SeriesIndex, Principal, 0, 0, SortByBuilder.Registries, TypeOfPattern.ShowHelpCmd, 0, 0, null, null, null, null);
		}


		/// <summary>
		/// Runs the full drawing pipeline for one label: set up alignment and font, get the text
		/// from DrawSpline, measure and lay out the rotated lines, shift the box to its anchor,
		/// optionally adjust it through PreviousCount, then draw the background, the text and an
		/// optional leader line. It returns early when there is no label, no text, or no laid-out
		/// lines.
		/// </summary>
		internal void GetLanguage(TDataLabel ReadCallCount, int PushedToken, TUIRectangle Principal, int ClientId, double ElementName, SortByBuilder PropertyName, TypeOfPattern SubSomething, double IsToken, double LogOutput, FloorFunction AnyElement, IndexerSpec FindNextText, IndexerSpec AnotherThing, TFlxChartFont IsBsonArray)
		{
            #region Setup
            if (ReadCallCount == null) return; //this can happen in multilevel categs, we allow categories to return null so the categ will not be drawn.
            int Angle = 0;
            // Unless PropertyName is ReturnValue, the incoming width is replaced by a fifth of
            // ValueDocument's width. Likewise, unless SubSomething is TestFile, the height is
            // reset to ValueDocument's height.
            if (PropertyName != SortByBuilder.ReturnValue) Principal.Width = Substitute2(ValueDocument);
            if (SubSomething != TypeOfPattern.TestFile) Principal.Height = ValueDocument.Height;
            THFlxAlignment HAlign = THFlxAlignment.center;
            TVFlxAlignment VAlign = TVFlxAlignment.center;
            if (ReadCallCount.TextOptions != null)
            {
                HAlign = ReadCallCount.TextOptions.HAlign;
                VAlign = ReadCallCount.TextOptions.VAlign;
                Angle = ReadCallCount.TextOptions.Rotation;
            }

            bool AutoColor;

            TUIFont NewFont;

            // The label's own font is scaled by MfcIndex. Without one, the caller's IsBsonArray
            // font is used if it is given, and otherwise Columns.DefaultLabelFont.
            if (ReadCallCount.TextOptions != null && ReadCallCount.TextOptions.Font != null)

                NewFont = ResultSet.GetBottomPt(ReadCallCount.TextOptions.Font.Font, ReadCallCount.TextOptions.Font.Scale * MfcIndex);
            else
            {
                TFlxChartFont def = Columns.DefaultLabelFont;
                if (IsBsonArray != null) def = IsBsonArray;
                NewFont = ResultSet.GetBottomPt(def.Font, def.Scale * MfcIndex);
            }
            #endregion

            #region create text
            // DrawSpline gets no IndexerSpec, PushedToken as the series index, ClientId as the
            // point index, and ElementName as the percent value.
            TRichString Text = DrawSpline(null, ReadCallCount, PushedToken, ClientId, ElementName);
            if (Text == (TRichString)null) return;
            #endregion

            #region Calculate Text Layout
            bool TextLineAdjust;
            double Rot = Service1.MarkLine(Angle, out TextLineAdjust);
            double SinAdj = Math.Sin(Rot * Math.PI / 180);
            double CosAdj = Math.Cos(Rot * Math.PI / 180);

            LeafFriendFcn TextProperty = LeafFriendFcn.Profile; CaretData TextLine = CaretData.JtMiter;
            Service1.SetEnd(HAlign, ref TextProperty, out AutoColor);
            Service1.ForData(VAlign, Rot, ref TextLine);

			TUISize StrSize; UIntLiteral TextLines; TypeOfField Conjugation1;
			FileWrapper.SetWhereClause(InsertColumns, ResultSet, MfcIndex, Principal, 0, true, Rot, TextLineAdjust, Text, NewFont, null, out StrSize, out TextLines, out Conjugation1);

            // Layout produced no lines, so there is nothing to draw.
            if (TextLines.Count <= 0) return;

            double[] ArcRadius; double[] ArcRadius1;
			TUIRectangle ReturnValue = FileWrapper.WaitForExit(out ArcRadius, out ArcRadius1, Text, TextLine, ref TextProperty, 0, Rot, Principal, 0, StrSize, AutoColor, TextLineAdjust, SinAdj, CosAdj, TextLines, DefinesDefault.Linespacing, VAlign);

            // Padding around the measured text: 2.5 horizontally and 5 vertically.
            ReturnValue.Inflate(2.5, 5);
            #endregion

            #region Calculate Link after rotation
            // Horizontal anchoring. OldPosition moves the origin left by the whole box width,
            // ResourceHash by half of it, and any other value by IsToken times the width. For
            // example, width 80 and IsToken 0.25 move it left by 20. dx is computed before
            // Principal.X changes and is applied to the text box by TestAuthSource.
            double dx = 0;
            switch (PropertyName)
            {
                case SortByBuilder.OldPosition:
                    dx = Principal.Left - ReturnValue.Left - ReturnValue.Width;
                    Principal.X -= ReturnValue.Width;
                    break;
                case SortByBuilder.ResourceHash:
                    dx = Principal.Left - ReturnValue.Left - ReturnValue.Width / 2;
                    Principal.X -= ReturnValue.Width / 2;
                    break;
                default:
                    dx = Principal.Left - ReturnValue.Left - ReturnValue.Width * IsToken;
                    Principal.X -= ReturnValue.Width * IsToken;
                    break;
            }

            // Vertical anchoring works the same way: Acquire shifts up by the full height, NButton
            // by half of it, and any other value by LogOutput times the height.
            double dy = 0;
            switch (SubSomething)
            {
                case TypeOfPattern.Acquire:
                    dy = Principal.Top - ReturnValue.Top - ReturnValue.Height;
                    Principal.Y -= ReturnValue.Height;
                    break;
                case TypeOfPattern.NButton:
                    dy = Principal.Top - ReturnValue.Top - ReturnValue.Height / 2;
                    Principal.Y -= ReturnValue.Height / 2;
                    break;
                default:
                    dy = Principal.Top - ReturnValue.Top - ReturnValue.Height * LogOutput;
                    Principal.Y -= ReturnValue.Height * LogOutput;
                    break;
            }

            FileWrapper.TestAuthSource(ref ReturnValue, ArcRadius, ArcRadius1, dx, dy);

            // Because && binds tighter than ||, either spec that is non-null with OtherEntries set
            // is enough to trigger the adjustment.
            if (FindNextText != null && FindNextText.OtherEntries || AnotherThing != null && AnotherThing.OtherEntries)
            {
                PreviousCount.CreateTable(FindNextText, AnotherThing, ref Principal);
				PreviousCount.GetPoints6(FindNextText, AnotherThing, ref ReturnValue, ref ArcRadius, ref ArcRadius1, TextLines, SinAdj, CosAdj);
            }
			#endregion

            #region Draw Background
            // The background and frame are painted before the text, so they do not cover it.
            CanProcess(ReturnValue, ReadCallCount);
            #endregion

            #region Draw Text
			TUIColor FontColor = Colors.Black;
			if (ReadCallCount.TextOptions != null && ReadCallCount.TextOptions.TextColor != null) FontColor = ReadCallCount.TextOptions.TextColor.FgColor;

            // Text drawing is bracketed by EnableMenuItem and SetAttributes on the same canvas, so
            // the two calls must stay paired around GetUsername.
            InsertColumns.EnableMenuItem();
            FileWrapper.GetUsername(DefinesDefault, InsertColumns, ResultSet, MfcIndex, true, ref Principal, ref ValueDocument, ref Principal, ref ReturnValue, 0, HAlign, VAlign, Rot, FontColor, new QuartzServer(TFlxFontStyles.None), Text, StrSize, TextLines, NewFont, Conjugation1, ArcRadius, ArcRadius1, TFlxReadingOrder.Context);
            InsertColumns.SetAttributes();
            #endregion

            #region Line
            // A leader line is drawn only when a point entry is given and its Shards flag is set.
            if (AnyElement != null && AnyElement.Shards)
            {
                EnableCaching(AnyElement, ReturnValue);
            }
            #endregion
		}

		/// <summary>
		/// Fills and frames the rectangle using a brush and a pen built from the label's Frame.
		/// Both are disposed by the using blocks after PrintToken.
		/// </summary>
		private void CanProcess(TUIRectangle FileSize, TDataLabel Endpoint)
		{
			using (TUIBrush BackBrush = TintFunction.IsDigit1(InsertColumns, DefinesDefault, FileSize, Endpoint.Frame, TUIColor.Empty))
			using (TUIPen FramePen = Delimiters.UpdateBookmark(Endpoint.Frame, TUIColor.Empty))
			{
				InsertColumns.PrintToken(FramePen, BackBrush, FileSize.X, FileSize.Y, FileSize.Width, FileSize.Height);
            }
		}

		/// <summary>
		/// Squared distance, which is enough to compare which point is nearer without a square
		/// root. For example, (3,4) to (0,0) gives 25.
		/// </summary>
		private static double BindTo(TPointF HasBeenStopped, TPointF PauseSession)
		{
			return (HasBeenStopped.X - PauseSession.X) * (HasBeenStopped.X - PauseSession.X) + (HasBeenStopped.Y - PauseSession.Y) * (HasBeenStopped.Y - PauseSession.Y);
		}

		/// <summary>
		/// Chooses the midpoint of the box side nearest to LastDateTime, testing left, right, top
		/// and bottom in that order. Because the comparison is a strict &lt;, ties keep the earlier
		/// side.
		/// </summary>
		private void EnableCaching(FloorFunction IsPublic, TUIRectangle MessageFactory)
		{
            TPointF CloserPt = new TPointF(MessageFactory.Left, (MessageFactory.Top + MessageFactory.Bottom) / 2);
            // farPt sits 5 units outside the chosen side, so the line bends before it reaches the
            // box.
            TPointF farPt = new TPointF(CloserPt.X - 5, CloserPt.Y);

            TPointF TestPt = new TPointF(MessageFactory.Right, (MessageFactory.Top + MessageFactory.Bottom) / 2);
            if (BindTo(TestPt, IsPublic.LastDateTime) < BindTo(CloserPt, IsPublic.LastDateTime))
            {
                CloserPt = TestPt;
                farPt = new TPointF(CloserPt.X + 5, CloserPt.Y);
            }

            TestPt = new TPointF((MessageFactory.Right + MessageFactory.Left) / 2, MessageFactory.Top);
            if (BindTo(TestPt, IsPublic.LastDateTime) < BindTo(CloserPt, IsPublic.LastDateTime))
            {
                CloserPt = TestPt;
                farPt = new TPointF(CloserPt.X, CloserPt.Y - 5);
            }

            TestPt = new TPointF((MessageFactory.Right + MessageFactory.Left) / 2, MessageFactory.Bottom);
            if (BindTo(TestPt, IsPublic.LastDateTime) < BindTo(CloserPt, IsPublic.LastDateTime))
            {
                CloserPt = TestPt;
                farPt = new TPointF(CloserPt.X, CloserPt.Y + 5);
            }

            using (TUIPen AutoPen = Delimiters.GetExtent1(IsPublic.LineText, null))
            {
                // The line goes from the target point to the point just outside the box, then to
                // the side midpoint.
                TPointF[] line = new TPointF[3];
                line[0] = IsPublic.LastDateTime;
                line[1] = farPt;
                line[2] = CloserPt;
            	InsertColumns.MakeLookupKey(AutoPen, line);
            }
		}
	}
}
