using System;
using System.IO;
using FlexCel.Core;
using System.Globalization;
using System.Runtime.InteropServices;
#if (WPF)
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Image = System.Windows.Controls.Image;
using System.Windows.Documents;
#elif (COCOA)
using System.Drawing;
using CoreGraphics;
using UIKit;
#elif (ANDROID)
using Android.Graphics;
using Android.Text;
#else
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
#endif

namespace FlexCel.Render
{
	#region JTokenType
	internal partial class JTokenType: BranchingType
	{
		#region Private Methods
		private void ForSourceType(int LastName1, int UpPtrTtms, int TestAccuracy, int HostnameResolver, TUIRectangle ILogInCode, TUIRectangle TreeCode, FakeRegistry OutstandShippedUntilCandied, bool TrialPeriodStrip, bool HeaderCount, UrlModel OverallEncoding, SavedAdorner AlwaysIncludeMin)
		{
			double Margin = IsSingleton.CellMarginFactor * Finder * FinishButton / 100;
			bool MetaData = false;
			bool HrVariantType = false;
			THFlxAlignment ExcelCode = THFlxAlignment.general;
			TVFlxAlignment QueryForm = TVFlxAlignment.bottom;
			double ItemsTo = 0;
			bool AttachedClient = false;
			bool UrlSessions = false;
			double NoteData = 0;
			TUIColor ForColor = Colors.Black;
			TFlxFont SrState = PerfCounter.GetDefaultFont;
			FubuMode TestUrls = new FubuMode(TFlxFontStyles.None);
			EnumContainer CtError = EnumContainer.NextLocalIndex;
			FlowBranching WeekDay = FlowBranching.OffColumnStart;
			double NotFoundResult = 0;
			double Indentation = 0;
			bool ShrinkToFit = false;
			TRichString ClientId = new TRichString();
			TFlxReadingOrder LabelMasking = TFlxReadingOrder.Context;

			if (PerfCounter == null) return;

			bool OnColumnStart = false;

			TAdaptativeFormats Mobibook = null;
			bool StrToLongMinFlag = false;

			if (LastName1 > 0 && UpPtrTtms > 0)
			{
				TXlsCellRange ISubject = GetCommit(UpPtrTtms, LastName1, out StrToLongMinFlag);

				if (StrToLongMinFlag && HeaderCount) return;

				if (!StrToLongMinFlag && ISubject.Right > LastName1 && OutstandShippedUntilCandied != null)
					for (int DifferentDS = LastName1; DifferentDS < ISubject.Right; DifferentDS++)
						OutstandShippedUntilCandied[TFChunkReader.AbortCopyImpl(UpPtrTtms, DifferentDS)] = null;

				if (MaxCopyTime)
				{
					if (ISubject.Left != ISubject.Right) ILogInCode.Width = IsXmlType(ISubject.Left, ISubject.Right + 1);
					if (LastName1 < ISubject.Right) ILogInCode.X -= IsXmlType(LastName1 + 1, ISubject.Right + 1);
				}
				else
				{
					if (LastName1 > ISubject.Left) ILogInCode.X -= IsXmlType(ISubject.Left, LastName1);
					if (ISubject.Left != ISubject.Right) ILogInCode.Width = IsXmlType(ISubject.Left, ISubject.Right + 1);
				}

				if (UpPtrTtms > ISubject.Top) ILogInCode.Y -= UnBind(ISubject.Top, UpPtrTtms);
				if (ISubject.Top != ISubject.Bottom) ILogInCode.Height = UnBind(ISubject.Top, ISubject.Bottom + 1);


				if (LastName1 > ISubject.Left || UpPtrTtms > ISubject.Top)
				{
					ForSourceType(ISubject.Left, ISubject.Top, TestAccuracy, HostnameResolver, ILogInCode, TreeCode, OutstandShippedUntilCandied, TrialPeriodStrip, HeaderCount, OverallEncoding, AlwaysIncludeMin);
					return;
				}

				#region CellSetup
				var U = TestId(UpPtrTtms, LastName1);

				var Formula = U as TFormula;
				if (Formula != null)
				{
					if (AllGraphs) U = Formula.Text;
					else U = TExcelTypes.IsSpacing(Formula.Result); 
				}

				TDrawingConditionalFormat AutomationID;
				TFlxFormat XF = ReadMethods(UpPtrTtms, LastName1, StrToLongMinFlag, TrialPeriodStrip, out AutomationID);

				LabelMasking = XF.ReadingOrder;

				TestFindType(U, XF, ref HrVariantType, ref NotFoundResult, ref CtError);			
				MetaData = XF.WillWrap;
				if (!HrVariantType && MetaData && !FlexCel.Core.Router3.TestSizeAndAll(XF.Format, '\n')) MetaData = false; //Added the !HrVariantType, to support <span align='right'>.
				ForColor = XF.Font.Color.ToColor(IsSingleton, Colors.Black);

				SrState = (TFlxFont)XF.Font.Clone();
				if (TrialPeriodStrip && !Flickr) CheckCounts(IsSingleton, XF, AutomationID, SrState, ILogInCode, Margin, out NoteData, out AttachedClient);

				TestUrls = new FubuMode(XF.Font.Style);
				ItemsTo = HeaderKeyPress(XF.Rotation, out UrlSessions, MaxCopyTime);

				ShrinkToFit = XF.ShrinkToFit && !XF.WillWrap;

				ExcelCode = XF.HAlignment;
				InvokeCompiler(ExcelCode, ref CtError, out OnColumnStart);

				QueryForm = XF.VAlignment;
                Enqueue(QueryForm, ItemsTo, ref WeekDay);


				bool IsNumber;
				bool IsDateTime;
                ClientId = TFlxNumberFormat.FormatValue(U, XF.Format, ref ForColor, PerfCounter, out IsNumber, out IsDateTime, out Mobibook);

				if (Mobibook != null && !Mobibook.IsEmpty) ClientId = new TRichString(Mobibook.ApplySeparators(ClientId.ToString()));
				ClientId = InsertPosition.VisitChildren(ClientId, RememberMeText, XF.ReadingOrder, Redirect302);


				if (XF.Indent != 0)
				{
					Indentation = XF.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(IsSingleton) * 0.743;
					switch (IsSingleton.CellIndentationRendering)
					{
						case TCellIndentationRendering.ScaleIndentationWithPrintScale:
							Indentation *= FinishButton;
							break;

						case TCellIndentationRendering.DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings:
							if (IsSingleton.PrintHeadings) Indentation *= FinishButton;
							break;
					}
				}

				#endregion
			}

			#region BlankCells
			if (LastName1 == 0 && UpPtrTtms > 0 && !IsSingleton.GetAutoRowHeight(UpPtrTtms))
			{
				SrState.Style |= TFlxFontStyles.Bold;
				ForColor = Colors.Navy;
			}

			if (LastName1 == 0 || UpPtrTtms == 0)
			{
				CtError = EnumContainer.AmOrPm;
				if (UpPtrTtms == 0 && LastName1 != 0) ClientId = OnTextEntered(LastName1);
				else if (UpPtrTtms != 0) ClientId = GetSignature(UpPtrTtms);
			}
			#endregion


			if (GetCollection(UpPtrTtms, LastName1))
			{
				if (OverallEncoding != UrlModel.Dispatcher)
				{
					int AselectedRow = PerfCounter.ColToIndex(UpPtrTtms, LastName1) - 1;
					while (AselectedRow > 0 && GetCollection(UpPtrTtms, PerfCounter.ColFromIndex(UpPtrTtms, AselectedRow))) AselectedRow--;

					if (AselectedRow > 0)
					{
						int UpperRow = PerfCounter.ColFromIndex(UpPtrTtms, AselectedRow);

						if (IsNotDynamic(UpPtrTtms, UpperRow))
						{
							double AvailableContent;
							double ResultCript;
							CreateUser(LastName1, ref ILogInCode, UpperRow, out AvailableContent, out ResultCript);
                            ForSourceType(UpperRow, UpPtrTtms, TestAccuracy, HostnameResolver, TUIRectangle.FromLTRB(AvailableContent, ILogInCode.Top, ResultCript, ILogInCode.Bottom), TreeCode, OutstandShippedUntilCandied, TrialPeriodStrip, HeaderCount, OverallEncoding, AlwaysIncludeMin);
						}
					}
                }

                if (OverallEncoding != 0)
                {
                    int FSelectedRow = PerfCounter.ColToIndex(UpPtrTtms, LastName1);
                    while (FSelectedRow > 0 && FSelectedRow <= PerfCounter.ColCountInRow(UpPtrTtms) && GetCollection(UpPtrTtms, PerfCounter.ColFromIndex(UpPtrTtms, FSelectedRow))) FSelectedRow++;

                    if (FSelectedRow > 0 && FSelectedRow <= PerfCounter.ColCountInRow(UpPtrTtms))
                    {
                        int DisplayerRow = PerfCounter.ColFromIndex(UpPtrTtms, FSelectedRow);

                        if (MinPowers(UpPtrTtms, DisplayerRow))
                        {
                            double AnalyzeBehaviors;
                            double RewriteBehaviors;
                            CreateUser(LastName1, ref ILogInCode, DisplayerRow, out AnalyzeBehaviors, out RewriteBehaviors);
                            ForSourceType(DisplayerRow, UpPtrTtms, TestAccuracy, HostnameResolver, TUIRectangle.FromLTRB(AnalyzeBehaviors, ILogInCode.Top, RewriteBehaviors, ILogInCode.Bottom), TreeCode, OutstandShippedUntilCandied, TrialPeriodStrip, HeaderCount, OverallEncoding, AlwaysIncludeMin);
                        }
                    }
                }

				return;
			}

			TUIRectangle Rect = NoteData > 0 ? new TUIRectangle(ILogInCode.Left + NoteData, ILogInCode.Top, ILogInCode.Width - NoteData, ILogInCode.Height) : ILogInCode;

			if (TrialPeriodStrip && AlwaysIncludeMin == 0) TableHeap.TagCellBegin(HostnameResolver, TestAccuracy);
			if (!AttachedClient) 
			{
				var RStr = new TTextAndUnicodeInfo(ClientId, LabelMasking);
				TestOneBinary (PerfCounter, TableHeap, ModuleRef, FinishButton, RememberMeText, this, LastName1, UpPtrTtms, ref Rect, ref TreeCode, OutstandShippedUntilCandied, TrialPeriodStrip, HeaderCount, 
					Margin, MetaData, OnColumnStart, ExcelCode, QueryForm, ItemsTo, UrlSessions, SrState, ref ForColor, ref TestUrls, ref CtError, WeekDay, Indentation,
					RStr, StrToLongMinFlag, HrVariantType, NotFoundResult, Mobibook, ShrinkToFit, MaxCopyTime);
			}
			if (TrialPeriodStrip && AlwaysIncludeMin == 0) TableHeap.TagContentEnd();
		}

		private void CreateUser(int LastName1, ref TUIRectangle DefaultAccents, int UpperRow, out double AvailableContent, out double ResultCript)
		{
			if (MaxCopyTime)
			{
				AvailableContent = DefaultAccents.Right - IsXmlType(LastName1, UpperRow + 1);
				ResultCript = DefaultAccents.Right - IsXmlType(LastName1, UpperRow);
			}
			else
			{
				AvailableContent = DefaultAccents.Left + IsXmlType(LastName1, UpperRow);
				ResultCript = DefaultAccents.Left + IsXmlType(LastName1, UpperRow + 1);
			}
		}

		private double Invert(double NotFoundResult, double MaxP)
		{
			if (!MaxCopyTime) return NotFoundResult;

			return MaxP - NotFoundResult;
		}

		private void CheckCounts(ExcelFile Xls, TFlxFormat XF, TDrawingConditionalFormat AutomationID, TFlxFont SrState, TUIRectangle Rect, double Margin, out double NoteData, out bool AttachedClient)
		{
			NoteData = 0;
			AttachedClient = false;

			if (AutomationID == null) return;

			if (AutomationID.DataBar.HasDataBar)
			{
				if (!AttachedClient) AttachedClient = AutomationID.DataBar.HideValues;
				SetPixel(AutomationID, Rect);
			}

			if (AutomationID.IconSet.HasIcon && XF.Rotation == 0) // do not support icons on rotated text yet =(.
			{
				if (!AttachedClient) AttachedClient = AutomationID.IconSet.HideValues;
				IsReachable(XF, AutomationID, SrState, Rect, out NoteData);
			}
		}

		private void SetPixel(TDrawingConditionalFormat SetCount, TUIRectangle CellRect)
		{
			double PuffD6 = IsSingleton.CellMarginFactor * FinishButton;

			TUIRectangle TestPluginSeVerifyNet45 = SetCount.DataBar.Rectangle;

			double ImageProducts = ((CellRect.Width) - PuffD6 * 2) * TestPluginSeVerifyNet45.Width;
			if (ImageProducts < 0) return;
			if (SetCount.DataBar.AxisColor.IsEmpty && ImageProducts == 0) return; //the width can be 0 if there is a bar axis at the end of the bar.

			double LeftOfLeftNest = ((CellRect.Height) - PuffD6 * 2) * TestPluginSeVerifyNet45.Height;
			if (LeftOfLeftNest <= 0) return;


			var NewLoginToken = new TUIRectangle(CellRect.Left + PuffD6 + (((CellRect.Width) - PuffD6 * 2) * TestPluginSeVerifyNet45.Left),
				CellRect.Top + PuffD6 + (((CellRect.Height) - PuffD6 * 2) * TestPluginSeVerifyNet45.Top),
				ImageProducts, LeftOfLeftNest);

			TableHeap.SetClipReplace(CellRect);
			if (ImageProducts > 0) //sometimes no border or no fill
			{
                using (TUIPen BarPen = DefineConstant(SetCount.DataBar.BorderColor))
				using (TUIBrush TheFill = MakeOptions(NewLoginToken, SetCount.DataBar.FillColor, SetCount.DataBar.IsGradient, SetCount.DataBar.IsRightToLeft))
				TableHeap.DrawAndFillRectangle(BarPen, TheFill, NewLoginToken.Left, NewLoginToken.Top, NewLoginToken.Width, NewLoginToken.Height);
			}

			if (!SetCount.DataBar.AxisColor.IsEmpty)
			{
				using (TUIPen AxisP = TUIPen.Create(SetCount.DataBar.AxisColor, 0.75 * FinishButton))
				{
					AxisP.DashStyle = TUIDashStyle.Dash;

					double Data = ((SetCount.DataBar.IsRightToLeft) ? SetCount.DataBar.Rectangle.Right : SetCount.DataBar.Rectangle.Left);

                    double AxisP1 = CellRect.Left + PuffD6 + (((CellRect.Width) - PuffD6 * 2) * Data);

                    TableHeap.DrawLine(AxisP, AxisP1, CellRect.Top, AxisP1, CellRect.Bottom);
				}
			}
			return;
		}

		private TUIPen DefineConstant(TUIColor SequenceName)
		{
			if (SequenceName.IsEmpty || Flickr)
				return null;

			return TUIPen.Create(SequenceName, 0.5 * FinishButton);
		}

		private TUIBrush MakeOptions(TUIRectangle NewLoginToken, TUIColor StatusCost, bool PollData, bool IsPreference)
		{
			if (StatusCost.IsEmpty) return null;

			if (PollData)
			{
				if (IsPreference)
					return TUILinearGradientBrush.Create(NewLoginToken, TUIColor.FromArgb(255, 255, 255), StatusCost, 0, false);
				else
					return TUILinearGradientBrush.Create(NewLoginToken, StatusCost, TUIColor.FromArgb(255, 255, 255), 0, false);
			}
			else
				return TUISolidBrush.Create(StatusCost);
		}

		private void IsReachable(TFlxFormat IDebugName, TDrawingConditionalFormat SetWatchesText, TFlxFont SupportedUris, TUIRectangle NewGuests, out double TestDescribes)
		{
			var HighlightsEffect = ModuleRef.LoadPublicKey(SupportedUris, FinishButton);
			double RenderingMargin = IsSingleton.CellMarginFactor * FinishButton * 1.5;

			double WithTextInOtherCategories = TableHeap.MeasureString(TTextAndUnicodeInfo.Mg, HighlightsEffect, null).Height - 2 * RenderingMargin;

			double Top = NewGuests.Top + RenderingMargin;
			double Left = NewGuests.Left + RenderingMargin;

			switch (IDebugName.VAlignment)
			{
				case TVFlxAlignment.center:
					Top = (NewGuests.Top + NewGuests.Bottom - WithTextInOtherCategories) / 2;
					break;

				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
				case TVFlxAlignment.bottom:
					Top = NewGuests.Bottom - WithTextInOtherCategories - RenderingMargin;
					break;

				case TVFlxAlignment.top:
				default:
					Top = NewGuests.Top + RenderingMargin;
					break;
			}

			TableHeap.SetClipReplace(NewGuests);

			new ArrayProvider(TableHeap, FinishButton).MockIBots(new TUIRectangle(Left, Top, WithTextInOtherCategories, WithTextInOtherCategories), SetWatchesText.IconSet.Icon.IconSet, SetWatchesText.IconSet.Icon.IconNumber);
			TestDescribes = WithTextInOtherCategories + 2 * RenderingMargin;
		}
		#endregion

		#region Static Methods
		public static void TestFindType([Alias("TCellValue")] object Optional, TFlxFormat XF, ref bool UseKeyword, ref double NumberValue, ref EnumContainer TE)
		{
			var CellType = FlexCel.Core.TExcelTypes.ObjectToCellType(Optional);
			switch (CellType)
			{
				case TCellType.Bool:
					TE = EnumContainer.AmOrPm;
					return;

				case TCellType.Error:
					TE = EnumContainer.AmOrPm;
					return;

				case TCellType.String:
				case TCellType.Unknown:
					
					TRichString RS = Optional as TRichString;
					string STR;
					if (RS != null) STR = (string)RS;
					else
					{
						STR = Optional as string;
					}

					if (STR != null && FlexCel.Core.TTextAndUnicodeInfo.IsTextRightToLeft(STR, true)) TE = EnumContainer.PrivacyLink;
					else TE = EnumContainer.NextLocalIndex;

					UseKeyword = true;
					return;

				case TCellType.Number:

					if (XF.Format == null || XF.Format.Length == 0 || XF.Format == "@" || string.Equals(XF.Format, "general", StringComparison.OrdinalIgnoreCase))
						NumberValue = Convert.ToDouble(Optional, CultureInfo.CurrentCulture);

					TE = EnumContainer.PrivacyLink;
					return;

				default:
					TE = EnumContainer.PrivacyLink;
					return;
			}
		}

		internal static void Enqueue(TVFlxAlignment TVAlign, double AllDataDepth, ref FlowBranching ReserveSpot)
		{
			switch (TVAlign)
			{
				case TVFlxAlignment.top:
					ReserveSpot = FlowBranching.MaskType;
					break;

				case TVFlxAlignment.center:
					ReserveSpot = FlowBranching.LogFilePath;
					break;

				case TVFlxAlignment.bottom:
					ReserveSpot = FlowBranching.OffColumnStart;
					break;

				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					if (AllDataDepth == 0) ReserveSpot = FlowBranching.MaskType;
					break;

				default:
					break;
			}
		}

		internal static void InvokeCompiler(THFlxAlignment HorAlign, ref EnumContainer TE, out bool OnColumnStart)
		{
			OnColumnStart = false;

			switch (HorAlign)
			{
				case THFlxAlignment.left:
					TE = EnumContainer.NextLocalIndex;
					break;

				case THFlxAlignment.right:
					TE = EnumContainer.PrivacyLink;
					break;

				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					TE = EnumContainer.AmOrPm;
					break;

				case THFlxAlignment.general:
					OnColumnStart = true;
					break;

				case THFlxAlignment.fill:
				case THFlxAlignment.justify:
					break;

				default:
					break;
			}
		}


		private static Invoice SetElementName(IFlxGraphics WithInfo, UnknownType CopyToDevice, double ChildD7Client, TUIFont Flake8Config, double IsHiddenClass)
		{
			var SharedC = new TTextAndUnicodeInfo("#", TFlxReadingOrder.Context);
			double CodeFontSize;
			TUISize Globalization = LayoutRenderer.AllHeaderKeys(WithInfo, CopyToDevice, ChildD7Client, Flake8Config, SharedC, out CodeFontSize);

			int MaxAllowed = Globalization.Width == 0 ? 15 : (int)(IsHiddenClass / Globalization.Width);
			if (MaxAllowed < 0) MaxAllowed = 0;

			return new Invoice(new TTextAndUnicodeInfo(new TRichString(new string('#', MaxAllowed)), FlexCel.Core.TFlxReadingOrder.Context), false, Globalization.Width * MaxAllowed, Globalization.Height, null);
		}

		public static Invoice Equality3(IFlxGraphics Report, UnknownType ConVec, double Password, TUIFont Sub1_2, double DataForm, double Border, double Home)
		{
			if (DataForm == 0) return SetElementName(Report, ConVec, Password, Sub1_2, Border);

			var ReturnValue = new TUISize(0, 0);
			TTextAndUnicodeInfo FirstTime = null;

			int ConPos = 15;
			int ConPos2 = 0;
			while (ConPos2 <= ConPos)
			{
				int MidPoint = (ConPos + ConPos2) / 2;
				var SampleInfo = new TTextAndUnicodeInfo(new TRichString(DataForm.ToString("G" + (MidPoint + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture)), FlexCel.Core.TFlxReadingOrder.Context);
				double CodeFontSize;
				TUISize CurrOption = LayoutRenderer.AllHeaderKeys(Report, ConVec, Password, Sub1_2, SampleInfo, out CodeFontSize);

				if (CurrOption.Width > Border - 2 * Home)
					ConPos = MidPoint - 1;
				else
				{
					FirstTime = SampleInfo;
					ReturnValue = CurrOption;
					ConPos2 = MidPoint + 1;
				}
			}
			if (FirstTime == null) return SetElementName(Report, ConVec, Password, Sub1_2, Border);

			return new Invoice(FirstTime, false, ReturnValue.Width, ReturnValue.Height, null);
		}

		internal static void TestOneBinary(ExcelFile PreviousForCheckString, IFlxGraphics EnableBotCreation, UnknownType SetInterval, double Version01, bool StopFor, BranchingType SelectionType, int GlobalCapabilities, int TemporaryLog, ref TUIRectangle AttachmentName, ref TUIRectangle SecurityOperations, FakeRegistry MyServices, bool MaxCoreTime, bool Kanji, double EncodingResult,
			bool HtmlPath, bool WebUserDesired, THFlxAlignment TypingDelay, TVFlxAlignment WhiteSpace, double Timezone, bool ValueRenamed, TFlxFont Manageable, ref TUIColor ExecutedId, ref FubuMode BackgroundCheck, ref EnumContainer MaxOperations, FlowBranching TechnologyInfo, double SomDateAndAddress, TTextAndUnicodeInfo GlobalMin2, bool MoneyMode, bool StatusList, double DateToMillis, TAdaptativeFormats RefundType2, bool DestinationFlag, bool Channel)
		{
			var D12 = SetInterval.LoadPublicKey(Manageable, BackgroundCheck.GotoStatements * Version01);
			TUITextDecoration H2 = ExcelFont.ConvertTextDecoration(Manageable);

			double GlobalMin1 = System.Math.Sin(Timezone * Math.PI / 180);
			double GlobalMax = System.Math.Cos(Timezone * Math.PI / 180);
			TUISize Star;
			CallStackItem E;
			AXmlText Base;

			TAdaptativeFormats StationId = MaxCoreTime ? RefundType2 : null;
			double IsLowMobile = 1.0;
			var CoreDiscussionPermittedValues = new TUIRectangle(AttachmentName.Left + SomDateAndAddress, AttachmentName.Top, AttachmentName.Width - SomDateAndAddress, AttachmentName.Height);
			InsertPosition.TestParse(EnableBotCreation, SetInterval, Version01, CoreDiscussionPermittedValues,
				EncodingResult, HtmlPath, Timezone, ValueRenamed, GlobalMin2, D12, StationId, out Star, out E, out Base);

			if (E.Count <= 0) return;

			if (E.Count == 1  &&  (DestinationFlag || !StatusList))
			{
				double GlobalMax1 = AttachmentName.Width;
				
				if (Timezone != 0)
					GlobalMax1 = (AttachmentName.Height) / Math.Abs(GlobalMin1) - E[0].SliceOffset * GlobalMax / Math.Abs(GlobalMin1);

				if (E[0].Mottos > GlobalMax1 - 2 * EncodingResult)
				{
					if (DestinationFlag)
					{
						if (E[0].Mottos > 0) IsLowMobile = (GlobalMax1 - 2 * EncodingResult) / E[0].Mottos;
						if (IsLowMobile > 1) IsLowMobile = 1;

                        E[0].Mottos = E[0].Mottos * IsLowMobile;
                        E[0].SliceOffset = E[0].SliceOffset * IsLowMobile;

                        Star.Width = Star.Width * IsLowMobile;
                        Star.Height = Star.Height * IsLowMobile;
					}
					else
						E[0] = Equality3(EnableBotCreation, SetInterval, Version01, D12, DateToMillis, GlobalMax1, EncodingResult);
				}
			}

			double[] Standardize;
			double[] MatchType;
			var Item = InsertPosition.InsertBatch(out Standardize, out MatchType, GlobalMin2, TechnologyInfo, ref MaxOperations, SomDateAndAddress, Timezone, AttachmentName, EncodingResult, Star, WebUserDesired, ValueRenamed, GlobalMin1, GlobalMax, E, PreviousForCheckString.Linespacing, WhiteSpace, Channel);

			if ((HtmlPath || MoneyMode || DestinationFlag) && Kanji) return;

			var TempRect = new TUIRectangle(AttachmentName.Left + EncodingResult, AttachmentName.Top, AttachmentName.Width - 2 * EncodingResult, AttachmentName.Height);
			if (!HtmlPath && !MoneyMode && GlobalCapabilities >= 0 && !DestinationFlag)
				SelectionType.LongMinValue(GlobalCapabilities, TemporaryLog, MyServices, MaxOperations, ref TempRect, ref Item);


			if (MaxCoreTime)
			{
				if (GlobalMin2.Length > 0) InsertPosition.SyncUpBase(PreviousForCheckString, EnableBotCreation, SetInterval, Version01, StopFor, AttachmentName, SecurityOperations, TempRect, Item, EncodingResult, TypingDelay, WhiteSpace, Timezone, ExecutedId, BackgroundCheck, Star, E, D12, H2, Base, Standardize, MatchType, IsLowMobile);
			}
		}

		#endregion

		#region Borders
		public void LongMinValue(int RandomString, int EncodedValue, FakeRegistry TriggerName, EnumContainer KeyId, ref TUIRectangle PrepareInfo, ref TUIRectangle Hosts)
		{
			int Policy = RandomString + 1;
			EnumContainer FontProperty = (EnumContainer)(MaxCopyTime ? 0 : 2);

			if (KeyId != FontProperty && IsNotDynamic(EncodedValue, RandomString))
				while (IsValidLambda(ref Hosts, ref PrepareInfo, MaxCopyTime) && Policy < FieldMarshal.Length + TestMode && Policy >= TestMode && Policy <= FlxConsts.Max_Columns + 1 && GetCollection(EncodedValue, Policy))
				{
					if (GetImageData(EncodedValue, Policy)) break;

					double ColumnWidth = LoadModule(Policy);
					PrepareInfo.Width += ColumnWidth;

					if (MaxCopyTime) PrepareInfo.X -= ColumnWidth;

					if ((object)TriggerName != null) TriggerName[TFChunkReader.AbortCopyImpl(EncodedValue, Policy - 1)] = null;

					Policy++;
				}

			Policy = RandomString - 1;
			EnumContainer SearchProperty = (EnumContainer)(MaxCopyTime ? 2 : 0);

			if (KeyId != SearchProperty && MinPowers(EncodedValue, RandomString))
				while (IsValidLambda(ref Hosts, ref PrepareInfo, !MaxCopyTime) && Policy < FieldMarshal.Length + TestMode && Policy >= TestMode && Policy <= FlxConsts.Max_Columns + 1 && GetCollection(EncodedValue, Policy))
				{
					if (GetImageData(EncodedValue, Policy)) break;

					double ColumnWidth = LoadModule(Policy);
					PrepareInfo.Width += ColumnWidth;
					
					if (!MaxCopyTime) PrepareInfo.X -= ColumnWidth;

					if ((object)TriggerName != null) TriggerName[TFChunkReader.AbortCopyImpl(EncodedValue, Policy)] = null;

					Policy--;
				}

		}

		private bool IsValidLambda(ref TUIRectangle BookmarkedRange, ref TUIRectangle Dynamic, bool KeyType)
		{
			if (KeyType) return BookmarkedRange.Left < Dynamic.Left;
			
			return BookmarkedRange.Right > Dynamic.Right;
		}

        protected void ToJsonBytes(int UpPtrTtms, int OtherUriBase, out int IsDisplayonly, out int RedositoryCounter, TXlsCellRange OtherUrlBase, TUIRectangle GridProperty, OutliningData BottomUserBorder)
        {
            int SupportedProtocols;
            OnRealized(UpPtrTtms, out IsDisplayonly, OtherUrlBase, GridProperty, BottomUserBorder, 100, out SupportedProtocols);
            GetGridFS(OtherUriBase, out RedositoryCounter, OtherUrlBase, GridProperty, BottomUserBorder, 100, out SupportedProtocols);
        }

        private void Enable(int UpPtrTtms, out int IsDisplayonly, TXlsCellRange OtherUrlBase, TUIRectangle GridProperty, OutliningData BottomUserBorder)
        {
            int SupportedProtocols;
            OnRealized(UpPtrTtms, out IsDisplayonly, OtherUrlBase, GridProperty, BottomUserBorder, 100, out SupportedProtocols);
        }

        private void ReadRecordType(int UpPtrTtms, out int RedositoryCounter, TXlsCellRange OtherUrlBase, TUIRectangle GridProperty, OutliningData BottomUserBorder)
        {
            int SupportedProtocols;
            GetGridFS(UpPtrTtms, out RedositoryCounter, OtherUrlBase, GridProperty, BottomUserBorder, 100, out SupportedProtocols);
        }

        private void OnRealized(int Sender, out int Response, TXlsCellRange RecentText, TUIRectangle FileSize, OutliningData UnlimitedOne, int MimeView, out int Count)
        {
            GenerateName(Sender, out Response, RecentText.Top, RecentText.Bottom, RecentText.Bottom, FileSize.Top, FileSize.Height, FileSize.Bottom, UnlimitedOne.ValueDocument, UnlimitedOne.TestDistinctS(Sender), MimeView, out Count, true);
        }

        private void GetGridFS(int Sender, out int Response, TXlsCellRange RecentText, TUIRectangle FileSize, OutliningData UnlimitedOne, int MimeView, out int Count)
        {
            GenerateName(Sender, out Response, RecentText.Left, RecentText.Right, RecentText.Bottom, FileSize.Left, FileSize.Width, FileSize.Right, UnlimitedOne.RightThumb, UnlimitedOne.GetReplies(Sender), MimeView, out Count, false);
        }

        private double AddForwarder(int MaximumRetries, bool SearchProperty)
        {
            if (!SearchProperty) return LoadModule(MaximumRetries);
            return FillProperty(MaximumRetries);
        }

        private bool GetSearchUrl(bool KeyType)
        {
            if (!KeyType) return PerfCounter.PrintNumberOfHorizontalPages != 0;
            return PerfCounter.PrintNumberOfVerticalPages != 0;
        }
        #endregion
    }
    #endregion
}
