#if LICENSED


using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{

internal partial class SsaVariable : ImageState
{
	#region DrawAxisGrid
	private void BalanceRight(TransformToSsa BlobName, CompilerAssign FixedInstances, CompilerAssign Sprites, double AsToken, List<double> SizeOnDisk, bool Scores)
	{
		if (!(FixedInstances.GetEventsInit)) return;
		if (FixedInstances.PluginsPath && FixedInstances.ClientCorrId) return;

		if (FixedInstances.LastWord != null && FixedInstances.LastWord.MajorGridLines != null)
			using (TUIPen Pen = Backpatch(FixedInstances.LastWord))
				if (Pen != null)
					ConvertEnum(BlobName, Pen, BlobName.FixedString, BlobName.FixedString, FixedInstances, Sprites, FixedInstances.EventB, AsToken, SizeOnDisk, Scores, FixedInstances.QuotedString, false, false, JoinClause.Track);

		if (FixedInstances.LastWord != null && FixedInstances.LastWord.MinorGridLines != null)
			using (TUIPen Pen = GetFakeContext(FixedInstances.LastWord))
				if (Pen != null)
					ConvertEnum(BlobName, Pen, BlobName.FixedString, BlobName.FixedString, FixedInstances, Sprites, FixedInstances.TypeLayout, AsToken, SizeOnDisk, Scores, FixedInstances.Insert, true, true, JoinClause.Track);

		if (FixedInstances.LastWord != null && FixedInstances.LastWord.MajorGridLines != null)
			using (TUIPen Pen = Backpatch(FixedInstances.LastWord))
				if (Pen != null)
				{
					SizeOnDisk.Clear();
					ConvertEnum(BlobName, Pen, BlobName.FixedString, BlobName.FixedString, FixedInstances, Sprites, FixedInstances.EventB, AsToken, SizeOnDisk, Scores, FixedInstances.QuotedString, true, false, JoinClause.Track);
				}
	}

	private static void ConvertEnum(TransformToSsa LineTotal, TUIPen RequestedUrl, TUIRectangle Inches, TUIRectangle InsertedText, CompilerAssign FAILED, CompilerAssign RememberMe, double Dashes, double CloseCount, List<double> ReferencedType, bool IsExplicit, TDateUnits ExampleText, bool StrokeColor, bool Octoface, JoinClause IsMasterResult)
	{
		if (Dashes <= 0) return;
		double MaxVal; int TotAxis; double AxisLog, Start;
		GetTypeInfo(InsertedText, FAILED, Dashes, Octoface, CloseCount, out MaxVal, out TotAxis, out AxisLog, out Start);
		if (Double.IsNaN(AxisLog) || Double.IsInfinity(AxisLog) || AxisLog == 0 || Math.Sign(AxisLog) != Math.Sign(TotAxis)) return;

		double CValue = Start;
		int Count = 0;
		while (CValue * TotAxis <= MaxVal + TargetAlias)
		{
			//if we are grouping series, align the groups and make sure the first and last lines are not overlapped.
			double Calc1 = Count * Dashes;
			if (FAILED.RpElement)
				Calc1 = OuterDest.GetHostAddress(FAILED.OwnerTree, ExampleText, (int)Dashes * Count, IsExplicit);

			int I = ReferencedType.BinarySearch(Calc1);
			if (Octoface && FAILED.CommandCaches)
			{
				if (StrokeColor) WriteStream(LineTotal, RequestedUrl, Inches, InsertedText, CValue, FAILED, RememberMe, IsMasterResult);
			}
			else if (I < 0)
			{
				ReferencedType.Insert(~I, Calc1);
				if (StrokeColor) WriteStream(LineTotal, RequestedUrl, Inches, InsertedText, CValue, FAILED, RememberMe, IsMasterResult);
			}
			Count++;
			if (Count > GroupWatermark) break;

			//Next tick
			CValue = PopMode(ref InsertedText, FAILED, Dashes, CloseCount, IsExplicit, TotAxis, AxisLog, Start, Count, ExampleText, Octoface);
		}
	}

	private static double PopMode(ref TUIRectangle Normalize, CompilerAssign MaxColor, double ArrowToken, double SomeInt, bool HasOverrides, int TypeFormat, double FromAssetPath, double FlowDirection, int IsPublished, TDateUnits RevertToSelf, bool RequestBody)
	{
		if (MaxColor.RpElement && MaxColor.ExceptionRef > MaxColor.OwnerTree) //last<=first happens when all the groups degenerate to a single line
		{
			double CentValue = OuterDest.GetHostAddress(MaxColor.OwnerTree, RevertToSelf, (int)ArrowToken * IsPublished, HasOverrides); //selects a series in the middle of the group
			double GetMin = MaxColor.Deserialize ? Normalize.Width : Normalize.Height;
			
			GetMin -= 2 * SomeInt;
			return FlowDirection + TypeFormat * ((GetMin) * (CentValue - MaxColor.OwnerTree) / (MaxColor.ExceptionRef - MaxColor.OwnerTree));
		}
		if (MaxColor.CommandCaches & RequestBody)
		{
			double MaxLog = MaxColor.Restore;
			double MaxCompare = MaxColor.Process1(Math.Truncate(MaxColor.OutlineMethod(MaxLog)));
			double ScaleItems1 = MaxColor.AttachButton - 1; //How many divisions of (n-1) in Axis
			double FocusRect1 = 1 + (IsPublished - 1) % ScaleItems1;
			double SlugToken = Math.Truncate((IsPublished - 1) / ScaleItems1);
			double Increment = MaxColor.OutlineMethod(((ScaleItems1 + 1) * MaxColor.Restore / MaxCompare));
			return FlowDirection + FromAssetPath * (SlugToken * Increment + MaxColor.OutlineMethod((FocusRect1) * MaxColor.Restore / MaxCompare));
		}
		return FlowDirection + FromAssetPath * IsPublished;
	}

	internal static void GetTypeInfo(TUIRectangle Arbiters, CompilerAssign AllowNullItems, double ExtentCount, bool Cusine, double HasPublicKey, out double EndTimeOfDay, out int Configs, out double RequestedBy, out double AsInt64)
	{
		double ThinRect = AllowNullItems.Deserialize ? Arbiters.Width : Arbiters.Height;
		EndTimeOfDay = AllowNullItems.Deserialize ? Arbiters.Right : -Arbiters.Top;
		Configs = AllowNullItems.Deserialize ? 1 : -1;
		AsInt64 = AllowNullItems.Deserialize ? Arbiters.Left : Arbiters.Bottom;

		if (AllowNullItems.LogUserName == AllowNullItems.InitCount)
		{
			RequestedBy = Configs * ThinRect / 2;
			AsInt64 = AsInt64 + RequestedBy;
			RequestedBy = RequestedBy * 4;
			return;
		}
		if (AllowNullItems.LogUserName < AllowNullItems.InitCount || ExtentCount == 0)
		{
			RequestedBy = 0;
			return;
		}

		double Px = AllowNullItems.LogUserName - AllowNullItems.InitCount;
		if (Cusine && AllowNullItems.CommandCaches)
			RequestedBy = Configs * (ThinRect - 2 * HasPublicKey) / Px;
		else
		{
			RequestedBy = Configs * ExtentCount * (ThinRect - 2 * HasPublicKey) / Px;
			double MinSize = ThinRect * Configs;
			if (RequestedBy * Configs < MinSize / 10000 * Configs) RequestedBy = MinSize / 10000;
		}
	}

	private static void WriteStream(TransformToSsa IsDefType, TUIPen IsExtracted, TUIRectangle IsFailed, TUIRectangle Controls, double LogOnText, CompilerAssign ItemLayouts, CompilerAssign TimeLocked, JoinClause SubValue)
	{
		if (ItemLayouts.Deserialize)
		{
			if (ItemLayouts.PluginsPath)
			{
				if (SubValue == JoinClause.OffCod)
				{
					int MaxColumn = (int)ItemLayouts.ExceptionRef - (int)ItemLayouts.OwnerTree + 1;
					TryDefaultFor(IsDefType, IsExtracted, Controls, MaxColumn);
					return;
				}
			}
			else
				IsDefType.OrdinalTest(ItemLayouts, TimeLocked, IsExtracted, LogOnText, Controls.Top, LogOnText, Controls.Bottom);
		}
		else
		{
			if (ItemLayouts.PluginsPath)
			{
				if (SubValue == default(JoinClause))
				{
					int maxColumn = (int)TimeLocked.ExceptionRef - (int)TimeLocked.OwnerTree + 1;
					RunTestMethod(IsDefType, maxColumn, ItemLayouts.NestedTypes, IsExtracted, IsFailed, Controls, LogOnText);
					return;
				}
				if (SubValue == JoinClause.Track)
				{
					int MaxColumn = (int)TimeLocked.ExceptionRef - (int)TimeLocked.OwnerTree + 1;
					TestUpdateInfo(IsDefType, MaxColumn, ItemLayouts.NestedTypes, IsExtracted, Controls, LogOnText);
					return;
				}

			}
			else
				IsDefType.OrdinalTest(ItemLayouts, TimeLocked, IsExtracted, Controls.Left, LogOnText, Controls.Right, LogOnText);
		}
	}

	private static void TryDefaultFor(TransformToSsa OnMono, TUIPen BaseIdentifier, TUIRectangle Signum, int Column1)
	{
		TPointF C = new TPointF((Signum.Left + Signum.Right) / 2, (Signum.Top + Signum.Bottom) / 2);
		for (int I = 0; I < Column1; I++)
		{
			double Ang = -((double)I / (double)Column1) * 2 * 3.1415926535897931;
			double SinA = Math.Cos(Ang);
			double CosA = Math.Sin(Ang);
			TPointF P0 = new TPointF(C.X, Signum.Top);
			TPointF P1 = ProjectionsGet(C, CosA, SinA, P0);
			OnMono.OrdinalTest(null, null, BaseIdentifier, C.X, C.Y, P1.X, P1.Y);
		}
	}

	private static void TestUpdateInfo(TransformToSsa Viewport, int Addresses, bool Geolocation, TUIPen IsListCreated, TUIRectangle Clients, double GitRepoRoot)
	{
		TPointF C = new TPointF((Clients.Left + Clients.Right) / 2, (Clients.Top + Clients.Bottom) / 2);
		double CFixed = Geolocation ? C.Y + (Clients.Top - GitRepoRoot) / 2 : C.Y + (GitRepoRoot - Clients.Bottom) / 2;
		TPointF C2 = new TPointF(C.X, CFixed);

		TPointF[] Cs = new TPointF[Addresses + 1];
		for (int I = 0; I < Addresses; I++)
		{
			double Ang = -((double)I / (double)Addresses) * 2 * 3.1415926535897931;
			double SinA = Math.Cos(Ang);
			double CosA = Math.Sin(Ang);
			Cs[I] = ProjectionsGet(C, CosA, SinA, C2);
		}
		Cs[Cs.Length - 1] = Cs[0];
		Viewport.AdditionRole.DrawLines(IsListCreated, Cs);
	}

	private static void RunTestMethod(TransformToSsa Object1, int HandlerStart, bool Surrounding, TUIPen XamlSource, TUIRectangle MaxDisplaySize, TUIRectangle Divide, double JoinKeyword)
	{
		TPointF C = new TPointF((MaxDisplaySize.Left + MaxDisplaySize.Right) / 2, (MaxDisplaySize.Top + MaxDisplaySize.Bottom) / 2);
		double CFixed = Surrounding ? C.Y + (MaxDisplaySize.Top - JoinKeyword) / 2 : C.Y + (JoinKeyword - MaxDisplaySize.Bottom) / 2;
		TPointF A = new TPointF(Divide.Left, CFixed);
		TPointF B = new TPointF(A.X + Divide.Width, A.Y);

		for (int I = 0; I < HandlerStart; I++)
		{
			double Ang = -((double)I / (double)HandlerStart) * 2 * 3.1415926535897931;
			double SinA = Math.Cos(Ang);
			double CosA = Math.Sin(Ang);
			TPointF A2 = ProjectionsGet(C, CosA, SinA, A);
			TPointF B2 = ProjectionsGet(C, CosA, SinA, B);
			Object1.AdditionRole.DrawLine(XamlSource, A2.X, A2.Y, B2.X, B2.Y);
		}
	}
	#endregion

	#region DrawAxisLabels
	private TUIBrush NameConflict2(TUIRectangle OperationId, TChartPlotArea ChildPopup, CompilerAssign CreatedOnUtc)
	{
		if (CreatedOnUtc.CapturedName == null || CreatedOnUtc.CapturedName.BackgroundMode != TBackgroundMode.Opaque) return null;
		if (CreatedOnUtc.CapturedName != null && CreatedOnUtc.CapturedName.LabelFill != null) return SharpenData.AtomHat3(OperationId, StateClient, CharSetUnicode, CreatedOnUtc.CapturedName.LabelFill.GetFill(CharSetUnicode), JsType, null);

		return GetTagByName(StateClient, CharSetUnicode, OperationId, ChildPopup.ChartFrameOptions, TUIColor.Empty, Ordering.QueryLastText);
	}

	private void ReadInt16(TransformToSsa CursorPosition, TUIRectangle AllTypes, TUIRectangle IsVerbatim, ArraySeq NLogDir, CompilerAssign[] IsCompleted, CompilerAssign[] TheGuid1, TChartPlotArea JoinIdentifier, bool ObjectsToParse, bool SkipFinally)
	{
		ReadUTF8String(CursorPosition, AllTypes, IsVerbatim, NLogDir, JoinIdentifier, TheGuid1, IsCompleted, ObjectsToParse, SkipFinally);
		ReadUTF8String(CursorPosition, AllTypes, IsVerbatim, NLogDir, JoinIdentifier, IsCompleted, TheGuid1, ObjectsToParse, SkipFinally);
	}

	private static double ClearWith(TUIRectangle UniversalTime, CompilerAssign Mapped3, CompilerAssign RequiresAmount, out bool LabelText, out bool MoveLayerUp, out double RotateZoom)
	{
		LabelText = true;
		if (RequiresAmount.SpacesPath && !RequiresAmount.PluginsPath)
		{
			LabelText = false;
			double Origin = Mapped3.Deserialize ? UniversalTime.Top : UniversalTime.Right;
			MoveLayerUp = LabelText;
			RotateZoom = ToMont(UniversalTime, Mapped3, Origin, ref LabelText);
			return Origin;
		}

		double FirstLabel = RequiresAmount.InitCount;
		if (RequiresAmount.NameEscaped != null && OpenConnection(RequiresAmount)) FirstLabel -= 0.5;
		double scl = RequiresAmount.ExceptionRef == RequiresAmount.OwnerTree || RequiresAmount.PluginsPath ? 0 : (RequiresAmount.WriteCount3 - FirstLabel) / (RequiresAmount.LogUserName - RequiresAmount.InitCount);
		double Start = Mapped3.Deserialize ? UniversalTime.Top : UniversalTime.Left;
		double End = Mapped3.Deserialize ? UniversalTime.Bottom - (UniversalTime.Height - RequiresAmount.AcceptValue * 2) * scl + RequiresAmount.AcceptValue : UniversalTime.Left + (UniversalTime.Width - RequiresAmount.AcceptValue * 2) * scl - RequiresAmount.AcceptValue;

		if (Mapped3.PluginsPath)
			if (Mapped3.Deserialize)
				End = (UniversalTime.Top + UniversalTime.Bottom) / 2;
			else
				End = (UniversalTime.Left + UniversalTime.Right) / 2;

		if (End < Start) End = Start;
		MoveLayerUp = LabelText;
		RotateZoom = ToMont(UniversalTime, Mapped3, End, ref LabelText);
		return End;
	}

	private static double ToMont(TUIRectangle VisualColumn, CompilerAssign ReduceFunction, double FromFormat, ref bool RewriteHtml)
	{
		if (ReduceFunction.CapturedName != null && !ReduceFunction.PluginsPath)
		{
			switch (ReduceFunction.CapturedName.LabelPosition)
			{
				case TAxisLabelPosition.None: break;
				case TAxisLabelPosition.NextToAxis: break;
				case TAxisLabelPosition.LowEnd:
					RewriteHtml = true;
					return ReduceFunction.Deserialize ? VisualColumn.Bottom : VisualColumn.Left;
				case TAxisLabelPosition.HighEnd:
					RewriteHtml = false;
					return ReduceFunction.Deserialize ? VisualColumn.Top : VisualColumn.Right;
			}
		}
		return FromFormat;
	}

	private void ReadUTF8String(TransformToSsa HasBeenFlushed, TUIRectangle AllowDropOrder, TUIRectangle Mutator, ArraySeq NewLineType, TChartPlotArea StartCalled, CompilerAssign[] Decimal1, CompilerAssign[] OpenRecent, bool DisplayTime, bool BrokerID)
	{
		for (int I = 0; I < Decimal1.Length; I++)
		{
			using (TUIBrush Background = NameConflict2(Mutator, StartCalled, Decimal1[I]))
				ReadImageFrom(HasBeenFlushed, AllowDropOrder, Mutator, NewLineType, Decimal1[I], OpenRecent[I], Background, DisplayTime, BrokerID, false);
		}
	}

	private void ReadImageFrom(TransformToSsa RefNum, TUIRectangle ContextColumn, TUIRectangle Coefficient, ArraySeq ConnectionType, CompilerAssign IsSetter, CompilerAssign Political, TUIBrush ReadWriteProp, bool IsCaptured, bool BodyOnly, bool CurrentLocale)
	{
		if (!IsSetter.GetEventsInit) return;
		double RotateZoom;
		bool MoveLayerUp, LabelText;
		double Start = ClearWith(Coefficient, IsSetter, Political, out MoveLayerUp, out LabelText, out RotateZoom);
		if (Double.IsNaN(Start) || Double.IsInfinity(Start)) return;
		//Get fonts
		TUIFont Fnt = ConnectionType.CtorNullStore(IsSetter.DwSize.Font, JsType);
		TUITextDecoration TextDeco1 = ExcelFont.ConvertTextDecoration(IsSetter.DwSize.Font);
		TUISize TextSize = RefNum.GetStatsValues(TTextAndUnicodeInfo.M, Fnt, null);
		//Draw Grid labels.
		if (IsSetter.TimePrompt == false && BodyOnly) 
		{
			GetSerializer(RefNum, Coefficient, IsSetter, Political, Start);
			AnyIsHiddenBy(RefNum, Coefficient, IsSetter, Political, Start, TextSize.Height, LabelText, IsSetter.AcceptValue, CharSetUnicode.OptionsDates1904);
		}
		double c0 = IsSetter.EventB;
		if (IsSetter.ClientCorrId && !IsSetter.RpElement) c0 = 1; //in this case we should not skip the last label.
		if (c0 == 0) return;
		//Draw Axis labels
		if (IsCaptured) 
			DetectFileType(RefNum, ContextColumn, Coefficient, ConnectionType, IsSetter, Political, ReadWriteProp, c0, RotateZoom, RotateZoom, MoveLayerUp, Fnt, TextDeco1, TextSize, CurrentLocale);
	}

	private void DetectFileType(TransformToSsa CollectionName, TUIRectangle MessageFactory, TUIRectangle RegexType, ArraySeq AssignToken, CompilerAssign Mimetypes, CompilerAssign InToken, TUIBrush DefaultLocator, double ModeKind, double FillSelection, double Images, bool TypeExpression, TUIFont HasCoordinates, TUITextDecoration FireCount, TUISize ResponseLength, bool DbType)
	{
		double CPos;
		int IAxis;
		double AxisLog, Start;
		string StringValue = "", SCT = "";
		TUIColor ColorLS = TUIColor.Empty;
		bool LabelsParallelToAxis = TypeExpression ^ InToken.ConversationId;

		GetTypeInfo(RegexType, Mimetypes, ModeKind, false, Mimetypes.AcceptValue, out CPos, out IAxis, out AxisLog, out Start);
		if (Mimetypes.PluginsPath && !Mimetypes.Deserialize)
		{
			Start = (RegexType.Top + RegexType.Bottom) / 2;
			AxisLog /= 2; //to make lines start at the middle of the axis and don't overlap
		}
		if (Double.IsNaN(AxisLog) || Double.IsInfinity(AxisLog) || AxisLog == 0 || Math.Sign(AxisLog) != Math.Sign(IAxis)) return;

		double Start2 = 0;

		if (Mimetypes.ExceptionRef > Mimetypes.OwnerTree)
		{
			if (Mimetypes.RpElement)
				Start2 = Mimetypes.AcceptValue * IAxis;
			else if (Mimetypes.NameEscaped != null && OpenConnection(Mimetypes))
				Start2 = Mimetypes.AcceptValue * IAxis;
		}

		double NextTick = Start + Start2;
		HtmlStylizer[,] APixel;
		bool HasToolTips = GetTooltip(Mimetypes, ModeKind, Start, out APixel);
		double LastTick = 2 * Start - NextTick;

		CollectionName.GetTableInfo();
		try
		{
			int Count = 0;
			//standard routine is to draw the first label at the start, but if there is some extra space we draw it half way.
			while (NextTick * IAxis <= CPos + TargetAlias)
			{
				double CValue = PopMode(ref RegexType, Mimetypes, ModeKind, Mimetypes.AcceptValue, CharSetUnicode.OptionsDates1904, IAxis, AxisLog, Start + Start2, Count + 1, Mimetypes.QuotedString, false);
				double OldStartTime = Mimetypes.StartTimeUtc;

				int TipCount = Mimetypes.ItemIdPrompt == null ? 0 : Mimetypes.ItemIdPrompt.GetLength(1) - 1;
				if (!HasToolTips) TipCount = -1;
				double OuterPixels = Mimetypes.PluginsPath && Mimetypes.Deserialize ? (RegexType.Width / 2.5) : (CValue - NextTick);
				MinimiseClick(CollectionName, AssignToken, MessageFactory, RegexType, Mimetypes, InToken, DefaultLocator, FillSelection, TypeExpression, HasCoordinates, FireCount, ResponseLength, NextTick, Count, TipCount, ModeKind, OuterPixels, ref StringValue, ref SCT, ref ColorLS, DbType);
				if (Mimetypes.StartTimeUtc != OldStartTime) return;

				if (HasToolTips)
				{
					TextMessage(Mimetypes, TipCount, Count, APixel, LastTick, NextTick);
				}

				Count++;
				LastTick = NextTick;
				NextTick = CValue;
				if (Count > GroupWatermark) break;
			}

			TestFileExists(RegexType, Images, TypeExpression, LabelsParallelToAxis, Mimetypes, InToken, CollectionName, APixel, AssignToken, MessageFactory, ResponseLength, HasCoordinates, DefaultLocator, FireCount);
		}
		finally
		{
			CollectionName.Test2x3();
		}
	}

	private void TestFileExists(TUIRectangle LeftExpression, double WrittenEvents, bool IsRuntime, bool Verify, CompilerAssign NotLike, CompilerAssign ResponseTo, TransformToSsa AllowedMethods, HtmlStylizer[,] Referer, ArraySeq CommitCalled, TUIRectangle IsEnabled, TUISize AInteger, TUIFont InsertMode, TUIBrush FixedToken, TUITextDecoration DataTypeId)
	{
		if (Referer == null) return;
		ReadAsString(LeftExpression, IsRuntime, Verify, NotLike, ResponseTo, AllowedMethods, Referer, CommitCalled, IsEnabled, AInteger, InsertMode);
		SendBundle(Verify, NotLike.Deserialize, Referer, InsertMode, AInteger);
		ProcessStream(NotLike, IsEnabled, AllowedMethods, Referer, FixedToken);
		CreateOne(InsertMode, DataTypeId, IsEnabled, CommitCalled, AllowedMethods, Referer, NotLike.Deserialize);
		CheckName(LeftExpression, Verify, NotLike, ResponseTo, AllowedMethods, Referer, WrittenEvents);
	}

	private void ReadAsString(TUIRectangle VariableType, bool IsPublic, bool DateTimeUtc, CompilerAssign MockTaskItems, CompilerAssign IsUnknownBang, TransformToSsa IncludeMdc, HtmlStylizer[,] MoveLayerDown, ArraySeq Favicon, TUIRectangle SecretLength, TUISize MarginSize, TUIFont DeleteLayer)
	{
		for (int I = 0; I < MoveLayerDown.GetLength(0); I++)
		{
			for (int J = 0; J < MoveLayerDown.GetLength(1) - 1; J++)
			{
				if (I >= MoveLayerDown.GetLength(0)) break;
				if (!String.IsNullOrEmpty(MoveLayerDown[I, J].InsertSql))
				{
					if (MockTaskItems.Deserialize)
					{
						if (MoveLayerDown[I, J].Figure.Left != 0)
						{
							MoveLayerDown[I, J].Figure.Width = FromObjectRaw(MockTaskItems.Deserialize, VariableType, MoveLayerDown, I, J).Left - MoveLayerDown[I, J].Figure.Left;
							TTextAndUnicodeInfo TextInfo;
							double StyleFont = MockTaskItems.UriBaseV2.ReadingMode.HasValue ? MockTaskItems.UriBaseV2.ReadingMode.Value : VariableType.Bottom;
							if (!IsPublic) StyleFont = MockTaskItems.UriBaseV2.Search.HasValue ? MockTaskItems.UriBaseV2.Search.Value : VariableType.Top;

							TUIRectangle ImageR = GetRegisters(IncludeMdc, Favicon, SecretLength, VariableType, MockTaskItems, IsUnknownBang, StyleFont, DeleteLayer, MarginSize, MoveLayerDown[I, J].Figure.Left, DateTimeUtc, 1, 0, MoveLayerDown[I, J].Figure.Width, MoveLayerDown[I, J].InsertSql, 0, false, 0, out TextInfo, out MoveLayerDown[I, J].NonDBFile, out MoveLayerDown[I, J].MarkLocalA, out MoveLayerDown[I, J].VERSION);
							IndexInfo ParagraphWrapping = IndexInfo.TypeofGenList;
							if (ImageR.Width <= 0 || ImageR.Height <= 0) continue;
							TUIRectangle OutR = ToolEventArgs.AppendResults(out MoveLayerDown[I, J].Symbol, out MoveLayerDown[I, J].ErrorOccurred, TextInfo, GetGateCount.ImageSep, ref ParagraphWrapping, 0, 0, ImageR, 0, MoveLayerDown[I, J].NonDBFile, false, false, 0, 1, MoveLayerDown[I, J].MarkLocalA, CharSetUnicode.Linespacing, TVFlxAlignment.top, false);

							MoveLayerDown[I, J].ExpandedSQL = ParseThousands(MockTaskItems, IsPublic, MarginSize, OutR, OutR, ref MoveLayerDown[I, J].Symbol, ref MoveLayerDown[I, J].ErrorOccurred, 0);
							MoveLayerDown[I, J].ExpandedSQL = GetCompilation(IncludeMdc, MockTaskItems, IsUnknownBang, MoveLayerDown[I, J].ExpandedSQL, MoveLayerDown[I, J].MarkLocalA, 0, 1, ref MoveLayerDown[I, J].Symbol, ref MoveLayerDown[I, J].ErrorOccurred);

							MoveLayerDown[I, J].Figure.Y = MoveLayerDown[I, J].ExpandedSQL.Y;
							MoveLayerDown[I, J].Figure.Height = MoveLayerDown[I, J].ExpandedSQL.Height;
						}
					}
					else
					{
						if (MoveLayerDown[I, J].Figure.Bottom != 0)
						{
							MoveLayerDown[I, J].Figure.Height = -FromObjectRaw(MockTaskItems.Deserialize, VariableType, MoveLayerDown, I, J).Bottom + MoveLayerDown[I, J].Figure.Bottom;
							MoveLayerDown[I, J].Figure.Y -= MoveLayerDown[I, J].Figure.Height;
							TTextAndUnicodeInfo TextInfo;
							double StyleFont = MockTaskItems.UriBaseV2.TransEnd.HasValue ? MockTaskItems.UriBaseV2.TransEnd.Value : VariableType.Left;
							if (!IsPublic) StyleFont = MockTaskItems.UriBaseV2.Comparisons.HasValue ? MockTaskItems.UriBaseV2.Comparisons.Value : VariableType.Right;
							TUIRectangle ImageR = GetRegisters(IncludeMdc, Favicon, SecretLength, VariableType, MockTaskItems, IsUnknownBang, StyleFont, DeleteLayer, MarginSize, MoveLayerDown[I, J].Figure.Top, DateTimeUtc, 1, 0, MoveLayerDown[I, J].Figure.Height, MoveLayerDown[I, J].InsertSql, 90, false, 0, out TextInfo, out MoveLayerDown[I, J].NonDBFile, out MoveLayerDown[I, J].MarkLocalA, out MoveLayerDown[I, J].VERSION);
							IndexInfo ParagraphWrapping = IndexInfo.Prepare3;
							if (ImageR.Width <= 0 || ImageR.Height <= 0) continue;
							TUIRectangle OutR = ToolEventArgs.AppendResults(out MoveLayerDown[I, J].Symbol, out MoveLayerDown[I, J].ErrorOccurred, TextInfo, GetGateCount.Coral, ref ParagraphWrapping, 0, 90, ImageR, 0, MoveLayerDown[I, J].NonDBFile, false, false, 1, 0, MoveLayerDown[I, J].MarkLocalA, CharSetUnicode.Linespacing, TVFlxAlignment.center, false);

							MoveLayerDown[I, J].ExpandedSQL = ParseThousands(MockTaskItems, IsPublic, MarginSize, OutR, OutR, ref MoveLayerDown[I, J].Symbol, ref MoveLayerDown[I, J].ErrorOccurred, 0);
							MoveLayerDown[I, J].ExpandedSQL = GetCompilation(IncludeMdc, MockTaskItems, IsUnknownBang, MoveLayerDown[I, J].ExpandedSQL, MoveLayerDown[I, J].MarkLocalA, 1, 0, ref MoveLayerDown[I, J].Symbol, ref MoveLayerDown[I, J].ErrorOccurred);

							MoveLayerDown[I, J].Figure.X = MoveLayerDown[I, J].ExpandedSQL.Left;
							MoveLayerDown[I, J].Figure.Width = MoveLayerDown[I, J].ExpandedSQL.Width;
						}
					}
				}
			}
		}
	}
	#endregion
}
}

#endif
