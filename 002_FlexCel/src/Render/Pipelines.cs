using System;
using FlexCel.Core;
using System.IO;
#if WPF
using FlexCel.Core.Wpf;
#else
using System.Drawing;
#endif

namespace FlexCel.Render
{
	internal class Pipelines
	{
		[Borrower]
		public MvxConsoleView StateEquals;
		[Borrower]
		public ExcelFile Calltype;
		[Borrower]
		public TShapeProperties Sessionless;
		[Borrower]
		public TimeAuto RecurSym;

		//Resolved shape stuff
		public TUIRectangle InKeywordRole;
		public readonly TUIRectangle OrderDate;


		public TClippingStyle LogsDescr;
		public double EmptyRecords;
		public bool GradientOutput;

		public Pipelines(MvxConsoleView ModuleType, ExcelFile HistorySize, TShapeProperties SingleEntry, TimeAuto TargetForm,
			TUIRectangle CallLocation, TUIRectangle IsPartialPart, double Representation, TClippingStyle PathExample, bool NotOrdered)
		{
			StateEquals = ModuleType;
			Calltype = HistorySize;
			Sessionless = SingleEntry;

			RecurSym = TargetForm;
			InKeywordRole = CallLocation;
			OrderDate = IsPartialPart;

			EmptyRecords = Representation;
			LogsDescr = PathExample;
			GradientOutput = NotOrdered;
		}

		private static TUIColor VariadicArgs2(ExcelFile WhenEmpty, TShapeProperties IsLarge, uint Forwarders, double ChildObject, bool MainBundlePath, out bool ExceptionCode, int IsOriginalFile)
		{
			TUIColor c = HasDefinedType(WhenEmpty, IsLarge, Forwarders, MainBundlePath, out ExceptionCode, IsOriginalFile);
			if (ChildObject < 1)
			{
				return TUIColor.FromArgb((int)Math.Round(ChildObject * 255), c.R, c.G, c.B);
			}

			return c;
		}


		private static TUIColor HasDefinedType(ExcelFile ExplicitThis, TShapeProperties PublicBlobName, uint MaximumItems, bool SchemaSet, 
			out bool Jobname, int SUCCEEDED)
		{
			Jobname = false;
			int TreeId = (int)((MaximumItems & 0xFF000000) >> 24);
			if ((TreeId & 0x01) != 0) //Is SysColor
			{
				return TUIColor.FromArgb((int) (MaximumItems & 0xFF), (int)(MaximumItems & 0xFF00) >> 8, (int)(MaximumItems & 0xFF0000) >> 16);
			}
			else if ((TreeId & 0x08) != 0) //SchemeColor
			{
				int Vocabulary = (int)(MaximumItems & 0xFFFF) - 0x07;
				if (Vocabulary > 0 && Vocabulary <= ExplicitThis.ColorPaletteCount)
				{
					return ExplicitThis.GetColorPalette(Vocabulary);
				}
				if (Vocabulary == ExplicitThis.ColorPaletteCount + 1 && SchemaSet)  //textColor;
                {
					Jobname = true;
					return TUIColor.FromArgb(0xFF,0,0,0);
				}
				else if (SchemaSet)
				{
					return Colors.White;
				}
				else
				{
					return Colors.Black;
				}
			}
			else if ((TreeId & 0x10) != 0) //system color
			{
				return HasObjectType(ExplicitThis, PublicBlobName, MaximumItems, SUCCEEDED);
			}
			else
			{
				return TUIColor.FromArgb((int)(MaximumItems & 0xFF), (int)(MaximumItems & 0xFF00) >> 8, (int)(MaximumItems & 0xFF0000) >> 16);
			}
		}

		private static TUIColor LoadSettings(long TopMessage)
		{
			//Preset 2005 colors.
			switch (TopMessage)
			{
				case 0: return ETagTuple.MatchIndex;
				case 1: return ETagTuple.Rotate180;
				case 2: return ETagTuple.VerifyText;
				case 3: return ETagTuple.PaddingRight;
				case 4: return ETagTuple.FloatValue;
				case 5: return ETagTuple.Tracks;
				case 6: return ETagTuple.IsAbstract;
				case 7: return ETagTuple.LogWriter;
				case 8: return ETagTuple.LoadPalette;
				case 9: return ETagTuple.NextRowKey;
				case 10: return ETagTuple.IsEmptyTag;
				case 11: return ETagTuple.Weather;
				case 12: return ETagTuple.Questions;
				case 13: return ETagTuple.Emails;
				case 14: return ETagTuple.IsNegative;
				case 15: return ETagTuple.HasElements;
				case 16: return ETagTuple.MacKey;
				case 17: return ETagTuple.IsOperator;
				case 18: return ETagTuple.RootClass;
				case 19: return ETagTuple.MaxPoolSize;
				case 20: return TUIColor.Empty;
			}
			return TUIColor.Empty;
		}

		private static int TryDeleteIndex(int Int32Property, int ToolLayer)
		{
			int a = Int32Property + ToolLayer;
			if (a < 0) a = 0;
			if (a > 0xFF) a = 0xFF;
			return a;
		}

		private static TUIColor FindImpl(TUIColor IDontWork, int IsListening)
		{
			return TUIColor.FromArgb(IDontWork.A, TryDeleteIndex(IDontWork.R, IsListening), TryDeleteIndex(IDontWork.G, IsListening), TryDeleteIndex(IDontWork.B, IsListening));
		}

		private static TUIColor StartNewNode(TUIColor FidOrder, int MapReduce, int TestStream, int SymbolWriter)
		{
			return TUIColor.FromArgb(FidOrder.A, TryDeleteIndex(FidOrder.R, MapReduce), TryDeleteIndex(FidOrder.G, TestStream), TryDeleteIndex(FidOrder.B, SymbolWriter));
		}

		private static int DeleteArea(int ClrType, double Interceptor)
		{
			int a = (int)(ClrType * Interceptor);
			if (a < 0) return 0;
			if (a > 0xFF) return 0xFF;
			return a;
		}

		private static TUIColor IntComplex(TUIColor EventHubName, double ParsedOperator)
		{
			return TUIColor.FromArgb(EventHubName.A, DeleteArea(EventHubName.R, ParsedOperator), DeleteArea(EventHubName.G, ParsedOperator), DeleteArea(EventHubName.B, ParsedOperator));
		}

		private static TUIColor ReadBson(TUIColor OpeningBracket, double RequiredArity)
		{
			return TUIColor.FromArgb(OpeningBracket.A,
				255 - DeleteArea((255 - OpeningBracket.R), RequiredArity), 
				255 - DeleteArea((255 - OpeningBracket.G), RequiredArity),
				255 - DeleteArea((255 - OpeningBracket.B), RequiredArity));
		}

		private static TUIColor HasObjectType(ExcelFile MethodInfos, TShapeProperties LogOnType, long CamelCaseText, int CallMethod)
		{
			if (CallMethod > 20) return TUIColor.Empty;
			if (CamelCaseText <= 20) return LoadSettings(CamelCaseText);

			TUIColor c = TUIColor.Empty;
			if ((CamelCaseText & 0xFF) <= 0x14)
			{
				c = LoadSettings(CamelCaseText & 0x00FF);
			}

			if ((CamelCaseText & 0x8000) != 0) c = Colors.Gray;

			int Mv2Text = (int)((CamelCaseText & 0x00FF0000) >> 16);
			bool a;
			switch (CamelCaseText & 0x000000FF)
			{
				case 0xF0:
					c = VariadicArgs2(MethodInfos, LogOnType, (uint)LogOnType.ShapeOptions.AsLong(TShapeOption.fillColor, 0), 
						LogOnType.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out a, CallMethod + 1); //FillColor
					break;
				case 0xF1:
					if (!LogOnType.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 0x03)) //If shape has no line then use Fill Color
					{
						c = VariadicArgs2(MethodInfos, LogOnType, (uint)LogOnType.ShapeOptions.AsLong(TShapeOption.fillColor, 0), 
							LogOnType.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out a, CallMethod + 1); //fillColor 
					}
					else
					{
						c = VariadicArgs2(MethodInfos, LogOnType, (uint)LogOnType.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), 
							LogOnType.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out a, CallMethod + 1); //lineColor; 
					}
					break;
				case 0xF2:
					c = VariadicArgs2(MethodInfos, LogOnType, (uint)LogOnType.ShapeOptions.AsLong(TShapeOption.lineColor, 0), 
						LogOnType.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out a, CallMethod + 1); //lineColor;
					break;
				case 0xF3:
					c = VariadicArgs2(MethodInfos, LogOnType, (uint)LogOnType.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), 
						LogOnType.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out a, CallMethod + 1); //shadowColor;
					break;
				case 0xF5:
					c = VariadicArgs2(MethodInfos, LogOnType, (uint)LogOnType.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), 
						LogOnType.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out a, CallMethod + 1); //fillBackColor;
					break;
				case 0xF6:
					c = VariadicArgs2(MethodInfos, LogOnType, (uint)LogOnType.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out a, CallMethod + 1); //lineBackColor;; //No Op
					break;
				case 0xF7:
					c = VariadicArgs2(MethodInfos, LogOnType, (uint)LogOnType.ShapeOptions.AsLong(TShapeOption.fillColor, 0), 
						LogOnType.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out a, CallMethod + 1); //fillColor;
					break;
				case 0xFF:
					c = TUIColor.FromArgb((int)(CamelCaseText & 0xFF00) >> 8, (int)(CamelCaseText & 0x00FF0000) >> 16, (int)((CamelCaseText & 0xFF000000) >> 24)); //Hardcoded Color
					break;
			}

			//Lum mod
			switch ((CamelCaseText & 0x00000F00) >> 8)
			{
				case 1:
					c = IntComplex(c, Mv2Text / 255.0); //lumMod Case 1:
					break;
				case 2:
					c = ReadBson(c, Mv2Text / 255.0); //lumOff  Case 2:
					break;
				case 3:
					c = FindImpl(c, Mv2Text); //lumLoOff
					break;
				case 4:
					c = FindImpl(c, -Mv2Text); //lumLoMod
					break;
				case 5:
					c = StartNewNode(TUIColor.FromArgb(Mv2Text, Mv2Text, Mv2Text), -c.R, -c.G, -c.B); //hueModLum
					break;
				case 6:
					int r = c.R < Mv2Text ? 0 : 0xFF;
					int g = c.G < Mv2Text ? 0 : 0xFF;
					int b = c.B < Mv2Text ? 0 : 0xFF;
					c = TUIColor.FromArgb(c.A, r, g, b);
					break; //blackLum
			}

			if ((CamelCaseText & 0x4000) != 0) //xor
			{
				c = TUIColor.FromArgb(c.R ^0x80, c.G ^ 0x80, c.B ^ 0x80);
			}
			if ((CamelCaseText & 0x2000) != 0) //invert
			{
				c = TUIColor.FromArgb(255 - c.R, 255 - c.G, 255 - c.B);
			}
			return c;
		}

		protected bool ToSingleLine(bool Updated)
		{
			return RecurSym.Shared == 0 || !Updated;
		}


		private static TUIColorBlend PreWhen(TUIColorBlend NameFullPath, double Notnull)
		{
			int n = NameFullPath.Count;
			TUIColorBlend b = new TUIColorBlend(n * 2 - 1);
			for (int i = 0; i < n; i++)
			{
				b[i] = new TUIGradientStop((1-NameFullPath[n - i - 1].Position) * Notnull, NameFullPath[n - 1 - i].Color);
				b[n * 2 - 2 - i] = new TUIGradientStop(Notnull + NameFullPath[n - i - 1].Position * (1 - Notnull), NameFullPath[n - 1 - i].Color);
			}

			return b;
		}

		private static TUIColorBlend InterpretToken(ExcelFile IsPreserveSig, TShapeProperties IssueDate, byte[] TargetName, double OnlyFor, double HttpServer,
			byte[] ReflectedType, double AddDupTask, bool BundleState, bool Nested, TUIColor AssetsDir, TUIColor Schemas, bool ContextColumn)
		{
			int c = 0;
			if (TargetName != null && TargetName.Length > 0) c = (TargetName.Length - 6) / 8;

			TUIColorBlend b = new TUIColorBlend(c);

			int StartScript = 6;
			for (int i = 0; i < c; i++)
			{
				bool HasEventCategory;
				double d;
				if (ReflectedType == null || ReflectedType.Length != c)
				{
					d = OnlyFor + (HttpServer - OnlyFor) * i / (c - 1.0);
				}
				else
				{
					d = ReflectedType[i] / 255.0;
				}

				TUIColor ResolveName = VariadicArgs2(IsPreserveSig, IssueDate, BitConverter.ToUInt32(TargetName, StartScript), d, true, out HasEventCategory, 0);
				double BooleanQuestion = BitConverter.ToUInt16(TargetName, StartScript + 5) / 256.0;
				if (ContextColumn)
				{
					b[c - 1 - i] = new TUIGradientStop(1 - BooleanQuestion, ResolveName);
				}
				else
				{
					b[i] = new TUIGradientStop(BooleanQuestion, ResolveName);
				}

				StartScript += 8;
			}

			TUIColor EqualityObjName = BundleState ? Schemas : AssetsDir;
			TUIColor FstWitness = BundleState ? AssetsDir : Schemas;
			b.EnsureMinimumAndMaximum(EqualityObjName, FstWitness);
			if (BundleState) b.InvertColorBlend();


			if (AddDupTask > 0.0 && AddDupTask < 1)
			{
				bool r = Nested;
				if (BundleState) r = !r;
				double Position = r ? AddDupTask : 1 - AddDupTask;
				b = PreWhen(b, Position);
			}

			return b;
		}

		internal static TUIBrush Imports(ExcelFile MinSize, TShapeProperties Secondary, TUIRectangle IsOnProvider, TFillType Outputs)
		{
			TUIRectangle Capn = IsOnProvider;
			if (Secondary.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 0x01))
			{
				Capn = TUIRectangle.FromLTRB(Secondary.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0), Secondary.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
					Secondary.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0), Secondary.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
			}

			if (Capn.Width <= 0 || Capn.Height <= 0) return null;


			bool HasRequestIguour;
			double LkOpacity = Secondary.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			TUIColor RelPath = VariadicArgs2(MinSize, Secondary, Secondary.ShapeOptions.MatchString(TShapeOption.fillColor, 0xFFFFFFFF), 
				LkOpacity, true, out HasRequestIguour, 0);
			double EqualityId = Secondary.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
			TUIColor HoottCert = VariadicArgs2(MinSize, Secondary, Secondary.ShapeOptions.MatchString(TShapeOption.fillBackColor, 0xFFFFFFFF), 
				EqualityId, true, out HasRequestIguour, 0);
			bool HasDupAdmonitionMiddleName = Outputs == TFillType.ShadeCenter || Outputs == TFillType.ShadeShape;

			double FiftyServers = HasDupAdmonitionMiddleName ? 0 : Secondary.ShapeOptions.As1616(TShapeOption.fillAngle, 0);


			while (FiftyServers <= -360) FiftyServers += 360;
			while (FiftyServers >= 360) FiftyServers -= 360;

			double UiElement = Secondary.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
			bool DoNotCopy = !HasDupAdmonitionMiddleName;
			bool HasJarFile = false;
			if (UiElement < -100) UiElement = -100;
			if (UiElement > 100) UiElement = 100;
			if (UiElement < 0)
			{
				UiElement += 100;
				DoNotCopy = !DoNotCopy;
				HasJarFile = !HasJarFile;
			}

			UiElement = 1 - UiElement / 100.0;
			if (UiElement >= 1)
			{
				UiElement = 0;
				DoNotCopy = !DoNotCopy;
			}

			if (FiftyServers < 0) DoNotCopy = !DoNotCopy;
			if (DoNotCopy)
			{
				AutoFromLoMdHi(ref LkOpacity, ref RelPath, ref EqualityId, ref HoottCert);
			}

			byte[] CodeColumn = Secondary.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			byte[] FeatureArgs = Secondary.ShapeOptions.GetGradientStopAlpha();
			bool HonestyHasRef = true;
			switch (Outputs)
			{
				default:
					{
						double CalibratedMs2 = ReadHeader(Secondary, HonestyHasRef, -FiftyServers - 90);
						TUILinearGradientBrush bdLinearGradientBrush = TUILinearGradientBrush.Create(Capn, RelPath, HoottCert, CalibratedMs2, Outputs == TFillType.ShadeScale);
						if ((CodeColumn != null && CodeColumn.Length > 0) || UiElement != 0)
						{
							bdLinearGradientBrush.InterpolationColors = HasScore(InterpretToken(MinSize, Secondary, CodeColumn, LkOpacity,
								EqualityId, FeatureArgs, UiElement, DoNotCopy, HasJarFile,
								RelPath, HoottCert, HasDupAdmonitionMiddleName));
						}
						else
						{
							bdLinearGradientBrush.InterpolationColors = IsNamespace(RelPath, HoottCert, 0, 1);
						}

						return bdLinearGradientBrush;
					}
				case TFillType.ShadeCenter:
				case TFillType.ShadeShape:
					{
						double EndOffset = Secondary.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
						double GetOutput = Secondary.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
						TPointF StageType = new TPointF(IsOnProvider.Left + EndOffset * IsOnProvider.Width, IsOnProvider.Top + GetOutput * IsOnProvider.Height);

						TUIPathGradientBrush IsPublished = TUIPathGradientBrush.Require(HonestyHasRef, Capn, StageType);
						IsPublished.CenterColor = RelPath;
						IsPublished.SurroundColor = HoottCert;
						if ((CodeColumn != null && CodeColumn.Length > 0) || UiElement != 0)
						{
							IsPublished.InterpolationColors = HasScore(InterpretToken(MinSize, Secondary, CodeColumn, LkOpacity,
								EqualityId, FeatureArgs, UiElement, DoNotCopy, HasJarFile,
								RelPath, HoottCert, HasDupAdmonitionMiddleName));
						}
						else
						{
							IsPublished.InterpolationColors = IsNamespace(HoottCert, RelPath, 0, 1);
						}
						return IsPublished;
					}
			}
		}

		private static double ReadHeader(TShapeProperties AThing, bool ImplicitAuth, double NotFound)
		{
			if (AThing != null && !ImplicitAuth)
			{
				double w = AThing.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (AThing.FlipH ^ AThing.FlipV) w = -w;
				return NotFound - w;
			}
			return NotFound;
		}

		private static void AutoFromLoMdHi(ref double ReadMore, ref TUIColor UniversalTime, ref double UriFormatText, ref TUIColor CountryType)
		{
			TUIColor TmpColor = UniversalTime;

			UniversalTime = CountryType;
			CountryType = TmpColor;

			double TmpDouble = UriFormatText;
			UriFormatText = ReadMore;
			ReadMore = TmpDouble;
		}

		internal static TUIImage Repeat2(ExcelFile UnderlyingType, TShapeProperties Altitude, TFillType EndOffset, out TUIImageAttributes Endpoints, out double Median, out double TestRegister, double ServerHi)
		{
			using (Stream s = Altitude.FormatWith(UnderlyingType, EndOffset, out Endpoints, out Median, out TestRegister))
			{
				if (s == null) return null;
				TUIImage im = TUIImage.FromStream(s);
				TestRegister = TestRegister * ServerHi;
				Median = Median * ServerHi;

				if (Median == 0 || TestRegister == 0)
				{
					Median = im.WidthInPoints;
					TestRegister = im.HeightInPoints;
				}

				double ss = Altitude.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
				if (EndOffset == TFillType.Pattern)
				{
					bool HasRequestIguour;
					TUIColor b1 = VariadicArgs2(UnderlyingType, Altitude, Altitude.ShapeOptions.MatchString(TShapeOption.fillBackColor, 0xFFFFFFFF), 
						ss, true, out HasRequestIguour, 0);
					TUIColor f1 = VariadicArgs2(UnderlyingType, Altitude, Altitude.ShapeOptions.MatchString(TShapeOption.fillColor, 0xFFFFFFFF), 
						ss, true, out HasRequestIguour, 0);
					TUIImageAttributes.ColorImage(ref Endpoints, b1, f1);
				}
				else
				{
					if (ss < 1)
					{
						TUIImageAttributes.MakeTransparent(ref Endpoints, ss);
					}
				}

				return im;
			}
		}

		internal static TUIBrush StopTotal(MvxConsoleView JumpOrigins, ExcelFile EmptySubject, TShapeProperties ReceiveCalls, TFillType MasterKey, 
			TUIRectangle Disallow, double ReturnToken)
		{
			double Rps;
			double MemoryValue;
			TUIImageAttributes ElseField = null;

			try
			{
				using (TUIImage uiImage = Repeat2(EmptySubject, ReceiveCalls, MasterKey, out ElseField, out Rps, out MemoryValue, ReturnToken))
				{
					if (uiImage == null) return null;
					using (TUIImage ListCopy = uiImage.EvaluateRules(ElseField))
					{
						double[] im = AppendCookie(MasterKey, ref Disallow, ReturnToken, ListCopy);

						return TUITextureBrush.Create(ListCopy, im, JumpOrigins.GetTimeAfter());
					}
				}
			}
			finally
			{
				if (ElseField != null) ElseField.Dispose();
			}
		}

		public static double[] AppendCookie(TFillType MemberProvider, ref TUIRectangle ChildrenTokens, double ParentSpaceId, TUIImage DesiredWidth)
		{
			double[] im = new double[6];
			im[4] = ChildrenTokens.Left;
			im[5] = ChildrenTokens.Top;
			if (MemberProvider == TFillType.Picture && DesiredWidth.Width > 0 && DesiredWidth.Height > 0 && ChildrenTokens.Height > 0 && ChildrenTokens.Width > 0)
			{
				//Respect disp.
				im[0] = ChildrenTokens.Width / DesiredWidth.Width;
				im[3] = ChildrenTokens.Height / DesiredWidth.Height;
			}
			else if ((MemberProvider != TFillType.Picture))
			{
				//tile
				im[0] = ParentSpaceId;
				im[3] = ParentSpaceId;
			}
			else
			{
				im[0] = 1;
				im[3] = 1;
			}

			return im;
		}

		internal static TUIBrush ParseServers(ExcelFile BagType, TShapeProperties Ellipsis, TimeAuto ElseBlock, ViewActions WasSuccessful)
		{
			double m = Ellipsis.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			bool HasEventCategory;
			TUIColor col = VariadicArgs2(BagType, Ellipsis, Ellipsis.ShapeOptions.MatchString(TShapeOption.fillColor, 0xFFFFFFFF), m,
				true, out HasEventCategory, 0); //Fill won't be black
			if (ElseBlock.Shared != JsonContract.NumLoBounds && HasEventCategory) return null;
			if (ElseBlock.Shared != 0)
			{
				TShapeOption ConfigFile = ElseBlock.SessionField <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
				col = VariadicArgs2(BagType, Ellipsis, (uint)Ellipsis.ShapeOptions.AsLong(ConfigFile, 0x808080), 
					Ellipsis.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out HasEventCategory, 0);
				if (HasEventCategory) return null;
			}

			if (!JobWasExecuted(ref col, WasSuccessful)) return null;
			return TUISolidBrush.Create(col);
		}

		private static bool JobWasExecuted(ref TUIColor DECREASING, ViewActions ReadAs)
		{
			switch (ReadAs)
			{
				case ViewActions.EventCategory:
					return false;
				case ViewActions.TypesGoHere:
					DECREASING = ReadBson(DECREASING, 0.6);
					break;
				case ViewActions.MessageNumber:
					DECREASING = ReadBson(DECREASING, 0.8);
					break;
				case ViewActions.EnclosingClass:
					DECREASING = IntComplex(DECREASING, 0.6);
					break;
				case ViewActions.ColumnJobGroup:
					DECREASING = IntComplex(DECREASING, 0.8);
					break;
			}

			return true;
		}

		internal TUIBrush IsWhiteSpace()
		{
			//For 2D rendering like rectangle
			return GetStreamQueue(false);
		}

		internal TUIBrush GetStreamQueue(bool Warnings)
		{
			return Given1(Warnings, ViewActions.BlockComment);
		}

		internal TUIBrush Given1(bool BuildingEngine, ViewActions NormalizedUri)
		{
			return FixtureSetUp(StateEquals, Calltype, InKeywordRole, Sessionless, RecurSym, EmptyRecords, BuildingEngine, NormalizedUri);
		}

		protected static TUIBrush FixtureSetUp(MvxConsoleView CurrentState, ExcelFile RegisterText, TUIRectangle SysInfo, TShapeProperties SkillIds, 
			TimeAuto IsPublished, double IsNotId, bool HandlesClause, ViewActions PairwiseUnique)
		{
			if (SkillIds.ShapeOptions == null) return null;
			if (SkillIds.ShapeFill != null)
			{
				if (!SkillIds.ShapeFill.HasFill) return null;
				TFillStyle FormatWith = SkillIds.ShapeFill.GetFill(RegisterText);
				return CreateEndNode(SysInfo, CurrentState, RegisterText, FormatWith, IsNotId, PairwiseUnique, SkillIds);
			}

			if (IsPublished.Shared == 0 || (IsPublished.Shared == JsonContract.MatchRegex && !HandlesClause))
			{
				if (!SkillIds.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !HandlesClause, 0x04)) return null; //Fill won't be null
			}
			if (IsPublished.Shared == 0)
			{
				int Outputs = SkillIds.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
				TFillType GetOutput = (TFillType)Outputs;
				switch (GetOutput)
				{
					case TFillType.Pattern:
					case TFillType.Tile:
					case TFillType.Picture:
						return StopTotal(CurrentState, RegisterText, SkillIds, GetOutput, SysInfo, IsNotId);
					case TFillType.Gradient:
					case TFillType.ShadeCenter:
					case TFillType.ShadeShape:
					case TFillType.ShadeScale:
					case TFillType.ShadeTitle:
						return Imports(RegisterText, SkillIds, SysInfo, (TFillType)Outputs);
				}
			}

			return ParseServers(RegisterText, SkillIds, IsPublished, PairwiseUnique);
		}

		public static TUIBrush MakeNewVersion(TUIRectangle MinifyOutput, MvxConsoleView AllTargets, ExcelFile ProjectItems, TFillStyle HttpGone, double RuntimeValue, TShapeProperties Minimize)
		{
			return CreateEndNode(MinifyOutput, AllTargets, ProjectItems, HttpGone, RuntimeValue, ViewActions.BlockComment, Minimize);
		}

		public static TUIBrush CreateEndNode(TUIRectangle ByteProperty, MvxConsoleView ExternAlias, ExcelFile TopIntentScore, TFillStyle FakeContainer, double DeviceInfo, ViewActions LowerBound, TShapeProperties HoistedReturn)
		{
			if (FakeContainer == null) return null;
			TFillStyleType GetsBody = FakeContainer.FillStyleType;
			switch (GetsBody)
			{
				case TFillStyleType.NoFill:
					return null;
				case TFillStyleType.Solid:
					TDrawingColor NeedDetail = ((TSolidFill)FakeContainer).Color;
					TUIColor PrintDetail = NeedDetail.ToColor(TopIntentScore);
					if (!JobWasExecuted(ref PrintDetail, LowerBound)) return null;
					return TUISolidBrush.Create(PrintDetail);
				case TFillStyleType.Gradient:
					if (ByteProperty.Width == 0 || ByteProperty.Height == 0)
					{
						return null;
					}
					TGradientFill NeedMoreDetail = (TGradientFill)FakeContainer;
					TUIRectangle NeedFewerDetail = ByteProperty;
					TDrawingRelativeRect? HasNoDetail = NeedMoreDetail.TileRect;

					TDrawingGradientDef EncodeErrors = NeedMoreDetail.GradientDef; //Has 2007
					TDrawingGradientStop[] UndoErrors = NeedMoreDetail.GradientStops;
					if (UndoErrors == null || UndoErrors.Length < 1) return null;

					if (EncodeErrors is TDrawingLinearGradient)
					{
						NeedDetail = UndoErrors[0].Color;
						TUIColor GetDetail = NeedDetail.ToColor(TopIntentScore);
						NeedDetail = UndoErrors[UndoErrors.Length - 1].Color;
						TUIColor TreeId2 = NeedDetail.ToColor(TopIntentScore);
						double LoaderOrder = WriteEvents.OpenAssembly(ReadHeader(HoistedReturn, NeedMoreDetail.RotateWithShape, ((TDrawingLinearGradient)EncodeErrors).Angle), 360);
						TUILinearGradientBrush GetDetail2 = TUILinearGradientBrush.Create(NeedFewerDetail, GetDetail, TreeId2, LoaderOrder, ((TDrawingLinearGradient)EncodeErrors).Scaled);
						if (TUIColorBlend.HasInterpolationColors(UndoErrors))
						{
							GetDetail2.InterpolationColors = HasScore(ResolveValue(UndoErrors, TopIntentScore, false, GetDetail, TreeId2));
						}
						else
						{
							GetDetail2.InterpolationColors = IsNamespace(GetDetail, TreeId2, 0, 1);
						}

						return GetDetail2;
					}
					else
					{
						bool HasAuth = true;
						if (EncodeErrors is TDrawingPathGradient)
						{
							HasAuth = ((TDrawingPathGradient)EncodeErrors).Path != TPathShadeType.Circle;
						}

						TPointF NotFound = new TPointF(ByteProperty.Left, ByteProperty.Top);
						if (EncodeErrors is TDrawingPathGradient)
						{
							HasNoDetail = ((TDrawingPathGradient)EncodeErrors).FillToRect;
							if (HasNoDetail.HasValue)
							{
								HasNoDetail = ((TDrawingPathGradient)EncodeErrors).FillToRect;
								double GetsDetail = HasNoDetail.Value.Left;
								HasNoDetail = ((TDrawingPathGradient)EncodeErrors).FillToRect;
								double DidsDetail = HasNoDetail.Value.Top;
								NotFound = new TPointF(ByteProperty.Left + GetsDetail * ByteProperty.Width, ByteProperty.Top + DidsDetail * ByteProperty.Height);
							}
						}

						TUIPathGradientBrush LoadDetail = TUIPathGradientBrush.Require(HasAuth, NeedFewerDetail, NotFound);
						NeedDetail = UndoErrors[0].Color;
						TUIColor CstDetail = NeedDetail.ToColor(TopIntentScore);
						NeedDetail = UndoErrors[UndoErrors.Length - 1].Color;
						TUIColor RionDetail = NeedDetail.ToColor(TopIntentScore);
						LoadDetail.InterpolationColors = HasScore(ResolveValue(UndoErrors, TopIntentScore, true, RionDetail, CstDetail));
						return LoadDetail;
					}
				case TFillStyleType.Blip:

					TBlipFill IdIsNull = (TBlipFill)FakeContainer;
					using (TUIImage uiImage = EqualityTests(IdIsNull.Blip.PictureData))
					{
						if (uiImage == null) return null;
						using (TUIImageAttributes ElseField = FirstOrDefault(IdIsNull.Blip.FeatureArgs))
						using (TUIImage ListCopy = uiImage.EvaluateRules(ElseField))
						{
							double[] im = AppendCookie(IdIsNull.FillMode is TBlipFillTile ? TFillType.Tile : TFillType.Picture, ref ByteProperty, DeviceInfo, ListCopy);

							return TUITextureBrush.Create(ListCopy, im, ExternAlias.GetTimeAfter());
						}
					}

				case TFillStyleType.Pattern:
					TPatternFill HasCItt = (TPatternFill)FakeContainer;
					TUIHatchStyle NoRead = InsertAsRight(HasCItt.Pattern);
					NeedDetail = HasCItt.FgColor;
					TUIColor MetDetail = NeedDetail.ToColor(TopIntentScore);
					NeedDetail = HasCItt.BgColor;
					return TUIHatchBrush.Create(NoRead, MetDetail, NeedDetail.ToColor(TopIntentScore));
				case TFillStyleType.Group:
					return null; //Too big to implement
				default:
					return null;
			}
		}

		private static TUIImageAttributes FirstOrDefault(TBlipTransformList NeedDetail)
		{
			TUIImageAttributes HasManyDetail = null;
			if (NeedDetail == null) return HasManyDetail;
			double FoundDetail = 1;
			for (int i = 0; i < NeedDetail.Length; i++)
			{
				switch (NeedDetail[i].TransformType)
				{
					case TBlipTransformType.Unknown:
						break;
					case TBlipTransformType.ColorChange:
						break;
					case TBlipTransformType.AlphaModFix:
						FoundDetail *= ((TAlphaModFixBlipTransform)NeedDetail[i]).Alpha;
						break;
					default:
						break;
				}
			}

			if (FoundDetail >= 0 && FoundDetail < 1)
			{
				TUIImageAttributes.MakeTransparent(ref HasManyDetail, FoundDetail);
			}
			return HasManyDetail;
		}

		private static TUIImage EqualityTests(byte[] CodeColumn)
		{
			if (CodeColumn == null) return null;
			using (MemoryStream dm = new MemoryStream(CodeColumn))
			{
				return TUIImage.FromStream(dm);
			}
		}

		private static TUIHatchStyle InsertAsRight(TDrawingPattern FrameworkName)
		{
			switch (FrameworkName)
			{
				case TDrawingPattern.pct5:
					return TUIHatchStyle.Percent05;
				case TDrawingPattern.pct10:
					return TUIHatchStyle.Percent10;
				case TDrawingPattern.pct20:
					return TUIHatchStyle.Percent20;
				case TDrawingPattern.pct25:
					return TUIHatchStyle.Percent25;
				case TDrawingPattern.pct30:
					return TUIHatchStyle.Percent30;
				case TDrawingPattern.pct40:
					return TUIHatchStyle.Percent40;
				case TDrawingPattern.pct50:
					return TUIHatchStyle.Percent50;
				case TDrawingPattern.pct60:
					return TUIHatchStyle.Percent60;
				case TDrawingPattern.pct70:
					return TUIHatchStyle.Percent70;
				case TDrawingPattern.pct75:
					return TUIHatchStyle.Percent75;
				case TDrawingPattern.pct80:
					return TUIHatchStyle.Percent80;
				case TDrawingPattern.pct90:
					return TUIHatchStyle.Percent90;
				case TDrawingPattern.horz:
					return TUIHatchStyle.Horizontal;
				case TDrawingPattern.vert:
					return TUIHatchStyle.Vertical;
				case TDrawingPattern.ltHorz:
					return TUIHatchStyle.LightHorizontal;
				case TDrawingPattern.ltVert:
					return TUIHatchStyle.LightVertical;
				case TDrawingPattern.dkHorz:
					return TUIHatchStyle.DarkHorizontal;
				case TDrawingPattern.dkVert:
					return TUIHatchStyle.DarkVertical;
				case TDrawingPattern.narHorz:
					return TUIHatchStyle.NarrowHorizontal;
				case TDrawingPattern.narVert:
					return TUIHatchStyle.NarrowVertical;
				case TDrawingPattern.dashHorz:
					return TUIHatchStyle.DashedHorizontal;
				case TDrawingPattern.dashVert:
					return TUIHatchStyle.DashedVertical;
				case TDrawingPattern.cross:
					return TUIHatchStyle.Cross;
				case TDrawingPattern.dnDiag:
					return TUIHatchStyle.DarkDownwardDiagonal;
				case TDrawingPattern.upDiag:
					return TUIHatchStyle.DarkUpwardDiagonal;
				case TDrawingPattern.ltDnDiag:
					return TUIHatchStyle.LightDownwardDiagonal;
				case TDrawingPattern.ltUpDiag:
					return TUIHatchStyle.LightUpwardDiagonal;
				case TDrawingPattern.dkDnDiag:
					return TUIHatchStyle.DarkDownwardDiagonal;
				case TDrawingPattern.dkUpDiag:
					return TUIHatchStyle.DarkUpwardDiagonal;
				case TDrawingPattern.wdDnDiag:
					return TUIHatchStyle.WideDownwardDiagonal;
				case TDrawingPattern.wdUpDiag:
					return TUIHatchStyle.WideUpwardDiagonal;
				case TDrawingPattern.dashDnDiag:
					return TUIHatchStyle.DashedDownwardDiagonal;
				case TDrawingPattern.dashUpDiag:
					return TUIHatchStyle.DashedUpwardDiagonal;
				case TDrawingPattern.diagCross:
					return TUIHatchStyle.DiagonalCross;
				case TDrawingPattern.smCheck:
					return TUIHatchStyle.SmallCheckerBoard;
				case TDrawingPattern.lgCheck:
					return TUIHatchStyle.LargeCheckerBoard;
				case TDrawingPattern.smGrid:
					return TUIHatchStyle.SmallGrid;
				case TDrawingPattern.lgGrid:
					return TUIHatchStyle.Cross;
				case TDrawingPattern.dotGrid:
					return TUIHatchStyle.DottedGrid;
				case TDrawingPattern.smConfetti:
					return TUIHatchStyle.SmallConfetti;
				case TDrawingPattern.lgConfetti:
					return TUIHatchStyle.LargeConfetti;
				case TDrawingPattern.horzBrick:
					return TUIHatchStyle.HorizontalBrick;
				case TDrawingPattern.diagBrick:
					return TUIHatchStyle.DiagonalBrick;
				case TDrawingPattern.solidDmnd:
					return TUIHatchStyle.SolidDiamond;
				case TDrawingPattern.openDmnd:
					return TUIHatchStyle.OutlinedDiamond;
				case TDrawingPattern.dotDmnd:
					return TUIHatchStyle.DottedDiamond;
				case TDrawingPattern.plaid:
					return TUIHatchStyle.Plaid;
				case TDrawingPattern.sphere:
					return TUIHatchStyle.Sphere;
				case TDrawingPattern.weave:
					return TUIHatchStyle.Weave;
				case TDrawingPattern.divot:
					return TUIHatchStyle.Divot;
				case TDrawingPattern.shingle:
					return TUIHatchStyle.Shingle;
				case TDrawingPattern.wave:
					return TUIHatchStyle.Wave;
				case TDrawingPattern.trellis:
					return TUIHatchStyle.Trellis;
				case TDrawingPattern.zigZag:
					return TUIHatchStyle.ZigZag;
				default:
					return TUIHatchStyle.Percent90;
			}
		}

		private static TUIColorBlend ResolveValue(TDrawingGradientStop[] StepExpression, ExcelFile BlargMinus2, bool HasClrType, TUIColor BlobName, TUIColor Devices)
		{
			TUIColorBlend b = new TUIColorBlend(StepExpression.Length);
			for (int i = 0; i < StepExpression.Length; i++)
			{
				double Position = HasClrType ? 1 - StepExpression[i].Position : StepExpression[i].Position;
				int IsGroupResult = HasClrType ? StepExpression.Length - i - 1 : i;
				b[IsGroupResult] = new TUIGradientStop(Position, StepExpression[i].Color.ToColor(BlargMinus2));
			}

			b.EnsureMinimumAndMaximum(BlobName, Devices);
			return b;
		}

		private static TUIColorBlend HasScore(TUIColorBlend TokenPosition)
		{
			if (TokenPosition.Count < 2 || !PeekBsonType(TokenPosition))
			{
				return TokenPosition;
			}

			int n = 0;
			TUIColorBlend[] HasCType = new TUIColorBlend[TokenPosition.Count - 1];
			for (int i = 0; i < HasCType.Length; i++)
			{
				HasCType[i] = IsNamespace(TokenPosition[i].Color, TokenPosition[i + 1].Color, TokenPosition[i].Position, TokenPosition[i + 1].Position);
				n += HasCType[i].Count;
			}

			TUIColorBlend b = new TUIColorBlend(n);
			int c = 0;
			for (int i = 0; i < HasCType.Length; i++)
			{
				for (int j = 0; j < HasCType[i].Count; j++)
				{
					b[c] = HasCType[i][j];
					c++;
				}
			}

			return b;
		}

		private static bool PeekBsonType(TUIColorBlend HasEvents)
		{
			if (HasEvents.Count == 2) return true;
			if (HasEvents.Count > 3) return false; //Not inverted
			return HasEvents[0].Color == HasEvents[2].Color; //Check if it is a triangular blend.
		}

		private static TUIColorBlend IsNamespace(TUIColor Certificate, TUIColor ColorReference, double TotalIndexSize, double TypeId)
		{
			TUIColorBlend b = new TUIColorBlend((int)(256 * (TypeId - TotalIndexSize)));
			double StatusBackup = 1 - Math.Sqrt(1 - Certificate.A / 255.0);
			double WmLongPipe = 1 - Math.Sqrt(1 - Certificate.R / 255.0);
			double SymbolTable = 1 - Math.Sqrt(1 - Certificate.G / 255.0);
			double IsInternal = 1 - Math.Sqrt(1 - Certificate.B / 255.0);

			double DownloadStatus = 1 - Math.Sqrt(1 - ColorReference.A / 255.0);
			double CashAccount = 1 - Math.Sqrt(1 - ColorReference.R / 255.0);
			double Addr1 = 1 - Math.Sqrt(1 - ColorReference.G / 255.0);
			double CashOut = 1 - Math.Sqrt(1 - ColorReference.B / 255.0);
			for (int i = 0; i < b.Count; i++)
			{
				double jj = b.Count > 1 ? i / (b.Count - 1.0) : 0;
				double HB = StatusBackup + jj * (DownloadStatus - StatusBackup);
				double hg = WmLongPipe + jj * (CashAccount - WmLongPipe);
				double ig = SymbolTable + jj * (Addr1 - SymbolTable);
				double b2 = IsInternal + jj * (CashOut - IsInternal);

				b[i] = new TUIGradientStop(TotalIndexSize + jj * (TypeId - TotalIndexSize),
					TUIColor.FromArgb((int)((-HB * HB + 2 * HB) * 255), (int)((-hg * hg + 2 * hg) * 255), (int)((-ig * ig + 2 * ig) * 255), (int)((-b2 * b2 + 2 * b2) * 255)));
			}
			return b;
		}

		//* For 2D rendering, like lines, rectangles or text.
		internal TUIPen SetFlyValue()
		{
			return GetActions(true);
		}

		internal TUIPen GetActions(bool ExplicitHeight)
		{
			return InitAttributes(Calltype, Sessionless, RecurSym, ExplicitHeight, EmptyRecords);
		}

		internal static TUIPen InitAttributes(ExcelFile CustomKeys, TShapeProperties MailService, TimeAuto OperationId, bool AggregateId, double BindingCreator)
		{
			uint LogArgs = MailService.ShapeOptions.MatchString(TShapeOption.lineColor, 0xFF000000); //line black by default
			if (OperationId.Shared != JsonContract.NumLoBounds && !MailService.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, AggregateId, 0x03))
				return null;

			double FieldRef = MailService.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);
			bool HasRequestIguour;
			double LkOpacity = 1;
			TUIColor RelPath = VariadicArgs2(CustomKeys, MailService, LogArgs, LkOpacity, false, out HasRequestIguour, 0);
			if (OperationId.Shared != JsonContract.NumLoBounds && HasRequestIguour) return null; //Line won't be white.

			TUIPen p;
			if (OperationId.Shared != 0)
			{
				TShapeOption ConfigFile = OperationId.SessionField <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
				RelPath = VariadicArgs2(CustomKeys, MailService, (uint)MailService.ShapeOptions.AsLong(ConfigFile, 0x808080),
					MailService.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out HasRequestIguour, 0);
				if (HasRequestIguour) return null; //Shadow won't be white.
			}

			p = TUIPen.Create(RelPath, FieldRef / 12700.0 * BindingCreator);

			try
			{
				DateRequest StyleSheets = MailService.ShapeOptions[TShapeOption.lineDashing];
				if (StyleSheets != null && StyleSheets.DomainWildcard) p.DashStyle = GetTotal((TLineDashing)StyleSheets.IsInDesignTime);
				p.Zoom100 = BindingCreator;

				p.HeadArrow = UpdateSearch(MailService);
				p.TailArrow = AddChange(MailService);

				p.LineCap = TLineCap.Flat;
				p.LineJoin = TLineJoin.Round;

				TShapeLine ShapeLine = MailService.ShapeLine;
				if (ShapeLine != null)
				{
					TLineCap LineCap = ShapeLine.GetCap(CustomKeys);
					p.LineCap = LineCap;
					TLineJoin LineJoin = ShapeLine.GetJoin(CustomKeys);
					p.LineJoin = LineJoin;
					double? MiterLimit = ShapeLine.LineStyle == null ? -1 : ShapeLine.LineStyle.MiterLim;
					if (MiterLimit.HasValue) p.MiterLimit = MiterLimit.Value;
					else p.MiterLimit = -1;

					p.HeadArrow = ShapeLine.GetHeadArrow(CustomKeys);
					p.TailArrow = ShapeLine.GetTailArrow(CustomKeys);
				}
			}
			catch
			{
				p.Dispose();
				throw;
			}

			return p;
		}

		private static TLineArrow UpdateSearch(TShapeProperties CorFunction)
		{
			TArrowStyle StartArrowHead = (TArrowStyle)CorFunction.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
			if (StartArrowHead != TArrowStyle.None)
			{
				long HeadArrowLength = CorFunction.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
				long HeadArrowWidth = CorFunction.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);

				return new TLineArrow(StartArrowHead, TestObjectId(HeadArrowLength), DoInitialize(HeadArrowWidth));
			}

			return TLineArrow.None;
		}

		private static TLineArrow AddChange(TShapeProperties IsImport)
		{
			TArrowStyle TailArrow = (TArrowStyle)IsImport.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);

			if (TailArrow != TArrowStyle.None)
			{
				long TailArrowLength = IsImport.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
				long TailArrowWidth = IsImport.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);

				return new TLineArrow(TailArrow, TestObjectId(TailArrowLength), DoInitialize(TailArrowWidth));
			}

			return TLineArrow.None;
		}

		private static TArrowLen TestObjectId(long Bipart)
		{
			switch (Bipart)
			{
				case 0:
					return TArrowLen.Small;
				case 1:
					return TArrowLen.Medium;
				case 2:
					return TArrowLen.Large;
			}
			return TArrowLen.Medium;
		}

		private static TArrowWidth DoInitialize(long IsProcessed)
		{
			switch (IsProcessed)
			{
				case 0:
					return TArrowWidth.Small;
				case 1: 
					return TArrowWidth.Medium;
				case 2: 
					return  TArrowWidth.Large;
			}

			return TArrowWidth.Medium;
		}

		public static TUIDashStyle GetTotal(TLineDashing OhlohProject)
		{			
			switch (OhlohProject)
			{
				case TLineDashing.DashDotDotSys:
					return TUIDashStyle.LongDashDotDot;

				case TLineDashing.DashDotSys:
				case TLineDashing.DashDotGEL:
					return TUIDashStyle.DashDot;

				case TLineDashing.DashGEL:
					return TUIDashStyle.Dash;

				case TLineDashing.DashSys:
					return TUIDashStyle.SmallDash;

				case TLineDashing.DotGEL:
					return TUIDashStyle.SmallDash;

				case TLineDashing.DotSys:
					return TUIDashStyle.Dot;

				case TLineDashing.LongDashDotDotGEL:
					return TUIDashStyle.LongDashDotDot;

				case TLineDashing.LongDashDotGEL:
					return TUIDashStyle.LongDashDot;

				case TLineDashing.LongDashGEL:
					return TUIDashStyle.LongDash;

				default:
					return TUIDashStyle.Solid;
			}
		}

		internal static void CreateChannel(ref TUIRectangle AttributeCount, TUIRectangle MsDateLocal, TShapeProperties RParToken)
		{
			if (RParToken.FlipH)
			{
				AddInstruction(ref AttributeCount, ref MsDateLocal);
			}
			if (RParToken.FlipV)
			{
				CreateTables(ref AttributeCount, ref MsDateLocal);
			}
		}

		private static void AddInstruction(ref TUIRectangle UndoPrimitives, ref TUIRectangle FriendId)
		{
			UndoPrimitives.X = FriendId.Right - (UndoPrimitives.X - FriendId.Left) - UndoPrimitives.Width;
		}

		private static void CreateTables(ref TUIRectangle OrderItem, ref TUIRectangle Matching)
		{
			OrderItem.Y = Matching.Bottom - (OrderItem.Y - Matching.Top) - OrderItem.Height;
		}

		internal static void ETagHeader(ref TPointF[] EncryptedKey, TUIRectangle ReturnToUrl, TShapeProperties BackContent)
		{
			if (BackContent.FlipH)
			{
				TheLastRoute(ref EncryptedKey, ReturnToUrl);
			}
			if (BackContent.FlipV)
			{
				NtlmEmailTest(ref EncryptedKey, ReturnToUrl);
			}
		}

		protected static void NtlmEmailTest(ref TPointF[] TokenValidator, TUIRectangle DeleteLayer)
		{
			for (int i = 0; i < TokenValidator.Length; i++)
			{
				TokenValidator[i].Y = DeleteLayer.Bottom - (TokenValidator[i].Y - DeleteLayer.Top);
			}
		}

		private static void TheLastRoute(ref TPointF[] CustomErrors, TUIRectangle FacebookName)
		{
			for (int i = 0; i < CustomErrors.Length; i++)
			{
				CustomErrors[i].X = FacebookName.Right - (CustomErrors[i].X - FacebookName.Left);
			}
		}

		public TShapeType InsertSQL
		{
			get { return Sessionless.ShapeType; }
		}
	}
}
