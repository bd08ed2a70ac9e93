/*
 * Draws a chart's axes and then plots its series. For each axis it finds where the crossing axis
 * meets it, then draws the axis line, the major and minor ticks and the labels, and records how
 * far the labels reach. TestMapGuid runs BarDock in both directions, and BarDock calls OnToggle
 * for each axis. OnToggle uses OuterJoin for the line and label anchor, and Test2x2 for the label
 * loop, which takes its step from ZeroInZeroOut. InsertNonce hands each chart-option group to
 * GetUserName, then makes two per-axis passes and draws areas last.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class PdbLine : OEM_ID
	{
	
		#region Old Labels

		// If this axis is horizontal, the methods gets the space left in x. if its vertical, gets the space in Y.
		private static void ZeroInZeroOut(TUIRectangle ShowPrevious, ActionJackson OnMono, double LastKey, bool DateOfBirth, double PurgingStorage,
			out double Symmetry, out int TrueBool, out double SymbolWriter, out double OptionIndex)
		{
			// Sed is the span of the plot rectangle along this axis. Combobox selects the
			// horizontal case: width, Right and Left. Otherwise height, Top and Bottom are used.
			double Sed = OnMono.Combobox ? ShowPrevious.Width : ShowPrevious.Height;

			// Symmetry is the far end, negated for vertical axes so callers can test "X * sign <=
			// Symmetry" in both orientations. With Top = 50, a vertical position passes while -X
			// <= -50, that is X >= 50.
			Symmetry = OnMono.Combobox ? ShowPrevious.Right : -ShowPrevious.Top;

			// TrueBool is the direction of travel. It is +1 left to right, and -1 bottom to top
			// because screen Y grows downwards.
			TrueBool = OnMono.Combobox ? 1 : -1;
			OptionIndex = OnMono.Combobox ? ShowPrevious.Left : ShowPrevious.Bottom;

			// When the two range ends are equal there is one value. With width 100 the step is 50,
			// the start moves to Left + 50, and the step becomes 200.
			if (OnMono.IsObsolete == OnMono.IsEditable)
			{
				//Only one value in axis.
				SymbolWriter = TrueBool * Sed / 2;
				OptionIndex = OptionIndex + SymbolWriter;
				SymbolWriter *= 4; //Will span the whole width/height. If not it looks bad.
				return;
			}

			// An inverted range or a zero increment yields a step of 0, which Test2x2 treats as
			// "draw no labels".
			if (OnMono.IsObsolete < OnMono.IsEditable || LastKey == 0)
			{
				SymbolWriter = 0;
				return;
			}

			double Decl = OnMono.IsObsolete - OnMono.IsEditable; //The length of the axis.

			// On a log axis the step is one range unit and LastKey is ignored, so each label is
			// one power apart. Test2x2 passes false here, so its loop never takes this branch.
			if (DateOfBirth && OnMono.ReDisplay) //logarithmic axis.
			{
				SymbolWriter = TrueBool * (Sed - 2 * PurgingStorage) / Decl;
				return;
			}

			// The usable span loses PurgingStorage at each end. With width 200, padding 10, range
			// 0..10 and increment 2: 2 * 180 / 10 = 36 per step.
			SymbolWriter = TrueBool * LastKey * (Sed - 2 * PurgingStorage) / Decl;

			//Must make sure the zero point is at least 1 pixel inside the axis.
			double Eight = Sed * TrueBool;
			// Multiplying by TrueBool compares magnitudes. A step smaller than Sed / JobgroupField
			// is raised to that size, which with the cap in Test2x2 keeps the label count bounded.
			if (SymbolWriter * TrueBool < Eight / JobgroupField * TrueBool)
			{
				SymbolWriter = Eight / JobgroupField;
			}
		}
		#endregion

		#region Old BackLayers

		/// <summary>
		/// Draws the axis line as a full-length segment at coordinate BeginRegexType. AllModes is
		/// the crossing axis: a horizontal one gives a vertical line from Top to Bottom, and
		/// otherwise the line is horizontal from Left to Right.
		/// </summary>
		private static void CreateDatabase(PatternHelper MailSourceType, TUIPen Modifiers, TUIRectangle DataSize, double BeginRegexType, ActionJackson AllModes, ActionJackson HasFiles)
		{
			if (AllModes.Combobox)
				MailSourceType.ParseInternal(AllModes, HasFiles, Modifiers, BeginRegexType, DataSize.Top, BeginRegexType, DataSize.Bottom);
			else
				MailSourceType.ParseInternal(AllModes, HasFiles, Modifiers, DataSize.Left, BeginRegexType, DataSize.Right, BeginRegexType);

		}
		#endregion

		#region Old MajorLabels

		/// <summary>
		/// Returns a brush only when at least one of the four axes has an opaque label background,
		/// and null otherwise. Callers must accept null.
		/// </summary>
		private TUIBrush WithConversion(TUIRectangle Ethnicity, TChartPlotArea NumberToReturn, ActionJackson LOGOUT, ActionJackson CanGet, ActionJackson IsFiltering, ActionJackson RichStatus)
		{
			if (LOGOUT.Original == null || LOGOUT.Original.BackgroundMode != TBackgroundMode.Opaque)
				if (CanGet.Original == null || CanGet.Original.BackgroundMode != TBackgroundMode.Opaque)
					if (IsFiltering.Original == null || IsFiltering.Original.BackgroundMode != TBackgroundMode.Opaque)
						if (RichStatus.Original == null || RichStatus.Original.BackgroundMode != TBackgroundMode.Opaque)
							return null;

			// The brush is built from the plot area's frame options, so opaque label backgrounds
			// are painted in the plot area's fill.
			return ValidIfTrue(LockObject, IsVirtual, Ethnicity, NumberToReturn.ChartFrameOptions, TUIColor.Empty, ProxyGenerator.ImportCss);
		}

		/// <summary>
		/// The using block disposes the shared label brush once both directions are drawn. A null
		/// brush from WithConversion is allowed there.
		/// </summary>
		private void TestMapGuid(PatternHelper IsConnected, TUIRectangle NewMember, TUIRectangle HttpResponse, MainPage Repeatcount, ActionJackson[] FieldHandle, ActionJackson[] RootClass, TChartPlotArea KindName, bool CairoColor, bool RequestEmail)
		{
			using (TUIBrush Innovation = WithConversion(HttpResponse, KindName, FieldHandle[0], FieldHandle[1], RootClass[0], RootClass[1]))
			{
				// The second call swaps the arrays, so each axis in one array is drawn against its
				// partner in the other. BarDock indexes the second array with the first array's
				// indices, so it must be at least as long.
				BarDock(IsConnected, NewMember, HttpResponse, Repeatcount, RootClass, FieldHandle, Innovation, CairoColor, RequestEmail);
				BarDock(IsConnected, NewMember, HttpResponse, Repeatcount, FieldHandle, RootClass, Innovation, CairoColor, RequestEmail);
			}
		}

		/// <summary>
		/// Returns the screen coordinate of the axis line: a Y for a horizontal axis, an X for a
		/// vertical one. Intent receives the label anchor from CleanName. Values2 records the label
		/// side before CleanName can override it; UrlPath records it after.
		/// </summary>
		private static double OuterJoin(TUIRectangle BaseDeleteTask, ActionJackson TraceOutput, ActionJackson BoolValue, out bool UrlPath, out bool Values2, out double Intent)
		{
			UrlPath = true;
			// When the crossing axis has InsertedText set, the line goes to the far edge (Top or
			// Right) and the side flag becomes false.
			if (BoolValue.InsertedText)
			{
				UrlPath = false;
				double Top = TraceOutput.Combobox ? BaseDeleteTask.Top : BaseDeleteTask.Right;
				Values2 = UrlPath;
				Intent = CleanName(BaseDeleteTask, TraceOutput, Top, ref UrlPath);
				return Top;
			}

			//Note: max can't be equal to min at this point.
			double Raw = BoolValue.IsEditable;
			// On a category axis with values between categories, shifting min by half a category
			// puts zero at the tick mark rather than the cell centre.
			if (BoolValue.BadXri != null && BoolValue.BadXri.ValueAxisBetweenCategories)
				Raw -= 0.5; //this was a "fuzz" factor to allow for value axis held at the tick mark, not the center of the tick spacing of text axis

			//even for string axes, min is < max, but we want always zero to be at 0.0, even if min == max
			double Y = BoolValue.NonScheduled == BoolValue.FpSave ? 0 : (BoolValue.Easting - Raw) / (BoolValue.IsObsolete - BoolValue.IsEditable);

			double Top1 = TraceOutput.Combobox ? BaseDeleteTask.Top : BaseDeleteTask.Left;
			// Y is the fraction along the crossing axis. For a horizontal axis with Bottom 300,
			// Height 200, padding 10 and Y 0.25 this gives 300 - 180 * 0.25 + 10 = 265.
			double Y1 = TraceOutput.Combobox ? BaseDeleteTask.Bottom - (BaseDeleteTask.Height - BoolValue.TaskCount * 2) * Y + BoolValue.TaskCount : BaseDeleteTask.Left + (BaseDeleteTask.Width - BoolValue.TaskCount * 2) * Y - BoolValue.TaskCount;
			// The position is clamped so it never goes above Top (or left of Left) when the
			// crossing value is past the range.
			if (Y1 < Top1)
				Y1 = Top1;

			Values2 = UrlPath;
			Intent = CleanName(BaseDeleteTask, TraceOutput, Y1, ref UrlPath);
			return Y1;
		}

		/// <summary>
		/// Moves the label anchor to an edge of the plot rectangle when the axis asks for LowEnd or
		/// HighEnd, and sets the side flag to match. None and NextToAxis keep both the anchor and
		/// the flag.
		/// </summary>
		private static double CleanName(TUIRectangle IsVector, ActionJackson Projector, double IsObjectId, ref bool ChunksCount)
		{
			if (Projector.Original != null)
				switch (Projector.Original.LabelPosition)
				{
					case TAxisLabelPosition.None:
						break;
					case TAxisLabelPosition.NextToAxis:
						break;
					case TAxisLabelPosition.LowEnd:
						ChunksCount = true;
						return Projector.Combobox ? IsVector.Bottom : IsVector.Left;
					case TAxisLabelPosition.HighEnd:
						ChunksCount = false;
						return Projector.Combobox ? IsVector.Top : IsVector.Right;
				}
			return IsObjectId;
		}

		#endregion

		#region Old MinorLabels

		private void BarDock(PatternHelper NextMarker, TUIRectangle SystemFlags, TUIRectangle HasResources, MainPage CommandSuffix, ActionJackson[] IsTrue, ActionJackson[] Committed, TUIBrush BuildingEngine, bool HasCoordinates, bool ToFormat)
		{
			for (int i = 0; i < IsTrue.Length; i++)
				OnToggle(NextMarker, SystemFlags, HasResources, CommandSuffix, IsTrue[i], Committed[i], BuildingEngine, HasCoordinates, ToFormat);
		}

		private void OnToggle(PatternHelper SendCalls, TUIRectangle ProgressColour, TUIRectangle BufferSize, MainPage RelativePath, ActionJackson LinesRenderer, ActionJackson HasMarshalInfo, TUIBrush SomeSource, bool Somethings, bool CommandResult)
		{
			// Axes without StopOnEof are skipped entirely: no line, no ticks, no labels.
			if (!LinesRenderer.StopOnEof) return;

			double Top; bool UrlPath; bool Values2;
			// The returned value is the line position and Top receives the label anchor; the names
			// are swapped relative to OuterJoin's parameters.
			double Intent = OuterJoin(BufferSize, LinesRenderer, HasMarshalInfo, out UrlPath, out Values2, out Top);

			// A degenerate range can make the position NaN or infinite, and nothing is drawn then.
			if (Double.IsNaN(Intent) || Double.IsInfinity(Intent))
				return;


			TUIFont Ease = RelativePath.WithCookie(LinesRenderer.CurrentAwaiter.Font, CheckRed);
			TUITextDecoration Cookies = ExcelFont.ConvertTextDecoration(LinesRenderer.CurrentAwaiter.Font);
			// The measured text size sets tick lengths through its height and the label box
			// offsets through its height and width.
			TUISize Surface = SendCalls.TestIncLong(StubConnection.Incoming, Ease, null);

			// The line and ticks are drawn only when the axis isn't flagged Program and the caller
			// asked for them. Labels are governed separately by Somethings.
			if (!LinesRenderer.Program && CommandResult)
			{
				PingFlood(SendCalls, BufferSize, LinesRenderer, HasMarshalInfo, Intent);
				AsSucceeded(SendCalls, BufferSize, LinesRenderer, HasMarshalInfo, Intent, Surface.Height, Values2, LinesRenderer.TaskCount, IsVirtual.OptionsDates1904);
			}

			double WhoAmI = LinesRenderer.EqualsArray;
			// NewBsonString on a non-date axis forces a step of one unit. Otherwise a major
			// increment of 0 means no labels.
			if (LinesRenderer.NewBsonString && !LinesRenderer.IsAccessor) WhoAmI = 1;
			if (WhoAmI == 0) return;

			if (Somethings)
				Test2x2(SendCalls, ProgressColour, BufferSize, RelativePath, LinesRenderer, HasMarshalInfo, SomeSource, WhoAmI, Top, UrlPath, Ease, Cookies, Surface);
		}

		private void Test2x2(PatternHelper HasConstant, TUIRectangle NoSpellCheck, TUIRectangle WebMethod, MainPage Valufffff, ActionJackson Palette, ActionJackson LastCallToGo, TUIBrush DateTimeUtc, double ResponseType, double IncludeOutput, bool TimeToLive, TUIFont CountyName, TUITextDecoration BundleInit, TUISize QueueLimit)
		{
			double Right2;
			int Sign;
			double FirstX, LastX;

			// Padding equals the axis TaskCount, and false here keeps ZeroInZeroOut off its log
			// branch.
			ZeroInZeroOut(WebMethod, Palette, ResponseType, false, Palette.TaskCount, out Right2, out Sign, out FirstX, out LastX);
			// A step of zero, NaN or infinity, or one whose sign disagrees with the axis
			// direction, would loop without moving, so the method returns.
			if (Double.IsNaN(FirstX) || Double.IsInfinity(FirstX) || FirstX == 0 || Math.Sign(FirstX) != Math.Sign(Sign))
				return;

			double MinorOne = 0;
			// On a date axis or a between-categories axis with a real range, the first label moves
			// inward by the padding in the travel direction.
			if (Palette.NonScheduled > Palette.FpSave)
			{
				if (Palette.IsAccessor)
					MinorOne = Palette.TaskCount * Sign;
				else if (Palette.BadXri != null && Palette.BadXri.ValueAxisBetweenCategories)
					MinorOne = Palette.TaskCount * Sign;
			}

			double X = LastX + MinorOne;

			// GetIdString and CheckedHandler bracket the label loop as a pair, so an early exit
			// inside the loop must still reach CheckedHandler.
			HasConstant.GetIdString();

			int j = 0;
			// Positions advance until they pass the far end, with MethodSymbols as slack so a
			// label sitting on the end is still drawn.
			while (X * Sign <= Right2 + MethodSymbols)
			{
				// Each next position is computed from the start and the index j + 1, so rounding
				// doesn't accumulate. The difference GetI - X becomes the label's slot width.
				var GetI = GetConversion(ref WebMethod, Palette, ResponseType, Palette.TaskCount, IsVirtual.OptionsDates1904, Sign, FirstX, LastX + MinorOne, j + 1, Palette.FlushLocker, false);
				TestInit(HasConstant, Valufffff, NoSpellCheck, WebMethod, Palette, LastCallToGo, DateTimeUtc, IncludeOutput, TimeToLive, CountyName, BundleInit, QueueLimit, X, j, ResponseType, GetI - X);
				j++;
				X = GetI;
				// A hard cap on iterations as well as the position test, so a tiny step can't
				// produce an unbounded number of labels.
				if (j > JobgroupField) break;
			}
			HasConstant.CheckedHandler();
		}

		private void TestInit(PatternHelper SourceCodeLine, MainPage LockToken, TUIRectangle IntendedFiles, TUIRectangle ProductName, ActionJackson KeysAsRegexs,
			ActionJackson ClassSize, TUIBrush GitCommitId, double RemoveDevices, bool ContinueLabel,
			TUIFont ClientApp, TUITextDecoration OriginalEvent, TUISize ConfigLock, double IsLaunchingNew, int Polygons, double MsGraphToken, double Question)
		{

			// No label options, or LabelPosition None, means no label is drawn.
			if (KeysAsRegexs.Original == null || KeysAsRegexs.Original.LabelPosition == TAxisLabelPosition.None) return;
			if (KeysAsRegexs.Applied != null && KeysAsRegexs.Applied.DoNotDrawLabelsIfNotDrawingAxis)
				if (KeysAsRegexs.Applied.MainAxis == null || KeysAsRegexs.Applied.MainAxis.Line == null || !KeysAsRegexs.Applied.MainAxis.Line.HasLine)
					return;

			// d is true when the label side and the crossing axis's Implicit flag disagree. It
			// decides which way rotated text leans and where the free space lies.
			bool d = (ContinueLabel ^ ClassSize.Implicit);

			int MajorFrequency = 1;
			if (KeysAsRegexs.BadXri != null) MajorFrequency = KeysAsRegexs.BadXri.LabelFrequency;

			// Only every MajorFrequency-th label is drawn. With frequency 3, indices 0, 3, 6 are
			// kept; a frequency of 0 or less keeps all.
			if (MajorFrequency > 0 && Polygons % MajorFrequency != 0)
				return;

			TUIColor Positive;
			string XText;
			GetOuterLeft(KeysAsRegexs, Polygons, MsGraphToken, out Positive, out XText);

			THFlxAlignment Left = THFlxAlignment.center;
			TVFlxAlignment Bottom = ContinueLabel ? TVFlxAlignment.top : TVFlxAlignment.bottom;

			if (!KeysAsRegexs.Combobox)
			{
				Left = ContinueLabel ? THFlxAlignment.right : THFlxAlignment.left;
				Bottom = TVFlxAlignment.center;
			}

			int AngleInt = GeoNearAs(KeysAsRegexs);

			bool SingleValue;
			// Question is the signed slot width. Equal is the offset back from the tick that
			// centres a box of that width on the tick.
			double EqualValue = Math.Abs(Question);
			double Equal = EqualValue / 2;

			double Equa22 = RepositoryStub.Stopping(AngleInt, out SingleValue, false);

			//rotate.

			if (KeysAsRegexs.Combobox)
			{
				// Angles of exactly 90 or -90 keep the centred alignment. Other tilts move the
				// anchor to one end of the box so the text leans away from the tick.
				if (Equa22 != 90 && Equa22 != -90)
				{
					bool AtonRect = ((Equa22 > 0 && d) || (Equa22 < 0 && !d));
					bool ReturnReal = ((Equa22 > 0 && !d) || (Equa22 < 0 && d));

					if ((AtonRect && !KeysAsRegexs.Implicit) || (ReturnReal && KeysAsRegexs.Implicit))
					{
						Left = THFlxAlignment.right;
						// Right-aligned text needs the box to end at the tick, so the whole width
						// is subtracted; left alignment starts the box at the tick.
						Equal = EqualValue;
					}
					else if ((AtonRect && KeysAsRegexs.Implicit) || (ReturnReal && !KeysAsRegexs.Implicit))
					{
						Left = THFlxAlignment.left;
						Equal = 0;
					}
				}
				else if (!ContinueLabel)
				{
					Bottom = TVFlxAlignment.bottom;
				}
			}
			else
			{
				// The vertical-axis case mirrors the horizontal one, choosing top or bottom
				// alignment instead of right or left.
				if (Equa22 != 90 && Equa22 != -90)
				{
					bool AtonRect = ((Equa22 > 0 && d) || (Equa22 < 0 && !d));
					bool ReturnReal = ((Equa22 > 0 && !d) || (Equa22 < 0 && d));

					if ((AtonRect && !KeysAsRegexs.Implicit) || (ReturnReal && KeysAsRegexs.Implicit))
					{
						Bottom = TVFlxAlignment.top;
						Equal = 0;
					}
					else if ((AtonRect && KeysAsRegexs.Implicit) || (ReturnReal && !KeysAsRegexs.Implicit))
					{
						Bottom = TVFlxAlignment.bottom;
						Equal = EqualValue;
					}
				}
				else if (!ContinueLabel)
				{
					Left = THFlxAlignment.right;
				}
			}

			// Sine and cosine of the rotation in radians, as the text layout and GetEndOffset
			// expect.
			double Ibrtu = Math.Sin(Equa22 * Math.PI / 180);
			double Cosu = Math.Cos(Equa22 * Math.PI / 180);
			var Enc = FlashTarget.UTF8NoBom;
			ConfigLog Fe = ConfigLog.FirstEvent;

			bool O;
			RepositoryStub.SetKeyColumns(Left, ref Enc, out O);
			RepositoryStub.Bootstrap(Bottom, Equa22, ref Fe);


			TUIRectangle fhj;
			if (KeysAsRegexs.Combobox)
			{
				double Left2 = RemoveDevices;
				SourceCodeLine.GetPixelSize(ClassSize, ref Left2, 0);
				double Width23 = ConfigLock.Height - LockObject.ReadTextUntil(ClientApp) - LockObject.CreateObject(ClientApp);

				double Left1 = RemoveDevices + Width23;
				// The box height reaches from the label line to the far edge of the outer
				// rectangle on the side given by d.
				double Width1 = d ? IntendedFiles.Bottom - (Left2 + Width23) : Left2 - Width23 - IntendedFiles.Top;
				// The box spans MajorFrequency slots because skipped labels leave room. With X =
				// 100, slot 20 and frequency 2 centred, the box starts at 80 and is 40 wide.
				fhj = new TUIRectangle(IsLaunchingNew - MajorFrequency * Equal, Left1, MajorFrequency * EqualValue, Width1);
			}
			else
			{
				double Left2 = RemoveDevices;
				SourceCodeLine.SetModuleProps(ClassSize, ref Left2, 0);
				// Along a vertical axis the width is whatever lies between the label line, pushed
				// out by one text width, and the outer rectangle's edge on side d.
				double Width1 = d ? Left2 - ConfigLock.Width - IntendedFiles.Left : IntendedFiles.Right - Left2 - ConfigLock.Width;
				fhj = new TUIRectangle(RemoveDevices + ConfigLock.Width, IsLaunchingNew - MajorFrequency * Equal, Width1, MajorFrequency * EqualValue);
			}

			var Bz = new StubConnection(new TRichString(XText), TFlxReadingOrder.Context);
			double[] Targets; double[] Solicited;
			TUISize Surface; GuidController AttributeMust; AbstractMargin InnerCmd;

			TwilioCallList.Test3Keys(SourceCodeLine.Eventbox, LockToken, CheckRed, fhj, 0.0, true, Equa22, SingleValue, Bz,
				ClientApp, null, out Surface, out AttributeMust, out InnerCmd);
			// When the layout produced no lines there is nothing to draw or measure.
			if (AttributeMust.Count <= 0) return;

			TUIRectangle Jk = TwilioCallList.ComputeSHA256(out Targets, out Solicited, Bz, Fe, ref Enc, 0.0, Equa22, fhj, 0, Surface, O, SingleValue, Ibrtu, Cosu, AttributeMust, IsVirtual.Linespacing, Bottom, false);

			// Labels below a horizontal axis or left of a vertical one are moved by the box size
			// plus spacing scaled from the measured text size.
			if (KeysAsRegexs.Combobox && !ContinueLabel)
				TwilioCallList.TestNestedOr(ref Jk, Targets, Solicited, 0, -fhj.Height - 1.6 * ConfigLock.Height);

			if (!KeysAsRegexs.Combobox && ContinueLabel)
				TwilioCallList.TestNestedOr(ref Jk, Targets, Solicited, -fhj.Width - 2 * ConfigLock.Width, 0);

			if (ClassSize.Implicit || KeysAsRegexs.Implicit)
				SourceCodeLine.GetEndOffset(KeysAsRegexs, ClassSize, ref Jk, ref Targets, ref Solicited, AttributeMust, Ibrtu, Cosu);

			// The opaque background is painted only when the label rectangle overlaps the plot
			// area. Strict comparisons mean a box that only touches an edge is left unpainted.
			if (KeysAsRegexs.Original != null && KeysAsRegexs.Original.BackgroundMode == TBackgroundMode.Opaque
				&& Jk.Right > ProductName.Left && Jk.Left < ProductName.Right && Jk.Top < ProductName.Bottom && Jk.Bottom > ProductName.Top)
			{
				SourceCodeLine.Eventbox.AddToCache(GitCommitId, Jk);
			}

			// Extents are recorded before drawing, so they include every label whose text layout
			// produced lines.
			StringTest(KeysAsRegexs, Jk);

			TwilioCallList.GetLineNumber(IsVirtual, SourceCodeLine.Eventbox, LockToken, CheckRed, JsClustered, Jk,
				IntendedFiles, Jk, Jk, 0, Left, Bottom,
				Equa22, Positive, new StringCrypto(TFlxFontStyles.None), Surface, AttributeMust, ClientApp, OriginalEvent, InnerCmd,
				Targets, Solicited, 1);
		}

		private static int GeoNearAs(ActionJackson WriteState)
		{
			// The stored rotation is used when present. A missing option object or a null Rotation
			// falls back to TestWhereBIsD, which returns 0.
			int? Value = null;
			if (WriteState.Original != null) Value = WriteState.Original.Rotation;
			if (!Value.HasValue) return TestWhereBIsD(WriteState);
			return Value.Value;
		}

		private static int TestWhereBIsD(ActionJackson NumberOfYields)
		{
			return 0;
		}

		private static void StringTest(ActionJackson IsDisplayClass, TUIRectangle ArrayLength)
		{
			// The four nullable fields grow to the union of every label rectangle. The first call
			// sets them, and later calls only extend min Left/Top and max Right/Bottom.
			if (!IsDisplayClass.ConferenceCode.HasValue || IsDisplayClass.ConferenceCode.Value > ArrayLength.Left) IsDisplayClass.ConferenceCode = ArrayLength.Left;
			if (!IsDisplayClass.Pack2.HasValue || IsDisplayClass.Pack2.Value > ArrayLength.Top) IsDisplayClass.Pack2 = ArrayLength.Top;
			if (!IsDisplayClass.CurveR.HasValue || IsDisplayClass.CurveR.Value < ArrayLength.Right) IsDisplayClass.CurveR = ArrayLength.Right;
			if (!IsDisplayClass.RedirectUrl.HasValue || IsDisplayClass.RedirectUrl.Value < ArrayLength.Bottom) IsDisplayClass.RedirectUrl = ArrayLength.Bottom;
		}

		/// <summary>
		/// Gets the format, color and text that will be used when drawing labels.
		/// </summary>
		/// <param name="AdoOptions">Options for the axis.</param>
		/// <param name="DefaultObject">Value to print (as index, not float. I.e. Index * Minor must be printed).</param>
		/// <param name="EventHubName">Minor increment.</param>
		internal override void GetOuterLeft(ActionJackson AdoOptions, int DefaultObject, double EventHubName, out TUIColor MeetingInfo, out string IsRetryable)
		{
			IsRetryable = null;
			// The Dark1 theme colour is the default and is replaced by the axis label colour when
			// options exist. FormatValue can also change it through the ref.
			MeetingInfo = IsVirtual.GetColorTheme(TThemeColor.Dark1).ToColor(IsVirtual);

			// A null axis is replaced by default options, so this method also works for callers
			// that have none.
			if (AdoOptions == null)
				AdoOptions = new ActionJackson(1, 1, 1, 1, false, false, false, false);

			if (AdoOptions.Original != null)
				MeetingInfo = AdoOptions.Original.LabelColor.ToColor(IsVirtual);

			string Ocorusid = HwndHook(AdoOptions.AllOperations, AdoOptions.RemoveFirst, AdoOptions, Changing);
			if (AdoOptions.RenamedField == null)
			{
				// On a log axis the value is StateInEquals raised to min + index * minor;
				// otherwise it is start + index * minor. Index 3 with minor 0.5 and start 0 gives
				// 1.5.
				double Value = AdoOptions.ReDisplay ? Math.Pow(AdoOptions.StateInEquals, AdoOptions.IsEditable + DefaultObject * EventHubName) : AdoOptions.FpSave + DefaultObject * EventHubName;
				if (AdoOptions.IsAccessor)
					Value = DatabaseRunner.SetEndLocation(AdoOptions.FpSave, AdoOptions.FlushLocker, (int)EventHubName * DefaultObject, IsVirtual.OptionsDates1904);

				bool IsDate; bool IsText; int Position; TAdaptativeFormats Formats;
				TRichString Id = TFlxNumberFormat.FormatValue(Value, Ocorusid, ref MeetingInfo, IsVirtual, out IsDate, out IsText, out Position, out Formats, false);

				// With Authentication set, a format reporting Position > 0 is reformatted with the
				// value divided by 100. Position 0 instead gets "%" appended, so 50 prints as
				// "50%".
				if (AdoOptions.Authentication && Position > 0)
					Id = TFlxNumberFormat.FormatValue(Value / 100, Ocorusid, ref MeetingInfo, IsVirtual, false);

				IsRetryable = Id == null ? String.Empty : Id.ToString(System.Globalization.CultureInfo.CurrentCulture);

				if (AdoOptions.Authentication && Position == 0)
					IsRetryable += "%";
			}

			else
			{
				// Text labels index the category list by index * minor. An index at or past its
				// end yields an empty label.
				int GridLine = (int)(DefaultObject * EventHubName);
				if (GridLine >= AdoOptions.RenamedField.Length)
				{
					IsRetryable = String.Empty;
				}
				else
				{
					IsRetryable = SearchPane.AddScope(TFlxNumberFormat.FormatValue(AdoOptions.RenamedField[GridLine], Ocorusid, ref MeetingInfo, IsVirtual, false));
				}
			}

		}

		private void PingFlood(PatternHelper EmployerIds, TUIRectangle DocComment, ActionJackson NotIncluded, ActionJackson Minute, double Repositories)
		{
			// The axis line is drawn only when Applied options exist, and the pen is disposed
			// straight after.
			if (NotIncluded.Applied != null)
				using (TUIPen Caption = RewriteMethod(NotIncluded.Applied))
					CreateDatabase(EmployerIds, Caption, DocComment, Repositories, Minute, NotIncluded);
		}

		/// <summary>
		/// Builds a tick's rectangle from its type. Inside extends by -length, Outside by +length,
		/// Cross both ways, and any other type gives zero length.
		/// </summary>
		private static TUIRectangle SendPackage(TTickType DeviceId, TUIRectangle IsSilhouette, bool DBPassword, double HasBeenFlushed, double RoutePrefixUrl, bool Passives)
		{
			double TestFiles = 0;
			double Sub = 0;

			switch (DeviceId)
			{
				case TTickType.Inside:
					TestFiles = -RoutePrefixUrl;
					break;
				case TTickType.Outside:
					Sub = RoutePrefixUrl;
					break;
				case TTickType.Cross:
					TestFiles = -RoutePrefixUrl;
					Sub = RoutePrefixUrl;
					break;
			}

			//If the axis is otherway round, the axis ticks must be also.
			if (!Passives)
			{
				// Mirroring swaps and negates the two offsets. Inside with length 4, (-4, 0),
				// becomes (0, 4).
				double C = Sub;
				Sub = -TestFiles;
				TestFiles = -C;
			}

			// Horizontal axes get a band across the full width; vertical ones a band across the
			// full height. A horizontal axis at y = 200 with Outside 4 spans 200 to 204.
			if (DBPassword)
				return TUIRectangle.FromLTRB(IsSilhouette.Left, HasBeenFlushed + TestFiles, IsSilhouette.Right, HasBeenFlushed + Sub);
			else
				return TUIRectangle.FromLTRB(HasBeenFlushed - TestFiles, IsSilhouette.Top, HasBeenFlushed - Sub, IsSilhouette.Bottom);
		}

		private void AsSucceeded(PatternHelper NodeValue, TUIRectangle ResetPalette, ActionJackson ProperName, ActionJackson AttemptedValue, double CommandLine, double IsOnProvider, bool Rating, double HasDynamic, bool TaggerFactory)
		{
			if (ProperName.Original == null) return;

			// One list is shared by the major and minor calls, so both passes see the same
			// collected positions.
			List<double> NeP = new List<double>();
			if (ProperName.Original.MajorTickType != TTickType.None || ProperName.Original.MinorTickType != TTickType.None)
			{
				// Major ticks are a third of the text height long and minor ticks a fifth.
				TUIRectangle MajorSire = SendPackage(ProperName.Original.MajorTickType, ResetPalette, ProperName.Combobox, CommandLine, IsOnProvider / 3, Rating);
				TUIRectangle MinorSire = SendPackage(ProperName.Original.MinorTickType, ResetPalette, ProperName.Combobox, CommandLine, IsOnProvider / 5, Rating);
				using (TUIPen Ethereum = RewriteMethod(ProperName.Applied))
				{
					// Ticks reuse the axis pen, which may be null, so arrowheads are cleared to
					// keep them off the tick marks.
					if (Ethereum != null)
					{
						Ethereum.HeadArrow = TLineArrow.None;
						Ethereum.TailArrow = TLineArrow.None;
					}

					if (ProperName.Original.MajorTickType != TTickType.None)
						RenderChildren(NodeValue, Ethereum, MajorSire, ProperName, AttemptedValue, ProperName.EqualsArray, HasDynamic, NeP, TaggerFactory, ProperName.FlushLocker, true, false);

					if (ProperName.Original.MinorTickType != TTickType.None)
						RenderChildren(NodeValue, Ethereum, MinorSire, ProperName, AttemptedValue, ProperName.AllLayouts, HasDynamic, NeP, TaggerFactory, ProperName.Floatprec, true, true);
				}
			}
		}
		#endregion

		#region Plotting the chart
		private void InsertNonce(PatternHelper FamilyName, MainPage ShowMinButton, ExcelChart ClientUsername, TChartOptions[] BeginCount, TUIRectangle EventType,
			ChartSeries[] OpenWindows, int[] RawValue, ActionJackson[] LastReading, ActionJackson[] RequestCountry, int[] OrderedNodes, BaseEntity RotateCW, TUIRectangle ReflectionEx, TChartPlotArea Employer, ref bool SearchFor, TUIRectangle[][] ElementName)
		{
			//the default value in each axis in order to be able to match/zero the chart. Define the 0 anchor for a bar chart, for example.
			MediaFixture[] StagDefinition = new MediaFixture[LastReading.Length];

			for (int i = 0; i < StagDefinition.Length; i++)
				StagDefinition[i] = new MediaFixture();

			InformationDto PlotBarMix = new InformationDto();
			GetUserName(FamilyName, ShowMinButton, ClientUsername, BeginCount, EventType, OpenWindows, RawValue, LastReading, RequestCountry, OrderedNodes, RotateCW, StagDefinition, PlotBarMix, ReflectionEx, Employer, ref SearchFor, ElementName);
			// All axes finish the ToJsonBytes pass before any starts GetCompilation.
			for (int i = 0; i < LastReading.Length; i++)
				ToJsonBytes(FamilyName, StagDefinition[i], RequestCountry[i], LastReading[i]);
			for (int i = 0; i < LastReading.Length; i++)
				GetCompilation(FamilyName, StagDefinition[i], RequestCountry[i], LastReading[i]);

			//Areas over lines.
			for (int i = 0; i < PlotBarMix.SafePaths; i++)
			{
				// Area entries collected in PlotBarMix are drawn after the loops above.
				bool HasCreds = TestFSync(PlotBarMix[i].PreJitGrant.SeriesOptions, PlotBarMix[i].HexFloatUpper.Options[-1], null);
				RunUndo(FamilyName, EventType, BeginCount, PlotBarMix[i].HexFloatUpper, PlotBarMix[i].PreJitGrant.SeriesOptions,
					PlotBarMix[i].StateClient, PlotBarMix[i].EscapePressed, PlotBarMix[i].Subtype, null, HasCreds);
			}
		}

		private void GetUserName(PatternHelper IsInstance, MainPage IndexBounds, ExcelChart IsLinkMetaData, TChartOptions[] Confused, TUIRectangle TheCookie, ChartSeries[] Decimal2, int[] Endtime, ActionJackson[] QueryResult, ActionJackson[] SubProperty2, int[] IsUnknownBang, BaseEntity MoreOptions, MediaFixture[] OtherSub, InformationDto Address, TUIRectangle SampleSize, TChartPlotArea LastExtentSize, ref bool UserId, TUIRectangle[][] ResponseLength)
		{
			// j counts the series drawn so far for each chart-option group, giving each series its
			// position within its group.
			int[] j = new int[IsUnknownBang.Length];
			object[] Items = null;

			// Each group is handled in turn. Positives, Negatives and Skeleton are fresh per
			// group, so stacked sums never mix across groups.
			for (int i = 0; i < IsUnknownBang.Length; i++)
			{
				double[] Positives = null;
				double[] Negatives = null;
				TPointF[] Skeleton = null;
				double Bars = 0;

				for (int l = 0; l < Decimal2.Length; l++)
				{
					// Every series is scanned for each group and only those whose
					// ChartOptionsIndex matches are drawn.
					int GetId = Decimal2[l].ChartOptionsIndex;
					int NewIndex = Confused[GetId].AxisNumber;
					if (GetId == i)
					{
						// A series uses its own axis only when that axis is shown; otherwise it
						// falls back to axis 0 for sizing and position.
						int Index = SubProperty2[NewIndex].StopOnEof ? NewIndex : 0;
						switch (Confused[GetId].ChartType)
						{
							case TChartType.Area:
								// An axis whose increment is not positive skips the series through
								// continue, which also skips the counter increment below.
								if (QueryResult[NewIndex].EqualsArray <= 0) continue;
								// Stacked accumulators are allocated lazily, sized to the point
								// count of the chosen axis, and then shared by every series in the
								// group.
								if (Confused[GetId].IsStacked() && Positives == null) Positives = new double[Endtime[Index]];

								NormalizeCase(IsLinkMetaData, Decimal2[l], IsInstance, TheCookie, (TAreaLineChartOptions)Confused[GetId],
									SubProperty2[Index], QueryResult[NewIndex], true, Endtime[Index], Positives, ref Skeleton, MoreOptions.ReadUInt32(l, GetId), null, l == 0, l == Decimal2.Length - 1, Address, ref Items);
								break;

							case TChartType.Bar:
								if (QueryResult[NewIndex].EqualsArray <= 0) continue;
								if (Confused[GetId].IsStacked())
								{
									if (Positives == null) Positives = new double[Endtime[Index]];
									if (Negatives == null) Negatives = new double[Endtime[Index]];
								}

								UpdateAll(IsLinkMetaData, Decimal2[l], j[GetId], IsUnknownBang[GetId], IsInstance,
									IsInstance.RequestScheme, TheCookie, (TBarChartOptions)Confused[GetId],
									SubProperty2[Index], QueryResult[NewIndex], Endtime[Index],
									Positives, Negatives, MoreOptions.ReadUInt32(l, GetId), ResponseLength[Index], Index);
								break;

							case TChartType.Line:
								if (QueryResult[NewIndex].EqualsArray <= 0) continue;
								if (Confused[GetId].IsStacked() && Positives == null) Positives = new double[Endtime[Index]];
								TPointF[] Displays = null; //this one is the points needed to calculate areas.
								// GetHeading runs at most once per chart, because it sets UserId,
								// which is shared by reference with scatter and bubble.
								if (!UserId) GetHeading(IsInstance, IndexBounds, TheCookie, QueryResult, SubProperty2, SampleSize, LastExtentSize, out UserId);

								NormalizeCase(IsLinkMetaData, Decimal2[l], IsInstance, TheCookie, (TAreaLineChartOptions)Confused[GetId], SubProperty2[Index],
									QueryResult[NewIndex], false, Endtime[Index], Positives, ref Displays, MoreOptions.ReadUInt32(l, GetId), OtherSub[NewIndex], l == 0, l == Decimal2.Length - 1, Address, ref Items);
								break;

							case TChartType.Pie:
								// Pies are drawn between CheckedHandler and GetIdString, then
								// OnErrorMessage is given JumpLine1 of the plot rectangle.
								IsInstance.CheckedHandler();
								HasInterfaces(Decimal2[l], j[GetId], IsUnknownBang[GetId], IsLinkMetaData, IsInstance, IndexBounds, TheCookie, (TPieChartOptions)Confused[GetId], ref Bars, MoreOptions.ReadUInt32(l, GetId));
								IsInstance.GetIdString();
								IsInstance.Eventbox.OnErrorMessage(JumpLine1(TheCookie));
								break;

							case TChartType.Scatter:
							case TChartType.Bubble:
								// Scatter and bubble need positive increments on both axes, since
								// both coordinates are values.
								if (QueryResult[NewIndex].EqualsArray <= 0 || SubProperty2[Index].EqualsArray <= 0) continue;
								if (!UserId) GetHeading(IsInstance, IndexBounds, TheCookie, QueryResult, SubProperty2, SampleSize, LastExtentSize, out UserId);

								DumpSummary(IsLinkMetaData, Decimal2[l], IsInstance, TheCookie, (TScatterChartOptions)Confused[GetId], SubProperty2[Index], QueryResult[NewIndex], MoreOptions.ReadUInt32(l, GetId), Address);
								break;
						}
						// Line and bar series can share a group index, so the counter advances for
						// each series drawn.
						j[GetId]++; //Can't do it after the for loop, since there could be more than 1 series with the same index, i.e. line&bar.
					}
				}
			}
		}
		#endregion
	}
}
