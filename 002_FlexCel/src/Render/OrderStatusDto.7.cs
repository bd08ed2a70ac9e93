/*
 * Works out and draws chart point markers, bubbles and smoothed series lines for a partial
 * rendering class. For each point, TestPolygon2D gets a pen, brush and size from DeSerialize for
 * ordinary series, or from CreateSection and StarRegister2 for bubble series. It then passes them
 * to CurrentSearch3, which draws the shape centred on the point. A size value S becomes a square
 * of side S/20 around the point, since both CurrentSearch3 and HiWord divide S by 40 to get the
 * half-width. GetFormValue draws a range of points either as a polyline or, through
 * IsChildChainOf, as cubic Bezier segments. Instance fields such as TestModel, FileBlobType,
 * Notebooks, VoiceName and SizeOf are read throughout as shared drawing context.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FlexCel.Core;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using FlexCel.Render;

namespace FlexCel.Render
{
	internal partial class OrderStatusDto : MvxApplication
	{
		#region Variables
		/// <summary>
		/// Copies the target rectangle, the stacked flag of the chart options and the given integer
		/// into three fields of HashBitLength, which the caller reads later.
		/// </summary>
		private static void GetLoggerFor(TBarChartOptions TestUtterances, TypeSearchMode HashBitLength, TUIRectangle Recovering, int MasterKey)
		{
			HashBitLength.LabelError = Recovering;
			HashBitLength.CraPortTextBox = TestUtterances.IsStacked();//Could be solved by the number of stacked points in the series.
			HashBitLength.MockDatabase = MasterKey;
		}

		/// <summary>
		/// Grows the bounding box stored at slot UnderlyingName so it covers ClientUsername. It
		/// does this only for stacked charts and only when the index is in range; otherwise nothing
		/// changes. A slot keeps its left and top in X and Y, and its right and bottom edges in
		/// Width and Height rather than sizes, which is why the comparisons below test Right
		/// against Width and Bottom against Height.
		/// </summary>
		private static void MiDarkRed(TBarChartOptions OldState, TUIRectangle ClientUsername, TUIRectangle[] LogOnToolTip, int UnderlyingName)
		{
			if (OldState.IsStacked() && UnderlyingName >= 0 && UnderlyingName < LogOnToolTip.Length)
			{
				// A slot equal to TUIRectangle.Empty has not been touched yet, so the first
				// rectangle is stored whole in the right/bottom layout.
				if (LogOnToolTip[UnderlyingName] == TUIRectangle.Empty)
				{
					LogOnToolTip[UnderlyingName] = new TUIRectangle(ClientUsername.X, ClientUsername.Y, ClientUsername.Right, ClientUsername.Bottom);
					return;
				}

				if (ClientUsername.Left < LogOnToolTip[UnderlyingName].Left) LogOnToolTip[UnderlyingName].X = ClientUsername.X;
				if (ClientUsername.Right > LogOnToolTip[UnderlyingName].Width) LogOnToolTip[UnderlyingName].Width = ClientUsername.Right;
				if (ClientUsername.Top < LogOnToolTip[UnderlyingName].Top) LogOnToolTip[UnderlyingName].Y = ClientUsername.Y;
				if (ClientUsername.Bottom > LogOnToolTip[UnderlyingName].Height) LogOnToolTip[UnderlyingName].Height = ClientUsername.Bottom;
			}
		}


		/// <summary>
		/// Midpoint of two points, for example (0,0) and (4,2) give (2,1).
		/// </summary>
		private static TPointF AddMethodName(TPointF SelectedItem, TPointF WithException)
		{
			return new TPointF((SelectedItem.X + WithException.X) / 2, (SelectedItem.Y + WithException.Y) / 2);
		}

		//With the array of all series, we use SeriesNumber to access the array not Index. This will force us to fill the proper series, and the
		//rested with null.
		private static bool[] RenderInner(ChartSeries ZipFileName, bool[] AllDayLower, int AccessorFirst)
		{
			// The array is created lazily and sized by the series' value count, so callers must
			// keep the returned reference; an index at or past the end is ignored rather than
			// thrown.
			if (AllDayLower == null) AllDayLower = new bool[ZipFileName.DataValues.Length];

			if (AccessorFirst < AllDayLower.Length) AllDayLower[AccessorFirst] = true;

			return AllDayLower;
		}

		/// <summary>
		/// Reads a flag written by RenderInner, treating a missing array or an index past its end
		/// as not set.
		/// </summary>
		private static bool FeatureSetup(bool[] ThreadStack, int InnerText)
		{
			if (ThreadStack == null || InnerText >= ThreadStack.Length) return false; //this Happens with non stacked series that have each segment on a different previous, so a null value will be stacked. For these series, we dont care about the negatives, as they will lie on the axis.
			return ThreadStack[InnerText];
		}

		/// <summary>
		/// True when any edge of the rectangle is NaN or infinite, so callers can tell that its
		/// geometry cannot be drawn.
		/// </summary>
		private static bool ReferenceLocal(TUIRectangle SpaRoom12)
		{
			if (double.IsNaN(SpaRoom12.Top) || double.IsInfinity(SpaRoom12.Top)) return true;
			if (double.IsNaN(SpaRoom12.Bottom) || double.IsInfinity(SpaRoom12.Bottom)) return true;

			if (double.IsNaN(SpaRoom12.Left) || double.IsInfinity(SpaRoom12.Left)) return true;
			if (double.IsNaN(SpaRoom12.Right) || double.IsInfinity(SpaRoom12.Right)) return true;

			return false;
		}



		#endregion

		#region Markers
		/// <summary>
		/// Decides whether a brush counts as blank: no brush, a solid brush with no colour, or a
		/// solid white one. Only the RGB bits are compared, so 0x80FFFFFF still counts as white.
		/// Any non-solid brush returns false.
		/// </summary>
		private static bool GetMSUserAsync(TUIBrush ElementCount)
		{
			if (ElementCount == null) return true;
			TUISolidBrush S = ElementCount as TUISolidBrush;
			if (S == null) return false;
			if (!S.Color.IsEmpty)
			{
				return (S.Color.ToArgb() & 0xFFFFFF) == 0xFFFFFF;
			}
			return true;
		}

		/// <summary>
		/// Trims TextResource where it crosses one edge of ReadSymbols and returns the trimmed
		/// copy; ReadSymbols is only read. ShowPrevious picks the horizontal case and Primary picks
		/// the edge. For example, with a reference left edge of 10 and a rectangle from 5 to 15,
		/// the Primary horizontal case returns X=10 and Width=5, so the right edge stays put.
		/// </summary>
		private static TUIRectangle SanitizeName(bool ShowPrevious, ref TUIRectangle ReadSymbols, TUIRectangle TextResource, bool Primary)
		{
			//With CubicTo, a Control point can go outside the rectangle.
			TUIRectangle S = TextResource;
			if (ShowPrevious)
			{
				// Non-primary horizontal: cut the right side back to the reference right edge, but
				// only when the rectangle actually straddles that edge.
				if (!Primary && S.Right > ReadSymbols.Right && S.Left < ReadSymbols.Right) S.Width = ReadSymbols.Right - S.Left;
				if (Primary && S.Left < ReadSymbols.Left && S.Right > ReadSymbols.Left)
				{
					S.Width = TextResource.Right - ReadSymbols.Left;
					S.X = ReadSymbols.Left;
				}
			}
			else
			{
				// The vertical case mirrors this: Primary trims the bottom and non-primary moves
				// the top down to the reference top.
				if (Primary && S.Bottom > ReadSymbols.Bottom && S.Top < ReadSymbols.Bottom) S.Height = ReadSymbols.Bottom - S.Top;
				if (!Primary && S.Top < ReadSymbols.Top && S.Bottom > ReadSymbols.Top)
				{
					S.Height = TextResource.Bottom - ReadSymbols.Top;
					S.Y = ReadSymbols.Top;
				}
			}
			return S;
		}
		 #endregion


		#region Buttons
		/// <summary>
		/// Draws one marker centred on ContextInfo with the given pen and brush; marker types with
		/// no case here draw nothing. NonceContext is an optional second brush painted over circles
		/// only. ViewType and CommitStamp are used only for image markers.
		/// </summary>
		internal static void CurrentSearch3(OpenIdHelper Business, TPointF ContextInfo, double PublicAccess, TChartMarkerType RecursionLimit, TUISize ViewType, TUIPen ContentVisible, TUIBrush NullableInt, TUIBrush NonceContext, BundleObject IsInUpdate, BundleObject StatusLine, double CommitStamp)
		{
			if (RecursionLimit == TChartMarkerType.None) return;
			// The size becomes a half-width: 200 gives 5, so shapes span 10 units around the
			// centre.
			PublicAccess = PublicAccess / 40;
			switch (RecursionLimit)
			{
				case TChartMarkerType.Circle:
					// Full circle as an arc from 0 to 2π with equal radii, filled and stroked,
					// then overlaid with the second brush without a pen. For 3D bubbles that brush
					// is the gradient from TestAsGuid.
					TPointF[] ScreenWidth = CommandHelper.ScalePoint(ContextInfo.X, ContextInfo.Y, PublicAccess, PublicAccess, 0, 0, 2 * Math.PI); //arc
					Business.LoadCljScript(IsInUpdate, StatusLine, ContentVisible, NullableInt, ScreenWidth, true);
					if (NonceContext != null) Business.LoadCljScript(IsInUpdate, StatusLine, null, NonceContext, ScreenWidth, true);
					break;
				case TChartMarkerType.Diamond:
					// Diamond corners in order: left, below, right, above, each one half-width
					// from the centre.
					TPointF[] ColWidths = new TPointF[]{
												new TPointF(ContextInfo.X - PublicAccess, ContextInfo.Y),
												new TPointF(ContextInfo.X, ContextInfo.Y + PublicAccess),
												new TPointF(ContextInfo.X + PublicAccess, ContextInfo.Y),
												new TPointF(ContextInfo.X, ContextInfo.Y - PublicAccess),
								};
					Business.Grouping2(IsInUpdate, StatusLine, ContentVisible, NullableInt, ColWidths);
					break;

				case TChartMarkerType.DowJones:
					// A single stroke from the centre to the right by one half-width.
					Business.ApplyRules(IsInUpdate, StatusLine, ContentVisible, ContextInfo.X, ContextInfo.Y, ContextInfo.X + PublicAccess, ContextInfo.Y);
					break;

				case TChartMarkerType.Plus:
					// Plus, Star and X first fill the bounding square with the brush and then
					// stroke their cross lines with the pen over it.
					Business.SearchMulti(IsInUpdate, StatusLine, NullableInt, ContextInfo.X - PublicAccess, ContextInfo.Y - PublicAccess, 2 * PublicAccess, 2 * PublicAccess);
					Business.ApplyRules(IsInUpdate, StatusLine, ContentVisible, ContextInfo.X, ContextInfo.Y - PublicAccess, ContextInfo.X, ContextInfo.Y + PublicAccess);
					Business.ApplyRules(IsInUpdate, StatusLine, ContentVisible, ContextInfo.X - PublicAccess, ContextInfo.Y, ContextInfo.X + PublicAccess, ContextInfo.Y);
					break;

				case TChartMarkerType.Square:
					Business.RepeatSimple(IsInUpdate, StatusLine, ContentVisible, NullableInt,
														ContextInfo.X - PublicAccess, ContextInfo.Y - PublicAccess, 2 * PublicAccess, 2 * PublicAccess);
					break;

				case TChartMarkerType.StandardDeviation:
					Business.ApplyRules(IsInUpdate, StatusLine, ContentVisible, ContextInfo.X - PublicAccess, ContextInfo.Y, ContextInfo.X + PublicAccess, ContextInfo.Y);
					break;

				case TChartMarkerType.Star:
					Business.SearchMulti(IsInUpdate, StatusLine, NullableInt, ContextInfo.X - PublicAccess, ContextInfo.Y - PublicAccess, 2 * PublicAccess, 2 * PublicAccess);
					Business.ApplyRules(IsInUpdate, StatusLine, ContentVisible, ContextInfo.X, ContextInfo.Y - PublicAccess, ContextInfo.X, ContextInfo.Y + PublicAccess);
					Business.ApplyRules(IsInUpdate, StatusLine, ContentVisible, ContextInfo.X - PublicAccess, ContextInfo.Y - PublicAccess, ContextInfo.X + PublicAccess, ContextInfo.Y + PublicAccess);
					Business.ApplyRules(IsInUpdate, StatusLine, ContentVisible, ContextInfo.X + PublicAccess, ContextInfo.Y - PublicAccess, ContextInfo.X - PublicAccess, ContextInfo.Y + PublicAccess);
					break;

				case TChartMarkerType.X:
					Business.SearchMulti(IsInUpdate, StatusLine, NullableInt, ContextInfo.X - PublicAccess, ContextInfo.Y - PublicAccess, 2 * PublicAccess, 2 * PublicAccess);
					Business.ApplyRules(IsInUpdate, StatusLine, ContentVisible, ContextInfo.X - PublicAccess, ContextInfo.Y - PublicAccess, ContextInfo.X + PublicAccess, ContextInfo.Y + PublicAccess);
					Business.ApplyRules(IsInUpdate, StatusLine, ContentVisible, ContextInfo.X + PublicAccess, ContextInfo.Y - PublicAccess, ContextInfo.X - PublicAccess, ContextInfo.Y + PublicAccess);
					break;

				case TChartMarkerType.Triangle:
					// Triangle with its apex at Y - half-width and its base at Y + half-width.
					TPointF[] Files = new TPointF[]{
												new TPointF(ContextInfo.X - PublicAccess, ContextInfo.Y + PublicAccess),
												new TPointF(ContextInfo.X, ContextInfo.Y - PublicAccess),
												new TPointF(ContextInfo.X + PublicAccess, ContextInfo.Y + PublicAccess),
					};
					Business.Grouping2(IsInUpdate, StatusLine, ContentVisible, NullableInt, Files);
					break;

				case TChartMarkerType.Image:
					// Image markers need a texture brush; any other brush draws nothing.
					TUITextureBrush I = NullableInt as TUITextureBrush;
					if (I == null) break;
					double W = ViewType.Width;
					double Hi = ViewType.Height;
					// An unset marker image size (either dimension zero) falls back to the image's
					// own size in points, and the result is then multiplied by CommitStamp.
					if (W == 0 || Hi == 0)
					{
						W = I.Image.WidthInPoints;
						Hi = I.Image.HeightInPoints;
					}
					W *= CommitStamp;
					Hi *= CommitStamp;
					Business.GetSourceRange(IsInUpdate, StatusLine, I.Image, ContextInfo.X - W / 2, ContextInfo.Y - Hi / 2, W, Hi);
					break;
			} //Switch Recursion

		}

		#endregion

		#region Series
		/// <summary>
		/// Chooses the marker pen and brush from explicit marker options, falling back to automatic
		/// colours. With no options both ref values are left as they were. HasLine false gives no
		/// pen, and a fill style of None gives no brush.
		/// </summary>
		private void Test1x1x2(TUIRectangle CurrentTool, int AddNewLines, ChartSeriesMarkerOptions Breakpoints, TChartMarkerType SourcePath, bool CairoColor, ref TUIPen Parents, ref TUIBrush OAuthVersion, int Binary)
		{
			if (Breakpoints != null)
			{
				if (Breakpoints.LineFormat == null || Breakpoints.LineFormat.Line == null || Breakpoints.LineFormat.Line.HasLine)
				{
					// Any gap in the line format chain, or the automatic-colour flag, sends the
					// pen to the automatic colour for index AddNewLines.
					if (Breakpoints.AutomaticLineColors || Breakpoints.LineFormat == null || Breakpoints.LineFormat.Line == null || Breakpoints.LineFormat.Line.LineStyle == null || Breakpoints.LineFormat.Line.LineStyle.Fill == null)
						Parents = TestMapUInt16(TestModel, AddNewLines, CairoColor, Notebooks, FileBlobType, Binary);
					else
						Parents = IsNtlm(TestModel, Breakpoints.LineFormat, LeafCmplx32.PreDelivery, FileBlobType, false, Notebooks);
				}
				else Parents = null;

				if (Breakpoints.Fill == null || Breakpoints.Fill.FillStyleType != TFillStyleType.None)
				{
					if (Breakpoints.AutomaticFillColors)
					{
						// Automatic fill is given only to marker types that Inject accepts. The
						// colour index is shifted by EditSeat, so index 3 becomes 11 when
						// CairoColor is false.
						if (Inject(SourcePath)) OAuthVersion = AddDistinct(TestModel, AddNewLines + EditSeat(CairoColor), CairoColor, FileBlobType, Binary);
						else OAuthVersion = null;
					}
					else
					{
						OAuthVersion = BlackBranch.FindTreeNode(CurrentTool, VoiceName, TestModel, Breakpoints.Fill, Notebooks, SizeOf);
					}
				}
				else OAuthVersion = null;
			}
		}


		/// <summary>
		/// Colour index offset for automatic fills: 0 when the flag is set, 8 otherwise.
		/// </summary>
		private static int EditSeat(bool EventLog)
		{
			if (EventLog) return 0;
			else return 8;
		}


		/// <summary>
		/// Draws the markers of every point in one series, creating and disposing the pen and
		/// brushes for each point.
		/// </summary>
		private void TestPolygon2D(OpenIdHelper Answers, TUIRectangle IsAbsoluteUrl, TUIRectangle Department, TChartOptions[] NoOptimization, ChartSeries BoolValue, TChartOptions PropertyNotSet, TPointF[] Asserts, BundleObject ControlName, BundleObject Buffers, bool[] DateType, bool CuisinesIndian, ChartBubbleSeries LastPoint, double Coefficient)
		{
			TUIPen Download;
			TUIBrush Days = null;
			TUIBrush SessionActiveTimeout;
			double Preserve_order;
			TChartMarkerType E;
			TUISize Remain;

			TChartOptions T = NoOptimization[BoolValue.ChartOptionsIndex];

			TUIRectangle CutDir = Answers.TcpPortJson.ClipBounds;
			// Non-bubble series are clipped for the whole loop; the old clip is saved first and
			// restored in the finally block even if drawing throws.
			if (T.ChartType != TChartType.Bubble) Answers.TcpPortJson.SetClipReplace(VariadicArgs3c(Answers.SourceFile));
			try
			{
				for (int I = 0; I < Asserts.Length; I++)
				{
					// Points flagged in DateType are skipped, as are points outside IsAbsoluteUrl
					// when tested with a tolerance of Notebooks.
					if (DateType != null && DateType[I]) continue;
					if (!IsAbsoluteUrl.Contains(Asserts[I], 1 * Notebooks)) continue;

					//We always deal with points. Group series should be treated later.
					NullableInfo WellFormed = new NullableInfo(BoolValue.SeriesNumber, I);

					//single dataseries, temporary. Create the new color for this point. Not allowed on stacked bars.
					UnaryPixelOp UnaryExpression = UMINUS.SwitchChunk(T, WellFormed.Filler, BoolValue); //Here SeriesNumber is the point number!
					if (T.ChartType == TChartType.Bubble)
					{
						// Bubbles are always circles sized from the smaller side of the plot
						// rectangle, with no fixed image size.
						double CoreLibrary = Math.Min(IsAbsoluteUrl.Width, IsAbsoluteUrl.Height);
						E = TChartMarkerType.Circle;
						Remain = new TUISize(0, 0);
						ChartSeriesOptions StatementNode = FillProperty(PropertyNotSet.SeriesOptions, BoolValue.Options, BoolValue.SeriesNumber);
						bool Visit = StatementNode != null && StatementNode.MiscOptions != null && StatementNode.MiscOptions.Bubbles3D;
						CreateSection(UnaryExpression, PropertyNotSet, Asserts[I], (TScatterChartOptions)T, LastPoint, Coefficient, I, CoreLibrary, Visit, out Download, out SessionActiveTimeout, out Days, out Preserve_order); //preserve pixels for bubbles is not possible.
					}
					else
					{
						// Passing -1 as the size override makes DeSerialize use the size it
						// derives from lines and marker options.
						DeSerialize(UnaryExpression, PropertyNotSet.SeriesOptions, BoolValue, WellFormed, CuisinesIndian, Asserts[I], -1, T.ChangeColorsOnEachSeries, out Download, out SessionActiveTimeout, out Preserve_order, out E, out Remain);
					}

					try
					{
						CurrentSearch3(Answers, Asserts[I], Preserve_order, E, Remain, Download, SessionActiveTimeout, Days, ControlName, Buffers, Notebooks); //always to Pixels
					}
					finally
					{
						// Disposed after every point so the next iteration's out values never leak
						// the previous ones.
						if (Download != null) Download.Dispose();
						if (SessionActiveTimeout != null) SessionActiveTimeout.Dispose();
						if (Days != null) Days.Dispose();
					}
				}
			}
			finally
			{
				if (T.ChartType != TChartType.Bubble) Answers.TcpPortJson.SetClipReplace(CutDir);
			}
		}

		/// <summary>
		/// Builds a highlight brush for 3D bubbles: a path gradient centred 30% in from the left
		/// and top, semi-transparent white (alpha 128) at both ends and a faint dark band halfway.
		/// </summary>
		private static TUIBrush TestAsGuid(TUIRectangle UserHeaders)
		{
			TPointF Center = new TPointF(UserHeaders.Left + UserHeaders.Width * 0.3, UserHeaders.Top + UserHeaders.Height * 0.3);

			TUIPathGradientBrush T = TUIPathGradientBrush.FindTable(false, UserHeaders, Center);
			var Blend = new TUIColorBlend(3);
			Blend[0] = new TUIGradientStop(0, TUIColor.FromArgb(128, 255, 255, 255));
			Blend[1] = new TUIGradientStop(0.5, TUIColor.FromArgb(50, 0, 0, 0));
			Blend[2] = new TUIGradientStop(1, TUIColor.FromArgb(128, 255, 255, 255));
			T.InterpolationColors = Blend;

			return T;
		}

		/// <summary>
		/// Largest bubble value in the series, used as the value that maps to full bubble size. It
		/// returns 0 when the series, its values or scatter options are missing.
		/// </summary>
		private static double ToUint(ChartBubbleSeries AllEndpoints, bool[] ServicePoint, TChartOptions AppInfo)
		{
			double Workspaces = 0;
			TScatterChartOptions S;
			if (AllEndpoints != null && AllEndpoints.DataValues != null && FlxUtils.IsType<TScatterChartOptions>(AppInfo, out S))
			{
				int Patterns = -1;
				foreach (object O in AllEndpoints.DataValues)
				{
					// The counter advances for every entry, including non-numeric ones, so it
					// stays aligned with the skip flags.
					Patterns++;

					double VRSCatalog;
					if (FlxUtils.IsValType<double>(O, out VRSCatalog))
					{
						if (ServicePoint == null || Patterns >= ServicePoint.Length || !ServicePoint[Patterns])
						{
							// With values 3, -7 and 5 the result is 7 when negative bubbles are
							// shown and 5 otherwise; negatives that are not flipped can never beat
							// the starting 0.
							if (VRSCatalog < 0 && S.ShowNegativeBubbles) VRSCatalog = -VRSCatalog;
							if (VRSCatalog > Workspaces) Workspaces = VRSCatalog;
						}
					}
				}
			}

			return Workspaces;
		}

		/// <summary>
		/// Square centred on the point with half-side size/40; size 200 at (10,10) gives
		/// (5,5,10,10).
		/// </summary>
		private static TUIRectangle HiWord(double OneTimeMode, TPointF ModelResult)
		{
			double LinePath = OneTimeMode / 40;
			return new TUIRectangle(ModelResult.X - LinePath, ModelResult.Y - LinePath, LinePath * 2, LinePath * 2);
		}

		/// <summary>
		/// Works out one bubble's size, pen and brushes; all outputs start cleared so early returns
		/// leave nothing to dispose.
		/// </summary>
		private void CreateSection(UnaryPixelOp NoElement, TChartOptions WelcomeAboard, TPointF CurrentTokens, TScatterChartOptions DependencyType, ChartBubbleSeries BaseClassValue, double PluginsPath, int HasParams, double Sensors, bool MinusOne, out TUIPen HasChildNodes, out TUIBrush ServiceCfg, out TUIBrush IsLocked, out double AskForDuration)
		{
			HasChildNodes = null; ServiceCfg = null; IsLocked = null; AskForDuration = 0;
			if (BaseClassValue == null || BaseClassValue.DataValues == null || HasParams >= BaseClassValue.DataValues.Length) return;
			double IsWindows = 0;
			// A value that is not a double stays 0, which makes SyncBookmarks return 0 and no
			// bubble is drawn.
			if (BaseClassValue.DataValues[HasParams] is double)
			{
				IsWindows = (double)BaseClassValue.DataValues[HasParams];
			}

			// PluginsPath is the series maximum from ToUint, so the bubble is scaled against it.
			AskForDuration = SyncBookmarks(IsWindows, TestCopyTo(DependencyType.BubblePercentRatio, Sensors, 20), PluginsPath, DependencyType.BubbleSizeType, DependencyType.ShowNegativeBubbles);
			if (AskForDuration == 0) return;

			StarRegister2(NoElement, WelcomeAboard, CurrentTokens, DependencyType, out HasChildNodes, out ServiceCfg, out IsLocked, AskForDuration, IsWindows, MinusOne);
		}

		/// <summary>
		/// Full bubble size for a scale percentage: percent/100/4.4 × 20 × plot dimension. At 100%
		/// on a 220 dimension this gives 1000, which HiWord turns into a 50-wide square, so the
		/// largest bubble spans the smaller plot side divided by 4.4.
		/// </summary>
		private static double TestCopyTo(int PreProperty, double AbsolutePath, double SessionId)
		{
			double SecLightGray = 4.4; //we leave 28 pt

			return ((double)PreProperty / 100 / SecLightGray) * SessionId * AbsolutePath;
		}

		/// <summary>
		/// Builds the pen, fill brush and optional 3D highlight for one bubble inside the square
		/// given by its size.
		/// </summary>
		internal override void StarRegister2(UnaryPixelOp SequenceNumber, TChartOptions LastCheckpoint, TPointF PreviousChar, TScatterChartOptions LinkMetaData, out TUIPen AuthorizeLabel, out TUIBrush ProductName, out TUIBrush BirthDate, double Emails, double ShowRoot, bool ErrorSubcode)
		{
			AuthorizeLabel = null; ProductName = null; BirthDate = null;

			if (SequenceNumber.MultiFactor == null && SequenceNumber.Bufbak == null && LastCheckpoint == null) return;

			TUIRectangle Y = HiWord(Emails, PreviousChar);

			bool Internal = LinkMetaData.ShowNegativeBubbles && ShowRoot < 0;

			ProductName = GetTypes(VoiceName, TestModel, Y, LastCheckpoint, LastCheckpoint.SeriesOptions, SequenceNumber.MultiFactor, SequenceNumber.Bufbak, SequenceNumber.HasDefault, FileBlobType, SequenceNumber.MaskErrors, Internal);

			AuthorizeLabel = OnFocusItem(LastCheckpoint, LastCheckpoint.SeriesOptions, SequenceNumber.MultiFactor, SequenceNumber.Bufbak, SequenceNumber.HasDefault, true, SequenceNumber.MaskErrors);

			// A shown negative bubble with no outline and a blank or white fill gets a thin black
			// pen, so it stays visible.
			if (Internal && AuthorizeLabel == null && GetMSUserAsync(ProductName)) AuthorizeLabel = TUIPen.Create(Colors.Black, 0.5);

			if (ErrorSubcode) BirthDate = TestAsGuid(Y);
		}

		/// <summary>
		/// Maps a bubble value to a size against the series maximum. With maximum size 1000, value
		/// 25 and maximum value 100, area scaling gives 1000 × √0.25 = 500, while width scaling
		/// gives 250.
		/// </summary>
		private static double SyncBookmarks(double TabCount, double MaximumSize, double Version2, TBubbleSizeType OsVersion, bool DeletedSize)
		{
			if (TabCount == 0 || Version2 == 0) return 0; //we use 0 if there is no series, also if there is no maximum. Also works with NaNs
			if (TabCount < 0)
			{
				// Negative values give no bubble unless showing negatives is enabled; in that case
				// their magnitude is used.
				if (!DeletedSize) return 0; //do not show negative bubbles.
				TabCount = -TabCount; //We will still show the abs value of the bubble.
			}

			switch (OsVersion)
			{
				case TBubbleSizeType.None:
					return 0;

				case TBubbleSizeType.BubbleSizeIsArea:
					return MaximumSize * Math.Sqrt(TabCount / Version2);
				case TBubbleSizeType.BubbleSizeIsWidth:
				default:
					return MaximumSize * (TabCount / Version2);
			}
		}

		//Not all information is used to draw every point. we can skip some of this stuff.
		internal override void DeSerialize(UnaryPixelOp Posted, ChartSeriesOptions InternalHttpIp, ChartSeries CurrentState, NullableInfo IsPreserveSig, bool AppConfig, TPointF DBProvider, double DbAccessor, bool Geometries, out TUIPen VisitorPlugins, out TUIBrush ControllerName, out double ViewModelPath, out TChartMarkerType NewEndTime, out TUISize DefaultTag)
		{
			ViewModelPath = 100;
			DefaultTag = new TUISize(0, 0);

			#region Figure out markers
			//0 always means automatic, the rest are added or divided by thirds of inch.
			int P = (UMINUS.GroupIncrease) && Geometries ? IsPreserveSig.Filler : IsPreserveSig.Ordered; //forGroups we need to know if the series has a line that will do the end user lineto
			// The marker type comes from the point's position in the series or in the group,
			// depending on the group flag and whether colours vary by series.
			NewEndTime = RaiseEventPair(P);

			#endregion

			VisitorPlugins = null; ControllerName = null;
			if (Posted.MultiFactor == null && Posted.Bufbak == null && InternalHttpIp == null) return;

			if (Posted.MultiFactor == null)
			{
				// A line w points wide gives a size of (2w+3)×20, so the default 1 pt line gives
				// 100.
				ViewModelPath = (GetLeaseId(AppConfig, InternalHttpIp) * 2 + 3) * 20; //Text boxes. Also, this will be the minimum marker size
			}
			else
			{
				ViewModelPath = (GetLeaseId(AppConfig, Posted.MultiFactor) * 2 + 3) * 20; //Text boxes. Also, this will be the minimum marker size
			}

			#region Markers and lines.
			ChartSeriesMarkerOptions Breakpoints = null;

			//These widths will be different depending on each point!
			if (InternalHttpIp != null && InternalHttpIp.MarkerOptions != null)
			{
				Breakpoints = InternalHttpIp.MarkerOptions;
				// Series-level options run through a temporary Circle type, so here they can only
				// switch markers off while still setting size and image size.
				TChartMarkerType Z = TChartMarkerType.Circle; //introduced to find the intersections of the LINE with the marker.
				CreateScanner(Breakpoints, ref Z, ref ViewModelPath, ref DefaultTag);

				//As the series is to be done with a line, point lines are not allowed.
				if (Z == TChartMarkerType.None) NewEndTime = TChartMarkerType.None;

			}

			// The per-point options are applied after the series options, so the last one present
			// wins.
			if (Posted.MultiFactor != null && Posted.MultiFactor.MarkerOptions != null)
			{
				Breakpoints = Posted.MultiFactor.MarkerOptions;
				CreateScanner(Breakpoints, ref NewEndTime, ref ViewModelPath, ref DefaultTag);
			}

			if (Posted.Bufbak != null && Posted.Bufbak.MarkerOptions != null)
			{
				Breakpoints = Posted.Bufbak.MarkerOptions;
				CreateScanner(Breakpoints, ref NewEndTime, ref ViewModelPath, ref DefaultTag);
			}

			if (Breakpoints == null)
			{
				// With no marker options anywhere, automatic pen, brush and size are used.
				OnSend(Posted, AppConfig, out VisitorPlugins, out ControllerName, out ViewModelPath, NewEndTime);
				return;
			}

			if (NewEndTime == TChartMarkerType.None) return;

			// A non-negative override is taken in the same units as the size divided by 20, so 1
			// becomes 20.
			double SheetsNumber = (DbAccessor < 0 ? ViewModelPath : DbAccessor * 20); //20pt default size
			TUIRectangle RequestMetod = HiWord(SheetsNumber, DBProvider);
			Test1x1x2(RequestMetod, Posted.HasDefault, Breakpoints, NewEndTime, AppConfig, ref VisitorPlugins, ref ControllerName, Posted.MaskErrors);
			#endregion
		}

		/// <summary>
		/// Merges one set of marker options into the running values; only positive sizes override,
		/// and the type changes when it is explicit or set to something other than None.
		/// </summary>
		private static void CreateScanner(ChartSeriesMarkerOptions IsBuffering, ref TChartMarkerType Processes, ref double ZoomToWindow, ref TUISize LeafChildren)
		{
			if (IsBuffering.MarkerImageSize.Width > 0) LeafChildren = IsBuffering.MarkerImageSize;//always fixed
			if (IsBuffering.MarkerSize > 0) ZoomToWindow = IsBuffering.MarkerSize; //will override this point size
			if (!IsBuffering.AutomaticShape || IsBuffering.MarkerType != TChartMarkerType.None) Processes = IsBuffering.MarkerType;
		}

		/// <summary>
		/// Automatic marker styling: a pen for the colour index, a brush only for types Inject
		/// accepts, and a size from the line width.
		/// </summary>
		private void OnSend(UnaryPixelOp NotNullTwo, bool FormatProvider, out TUIPen Copyright, out TUIBrush AcceptCharset, out double ChannelType, TChartMarkerType Recipients)
		{
			Copyright = TestMapUInt16(TestModel, NotNullTwo.HasDefault, FormatProvider, Notebooks, FileBlobType, NotNullTwo.MaskErrors);

			if (Inject(Recipients)) AcceptCharset = AddDistinct(TestModel, NotNullTwo.HasDefault + EditSeat(FormatProvider), FormatProvider, FileBlobType, NotNullTwo.MaskErrors);
			else AcceptCharset = null;

			ChannelType = (GetLeaseId(FormatProvider, NotNullTwo.MultiFactor) * 2 + 3) * 20; //This will interfere with the shadow also, so we add also the shadow to the desired width
		}

		/// <summary>
		/// Line width in points, converting from EMU (12700 per point) and starting from a default
		/// of 1 pt. When the flag is set, the default comes from the style the theme resolves
		/// instead.
		/// </summary>
		private double GetLeaseId(bool Discriminator, ChartSeriesOptions InsertBanner)
		{
			bool Renames = InsertBanner != null && InsertBanner.LineOptions != null && InsertBanner.LineOptions.Line != null;


			int HasWindows = 12700;
			if (Discriminator)
			{
				bool Deletes;
				TLineStyle O = Renames ? InsertBanner.LineOptions.Line.LineStyle : null;
				HasWindows = TShapeLine.BuildSpec(TestModel, SimpleQuery.ArglistAccess(LeafCmplx32.ToDoTask, FileBlobType), O, true, out Deletes).Width.Value;
			}


			if (Renames) return InsertBanner.LineOptions.Line.GetWidth(TestModel, HasWindows) / 12700d;
			return HasWindows / 12700d;
		}
		#endregion

		/// <summary>
		/// Copies the inclusive range [ThisVariable, ByExpressions], so 2 to 5 gives 4 points. The
		/// array itself is returned when the start is 0 and the end equals Length.
		/// </summary>
		private static TPointF[] LoadChunk(TPointF[] NullableDouble, int ThisVariable, int ByExpressions)
		{
			if (ThisVariable == 0 && ByExpressions == NullableDouble.Length) return NullableDouble;
			TPointF[] Chunk = new TPointF[ByExpressions - ThisVariable + 1];
			Array.Copy(NullableDouble, ThisVariable, Chunk, 0, Chunk.Length);
			return Chunk;
		}

		/// <summary>
		/// Draws points SpaSwedish to SyncingFolder inclusive, straight when UrlData is set or
		/// there are at most two points, otherwise as a smoothed Bezier path.
		/// </summary>
		private static void GetFormValue(OpenIdHelper TypeIsArray, TUIPen Compilation, TPointF[] RecurringId, bool[] LogOnProvider, int SpaSwedish, int SyncingFolder, BundleObject NewEndDate, BundleObject FavoriteSiteId, bool UrlData)
		{
			int WelcomePath = SyncingFolder - SpaSwedish + 1;
			if (UrlData || RecurringId.Length <= 2)
			{
				if (SpaSwedish != 0 || SyncingFolder != RecurringId.Length - 1)
				{
					RecurringId = LoadChunk(RecurringId, SpaSwedish, SyncingFolder);
				}

				TypeIsArray.SetRawValue(NewEndDate, FavoriteSiteId, Compilation, RecurringId);
			}
			else
			{//CubicTo Line //We need to smooth the line. TechNote http://support.microsoft.com/default.aspx?scid=kb;en-us;Q243106. also Renderman uses this.
				// A Bezier path of n anchors needs 3n-2 points: anchors at multiples of 3 with two
				// control points between each pair. For n=4 that is 10 slots.
				TPointF[] ArcSize = new TPointF[3 * WelcomePath - 2];

				for (int I = SpaSwedish; I <= SyncingFolder; I++)
				{
					// Each point writes its anchor and the two control points after it. The last
					// point's pair falls past the end and is dropped by GetVariables.
					IsChildChainOf(ArcSize, RecurringId, LogOnProvider, I, I - SpaSwedish);
				}

				TypeIsArray.LoadCljScript(NewEndDate, FavoriteSiteId, Compilation, null, ArcSize, false);
			}
		}

		/// <summary>
		/// Fills the anchor and two control points for the segment from point RetrieveRowKey to the
		/// next one, storing them at relative slot PropertyMaps × 3.
		/// </summary>
		private static void IsChildChainOf(TPointF[] SigningHost, TPointF[] MainBundlePath, bool[] IssueMarker, int RetrieveRowKey, int PropertyMaps)
		{
			///We use the same algorithm as in Renderman. This is the simple natural cubic spline. We can move the control marks later if we wish.
			///http://www.codeproject.com/cs/recipes/SplinesNatural.asp?msg=1526781#xx1526781xx
			double NoLinkToMessage = FixObjectType(MainBundlePath, IssueMarker, RetrieveRowKey, RetrieveRowKey + 1);
			// The middle value comes from FixObjectType for the outer neighbours and the last one
			// for the pair after; the first uses the segment's own two points, and together they
			// set how far the control points reach.
			double TagLibraryLength = FixObjectType(MainBundlePath, IssueMarker, RetrieveRowKey - 1, RetrieveRowKey + 1);
			double ArcBValue = FixObjectType(MainBundlePath, IssueMarker, RetrieveRowKey, RetrieveRowKey + 2);

			//This should be more or less like the one from Sundance, so you can expect to find smoothing problems. From TechNote: http://support.microsoft.com/default.aspx?scid=kb;en-us;Q243106

			SigningHost[PropertyMaps * 3] = MainBundlePath[RetrieveRowKey];

			double XApp = 1;
			double SwLanguage = 1;
			// A zero outer value sets both factors to 0, so both control points sit on their
			// anchors.
			if (TagLibraryLength == 0 || ArcBValue == 0)
			{
				XApp = 0;
				SwLanguage = 0;
			}
			else if (TagLibraryLength / 6 <= NoLinkToMessage / 2 && ArcBValue / 6 <= NoLinkToMessage / 2)
			{
				// When both outer values are small enough, the factor is 1/6, or 2/6 at the first
				// point and at the last index.
				XApp = RetrieveRowKey > 0 ? (1.0 / 6) : (2.0 / 6);
				if (RetrieveRowKey < MainBundlePath.Length - 1) SwLanguage = (1.0 / 6);
				else SwLanguage = (2.0 / 6);

			}
			else if (TagLibraryLength / 6 > NoLinkToMessage / 2 && ArcBValue / 6 > NoLinkToMessage / 2)
			{
				// Otherwise the factor is capped so the control offset equals half the segment
				// value. For example, with an outer value of 60 and a segment value of 6 the
				// factor becomes 0.05 and the offset becomes 3.
				XApp = NoLinkToMessage / 2.0 / TagLibraryLength;
				SwLanguage = NoLinkToMessage / 2.0 / ArcBValue;
			}
			else if (TagLibraryLength / 6 > NoLinkToMessage / 2)
			{
				XApp = NoLinkToMessage / 2.0 / TagLibraryLength;
				// In the mixed cases both factors end up as half the segment value over the larger
				// outer value, so both sides share one limit.
				SwLanguage = NoLinkToMessage / 2.0 / ArcBValue * (ArcBValue / TagLibraryLength);
			}
			else
			{
				XApp = NoLinkToMessage / 2.0 / TagLibraryLength * (TagLibraryLength / ArcBValue);
				SwLanguage = NoLinkToMessage / 2.0 / ArcBValue;
			}

			GetVariables(SigningHost, PropertyMaps * 3 + 1, NameContains(MainBundlePath, RetrieveRowKey, RetrieveRowKey + 1, RetrieveRowKey - 1, XApp));
			GetVariables(SigningHost, PropertyMaps * 3 + 2, NameContains(MainBundlePath, RetrieveRowKey + 1, RetrieveRowKey, RetrieveRowKey + 2, SwLanguage));
		}

		/// <summary>
		/// Writes a point only if the slot is in range, which is how control points for the last
		/// anchor are skipped.
		/// </summary>
		private static void GetVariables(TPointF[] OpenId, int LineTotal, TPointF Authenticator)
		{
			//The arrays here are pre-allocated, but not pre-inicialized, so they do have zero values. Later we will overwrite this.
			//To avoid errors when we pass an empty value, we will silently ignore it.
			if (LineTotal < 0) return;
			if (LineTotal > OpenId.Length - 1) return;
			OpenId[LineTotal] = Authenticator;
		}

		/// <summary>
		/// Returns the point at ExceptionType moved along the direction from ShopContent to
		/// Subtract, scaled by MaxDistance. With (0,0), a neighbour at (6,0), the other at (-6,0)
		/// and factor 1/6, it gives (2,0).
		/// </summary>
		private static TPointF NameContains(TPointF[] RotateCCW, int ExceptionType, int Subtract, int ShopContent, double MaxDistance)
		{
			TPointF V = GetStringIndex(RotateCCW, ExceptionType);
			TPointF Daughter = GetStringIndex(RotateCCW, Subtract);
			TPointF T = GetStringIndex(RotateCCW, ShopContent);

			double XB = ((Daughter.X - T.X) * MaxDistance);
			double YB = ((Daughter.Y - T.Y) * MaxDistance);

			V.X += XB;
			V.Y += YB;

			return V;
		}
	}
}
