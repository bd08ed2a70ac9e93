/*
 * Lays out and draws the text of one cell on an IFlxGraphics surface. TestOut splits or measures
 * the text into a list of lines (an AppBase of BlockStatement) plus an overall size, and can
 * repeat a marked character so a line fills the available width. AppendResults turns those lines
 * into per-line x and y arrays and a bounding rectangle, for horizontal or rotated text. Compile
 * sets the clip region and draws each line at those positions, through OnDragOver or, for
 * justified or distributed lines, through Disassemble. ScrollToHome reorders a line's characters
 * and rebuilds its font runs before drawing.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
	/// <summary>
	/// Renders a cell using his properties. This is a internal class, never to be used by a normal FlexCel user.
	/// </summary>
	internal static class ToolEventArgs
	{
		/// <summary>
		/// Intersects two rectangles into Viewport and returns true only when the result has
		/// positive width and height, with a 0.001 tolerance. Example: (0,0,10,10) and (5,5,20,20)
		/// give (5,5,10,10) and true. Rectangles that only share an edge, such as (0,0,10,10) and
		/// (10,0,20,10), give Left = Right = 10 and false.
		/// </summary>
		private static bool ModifyBy(TUIRectangle Signum, TUIRectangle Column1, out TUIRectangle Viewport)
		{
			Viewport = TUIRectangle.FromLTRB(Math.Max(Signum.Left, Column1.Left), Math.Max(Signum.Top, Column1.Top), Math.Min(Signum.Right, Column1.Right), Math.Min(Signum.Bottom, Column1.Bottom));

			return 	Viewport.Left < Viewport.Right - 0.001 && Viewport.Top < Viewport.Bottom - 0.001;
		}

		/// <summary>
		/// Resolves an Excel color against the workbook, passing black as the fallback argument of
		/// ToColor; the rich-text drawing paths in OnDragOver pass this in as their color callback.
		/// </summary>
		private static TUIColor IsCLSCompliant(ExcelFile Addresses, TExcelColor Geolocation)
		{
			return Geolocation.ToColor(Addresses, Colors.Black);
		}

		[SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "This is a big string. It needs no translation.")]
		internal static TRichString TestOneBinary(TRichString IsListCreated, bool Clients, TFlxReadingOrder GitRepoRoot, BsonRegex Object1)
		{
			// Text that is switched off, null or shorter than two characters comes back as the
			// same instance.
			if (!Clients || IsListCreated == null || IsListCreated.Length < 2) return IsListCreated;
			string Response = Object1.HttpUrl4(IsListCreated.Value);

			// When the conversion changes nothing, the original rich string is returned so its
			// formatting runs survive; a changed string is rebuilt as plain text with no runs.
			if (String.Equals(IsListCreated.Value, Response, StringComparison.Ordinal)) return IsListCreated;
			return new TRichString(Response);
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		internal static TTextAndUnicodeInfo ScrollToHome(TTextAndUnicodeInfo HandlerStart, bool Surrounding, ExcelFile XamlSource, TUIFont MaxDisplaySize,
			TUITextDecoration Divide, TUIColor JoinKeyword, double OperationId)
		{
			// Same early exits as TestOneBinary: the flag is off, or there is no text, or fewer
			// than two characters are left to reorder.
			if (!Surrounding ||  HandlerStart == null || HandlerStart.Text == null || HandlerStart.Length < 2) return HandlerStart;

			// Maps the reading order to the base value TypeContainer takes: Context gives -1,
			// LeftToRight gives 0, RightToLeft gives 1; any other value stays at -1.
			sbyte ContinuationMessage = -1;
			switch (HandlerStart.DefinedReadingOrder())
			{
				case TFlxReadingOrder.Context:
					ContinuationMessage = -1;
					break;

				case TFlxReadingOrder.LeftToRight:
					ContinuationMessage = 0;
					break;

				case TFlxReadingOrder.RightToLeft:
					ContinuationMessage = 1;
					break;
			}

			TypeContainer RunCount = new TypeContainer(HandlerStart.Text.Value, (sbyte)ContinuationMessage);
			// LegalCount[i] is the source index of the character that goes at output position i,
			// and ContActT holds one value per source character. The single line length passed in
			// makes the whole text one line.
			int[] LegalCount = RunCount.CanAccess(new int[]{HandlerStart.Length});
			sbyte[] ContActT = RunCount.OnStage;

			// An identity map (LegalCount[i] == i at every position) means nothing moves, so the
			// input is returned untouched and no new font runs are built.
			bool InAddress = true;
			for (int ClassTypes = 0; ClassTypes < LegalCount.Length; ClassTypes++)
			{
				if (LegalCount[ClassTypes] != ClassTypes) {InAddress = false; break;}
			}
			if (InAddress) return HandlerStart;

			char[] Writer = new char[LegalCount.Length];
			List<TRTFRun> SignedPath = new List<TRTFRun>();

			int Security9 = -1;

			int SocketType = HandlerStart.Text.RTFRunCount;
			for (int CodeInCode = 0; CodeInCode < Writer.Length; CodeInCode++)
			{
				// Copies the source character into its new position; InputTypes gets a flag that
				// is true when that character's value in ContActT is in the range 3 to 6.
				Writer[CodeInCode] = LinqAggregates.InputTypes(HandlerStart.Text[LegalCount[CodeInCode]], GetTokenSecret(ContActT[LegalCount[CodeInCode]]));

				// Rebuilds the font runs for the reordered string. Security9 holds the last font
				// index emitted, so a new run starts only when the index changes. A character with
				// no run font (-1) gets a workbook font built from the cell font; at position 0
				// that case adds no run, because the string's default font already covers it.
				int Guys2 = HandlerStart.Text.GetFontForChar(LegalCount[CodeInCode]);
				if (Guys2 == -1 && CodeInCode > 0)
				{
					int NSubstitutes9 = WriteElements(XamlSource, MaxDisplaySize, JoinKeyword, Divide, OperationId);
					if (Security9 != NSubstitutes9)
					{
						if (NSubstitutes9 >= 0) SignedPath.Add(new TRTFRun(CodeInCode, NSubstitutes9));
						Security9 = NSubstitutes9;
					}
				}
				// A character inside a run takes that run's font index. A negative index is
				// remembered in Security9 but adds no run.
				if (Guys2 >= 0 && Guys2 < SocketType)
				{
					int Minus10 = HandlerStart.Text.RTFRun(Guys2).FontIndex;
					if (Security9 != Minus10)
					{
						if (Minus10 >= 0) SignedPath.Add(new TRTFRun(CodeInCode, Minus10));
						Security9 = Minus10;
					}
				}
			}

			// The new rich string keeps the context reading order of the input.
			return new TTextAndUnicodeInfo(new TRichString(new string(Writer), SignedPath, XamlSource), HandlerStart.ContextReadingOrder);
		}

		/// <summary>
		/// True for values 3 through 6 inclusive, for example 3 and 6 but not 2 or 7.
		/// </summary>
		private static bool GetTokenSecret(sbyte ChildPopup)
		{return ChildPopup >= 3 && ChildPopup <= 6;}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private static int WriteElements(ExcelFile CreatedOnUtc, TUIFont CursorPosition, TUIColor IsVerbatim,
			TUITextDecoration NLogDir, double IsCompleted)
		{
			// Builds a font from the UI font, color, decoration and scale and registers it in the
			// workbook. The index AddFont returns is used as a run font; ScrollToHome skips
			// negative values.
			TFlxFont OutStream = ExcelFont.CreateFont(CursorPosition, IsVerbatim, NLogDir, IsCompleted);

			return CreatedOnUtc.AddFont(OutStream);
		}

		/// <summary>
		/// Moves the rectangle and every per-line position by (SkipFinally, UniversalTime). Both
		/// arrays must be non-null for them to move, and ObjectsToParse must be at least as long as
		/// JoinIdentifier.
		/// </summary>
		internal static void OnCodeChanging(ref TUIRectangle TheGuid1, double[] JoinIdentifier, double[] ObjectsToParse, double SkipFinally, double UniversalTime)
		{
			TheGuid1.Offset(SkipFinally, UniversalTime);

			if (JoinIdentifier != null && ObjectsToParse != null)
			{
				for (int RedJapen = 0; RedJapen < JoinIdentifier.Length; RedJapen++)
				{
					JoinIdentifier[RedJapen] += SkipFinally;
					ObjectsToParse[RedJapen] += UniversalTime;
				}
			}
		}

		/// <summary>
		/// Returns the width that text lines may use. Unrotated: rectangle width minus the margin
		/// on both sides, so width 100 with margin 2 gives 96. Rotated: the usable height, less the
		/// line height projected by the cosine, divided by the absolute sine. At 90° with height 50
		/// and margin 2 this is 46; at 45° with a line height of 10 it is (46 - 7.07) / 0.707 ≈
		/// 55.05.
		/// </summary>
		private static double ComputeStats(ref TUIRectangle Mapped3, double RequiresAmount, double LabelText, double MoveLayerUp)
		{
			if (LabelText == 0)
			{
				return Mapped3.Right - Mapped3.Left - 2 * RequiresAmount;
			}

			double NLog11 = Math.Sin(LabelText * Math.PI/180.0);
			double StringSize1 = Math.Cos(LabelText * Math.PI/180.0);

			return (Mapped3.Height - 2 * RequiresAmount - MoveLayerUp * StringSize1) / Math.Abs(NLog11);
		}


		internal static void TestOut(IFlxGraphics RotateZoom, ArraySeq VisualColumn, double ReduceFunction, TUIRectangle FromFormat, double RewriteHtml, bool HasBeenFlushed, double AllowDropOrder, bool Mutator, TTextAndUnicodeInfo NewLineType, TUIFont StartCalled, TAdaptativeFormats Decimal1,
			out TUISize OpenRecent, out AppBase DisplayTime, out ProxyBehavior BrokerID)
		{
			// The out values start as a zero size and empty collections, so every path below
			// returns valid objects.
			OpenRecent = new TUISize(0, 0);
			DisplayTime = new AppBase();
			BrokerID = new ProxyBehavior();

			double Char6;
			// Wrapping or the Mutator flag measures the height of the sample TTextAndUnicodeInfo.M
			// first, to get the available width for a rotated cell. ParsePart then fills the
			// lines, the size and BrokerID itself.
			if (HasBeenFlushed || Mutator)
			{
				double Delimiter2;
				double CharId6 = DateTimeParser.AlterUrl(RotateZoom, VisualColumn, ReduceFunction, StartCalled, TTextAndUnicodeInfo.M, out Delimiter2).Height;
				Char6 = ComputeStats(ref FromFormat, RewriteHtml, AllowDropOrder, CharId6);

				DateTimeParser.ParsePart(RotateZoom, VisualColumn, ReduceFunction, NewLineType, StartCalled, Char6, DisplayTime, out OpenRecent, Mutator, BrokerID, Decimal1);
			}
			else
			{
				// Otherwise the whole text becomes one line. Its measured width and height are
				// stored as Updates and SetValue, which the positioning code reads as each line's
				// width and height.
				DisplayTime.Add(new BlockStatement(NewLineType, false, 0, 0, Decimal1));
				double Delimiter4 = 0;
				OpenRecent = DateTimeParser.AlterUrl(RotateZoom, VisualColumn, ReduceFunction, StartCalled, NewLineType, out Delimiter4);
				DisplayTime[0].Updates = OpenRecent.Width;
				DisplayTime[0].SetValue = OpenRecent.Height;

				Char6 = ComputeStats(ref FromFormat, RewriteHtml, AllowDropOrder, OpenRecent.Height);

				// BrokerID gets one value per line: the out value returned with the measurement.
				// Compile later passes it to OnDragOver for the baseline of each line.
				BrokerID.Add(Delimiter4);
			}

			// A non-negative WildcardPos marks a character to repeat. The target width loses two
			// more margins, and the repetition is skipped when Mutator is set.
			if (Decimal1 != null && Decimal1.WildcardPos >= 0)
			{
				Char6 -= 2 * RewriteHtml;
				if (!Mutator) CreateGlobal(RotateZoom, VisualColumn, ReduceFunction, StartCalled, Char6, DisplayTime, ref OpenRecent);
			}
		}


		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private static void CreateGlobal(IFlxGraphics RefNum, ArraySeq ContextColumn, double Coefficient, TUIFont ConnectionType, double IsSetter, AppBase Political, ref TUISize ReadWriteProp)
		{
			BlockStatement HyperLinkLine = null;

			// Repetition is done only on plain text. Any line with null text or with font runs, up
			// to and including the first marked line, cancels it.
			foreach (BlockStatement SubName in Political)
			{
				if (SubName.AllCredentials == null || SubName.AllCredentials.Text.RTFRunCount > 0) return;

				if (SubName.Handled != null && SubName.Handled.WildcardPos >= 0)
				{
					HyperLinkLine = SubName;
					break;
				}
			}
			if (HyperLinkLine == null) return;

			// Only the first line with a marked position is expanded.
			OneTimeCommand(RefNum, ContextColumn, Coefficient, ConnectionType, IsSetter, ref ReadWriteProp, HyperLinkLine);
		}

		[SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Dispose is called on error.")]
		[SuppressMessage("Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal static void OneTimeCommand(IFlxGraphics IsCaptured, ArraySeq BodyOnly, double CurrentLocale, TUIFont CollectionName, double MessageFactory,
			ref TUISize RegexType, BlockStatement AssignToken)
		{
			// Expands the marked character of one line until the line is as wide as MessageFactory
			// allows, then updates the line, its marks and the overall width.
			if (AssignToken == null || AssignToken.Handled == null) return;
			int ThemeName = AssignToken.Handled.WildcardPos;
			if (ThemeName < 0) return;

			string Python2 = AssignToken.AllCredentials.ToString();
			// The repeated unit is one character, or two when FakePolicy2.OnInlineSingle reports
			// that the character at the mark pairs with the next one.
			string XamlTagKey8 = String.Empty + Python2[ThemeName];

			if (FakePolicy2.OnInlineSingle(Python2, ThemeName) && ThemeName + 1 < Python2.Length) XamlTagKey8 += Python2[ThemeName + 1];

			string UnknownType5 = Python2;
			// The unit is removed first, so the text without any copy is the starting candidate
			// and the result can drop the character entirely.
			Python2 = Python2.Remove(ThemeName, XamlTagKey8.Length);

			string Number4 = Python2;
			double Bounds3;
			double Width = AssignToken.Updates;
			int Deferred5 = 0;
			// Each pass measures the candidate. While it is narrower than the target, it becomes
			// the best result and one more copy is inserted at the mark. Example with 5-unit
			// characters and a target of 30: "ab" (10), "ab*" (15) up to "ab***" (25) are kept,
			// and "ab****" (30) stops the loop. The counter limits this to 1001 measurements.
			do
			{
				double DataDescent;
				double Data = DateTimeParser.AlterUrl(IsCaptured, BodyOnly, CurrentLocale, CollectionName, new TTextAndUnicodeInfo(new TRichString(Python2), AssignToken.AllCredentials.ContextReadingOrder), out DataDescent).Width;
				Bounds3 = Data;

				if (Bounds3 < MessageFactory)
				{
					Number4 = Python2;
					Width = Bounds3;
					Python2 = Python2.Insert(ThemeName, XamlTagKey8);
				}

			}
			while(++Deferred5 <= 1000 && Bounds3 < MessageFactory);

			AssignToken.AllCredentials = new TTextAndUnicodeInfo(new TRichString(Number4), AssignToken.AllCredentials.ContextReadingOrder);
			// The marks in Handled are shifted by the change in length. AddConstant is used when
			// the text got shorter and TestTrueTrue when it got longer, so later positions still
			// point at the same characters.
			if (UnknownType5.Length > Number4.Length) AssignToken.Handled.AddConstant(ThemeName, UnknownType5.Length - Number4.Length);
			if (UnknownType5.Length < Number4.Length) AssignToken.Handled.TestTrueTrue(ThemeName, Number4.Length - UnknownType5.Length);
			AssignToken.Updates = Width;

			// The overall size only grows here; it never shrinks.
			if (RegexType.Width < Width) RegexType.Width = Width;
		}


		[SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="We must return the rectangle.")]
		internal static TUIRectangle AppendResults(out double[] Mimetypes, out double[] InToken, TTextAndUnicodeInfo DefaultLocator, GetGateCount ModeKind, 
			ref IndexInfo FillSelection, double Images, double TypeExpression, TUIRectangle HasCoordinates, double FireCount, TUISize ResponseLength, bool DbType, bool LeftExpression, 
			double WrittenEvents, double IsRuntime, AppBase Verify, double NotLike, TVFlxAlignment ResponseTo, bool AllowedMethods)
		{
			// Justified and distributed vertical alignment use a line-spacing factor of 1. All
			// other alignments use NotLike.
			double Move1 = ResponseTo == TVFlxAlignment.distributed || ResponseTo == TVFlxAlignment.justify? 1: NotLike;
			Mimetypes = new double[Verify.Count];
			InToken = new double[Verify.Count];

			// An angle of 0 goes to the horizontal layout. Any other angle uses the rotated
			// layout, which projects widths and heights with the two factors WrittenEvents and
			// IsRuntime.
			if (TypeExpression == 0)
			{
				return ResolveTypeId(Mimetypes, InToken, ModeKind, ref FillSelection, Images, ref HasCoordinates, FireCount, ref ResponseLength, DbType,
					LeftExpression, DefaultLocator.TextStartsRightToLeft, Verify, Move1);
			}
			else
			{
				return AddSecondary(Mimetypes, InToken, ModeKind, FillSelection, TypeExpression, ref HasCoordinates, FireCount, DbType,
					WrittenEvents, IsRuntime, Verify, Move1, AllowedMethods);
			}
		}

		private static TUIRectangle ResolveTypeId(double[] Referer, double[] CommitCalled, GetGateCount AInteger, ref IndexInfo InsertMode, double FixedToken,
			ref TUIRectangle DataTypeId, double VariableType, ref TUISize IsPublic, bool DateTimeUtc, bool MockTaskItems, bool IsUnknownBang, AppBase IncludeMdc, double MoveLayerDown)
		{
			double Forms = 0;
			double LineSpec = 0;

			// Total text height: the last line's height, plus the rest of the size height scaled
			// by the spacing factor. Example: three lines of height 10 with a size height of 30
			// and spacing 1.5 give 10 + 20 × 1.5 = 40.
			double SourcePath = CommitCalled.Length < 1 ? IsPublic.Height : IncludeMdc[CommitCalled.Length - 1].SetValue + (IsPublic.Height - IncludeMdc[CommitCalled.Length - 1].SetValue) * MoveLayerDown;

			for (int MaxLength9 = 0; MaxLength9 < Referer.Length; MaxLength9++)
			{
				// Vertical placement. ImageSep counts from the top plus the margin, Coral centers
				// the total height, and the default counts up from the bottom margin. Each y adds
				// the line's own height to its running offset Forms.
				switch (AInteger)
				{
					case GetGateCount.ImageSep:
						CommitCalled[MaxLength9] = Forms + DataTypeId.Top + VariableType + IncludeMdc[MaxLength9].SetValue;
						break;
					case GetGateCount.Coral:
						CommitCalled[MaxLength9] = Forms + (DataTypeId.Top + DataTypeId.Bottom - SourcePath) / 2 + IncludeMdc[MaxLength9].SetValue;
						break;
					default:
						CommitCalled[MaxLength9] = Forms + DataTypeId.Bottom - VariableType - SourcePath + IncludeMdc[MaxLength9].SetValue;
						break;
				}
				// Forms advances by each line's height times the spacing factor, so line spacing
				// affects only the gaps.
				Forms += IncludeMdc[MaxLength9].SetValue * MoveLayerDown;

				IndexInfo Parts = InsertMode;
				// When DateTimeUtc is set, text starting right to left switches to ZeroPad and
				// MockTaskItems switches to TypeofGenList. The later test wins, and the choice is
				// written back through InsertMode for the caller.
				if (DateTimeUtc)
				{
					if (IsUnknownBang)
					{
						Parts = IndexInfo.ZeroPad;
						InsertMode = Parts;
					}

					if (MockTaskItems)
					{
						Parts = IndexInfo.TypeofGenList;
						InsertMode = Parts;
					}
				}


				switch(Parts)
				{
					// TypeofGenList centers each line on its own width. ZeroPad aligns it to the
					// right edge, less margin and indent. The default is left, plus margin, a
					// fixed 0.72 offset and the indent.
					case IndexInfo.TypeofGenList:
						Referer[MaxLength9] = (DataTypeId.Left + DataTypeId.Right - IncludeMdc[MaxLength9].Updates)/2;
						break;

					case IndexInfo.ZeroPad:
						Referer[MaxLength9] = DataTypeId.Right - VariableType - IncludeMdc[MaxLength9].Updates - FixedToken;
						break;

					default: //left
						Referer[MaxLength9] = DataTypeId.Left + VariableType + 0.72 + FixedToken;
						break;

				}

				// LineSpec tracks the smallest x, which becomes the left edge of the returned
				// rectangle.
				if (MaxLength9 == 0 ||  LineSpec > Referer[MaxLength9]) LineSpec = Referer[MaxLength9];
			}

			// With no lines, the top is the rectangle top plus margin. Otherwise it is the first
			// line's y minus its height, which is the top of the first line.
			return new TUIRectangle(LineSpec, CommitCalled.Length < 1 ? DataTypeId.Top + VariableType : CommitCalled[0] - IncludeMdc[0].SetValue, IsPublic.Width, SourcePath);
		}


		private static TUIRectangle AddSecondary(double[] Favicon, double[] SecretLength, GetGateCount MarginSize, IndexInfo DeleteLayer,
			double CommandTexts, ref TUIRectangle HasWarnings, double Comparison, bool VisualLineMode, double NewScreenshot, double SetupState, AppBase SalePrice,
			double ForeignKeysSql, bool FindBy)
		{
			IndexInfo WindowTemplate = DeleteLayer;

			// When VisualLineMode is set, the horizontal mode follows the angle: 90° and other
			// negative angles give ZeroPad, positive angles below 90° and -90° give Prepare3.
			// FindBy then swaps ZeroPad and Prepare3.
			if (VisualLineMode)
			{
				if (CommandTexts == 90)
				{
					WindowTemplate = IndexInfo.ZeroPad;
				}
				else if (CommandTexts > 0)
				{
					WindowTemplate = IndexInfo.Prepare3;
				}
				else if (CommandTexts == -90)
				{
					WindowTemplate = IndexInfo.Prepare3;
				}
				else //CommandTexts < 0
				{
					WindowTemplate = IndexInfo.ZeroPad;
				}

				if (FindBy)
				{
					if (WindowTemplate == IndexInfo.ZeroPad)
					{
						WindowTemplate = IndexInfo.Prepare3;
					}
					else if (WindowTemplate == IndexInfo.Prepare3)
					{
						WindowTemplate = IndexInfo.ZeroPad;
					}
				}
			}

			double LineSpec = 0;
			double Forms = 0;
			double StringSize1 = 0;
			double QueryTime1 = 0;

			for (int Director = 0; Director < SalePrice.Count; Director++)
			{
				// BsonRegex1 is the line's vertical extent: |width × NewScreenshot| + height ×
				// SetupState. The vertical mode places each line's y from it, and negative angles
				// move y up by that extent.
				double TypeRealTime6 = SalePrice[Director].SetValue * SetupState;
				double BsonRegex1 = Math.Abs(SalePrice[Director].Updates * NewScreenshot) + TypeRealTime6;

				switch (MarginSize)
				{
					case GetGateCount.ImageSep:
						SecretLength[Director] = HasWarnings.Top + Comparison + BsonRegex1;
						break;
					case GetGateCount.Coral:
						SecretLength[Director] = (HasWarnings.Top + HasWarnings.Bottom + BsonRegex1) / 2;
						break;
					default:
						SecretLength[Director] = HasWarnings.Bottom - Comparison;
						break;
				}

				if (CommandTexts < 0) SecretLength[Director] -= BsonRegex1;

				double DataTables5 = SalePrice[Director].Updates * SetupState;
				double ImageIsVisible = SalePrice[Director].SetValue * NewScreenshot;

				// Forms accumulates line heights divided by NewScreenshot. Positive angles add the
				// current line, other angles add the previous one.
				if (Director > 0)
				{
					int Service = CommandTexts > 0 ? Director : Director - 1;
					double Part1 = SalePrice[Service].SetValue / NewScreenshot;
					Forms += Part1;
				}

				Favicon[Director] = Forms;

				if (Director > 0) Favicon[Director] += (SecretLength[0] - SecretLength[Director]) * SetupState / NewScreenshot;

				switch(WindowTemplate)
				{
					case IndexInfo.TypeofGenList:
						double SampleBook9 = Favicon[Director] + DataTables5;
						if (SampleBook9 > StringSize1 || Director == 0)
						{
							StringSize1 = SampleBook9;
						}
					
						double LogContext = Favicon[Director] - Math.Abs(ImageIsVisible);
						if (LogContext < QueryTime1 || Director == 0)
						{
							QueryTime1 = LogContext;
						}

						if (Director == SalePrice.Count - 1)
						{
							if (CommandTexts > 0)
							{
								double QueryDesc1 = SalePrice[0].SetValue * NewScreenshot;
								LineSpec = (HasWarnings.Left + HasWarnings.Right - (StringSize1 - QueryTime1))/2 + QueryDesc1;
							}
							else
							{
								double IsVerbatim1 = SalePrice[0].Updates * SetupState;
								LineSpec = (HasWarnings.Left + HasWarnings.Right + (StringSize1 - QueryTime1))/2 - IsVerbatim1;
							}
						}
					
						break;
					// ZeroPad anchors the widest right extent to the right edge minus the margin.
					// The default anchors the leftmost extent to the left edge plus the margin.
					case IndexInfo.ZeroPad:
						double LocalizedMessage6 = Favicon[Director] + DataTables5;
						if (LocalizedMessage6 > StringSize1 || Director == 0)
						{
							StringSize1 = LocalizedMessage6;
							LineSpec = HasWarnings.Right - Comparison - LocalizedMessage6;
						}
						break;
					default: //left
						double FallbackConnections = Favicon[Director] - Math.Abs(ImageIsVisible);
						if (FallbackConnections < QueryTime1 || Director == 0)
						{
							QueryTime1 = FallbackConnections;
							LineSpec = HasWarnings.Left + Comparison - FallbackConnections;
						}
						break;
				}

			}

			double Point2 = 0;
			double Inner6 = 0;
			double Month = 0;
			double ObjPath = 0;
			// Second pass: moves every x by the chosen offset and joins the boxes of all lines
			// from WriteDocument into one bounding rectangle.
			for (int CreatedOn = 0; CreatedOn < SalePrice.Count; CreatedOn++)
			{
				Favicon[CreatedOn] += LineSpec;

				double NullValue = SalePrice[CreatedOn].Updates * SetupState;
				double DataDirectory = SalePrice[CreatedOn].SetValue * NewScreenshot;

				double RetVal2 = SalePrice[CreatedOn].SetValue * SetupState;
				double SPVersion = SalePrice[CreatedOn].Updates * NewScreenshot;

				if (CreatedOn == 0)
				{
					WriteDocument(Favicon[CreatedOn], SecretLength[CreatedOn], CommandTexts, NullValue, DataDirectory, RetVal2, SPVersion, out Point2, out Inner6, out Month, out ObjPath);
				}
				else
				{
					double Pos5, SecId6, AuthType8, RtfState7;
					WriteDocument(Favicon[CreatedOn], SecretLength[CreatedOn], CommandTexts, NullValue, DataDirectory, RetVal2, SPVersion, out Pos5, out SecId6, out AuthType8, out RtfState7);

					Point2 = Math.Min(Point2, Pos5);
					Month = Math.Max(Month, AuthType8);
					Inner6 = Math.Min(Inner6, SecId6);
					ObjPath = Math.Max (ObjPath, RtfState7);
				}

				// For negative angles, x and y are moved by the line's projected height after its
				// box is measured. The drawing position then matches the rotation origin.
				if (CommandTexts < 0)
				{
					SecretLength[CreatedOn] += RetVal2;
					Favicon[CreatedOn] += DataDirectory;
				}
			}
			return TUIRectangle.FromLTRB(Point2, Inner6, Month, ObjPath);
		}

		/// <summary>
		/// Box of one rotated line from its anchor (PointerAddress, PortType). Left is x -
		/// |Suspended| and right is x + Employer. For a positive angle the box runs upward from the
		/// anchor, otherwise downward, each time by the width and height projections.
		/// </summary>
		private static void WriteDocument(double PointerAddress, double PortType, double HandlePadding, double Employer, double Suspended, double DefaultTitle, double EventSourcing, out double ItemBox, out double LabelIndent, out double OwnerEmail, out double LineCount)
		{
			ItemBox = PointerAddress - Math.Abs(Suspended);
			OwnerEmail = PointerAddress + Employer;

			if (HandlePadding > 0)
			{
				LabelIndent = PortType - EventSourcing - DefaultTitle;
				LineCount = PortType;
			}
			else
			{
				LabelIndent = PortType;
				LineCount = PortType - EventSourcing + DefaultTitle;
			}
		}


		private static void Disassemble(ExcelFile EmailList, IFlxGraphics Transparent, ArraySeq SubString, double ForwardEmails, bool SegmentCount, TUIFont IssuedUtc,
			TUITextDecoration FooterView, TUIColor RootVisual, double FixedLength, double PropertyList, TUIRectangle RequestEmail, double UpdateMD5, TTextAndUnicodeInfo Deployments,
			double Insertions, double DelaySign, bool LowerDashes, TAdaptativeFormats Chrome)
		{
			List<TRichString> PossibleLocations = new List<TRichString>();
			// The line is reordered once here, and the word pieces below are drawn without further
			// reordering. The scale given is the reciprocal of ForwardEmails.
			TTextAndUnicodeInfo CustomErrorStatus = ToolEventArgs.ScrollToHome(Deployments, SegmentCount, EmailList, IssuedUtc, FooterView, RootVisual, 1.0/ForwardEmails);
				
			string CustomReading = CustomErrorStatus.Text.Value;
			int Cod5 = 0;

			// Splits on spaces. Each word keeps its trailing space, and the text after the last
			// space becomes a final word when it is not empty.
			for (int ReportName = CustomReading.IndexOf(' '); ReportName >= 0; ReportName = CustomReading.IndexOf(' ', Cod5))
			{
				PossibleLocations.Add(CustomErrorStatus.Text.Substring(Cod5, ReportName - Cod5 + 1));
				Cod5 = ReportName + 1;
			}
			if (Cod5 < CustomReading.Length)
			{
				PossibleLocations.Add(CustomErrorStatus.Text.Substring(Cod5));
			}

			double UnusedObjects;
			double UnusedPadding = Insertions;

			double Notify = 0;
			// The spare width is shared equally between the gaps between words. Example: rectangle
			// width 100, margin 2 and line width 40 with three words give (100 - 2 - 4 - 40) / 2 =
			// 27 per gap.
			if (PossibleLocations.Count - 1 > 0)
			{
				Notify = (RequestEmail.Width - 2 - 2 * UpdateMD5 - UnusedPadding)/(PossibleLocations.Count - 1);
			}

			double ReleaseDate = RequestEmail.Left + 1 + UpdateMD5;
			// A single word in distributed mode starts at half of (Left + Right - 2 - 2 × margin -
			// line width), not at the left margin.
			if (PossibleLocations.Count == 1 && LowerDashes)
			{
				ReleaseDate = (RequestEmail.Left + RequestEmail.Right - 2 - 2 * UpdateMD5 - UnusedPadding)/2;
			}

			// Each word is drawn unrotated at scale 1. x then advances by its measured width,
			// through IncX, which takes the reading order into account, plus the gap when it is
			// positive.
			for (int NonUnique8 = 0; NonUnique8 < PossibleLocations.Count; NonUnique8++)
			{
				TTextAndUnicodeInfo Cached4 = new TTextAndUnicodeInfo(PossibleLocations[NonUnique8], CustomErrorStatus.ContextReadingOrder);
				OnDragOver(EmailList, Transparent, SubString, ForwardEmails, IssuedUtc, FooterView, RootVisual, ReleaseDate, Insertions, FixedLength, PropertyList, Cached4, 0, DelaySign, Chrome, 1);
				double SizeLeft = DateTimeParser.AlterUrl(Transparent, SubString, ForwardEmails, IssuedUtc, Cached4, out UnusedObjects).Width;
				ReleaseDate += Transparent.IncX(SizeLeft, CustomErrorStatus.DefinedReadingOrder());

				if (Notify > 0) ReleaseDate += Notify;
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA9999:LongMethodsShouldBeAnalyzed", Justification = "This is the rendering function")]
		internal static void OnDragOver(ExcelFile DownloadPath, IFlxGraphics Scheme, ArraySeq ToPath, double Coffeescript, TUIFont RecurringId,
			TUITextDecoration Tracking, TUIColor Referrer, double OrderbyToken, double OrderVersion, double ArrayOfArrays, double ElseToken, TTextAndUnicodeInfo RequestTimeout,
			double Balance, double InstanceType, TAdaptativeFormats BarValue2, double ActiveElements)
		{
			// Empty text draws nothing and leaves the transform alone.
			if (RequestTimeout.Text.Length == 0) return;

			// A rotation is applied around the draw point (OrderbyToken, ArrayOfArrays). The
			// finally block resets the transform on every exit when the angle is not 0, including
			// the early return after rich-text drawing.
			if (Balance != 0)
			{
				Scheme.SaveTransform();
			}
				
			try
			{
				if (Balance != 0)
				{
					Scheme.Rotate(OrderbyToken, ArrayOfArrays, Balance);
				}

				// Black-and-white printing forces a black brush whatever the cell color. The brush
				// is disposed when drawing ends.
				using (TUIBrush InKeyword1 = TUISolidBrush.Create(DownloadPath.PrintBlackAndWhite? Colors.Black : Referrer))
				{
					if (RequestTimeout.Text.RTFRunCount == 0)
					{
						// A scale below 1 draws with a smaller font that is created and disposed
						// here. A scale of 1 or more uses the cell font unchanged.
						if (ActiveElements < 1)
						{
							using (TUIFont ValidationData8 = TestDeleteBy(RecurringId, ActiveElements))
							{
									ToolEventArgs.TestFlow(Scheme, ValidationData8, Tracking, OrderbyToken, ArrayOfArrays, OrderVersion, ElseToken, RequestTimeout, BarValue2, InKeyword1);
							}
						}
						else
						{
							TestFlow(Scheme, RecurringId, Tracking, OrderbyToken, ArrayOfArrays, OrderVersion, ElseToken, RequestTimeout, BarValue2, InKeyword1);
						}
					}
					else
					{
						TUIFont ValidationData6 = RecurringId;
						if (ActiveElements < 1)
						{
							ValidationData6 = TestDeleteBy(RecurringId, ActiveElements);
						}
						try
						{
						

							// Surfaces that draw rich text get callbacks for each run's font,
							// decoration, baseline and color. The baseline in the callback uses
							// that run's font descent, so mixed font sizes share one line.
							if (Scheme.CanRenderRichText)
							{
								Scheme.DrawString(RequestTimeout, ValidationData6, Tracking,
									null, InKeyword1, ref OrderbyToken, ArrayOfArrays + ElseToken - (InstanceType - Scheme.FontDescent(ValidationData6)),
									false, OrderVersion,
									new TUIInfo(
										(SpeechRegion) => {Protects StringSize3 = new Protects(SpeechRegion.Style); return ToPath.CtorNullStore(SpeechRegion, Coffeescript * StringSize3.EventCalls * ActiveElements);},
										(SpeechRegion) => {return ExcelFont.ConvertTextDecoration(SpeechRegion);},
										(LineContent, IsLinkMetaData) => {Protects StringSize3 = new Protects(IsLinkMetaData); return ArrayOfArrays + StringSize3.GetNodeAt(Scheme, LineContent) - (InstanceType - Scheme.FontDescent(LineContent));},
										(OutputType) =>{return IsCLSCompliant(DownloadPath, OutputType);}));
								return;
							}

							// Other surfaces draw run by run: OptionalOrder gets the same inputs,
							// and UnicodeBreak passes it the text.
							FakeController Colon = new OptionalOrder(DownloadPath, Scheme, ToPath, Coffeescript, Tracking, OrderbyToken, OrderVersion, ArrayOfArrays, ElseToken, RequestTimeout, InstanceType, ActiveElements, ValidationData6, InKeyword1, (OutputType) =>{return ToolEventArgs.IsCLSCompliant(DownloadPath, OutputType);});

							RequestTimeout.UnicodeBreak(true, Colon);
						}
						finally
						{
							// Only a font created here by scaling is disposed. The caller's font
							// is left alone.
							if (ValidationData6 != RecurringId && ValidationData6 != null) ValidationData6.Dispose();
						}
					}
				}
			}
			finally
			{
				if (Balance != 0)
				{
					Scheme.ResetTransform();
				}
			}
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private static TUIFont TestDeleteBy(TUIFont IsDouble, double RenderContext)
		{
			// Scales the point size and takes off 0.1, with a floor of 1 point. Example: 10 pt at
			// 0.5 gives 4.9 pt, and 1 pt at 0.5 gives 1. The caller owns and disposes the new
			// font.
			double Size = IsDouble.SizeInPoints * RenderContext - 0.1;
			if (Size < 1) {Size = 1;}

			return TUIFont.Create(IsDouble.Name, Size, IsDouble.Style);
		}


		private static void TestFlow(IFlxGraphics CreatorMaps, TUIFont ValidationData, TUITextDecoration Statuses,
			double WorkersHandler, double ModifierType, double ParsedOperator, double SizeLimit, TTextAndUnicodeInfo InlineResults,
			TAdaptativeFormats Member2, TUIBrush InKeyword)
		{

			// Without separator positions the line is drawn in one call. Otherwise ShowInternal
			// draws it piece by piece.
			if (Member2 == null || Member2.Separators == null || Member2.Separators.Length == 0)
			{
				CreatorMaps.DrawString(InlineResults, ValidationData, Statuses, InKeyword, ref WorkersHandler, ModifierType + SizeLimit, false, ParsedOperator, null);
			}
			else
			{
				ShowInternal(CreatorMaps, Member2, InlineResults.Text, ValidationData, Statuses, InKeyword, WorkersHandler, ModifierType + SizeLimit, ParsedOperator, InlineResults.DefinedReadingOrder(), InlineResults.ContextReadingOrder);
			}
		}

		[SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "This is a big string. It needs no translation.")]
		[SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Dispose is called on error.")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private static void ShowInternal(IFlxGraphics RParToken, TAdaptativeFormats Broadcast, string IsDisabled, TUIFont ImageLoader, TUITextDecoration Nearest, TUIBrush AllocSize,
			double ProjectItems, double ByteCount, double ParentNode, TFlxReadingOrder CanSet, TFlxReadingOrder PropertyB)
		{
			// Draws the text between separator positions one piece at a time. The separator
			// character is not drawn, but x still advances by the width of the piece plus that
			// character. Positions must rise, and a position past the end of the text stops the
			// loop.
			int CheckHandlers = 0;

			foreach (TCharAndPos Param in Broadcast.Separators)
			{
				if (Param.Pos >= IsDisabled.Length) break;

				string KeyName3 = IsDisabled.Substring(CheckHandlers, Param.Pos - CheckHandlers);
				TTextAndUnicodeInfo Base3 = new TTextAndUnicodeInfo(KeyName3, PropertyB);
				RParToken.DrawString(Base3, ImageLoader, Nearest, AllocSize, ref ProjectItems, ByteCount, false, ParentNode, null);

				TTextAndUnicodeInfo CallbackFunction1 = new TTextAndUnicodeInfo(KeyName3 + IsDisabled[Param.Pos].ToString(), PropertyB);

				double Json = RParToken.MeasureString(CallbackFunction1, ImageLoader, null).Width;
				ProjectItems += RParToken.IncX(Json, CanSet);

				CheckHandlers = Param.Pos + 1;
				// When the separator pairs with the following character according to
				// OnInlineSingle, the next piece starts one character later.
				if (CheckHandlers - 1 < IsDisabled.Length && FakePolicy2.OnInlineSingle(IsDisabled, CheckHandlers - 1)) CheckHandlers++;
			}

			TTextAndUnicodeInfo Caption4 = new TTextAndUnicodeInfo(IsDisabled.Substring(CheckHandlers), PropertyB);
			// The tail after the last separator is drawn only when it has characters.
			if (CheckHandlers < IsDisabled.Length) RParToken.DrawString(Caption4, ImageLoader, Nearest, AllocSize, ref ProjectItems, ByteCount, false, ParentNode, null);
		}


		internal static void Compile(ExcelFile CatchType, IFlxGraphics IsUserDefined, ArraySeq Int64Value, double Accept, bool IsMandatory, TUIRectangle SenderFactory, TUIRectangle HasClrType,
			TUIRectangle ArrayItemCount, TUIRectangle EventDate, double Bodies, THFlxAlignment PostProperty, TVFlxAlignment TaskQueue, double Repeatcount, TUIColor TrackingCommit,
			Protects Append, TUISize SubjectFormat, AppBase UnknownSender, TUIFont ResponseCodec, TUITextDecoration DataSubtype, ProxyBehavior UseV1MD5, double[] ImageName, double[] DeletedSize, double RequestedSeats)
		{
			TUIRectangle Data4 = SenderFactory;
			// Drawing happens only when EventDate overlaps HasClrType horizontally and
			// ArrayItemCount meets HasClrType; Data4 then holds their intersection.
			if (EventDate.Right > HasClrType.Left && EventDate.Left < HasClrType.Right && ModifyBy(ArrayItemCount, HasClrType, out Data4))
			{
				//justify
				double DbRelated = 0;
				int RedirectUntil = UnknownSender.Count;

				// Justified or distributed vertical alignment spreads the spare height over the
				// gaps between lines. Example: height 100, text height 40, margin 2 and four lines
				// give 56 / 3 ≈ 18.67 per gap.
				if (TaskQueue == TVFlxAlignment.justify || TaskQueue == TVFlxAlignment.distributed)
				{
					if (RedirectUntil > 1) DbRelated = (SenderFactory.Height - SubjectFormat.Height - 2 * Bodies)/(RedirectUntil - 1);
				}

				// When ArrayItemCount contains EventDate, within a 0.0001 tolerance, the clip is
				// HasClrType. Otherwise the clip is the intersection for 0° and 90°, and for other
				// angles it is HasClrType horizontally and the intersection vertically.
				if (ArrayItemCount.Left - 0.0001 <= EventDate.Left && ArrayItemCount.Right + 0.0001 >= EventDate.Right && ArrayItemCount.Top - 0.0001 <= EventDate.Top && ArrayItemCount.Bottom + 0.0001 >= EventDate.Bottom)
				{
					//No clipping
					IsUserDefined.SetClipReplace(HasClrType);
				}
				else
				{
					if (Repeatcount == 0 || Repeatcount == 90)
					{
						IsUserDefined.SetClipReplace(Data4);
					}
					else
					{
						IsUserDefined.SetClipReplace(TUIRectangle.FromLTRB(HasClrType.Left, Data4.Top, HasClrType.Right, Data4.Bottom));
					}
				}

				double TrackScopeRule = 0;

				// TrackScopeRule adds the justification gap once per line already drawn, moving
				// each line's y down.
				for (int Transform = 0; Transform < RedirectUntil; Transform++)
				{
					BlockStatement Ptr = UnknownSender[Transform];

					// Only unrotated text is split into words: distributed text always, justify only
					// on lines marked for it.
					if (Repeatcount == 0 && (PostProperty == THFlxAlignment.justify && Ptr.ErrorHandlers || PostProperty == THFlxAlignment.distributed))
					{
						// Lines split into words use the intersection as clip. That replaces the
						// clip set above, also for the lines that follow.
						IsUserDefined.SetClipReplace(Data4);
						ToolEventArgs.Disassemble(CatchType, IsUserDefined, Int64Value, Accept, IsMandatory, ResponseCodec, DataSubtype, TrackingCommit, DeletedSize[Transform] + TrackScopeRule, Append.GetNodeAt(IsUserDefined, ResponseCodec), SenderFactory, Bodies, Ptr.AllCredentials, Ptr.Updates, UseV1MD5[Transform], PostProperty == THFlxAlignment.distributed, Ptr.Handled);
					}
					else
					{
						// All other lines are reordered and drawn in one call at their computed x
						// and y, with the cell's angle and scale.
						OnDragOver(CatchType, IsUserDefined, Int64Value, Accept, ResponseCodec, DataSubtype, TrackingCommit, ImageName[Transform], Ptr.Updates, DeletedSize[Transform] + TrackScopeRule, Append.GetNodeAt(IsUserDefined, ResponseCodec), ToolEventArgs.ScrollToHome(Ptr.AllCredentials, IsMandatory, CatchType, ResponseCodec, DataSubtype, TrackingCommit, 1.0/Accept), Repeatcount, UseV1MD5[Transform], Ptr.Handled, RequestedSeats);
					}

					TrackScopeRule += DbRelated;
				}
			}
		}
	}
}
