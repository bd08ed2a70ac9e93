/*
 * Draws chart decorations over plotted series points (error bars, drop lines, high-low lines,
 * up/down bars and single lines) and works out where a data label is anchored relative to a point.
 * Data values become drawing coordinates by scaling against an axis range (SystemLogger minus
 * Encoders) and the plot rectangle. Each drawing step gets a pen (and, for bars, a brush) from
 * HttpUrl3 or SetTextLines inside a using block and hands coordinates to ApplyRules or
 * RepeatSimple on the OpenIdHelper. IListContains gathers per-index lowest and highest points
 * across series into a shared ResponseIds, and EndOpWithCatch then draws lines between them.
 */
namespace FlexCel.Render {
using System;
using FlexCel.Core;

internal partial class OrderStatusDto: MvxApplication
	{
/// <summary>
/// Clamps the index into the array's range before reading, so an out-of-range request returns the
/// nearest end point. With four points, index 7 returns Questions[3] and index -2 returns
/// Questions[0].
/// </summary>
static TPointF GetStringIndex(TPointF[] Questions, int CallCount)
			{
				if (CallCount < 0) CallCount = 0;
				if (CallCount >= Questions.Length)  CallCount = Questions.Length - 1;
				return Questions[CallCount];
			}


		/// <summary>
		/// Returns the straight-line distance between two points after clamping both indices into
		/// range. It returns 0 when either point is flagged in Booking.
		/// </summary>
		static double FixObjectType(TPointF[] Mention, bool[] Booking, int MeetingInfo, int GotDefault)
			{
				if (MeetingInfo < 0)  MeetingInfo = 0;
				if (GotDefault < 0) GotDefault = 0;
				if (MeetingInfo >= Mention.Length)  MeetingInfo = Mention.Length - 1;
				if (GotDefault >= Mention.Length)  GotDefault = Mention.Length - 1;
				if (Booking != null)
				{
					if (Booking[MeetingInfo] || Booking[GotDefault])
						return 0;
				}

				return Math.Sqrt(Math.Pow(Mention[MeetingInfo].X - Mention[GotDefault].X, 2) + Math.Pow(Mention[MeetingInfo].Y - Mention[GotDefault].Y, 2));
			}
			
			
			/// <summary>
			/// Draws the horizontal and the vertical error bars for every point that is not
			/// skipped. A point is skipped when its Flushes entry is negative or its Saturation
			/// flag is set. Nothing is drawn when there are no points or when neither error-bar set
			/// is given.
			/// </summary>
			private void Permute(TUIRectangle InstructFile, BundleObject AverageColor, BundleObject Warning, OpenIdHelper IsOverridable, TPointF[] StreetName, bool[] Saturation, TChartErrorBars Spaces, TChartErrorBars UniversalTime, int[] Flushes)
			{
				if (StreetName == null) return;
				if (Spaces == null && UniversalTime == null) return;

				for (int CallCount = 0; CallCount < StreetName.Length; CallCount++)
				{
					if (Flushes[CallCount] < 0) continue;
					if (Saturation != null && Saturation[CallCount]) continue;

					double OmitRow = AverageColor.SystemLogger - AverageColor.Encoders;
					// Pixels per data unit on the horizontal axis. This is 0 when the axis range
					// is empty, which avoids a division by zero. For example, a width of 100 over
					// a range of 0..10 gives 10.
					double ScrollOption = (OmitRow == 0) ? 0: InstructFile.Width / OmitRow;
					ToUrlPart(InstructFile.Left, AverageColor, Warning, IsOverridable, StreetName[CallCount], Spaces, TChartErrorBarDirection.Horizontal, Flushes[CallCount], ScrollOption);

					double ReverseQueryParam = Warning.SystemLogger - Warning.Encoders;
					// The vertical scale is passed negated, so larger values end up at smaller Y.
					// For example, a height of 200 over a range of 0..10 gives -20.
					double LongestUrl = (ReverseQueryParam == 0) ? 0 : InstructFile.Height / ReverseQueryParam;
					ToUrlPart(InstructFile.Top, AverageColor, Warning, IsOverridable, StreetName[CallCount], UniversalTime, TChartErrorBarDirection.Vertical, Flushes[CallCount], -LongestUrl);
				}
			}

		/// <summary>
		/// Draws one error bar for a single point along one direction. It uses Venues as the signed
		/// scale and AuthorSummary as the rectangle's left or top edge. Dynamic indexes the plus
		/// and minus value arrays.
		/// </summary>
		private void ToUrlPart(double AuthorSummary, BundleObject ReadMode, BundleObject SkipFrames, OpenIdHelper LanguageVendor, TPointF DesiredXPos, TChartErrorBars FormId, TChartErrorBarDirection CaretOffset, int Dynamic,double Venues)
			{
				if (FormId == null) return;
				if (FormId.ValuesPlus == null || Dynamic >= FormId.ValuesPlus.Length) return;

				using (TUIPen ScrollTimer = HttpUrl3(FormId.LineOptions, LeafCmplx32.RelockedData, true))
				{
					// By default the bar is centred on the point's own coordinate along the bar's
					// direction.
					double AppleTV = (CaretOffset == TChartErrorBarDirection.Horizontal) ? DesiredXPos.X : DesiredXPos.Y;
					//error bars are relative to the data, so we need to add the distance to that data on the real axis, not on the negative.
					if (FormId.ErrorType == TChartErrorBarErrorType.StdDev)
					{
						// For standard-deviation bars, the centre moves to StdAvg mapped onto the
						// axis. Horizontally, with Left 30, min 0 and scale 10, a StdAvg of 4
						// gives 70. Vertically, with Top 50, max 10 and scale -20, it gives 50 -
						// (10-4)*(-20) = 170.
						if (CaretOffset == TChartErrorBarDirection.Horizontal)
							AppleTV = AuthorSummary + (-ReadMode.Encoders + FormId.StdAvg) * Venues;
						else 
							AppleTV = AuthorSummary - (SkipFrames.SystemLogger - FormId.StdAvg) * Venues;
					}
					// LoadWbsStr becomes the minus end of the bar and AppleTV becomes the plus
					// end. Both start at the centre.
					double LoadWbsStr = AppleTV;
					
					switch (FormId.BarType)
					{
						case TChartErrorBarBarType.None:
							return;
						case TChartErrorBarBarType.Both:
							// Each end moves by its value times the signed scale. A plus value of
							// 2 with scale -20 moves the plus end up by 40.
							AppleTV += FormId.ValuesPlus[Dynamic] * Venues;
							LoadWbsStr -= FormId.ValuesMinus[Dynamic] * Venues;
							break;
						case TChartErrorBarBarType.Plus:
							AppleTV += FormId.ValuesPlus[Dynamic] * Venues;
							break;
						case TChartErrorBarBarType.Minus:
							LoadWbsStr -= FormId.ValuesMinus[Dynamic] * Venues;
							break;
						default:
							return;
					}

					// A non-finite end, for example from an infinite scale, would make an unusable
					// line, so the bar is dropped.
					if (double.IsNaN(LoadWbsStr) ||double.IsInfinity(LoadWbsStr)) return;
					if (double.IsNaN(AppleTV) ||double.IsInfinity(AppleTV)) return;

					if (CaretOffset == TChartErrorBarDirection.Horizontal)
					{
						// A horizontal bar stays at the point's Y and spans between the two X
						// ends.
						LanguageVendor.ApplyRules(ReadMode, SkipFrames, ScrollTimer, LoadWbsStr, DesiredXPos.Y, AppleTV, DesiredXPos.Y);
						if (FormId.IsTShaped)
						{
							if (FormId.BarType == TChartErrorBarBarType.Minus || FormId.BarType == TChartErrorBarBarType.Both)
								LanguageVendor.ApplyRules(ReadMode, SkipFrames, ScrollTimer, LoadWbsStr, DesiredXPos.Y + 2.25, LoadWbsStr, DesiredXPos.Y - 2.25);
							if (FormId.BarType == TChartErrorBarBarType.Plus || FormId.BarType == TChartErrorBarBarType.Both)
								LanguageVendor.ApplyRules(ReadMode, SkipFrames, ScrollTimer, AppleTV, DesiredXPos.Y + 2.25, AppleTV, DesiredXPos.Y - 2.25);
						}
					}
					else
					{
						// A vertical bar stays at the point's X and spans between the two Y ends.
						LanguageVendor.ApplyRules(ReadMode, SkipFrames, ScrollTimer, DesiredXPos.X, LoadWbsStr, DesiredXPos.X, AppleTV);
						if (FormId.IsTShaped) 
						{
							if (FormId.BarType == TChartErrorBarBarType.Minus || FormId.BarType == TChartErrorBarBarType.Both)
								LanguageVendor.ApplyRules(ReadMode, SkipFrames, ScrollTimer, DesiredXPos.X + 2.25, LoadWbsStr, DesiredXPos.X - 2.25, LoadWbsStr);
							if (FormId.BarType == TChartErrorBarBarType.Plus || FormId.BarType == TChartErrorBarBarType.Both)
								LanguageVendor.ApplyRules(ReadMode, SkipFrames, ScrollTimer, DesiredXPos.X + 2.25, AppleTV, DesiredXPos.X - 2.25, AppleTV);
						}
					}
				}
			}


		/// <summary>
		/// Draws a drop line from each point straight down or up to the Y given in NotEqual.
		/// Nothing is drawn when the drop-bar settings have no drop-line format.
		/// </summary>
		private void SetTitle(OpenIdHelper InnerFormat, TPointF[] CanceledText, TChartDropBars LongCaption, BundleObject Recipient, BundleObject IsDead, double NotEqual)
			{
				if (LongCaption.DropLines == null) return;
				using (TUIPen BudgetValue = HttpUrl3(LongCaption.DropLines, LeafCmplx32.Extractor, false))
				{
					for (int CallCount = 0; CallCount < CanceledText.Length; CallCount++)
					{
						InnerFormat.ApplyRules(Recipient, IsDead, BudgetValue, CanceledText[CallCount].X, CanceledText[CallCount].Y, CanceledText[CallCount].X, NotEqual);
					}
				}
			}
			
		/// <summary>
		/// Draws one line between two points using the given line options. It does nothing when no
		/// options are given.
		/// </summary>
		private void Unprotect(OpenIdHelper LastEventId, TPointF Finders, TPointF Nonces, ChartLineOptions AssistantLogo, BundleObject AppGuid, BundleObject IsGranted)
		{
			if (AssistantLogo == null) return;
			using (TUIPen SelectedValue = HttpUrl3(AssistantLogo, LeafCmplx32.LogEnabled, false))
			{
				LastEventId.ApplyRules(AppGuid, IsGranted, SelectedValue, Finders.X, Finders.Y, Nonces.X, Nonces.Y);
			}
		}
			
		/// <summary>
		/// Makes sure EventType holds at least as many points as OriginalObject. A null array
		/// becomes a clone. A shorter array keeps its own entries and takes the rest from
		/// OriginalObject. For example, lengths 2 and 5 keep indices 0..1 and copy indices 2..4. A
		/// longer array is left as is.
		/// </summary>
		static void OnSetup(ref TPointF[] EventType, TPointF[] OriginalObject)
			{
				if (EventType == null) 
				{
					EventType = (TPointF[])OriginalObject.Clone();
					return;
				}
				
				if (EventType.Length < OriginalObject.Length)
				{
					TPointF[] Security = new TPointF[OriginalObject.Length];
					Array.Copy(EventType, 0, Security, 0, EventType.Length);
					Array.Copy(OriginalObject, EventType.Length, Security, EventType.Length, OriginalObject.Length - EventType.Length);
					EventType = Security;
				}
			}


		/// <summary>
		/// Folds one series into the running per-index extremes. RootType keeps the point with the
		/// smallest Y and Bytes keeps the point with the largest Y. A true NormMultipler entry
		/// marks a slot with no value yet, so the next visible point overwrites it unconditionally.
		/// </summary>
		static void IListContains(TPointF[] IsStartTag, ResponseIds Param1, bool[] OutputFiles, TChartDropBars NonceLength)
			{
				if (IsStartTag == null || IsStartTag.Length == 0) return;
				// On the first call the extremes are clones of this series. The slots therefore
				// count as filled, except hidden points, whose flags are copied from OutputFiles
				// so that a later series can fill them.
				if (Param1.NormMultipler == null)
					if (OutputFiles == null)
						Param1.NormMultipler = new bool[IsStartTag.Length];
					else
						Param1.NormMultipler = (bool[])OutputFiles.Clone();

				OnSetup(ref Param1.Bytes, IsStartTag);
				OnSetup(ref Param1.RootType, IsStartTag);

				// Flag arrays are grown with false entries. The matching new extreme slots were
				// just filled from IsStartTag by OnSetup.
				if (OutputFiles != null && Param1.NormMultipler.Length < OutputFiles.Length)
				{
					bool[] NumCalls = new bool[OutputFiles.Length];
					Array.Copy(Param1.NormMultipler, 0, NumCalls, 0, Param1.NormMultipler.Length);
					Param1.NormMultipler = NumCalls;
				}

				if (Param1.NormMultipler.Length < IsStartTag.Length)
				{
					bool[] FilterConstants = new bool[IsStartTag.Length];
					Array.Copy(Param1.NormMultipler, 0, FilterConstants, 0, Param1.NormMultipler.Length);
					Param1.NormMultipler = FilterConstants;
				}


				Param1.MaxRetries = NonceLength;
				
				for (int CallCount = 0; CallCount < IsStartTag.Length; CallCount++)
				{
					// Hidden points leave the extremes and their flags unchanged.
					if (OutputFiles != null && OutputFiles[CallCount]) continue;
					if (Param1.NormMultipler[CallCount] || IsStartTag[CallCount].Y < Param1.RootType[CallCount].Y)
					{
						Param1.RootType[CallCount].Y = IsStartTag[CallCount].Y;
						Param1.RootType[CallCount].X = IsStartTag[CallCount].X;
					}
					
					if (Param1.NormMultipler[CallCount] || IsStartTag[CallCount].Y > Param1.Bytes[CallCount].Y)
					{
						Param1.Bytes[CallCount].Y = IsStartTag[CallCount].Y;
						Param1.Bytes[CallCount].X = IsStartTag[CallCount].X;
					}
					
					Param1.NormMultipler[CallCount] = false;
				}
			}


		/// <summary>
		/// Draws a high-low line from RootType to Bytes at each index that has received a value. It
		/// returns early unless high-low line settings exist and the three accumulated arrays have
		/// equal lengths.
		/// </summary>
		private void EndOpWithCatch(OpenIdHelper FacebookName, ResponseIds MethodHandle, BundleObject PairwiseUnique, BundleObject IsInNativeCode)
		{
			if (MethodHandle.MaxRetries == null || MethodHandle.MaxRetries.HiLoLines == null) return;
			if (MethodHandle.RootType.Length != MethodHandle.Bytes.Length) return;
			if (MethodHandle.RootType.Length != MethodHandle.NormMultipler.Length) return;
				
			using (TUIPen CreditsOrNot = HttpUrl3(MethodHandle.MaxRetries.HiLoLines, LeafCmplx32.EndLineKey, false))
			{
				for (int index = 0; index < MethodHandle.Bytes.Length; index++)
				{
					if (MethodHandle.NormMultipler[index]) continue;
					FacebookName.ApplyRules(PairwiseUnique, IsInNativeCode, CreditsOrNot, MethodHandle.RootType[index].X, MethodHandle.RootType[index].Y, MethodHandle.Bytes[index].X, MethodHandle.Bytes[index].Y);
				}
			}
		}

		/// <summary>
		/// Draws an up/down bar between the AsyncWriter and StagedEvents points at each index not
		/// flagged in CancelOrder. The loop stops at the first index that StagedEvents lacks.
		/// </summary>
		private void GetMessageImpl(OpenIdHelper MouseSelection, ResponseIds WindowSettings, BundleObject BaseURI, BundleObject ClrType)
			{
				if (WindowSettings.MaxRetries == null) return; 
				if (WindowSettings.AsyncWriter == null || WindowSettings.StagedEvents == null) return;

				for (int CallCount = 0; CallCount < WindowSettings.AsyncWriter.Length; CallCount++)
				{
					if (WindowSettings.CancelOrder != null && WindowSettings.CancelOrder[CallCount]) continue;
					if (CallCount >= WindowSettings.StagedEvents.Length) return;
					bool SubOption = WindowSettings.AsyncWriter[CallCount].Y > WindowSettings.StagedEvents[CallCount].Y;
					// UpBar is used when the AsyncWriter point has the larger Y, and DownBar
					// otherwise. A missing format for the chosen bar means nothing is drawn at
					// that index.
					TChartOneDropBar UrlDefsParams = SubOption ? WindowSettings.MaxRetries.UpBar : WindowSettings.MaxRetries.DownBar;

					if (UrlDefsParams != null)
					{
						// This is the half-width of the bar. The gap shrinks it. For example,
						// FlagFrozen 60 with GapWidth 100 gives 60 / 2 / 2 = 15.
						double FenceUpload = WindowSettings.FlagFrozen / (1 + UrlDefsParams.GapWidth / 100) / 2;
						// The rectangle spans from the AsyncWriter X minus the half-width to the
						// StagedEvents X plus the half-width. Vertically it covers from the
						// smaller Y to the larger Y, so its height is never negative.
						TUIRectangle tslEnvObject = TUIRectangle.FromLTRB(WindowSettings.AsyncWriter[CallCount].X - FenceUpload, Math.Min(WindowSettings.AsyncWriter[CallCount].Y,
							WindowSettings.StagedEvents[CallCount].Y),
							WindowSettings.StagedEvents[CallCount].X + FenceUpload,
							Math.Max(WindowSettings.AsyncWriter[CallCount].Y, WindowSettings.StagedEvents[CallCount].Y));
						
						LeafCmplx32 Private = SubOption ? LeafCmplx32.CharUnderscore : LeafCmplx32.UrlFormatTest;

						using (TUIPen CallReturn = HttpUrl3(UrlDefsParams.Frame.LineOptions, Private, false))
						using (TUIBrush GetWordRegexMatch = SetTextLines(MouseSelection.TcpPortJson, TestModel, tslEnvObject, UrlDefsParams.Frame.FillOptions, Private, FileBlobType, false))
						{
							MouseSelection.RepeatSimple(BaseURI, ClrType, CallReturn, GetWordRegexMatch, tslEnvObject.X, tslEnvObject.Y, tslEnvObject.Width, tslEnvObject.Height);
						}
					}
				}
			}
			
			
		
		/// <summary>
		/// Picks the anchor point and alignment for a data label at VersionMajor and stores them on
		/// PopReceipt. Grocery and Weights mirror the position and the offset signs for inverted
		/// horizontal and vertical placement.
		/// </summary>
		static void BuildAnyQuery(TypeSearchMode PopReceipt, TPointF VersionMajor, TUIRectangle Targets, TUIRectangle IsRetryable, TUIRectangle RecoveryResult, bool ItemType, double DoNewLine, bool Grocery, bool Weights)
		{
				TDataLabelPosition FindAnnotation = PopReceipt.BeforeStart.LabelOptions.Position;

				// When ItemType is set and no position was chosen, the label is centred.
				if (ItemType && FindAnnotation == default(TDataLabelPosition)) FindAnnotation = TDataLabelPosition.Center;

				//Used invert x and y. This could be a bug, and might change.
				//This is a workaround for the problem mentioned in using the Invert X and Y lables.xlsx sample. 
				if (Grocery)
				{
					if (FindAnnotation == TDataLabelPosition.Right) FindAnnotation = TDataLabelPosition.Left;
					else if (FindAnnotation == TDataLabelPosition.Left) FindAnnotation = TDataLabelPosition.Right;
				}

				if (Weights)
				{
					if (FindAnnotation == TDataLabelPosition.Below) FindAnnotation = TDataLabelPosition.Above;
					else if (FindAnnotation == TDataLabelPosition.Above) FindAnnotation = TDataLabelPosition.Below;
				}

				// These signs flip the offset direction passed on for automatic placement when an
				// axis is inverted.
				double PromoFactor = Grocery ? -1 : 1;
				double Mmyyyy = Weights ? -1 : 1;
	
				switch (FindAnnotation)
				{
					case TDataLabelPosition.Any:
						// For automatic placement, a default anchor is set first and
						// TestSaturation then adjusts it against the three rectangles.
						AcceptHostKey(ItemType, DoNewLine, PopReceipt, VersionMajor, Grocery, PromoFactor);
						PopReceipt.Opcast = UrlNewTarget.TestSaturation(Targets, IsRetryable, RecoveryResult, CreateBehavior(PopReceipt.Opcast.OriginalChain), PopReceipt.BeforeStart, PromoFactor, Mmyyyy, false);
						break;
					case TDataLabelPosition.Center:
						// When ItemType is set, the centre moves down by half of DoNewLine. For
						// example, 20 moves it down by 10.
						double PhotosOnly = ItemType ? DoNewLine : 0;
						PopReceipt.Opcast = new DatabaseRunner(new TUIRectangle(VersionMajor.X, (VersionMajor.Y + PhotosOnly / 2), 0, 0));
						PopReceipt.Inherited = MetricsLevel.FlagVirtual;
						PopReceipt.BaseMethod = HmacComparer.DumpRequest2;
						break;
					case TDataLabelPosition.Above:
						// Above, Below, Left and Right anchor the label 5 units away from the
						// point on that side.
						PopReceipt.Opcast = new DatabaseRunner(new TUIRectangle(VersionMajor.X, VersionMajor.Y - 5, 0, 0));
						PopReceipt.Inherited = MetricsLevel.FlagVirtual;
						PopReceipt.BaseMethod = HmacComparer.UserActivities;
						break;
					case TDataLabelPosition.Below:
						PopReceipt.Opcast = new DatabaseRunner(new TUIRectangle(VersionMajor.X, (VersionMajor.Y + 5), 0, 0));
						PopReceipt.Inherited = MetricsLevel.FlagVirtual;
						PopReceipt.BaseMethod = HmacComparer.Libexec;
						break;
					case TDataLabelPosition.Left:
						PopReceipt.Opcast = new DatabaseRunner(new TUIRectangle(VersionMajor.X - 5, VersionMajor.Y, 0, 0));
						PopReceipt.Inherited = MetricsLevel.SnapshotHeader;
						PopReceipt.BaseMethod = HmacComparer.DumpRequest2;
						break;
					case TDataLabelPosition.Right:
						PopReceipt.Opcast = new DatabaseRunner(new TUIRectangle(VersionMajor.X + 5, VersionMajor.Y, 0, 0));
						PopReceipt.Inherited = MetricsLevel.DoubleOBjNull;
						PopReceipt.BaseMethod = HmacComparer.DumpRequest2;
						break;
					default:
						AcceptHostKey(ItemType, DoNewLine, PopReceipt, VersionMajor, Grocery, PromoFactor);
						break;
				}
			}
		
		/// <summary>
		/// Anchors a label offset from DateOfBirth by 15 units times Servers, scaled by LogLevel
		/// along X and by CaretBrush along Y. For example, with Servers 1, LogLevel 0 and
		/// CaretBrush 1, the anchor sits 15 units above the point.
		/// </summary>
		static void ModifyBy(TypeSearchMode ProfileValues, TPointF DateOfBirth, TUIRectangle MsGraphToken, TUIRectangle ActiveText, TUIRectangle ChildRules, double CaretBrush, double LogLevel, double Servers)
			{
				TDataLabelPosition LabelPos = ProfileValues.BeforeStart.LabelOptions.Position;
				double AllowCorruptMessage = 15 * Servers;
				double SidButtonResId = DateOfBirth.X - AllowCorruptMessage * LogLevel;
				double BuildValues = DateOfBirth.Y - AllowCorruptMessage * CaretBrush;

				//For error bars and trend lines we don't care about the passed origin rectangle size. We could restrict the space,
				//but that would normally sqeeze the text. We should extend the space instead if possible.
				ProfileValues.Opcast = new DatabaseRunner(new TUIRectangle(SidButtonResId, BuildValues, 0, 0));
				ProfileValues.Inherited = MetricsLevel.FlagVirtual;
				ProfileValues.BaseMethod = HmacComparer.DumpRequest2;

				// Only automatic positioning refines the fixed anchor through TestSaturation, with
				// no sign flips.
				if (LabelPos == TDataLabelPosition.Any)
				{
					ProfileValues.Opcast = UrlNewTarget.TestSaturation(MsGraphToken, ActiveText, ChildRules, CreateBehavior(ProfileValues.Opcast.OriginalChain), ProfileValues.BeforeStart, 1, 1, false);
				}
			}
			
		/// <summary>
		/// Sets the fallback label anchor. With FillSelection it sits at the point, shifted down by
		/// half of TestValue. Otherwise it sits 5 units to one side, with ConcreteType giving the
		/// side: -1 moves it left.
		/// </summary>
		static void AcceptHostKey(bool FillSelection, double TestValue, TypeSearchMode CodeColumn, TPointF Splorg, bool AllPlans, double ConcreteType)
			{
				double URLDefMap = FillSelection ? TestValue : 0; //width

				double testKey = FillSelection ? 0 : 5 * ConcreteType; //horizontal, left
				CodeColumn.Opcast = new DatabaseRunner(new TUIRectangle(Splorg.X + testKey, Splorg.Y + URLDefMap / 2, 0, 0));
				// The alignment depends on the shift. A centred anchor gets FlagVirtual. A
				// sideways anchor gets SnapshotHeader when AllPlans is set, and DoubleOBjNull
				// otherwise.
				if (FillSelection)
					CodeColumn.Inherited = MetricsLevel.FlagVirtual;
				else if (AllPlans)
					CodeColumn.Inherited = MetricsLevel.SnapshotHeader;
				else CodeColumn.Inherited = MetricsLevel.DoubleOBjNull;
				CodeColumn.BaseMethod = HmacComparer.DumpRequest2;
			}
	}
}
