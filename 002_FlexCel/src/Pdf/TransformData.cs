/*
 * Collects the font, image, hatch and other resource entries a PDF content stream uses,
 * deduplicates them, and later writes their names and bodies. Drawing code calls the registration
 * methods (UnmapSimple, TestServers, GetMatches, RunEmbedded, TestMapIdField, TailSet), each of
 * which reuses an equal entry or adds a new one numbered by the collection's current count.
 * MatchLdloc writes the name groups under the FontName, XObjectName, PatternName, ColorSpaceName
 * and ExtGStateName tokens, and FallbackInvoke writes the entries themselves. FallbackInvoke reads
 * the sorted key list TestFunctions builds and the PIMapping value GetTileBounds stores, so
 * MatchLdloc has to run first. An optional FluentAdapter set through CloseBlock is told about
 * every entry handed out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class TransformData
	{
		/// <summary>
		/// Font entries keyed by the string LoadCardJson builds; its DesiredLength list holds the
		/// sorted keys used when writing.
		/// </summary>
		private readonly InstanceOfExpr DefaultMode = new InstanceOfExpr();
		private readonly MemberGetter IpJson = new MemberGetter();
		/// <summary>
		/// These lists stay sorted by each entry type's default comparer through BinarySearch and
		/// Insert, so an equal entry is found and reused rather than added twice.
		/// </summary>
		private readonly List<EdgeDetectData> Documentation = new List<EdgeDetectData>();
		private readonly List<Section> SyncingDown = new List<Section>();
		private readonly List<GsaIcamProfile> TagCache = new List<GsaIcamProfile>();
		private readonly List<IndexBased> MemorySet = new List<IndexBased>();
		private readonly List<TypePattern> StringSize = new List<TypePattern>();
		private readonly List<AssociationRow> AsKeywordRole = new List<AssociationRow>();

		/// <summary>
		/// Set from Section.GetTypeSpec in GetTileBounds and later passed to Section.VisitChildren
		/// in FallbackInvoke.
		/// </summary>
		internal int PIMapping;

		private readonly ErrorContext AzureAccess;
		private readonly bool ClientProcess;

		/// <summary>
		/// Semicolon-separated font name lists from the constructor; each stays null when its
		/// source string is null, and GetSpan picks from them by style.
		/// </summary>
		private readonly string[] TestContent;
		private readonly string[] DependsOn;
		private readonly string[] InvalidScope;
		private readonly string[] AzureFederated;

		/// <summary>
		/// Optional observer set by CloseBlock; registrations pass their entry to it, and while it
		/// is null nothing is reported.
		/// </summary>
		private FluentAdapter NoSpecInt;

// ReSharper disable once TooManyDependencies
		internal TransformData(SomeResource Antonym, bool MaxVersion, ErrorContext UrlCategory)
		{
			ClientProcess = MaxVersion;
			AzureAccess = UrlCategory;

			// RemoveEmptyEntries drops blanks, so "A;;B;" gives two names; an empty or
			// all-semicolon string gives an empty array, which RegisterRoutes skips.
			if (Antonym.FakeDnsCmd != null) TestContent = Antonym.FakeDnsCmd.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (Antonym.PackageLength != null) DependsOn = Antonym.PackageLength.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (Antonym.Child2 != null) InvalidScope = Antonym.Child2.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (Antonym.JobDataMap != null) AzureFederated = Antonym.JobDataMap.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Treats the lists the style turns on as one sequence, in order bold-italic, bold, italic,
		/// then the plain list. Example: bold only, DependsOn with 2 names, TestContent with 3,
		/// index 3: DependsOn is skipped, the index becomes 1, and TestContent[1] is used. An index
		/// past every list gives null.
		/// </summary>
		public BsonInfo GetSpan(int MethodDefSig, TUIFontStyle SmtpPassword, bool TopFrames)
		{
			bool bold = (SmtpPassword & TUIFontStyle.Bold) != 0;
			bool italic = (SmtpPassword & TUIFontStyle.Italic) != 0;

			string[] ff = null;
			int index = MethodDefSig;

			if (bold && italic)
				RegisterRoutes(ref ff, ref index, AzureFederated);

			if (bold)
				RegisterRoutes(ref ff, ref index, DependsOn);

			if (italic)
				RegisterRoutes(ref ff, ref index, InvalidScope);

			RegisterRoutes(ref ff, ref index, TestContent);

			return SerializeNull(index, SmtpPassword, TopFrames, ff);
		}

		/// <summary>
		/// Does nothing once a list is chosen or when this one is null or empty; otherwise it
		/// either subtracts this list's length from the index or selects the list with the index
		/// now relative to it.
		/// </summary>
		private void RegisterRoutes(ref string[] ReplaceMode, ref int convergenceTargetIndex, string[] CopyId)
		{
			if (ReplaceMode != null) return;
			if (CopyId == null) return;
			if (CopyId.Length == 0) return;

			if (convergenceTargetIndex >= CopyId.Length)
			{
				convergenceTargetIndex -= CopyId.Length;
				return;
			}

			ReplaceMode = CopyId;
		}
		/// <summary>
		/// Returns null when no list was chosen or the index is out of range. The 10-point font is
		/// disposed when UnmapSimple returns; the cached entry is keyed by name and style, not
		/// size.
		/// </summary>
		public BsonInfo SerializeNull(int BooleanValue, TUIFontStyle GrantType, bool Heading, string[] DatabasePath)
		{
			if (DatabasePath == null || DatabasePath.Length <= BooleanValue) return null;

			using (TUIFont MotionAnimations = TUIFont.Create(DatabasePath[BooleanValue], 10, GrantType))
				return UnmapSimple(TFontMapping.DontReplaceFonts, MotionAnimations, true, TFontEmbed.Embed, TFontSubset.Subset, Heading, TPdfType.Standard, HttpUtility.IsEmptyString());
		}

		/// <summary>
		/// Writes the four resource groups in fixed order; with Levels the whole output is wrapped
		/// in one more GetMethodProps/SetMaxScan pair.
		/// </summary>
		internal void MatchLdloc(Int32JsonToken FeatureArgs, ReadOnlySet Between, bool Levels)
		{
			if (Levels) TypePair.GetMethodProps(FeatureArgs);
			TestFunctions(FeatureArgs, Between, DefaultMode);
			ErrorMessage4(FeatureArgs, Between, Documentation);
			GetTileBounds(FeatureArgs, Between, SyncingDown, TagCache, MemorySet, ref PIMapping);
			ToUint(FeatureArgs, Between, AsKeywordRole);

			if (Levels) TypePair.SetMaxScan(FeatureArgs);
		}

		internal static void TestFunctions(Int32JsonToken Orientation, ReadOnlySet TraceLog, InstanceOfExpr Encyclopedia)
		{
			int l = Encyclopedia.Count;
			// An empty collection writes nothing, not even its name token.
			if (l <= 0) return;

			CurrentChain.TestSelectMany(Orientation, TPdfTokens.GetString(TPdfToken.FontName));
			TypePair.GetMethodProps(Orientation);
			Encyclopedia.GetReason();
			// Keys are copied into DesiredLength and sorted so entries come out in key order;
			// FallbackInvoke later walks the same list.
			foreach (string key in Encyclopedia.Keys)
			{
				Encyclopedia.DesiredLength.Add(key);
			}
			Encyclopedia.DesiredLength.Sort();
			foreach (string ck in Encyclopedia.DesiredLength)
			{
				BsonInfo pc = Encyclopedia[ck];
				// Only entries with DeltaBackoff set are written, here and in FallbackInvoke.
				if (pc.DeltaBackoff)
				{
					pc.BitwiseXor(Orientation, TraceLog);
				}
			}
			TypePair.SetMaxScan(Orientation);
		}

		internal static void ErrorMessage4(Int32JsonToken FilteredItems, ReadOnlySet TargetForm, List<EdgeDetectData> Exclude)
		{
			int l = Exclude.Count;
			if (l <= 0) return;

			CurrentChain.TestSelectMany(FilteredItems, TPdfTokens.GetString(TPdfToken.XObjectName));
			TypePair.GetMethodProps(FilteredItems);

			for (int ResultName = 0; ResultName < l; ResultName++)
			{
				Exclude[ResultName].IsSubtypeOf(FilteredItems, TargetForm);
			}
			TypePair.SetMaxScan(FilteredItems);
		}

		internal static void GetTileBounds(Int32JsonToken NewPassword, ReadOnlySet Restarted, List<Section> UseHttpPath, List<GsaIcamProfile> OptionValues, List<IndexBased> MaxDocuments, ref int Employee)
		{
			int l1 = UseHttpPath.Count;
			int l2 = OptionValues.Count;
			int l3 = MaxDocuments.Count;

			// The pattern group is written when any of the three lists has entries.
			if (l1 + l3 + l2 <= 0) return;

			CurrentChain.TestSelectMany(NewPassword, TPdfTokens.GetString(TPdfToken.PatternName));
			TypePair.GetMethodProps(NewPassword);
			for (int i = 0; i < l1; i++)
			{
				UseHttpPath[i].TestColor(NewPassword, Restarted);
			}
			for (int i = 0; i < l2; i++)
			{
				OptionValues[i].TestColor(NewPassword, Restarted);
			}
			for (int i = 0; i < l3; i++)
			{
				MaxDocuments[i].TestColor(NewPassword, Restarted);
			}

			TypePair.SetMaxScan(NewPassword);

			// The ColorSpaceName group follows only when sections exist; GetTypeSpec receives the
			// current PIMapping and its result replaces it.
			if (l1 <= 0) return;
			CurrentChain.TestSelectMany(NewPassword, TPdfTokens.GetString(TPdfToken.ColorSpaceName));
			TypePair.GetMethodProps(NewPassword);
			Employee = Section.GetTypeSpec(NewPassword, Restarted, Employee);
			TypePair.SetMaxScan(NewPassword);

		}

		internal static void ToUint(Int32JsonToken Streamable, ReadOnlySet CacheDiscovery, List<AssociationRow> ProgressDialog)
		{
			int l = ProgressDialog.Count;
			if (l <= 0) return;

			CurrentChain.TestSelectMany(Streamable, TPdfTokens.GetString(TPdfToken.ExtGStateName));
			TypePair.GetMethodProps(Streamable);

			for (int i = 0; i < l; i++)
			{
				ProgressDialog[i].SortDescending(Streamable, CacheDiscovery);
			}
			TypePair.SetMaxScan(Streamable);
		}

		internal void FallbackInvoke(Int32JsonToken EmailSubject, ReadOnlySet ModifierType)
		{
			// The NotExists/GetJsonText pair around the font entries is written only when at least
			// one font was registered.
			if (DefaultMode.Count > 0)
			{
				EmailSubject.NotExists(ModifierType);
				// Reads the key list TestFunctions sorted, so a font key added after MatchLdloc
				// ran is not in it and is not written here.
				foreach (string ck in DefaultMode.DesiredLength)
				{
					BsonInfo pc = DefaultMode[ck];
					if (pc.DeltaBackoff)
					{
						pc.CheckLiteral(EmailSubject, ModifierType);
					}
				}

				EmailSubject.GetJsonText(ModifierType);
			}

			int l = Documentation.Count;
			for (int i = 0; i < l; i++)
			{
				Documentation[i].FromMemtable(EmailSubject, ModifierType);
			}

			l = SyncingDown.Count;
			for (int i = 0; i < l; i++)
			{
				SyncingDown[i].TestOfTypeC(EmailSubject, ModifierType);
			}
			// Uses the PIMapping value GetTileBounds stored.
			if (l > 0) Section.VisitChildren(EmailSubject, ModifierType, PIMapping);


			l = TagCache.Count;
			for (int i = 0; i < l; i++)
			{
				TagCache[i].SendPost(EmailSubject, ModifierType);
			}

			l = MemorySet.Count;
			for (int i = 0; i < l; i++)
			{
				MemorySet[i].MediaBubbling4(EmailSubject, ModifierType);
			}

			l = StringSize.Count;
			for (int i = 0; i < l; i++)
			{
				// StringSize is passed to each IndexBased in TestMapIdField; nothing in this class
				// adds to it directly, and MatchLdloc writes no name group for it.
				StringSize[i].ReadStringAt(EmailSubject, ModifierType, ClientProcess);
			}

			l = AsKeywordRole.Count;
			for (int k = 0; k < l; k++)
			{
				AsKeywordRole[k].CreateType(EmailSubject, ModifierType);
			}
		}

		/// <summary>
		/// Gets or creates the font entry, then lets it write at the font's point size; WriteWindow
		/// is set by Asymmetric.
		/// </summary>
		internal BsonInfo Inject(Int32JsonToken AutoCrop, TFontMapping CellEditor, TUIFont SkipFrames, bool IsDisplayClass, TFontEmbed OutStream, TFontSubset LocationEvent, bool AddReferences, TPdfType ValueInt, HttpUtility ArrowVisible, ref TransformToSsa SpaceId, bool IntegralSets, out double WriteWindow)
		{
			BsonInfo pc = UnmapSimple(CellEditor, SkipFrames, IsDisplayClass, OutStream, LocationEvent, AddReferences, ValueInt, ArrowVisible);
			pc.Asymmetric(AutoCrop, SkipFrames.SizeInPoints, ref SpaceId, IntegralSets, out WriteWindow);
			return pc;
		}

		internal static string CtorsCache(TUIFont ShowModifiers, bool SelectionEnd)
		{
			return LoadCardJson(ShowModifiers.Name, ShowModifiers.Italic, ShowModifiers.Bold, SelectionEnd);
		}

		/// <summary>
		/// Key is three flags then the name, in order JumpList, CCFormat, StatsPeriodSec: ("Arial",
		/// true, false, true) gives "110Arial".
		/// </summary>
		internal static string LoadCardJson(string ObjectIdType, bool CCFormat, bool StatsPeriodSec, bool JumpList)
		{
			string e = JumpList ? "1" : "0";
			string i = CCFormat ? "1" : "0";
			string b = StatsPeriodSec ? "1" : "0";

			return e + i + b + ObjectIdType;
		}

		internal BsonInfo UnmapSimple(TFontMapping FirstRecord, TUIFont StreetName, bool ContinueLabel, TFontEmbed LoginLinkText, TFontSubset Salary, bool InMainThread, TPdfType NOrbitals, HttpUtility StatusUrl)
		{
			string pc = CtorsCache(StreetName, ContinueLabel);
			// On a miss the new entry gets DefaultMode.Count as its number, so numbers follow
			// creation order starting at 0.
			if (!DefaultMode.TryGetValue(pc, out BsonInfo pc1))
			{
				pc1 = BsonInfo.CompileImpl(FirstRecord, StreetName, ContinueLabel, DefaultMode.Count, LoginLinkText, Salary, ClientProcess, InMainThread, NOrbitals, AzureAccess, IpJson, this, StatusUrl);

				DefaultMode.Add(pc, pc1);
			}

			// The observer is notified on both hits and misses.
			NoSpecInt?.SetUser(pc, pc1);
			return pc1;
		}

		internal void FixRootDest(Int32JsonToken SizeLimit, TUIImage BlacklistHosts, Stream FieldSelection, long ForwardMessage, bool ChannelType, TUIRectangle MouseSelection)
		{
			// Registers or reuses the image entry, then writes its reference into the stream.
			TestServers(BlacklistHosts, FieldSelection, ForwardMessage, ChannelType, SizeLimit.TakeCount, MouseSelection).BindCommand(SizeLimit);
		}

		internal EdgeDetectData TestServers(TUIImage UseDBLocks, Stream Mention, long MergePolicy, bool AllowedMethods, bool ModifierToken, TUIRectangle AttendeeCount)
		{
			EdgeDetectData TaxCode = new EdgeDetectData(UseDBLocks, Documentation.Count, Mention, MergePolicy, AllowedMethods, ModifierToken, AttendeeCount);

			// A null comparer means Comparer<EdgeDetectData>.Default. ~si is the insertion point
			// that keeps the list sorted, so list position need not match the entry's number; when
			// an equal entry exists the new one is dropped.
			int si = Documentation.BinarySearch(0, Documentation.Count, TaxCode, null);
			if (si < 0) Documentation.Insert(~si, TaxCode);
			else TaxCode = Documentation[si];

			NoSpecInt?.AddCoeff(TaxCode);
			return TaxCode;
		}

		internal void GetMatches(Int32JsonToken LeftExpression, TUIHatchStyle CursorId, TUIColor SchedulerName)
		{
			Section section = new Section(SyncingDown.Count, CursorId);
			int si = SyncingDown.BinarySearch(0, SyncingDown.Count, section, null);
			if (si < 0) SyncingDown.Insert(~si, section);
			else section = SyncingDown[si];

			NoSpecInt?.ReallyFindType(section);

			// A reused section still writes with the color passed here.
			section.GetDiagnostics(LeftExpression, SchedulerName);
		}

		internal void RunEmbedded(Int32JsonToken FetchResponse, TUIImage Counter2, double[] MessageBuilder)
		{
			GsaIcamProfile profile = new GsaIcamProfile(TagCache.Count, Counter2, MessageBuilder, FetchResponse.TakeCount);
			int si = TagCache.BinarySearch(0, TagCache.Count, profile, null);
			if (si < 0) TagCache.Insert(~si, profile);
			else profile = TagCache[si];

			NoSpecInt?.NestedLambda(profile);

			profile.ToMongoUrl(FetchResponse);
		}

		internal void Repeat2(Int32JsonToken ContextInfo, DecimalLiteral SourceVersion, TUIColorBlend CompleteCalled, TUIRectangle HasParameters, TPointF ValueOne, TUIRectangle ConceptId, string LBracketToken)
		{
			// Trigger is false on this path; direct callers of TestMapIdField can pass true.
			IndexBased indexBased = TestMapIdField(SourceVersion, CompleteCalled, HasParameters, ValueOne, ConceptId, LBracketToken, false);

			indexBased.ResetLine(ContextInfo);
		}

		internal IndexBased TestMapIdField(DecimalLiteral SummaryEvents, TUIColorBlend SubtypeId, TUIRectangle PreField, TPointF IssuedUtc, TUIRectangle Member3, string IsPartialOnly, bool Trigger)
		{
			IndexBased indexBased = new IndexBased(MemorySet.Count, SummaryEvents, Trigger, SubtypeId, PreField, IssuedUtc, Member3, IsPartialOnly, StringSize, NoSpecInt);

			int si = MemorySet.BinarySearch(0, MemorySet.Count, indexBased, null);
			if (si < 0) MemorySet.Insert(~si, indexBased);
			else indexBased = MemorySet[si];

			NoSpecInt?.GetBitmap(indexBased);
			return indexBased;
		}

		internal void ToSingleLine(Int32JsonToken IsReadonly, int Polygons, TPdfToken Subject, UrlPolicy TryBlock, string InToken)
		{
			// Nothing is registered when TakeCount is false.
			if (IsReadonly.TakeCount)
			{
				AssociationRow row = TailSet(Polygons, Subject, TryBlock, InToken);

				row.OnEnter1(IsReadonly);
			}
		}

		internal AssociationRow TailSet(int FillShape, TPdfToken CanonicalID, UrlPolicy Messaging, string ThirdOne)
		{
			AssociationRow row = new AssociationRow(AsKeywordRole.Count, FillShape, CanonicalID, Messaging, ThirdOne);

			int si = AsKeywordRole.BinarySearch(0, AsKeywordRole.Count, row, null);
			if (si < 0) AsKeywordRole.Insert(~si, row);
			else row = AsKeywordRole[si];

			NoSpecInt?.StartPeek(row);
			return row;
		}

		internal void CloseBlock(FluentAdapter IsSilhouette)
		{
			// Passing null turns notifications off.
			NoSpecInt = IsSilhouette;
		}

		internal void PerformEnd(BsonInfo Collation)
		{
			// Rebuilds the entry's key with the first flag set to 1 and reports it to the observer
			// without adding anything to DefaultMode.
			string eq = LoadCardJson(Collation.PluralName, Collation.TestValue, Collation.TotalTime, true);

			NoSpecInt?.SetUser(eq, Collation);
		}
	}

}
