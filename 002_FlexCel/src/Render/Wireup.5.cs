/*
 * Adds line-chart extras to the renderer: Bezier control points for smoothed lines, error bars,
 * drop lines, high-low lines, up/down bars, and the anchor for a data label. The spline helpers
 * fill three consecutive slots of a control-point array for each segment, clamping neighbour
 * indexes at the ends and making the curve straight next to hidden points. The drawing methods get
 * pens and brushes from TestQueryNin and MakeTreeNode, dispose them with using blocks, and draw
 * through MemberIcon. TcpProxyTest merges one point array into running low and high arrays kept in
 * a MoneyFormatter, and HasNewUrl later draws lines between those stored pairs, so it needs the
 * merge to have run first.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region Bar
	internal partial class Wireup: SecureModule
	{
		
		#region Paint Methods

		#region Spline
		/// <summary>
		/// Calculates the control points for the curve segment that starts at point IsPositive of DayData.
		/// The resulting data is stored in MobileUrl.
		/// </summary>
		private static void GetProcessName(TPointF[] MobileUrl, TPointF[] DayData, bool[]AllEvents1, int IsPositive, int Int64Null)
		{
			// Chord lengths: lastD is the segment itself, prevLastD spans from the previous point
			// to the segment end, and nextLastD spans from the segment start to the point after
			// it. Indexes past either end are clamped, so the first and last segments reuse an end
			// point.
			double lastD = FillType(DayData, AllEvents1, IsPositive, IsPositive + 1);
			double prevLastD = FillType(DayData, AllEvents1, IsPositive - 1, IsPositive + 1);
			double nextLastD = FillType(DayData, AllEvents1, IsPositive, IsPositive + 2);

			//Calculate Control points.
			MobileUrl[Int64Null * 3] = DayData[IsPositive];
			// Each alpha scales a neighbour chord into the offset of a control point from its end
			// point. The branches below keep that offset no longer than half the segment.
			double prevAlpha = 1;
			double nextAlpha = 1;

			// A zero chord means a hidden neighbour or coincident points. Both alphas become zero,
			// so the control points sit on the end points and the segment is drawn straight.
			if (prevLastD == 0 || nextLastD == 0)
			{
				prevAlpha = 0; nextAlpha = 0;
			}
			else if (prevLastD / 6 <= lastD / 2 && nextLastD / 6 <= lastD / 2)
			{
				// Both chords are short. The usual Catmull-Rom style factor of 1/6 is used, or 1/3
				// at the first and last segment, where the clamped neighbour gives a chord only
				// one step long. For (0,0),(1,0),(2,0),(3,0) at index 1 this gives the control
				// point (1,0)+(2,0)/6 = (1.333,0).
				prevAlpha = IsPositive > 0? 1 / 6.0: 1 / 3.0;
				if (IsPositive < DayData.Length - 2) nextAlpha = 1 / 6.0; else nextAlpha = 1 / 3.0;
			}
			else if (prevLastD / 6 > lastD / 2 && nextLastD / 6 > lastD / 2)
			{
				// Both chords are long. The alphas are scaled so that each offset is exactly
				// lastD/2. For example, lastD=2 and prevLastD=12 give prevAlpha=1/12, an offset of
				// 1.
				prevAlpha = lastD / 2 / prevLastD;
				nextAlpha = lastD / 2 / nextLastD;
			}
			else if (prevLastD / 6 > lastD / 2)
			{
				prevAlpha = lastD / 2 / prevLastD;
				// Only the previous chord is long. After simplifying, nextAlpha equals prevAlpha
				// (lastD/2/prevLastD), so both ends are shrunk by the same factor.
				nextAlpha = lastD / 2 / nextLastD * (nextLastD / prevLastD);
			}
			else
			{
				// Only the next chord is long. Both alphas reduce to lastD/2/nextLastD.
				prevAlpha = lastD / 2 / prevLastD * (prevLastD / nextLastD);
				nextAlpha = lastD / 2 / nextLastD;
			}

			// The first control point is the start point shifted along the chord from point i-1 to
			// point i+1. The second is the end point shifted along the chord from point i+2 back
			// to point i. Slots 3k+1 and 3k+2 follow the start point stored at 3k.
			ResetBarrier(MobileUrl, Int64Null * 3 + 1, WriteRecord(DayData, IsPositive, IsPositive + 1, IsPositive - 1, prevAlpha));
			ResetBarrier(MobileUrl, Int64Null * 3 + 2, WriteRecord(DayData, IsPositive + 1, IsPositive, IsPositive + 2, nextAlpha));
		}

		/// <summary>
		/// Writes a value only when the index is inside the array. Out-of-range slots are ignored
		/// without an error.
		/// </summary>
		private static void ResetBarrier(TPointF[] Minimize, int MINUTES, TPointF IsDebuggable)
		{
			if (MINUTES < 0) return;
			if (MINUTES > Minimize.Length - 1) return;
			Minimize[MINUTES] = IsDebuggable;

		}

		/// <summary>
		/// Returns point AddReferences moved by Deselect times the vector from point EmptySubject
		/// to point ActionName. All three indexes are clamped by FindField.
		/// </summary>
		private static TPointF WriteRecord(TPointF[] EncryptedKey, int AddReferences, int ActionName, int	EmptySubject, double Deselect)
		{
			TPointF p = FindField(EncryptedKey, AddReferences);
			TPointF p1 = FindField(EncryptedKey, ActionName);
			TPointF p2 = FindField(EncryptedKey, EmptySubject);

			double Dx = (p1.X - p2.X) * Deselect;
			double Dy = (p1.Y - p2.Y) * Deselect;

			p.X = p.X + Dx;
			p.Y = p.Y + Dy;
			return p;
		}

		/// <summary>
		/// Clamps the index into 0..Length-1 before reading, so the array must not be empty.
		/// </summary>
		private static TPointF FindField(TPointF[] IsArray, int	PublicProperty)
		{
			if (PublicProperty < 0) PublicProperty = 0;
			if (PublicProperty > IsArray.Length -1) PublicProperty = IsArray.Length -1;

			return IsArray[PublicProperty];
		}
		
		/// <summary>
		/// Returns the Euclidean distance between two points after clamping both indexes. It
		/// returns 0 when NuSpec marks either clamped index, so NuSpec must be at least as long as
		/// the point array.
		/// </summary>
		private static double FillType(TPointF[] InitCount, bool[] NuSpec, int WithHeader, int KeyRemapMode)
		{
			if (WithHeader < 0) WithHeader = 0;
			if (KeyRemapMode < 0) KeyRemapMode = 0;
			if (WithHeader > InitCount.Length - 1) WithHeader = InitCount.Length - 1;
			if (KeyRemapMode > InitCount.Length - 1) KeyRemapMode = InitCount.Length - 1;
			if (NuSpec != null)
			{
				if (NuSpec[WithHeader] || NuSpec[KeyRemapMode]) return 0;
			}
			return Math.Sqrt(Math.Pow(InitCount[WithHeader].X - InitCount[KeyRemapMode].X, 2) + Math.Pow(InitCount[WithHeader].Y - InitCount[KeyRemapMode].Y, 2));
		}
		#endregion Spline

		#region  Error Bars

		/// <summary>
		/// Draws horizontal and vertical error bars for each point that is not hidden and has a
		/// non-negative value index in ArrayProperty. The vertical scale is passed negated so that
		/// larger values move toward smaller Y.
		/// </summary>
		private void RespondNull(TUIRectangle EncodedName, StubAdapter UriElements, StubAdapter SourcePath, MemberIcon CreditText, TPointF[]StateUrl, bool[] ConversationId, TChartErrorBars BlobString, TChartErrorBars RawValue, int[] ArrayProperty)
		{
			if (StateUrl == null) return;
			if (BlobString == null && RawValue == null) return;

			for (int MessageTypeEnvelopeId = 0; MessageTypeEnvelopeId < StateUrl.Length; MessageTypeEnvelopeId++)
			{
				if (ArrayProperty[MessageTypeEnvelopeId] < 0) continue;
				if (ConversationId != null && ConversationId[MessageTypeEnvelopeId]) continue;

				double x1 = UriElements.ReloadCounter - UriElements.ThrowOnStop;
				// Pixels per axis unit. When the axis span is zero the scale is 0 instead of a
				// division by zero.
				double PerUnitX = x1 == 0? 0:EncodedName.Width / x1;
				TestDate(EncodedName.Left, UriElements, SourcePath, CreditText, StateUrl[MessageTypeEnvelopeId], BlobString, TChartErrorBarDirection.Horizontal, ArrayProperty[MessageTypeEnvelopeId], PerUnitX);
			
				double y1 = SourcePath.ReloadCounter - SourcePath.ThrowOnStop;
				double PerUnitY = y1 == 0? 0: EncodedName.Height / y1;
				TestDate(EncodedName.Top, UriElements, SourcePath, CreditText, StateUrl[MessageTypeEnvelopeId], RawValue, TChartErrorBarDirection.Vertical, ArrayProperty[MessageTypeEnvelopeId], -PerUnitY);
			}

		}

		/// <summary>
		/// Draws one error bar along the given direction. TestContext converts axis units to
		/// pixels, and SpecialFolders is the plot edge the axis starts from.
		/// </summary>
		private void TestDate(double SpecialFolders, StubAdapter RecentData, StubAdapter UserQuestion, MemberIcon OutputCount, TPointF DefaultAnswer, TChartErrorBars OperatorToken, TChartErrorBarDirection LineTerminator, int OriginalPath, double TestContext)
		{
			if (OperatorToken == null) return;
			// Only ValuesPlus is checked for a missing entry. The index must also be valid in
			// ValuesMinus for the Both and Minus types.
			if (OperatorToken.ValuesPlus == null || OriginalPath >= OperatorToken.ValuesPlus.Length) return;

			using (TUIPen aQueryString = TestQueryNin(OperatorToken.LineOptions, EditTextBox.VerifierBox, false))
			{
				double Plus = LineTerminator == TChartErrorBarDirection.Horizontal? DefaultAnswer.X: DefaultAnswer.Y;

				// Standard-deviation bars are centred on StdAvg mapped into pixels, not on the
				// point itself. Horizontally the centre is measured from ThrowOnStop at the left
				// edge, and vertically from ReloadCounter at the top edge.
				if (OperatorToken.ErrorType == TChartErrorBarErrorType.StdDev)
				{
					if (LineTerminator == TChartErrorBarDirection.Horizontal)
					{
						Plus = SpecialFolders + (- RecentData.ThrowOnStop + OperatorToken.StdAvg) * TestContext;
					}
					else
					{
						Plus = SpecialFolders - (UserQuestion.ReloadCounter - OperatorToken.StdAvg) * TestContext;
					}
				}
				double Minus = Plus;


				// Extends the ends from the centre. For example, with centre X=100, a scale of 10,
				// ValuesPlus 2 and ValuesMinus 1, Both gives Plus=120 and Minus=90.
				switch (OperatorToken.BarType)
				{
					case TChartErrorBarBarType.None:
						return;
					case TChartErrorBarBarType.Both:
						Plus += OperatorToken.ValuesPlus[OriginalPath] * TestContext;
						Minus -= OperatorToken.ValuesMinus[OriginalPath] * TestContext;
						break;
					case TChartErrorBarBarType.Plus:
						Plus += OperatorToken.ValuesPlus[OriginalPath] * TestContext;
						break;
					case TChartErrorBarBarType.Minus:
						Minus -= OperatorToken.ValuesMinus[OriginalPath] * TestContext;
						break;
					default:
						return;

				}

				// Values that are NaN or infinite are not drawn.
				if (Double.IsNaN(Minus) || Double.IsInfinity(Minus)) return;
				if (Double.IsNaN(Plus) || Double.IsInfinity(Plus)) return;

				if (LineTerminator == TChartErrorBarDirection.Horizontal)
				{
					OutputCount.ContainsTime(RecentData, UserQuestion, aQueryString, Minus, DefaultAnswer.Y, Plus, DefaultAnswer.Y);
					// T caps are 4.5 units long, centred on the bar, and are drawn only on the
					// ends that the bar type extends.
					if (OperatorToken.IsTShaped)
					{
						if (OperatorToken.BarType == TChartErrorBarBarType.Minus || OperatorToken.BarType == TChartErrorBarBarType.Both)
							OutputCount.ContainsTime(RecentData, UserQuestion, aQueryString, Minus, DefaultAnswer.Y + 2.25, Minus, DefaultAnswer.Y - 2.25);
						if (OperatorToken.BarType == TChartErrorBarBarType.Plus || OperatorToken.BarType == TChartErrorBarBarType.Both)
							OutputCount.ContainsTime(RecentData, UserQuestion, aQueryString, Plus, DefaultAnswer.Y + 2.25, Plus, DefaultAnswer.Y - 2.25);
					}
				}
				else
				{
					OutputCount.ContainsTime(RecentData, UserQuestion, aQueryString, DefaultAnswer.X, Minus, DefaultAnswer.X, Plus);
					if (OperatorToken.IsTShaped)
					{
						if (OperatorToken.BarType == TChartErrorBarBarType.Minus || OperatorToken.BarType == TChartErrorBarBarType.Both)
							OutputCount.ContainsTime(RecentData, UserQuestion, aQueryString, DefaultAnswer.X + 2.25, Minus, DefaultAnswer.X - 2.25, Minus);
						if (OperatorToken.BarType == TChartErrorBarBarType.Plus || OperatorToken.BarType == TChartErrorBarBarType.Both)
							OutputCount.ContainsTime(RecentData, UserQuestion, aQueryString, DefaultAnswer.X + 2.25, Plus, DefaultAnswer.X - 2.25, Plus);
					}
				}
			}
		}
		#endregion

		#region Drop Bars
		/// <summary>
		/// Draws a drop line from each point straight to the Y level ConnectionMode, with no check
		/// for hidden points.
		/// </summary>
		private void FindNodes(MemberIcon Sparkplugs, TPointF[] Updates, TChartDropBars MessageLength, StubAdapter CaseSensitive, StubAdapter StreamRevision, double ConnectionMode)
		{
			if (MessageLength.DropLines == null) return;
			
			using (TUIPen LinkedClass = TestQueryNin(MessageLength.DropLines, EditTextBox.BlockBlob, false))
				for (int Child = 0; Child < Updates.Length; Child++)
				{
					Sparkplugs.ContainsTime(CaseSensitive, StreamRevision, LinkedClass, Updates[Child].X, Updates[Child].Y, Updates[Child].X, ConnectionMode);
				}
		}

		/// <summary>
		/// Draws one line between two points. Nothing is drawn when the line options are null.
		/// </summary>
		private void IsStale(MemberIcon TheBool1, TPointF FieldHandle, TPointF Bibliography, ChartLineOptions AmountChanged, StubAdapter ErrorPrinter, StubAdapter IsForwarder)
		{
			if (AmountChanged == null) return;

			using (TUIPen amp20 = TestQueryNin(AmountChanged, EditTextBox.WriteRoles, false))
				TheBool1.ContainsTime(ErrorPrinter, IsForwarder, amp20, FieldHandle.X, FieldHandle.Y, Bibliography.X, Bibliography.Y);

		}
		#endregion Drop Bars

		#region Interesting Points

		/// <summary>
		/// Makes Superposition at least as long as TabCount. Null becomes a copy of TabCount, and a
		/// shorter array keeps its entries while the missing tail is taken from TabCount at the
		/// same indexes. A longer array is left untouched.
		/// </summary>
		private static void GetFilter(ref TPointF[] Superposition, TPointF[] TabCount)
		{
			if (Superposition == null)
			{
				Superposition = (TPointF[])TabCount.Clone();
			}
			else if (Superposition.Length < TabCount.Length)
			{
				TPointF[] amp20 = new TPointF[TabCount.Length];
				Array.Copy(Superposition, 0, amp20, 0, Superposition.Length);
				Array.Copy(TabCount, Superposition.Length, amp20, Superposition.Length, TabCount.Length - Superposition.Length);
				Superposition = amp20;
			}
		}

		/// <summary>
		/// Merges one point array into per-index extremes. OpenIdLogin1 keeps the point with the
		/// smallest Y and Preferred the point with the largest Y. DeltaLineEnd flags indexes that
		/// have no value yet, and hidden points are skipped.
		/// </summary>
		private void TcpProxyTest(TPointF[] UserService, MoneyFormatter ViewEngines, bool[] ShouldValidate, TChartDropBars OmitRootObject)
		{
			if (UserService == null || UserService.Length == 0) return;

			// The first call seeds the flags. Indexes hidden now are marked empty, so the first
			// later visible value replaces the seeded point.
			if (ViewEngines.DeltaLineEnd == null)
			{
				if (ShouldValidate == null)
					ViewEngines.DeltaLineEnd = new bool[UserService.Length];
				else
					ViewEngines.DeltaLineEnd = (bool[])ShouldValidate.Clone();
			}

			// Arrays that are missing or short are filled from the current points. That is why new
			// flags can start as false.
			GetFilter(ref ViewEngines.Preferred, UserService);
			GetFilter(ref ViewEngines.OpenIdLogin1, UserService);
			if (ShouldValidate != null && ViewEngines.DeltaLineEnd.Length < ShouldValidate.Length)
			{
				bool[] amp20 = new bool[ShouldValidate.Length];
				Array.Copy(ViewEngines.DeltaLineEnd, 0, amp20, 0, ViewEngines.DeltaLineEnd.Length);
				ViewEngines.DeltaLineEnd = amp20;
			}

			if (ViewEngines.DeltaLineEnd.Length < UserService.Length)
			{
				bool[] amp20 = new bool[UserService.Length];
				Array.Copy(ViewEngines.DeltaLineEnd, 0, amp20, 0, ViewEngines.DeltaLineEnd.Length);
				ViewEngines.DeltaLineEnd = amp20;
			}

			ViewEngines.TypeNormalizer = OmitRootObject;

			for (int MessageTypeEnvelopeId = 0; MessageTypeEnvelopeId < UserService.Length; MessageTypeEnvelopeId++)
			{
				if (ShouldValidate != null && ShouldValidate[MessageTypeEnvelopeId]) continue;
				
				// A flagged index takes the point unconditionally. Otherwise it is replaced only
				// by a smaller Y here, and by a larger Y in the next test.
				if (ViewEngines.DeltaLineEnd[MessageTypeEnvelopeId] || UserService[MessageTypeEnvelopeId].Y < ViewEngines.OpenIdLogin1[MessageTypeEnvelopeId].Y)
				{
					ViewEngines.OpenIdLogin1[MessageTypeEnvelopeId].Y = UserService[MessageTypeEnvelopeId].Y; ViewEngines.OpenIdLogin1[MessageTypeEnvelopeId].X = UserService[MessageTypeEnvelopeId].X; 
				}
				if (ViewEngines.DeltaLineEnd[MessageTypeEnvelopeId] || UserService[MessageTypeEnvelopeId].Y > ViewEngines.Preferred[MessageTypeEnvelopeId].Y)
				{
					ViewEngines.Preferred[MessageTypeEnvelopeId].Y = UserService[MessageTypeEnvelopeId].Y; ViewEngines.Preferred[MessageTypeEnvelopeId].X = UserService[MessageTypeEnvelopeId].X; 
				}

				ViewEngines.DeltaLineEnd[MessageTypeEnvelopeId] = false;
			}
		}

		private void HasNewUrl(MemberIcon SpaRoom3, MoneyFormatter Containers, StubAdapter Exceptions, StubAdapter LastCheckpoint)
		{
			// Needs the drop-bar options stored by TcpProxyTest and low, high and flag arrays of
			// equal length. Otherwise nothing is drawn.
			if (Containers.TypeNormalizer == null || Containers.TypeNormalizer.HiLoLines == null) return;
			if (Containers.OpenIdLogin1.Length != Containers.Preferred.Length) return;
			if (Containers.OpenIdLogin1.Length != Containers.DeltaLineEnd.Length) return;

			using (TUIPen GraphVersion = TestQueryNin(Containers.TypeNormalizer.HiLoLines, EditTextBox.Pack2, false))
				for (int Child = 0; Child < Containers.Preferred.Length; Child++)
				{
					// Indexes still flagged as empty never received a visible point and are
					// skipped.
					if (!Containers.DeltaLineEnd[Child])
						SpaRoom3.ContainsTime(Exceptions, LastCheckpoint, GraphVersion, Containers.OpenIdLogin1[Child].X, Containers.OpenIdLogin1[Child].Y, Containers.Preferred[Child].X, Containers.Preferred[Child].Y);
				}
		}

		/// <summary>
		/// Draws an up/down bar between the matching FdFamORAssem and OrderViewModel points at each
		/// index. The bar is up when the FdFamORAssem Y is larger.
		/// </summary>
		private void GetFieldSig(MemberIcon TokenResponse, MoneyFormatter Friends, StubAdapter SqlFilter, StubAdapter Decimal1)
		{
			if (Friends.TypeNormalizer == null) return;
			if (Friends.FdFamORAssem == null || Friends.OrderViewModel == null) return;

			for (int MessageTypeEnvelopeId = 0; MessageTypeEnvelopeId < Friends.FdFamORAssem.Length; MessageTypeEnvelopeId++)
			{
				if (Friends.ItemIdReprompt != null && Friends.ItemIdReprompt[MessageTypeEnvelopeId]) continue;
				// Stops at the end of the shorter array instead of reading past it.
				if (MessageTypeEnvelopeId >= Friends.OrderViewModel.Length) return;
				bool Big5 = Friends.FdFamORAssem[MessageTypeEnvelopeId].Y > Friends.OrderViewModel[MessageTypeEnvelopeId].Y;
				TChartOneDropBar Semantics = Big5? Friends.TypeNormalizer.UpBar: Friends.TypeNormalizer.DownBar;
				if (Semantics == null) continue;

				// Half the bar width: UndoGroup shrunk by the gap percentage. For example,
				// UndoGroup 30 and GapWidth 150 give 30/2.5/2 = 6.
				double w = Friends.UndoGroup / (1 + Semantics.GapWidth / 100.0) / 2;

				// The rectangle runs from 6 units (w) left of the first point to w right of the
				// second, and vertically between the two Y values whatever their order.
				TUIRectangle EVP_BytesToKeyP4r = TUIRectangle.FromLTRB(Friends.FdFamORAssem[MessageTypeEnvelopeId].X - w, Math.Min(Friends.FdFamORAssem[MessageTypeEnvelopeId].Y, Friends.OrderViewModel[MessageTypeEnvelopeId].Y), Friends.OrderViewModel[MessageTypeEnvelopeId].X + w, Math.Max(Friends.FdFamORAssem[MessageTypeEnvelopeId].Y, Friends.OrderViewModel[MessageTypeEnvelopeId].Y));

				EditTextBox Bits = Big5? EditTextBox.Pack: EditTextBox.Mouse;

				using (TUIPen PositionType = TestQueryNin(Semantics.Frame.LineOptions, Bits, false))
				using (TUIBrush YSpan = MakeTreeNode(TokenResponse.SourceMember, GetPointer, EVP_BytesToKeyP4r, Semantics.Frame.FillOptions, Bits, NegativeOne, false))
					TokenResponse.GetNameForSize(SqlFilter, Decimal1, PositionType, YSpan, EVP_BytesToKeyP4r.X, EVP_BytesToKeyP4r.Y, EVP_BytesToKeyP4r.Width, EVP_BytesToKeyP4r.Height);
			}

		}


		#endregion


		#endregion
		
		#region Common
		/// <summary>
		/// Places a data label anchor around EventBus. It sets the anchor rectangle in COMMITTING
		/// and the two alignment values, Thisadjust and InitObject.
		/// </summary>
		private static void BeginAbortCopy(ContainsADest AgeSpecified, TPointF EventBus, TUIRectangle BaseAddTask, TUIRectangle Tasklist, TUIRectangle HasParams, bool OnMissing, double Street2, bool Responses, bool ButtonToolTip)
		{
			TDataLabelPosition position = AgeSpecified.UpperBounds.LabelOptions.Position;
			// With OnMissing set, an unset position falls back to Center.
			if (OnMissing && position == default(TDataLabelPosition)) position = TDataLabelPosition.Center;

			// Responses mirrors Left and Right, and ButtonToolTip mirrors Above and Below, before
			// the switch. A Right label with Responses set therefore ends up 5 units left of the
			// point.
			if (Responses)
			{
				if (position == TDataLabelPosition.Right)
					position = TDataLabelPosition.Left;
				else if (position == TDataLabelPosition.Left)
					position = TDataLabelPosition.Right;
			}

			if (ButtonToolTip)
			{
				if (position == TDataLabelPosition.Below)
					position = TDataLabelPosition.Above;
				else if (position == TDataLabelPosition.Above)
					position = TDataLabelPosition.Below;
			}
			

			double dir = Responses? -1: 1;
			double dirB = ButtonToolTip? -1: 1;
			double space = OnMissing ? Street2 : 0;

			switch (position)
			{
				case TDataLabelPosition.Any: 
					LoadPlugins(OnMissing, Street2, AgeSpecified, EventBus, Responses, dir);
					// Any first places the label as the default case does. It then replaces the
					// anchor with the result of FloatToInteger, computed from the three rectangles
					// and both direction signs.
					AgeSpecified.COMMITTING = CountedTagger.FloatToInteger(BaseAddTask, Tasklist, HasParams, GetRealObject(AgeSpecified.COMMITTING.WindowsDash), AgeSpecified.UpperBounds, dir, dirB, false);
					break;
				case TDataLabelPosition.Center:
					// Center moves down by half of Street2, but only when OnMissing is set.
					AgeSpecified.COMMITTING = new SimpleQuery(new TUIRectangle(EventBus.X, EventBus.Y + space/2, 0, 0));
					AgeSpecified.Thisadjust = OuterDest.TitleBar;
					AgeSpecified.InitObject = Win32Point.FileExists;
					break;
				case TDataLabelPosition.Above:
					AgeSpecified.COMMITTING = new SimpleQuery(new TUIRectangle(EventBus.X, EventBus.Y - 5, 0, 0));
					AgeSpecified.Thisadjust = OuterDest.TitleBar;
					AgeSpecified.InitObject = Win32Point.RPRealmUri;
					break;
				case TDataLabelPosition.Below:
					AgeSpecified.COMMITTING = new SimpleQuery(new TUIRectangle(EventBus.X, EventBus.Y + 5, 0, 0));
					AgeSpecified.Thisadjust = OuterDest.TitleBar;
					AgeSpecified.InitObject = Win32Point.StateUnfocused;
					break;
				case TDataLabelPosition.Left:
					AgeSpecified.COMMITTING = new SimpleQuery(new TUIRectangle(EventBus.X - 5, EventBus.Y, 0, 0));
					AgeSpecified.Thisadjust = OuterDest.DwReserved1;
					AgeSpecified.InitObject = Win32Point.FileExists;
					break;
				case TDataLabelPosition.Right:
					AgeSpecified.COMMITTING = new SimpleQuery(new TUIRectangle(EventBus.X + 5, EventBus.Y, 0, 0));
					AgeSpecified.Thisadjust = OuterDest.AddAccessor;
					AgeSpecified.InitObject = Win32Point.FileExists;
					break;
				default: 
					LoadPlugins(OnMissing, Street2, AgeSpecified, EventBus, Responses, dir);
					break;
            }
		}

		/// <summary>
		/// Default label placement. With TheImage set, the label is centred and moved down by half
		/// of OptionValues. Otherwise it is 5 units to the side given by PreviousLevel, with the
		/// alignment chosen by SerializerType. For example, PreviousLevel -1 gives X-5 with
		/// DwReserved1, matching the Left case.
		/// </summary>
		private static void LoadPlugins(bool TheImage, double OptionValues, ContainsADest ByteProperty, TPointF Usings, bool SerializerType, double PreviousLevel)
		{
			double space = TheImage ? OptionValues : 0;
			double offset = TheImage ? 0 : 5 * PreviousLevel;
			ByteProperty.COMMITTING = new SimpleQuery(new TUIRectangle(Usings.X + offset, Usings.Y + space / 2, 0, 0));
            if (TheImage)
            {
				ByteProperty.Thisadjust = OuterDest.TitleBar;
			}
			else if (SerializerType)
            {
				ByteProperty.Thisadjust = OuterDest.DwReserved1;
			}
			else
            {
				ByteProperty.Thisadjust = OuterDest.AddAccessor;
			}

			ByteProperty.InitObject = Win32Point.FileExists;
		}

		#endregion Common
	}
	#endregion Bar
}
