using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using FlexCel.Core;


namespace FlexCel.Render
{
	#region Doc
	/// <summary>
	/// Class used to draw a chart.
	/// </summary>
	#endregion 
	#region Uses
	#endregion
	#region Defines
#if (MONOTOUCH || __ANDROID__ || NETSTANDARD || WINDOWS_UWP || MAUI || FRAMEWORK40 || WPF || AVALONIA || VISUAL_3D)
	internal partial class Wireup:SecureModule
#else
	internal partial class Wireup
#endif
	#endregion
	{
		#region Private
		private static void ComputeHeader(TUIRectangle PlotRect, StubAdapter Axis, double Spacing, bool Fit, double Margin, out double EndPos, out int Direction, out double Step, out double StartPos)
		{
			double Length = Axis.NoToken ? PlotRect.Width : PlotRect.Height;
			EndPos = Axis.NoToken ? PlotRect.Right : -PlotRect.Top;
			Direction = Axis.NoToken ? 1 : -1;
			StartPos = Axis.NoToken ? PlotRect.Left : PlotRect.Bottom;
			if (Axis.MapBsonArrayTo == Axis.UsageTypes)
			{
				Step = Direction * Length / 2;
				StartPos += Step;
				Step *= 4;
				return;
			}

			if (Axis.MapBsonArrayTo < Axis.UsageTypes || Spacing == 0)
			{
				Step = 0;
				return;
			}

			double Range = Axis.MapBsonArrayTo - Axis.UsageTypes;
			if (Fit && Axis.UriRegex)
			{
				Step = Direction * (Length - 2 * Margin) / Range;
				return;
			}

			Step = Direction * Spacing * (Length - 2 * Margin) / Range;
			double SignedLength = Length * Direction;
			if (Step * Direction < SignedLength / 10000 * Direction)
			{
				Step = SignedLength / 10000;
			}
		}

		private static void AddPart(MemberIcon Canvas, TUIPen Pen, TUIRectangle PlotRect, double Position, StubAdapter CrossAxis, StubAdapter Axis)
		{
			if (CrossAxis.NoToken)
			{
				Canvas.ContainsTime(CrossAxis, Axis, Pen, Position, PlotRect.Top, Position, PlotRect.Bottom);
				return;
			}
			Canvas.ContainsTime(CrossAxis, Axis, Pen, PlotRect.Left, Position, PlotRect.Right, Position);
		}

		private TUIBrush DeleteById(TUIRectangle PlotRect, TChartPlotArea PlotArea, StubAdapter Axis1, StubAdapter Axis2, StubAdapter Axis3, StubAdapter Axis4)
		{
			bool Opaque =
				(Axis1.CalendarAPI != null && Axis1.CalendarAPI.BackgroundMode == TBackgroundMode.Opaque)
				|| (Axis2.CalendarAPI != null && Axis2.CalendarAPI.BackgroundMode == TBackgroundMode.Opaque)
				|| (Axis3.CalendarAPI != null && Axis3.CalendarAPI.BackgroundMode == TBackgroundMode.Opaque)
				|| (Axis4.CalendarAPI != null && Axis4.CalendarAPI.BackgroundMode == TBackgroundMode.Opaque);
			if (!Opaque) return null;

			return TestMySql51(FireMethod, GetPointer, PlotRect, PlotArea.ChartFrameOptions, TUIColor.Empty, EditTextBox.Separators);
		}

		private void GetAssociation(MemberIcon Canvas, TUIRectangle ChartRect, TUIRectangle PlotRect, SubClass Data, StubAdapter[] Axes, StubAdapter[] CrossAxes, TChartPlotArea PlotArea, bool DrawLabels, bool DrawLines)
		{
			using (TUIBrush Background = DeleteById(PlotRect, PlotArea, Axes[0], Axes[1], CrossAxes[0], CrossAxes[1]))
			{
				IsMacro(Canvas, ChartRect, PlotRect, Data, CrossAxes, Axes, Background, DrawLabels, DrawLines);
				IsMacro(Canvas, ChartRect, PlotRect, Data, Axes, CrossAxes, Background, DrawLabels, DrawLines);
			}
		}

		private static double CheckIdle(TUIRectangle PlotRect, StubAdapter Axis, StubAdapter CrossAxis, out bool LabelsOnTop, out bool TicksOnTop, out double LabelPos)
		{
			LabelsOnTop = true;
			if (CrossAxis.NewInfoCard)
			{
				LabelsOnTop = false;
				double Pos = Axis.NoToken ? PlotRect.Top : PlotRect.Right;
				TicksOnTop = LabelsOnTop;
				LabelPos = TestOutReplace(PlotRect, Axis, Pos, ref LabelsOnTop);
				return Pos;
			}

			double Min = CrossAxis.UsageTypes;
			if (CrossAxis.InvalidToken != null && CrossAxis.InvalidToken.ValueAxisBetweenCategories)
			{
				Min -= 0.5;
			}

			double Fraction = CrossAxis.ReloadCounter == CrossAxis.ThrowOnStop ? 0 : (CrossAxis.PeopleCustom - Min) / (CrossAxis.MapBsonArrayTo - CrossAxis.UsageTypes);
			double Limit = Axis.NoToken ? PlotRect.Top : PlotRect.Left;
			double AxisPos = Axis.NoToken
				? PlotRect.Bottom - (PlotRect.Height - CrossAxis.UseTypeName * 2) * Fraction + CrossAxis.UseTypeName
				: PlotRect.Left + (PlotRect.Width - CrossAxis.UseTypeName * 2) * Fraction - CrossAxis.UseTypeName;
			if (AxisPos < Limit)
			{
				AxisPos = Limit;
			}

			TicksOnTop = LabelsOnTop;
			LabelPos = TestOutReplace(PlotRect, Axis, AxisPos, ref LabelsOnTop);
			return AxisPos;
		}

		private static double TestOutReplace(TUIRectangle PlotRect, StubAdapter Axis, double DefaultPos, ref bool OnTop)
		{
			if (Axis.CalendarAPI != null)
			{
				switch (Axis.CalendarAPI.LabelPosition)
				{
					case TAxisLabelPosition.LowEnd:
						OnTop = true;
						if (!Axis.NoToken) return PlotRect.Left;
						return PlotRect.Bottom;

					case TAxisLabelPosition.HighEnd:
						OnTop = false;
						if (!Axis.NoToken) return PlotRect.Right;
						return PlotRect.Top;
				}
			}
			return DefaultPos;
		}

		private void IsMacro(MemberIcon Canvas, TUIRectangle ChartRect, TUIRectangle PlotRect, SubClass Data, StubAdapter[] Axes, StubAdapter[] CrossAxes, TUIBrush Background, bool DrawLabels, bool DrawLines)
		{
			for (int i = 0; i < Axes.Length; i++)
			{
				SetWriteRole(Canvas, ChartRect, PlotRect, Data, Axes[i], CrossAxes[i], Background, DrawLabels, DrawLines);
			}
		}

		private void SetWriteRole(MemberIcon Canvas, TUIRectangle ChartRect, TUIRectangle PlotRect, SubClass Data, StubAdapter Axis, StubAdapter CrossAxis, TUIBrush Background, bool DrawLabels, bool DrawLines)
		{
			if (!Axis.WithSuffix) return;

			double LabelPos;
			bool LabelsOnTop, TicksOnTop;
			double AxisPos = CheckIdle(PlotRect, Axis, CrossAxis, out LabelsOnTop, out TicksOnTop, out LabelPos);
			if (double.IsNaN(AxisPos) || double.IsInfinity(AxisPos)) return;

			TUIFont LabelFont = Data.EnqueuWorkItem(Axis.EqualityMask.Font, Senders);
			TUITextDecoration Decoration = ExcelFont.ConvertTextDecoration(Axis.EqualityMask.Font);
			TUISize CharSize = Canvas.FalseReturnsF(ContinueOrigin.Ckfinite, LabelFont, null);

			if (!Axis.EventAccepted && DrawLines)
			{
				OnFrameLeave(Canvas, PlotRect, Axis, CrossAxis, AxisPos);
				ReadMapping(Canvas, PlotRect, Axis, CrossAxis, AxisPos, CharSize.Height, TicksOnTop, Axis.UseTypeName, GetPointer.OptionsDates1904);
			}

			double Spacing = Axis.ObjectTypes;
			if (Axis.Stringifier && !Axis.DelegateRemove)
			{
				Spacing = 1;
			}
			if (Spacing == 0) return;

			if (DrawLabels)
			{
				TestFindOne(Canvas, ChartRect, PlotRect, Data, Axis, CrossAxis, Background, Spacing, LabelPos, LabelsOnTop, LabelFont, Decoration, CharSize);
			}
		}

		private void TestFindOne(MemberIcon Canvas, TUIRectangle ChartRect, TUIRectangle PlotRect, SubClass Data, StubAdapter Axis, StubAdapter CrossAxis, TUIBrush Background, double Spacing, double LabelPos, bool LabelsOnTop, TUIFont LabelFont, TUITextDecoration Decoration, TUISize CharSize)
		{
			double EndPos;
			int Direction;
			double Step, StartPos;
			ComputeHeader(PlotRect, Axis, Spacing, false, Axis.UseTypeName, out EndPos, out Direction, out Step, out StartPos);
			if (double.IsNaN(Step) || double.IsInfinity(Step) || Step == 0 || Math.Sign(Step) != Math.Sign(Direction)) return;

			double Offset = 0;
			if (Axis.ReloadCounter > Axis.ThrowOnStop)
			{
				if (Axis.DelegateRemove)
				{
					Offset = Axis.UseTypeName * Direction;
				}
				else if (Axis.InvalidToken != null && Axis.InvalidToken.ValueAxisBetweenCategories)
				{
					Offset = Axis.UseTypeName * Direction;
				}
			}

			double Pos = StartPos + Offset;
			Canvas.CreateTag();
			int TickIndex = 0;
			while (Pos * Direction <= EndPos + PublicKeyRead)
			{
				double NextPos = ManyToOne(ref PlotRect, Axis, Spacing, Axis.UseTypeName, GetPointer.OptionsDates1904, Direction, Step, StartPos + Offset, TickIndex + 1, Axis.SubSource, false);
				AcquireReader(Canvas, Data, ChartRect, PlotRect, Axis, CrossAxis, Background, LabelPos, LabelsOnTop, LabelFont, Decoration, CharSize, Pos, TickIndex, Spacing, NextPos - Pos);
				TickIndex++;
				Pos = NextPos;
				if (TickIndex > First) break;
			}
			Canvas.SetUri();
		}

		private void AcquireReader(MemberIcon Canvas, SubClass Data, TUIRectangle ChartRect, TUIRectangle PlotRect, StubAdapter Axis, StubAdapter CrossAxis, TUIBrush Background, double LabelPos, bool LabelsOnTop, TUIFont LabelFont, TUITextDecoration Decoration, TUISize CharSize, double TickPos, int TickIndex, double Spacing, double TickWidth)
		{
			if (Axis.CalendarAPI == null || Axis.CalendarAPI.LabelPosition == TAxisLabelPosition.None) return;
			if (Axis.Endfilter != null && Axis.Endfilter.DoNotDrawLabelsIfNotDrawingAxis)
			{
				if (Axis.Endfilter.MainAxis == null || Axis.Endfilter.MainAxis.Line == null || !Axis.Endfilter.MainAxis.Line.HasLine) return;
			}

			bool Reversed = LabelsOnTop ^ CrossAxis.FromDate;
			int Frequency = 1;
			if (Axis.InvalidToken != null)
			{
				Frequency = Axis.InvalidToken.LabelFrequency;
			}
			if (Frequency > 0 && TickIndex % Frequency != 0) return;

			TUIColor LabelColor;
			string LabelText;
			BuildMetadata(Axis, TickIndex, Spacing, out LabelColor, out LabelText);

			THFlxAlignment HAlign = THFlxAlignment.center;
			TVFlxAlignment VAlign = LabelsOnTop ? TVFlxAlignment.top : TVFlxAlignment.bottom;
			if (!Axis.NoToken)
			{
				HAlign = LabelsOnTop ? THFlxAlignment.right : THFlxAlignment.left;
				VAlign = TVFlxAlignment.center;
			}

			int Rotation = GetNextFolding(Axis);
			bool HAlignFlag, VerticalText;
			double LabelSpan = Math.Abs(TickWidth);
			double Anchor = LabelSpan / 2;
			double Angle = SubSubSubDest.GetTaskWebLink(Rotation, out VerticalText, false);

			if (Axis.NoToken)
			{
				if (Angle != 90 && Angle != -90)
				{
					bool Up = Angle > 0 && Reversed || Angle < 0 && !Reversed;
					bool Down = Angle > 0 && !Reversed || Angle < 0 && Reversed;
					if (Up && !Axis.FromDate || Down && Axis.FromDate)
					{
						HAlign = THFlxAlignment.right;
						Anchor = LabelSpan;
					}
					else if (Up && Axis.FromDate || Down && !Axis.FromDate)
					{
						HAlign = THFlxAlignment.left;
						Anchor = 0;
					}
				}
				else if (!LabelsOnTop)
				{
					VAlign = TVFlxAlignment.bottom;
				}
			}
			else if (Angle != 90 && Angle != -90)
			{
				bool Up = Angle > 0 && Reversed || Angle < 0 && !Reversed;
				bool Down = Angle > 0 && !Reversed || Angle < 0 && Reversed;
				if (Up && !Axis.FromDate || Down && Axis.FromDate)
				{
					VAlign = TVFlxAlignment.top;
					Anchor = 0;
				}
				else if (Up && Axis.FromDate || Down && !Axis.FromDate)
				{
					VAlign = TVFlxAlignment.bottom;
					Anchor = LabelSpan;
				}
			}
			else if (!LabelsOnTop)
			{
				HAlign = THFlxAlignment.right;
			}

			double SinAngle = Math.Sin(Angle * Math.PI / 180);
			double CosAngle = Math.Cos(Angle * Math.PI / 180);
			UnionEnitity HAlignMode = UnionEnitity.SequentialId;
			AXUtilities VAlignMode = AXUtilities.Compressed;
			SubSubSubDest.VisitComment(HAlign, ref HAlignMode, out HAlignFlag);
			SubSubSubDest.Exclude(VAlign, Angle, ref VAlignMode);

			TUIRectangle LabelRect;
			if (Axis.NoToken)
			{
				double AxisLabelPos = LabelPos;
				Canvas.Filter2(CrossAxis, ref AxisLabelPos, 0);
				double FontOffset = CharSize.Height - FireMethod.MapType(LabelFont) - FireMethod.ParseCRegTest(LabelFont);
				double Top = LabelPos + FontOffset;
				double Height = Reversed ? ChartRect.Bottom - (AxisLabelPos + FontOffset) : AxisLabelPos - FontOffset - ChartRect.Top;
				LabelRect = new TUIRectangle(TickPos - Frequency * Anchor, Top, Frequency * LabelSpan, Height);
			}
			else
			{
				double AxisLabelPos = LabelPos;
				Canvas.AllSentence(CrossAxis, ref AxisLabelPos, 0);
				double Width = Reversed ? AxisLabelPos - CharSize.Width - ChartRect.Left : ChartRect.Right - AxisLabelPos - CharSize.Width;
				LabelRect = new TUIRectangle(LabelPos + CharSize.Width, TickPos - Frequency * Anchor, Width, Frequency * LabelSpan);
			}

			ContinueOrigin LabelString = new ContinueOrigin(new TRichString(LabelText), TFlxReadingOrder.Context);
			TUISize TextSize;
			FileScanJob TextLines;
			LetExpr TextMetrics;
			LookupTable.GetScale(Canvas.SourceMember, Data, Senders, LabelRect, 0, true, Angle, VerticalText, LabelString, LabelFont, null, out TextSize, out TextLines, out TextMetrics);
			if (TextLines.Count <= 0) return;

			double[] XOffsets, YOffsets;
			TUIRectangle TextRect = LookupTable.EmitOperator(out XOffsets, out YOffsets, LabelString, VAlignMode, ref HAlignMode, 0, Angle, LabelRect, 0, TextSize, HAlignFlag, VerticalText, SinAngle, CosAngle, TextLines, GetPointer.Linespacing, VAlign, false);
			if (Axis.NoToken && !LabelsOnTop)
			{
				LookupTable.SetReadRole(ref TextRect, XOffsets, YOffsets, 0, -LabelRect.Height - 1.6 * CharSize.Height);
			}
			if (!Axis.NoToken && LabelsOnTop)
			{
				LookupTable.SetReadRole(ref TextRect, XOffsets, YOffsets, -LabelRect.Width - 2 * CharSize.Width, 0);
			}
			if (CrossAxis.FromDate || Axis.FromDate)
			{
				Canvas.CompareLambda(Axis, CrossAxis, ref TextRect, ref XOffsets, ref YOffsets, TextLines, SinAngle, CosAngle);
			}

			if (Axis.CalendarAPI != null && Axis.CalendarAPI.BackgroundMode == TBackgroundMode.Opaque
				&& !(TextRect.Right <= PlotRect.Left) && !(TextRect.Left >= PlotRect.Right)
				&& !(TextRect.Top >= PlotRect.Bottom) && !(TextRect.Bottom <= PlotRect.Top))
			{
				Canvas.SourceMember.FetchChildren(Background, TextRect);
			}

			LoadPTables(Axis, TextRect);
			LookupTable.ConvertToUInt(GetPointer, Canvas.SourceMember, Data, Senders, EnclosingClass, TextRect, ChartRect, TextRect, TextRect, 0, HAlign, VAlign, Angle, LabelColor, new PortFinder(TFlxFontStyles.None), TextSize, TextLines, LabelFont, Decoration, TextMetrics, XOffsets, YOffsets, 1);
		}

		private static int GetNextFolding(StubAdapter Axis)
		{
			int? Rotation = null;
			if (Axis.CalendarAPI != null)
			{
				Rotation = Axis.CalendarAPI.Rotation;
			}
			if (!Rotation.HasValue) return OnInlineInt64(Axis);
			return Rotation.Value;
		}

		private static int OnInlineInt64(StubAdapter Axis)
		{
			return 0;
		}

		private static void LoadPTables(StubAdapter Axis, TUIRectangle LabelRect)
		{
			if (!Axis.SendPort.HasValue || Axis.SendPort.Value > LabelRect.Left)
			{
				Axis.SendPort = LabelRect.Left;
			}
			if (!Axis.FrameReg.HasValue || Axis.FrameReg.Value > LabelRect.Top)
			{
				Axis.FrameReg = LabelRect.Top;
			}
			if (!Axis.ReqArity.HasValue || Axis.ReqArity.Value < LabelRect.Right)
			{
				Axis.ReqArity = LabelRect.Right;
			}
			if (!Axis.Watches.HasValue || Axis.Watches.Value < LabelRect.Bottom)
			{
				Axis.Watches = LabelRect.Bottom;
			}
		}

		internal override void BuildMetadata(StubAdapter Axis, int TickIndex, double Spacing, out TUIColor LabelColor, out string LabelText)
		{
			LabelText = null;
			LabelColor = GetPointer.GetColorTheme(TThemeColor.Dark1).ToColor(GetPointer);
			if (Axis == null)
			{
				Axis = new StubAdapter(1, 1, 1, 1, false, false, false, false);
			}
			if (Axis.CalendarAPI != null)
			{
				LabelColor = Axis.CalendarAPI.LabelColor.ToColor(GetPointer);
			}

			string Format = UsesVariable(Axis.TweetConduit, Axis.TrueExpr, Axis, IdProperties);
			if (Axis.NonceLength == null)
			{
				double Value = Axis.UriRegex
					? Math.Pow(Axis.MediaElement, Axis.UsageTypes + TickIndex * Spacing)
					: Axis.ThrowOnStop + TickIndex * Spacing;
				if (Axis.DelegateRemove)
				{
					Value = BindingMixins.LookAhead(Axis.ThrowOnStop, Axis.SubSource, (int)Spacing * TickIndex, GetPointer.OptionsDates1904);
				}

				bool HasDate, HasTime;
				int PercentCount;
				TAdaptativeFormats Adaptative;
				TRichString Formatted = TFlxNumberFormat.FormatValue((object)Value, Format, ref LabelColor, GetPointer, out HasDate, out HasTime, out PercentCount, out Adaptative, false);
				if (Axis.CurrentBlock && PercentCount > 0)
				{
					Formatted = TFlxNumberFormat.FormatValue((object)(Value / 100), Format, ref LabelColor, GetPointer, false);
				}

				LabelText = Formatted == null ? string.Empty : Formatted.ToString(CultureInfo.CurrentCulture);
				if (Axis.CurrentBlock && PercentCount == 0)
				{
					LabelText += "%";
					return;
				}
			}
			else
			{
				int ValueIndex = (int)(TickIndex * Spacing);
				if (ValueIndex >= Axis.NonceLength.Length)
				{
					LabelText = string.Empty;
					return;
				}
				LabelText = InPlaceControl.TestPlugins(TFlxNumberFormat.FormatValue(Axis.NonceLength[ValueIndex], Format, ref LabelColor, GetPointer, false));
			}
		}

		private void OnFrameLeave(MemberIcon Canvas, TUIRectangle PlotRect, StubAdapter Axis, StubAdapter CrossAxis, double AxisPos)
		{
			if (Axis.Endfilter != null)
			{
				using (TUIPen AxisPen = EqualsNullSafe(Axis.Endfilter))
				{
					AddPart(Canvas, AxisPen, PlotRect, AxisPos, CrossAxis, Axis);
				}
			}
		}

		private static TUIRectangle RequestNull(TTickType TickType, TUIRectangle PlotRect, bool Horizontal, double Position, double TickLength, bool Outward)
		{
			double Inner = 0;
			double Outer = 0;
			switch (TickType)
			{
				case TTickType.Inside:
					Inner = -TickLength;
					break;
				case TTickType.Outside:
					Outer = TickLength;
					break;
				case TTickType.Cross:
					Inner = -TickLength;
					Outer = TickLength;
					break;
			}

			if (!Outward)
			{
				double Temp = Outer;
				Outer = -Inner;
				Inner = -Temp;
			}

			if (Horizontal)
			{
				return TUIRectangle.FromLTRB(PlotRect.Left, Position + Inner, PlotRect.Right, Position + Outer);
			}
			return TUIRectangle.FromLTRB(Position - Inner, PlotRect.Top, Position - Outer, PlotRect.Bottom);
		}

		private void ReadMapping(MemberIcon WebsiteUrl, TUIRectangle AddressLine, StubAdapter EffectiveName, StubAdapter IsVariadic, double EventStreamId, double BookingPlace, bool BuiltinType, double WriteCount3, bool IsComImport)
		{
			if (EffectiveName.CalendarAPI == null) return;

			var TravelLocations = new List<double>();
			if (EffectiveName.CalendarAPI.MajorTickType != TTickType.None || EffectiveName.CalendarAPI.MinorTickType != TTickType.None)
			{

				var BlockSig = RequestNull(EffectiveName.CalendarAPI.MajorTickType, AddressLine, EffectiveName.NoToken, EventStreamId, BookingPlace/3, BuiltinType);
				var ValidDateFilter = RequestNull(EffectiveName.CalendarAPI.MinorTickType, AddressLine, EffectiveName.NoToken, EventStreamId, BookingPlace/5, BuiltinType);
				using (TUIPen NewTag = EqualsNullSafe(EffectiveName.Endfilter))
				{
					if (NewTag != null)
					{
						NewTag.HeadArrow = TLineArrow.None;
						NewTag.TailArrow = TLineArrow.None;
					}
					if (EffectiveName.CalendarAPI.MajorTickType != TTickType.None)
					{
						SaveAsXml(WebsiteUrl, NewTag, BlockSig, EffectiveName, IsVariadic, EffectiveName.ObjectTypes, WriteCount3, TravelLocations, IsComImport, EffectiveName.SubSource, true, false);
					}
					if (EffectiveName.CalendarAPI.MinorTickType != TTickType.None)
					{
						SaveAsXml(WebsiteUrl, NewTag, ValidDateFilter, EffectiveName, IsVariadic, EffectiveName.FPrivate, WriteCount3, TravelLocations, IsComImport, EffectiveName.Milliseconds, true, true);
					}
				} 
			}
		}

		private void ReadModule(MemberIcon Canvas, SubClass Data, ExcelChart Chart, TChartOptions[] ChartOptions, TUIRectangle ChartRect, ChartSeries[] Series, int[] SeriesOrder, StubAdapter[] Axes, StubAdapter[] SecondaryAxes, int[] GroupIndexes, MongoUser SeriesData, TUIRectangle PlotRect, TChartPlotArea PlotArea, ref bool Clipped, TUIRectangle[][] DataRects)
		{
			MoneyFormatter[] AxisData = new MoneyFormatter[Axes.Length];
			DefTypeParser Pending = new DefTypeParser();
			for (int i = 0; i < AxisData.Length; i++)
			{
				AxisData[i] = new MoneyFormatter();
			}

			EndOfLine(Canvas, Data, Chart, ChartOptions, ChartRect, Series, SeriesOrder, Axes, SecondaryAxes, GroupIndexes, SeriesData, AxisData, Pending, PlotRect, PlotArea, ref Clipped, DataRects);

			for (int i = 0; i < Axes.Length; i++)
			{
				HasNewUrl(Canvas, AxisData[i], SecondaryAxes[i], Axes[i]);
			}
			for (int i = 0; i < Axes.Length; i++)
			{
				GetFieldSig(Canvas, AxisData[i], SecondaryAxes[i], Axes[i]);
			}

			for (int i = 0; i < Pending.ForumId; i++)
			{
				bool HasOptions = ProcessObject(Pending[i].OriginalChain.SeriesOptions, Pending[i].LoopEnd.Options[-1], null);
				FakeMessage(Canvas, ChartRect, ChartOptions, Pending[i].LoopEnd, Pending[i].OriginalChain.SeriesOptions, Pending[i].LeftOperand, Pending[i].TypeUsageCount, Pending[i].EventId1, null, HasOptions);
			}
		}
		#endregion
	}
}
