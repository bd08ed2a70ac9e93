/*
 * Applies tables of rules that rewrite or adjust ushort values held by a SymbolWriter.
 * FoldingMargin and MvxDebugTrace turn each section key into element handles through
 * PipelineItems, fetch each element from ReadInt and, on every pass of the writer's loop, try that
 * element's rules in order until one reports success. Most rules first locate the current value in
 * a CaseClause, may check neighbouring values while stepping over those that
 * ChainsawTarget.StringEscaping flags, and then write values or add BigDecimalOps deltas.
 * SimpleJob runs nested rule lists under a depth cap.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
#nullable disable


#pragma warning disable 1591 // IMPORTANT NOTE: To make the code shorter, all obvious comments are missing.
namespace FlexCel.Pdf
{
	/// <summary>
	/// Holds the three tables each rule pass reads: ContentMode (indexed NancyFxSection records),
	/// PipelineItems (section key to element handles) and ReadInt (handle to an element with its
	/// rule list). Every subclass instance gets its own fresh tables.
	/// </summary>
	internal abstract class PredefinedType
	{
		public BenchEngine ContentMode = new BenchEngine();
		public XmlPIMapping PipelineItems = new XmlPIMapping();
		public BamlRecordType ReadInt = new BamlRecordType();
	}

	internal class FoldingMargin: PredefinedType
	{
		/// <summary>
		/// Sections whose key PipelineItems does not know give null handles and are skipped. For
		/// each handle the element picks the traversal: when IntParse(true) holds, EnforceMerge
		/// starts a loop that runs while AddTypeLib returns true and calls WriteBuffer after each
		/// pass; otherwise TestSetWrapped, Upload and OnErrorMethod fill those roles. On each pass,
		/// null rule slots are skipped and the first TestReverse that returns true ends the search.
		/// Rules start at nesting depth 0.
		/// </summary>
		internal void Test1x1x0(SymbolWriter EnumProperty, ChainsawTarget KnownKeys)
		{
			Magazine[] sections = EnumProperty.WhenEmpty;

			if (sections == null || sections.Length == 0) return;

			for (int si = 0; si < sections.Length; si++)
			{
				var elementHandles = PipelineItems.TestLengthNine(sections[si]);
				if (elementHandles == null) continue;

				for (int e = 0; e < elementHandles.Length; e++)
				{
					var element = ReadInt[elementHandles[e]];

					if (element.IntParse(true))
					{
						EnumProperty.EnforceMerge();
						while (EnumProperty.AddTypeLib())
						{
							for (int i = 0; i < element.TryBlockRole.Length; i++)
							{
								FakeBehavior rule = element.TryBlockRole[i];
								if (rule != null)
								{
									if (rule.TestReverse(EnumProperty, ReadInt, 0, KnownKeys, element.DeviceName)) break;
								}
							}
							EnumProperty.WriteBuffer();
						}
					}
					else
					{
						EnumProperty.TestSetWrapped();
						while (EnumProperty.Upload())
						{        
							for (int i = 0; i < element.TryBlockRole.Length; i++)
							{
								FakeBehavior rule = element.TryBlockRole[i];
								if (rule != null)
								{
									if (rule.TestReverse(EnumProperty, ReadInt, 0, KnownKeys, element.DeviceName)) break;
								}
							}
							EnumProperty.OnErrorMethod();
						}
					}

				}
			}
		}


		

	}

	internal class MvxDebugTrace: PredefinedType
	{
		/// <summary>
		/// Same section, handle and rule walk as Test1x1x0, but the keys come from BackingField,
		/// only the TestSetWrapped/Upload/OnErrorMethod traversal is used, and rules are called
		/// through PointIsVertex with Indices and Request passed on unchanged.
		/// </summary>
		internal void SendIdle(SymbolWriter ReflectionEx, int[] Indices, int Request, ChainsawTarget VisualLines)
		{
			Magazine[] sections = ReflectionEx.BackingField;

			if (sections == null || sections.Length == 0) return;

			for (int si = 0; si < sections.Length; si++)
			{
				var elementHandles = PipelineItems.TestLengthNine(sections[si]);
				if (elementHandles == null) continue;

				for (int e = 0; e < elementHandles.Length; e++)
				{
					
					ReflectionEx.TestSetWrapped();
					while (ReflectionEx.Upload())
					{
						var element = ReadInt[elementHandles[e]];

						for (int i = 0; i < element.TryBlockRole.Length; i++)
						{
							FakeBehavior rule = element.TryBlockRole[i];
							if (rule != null)
							{
								if (rule.PointIsVertex(ReflectionEx, ReadInt, 0, Indices, Request, VisualLines, element.DeviceName)) break;
							}
						}
						ReflectionEx.OnErrorMethod();
					}
				}
			}
		}
	}

	/// <summary>
	/// TestMatches must run before the indexer, and calling it again replaces every record. The
	/// indexer reads the array directly, so an index outside 0 to count-1 throws.
	/// </summary>
	internal class BenchEngine
	{
		private NancyFxSection[] SecconSize;

		internal void TestMatches(int BeforeRequest)
		{
			SecconSize = new NancyFxSection[BeforeRequest];
			for (int i = 0; i < SecconSize.Length; i++)
				SecconSize[i] = new NancyFxSection();
		}

		public NancyFxSection this[int TimeFormatDays]
		{
			get
			{
				return SecconSize[TimeFormatDays];
			}
		}
	}

	internal class NancyFxSection
	{
		public uint Mobile;
		internal ushort RadiusInt;
		private ushort[] InvocableOnly;
		internal void OneWay(ushort[] Repeatinterval)
		{
			InvocableOnly = Repeatinterval;
		}

	}

	/// <summary>
	/// ReadValues creates entries with key 0 and null handles. Those entries stay that way until
	/// they are set through the indexer.
	/// </summary>
	internal class XmlPIMapping
	{
		private TypeElement[] Baseline;
		/// <summary>
		/// Reports 0 before ReadValues runs, so TestLengthNine on an unallocated table finds
		/// nothing instead of throwing.
		/// </summary>
		public int InnerException
		{
			get
			{
				if (Baseline == null) return 0;
				return Baseline.Length;
			}
		}

		internal void ReadValues(int IsInReplace)
		{
			Baseline = new TypeElement[IsInReplace];
			for (int i = 0; i < IsInReplace; i++)
				Baseline[i] = new TypeElement();
		}

		public TypeElement this[int CurLength]
		{
			get
			{
				return Baseline[CurLength];
			}
		}

		/// <summary>
		/// Linear search in which the first entry whose UserDefined equals the key's numeric value
		/// wins, so later duplicates are never reached. A missing key returns null, which both rule
		/// passes treat as skipping that section.
		/// </summary>
		public ushort[] TestLengthNine(Magazine PaddingFactor)
		{
			for (int i = 0; i < InnerException; i++)
			{
				if (Baseline[i].UserDefined == (uint)PaddingFactor) return Baseline[i].DetailedFlat;
			}

			return null;
		}
	}

	internal class TypeElement
	{
		internal uint UserDefined;
		internal ushort[] DetailedFlat;

		internal void TryRaven(ushort[] SelectedFolder)
		{
			DetailedFlat = SelectedFolder;
		}



	}

	/// <summary>
	/// Element fetched by handle. DeviceName is passed to every rule and reaches StringEscaping as
	/// its flag word. TryBlockRole slots stay null until GetTokenSecret fills them, and null slots
	/// are skipped by the passes.
	/// </summary>
	internal class SeqReadResult
	{
		internal ushort ActionMessage;
		internal ushort DeviceName;
		internal FakeBehavior[] TryBlockRole;


		public void NoColoringTest(int AllTargets)
		{
			TryBlockRole = new FakeBehavior[AllTargets];
		}

		public void GetTokenSecret(int IsMandatory, FakeBehavior InvalidEmail)
		{
			TryBlockRole[IsMandatory] = InvalidEmail;
		}

		/// <summary>
		/// Test1x1x0 passes true, so there the result depends only on ActionMessage being 8.
		/// </summary>
		public bool IntParse(bool NewProxy)
		{
			return NewProxy && ActionMessage == 8;
		}



	}

	/// <summary>
	/// Both entry points return false, meaning the rule did not apply, so a subclass overrides only
	/// the one its pass calls.
	/// </summary>
	internal abstract class FakeBehavior
	{
		public const int FileStreams = 100; //Max deep of nested objects.

		public virtual bool TestReverse(SymbolWriter IsolationLevel, BamlRecordType CachedChunks, int Neighborhood, ChainsawTarget GoToFileReturn, ushort AcceptEncoding)
		{
			return false;
		}

		public virtual bool PointIsVertex(SymbolWriter IsTrue, BamlRecordType SqlServer, int TopExpression, int[] BirthDateRaw, int CardText, ChainsawTarget ParsedFile, ushort ActiveRoute)
		{
			return false;
		}



	}

	/// <summary>
	/// A negative GetRVA result means the current value is not covered, and every subclass then
	/// declines.
	/// </summary>
	internal abstract class RouteDialog : FakeBehavior
	{
		internal CaseClause BindingModes;

	}

	#region Simple Rules
	internal class AstNode : RouteDialog
	{
		//***********************Simple Rule*******************

		public int NotInheritable;

		/// <summary>
		/// Only the sign of the coverage index matters. The current value is shifted by
		/// NotInheritable and truncated to 16 bits: 100 with -3 gives 97, and 2 with -5 wraps to
		/// 65533.
		/// </summary>
		public override bool TestReverse(SymbolWriter DataUri, BamlRecordType SpacePaths, int NodeView, ChainsawTarget DayData, ushort IntroSent)
		{

			int HifState = BindingModes.GetRVA(DataUri.AsOperator(0));
			if (HifState < 0) return false;

			DataUri.SendRaw(0, (ushort)(DataUri.AsOperator(0) + NotInheritable));
			return true;

		}
	}

	internal class EntityResolver : RouteDialog
	{
		private ushort[][] LayoutWidth;

		internal void GetAttributes(int County)
		{
			LayoutWidth = new ushort[County][];
		}

		internal void HeaderExpose(int AddressLine, ushort[] VisualLineMode)
		{
			LayoutWidth[AddressLine] = VisualLineMode;
		}

		/// <summary>
		/// The coverage index selects one stored array, which goes to GetActiveFrame at offset 0.
		/// Indexes beyond the count given to GetAttributes make the rule decline.
		/// </summary>
		public override bool TestReverse(SymbolWriter IsAnsiClass, BamlRecordType ConsumerId, int IsInUpdate, ChainsawTarget Touched, ushort ShowHelp)
		{


			int HifState = BindingModes.GetRVA(IsAnsiClass.AsOperator(0));
			if (HifState < 0 || HifState >= LayoutWidth.Length) return false;

			IsAnsiClass.GetActiveFrame(0, LayoutWidth[HifState]);


			return true;
		}
	}
	#endregion

	#region Recursive Rules
	internal class OptionalOrder : RouteDialog
	{
		private ParentSource[][] CenterButton;

		/// <summary>
		/// Set-up order is SetRangeIL for the outer table, then SetParamProps for each coverage
		/// index, then AsDeleteLeft for each candidate.
		/// </summary>
		internal void SetRangeIL(int DataSubtypeId)
		{
			CenterButton = new ParentSource[DataSubtypeId][];
		}

		internal void SetParamProps(int LastFinished, int EffectiveName)
		{
			CenterButton[LastFinished] = new ParentSource[EffectiveName];
		}

		internal void AsDeleteLeft(int NonSerialized, int Deletetrigger, ushort[] VerifyMD5, ushort NeedDuration)
		{
			CenterButton[NonSerialized][Deletetrigger] = new ParentSource(VerifyMD5, NeedDuration);
		}

		public override bool TestReverse(SymbolWriter IsLinkMetaData, BamlRecordType Employer, int PaddingBottom, ChainsawTarget IsCount, ushort ForceLogLevel)
		{

			int HifState = BindingModes.GetRVA(IsLinkMetaData.AsOperator(0));
			if (HifState < 0 || HifState >= CenterButton.Length) return false;

			var rules = CenterButton[HifState];
			// Candidates are tried in stored order, and the first whose TransformLock succeeds
			// decides the result. Its count, its Filename length plus one and its LastWriteDate go
			// to SendNull.
			for (int i = 0; i < rules.Length; i++)
			{
				if (rules[i].TransformLock(IsLinkMetaData, 1, IsCount, ForceLogLevel, out int opCounters))
				{
					IsLinkMetaData.SendNull(0, opCounters, rules[i].Filename.Length + 1, rules[i].LastWriteDate, IsCount, ForceLogLevel);
					return true;
				}
			}

			return false;
		}
	}

	internal class ValueSource
	{
		public ushort[] NoEmailContent;
		public ushort[] CloseText;
		public ushort[] AutoContinue;
		public TimerMessage[] ShowHelpEnv;


		/// <summary>
		/// Matches three sequences anchored at IsEmptyChanged - 1. CloseText is matched forward
		/// from IsEmptyChanged, NoEmailContent backward with element 0 nearest, and AutoContinue
		/// forward after the last CloseText match. Values that StringEscaping flags are stepped
		/// over without using up a sequence element. With Modulo set, each value is first mapped
		/// through Formats, BeepCount or AnythingElse, and a null encoder fails the match. Any
		/// needed position for which GetMessageById returns true also fails it.
		/// </summary>
		internal bool IntBasic(SymbolWriter Aggregator, int IsEmptyChanged, SoftEncoder BeepCount, SoftEncoder Formats, SoftEncoder AnythingElse, bool Modulo, ChainsawTarget IsReusable, ushort SpaRoom11, out int OpCounters)
		{
			OpCounters = 0;

			//Check
			if (Aggregator.GetMessageById(IsEmptyChanged + CloseText.Length - 1)) return false;
			int k = IsEmptyChanged - 1;

			//Normalize
			{
				// i advances only on a compared value, while skips move k alone. Example:
				// IsEmptyChanged 1, two CloseText values and one skipped value between them leave
				// k at 3.
				for (int i = 0; i < CloseText.Length; )
				{
					k++;
					if (Aggregator.GetMessageById(k)) return false;

					ushort c = Aggregator.AsOperator(k);
					if (IsReusable.StringEscaping(c, SpaRoom11)) continue;
					if (Modulo)
					{
						if (Formats == null) return false;
						c = Formats.ExecuteCopy(c);
					}
					if (CloseText[i] != c)
						return false;
					i++;
				}
			}

			//Prefix
			if (NoEmailContent != null)
			{
				// p is decremented before use, so the first prefix value read is at IsEmptyChanged
				// - 2.
				int p = IsEmptyChanged - 1;
				for (int i = 0; i < NoEmailContent.Length; )
				{
					p--;
					if (Aggregator.GetMessageById(p)) return false;

					ushort c = Aggregator.AsOperator(p);
					if (IsReusable.StringEscaping(c, SpaRoom11)) continue;

					if (Modulo)
					{
						if (BeepCount == null) return false;
						c = BeepCount.ExecuteCopy(c);
					}

					if (NoEmailContent[i] != c)
						return false;

					i++;
				}
			}

			//Suffix
			if (AutoContinue != null)
			{
				//Check
				if (Aggregator.GetMessageById(IsEmptyChanged + CloseText.Length + AutoContinue.Length - 1)) return false;
				int s = k;
				for (int i = 0; i < AutoContinue.Length; )
				{
					s++;
					if (Aggregator.GetMessageById(s)) return false;

					ushort c = Aggregator.AsOperator(s);
					if (IsReusable.StringEscaping(c, SpaRoom11)) continue;

					if (Modulo)
					{
						if (AnythingElse == null) return false;
						c = AnythingElse.ExecuteCopy(c);
					}

					if (AutoContinue[i] != c)
						return false;
					i++;
				}
			}

			// Counts positions from IsEmptyChanged - 1 through k, skips included; prefix and
			// suffix add nothing. IsEmptyChanged 1 with k 3 gives 4, and an empty CloseText gives
			// 1.
			OpCounters = k - IsEmptyChanged + 2;
			return true;
		}

	}
	#endregion

	#region ConversionRule
	internal abstract class SoftEncoder
	{
		internal abstract ushort ExecuteCopy(ushort ChunkNumber);
	}

	/// <summary>
	/// Dense table covering TrimToByte through TrimToByte + length - 1. With TrimToByte 10 and
	/// three entries, 12 reads VerMinor[2], while 9 and 13 give 0.
	/// </summary>
	internal class Joiner : SoftEncoder
	{
		internal ushort TrimToByte;
		internal ushort[] VerMinor;

		internal void GetDimensions(int DeviceId)
		{
			VerMinor = new ushort[DeviceId];
		}

		internal void DumpObject(int DomainWildcard, ushort UnderlyingList)
		{
			VerMinor[DomainWildcard] = UnderlyingList;
		}

		internal override ushort ExecuteCopy(ushort FireTimeUtc)
		{
			// The subtraction is done in int, so values below TrimToByte fail the first test
			// instead of wrapping.
			if (FireTimeUtc < TrimToByte || FireTimeUtc - TrimToByte >= VerMinor.Length) return 0; //Returns nul if FireTimeUtc does not exists in table.

			return VerMinor[FireTimeUtc - TrimToByte];
		}
	}

	internal struct ThisVariable
	{
		public ushort ColumnCalendar;
		public ushort ConsoleInName;
		public ushort OneNote;

		public ThisVariable(ushort AuthorName, ushort DisposingField, ushort ChildPopup)
		{
			ColumnCalendar = AuthorName;
			ConsoleInName = DisposingField;
			OneNote = ChildPopup;
		}
	}

	internal class DisplayFlags : IComparer<ThisVariable>
	{
		public int Compare(ThisVariable UploadScript, ThisVariable SkipLockedRows)
		{
			// Orders ranges by position and treats overlapping ranges as equal. A probe (v, v)
			// therefore equals any range containing v, which means BinarySearch needs the ranges
			// sorted and disjoint.
			if (UploadScript.ConsoleInName < SkipLockedRows.ColumnCalendar) return -1;
			if (SkipLockedRows.ConsoleInName < UploadScript.ColumnCalendar) return 1;
			return 0;
		}

		public static DisplayFlags RunOnce = new DisplayFlags();
	}

	internal class UnboxCast : SoftEncoder
	{
		private ThisVariable[] KeyValueRegex;

		internal void RunEncodeTest(int CtorParams)
		{
			KeyValueRegex = new ThisVariable[CtorParams];
		}

		internal void BuildFactory(int IsDouble, ushort LastReading, ushort YesterdayLower, ushort CorEval)
		{
			KeyValueRegex[IsDouble] = new ThisVariable(LastReading, YesterdayLower, CorEval);
		}

		/// <summary>
		/// With ranges 5 to 9 mapped to 2 and 20 to 25 mapped to 7, the value 22 yields 7 and 12
		/// yields 0. Every slot must hold a range in ascending order before lookups.
		/// </summary>
		internal override ushort ExecuteCopy(ushort ReplaceBanner)
		{
			ThisVariable tmpRD = new ThisVariable(ReplaceBanner, ReplaceBanner, 0);
			int n = Array.BinarySearch(KeyValueRegex, tmpRD, DisplayFlags.RunOnce);
			if (n < 0) return 0;
			return KeyValueRegex[n].OneNote;
		}
	}
	#endregion

	#region ExtendedOperators
	internal class SimpleJob : RouteDialog
	{
		/// <summary>
		/// Each TimerMessage names an element by STRINGTABLE, and indexes at or past SecretColumn
		/// are skipped. Within an element, the first rule returning true ends its turn. Nested
		/// calls run one level deeper, and a depth above FileStreams raises
		/// ErrTooManyNestedObjects, so depths 0 to 100 are allowed.
		/// </summary>
		protected void ReadImage(TimerMessage[] MessageCount, SymbolWriter JobTitle, BamlRecordType MailAddress, int DeclaredKeys, int ConnectTimeout, ChainsawTarget Artist)
		{
			if (DeclaredKeys > FileStreams) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);

			for (int i = 0; i < MessageCount.Length; i++)
			{
				TimerMessage mp = MessageCount[i];
				bool isEnd = mp.STRINGTABLE >= MailAddress.SecretColumn;
				if (isEnd) continue;

				var exprs = MailAddress[mp.STRINGTABLE];
				for (int j = 0; j < exprs.TryBlockRole.Length; j++)
				{
					FakeBehavior rule = exprs.TryBlockRole[j];
					if (rule != null)
					{
						if (rule.TestReverse(JobTitle, MailAddress, DeclaredKeys + 1, Artist, exprs.DeviceName)) break;
					}
				}
			}
		}

		/// <summary>
		/// Same walk as ReadImage through PointIsVertex; TestPing runs once after all entries have
		/// been tried.
		/// </summary>
		protected void SetOut(TimerMessage[] Jobtype, SymbolWriter Contexts, BamlRecordType ReplyEmails, int LastExtent, int LuisActionType, int[] TestStream, int StreetNumber, ChainsawTarget RelatedSymbols)
		{
			if (LastExtent > FileStreams) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);

			for (int i = 0; i < Jobtype.Length; i++)
			{
				TimerMessage mp = Jobtype[i];
				bool isEnd = mp.STRINGTABLE >= ReplyEmails.SecretColumn;
				if (isEnd) continue;

				var exprs = ReplyEmails[mp.STRINGTABLE];
				for (int j = 0; j < exprs.TryBlockRole.Length; j++)
				{
					FakeBehavior rule = exprs.TryBlockRole[j];
					if (rule != null)
					{
						if (rule.PointIsVertex(Contexts, ReplyEmails, LastExtent + 1, TestStream, StreetNumber, RelatedSymbols, exprs.DeviceName)) break;
					}
				}
			}
			Contexts.TestPing(LuisActionType);
		}
	}



	/// <summary>
	/// The coverage index picks the replacement from AbsoluteRadio, which is written at offset 0
	/// only when TestEditAlpha accepts the neighbours. Quality holds one CaseClause per earlier
	/// position and MdAssem one per later position.
	/// </summary>
	internal class SlotSym32 : RouteDialog
	{
		private CaseClause[] Quality;
		private CaseClause[] MdAssem;
		private ushort[] AbsoluteRadio;

		internal void ToUInt32LE(int CityType)
		{
			Quality = new CaseClause[CityType];
		}

		internal void GetLinuxPath(int InnerValidator)
		{
			MdAssem = new CaseClause[InnerValidator];
		}

		internal void EmitPrologue(int TimeFormatHour, CaseClause AutoDetect)
		{
			Quality[TimeFormatHour] = AutoDetect;
		}

		internal void PauseJob(int Terminal, CaseClause TravelTime)
		{
			MdAssem[Terminal] = TravelTime;
		}

		internal void InferredType2D(int TabsToSpaces)
		{
			AbsoluteRadio = new ushort[TabsToSpaces];
		}

		internal void CreateContext(int AfterMap, ushort ErrorImagePath)
		{
			AbsoluteRadio[AfterMap] = ErrorImagePath;
		}

		public override bool TestReverse(SymbolWriter ImageFileName, BamlRecordType BotServices, int ExtraMembers, ChainsawTarget StartDate, ushort TcpSecEndPoint)
		{
			int HifState = BindingModes.GetRVA(ImageFileName.AsOperator(0));
			if (HifState < 0 || HifState >= AbsoluteRadio.Length) return false;


			if (!TestEditAlpha(ImageFileName, StartDate, TcpSecEndPoint)) return false;

			//Value Computation.
			ushort newVal = AbsoluteRadio[HifState];

			ImageFileName.SendRaw(0, newVal);
			return true;
		}


		/// <summary>
		/// Quality[0] is checked at offset -1, Quality[1] at -2, and MdAssem[0] at +1 onward.
		/// Flagged values are stepped over, and each counted neighbour must be covered by its
		/// CaseClause. A null array means no check on that side.
		/// </summary>
		private bool TestEditAlpha(SymbolWriter Spaces, ChainsawTarget OnKeyword, ushort ConfigLock)
		{
			//Check
			if (Quality != null)
			{
				int c = 0;
				for (int i = 0; i < Quality.Length; )
				{
					c--;
					if (Spaces.GetMessageById(c)) return false;

					//Reduction 
					ushort val = Spaces.AsOperator(c);
					if (OnKeyword.StringEscaping(val, ConfigLock)) continue;

					int sIndex = Quality[i].GetRVA(val);
					if (sIndex < 0) return false;

					i++;
				}
			}

			//Check
			if (MdAssem != null)
			{
				int c = 0;
				for (int i = 0; i < MdAssem.Length;)
				{
					c++;
					if (Spaces.GetMessageById(c)) return false;

					//Reduction 
					ushort val = Spaces.AsOperator(c);
					if (OnKeyword.StringEscaping(val, ConfigLock)) continue;

					int sIndex = MdAssem[i].GetRVA(val);
					if (sIndex < 0) return false;

					i++;
				}
			}
			return true;
		}
	}
	#endregion

	#region SummaryOperators
	/// <summary>
	/// BigDecimalOps.CreateTarget reads one of these from the writer, adds its deltas and stores it
	/// back.
	/// </summary>
	internal struct CloudsData
	{

		internal double DetermineMode;
		internal double HmacSha256;

		internal double WhiteSpace;
		internal double LoopLocalsVar;



		public bool DBDatabase
		{
			get { return (DetermineMode != 0 || (HmacSha256 != 0)); }
		}

		public bool AInteger
		{
			get { return (WhiteSpace != 0 || (LoopLocalsVar != 0)); }
		}
	}



	internal struct BigDecimalOps
	{
		internal WordList InvoicePayment;

		internal short Verbose;
		internal short LabelPoint;
		internal short IMPLICIT;
		internal short TeamWrite;

		public bool StatusUrl
		{
			get { return (InvoicePayment & WordList.InlineR) != 0; }
		}

		public bool VisibilityMask
		{
			get { return (InvoicePayment & WordList.TotalBytesRead) != 0; }
		}

		public bool Detector
		{
			get { return (InvoicePayment & WordList.HasXOffset) != 0; }
		}

		public bool Counter2
		{
			get { return (InvoicePayment & WordList.BoundaryName) != 0; }
		}

		/// <summary>
		/// Returns two for each set bit among the low eight flag bits, so 0b0101 gives 4. Higher
		/// bits are ignored.
		/// </summary>
		internal static int GetTags(WordList TextMarkers)
		{
			int valsToCheck = 0;
			uint m = 1;
			for (int i = 0; i < 8; i++)
			{
				if (((uint)TextMarkers & m) != 0) valsToCheck += 2;
				m <<= 1;
			}
			return valsToCheck;
		}

		internal void CreateTarget(SymbolWriter ProjectionId, int StateUrl)
		{
			// Adjustments go to a local and take effect only through ArrayOfString, and nothing is
			// written when no flag is set. For example, DetermineMode 1.5 with StatusUrl set and
			// Verbose 2 becomes 3.5.
			var CloudsData = ProjectionId.VolatileRead(StateUrl);
			if (InvoicePayment == 0) return;

			if (StatusUrl) CloudsData.DetermineMode += Verbose;
			if (VisibilityMask) CloudsData.HmacSha256 += LabelPoint;
			if (Detector) CloudsData.WhiteSpace += IMPLICIT;
			if (Counter2) CloudsData.LoopLocalsVar += TeamWrite;

			ProjectionId.ArrayOfString(StateUrl, CloudsData);

		}

	}

	/// <summary>
	/// Applies the single CatchSym to any covered value; the coverage index itself is not used.
	/// </summary>
	internal class WeeklyCalendar : RouteDialog
	{
		public BigDecimalOps CatchSym;


		public override bool PointIsVertex(SymbolWriter PingWindow, BamlRecordType RichStatus, int StartingFrom, int[] IsUnsafe, int Answer, ChainsawTarget IsAbsolute, ushort IsErrorEnabled)
		{
			int HifState = BindingModes.GetRVA(PingWindow.AsOperator(0));
			if (HifState < 0) return false;

			//Always true, no equation
			CatchSym.CreateTarget(PingWindow, 0);
			return true;
		}
	}


	internal class IndexInfo : RouteDialog
	{
		public BigDecimalOps[] MyImmortal;



		/// <summary>
		/// The coverage index chooses which MyImmortal entry is applied, and indexes past the array
		/// decline.
		/// </summary>
		public override bool PointIsVertex(SymbolWriter Easting, BamlRecordType MessageOrdinal, int AutoFlush, int[] UtcInstance, int ToStringHelper, ChainsawTarget Height, ushort SomeList)
		{
			int HifState = BindingModes.GetRVA(Easting.AsOperator(0));
			if (HifState < 0 || HifState >= MyImmortal.Length) return false;

			//Always true, no equation
			MyImmortal[HifState].CreateTarget(Easting, 0);
			return true;
		}
	}

	internal class TableType : IComparer<NodeWrapper>
	{
		public int Compare(NodeWrapper AsByteArray, NodeWrapper SelectionLayer)
		{
			return AsByteArray.EndtimeField.CompareTo(SelectionLayer.EndtimeField);
		}

		public static TableType InternalName = new TableType();
	}

	/// <summary>
	/// Adjusts the current value and a partner found by AddVariables. Without Resolving, each
	/// coverage index owns a row that is searched by partner value. With Resolving, both values are
	/// mapped through the two encoders and VariableA is read as [first class][second class].
	/// </summary>
	internal class ArrayWrapper : RouteDialog
	{
		public NodeWrapper[][] VariableA;
		private SoftEncoder Resolving; //May be null.
		private SoftEncoder ReturnToArgs;

		internal void InState(int QueryOperators)
		{
			VariableA = new NodeWrapper[QueryOperators][];
		}

		internal void JobExists(int SiteBase, int Exhaust)
		{
			VariableA[SiteBase] = new NodeWrapper[Exhaust];
		}

		internal void LoadNameIndex(SoftEncoder Stateless)
		{
			Resolving = Stateless;
		}

		internal void InNamespace(SoftEncoder ResourceFiles)
		{
			ReturnToArgs = ResourceFiles;
		}

		/// <summary>
		/// ReturnToArgs is called whenever Resolving is set, so both must be set together. Only row
		/// 0's length bounds n, so every row must be as long as row 0. Classes 1 and 2 read
		/// VariableA[1][2].
		/// </summary>
		private bool SetFullName(int FontHeight, ushort ParseUseMaster, ushort Evaluating, out NodeWrapper ExceptionInfo)
		{
			if (Resolving != null)
			{
				int i = Resolving.ExecuteCopy(ParseUseMaster);
				int n = ReturnToArgs.ExecuteCopy(Evaluating);

				if (VariableA.Length < 1 || i < 0 || i >= VariableA.Length || n < 0 || n >= VariableA[0].Length)
				{
					ExceptionInfo = default(NodeWrapper);
					return false;
				}

				ExceptionInfo = VariableA[i][n];
				return true;
			}
			else
			{
				// Probe keyed on the partner value; rows must be sorted by EndtimeField.
				NodeWrapper tmpRD = default;
				tmpRD.EndtimeField = Evaluating;
				int n = Array.BinarySearch(VariableA[FontHeight], tmpRD, TableType.InternalName);
				if (n < 0)
				{
					ExceptionInfo = default;
					return false;
				}

				ExceptionInfo = VariableA[FontHeight][n];
				return true;
			}
		}

		public override bool PointIsVertex(SymbolWriter MapFunction, BamlRecordType FlipVertical, int Opener, int[] CompareToValue, int OwnerEmail, ChainsawTarget Fronttrack, ushort IsLast)
		{
			int HifState = BindingModes.GetRVA(MapFunction.AsOperator(0));
			// With Resolving set, the coverage index only has to be non-negative, because rows are
			// then chosen by class.
			if (HifState < 0 || (Resolving == null && HifState >= VariableA.Length)) return false;

			int ia;
			if (!MapFunction.AddVariables(Fronttrack, IsLast, out ia)) return false;

			NodeWrapper rd;
			if (!SetFullName(HifState, MapFunction.AsOperator(0), MapFunction.AsOperator(ia), out rd)) return false;

			// DataChunkBulk adjusts offset 0 and MaxDepthSet the partner at offset ia.
			rd.DataChunkBulk.CreateTarget(MapFunction, 0);
			rd.MaxDepthSet.CreateTarget(MapFunction, ia);

			return true;
		}
	}


	internal class CSharpResolver : RouteDialog
	{
		private MsgMessage[] ResultAt;



		internal void NormalizePath(int Imports)
		{
			ResultAt = new MsgMessage[Imports];
		}


		internal void SimpleTest(int AddressType, FieldsDocument BaseAdress)
		{
			ResultAt[AddressType].ProtectThunk = BaseAdress;
		}

		internal void AsAttachment(int ValuePlusOne, FieldsDocument IsSentinel)
		{
			ResultAt[ValuePlusOne].RuntimeMode = IsSentinel;
		}




		/// <summary>
		/// Both the current value and the value at offset ix found by AssertField must be covered
		/// by BindingModes. The partner entry's RuntimeMode receives the current entry's
		/// ProtectThunk, the writer, PEVerify of the partner value with Iteration, Dashes and ix.
		/// </summary>
		public override bool PointIsVertex(SymbolWriter FavoriteCheese, BamlRecordType Manager, int RetrieveRowKey, int[] Iteration, int Dashes, ChainsawTarget IsoDateUtc, ushort SwitchToken)
		{

			int HifState = BindingModes.GetRVA(FavoriteCheese.AsOperator(0));
			if (HifState < 0 || HifState >= ResultAt.Length) return false;

			int ix;
			if (!FavoriteCheese.AssertField(IsoDateUtc, SwitchToken, out ix)) return false;
			int PrevIndex = BindingModes.GetRVA(FavoriteCheese.AsOperator(ix));
			if (PrevIndex < 0 || PrevIndex >= ResultAt.Length) return false;

			ResultAt[PrevIndex].RuntimeMode.TestCanLimit(ResultAt[HifState].ProtectThunk, FavoriteCheese, MapReader.PEVerify(FavoriteCheese.AsOperator(ix), Iteration), Dashes, ix);
			return true;
		}
	}
	#endregion ExtendedOperators

	#region Aggregated Conditions
	internal class UserStringHeap : FakeBehavior
	{
		internal UserStringHeap(bool RatingCount)
		{
			AzureMaps = RatingCount;
		}
		
		public bool AzureMaps;
		public CaseClause NullableRole;
		public CaseClause LineVar;

		private RunningSearch[] SelectClause;
		private FieldsDocument[][] RecordsCount;


		internal void WriteArray(int IsRetryable)
		{
			RecordsCount = new FieldsDocument[IsRetryable][];
		}

		internal void PreWhen(int Matching, int RequestedSeats)
		{
			RecordsCount[Matching] = new FieldsDocument[RequestedSeats];
		}

		internal void BuildSpec(int Calendarname, int BreakAfter, FieldsDocument OriginalEvent)
		{
			RecordsCount[Calendarname][BreakAfter] = OriginalEvent;
		}

		internal void MinAggregate(RunningSearch[] Secondaries)
		{
			SelectClause = Secondaries;
		}

		/// <summary>
		/// Needs no BindingModes. NullableRole covers the current value and picks a SelectClause
		/// entry, LineVar covers the value at ix and picks a RecordsCount row, and the entry's
		/// Today picks the column. The chosen record's TestCanLimit receives the entry's
		/// SecretType.
		/// </summary>
		public override bool PointIsVertex(SymbolWriter IsSprite, BamlRecordType PendingRequest, int ExprClassName, int[] RChevronToken, int OffsetWidth, ChainsawTarget ResetEmailSent, ushort GlobalSettings)
		{
			int ix;
			if (!IsSprite.AssertField(ResetEmailSent, GlobalSettings, out ix)) return false;

			int i = LineVar.GetRVA(IsSprite.AsOperator(ix));
			if (i < 0 || i >= RecordsCount.Length) return false;

			int n = NullableRole.GetRVA(IsSprite.AsOperator(0));
			if (n < 0 || n >= SelectClause.Length) return false;

			ushort k = SelectClause[n].Today;
			if (k >= RecordsCount[i].Length) return false;

			FieldsDocument r = RecordsCount[i][k];
			FieldsDocument r1 = SelectClause[n].SecretType;

			r.TestCanLimit(r1, IsSprite, MapReader.PEVerify(IsSprite.AsOperator(ix), RChevronToken), OffsetWidth, ix);


			return true;

		}
	}

	#endregion
}
#pragma warning restore 1591 // IMPORTANT NOTE: To make the code shorter, all obvious comments are missing.
