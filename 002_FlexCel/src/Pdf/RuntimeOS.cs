/*
 * Collects the shared resources that page content refers to, and writes them out later. Each
 * registration method builds a candidate object numbered by its list's current count and
 * binary-searches the sorted list for it. It then inserts the candidate or reuses the equal entry
 * already there, and tells the optional Nested observer. Font entries live instead in a
 * string-keyed AmbrosiaOutput, keyed by flag characters plus font name. CreateProfile writes the
 * named resource groups and AddResources then writes each object's own data; AddResources walks
 * the sorted font name list that CheckFrozen builds, so it relies on CreateProfile running first.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class RuntimeOS
	{
		private readonly AmbrosiaOutput Hometown;
		private readonly PathSegment ValueToString;
		private readonly List<DefaultMaker> TheAction;
		private readonly List<BsonReader> Truncate;
		private readonly List<AsExpression> LastName;
		private readonly List<UIUtilities> Sorted;
		private readonly List<ChunkedCons> CustomPath;
		private readonly List<RotateZoomData> CtUnion;
		/// <summary>
		/// Running value that BsonReader.CtorNullStore updates while the ColorSpaceName group is
		/// written; AddResources later hands it to BsonReader.SetColumns.
		/// </summary>
		internal int Display;
		private readonly ThingOne AXSchemaOrg;
		private readonly bool UrlOverride;
		/// <summary>
		/// Name lists parsed in the constructor: ProvRsaFull is used for bold italic, TimezoneField
		/// for bold, InputModelOnly for italic, and LastPaletteDir for every style as the last
		/// list; each stays null when its source string is null.
		/// </summary>
		private readonly string[] LastPaletteDir;
		private readonly string[] TimezoneField;
		private readonly string[] InputModelOnly;
		private readonly string[] ProvRsaFull;

		/// <summary>
		/// Optional observer that hears of every registration; it stays null, and nothing is
		/// reported, until FakeMessage sets it.
		/// </summary>
		private Nested Applies;

		internal RuntimeOS(DraftOrderItem CurrentUser, bool BeginRegex, ThingOne Column1)
		{
			Hometown = new AmbrosiaOutput();
			ValueToString = new PathSegment();
			TheAction = new List<DefaultMaker>();
			Truncate = new List<BsonReader>();
			LastName = new List<AsExpression>();
			Sorted = new List<UIUtilities>();
			CustomPath = new List<ChunkedCons>();
			CtUnion = new List<RotateZoomData>();

			UrlOverride = BeginRegex;
			AXSchemaOrg = Column1;

			// Empty entries are dropped, so "A;;B;" yields the two names A and B.
			if (CurrentUser.CorPublish != null)
				LastPaletteDir = CurrentUser.CorPublish.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			if (CurrentUser.Beaker != null)
				TimezoneField = CurrentUser.Beaker.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			if (CurrentUser.Time12Hour != null)
				InputModelOnly = CurrentUser.Time12Hour.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (CurrentUser.ClusterDnsEnv != null)
				ProvRsaFull = CurrentUser.ClusterDnsEnv.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Treats MethodDefSig as an index into the style's lists laid end to end, most specific
		/// first. Example: Bold only, index 3, TimezoneField holds 2 names and LastPaletteDir holds
		/// 3. TimezoneField leaves index 1 and LastPaletteDir[1] is chosen.
		/// </summary>
		public ContentTypes ResetBarrier(int MethodDefSig, TUIFontStyle ManagedType, bool FormKey)
		{

			bool PostgreSchema = (ManagedType & TUIFontStyle.Bold) != 0;
			bool JSONBecomes = (ManagedType & TUIFontStyle.Italic) != 0;


			string[] ArgumentInternal = null;
			int PublishOutputDir = MethodDefSig;

			if (PostgreSchema && JSONBecomes)
				LogError(ref ArgumentInternal, ref PublishOutputDir, ProvRsaFull);

			if (PostgreSchema)
				LogError(ref ArgumentInternal, ref PublishOutputDir, TimezoneField);

			if (JSONBecomes)
				LogError(ref ArgumentInternal, ref PublishOutputDir, InputModelOnly);

			LogError(ref ArgumentInternal, ref PublishOutputDir, LastPaletteDir);

			return GetCookieData(PublishOutputDir, ManagedType, FormKey, ArgumentInternal);
		}

		/// <summary>
		/// Once a list has been chosen, later calls do nothing, and null or empty lists are skipped
		/// without using up any of the index. Otherwise the call either consumes this list's length
		/// from the index or picks this list when the index falls inside it.
		/// </summary>
		private void LogError(ref string[] DefaultIntent, ref int RetryText, string[] AppConfig)
		{
			if (DefaultIntent != null || AppConfig == null || AppConfig.Length == 0) return;

			if (RetryText >= AppConfig.Length)
				RetryText -= AppConfig.Length;
			else
				DefaultIntent = AppConfig;
		}

		public ContentTypes GetCookieData(int LastMessage, TUIFontStyle ExceptionRef, bool ExternalUrl, string[] CallZone)
		{
			// Returns null when no list was chosen, which includes an index past the end of all
			// lists.
			if (CallZone == null || CallZone.Length <= LastMessage) return null;
			// The temporary 10-point font is disposed when the using block ends, after OnLaunched
			// has registered it with fixed mapping, embedding and subsetting options.
			using (var font = TUIFont.Create(CallZone[LastMessage], 10, ExceptionRef))
				return OnLaunched(TFontMapping.DontReplaceFonts, font, true, TFontEmbed.Embed, TFontSubset.Subset, ExternalUrl, TPdfType.Standard, Constructor.SpriteImages());
		}

		/// <summary>
		/// Writes the font group, then the DefaultMaker group, the shared pattern/color-space
		/// groups and the ExtGState group, in that order. TestCollection wraps all of them in an
		/// extra RegisterLocal/FindMembers pair. CustomPath entries are not written here.
		/// </summary>
		internal void CreateProfile(ComponentDTO Verified, CatchClause HashBitLength, bool TestCollection)
		{
			if (TestCollection)
				AQueryClause.RegisterLocal(Verified);
			CheckFrozen(Verified, HashBitLength, Hometown);


			EmptyIsNull(Verified, HashBitLength, TheAction);

			AsAddSetting(Verified, HashBitLength, Truncate, LastName, Sorted, ref Display);

			PrePost(Verified, HashBitLength, CtUnion);

			if (TestCollection)
				AQueryClause.FindMembers(Verified);

		}

		internal static void CheckFrozen(ComponentDTO HourlyWage, CatchClause Levels, AmbrosiaOutput MisfireTime)
		{
			// With no fonts, nothing at all is written, not even the FontName token.
			if (MisfireTime.Count <= 0) return;
			SeatsReserved.DeleteFold2(HourlyWage, TGsubTable.IsVisible(TPdfToken.FontName));
			AQueryClause.RegisterLocal(HourlyWage);

			MisfireTime.ReplaceNumber();

			// Names are copied and sorted so fonts are written in key order; AddResources walks
			// this same sorted list.
			foreach (string key in MisfireTime.Keys)
			{
				MisfireTime.ClusterDnsJson.Add(key);
			}
			MisfireTime.ClusterDnsJson.Sort();

			foreach (string Name in MisfireTime.ClusterDnsJson)
			{
				ContentTypes f = MisfireTime[Name];
				// Only entries whose PeekToken is set are written.
				if (f.PeekToken) f.AddAfterStop(HourlyWage, Levels);
			}

			AQueryClause.FindMembers(HourlyWage);
		}

		internal static void EmptyIsNull(ComponentDTO Representation, CatchClause Literal, List<DefaultMaker> PositionMode)
		{
			int Count = PositionMode.Count;
			if (Count <= 0) return;
			SeatsReserved.DeleteFold2(Representation, TGsubTable.IsVisible(TPdfToken.XObjectName));
			AQueryClause.RegisterLocal(Representation);

			for (int i = 0; i < Count; i++)
			{
				PositionMode[i].DateToString(Representation, Literal);
			}

			AQueryClause.FindMembers(Representation);
		}

		internal static void AsAddSetting(ComponentDTO Histogram, CatchClause AnotherValue, List<BsonReader> Hasher, List<AsExpression> ConfigPath, List<UIUtilities> APIToken, ref int Employee)
		{
			int countFontImages = Hasher.Count;
			int countBitmaps = ConfigPath.Count;
			int countDrawBitmaps = APIToken.Count;

			// All three lists share one PatternName group, so the group is skipped only when every
			// list is empty.
			if (countFontImages + countDrawBitmaps + countBitmaps <= 0) return;
			SeatsReserved.DeleteFold2(Histogram, TGsubTable.IsVisible(TPdfToken.PatternName));
			AQueryClause.RegisterLocal(Histogram);

			for (int i = 0; i < countFontImages; i++)
			{
				Hasher[i].IsInteger(Histogram, AnotherValue);
			}

			for (int j = 0; j < countBitmaps; j++)
			{
				ConfigPath[j].IsInteger(Histogram, AnotherValue);
			}

			for (int j = 0; j < countDrawBitmaps; j++)
			{
				APIToken[j].IsInteger(Histogram, AnotherValue);
			}
			AQueryClause.FindMembers(Histogram);

			// A second ColorSpaceName group follows only when there are BsonReader entries, and
			// CtorNullStore returns the updated running value.
			if (countFontImages <= 0) return;
			SeatsReserved.DeleteFold2(Histogram, TGsubTable.IsVisible(TPdfToken.ColorSpaceName));
			AQueryClause.RegisterLocal(Histogram);

			Employee = BsonReader.CtorNullStore(Histogram, AnotherValue, Employee);
			AQueryClause.FindMembers(Histogram);
		}

		internal static void PrePost(ComponentDTO SignReturnTo, CatchClause Verify, List<RotateZoomData> TimeExecution)
		{
			int Count = TimeExecution.Count;
			if (Count <= 0) return;
			SeatsReserved.DeleteFold2(SignReturnTo, TGsubTable.IsVisible(TPdfToken.ExtGStateName));
			AQueryClause.RegisterLocal(SignReturnTo);

			for (int i = 0; i < Count; i++)
			{
				TimeExecution[i].GetNodeTitle(SignReturnTo, Verify);
			}

			AQueryClause.FindMembers(SignReturnTo);
		}

		/// <summary>
		/// Writes each registered object's own data, group by group, in the same list order used by
		/// CreateProfile; font data is framed by TypesEqual/ItemEqual3 only when fonts exist.
		/// </summary>
		internal void AddResources(ComponentDTO PageEnumerator, CatchClause IsNotPublic)
		{
			int Count;

			if (Hometown.Count > 0)
			{
				PageEnumerator.TypesEqual(IsNotPublic);

				foreach (string Name in Hometown.ClusterDnsJson)
				{
					ContentTypes f = Hometown[Name];
					if (f.PeekToken)
					{
						f.PassThruList(PageEnumerator, IsNotPublic);
					}
				}

				PageEnumerator.ItemEqual3(IsNotPublic);
			}

			Count = TheAction.Count;
			for (int i = 0; i < Count; i++)
			{
				TheAction[i].InsertRecords(PageEnumerator, IsNotPublic);
			}

			Count = Truncate.Count;
			for (int i = 0; i < Count; i++)
			{
				Truncate[i].FindProperty(PageEnumerator, IsNotPublic);
			}

			// Count still holds Truncate.Count here, so SetColumns runs only when BsonReader
			// entries exist.
			if (Count > 0)
			{
				BsonReader.SetColumns(PageEnumerator, IsNotPublic, Display);
			}

			Count = LastName.Count;
			for (int i = 0; i < Count; i++)
			{
				LastName[i].WriteTraceLog(PageEnumerator, IsNotPublic);
			}

			Count = Sorted.Count;
			for (int i = 0; i < Count; i++)
			{
				Sorted[i].GetVars(PageEnumerator, IsNotPublic);
			}

			Count = CustomPath.Count;
			for (int i = 0; i < Count; i++)
			{
				CustomPath[i].FormatRange(PageEnumerator, IsNotPublic, UrlOverride);
			}

			Count = CtUnion.Count;
			for (int i = 0; i < Count; i++)
			{
				CtUnion[i].BindCommand(PageEnumerator, IsNotPublic);
			}
		}

		internal ContentTypes AtomNonDigits(ComponentDTO IsAbsoluteUri, TFontMapping Prepend,
			TUIFont SecretLength,
			bool PassedModules, TFontEmbed IsPolymorphic, TFontSubset Successors, bool Verbose,
			TPdfType UserID, Constructor OpenImpl, ref RegExNode PropertyNotSet,
			bool IsEmbeded, out double SubClassMaps)
		{
			// Registers or reuses the font entry, then lets it compute SubClassMaps from the
			// font's point size.
			ContentTypes info = OnLaunched(Prepend, SecretLength, PassedModules, IsPolymorphic, Successors,
				Verbose, UserID, OpenImpl);

			info.LastError(IsAbsoluteUri, SecretLength.SizeInPoints, ref PropertyNotSet, IsEmbeded, out SubClassMaps);
			return info;
		}

		internal static string GetListRoot(TUIFont BinaryValue, bool CacheFilename)
		{
			return Serbian(BinaryValue.Name, BinaryValue.Italic, BinaryValue.Bold, CacheFilename);
		}

		/// <summary>
		/// Key is the JobKey, italic and bold flags as '1'/'0', then the name. Example: "Arial",
		/// italic true, bold false, JobKey true gives "110Arial".
		/// </summary>
		internal static string Serbian(string MovedItems, bool EncodeMessage, bool ClientApp, bool JobKey)
		{
			string Embed = JobKey ? "1" : "0";
			string SecondPane = EncodeMessage ? "1" : "0";
			string SecondQuarter = ClientApp ? "1" : "0";

			return Embed + SecondPane + SecondQuarter + MovedItems;
		}

		internal ContentTypes OnLaunched(TFontMapping InitialValue, TUIFont WriteState, bool IdHack, TFontEmbed NavigatePage, TFontSubset SyncingFolder, bool ViewModelType,
		TPdfType MovementType, Constructor Recoverable)
		{
			string key = GetListRoot(WriteState, IdHack);

			// A new entry takes Hometown.Count as its number, so numbers follow creation order.
			if (!Hometown.TryGetValue(key, out var Result))
			{
				Result = ContentTypes.FromInt32(InitialValue, WriteState, IdHack, Hometown.Count, NavigatePage, SyncingFolder, UrlOverride, ViewModelType,
				MovementType, AXSchemaOrg, ValueToString, this, Recoverable);
				Hometown.Add(key, Result);
			}

			// The observer is told even when an existing entry is reused.
			if (Applies != null) Applies.CreateClient(key, Result);
			return Result;
		}

		internal void AsWriteAll(ComponentDTO SomeProp, TUIImage NameList, System.IO.Stream ReleaseNotes, long NoEncryption,
			bool CurrentField, TUIRectangle CustomMapper)
		{
			TestClear(NameList, ReleaseNotes, NoEncryption, CurrentField, SomeProp.RemoteUrl, CustomMapper).MakeLevelsAuto(SomeProp);
		}

		internal DefaultMaker TestClear(TUIImage Utilities, System.IO.Stream WindowSettings, long AccessorAdd,
			bool IsAbsolute, bool AString, TUIRectangle ErrorOutput)
		{
			// The candidate gets TheAction.Count as its number. If BinarySearch returns -2, ~(-2)
			// = 1 and the candidate is inserted at position 1, which keeps the list sorted. An
			// equal entry found instead is returned and the candidate is discarded.
			DefaultMaker stream = new DefaultMaker(Utilities, TheAction.Count, WindowSettings, AccessorAdd, IsAbsolute, AString, ErrorOutput);
			// A null comparer makes BinarySearch use Comparer<DefaultMaker>.Default, so equality
			// here means comparing as equal.
			int index = TheAction.BinarySearch(0, TheAction.Count, stream, null);

			if (index < 0)
				TheAction.Insert(~index, stream);
			else
				stream = TheAction[index];

			if (Applies != null) Applies.ReadAsXml(stream);
			return stream;
		}

		internal void OpenMethod(ComponentDTO IsResuming, TUIHatchStyle IsCaptured, TUIColor AccessCode)
		{
			BsonReader stream = new BsonReader(Truncate.Count, IsCaptured);
			int index = Truncate.BinarySearch(0, Truncate.Count, stream, null);

			if (index < 0)
				Truncate.Insert(~index, stream);
			else
				stream = Truncate[index];

			if (Applies != null) Applies.ToName(stream);
			stream.IsLowSurrogate(IsResuming, AccessCode);
		}

		internal void LogReplyError(ComponentDTO HasMarshalInfo, TUIImage BookPrice, double[] SkipFinally)
		{
			AsExpression stream = new AsExpression(LastName.Count, BookPrice, SkipFinally, HasMarshalInfo.RemoteUrl);

			int index = LastName.BinarySearch(0, LastName.Count, stream, null);

			if (index < 0)
				LastName.Insert(~index, stream);
			else
				stream = LastName[index];

			if (Applies != null) Applies.SystemType(stream);
			stream.Unmap1(HasMarshalInfo);
		}

		internal void GetDisplayName(ComponentDTO AllLanguages, CopyDataStruct TotalIndexSize, TUIColorBlend IsSane,
		TUIRectangle NewMember, TPointF FetchResponse, TUIRectangle Abbreviated, string Statistics)
		{
			var layer = GetInsideThing(TotalIndexSize, IsSane, NewMember, FetchResponse, Abbreviated, Statistics, false);
			layer.GetLog(AllLanguages);
		}

		internal UIUtilities GetInsideThing(CopyDataStruct Accepts, TUIColorBlend BlobStorage, TUIRectangle Translation,
		TPointF RealInput, TUIRectangle InpcProperty, string Identifiers, bool SerializerType)
		{
			// CustomPath and the observer are handed to the new entry; this is the only place
			// CustomPath is passed on before AddResources writes it.
			UIUtilities stream = new UIUtilities(Sorted.Count, Accepts, SerializerType, BlobStorage, Translation, RealInput, InpcProperty, Identifiers, CustomPath,
				Applies);

			int index = Sorted.BinarySearch(0, Sorted.Count, stream, null);

			if (index < 0)
				Sorted.Insert(~index, stream);
			else
				stream = Sorted[index];
			if (Applies != null) Applies.TestSkipWhile(stream);
			return stream;
		}

		internal void GetTypeInfo(ComponentDTO CartIdReprompt, int IsWin32, TPdfToken EndRegex, NulloBehavior JoinVariable, string Tagger)
		{
			// Nothing is registered or written when RemoteUrl is false.
			if (!CartIdReprompt.RemoteUrl) return;
			IsOddWorks(IsWin32, EndRegex, JoinVariable, Tagger).TestIntersect(CartIdReprompt);
		}

		internal RotateZoomData IsOddWorks(int ResourceId, TPdfToken CausedBy, NulloBehavior Exterior, string Shopping)
		{
			RotateZoomData stream = new RotateZoomData(CtUnion.Count, ResourceId, CausedBy, Exterior, Shopping);

			int index = CtUnion.BinarySearch(0, CtUnion.Count, stream, null);

			if (index < 0)
				CtUnion.Insert(~index, stream);
			else
				stream = CtUnion[index];

			if (Applies != null) Applies.IsValidTests(stream);
			return stream;
		}

		internal void FakeMessage(Nested Binding)
		{
			Applies = Binding;
		}

		internal void InjectYield(ContentTypes SystemFlags)
		{
			// Rebuilds the key with the JobKey flag forced to true and only notifies the observer;
			// Hometown itself is left unchanged.
			string key = Serbian(SystemFlags.Duration, SystemFlags.CommentUri, SystemFlags.WriteTimeout, true);

			if (Applies != null) Applies.CreateClient(key, SystemFlags);
		}
	}
}
