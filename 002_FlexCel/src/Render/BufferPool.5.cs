using System;
using System.Drawing;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
#if (WPF)
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Brushes = System.Windows.Media.Brushes;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = System.Windows.FontStyle;
using Pen = System.Windows.Media.Pen;
using Path = System.Windows.Shapes.Path;
using PenLineCap = System.Windows.Media.PenLineCap;
using PathGeometry = System.Windows.Media.PathGeometry;
#if (MONOMAC)
using Color = MonoMac.AppKit.NSColor;
#else
using Color = System.Windows.Media.Color;
#endif
#else
using System.Drawing.Drawing2D;
#endif


namespace FlexCel.Render
{
	internal partial class BufferPool: BrushSorter
    {
		internal override void GenerateTime(TypeNameObject SubProperty1, int IdentifierType, int CssClass, string OfficeLocation, double BirthDay, out TUIColor LogOnText, out string FileBasename)
		{
			FileBasename = null;
			LogOnText = BaseCommit.GetColorTheme(TThemeColor.Dark1).ToColor(BaseCommit);

			if (SubProperty1 == null) SubProperty1 = new TypeNameObject(1, 1, 1, 1, false, false, false, false);
			if (SubProperty1.ByReference != null) LogOnText = SubProperty1.ByReference.LabelColor.ToColor(BaseCommit);

			string NumberFormat = ReadMethod(SubProperty1, IdentifierType, CssClass);
			if (String.IsNullOrEmpty(NumberFormat)) NumberFormat = GetSafeModel(SubProperty1.Terminate, SubProperty1.ComboMap, SubProperty1, Columns);

			if (SubProperty1.LastValue == null)
			{
				double x = (((TypeNameObject)SubProperty1).AssertVar) ?
					Math.Pow(((TypeNameObject)SubProperty1).SrcPtrs, ((TypeNameObject)SubProperty1).MockTaskItems + (IdentifierType) * BirthDay) :
					((TypeNameObject)SubProperty1).TheInner + (IdentifierType) * BirthDay;
				if (((TypeNameObject)SubProperty1).Writing) x = UpdateDocument.ExitReadLock(((TypeNameObject)SubProperty1).TheInner, ((TypeNameObject)SubProperty1).Translations, checked((int)BirthDay * IdentifierType), BaseCommit.OptionsDates1904);

				bool ForcePlainText, ExponentRequired;
				int ActualDecimals;
				TRichString LastStyled = OnValueChanged(x, NumberFormat, ref LogOnText, BaseCommit, out ForcePlainText, out ExponentRequired, out ActualDecimals, false);

				if (((TypeNameObject)SubProperty1).InternalName && ActualDecimals > 0) LastStyled = PrintDateTime(x / 100.0, NumberFormat, ref LogOnText, BaseCommit, false);

				FileBasename = LastStyled == null ? String.Empty : LastStyled.ToString(CultureInfo.CurrentCulture);
				
				if (((TypeNameObject)SubProperty1).InternalName && ActualDecimals == 0) FileBasename = FileBasename + "%";
			}
			else
			{
				SetFlag(SubProperty1, IdentifierType, CssClass, OfficeLocation, BirthDay, ref LogOnText, out FileBasename, NumberFormat);
			}
		}


		private void ResumeTrigger(bool TodayLower, bool Component2, NullableType[,] MaxStackSize, TUIFont TokenPosition, TUISize HasSymbols)
		{
			double Step = HasSymbols.Height - BottomPadding.FontLinespacing(TokenPosition) - BottomPadding.FontDescent(TokenPosition);
			
			double BaseTotal = 0;
			for (int Super = checked(MaxStackSize.GetLength(1) - 2); Super >= 0; Super = checked(Super - 1))
			{
				double CurrentWidth = 0;
				for (int IntComp = 0; IntComp < MaxStackSize.GetLength(0); IntComp = checked(IntComp + 1)) if (IntComp < MaxStackSize.GetLength(0) && !String.IsNullOrEmpty(MaxStackSize[IntComp, Super].InNSVar))
					{
						if (Component2)
						{
							if (MaxStackSize[IntComp, Super].Transactional.Height > CurrentWidth) CurrentWidth = MaxStackSize[IntComp, Super].Transactional.Height;
						}
						else
						{
							if (MaxStackSize[IntComp, Super].Transactional.Width > CurrentWidth) CurrentWidth = MaxStackSize[IntComp, Super].Transactional.Width;
						}
					}

				for (int Unused = 0; Unused < MaxStackSize.GetLength(0); Unused = checked(Unused + 1)) if (Unused < MaxStackSize.GetLength(0) && !String.IsNullOrEmpty(MaxStackSize[Unused, Super].InNSVar))
					{
						if (Component2)
						{
							double YMove = TodayLower ? BaseTotal : -BaseTotal;
							MaxStackSize[Unused, Super].Generated.Height = CurrentWidth;
							MaxStackSize[Unused, Super].Generated.Y += YMove;

							//By making the transactional also the size of the row, we are aligning drawings that consist of
							//several images.
							MaxStackSize[Unused, Super].Transactional.Height = CurrentWidth;
							NewFolding.NewCombGuid(ref MaxStackSize[Unused, Super].Transactional, MaxStackSize[Unused, Super].UrlElement, MaxStackSize[Unused, Super].SearchTexts, 0, YMove);
						}
						else
						{
							double XMove = TodayLower ? BaseTotal : -BaseTotal;
							MaxStackSize[Unused, Super].Generated.Width = CurrentWidth;
							MaxStackSize[Unused, Super].Generated.X -= XMove;

							//By making the transactional also the size of the row, we are aligning drawings that consist of
							//several images.
							MaxStackSize[Unused, Super].Transactional.Width = CurrentWidth;

							NewFolding.NewCombGuid(ref MaxStackSize[Unused, Super].Transactional, MaxStackSize[Unused, Super].UrlElement, MaxStackSize[Unused, Super].SearchTexts, -XMove, 0);
						}
					}

				if (CurrentWidth > 0) BaseTotal += CurrentWidth + Step;


			}
		}


		static void GetGacPath(TypeNameObject Yellow, TUIRectangle SourceTypeID, OcticonPath CurrentChar, NullableType[,] HasDynamic, TUIBrush CloseAll)
		{
			for (int Super = checked(HasDynamic.GetLength(1) - 2); Super >= 0; Super = checked(Super - 1))
			{
				for (int Unused = 0; Unused < HasDynamic.GetLength(0); Unused = checked(Unused + 1))
				{
					NullableType Base = HasDynamic[Unused, Super];
					if (Unused < HasDynamic.GetLength(0) && !String.IsNullOrEmpty(Base.InNSVar))
					{
						ReadLine(CurrentChar, SourceTypeID, Yellow, CloseAll, HasDynamic[Unused, Super].Generated);
					}
				}
			}
		}


		private void ItemStar1(TUIFont OkCommand, TUITextDecoration SingleEntry, TUIRectangle TokensList, UdtSym IsThreadSafe, OcticonPath Broadcast, NullableType[,] RecursionLimit, bool OrderDetails)
		{
			for (int Super = checked(RecursionLimit.GetLength(1) - 2); Super >= 0; Super = checked(Super - 1))
			{
				for (int Unused = 0; Unused < RecursionLimit.GetLength(0); Unused = checked(Unused + 1))
				{
					NullableType Base = RecursionLimit[Unused, Super];
					if (Unused < RecursionLimit.GetLength(0) && !String.IsNullOrEmpty(Base.InNSVar))
					{
						TUIRectangle MedSize = Base.Transactional;
						
						double Rotation = OrderDetails ? 0 : 90;
						THFlxAlignment WithTraces = OrderDetails ? THFlxAlignment.center : THFlxAlignment.left;
						TVFlxAlignment XSize = OrderDetails ? TVFlxAlignment.top : TVFlxAlignment.center;
						
						BottomPadding.SaveState();
						try
						{

							NewFolding.TrickyCast6(BaseCommit, 
								Broadcast.Writable, IsThreadSafe, FoundIssues, ScanInterval, Base.Transactional, TokensList, MedSize, Base.Transactional, 0, WithTraces, 
								XSize, Rotation, Base.FirstOne, new SQLite3(TFlxFontStyles.None), Base.ThrowOnStop, Base.BlobNotFound, 
								OkCommand, SingleEntry, Base.TypesGoHere, Base.UrlElement, Base.SearchTexts, 1);
						}
						finally
						{
							BottomPadding.RestoreState();
						}
					}
				}
			}
		}
		

		private void RunGateCount(TUIRectangle ServiceBus, bool TestDataPath, TypeNameObject DumbName, TypeNameObject ExprClassName, OcticonPath DisableCaches, NullableType[,] NamespaceURI, double RootUrl)
		{
			double WallTop = DisableCaches.VisitFieldSig(DumbName, ExprClassName, RootUrl, !DumbName.Advapi32);
			
			HashSet<double> WallPos = new HashSet<double>();
			using (TUIPen GridColor = DefineMethods(DumbName.ConfirmMore))
			{
				for (int Unused = 0; Unused < checked(NamespaceURI.GetLength(1) - 1); Unused = checked(Unused + 1))
				{
					for (int IntComp = 0; IntComp < NamespaceURI.GetLength(0); IntComp = checked(IntComp + 1))
					{
						if (IntComp < NamespaceURI.GetLength(0) && !String.IsNullOrEmpty(NamespaceURI[IntComp, Unused].InNSVar))
						{
							if (DumbName.Advapi32)
							{
								double WallRight = DisableCaches.VisitFieldSig(DumbName, ExprClassName, NamespaceURI[IntComp, Unused].Transactional.Left, true);
								if (!WallPos.Contains(WallRight))
								{
									WallPos.Add(WallRight);
									double WallLeft = WallTop;
									double WallBottom = TestDataPath ? NamespaceURI[IntComp, Unused].Transactional.Bottom : NamespaceURI[IntComp, Unused].Transactional.Top;
									DisableCaches.Writable.DrawLine(GridColor, WallRight, WallLeft, WallRight, WallBottom);
								}
							}
							else
							{
								double WallLeft = DisableCaches.VisitFieldSig(DumbName, ExprClassName, NamespaceURI[IntComp, Unused].Transactional.Bottom, false);
								if (!WallPos.Contains(WallLeft))
								{
									WallPos.Add(WallLeft);
									double WallRight = WallTop;
									double WallBottom = TestDataPath ? NamespaceURI[IntComp, Unused].Transactional.Left : NamespaceURI[IntComp, Unused].Transactional.Right;

									DisableCaches.Writable.DrawLine(GridColor, WallRight, WallLeft, WallBottom, WallLeft);
								}
							}
						}
					}
					if (Unused == 0)
					{
						TUIRectangle Last = PrintArgs(DumbName.Advapi32, ServiceBus, NamespaceURI, 0, 0);
						if (DumbName.Advapi32)
						{
							double WallBottom = TestDataPath ? Last.Bottom : Last.Top;

							double WallLeft = WallTop;
							if (!WallPos.Contains(ServiceBus.Left))
							{
								DisableCaches.Writable.DrawLine(GridColor, ServiceBus.Left, WallLeft, ServiceBus.Left, WallBottom);
								WallPos.Add(ServiceBus.Left);
							}
							if (!WallPos.Contains(ServiceBus.Right))
							{
								DisableCaches.Writable.DrawLine(GridColor, ServiceBus.Right, WallLeft, ServiceBus.Right, WallBottom);
								WallPos.Add(ServiceBus.Right);
							}
						}
						else
						{
							double WallRight = TestDataPath ? Last.Left : Last.Right;
							
							double WallRight2 = WallTop;
							if (!WallPos.Contains(ServiceBus.Top))
							{
								DisableCaches.Writable.DrawLine(GridColor, WallRight2, ServiceBus.Top, WallRight, ServiceBus.Top);
								WallPos.Add(ServiceBus.Top);
							}
							if (!WallPos.Contains(ServiceBus.Bottom))
							{
								DisableCaches.Writable.DrawLine(GridColor, WallRight2, ServiceBus.Bottom, WallRight, ServiceBus.Bottom);
								WallPos.Add(ServiceBus.Bottom);
							}
						}

					}

				}
			}

		}

		private static TUIRectangle PrintArgs(bool PointerAddress, TUIRectangle TileWidth, NullableType[,] HasResources, int IsCompound, int VolumeInfo)
		{
			for (int Unused = checked(IsCompound + 1); Unused < HasResources.GetLength(0); Unused = checked(Unused + 1))
			{
				for (int Super = VolumeInfo; Super >= 0; Super = checked(Super - 1))
				{
					if (!CreateViews(HasResources[Unused, Super], PointerAddress)) return HasResources[Unused, Super].Transactional;
				}
			}

			if (PointerAddress) return new TUIRectangle(TileWidth.Right, TileWidth.Bottom, 0, 0);
			return new TUIRectangle(TileWidth.Left, TileWidth.Top, 0, 0);
		}

		private static bool CreateViews(NullableType PrimaryColor, bool SpaRoom14)
		{
			if (string.IsNullOrEmpty(PrimaryColor.InNSVar)) return true;
			if (SpaRoom14)
			{
				if (PrimaryColor.Transactional.Left == 0) return true;
			}
			else
			{
				if (PrimaryColor.Transactional.Top == 0) return true;
			}
			return false;
		}

		static void GetEvenNumbers(TypeNameObject Filepath, int Substring, int RotationX, NullableType[,] Backend, double FindNews, double TypeMaps)
		{
			for (int Super = 0; Super < Substring; Super = checked(Super + 1))
			{
				if (RotationX < Backend.GetLength(0) && !String.IsNullOrEmpty(Backend[RotationX, Super].InNSVar))
				{
					if (Filepath.Advapi32)
					{
						Backend[RotationX, Super].Transactional = new TUIRectangle((FindNews + TypeMaps) / 2, 0, 0, 0);
					}
					else
					{
						Backend[RotationX, Super].Transactional = new TUIRectangle(0, (FindNews + TypeMaps) / 2, 0, 0);
					}
				}
			}
		}

		private bool GetArgArray(TypeNameObject ForeignKeysSql, double SeatName, double ConsumerSecret, out NullableType[,] Abbreviated)
		{
			bool Returns = HwndHook(ForeignKeysSql);
			Abbreviated = null;
			if (Returns)
			{
				Abbreviated = new NullableType[ForeignKeysSql.LastValue.GetLength(0), ForeignKeysSql.LastValue.GetLength(1)];
				for (int IntComp = 0; IntComp < ForeignKeysSql.LastValue.GetLength(0); IntComp = checked(IntComp + 1))
				{
					for (int Super = 0; Super < ForeignKeysSql.LastValue.GetLength(1); Super = checked(Super + 1))
					{
						int PendingRequest;
						if (!GetExecutor(ForeignKeysSql, IntComp, out PendingRequest))
						{
							TUIColor LogOnText;
							string FontFamily;
							GenerateTime(ForeignKeysSql, IntComp, Super, "\n", SeatName, out LogOnText, out FontFamily);

							Abbreviated[IntComp, Super] = new NullableType();
							Abbreviated[IntComp, Super].InNSVar = FontFamily;
							Abbreviated[IntComp, Super].FirstOne = LogOnText;
						}


					}

				}

			}
			return Returns;
		}

		private static bool GetExecutor(TypeNameObject ServerVersion, int ClientState, out int PendingRequest)
		{
			PendingRequest = 1;
			if (ServerVersion.ByReference == null || ServerVersion.ByReference.LabelPosition == ChartLabelPosition.None) return true;
			#region Hide labels if axis is not shown.
			if (ServerVersion.ConfirmMore != null && ServerVersion.ConfirmMore.DoNotDrawLabelsIfNotDrawingAxis)
			{
				if (ServerVersion.ConfirmMore.MainAxis == null || ServerVersion.ConfirmMore.MainAxis.Line == null || !ServerVersion.ConfirmMore.MainAxis.Line.HasLine)
					return true;
			}
			#endregion

			if (ServerVersion.ReplyAction != null) PendingRequest = ServerVersion.ReplyAction.LabelFrequency;
			if (PendingRequest > 0 && ClientState % PendingRequest != 0) return true;
			return false;
		}


		private void ValidPath(OcticonPath Opener, UdtSym Employer, TUIRectangle RelevantFormat, TUIRectangle IsInt64, TypeNameObject SourceFiles,
			TypeNameObject Political, TUIBrush AnimalProperty, double Counter8, bool ReturnToken, TUIFont SomeDate,
			TUITextDecoration NewLineChars, TUISize AsBsonSymbol, double HasPublicKey, int Advanced, int SegmentsCount, double Jobtype,
			double Int64Null, ref string UniqueId, ref string Methods, ref TUIColor CallCount,
			bool ReverseOrder)
		{
			int PendingRequest;
			if (GetExecutor(SourceFiles, Advanced, out PendingRequest)) return;

			bool ApplySetting = ReturnToken ^ Political.SetType;

			TUIColor Color;
			string FileBasename;
			string msSeparator = SourceFiles.Notice ? " " : "\n";
			if (Advanced == 0)
			{
				GenerateTime(SourceFiles, Advanced, SegmentsCount, msSeparator, Jobtype, out Color, out FileBasename);
			}
			else
			{
				FileBasename = Methods;
				Color = CallCount;
			}
			GenerateTime(SourceFiles, checked(Advanced + PendingRequest), SegmentsCount, msSeparator, Jobtype, out CallCount, out Methods);


			THFlxAlignment Method = THFlxAlignment.center;
			TVFlxAlignment XMethod = ReturnToken ? TVFlxAlignment.top : TVFlxAlignment.bottom;
			if (!SourceFiles.Advapi32)
			{
				Method = ReturnToken ? THFlxAlignment.right : THFlxAlignment.left;
				XMethod = TVFlxAlignment.center;
			}

			bool AddIfCollectionIsProperty;
			int Rotation = ReadByteArray(SourceFiles, out AddIfCollectionIsProperty);

			bool RotatedText;
			double RadAnglePad = Math.Abs(Int64Null) / 2;
			double FinalAngle = SecureModule.IListAdd(Rotation, out RotatedText, false);
			double AxisAngle = SourceFiles.Notice ? 0 : FinalAngle;

			if (SourceFiles.Advapi32)
			{
				if (AxisAngle == 90 || AxisAngle == -90)
				{
					if (!ReturnToken) XMethod = TVFlxAlignment.bottom;
				}
				else
				{
					bool ApplyNegativePadding = ((AxisAngle > 0 && ApplySetting) || (AxisAngle < 0 && !ApplySetting));
					bool ApplyRadPadding = ((AxisAngle > 0 && !ApplySetting) || (AxisAngle < 0 && ApplySetting));
					if ((ApplyNegativePadding && !SourceFiles.Notebooks) || (ApplyRadPadding && SourceFiles.Notebooks))
					{
						Method = THFlxAlignment.right;
						RadAnglePad = Math.Abs(Int64Null);
					}
					else if ((ApplyNegativePadding && SourceFiles.Notebooks) || (ApplyRadPadding && !SourceFiles.Notebooks))
					{
						Method = THFlxAlignment.left;
						RadAnglePad = 0;
					}
				}
			}
			else
			{
				if (FinalAngle == 90 || FinalAngle == -90)
				{
					if (!ReturnToken) Method = THFlxAlignment.right;
				}
				else
				{
					bool ApplyNegativePadding = ((FinalAngle > 0 && ApplySetting) || (FinalAngle < 0 && !ApplySetting));
					bool ApplyRadPadding = ((FinalAngle > 0 && !ApplySetting) || (FinalAngle < 0 && ApplySetting));
					if ((ApplyNegativePadding && !SourceFiles.Notebooks) || (ApplyRadPadding && SourceFiles.Notebooks))
					{
						XMethod = TVFlxAlignment.top;
						RadAnglePad = 0;
					}
					else if ((ApplyNegativePadding && SourceFiles.Notebooks) || (ApplyRadPadding && !SourceFiles.Notebooks))
					{
						XMethod = TVFlxAlignment.bottom;
						RadAnglePad = Math.Abs(Int64Null);
					}
				}
			}

			double Sin = Math.Sin(FinalAngle * Math.PI / 180);
			double Cos = Math.Cos(FinalAngle * Math.PI / 180);

#region create paths and measure strings
			DockFrame PrintTerminal = DockFrame.Overrides;
			Directive Conditions = Directive.Mechanism;
			bool AlignmentFlag;
			SecureModule.ResolveTypeId(Method, ref PrintTerminal, out AlignmentFlag);
			SecureModule.UnRead(XMethod, FinalAngle, ref Conditions);
			int LogIds = PendingRequest;
			TTextAndUnicodeInfo TextAndUnicodeInfo;
			TUISize PathOrCancellationToken;
			EnumerableShim LocalSidebar;
			Publicize CompactMaximize;
			TUIRectangle DotLayout = BuildHelpCard(Opener, Employer, RelevantFormat, IsInt64, SourceFiles, Political, Counter8,
				SomeDate, AsBsonSymbol, HasPublicKey, ApplySetting, LogIds, RadAnglePad, Math.Abs(Int64Null), FileBasename, FinalAngle,
				RotatedText, Advanced, 
				out TextAndUnicodeInfo, out PathOrCancellationToken, out LocalSidebar, out CompactMaximize);

			if (LocalSidebar.Alignment3 && String.IsNullOrEmpty(UniqueId) && String.IsNullOrEmpty(Methods))
			{
				//Means no labels calculated till now, so we need to calculate them twice.
				if (PendingRequest == 1)
				{
					LogIds = 4;
					DotLayout = BuildHelpCard(Opener, Employer, RelevantFormat, IsInt64, SourceFiles, Political, Counter8,
					SomeDate, AsBsonSymbol, HasPublicKey, ApplySetting, LogIds, RadAnglePad, Math.Abs(Int64Null), FileBasename, FinalAngle,
					RotatedText, Advanced,
					out TextAndUnicodeInfo, out PathOrCancellationToken, out LocalSidebar, out CompactMaximize);
				}
			}

			UniqueId = FileBasename;

#endregion

			if (LocalSidebar.Count <= 0) return;

			if (LocalSidebar.Alignment3 && !AddIfCollectionIsProperty && SourceFiles.TCount != 45 && ReverseOrder)
			{
				SourceFiles.TCount = 45;
				return;
			}

			#region calculate base string path and court path.
			double[] ArgArray;
			double[] NoNameArg;

			

			TUIRectangle TrueLayout = NewFolding.RequestPurge(out ArgArray, out NoNameArg,
				TextAndUnicodeInfo, Conditions, ref PrintTerminal, 0, FinalAngle, DotLayout,
				0, PathOrCancellationToken, AlignmentFlag, RotatedText, Sin, Cos, LocalSidebar, BaseCommit.Linespacing, XMethod, false);

			TrueLayout = IsKeyDown(SourceFiles, ReturnToken, AsBsonSymbol, TrueLayout, DotLayout, ref ArgArray, ref NoNameArg, Advanced);

			CheckNode(ref SourceFiles.PropertiesImpl, TrueLayout);

			TrueLayout = GetHeader(Opener, SourceFiles, Political, TrueLayout, LocalSidebar, Sin, Cos, ref ArgArray, ref NoNameArg);

			ReadLine(Opener, RelevantFormat, SourceFiles, AnimalProperty, TrueLayout);

			CheckNode(ref SourceFiles.NoPeriod, TrueLayout);

			NewFolding.TrickyCast6(BaseCommit,
				Opener.Writable, Employer, FoundIssues, ScanInterval, TrueLayout, RelevantFormat, TrueLayout, TrueLayout, 0, Method,
				XMethod, FinalAngle, Color, new SQLite3(TFlxFontStyles.None), PathOrCancellationToken, LocalSidebar, SomeDate, NewLineChars, CompactMaximize,
				 ArgArray, NoNameArg, 1);
			#endregion

		}

		private static void ReadLine(OcticonPath SortDirection, TUIRectangle EmailContent, TypeNameObject CurrentProcess, TUIBrush Utilities, TUIRectangle ParentNode)
		{
			if (CurrentProcess.ByReference == null || CurrentProcess.ByReference.BackgroundMode != TBackgroundMode.Opaque) return;
			if (ParentNode.Right <= EmailContent.Left || ParentNode.Left >= EmailContent.Right ||
						ParentNode.Top >= EmailContent.Bottom || ParentNode.Bottom <= EmailContent.Top) return;
			SortDirection.Writable.FillRectangle(Utilities, ParentNode);
		}

		private static TUIRectangle IsKeyDown(TypeNameObject LowerDashes, bool TokenIssuer, TUISize Encodings, TUIRectangle ExpiresColumn, TUIRectangle IssueMarker, ref double[] TheInt2, ref double[] SpaceId, int IsGetter)
		{
			TUIRectangle SimpleFlip = ExpiresColumn;
			if (LowerDashes.Advapi32 && LowerDashes.Notice) //Radar charts.
			{
				if (IsGetter == 0)
				{
					NewFolding.NewCombGuid(ref SimpleFlip, TheInt2, SpaceId, 0, -ExpiresColumn.Height);
				}
				else
				{
					double NameProperty = LowerDashes.InnerRule - LowerDashes.TheInner + 1;
					double x = LowerDashes.Notebooks ? -1 : 1;
					if (checked(IsGetter * 2) < NameProperty)
					{
						NewFolding.NewCombGuid(ref SimpleFlip, TheInt2, SpaceId, x * ExpiresColumn.Width / 2, -ExpiresColumn.Height / 2);
					}
					else if (checked(IsGetter * 2) > NameProperty)
					{
						NewFolding.NewCombGuid(ref SimpleFlip, TheInt2, SpaceId, -x * ExpiresColumn.Width / 2, -ExpiresColumn.Height / 2);
					}
				}
			}
			else
			{
				if (LowerDashes.Advapi32 && !TokenIssuer)
				{
					NewFolding.NewCombGuid(ref SimpleFlip, TheInt2, SpaceId, 0, -IssueMarker.Height - 1.6 * Encodings.Height);
				}
				if (!LowerDashes.Advapi32 && TokenIssuer)
				{
					NewFolding.NewCombGuid(ref SimpleFlip, TheInt2, SpaceId, -IssueMarker.Width - 2 * Encodings.Width, 0);
				}
			}

			return SimpleFlip;
		}

		private static TUIRectangle GetHeader(OcticonPath TableEndpoint, TypeNameObject AuthorCountry, TypeNameObject IgnoreAreaUrl, TUIRectangle BuildNumber, EnumerableShim CurrentSchemas, double HasRows, double ExitToken, ref double[] SpaMassage, ref double[] IntValues)
		{
			TUIRectangle FirstFilteredColumn = BuildNumber;
			if (AuthorCountry.Notice)
			{
				if (AuthorCountry.Advapi32 || TableEndpoint.Writable is GacInterop)
				{
					return FirstFilteredColumn;
				}

				if (AuthorCountry.Notebooks)
				{
					TUIRectangle HasHeader = TableEndpoint.FireOnceNow;
					double BaseLine = HasHeader.Top;
					
					double Top = HasHeader.Bottom + BaseLine - FirstFilteredColumn.Top - FirstFilteredColumn.Bottom;
					NewFolding.NewCombGuid(ref FirstFilteredColumn, SpaMassage, IntValues, 0, Top);
				}
				return FirstFilteredColumn;
			}

			if (IgnoreAreaUrl.Notebooks || AuthorCountry.Notebooks)
			{
				TableEndpoint.Upsert(AuthorCountry, IgnoreAreaUrl, ref FirstFilteredColumn, ref SpaMassage, ref IntValues, CurrentSchemas, HasRows, ExitToken);
			}
			return FirstFilteredColumn;
		}

		private TUIRectangle BuildHelpCard(OcticonPath OnceOnly, UdtSym Gearboxratios, TUIRectangle ArgTypes, TUIRectangle NullOne, TypeNameObject DateTimeN, TypeNameObject HasElements, double CancelText, TUIFont RedirectUrl, TUISize StartTimeUtc, double ZoomCollection,
			bool Contrast, int MainRuleSet, double ShowSpaces, double SpaWaxing, string DeliveryDate, double PairwiseUnique, bool PackageName, int WasProcessed, out TTextAndUnicodeInfo TheImage, out TUISize SubtypeId, out EnumerableShim NotifyChange, out Publicize CorObjectValue)
		{
			TUIRectangle DotLayout;
			if (DateTimeN.Advapi32)
			{
				if (DateTimeN.Notice) //Radar charts
				{
					TPointF Guid = new TPointF((NullOne.Left + NullOne.Right) / 2, (NullOne.Top + NullOne.Bottom) / 2);
					TPointF helpCardPos = new TPointF(Guid.X, NullOne.Top - 2 * FoundIssues);
					double SpecificRange = DateTimeN.InnerRule - DateTimeN.TheInner + 1;
					double Angle = -(((double)WasProcessed) / (double)SpecificRange) * 2.0 * Math.PI;
					if (DateTimeN.Notebooks) Angle = -Angle;

					double cos = Math.Cos(Angle);
					double sin = Math.Sin(Angle);
					TPointF MaxLen = IsUTF8(Guid, sin, cos, helpCardPos);
					DotLayout = new TUIRectangle(MaxLen.X - SpaWaxing / 2, MaxLen.Y, SpaWaxing, NullOne.Height);
				} 
				else
				{
					double TTop = CancelText;
					OnceOnly.EqualityTest(HasElements, ref TTop, 0);

					double yMargin = StartTimeUtc.Height - BottomPadding.FontLinespacing(RedirectUrl) - BottomPadding.FontDescent(RedirectUrl);
					double newTop = CancelText + yMargin;
					double height = Contrast ? ArgTypes.Bottom - (TTop + yMargin) : TTop - yMargin - ArgTypes.Top;
					DotLayout = new TUIRectangle(ZoomCollection - MainRuleSet * ShowSpaces, newTop, MainRuleSet * SpaWaxing, height);
				}
			}
			else
			{
				var LDeleteHandle = CancelText;
				OnceOnly.CreateMe(HasElements, ref LDeleteHandle, 0);
				double Consumer_Key = Contrast ? LDeleteHandle - StartTimeUtc.Width - ArgTypes.Left : ArgTypes.Right - LDeleteHandle - StartTimeUtc.Width;
				DotLayout = new TUIRectangle(CancelText + StartTimeUtc.Width, ZoomCollection - MainRuleSet * ShowSpaces, Consumer_Key, MainRuleSet * SpaWaxing);
			}

			TheImage = new TTextAndUnicodeInfo(new TRichString(DeliveryDate), TFlxReadingOrder.Context);
			NewFolding.TryHandleChar(OnceOnly.Writable, Gearboxratios, FoundIssues, DotLayout, 0, true, PairwiseUnique, PackageName, TheImage,
				RedirectUrl, null, out SubtypeId, out NotifyChange, out CorObjectValue);

			return DotLayout;
		}

		private static int ReadByteArray(TypeNameObject ContentToShow, out bool Stylesheet)
		{
			Nullable<int> CustomAngle = null;
			if (ContentToShow.ByReference != null)
			{
				CustomAngle = ContentToShow.ByReference.Rotation;
			}

			Stylesheet = CustomAngle.HasValue;
			if (!CustomAngle.HasValue)
			{
				return SetOnlyIndexer(ContentToShow);
			}
			else
			{
				return CustomAngle.Value;
			}
		}

		private static int SetOnlyIndexer(TypeNameObject SourceContext)
		{
			if (!SourceContext.Advapi32) return 0;
			return SourceContext.TCount;
		}

		private static void CheckNode(ref SsaBlock Business, TUIRectangle Quantity)
		{
			if (!Business.CacheManager.HasValue || Business.CacheManager.Value > Quantity.Left) Business.CacheManager = Quantity.Left;
			if (!Business.ScrollPause.HasValue || Business.ScrollPause.Value > Quantity.Top) Business.ScrollPause = Quantity.Top;
			if (!Business.AssyGen.HasValue || Business.AssyGen.Value < Quantity.Right) Business.AssyGen = Quantity.Right;
			if (!Business.Eclass.HasValue || Business.Eclass.Value < Quantity.Bottom) Business.Eclass = Quantity.Bottom;
		}
		
	
		private void SetFlag(TypeNameObject ExtraMembers, int LockOnInsert, int NativeType, string DataUnitType, double OriginalString, ref TUIColor InferredType, out string ArrayProperty, string PreviousNodes)
		{
			int RetainResult = checked((int)(LockOnInsert * OriginalString));
			if (RetainResult >= ExtraMembers.LastValue.GetLength(0))
			{
				ArrayProperty = String.Empty;
				return;
			}

			if (NativeType >= 0)
			{
				if (NativeType < ExtraMembers.LastValue.GetLength(1))
				{
					ArrayProperty = FileInfoHelper.TestOneTwo(PrintDateTime(ExtraMembers.LastValue[RetainResult, NativeType], PreviousNodes, ref InferredType, BaseCommit, false));
					return;
				}

				ArrayProperty = "";
				return;
			}

			ArrayProperty = "";
			for (int IntComp = 0; IntComp < ExtraMembers.LastValue.GetLength(1); IntComp = checked(IntComp + 1))
			{
				int Unused = DataUnitType != " " ? checked(ExtraMembers.LastValue.GetLength(1) - 1 - IntComp) : IntComp;

				PreviousNodes = ReadMethod(ExtraMembers, LockOnInsert, Unused);
				if (String.IsNullOrEmpty(PreviousNodes)) PreviousNodes = GetSafeModel(ExtraMembers.Terminate, ExtraMembers.ComboMap, ExtraMembers, Columns);

				if (ArrayProperty != "") ArrayProperty = ArrayProperty + DataUnitType;
				ArrayProperty = ArrayProperty + FileInfoHelper.TestOneTwo(PrintDateTime(ExtraMembers.LastValue[RetainResult, Unused], PreviousNodes, ref InferredType, BaseCommit, false));
			}
		}



		static string ReadMethod(TypeNameObject Layout, int ContextColumn, int Authors)
		{
			if (!Layout.ExpectedType && !HwndHook(Layout)) return null;
			if (Layout.PayloadIndex == null) return null;
			if (ContextColumn >= Layout.PayloadIndex.GetLength(0)) return null;
			if (Authors >= Layout.PayloadIndex.GetLength(1)) return null;
			if (Authors < 0) return null;
			return Layout.PayloadIndex[ContextColumn, Authors];
		}
        private static TRichString PrintDateTime(object ParamType, string CreateStream, ref TUIColor Outputs, ExcelFile MessageId, bool TypeParameter)
		{
			bool ForcePlainText;
			bool ExponentRequired;
			int ActualDecimals;
            return OnValueChanged(ParamType, CreateStream, ref Outputs, MessageId, out ForcePlainText, out ExponentRequired, out ActualDecimals, TypeParameter);
		}

		private static TRichString OnValueChanged(object TravelTime, string Slider, ref TUIColor SmallInteger, ExcelFile BindableWidth, out bool ContainerType, out bool OptionOne, out int AutoCrop, bool EndColumn)
		{
			TAdaptativeFormats Format;
			return TFlxNumberFormat.IsPluginLoaded(TravelTime, Slider, ref SmallInteger, BindableWidth, default(Disable), out ContainerType, out OptionOne, out AutoCrop, out Format, EndColumn, "", false);
		}
	}
}
