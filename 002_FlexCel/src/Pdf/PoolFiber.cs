using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;

using fc = FlexCel.Core;


#if (WPF)
namespace FlexCel.Pdf
{
#else
namespace FlexCel.Pdf
{
#endif
	internal class PoolFiber
	{
		readonly HueFunction Verbose = new HueFunction();
		readonly EndpointModel MasterBus = new EndpointModel();

		readonly List<SparklePlugin> InsertModeImpl= new List<SparklePlugin>();
		readonly List<SettingMatch> Liquid = new List<SettingMatch>();
		readonly List<FieldBase> AsKeywordRole = new List<FieldBase>();
		readonly List<FilterConfig> ExpectedJson = new List<FilterConfig>();
		readonly List<MARGINS> LastCleaning = new List<MARGINS>();
		readonly List<OutlookService> Greater = new List<OutlookService>();

		internal int Credentials;

		readonly VariableSlot StringToValue;
		readonly bool FieldLayout;

		readonly string[] NodeProvider;
		readonly string[] PftPositive;
		readonly string[] LastCall;
		readonly string[] GrayOut;

		AuthFlow VersionField;

		internal PoolFiber(PopOperation OutStream, bool Layouts, VariableSlot TcpSecEndPoint)
		{
			FieldLayout = Layouts;
			StringToValue = TcpSecEndPoint;

			if (OutStream.ProgramStart != null) NodeProvider = OutStream.ProgramStart.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
			if (OutStream.MaxReadSize != null) PftPositive = OutStream.MaxReadSize.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
			if (OutStream.ForKeywordRole != null) LastCall	= OutStream.ForKeywordRole.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
			if (OutStream.LineStartPos != null) GrayOut		= OutStream.LineStartPos.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
		}

		public AffectedEntity AbsInfo(int AssistantLogo, fc.TUIFontStyle ImagePath, bool AvatarUrl)
		{
			bool Bold = (ImagePath & fc.TUIFontStyle.Bold) != 0;
			bool Italic = (ImagePath & fc.TUIFontStyle.Italic) != 0;

			string[] FontList = null;
			int FontId = AssistantLogo;

			if (Bold && Italic)	ResetImports(ref FontList, ref FontId, GrayOut);
			if (Bold) ResetImports(ref FontList, ref FontId, PftPositive);
			if (Italic) ResetImports(ref FontList, ref FontId, LastCall);
            ResetImports(ref FontList, ref FontId, NodeProvider);

			return ListSections(FontId, ImagePath, AvatarUrl, FontList);
		}

        private void ResetImports(ref string[] ErrorPrinter, ref int Morning, string[] AddressTaken)
		{
			if (ErrorPrinter != null) return;
			if (AddressTaken == null || AddressTaken.Length == 0) return;
			if (Morning >= AddressTaken.Length)
			{
				Morning = Morning - AddressTaken.Length;
				return;
			}

			ErrorPrinter = AddressTaken;
		}

        public AffectedEntity ListSections(int Picture, fc.TUIFontStyle Favorited, bool DisposeCalled, string[] QueueCount)
		{	
			if (QueueCount == null || QueueCount.Length <= Picture) return null;

            using (fc.TUIFont f = fc.TUIFont.Create(QueueCount[Picture], 10, Favorited))
			{
				return OnScriptError(TFontMapping.DontReplaceFonts, f, true, TFontEmbed.Embed, TFontSubset.Subset, DisposeCalled, TPdfType.Standard, OwinConstants.ForOpenType());
			}
		}

        internal void SetContext(AbstractParser VimBufferData, LayerActions IsCount, bool BookPrice)
		{
			if (BookPrice) NamingStyle.GetPort(VimBufferData);
			TestDivideInt(VimBufferData, IsCount, Verbose);
			LoadPublicKey(VimBufferData, IsCount, InsertModeImpl);			
			BindSetIndex(VimBufferData, IsCount, Liquid, AsKeywordRole, ExpectedJson, ref Credentials);
			LogonUser(VimBufferData, IsCount, Greater);
			if (BookPrice) NamingStyle.AddParameter(VimBufferData);
		}

			
        internal static void TestDivideInt(AbstractParser RootUrl, LayerActions JobFactory, HueFunction LineRange)
		{
			if (LineRange.Count <= 0) return;

			ChaserCaughtUp.EmitDispose(RootUrl, CommandBinder.GetAccessToken(TPdfToken.FontName));
			NamingStyle.GetPort(RootUrl);

			LineRange.IntOptional();

			foreach (string FontName in LineRange.Keys)
			{
				LineRange.Leased.Add(FontName);
			}
			LineRange.Leased.Sort();

			foreach (string FontName in LineRange.Leased)
			{
				AffectedEntity CurFont = LineRange[FontName];
				if (CurFont.Observer) CurFont.MultiModules(RootUrl, JobFactory);
			}

			NamingStyle.AddParameter(RootUrl);
		

		}


        internal static void LoadPublicKey(AbstractParser CanGet, LayerActions UserQuestion, List<SparklePlugin> Expiry)
		{
			int ImagesCount = Expiry.Count;
			if (ImagesCount > 0)
			{
				ChaserCaughtUp.EmitDispose(CanGet, CommandBinder.GetAccessToken(TPdfToken.XObjectName));
				NamingStyle.GetPort(CanGet);

				for (int i = 0; i < ImagesCount; i++)
				{
					Expiry[i].BuildRegEx(CanGet, UserQuestion);
				}

				NamingStyle.AddParameter(CanGet);
			}
		}

		internal static void BindSetIndex(AbstractParser PrimaryKey, LayerActions IsIdentity, List<SettingMatch> NameKey, List<FieldBase> FromAssetPath, List<FilterConfig> Pathname, ref int BodyOnly)
		{
			int IndexedColorsCount = NameKey.Count;
			int ShadingsCount = FromAssetPath.Count;
			int ExtGSCount = Pathname.Count;

			if (IndexedColorsCount + ExtGSCount + ShadingsCount <= 0) return;
			ChaserCaughtUp.EmitDispose(PrimaryKey, CommandBinder.GetAccessToken(TPdfToken.PatternName));
			NamingStyle.GetPort(PrimaryKey);


			for (int i = 0; i < IndexedColorsCount; i++)
			{
				NameKey[i].HasAlias(PrimaryKey, IsIdentity);
			}
			for (int i = 0; i < ShadingsCount; i++)
			{
				FromAssetPath[i].HasAlias(PrimaryKey, IsIdentity);
			}
			for (int i = 0; i < ExtGSCount; i++)
			{
				Pathname[i].HasAlias(PrimaryKey, IsIdentity);
			}
			NamingStyle.AddParameter(PrimaryKey);

			//Putting indexed colors sc must agree with "ShadingIsTilingPattern", so we need to post process it after everything is done.
			if (IndexedColorsCount <= 0) return;
			ChaserCaughtUp.EmitDispose(PrimaryKey, CommandBinder.GetAccessToken(TPdfToken.ColorSpaceName));
			NamingStyle.GetPort(PrimaryKey);
			BodyOnly = SettingMatch.LastSearch1(PrimaryKey, IsIdentity, BodyOnly);
			NamingStyle.AddParameter(PrimaryKey);
		}

        internal static void LogonUser(AbstractParser MinimumLength, LayerActions CurrentEntries, List<OutlookService> OriginalEvent)
		{
			int BorderCount = OriginalEvent.Count;
			if (BorderCount > 0)
			{
				ChaserCaughtUp.EmitDispose(MinimumLength, CommandBinder.GetAccessToken(TPdfToken.ExtGStateName));
				NamingStyle.GetPort(MinimumLength);

				for (int i = 0; i < BorderCount; i++)
				{
					OriginalEvent[i].InitKeyAsync(MinimumLength, CurrentEntries);
				}

				NamingStyle.AddParameter(MinimumLength);
			}
		}

        internal void IsReady(AbstractParser Country, LayerActions TypeCharacter)
		{
			int M;
			if (Verbose.Count > 0)
			{
				Country.GenerateKind(TypeCharacter);

				foreach (string FontName in Verbose.Leased)
				{
					AffectedEntity CurFont = Verbose[FontName];
					if (CurFont.Observer) CurFont.LogRoute(Country, TypeCharacter);
				}

				Country.SetupBase(TypeCharacter);
			}

			M = InsertModeImpl.Count;
			for (int i = 0; i < M; i++)
				InsertModeImpl[i].GetCheckSum(Country, TypeCharacter);

			M = Liquid.Count;
			for (int i = 0; i < M; i++)
				Liquid[i].TestSetFields(Country, TypeCharacter);

			if (M > 0) SettingMatch.AddPolygons(Country, TypeCharacter, Credentials);
		

			M = AsKeywordRole.Count;
			for (int i = 0; i < M; i++)
				AsKeywordRole[i].ConvertToAst(Country, TypeCharacter);

			M = ExpectedJson.Count;
			for (int i = 0; i < M; i++)
				ExpectedJson[i].DefineCtor(Country, TypeCharacter);

			M = LastCleaning.Count;
			for (int i = 0; i < M; i++)
				LastCleaning[i].CompareType(Country, TypeCharacter, FieldLayout);

			M = Greater.Count;
			for (int i = 0; i < M; i++)
				Greater[i].HandleInvite(Country, TypeCharacter);
			
		}

        internal AffectedEntity ReadUsingInfo(AbstractParser OnMono, TFontMapping CanceledText, fc.TUIFont LockTime, bool ImagePathName, TFontEmbed TimeReporter, TFontSubset DateTime2, bool AtLineStart, TPdfType CanEvaluate, OwinConstants HandleSize, ref ArrayBuilder AddressLine1, bool IsInteger, out double IdConvention)
		{			
			AffectedEntity Result = OnScriptError(CanceledText, LockTime, ImagePathName, TimeReporter, DateTime2, AtLineStart, CanEvaluate, HandleSize);
			Result.ReadTypes(OnMono, LockTime.SizeInPoints, ref AddressLine1, IsInteger, out IdConvention);
			return Result;
		}

        internal static string SaveTextAs(fc.TUIFont UnexpectedType, bool RangeValidator)
		{
			return ResetColor(UnexpectedType.Name, UnexpectedType.Italic, UnexpectedType.Bold, RangeValidator);
		}
		
		internal static string ResetColor(string StickyVisible, bool IsStarted, bool SendQueueSize, bool Handled)
		{
			string CharsLeft = Handled ? "1" : "0";
			string Italic = IsStarted ? "1" : "0";
			string Underline = SendQueueSize ? "1" : "0";
			return CharsLeft + Italic + Underline + StickyVisible;
		}

        internal AffectedEntity OnScriptError(TFontMapping FileSummaries, fc.TUIFont ControlPoints, bool CrossStreet, TFontEmbed ArrowVisible, TFontSubset MyChild, bool IsDefined, TPdfType CommandTexts, OwinConstants CommitStamp)
		{
			string Key = SaveTextAs(ControlPoints, CrossStreet);

			AffectedEntity Result;

			if (!Verbose.TryGetValue(Key, out Result))
			{
				Result = AffectedEntity.PutStatus(FileSummaries, ControlPoints, CrossStreet, Verbose.Count, ArrowVisible, MyChild, FieldLayout, IsDefined, CommandTexts, StringToValue, MasterBus, this, CommitStamp);
				Verbose.Add(Key, Result);
			}

			if (VersionField != null) VersionField.CStyleComment(Key, Result);

			return Result;
		}

        internal void TestTwoInts(AbstractParser Children, fc.TUIImage Footer, Stream BottomFrames, long MainAssembly, bool Param2, fc.TUIRectangle SchemaProvider)
		{
			SparklePlugin Result = ParseFile(Footer, BottomFrames, MainAssembly, Param2, Children.Surface, SchemaProvider);
			Result.GetRunning(Children);
			
		}

        internal SparklePlugin ParseFile(fc.TUIImage EndpointFilter, Stream Positions, long IsBase, bool FileFound, bool Normalize, fc.TUIRectangle BeginRegex)
		{
			SparklePlugin Result = new SparklePlugin(EndpointFilter, InsertModeImpl.Count, Positions, IsBase, FileFound, Normalize, BeginRegex);
			int OldIndex = InsertModeImpl.BinarySearch(0, InsertModeImpl.Count, Result, null);
			if (OldIndex < 0)
			{
				InsertModeImpl.Insert(~OldIndex, Result);
			}
			else Result = InsertModeImpl[OldIndex];

			if (VersionField != null) VersionField.StringEscaping(Result);

			return Result;
		
		}

        internal void TestUnset(AbstractParser WaitQueueSize, fc.TUIHatchStyle Printer, fc.TUIColor CacheDecorator)
		{
			SettingMatch Result = new SettingMatch(Liquid.Count, Printer);
			int OldIndex = Liquid.BinarySearch(0, Liquid.Count, Result, null);
			if (OldIndex < 0)
			{
				Liquid.Insert(~OldIndex, Result);
			}
			else Result = Liquid[OldIndex];

			if (VersionField != null) VersionField.TestExclude(Result);

			Result.IsCharacter(WaitQueueSize, CacheDecorator);
		}

        internal void UpdateRelease(AbstractParser BlobType, fc.TUIImage InputProperty, double[] OutputFile)
		{
			FieldBase Result = new FieldBase(AsKeywordRole.Count, InputProperty, OutputFile, BlobType.Surface);
			int OldIndex = AsKeywordRole.BinarySearch(0, AsKeywordRole.Count, Result, null);
			if (OldIndex < 0)
			{
				AsKeywordRole.Insert(~OldIndex, Result);
			}
			else Result = AsKeywordRole[OldIndex];

			if (VersionField != null) VersionField.GetSize(Result);

			Result.AddTest(BlobType);
		
		}

        internal void ExceptionTest1(AbstractParser RequiredList, IndexOrder Accuracy, fc.TUIColorBlend AllModes, fc.TUIRectangle WeeklyToken, fc.TPointF Folders, fc.TUIRectangle SerializerType, string ValueAsInt)
		{
			FilterConfig t = GetBaseMember(Accuracy, AllModes, WeeklyToken, Folders, SerializerType, ValueAsInt, false);
			t.AttachTokens(RequiredList);
		}

        internal FilterConfig GetBaseMember(IndexOrder IsGenericTask, fc.TUIColorBlend HasChildNodes, fc.TUIRectangle BufferState, fc.TPointF SubTenantName, fc.TUIRectangle FavoriteFlavor, string LastRecord, bool IsAlive)
		{
			FilterConfig Result = new FilterConfig(ExpectedJson.Count, IsGenericTask, IsAlive, HasChildNodes, BufferState, SubTenantName, FavoriteFlavor, LastRecord, LastCleaning, VersionField);
			int OldIndex = ExpectedJson.BinarySearch(0, ExpectedJson.Count, Result, null);
			if (OldIndex < 0)
			{
				ExpectedJson.Insert(~OldIndex, Result);
			}
			else Result = ExpectedJson[OldIndex];

			if (VersionField != null) VersionField.BuildMessage(Result);

			return Result;
		
		}

		internal void VisitChildren(AbstractParser IsTypeBuilder, int ZoomComboBox, TPdfToken IsEnum, ChainSearch RequestBody, string Numerator)
		{
			if (!IsTypeBuilder.Surface) return;
			OutlookService T = PostDefault(ZoomComboBox, IsEnum, RequestBody, Numerator);
			T.WriteToBuffer(IsTypeBuilder);
		}

		internal OutlookService PostDefault(int InstanceType, TPdfToken Dbtype, ChainSearch HeaderFontSize, string UserId)
		{
			OutlookService Result = new OutlookService(Greater.Count, InstanceType, Dbtype, HeaderFontSize, UserId);
			int OldIndex = Greater.BinarySearch(0, Greater.Count, Result, null);
			if (OldIndex < 0)
			{
				Greater.Insert(~OldIndex, Result);
			}
			else Result = Greater[OldIndex];

			if (VersionField != null) VersionField.HasWildcards(Result);

			return Result;
		
		}

		#region Snapshot
		internal void CheckIsFrozen(AuthFlow Probability)
		{
            VersionField = Probability;
		}

		internal void OnScopeChanged(AffectedEntity ResourceFiles)
		{

			string Key = ResetColor(ResourceFiles.FormKey, ResourceFiles.RevertToSelf, ResourceFiles.ToAbsolute, true);
			
			if (VersionField != null) VersionField.CStyleComment(Key, ResourceFiles);
		}
		#endregion

	}
}
