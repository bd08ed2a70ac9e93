/*
 * Holds internal helpers shared by the core: per-field property records that map an argument
 * position to a return kind, a list-plus-dictionary collection, a four-byte value wrapper, a
 * decompressing stream that keeps its own place in a shared source stream, a bounded three-array
 * stack, and a class that resolves the type codes and levels of one ordered set of positions in a
 * HolderClass. That resolver copies the types at the given positions and is then driven through
 * TestSet, GetClassLayout, GetBoolValue and GetColors in that order. The first three check with
 * Repeat that only the codes they expect remain, and GetColors writes the results back into the
 * holder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace FlexCel.Core
{
	/// <summary>
	/// Record filled by its constructors and read-only afterwards, except AssemblyNameID and
	/// SyncObject, which are public writable fields; ScheduledAt, AssemblyNameID and SyncObject
	/// stay false unless the longer constructors set them.
	/// </summary>
	internal class FieldProps
	{
		private readonly int WriteAs;
		private readonly string DurableField;
		private readonly int CommandStore;
		private readonly int RemoteEndPoint;
		private readonly bool ForceCmd;
		private readonly TFmReturnType RelockedData;
		private readonly string StateNumber;
		private readonly bool Scientific;
		public bool AssemblyNameID;
		public bool SyncObject;

		public int BatchSize { get { return WriteAs; } }
		public string SourceLevel { get { return DurableField; } }
		public int RotateCW { get { return CommandStore; } }

		public int IsGuid
		{
			get
			{
				// Caps the value at 30 only while FlxConsts.Hidden is v97_2003; a stored 255 reads
				// as 30 there and as 255 otherwise.
				if (FlxConsts.Hidden == TExcelVersion.v97_2003 && RemoteEndPoint > 30) return 30;
				return RemoteEndPoint;
			}
		}

		public bool ShowEventIndex { get { return ForceCmd; } }
		public bool ScheduledAt { get { return Scientific; } }
		public TFmReturnType TheString1 { get { return RelockedData; } }
		public string IsGetter { get { return StateNumber; } }

		/// <summary>
		/// Maps an argument position to its return kind using StateNumber, one character per
		/// position, where an optional "(" starts a section that repeats for positions past the
		/// end. With "V(RA)", position 0 gives 'V', 1 gives 'R', 2 gives 'A', 3 cycles back to 'R'
		/// and 4 to 'A'.
		/// </summary>
		public TFmReturnType BindThenBy(int SpecialVersion)
		{
			int repeatStart = StateNumber.IndexOf("(", StringComparison.Ordinal);
			int lastIndex = StateNumber.Length - 1;
			// Positions at or past the '(' shift by one to skip it, and the last usable index
			// drops by one, so the final character is never read.
			if (repeatStart >= 0 && SpecialVersion >= repeatStart)
			{
				SpecialVersion++;
				lastIndex--;
			}

			if (SpecialVersion > lastIndex)
			{
				// Without a repeat section, positions beyond the end reuse the last character;
				// with "VR", position 5 reads 'R'.
				if (repeatStart < 0)
				{
					SpecialVersion = StateNumber.Length - 1;
				}
				else
				{
					// repeatLength counts the characters between '(' and the final character, and
					// the modulo wraps the shifted position into that span. With "V(RA)" and
					// position 4: it is shifted to 5, repeatLength is 2, and the result is 2 + (5
					// - 2) % 2 = 3, the 'A'.
					int repeatLength = StateNumber.Length - repeatStart - 2;
					SpecialVersion = repeatStart + 1 + (SpecialVersion - repeatStart - 1) % repeatLength;
				}
			}

			switch (StateNumber[SpecialVersion])
			{
				case 'A': return TFmReturnType.Array;
				case 'R': return TFmReturnType.Ref;
				case 'V': return TFmReturnType.Value;
				// '-' is read as Value, the same as 'V'.
				case '-': return TFmReturnType.Value;
				default:
					// Any other character is reported as an internal error; the following return
					// gives Value if that call comes back.
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return TFmReturnType.Value;
			}
		}

		public FieldProps(int TextMarkers, string LastName, int MaxVersion, int AsBsonMinKey, bool InExpression, TFmReturnType NullTwo, string AllSchedulers)
		{
			WriteAs = TextMarkers;
			DurableField = LastName;
			CommandStore = MaxVersion;
			RemoteEndPoint = AsBsonMinKey;
			// ForceCmd keeps the inverse of InExpression, so ShowEventIndex is true when the field
			// is not in an expression.
			ForceCmd = !InExpression;
			RelockedData = NullTwo;
			StateNumber = AllSchedulers;
		}

		public FieldProps(int Reference, string TextBrush, int CallMethod, int InputDateTime, bool EventFilter, TFmReturnType ActiveRoute, string Started, bool FirstName)
			: this(Reference, TextBrush, CallMethod, InputDateTime, EventFilter, ActiveRoute, Started)
		{
			Scientific = FirstName;
		}

		/// <summary>
		/// Chains to the seven-argument constructor, not the eight-argument one, so ScheduledAt
		/// stays false for records built here.
		/// </summary>
		public FieldProps(int TestDataFile, string Center, int GuidNull, int Successor, bool Exponent, TFmReturnType CONFUSED, string TypeParameters, bool SourcePath, bool FavoriteSites)
			: this(TestDataFile, Center, GuidNull, Successor, Exponent, CONFUSED, TypeParameters)
		{
			AssemblyNameID = SourcePath;
			SyncObject = FavoriteSites;
		}

		public string Explain
		{
			get
			{
				// Null unless AssemblyNameID is set; otherwise SourceLevel gets the "_xlfn."
				// prefix, so a name "ABC" gives "_xlfn.ABC".
				if (!AssemblyNameID) return null;
				return "_xlfn." + SourceLevel;
			}
		}
	}

	/// <summary>
	/// Keeps entries both in insertion order and by NamespaceName. The constructor flag picks
	/// case-insensitive ordinal keys when true and case-sensitive ordinal keys otherwise.
	/// </summary>
	internal class AcmeResponse
	{
		private readonly List<UIUtilities> TokenScope;
		private readonly Dictionary<string, UIUtilities> BacAdjustment;

		public AcmeResponse(bool IsSilhouette)
		{
			TokenScope = new List<UIUtilities>();
			IEqualityComparer<string> comparer = IsSilhouette ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
			BacAdjustment = new Dictionary<string, UIUtilities>(comparer);
		}

		/// <summary>
		/// A second entry with an equal name is kept twice in the list, but the dictionary keeps
		/// only the latest, so SimpleVersion can exceed the number of distinct names.
		/// </summary>
		public void GetCookieToken(UIUtilities ReadLocalTime)
		{
			TokenScope.Add(ReadLocalTime);
			BacAdjustment[ReadLocalTime.NamespaceName] = ReadLocalTime;
		}

		/// <summary>
		/// Empties both collections together so that list and dictionary stay in step.
		/// </summary>
		public void AddSubscriber()
		{
			TokenScope.Clear();
			BacAdjustment.Clear();
		}

		public bool TranslateWhere(string NickNames)
		{
			return BacAdjustment.ContainsKey(NickNames);
		}

		public int SimpleVersion { get { return TokenScope.Count; } }

		/// <summary>
		/// Uses the dictionary indexer, so an unknown name throws KeyNotFoundException rather than
		/// returning null.
		/// </summary>
		public UIUtilities IntToBool(string LockObject)
		{
			return BacAdjustment[LockObject];
		}

		public UIUtilities GetPersistNull(int OverloadedData)
		{
			// Indexes by insertion order; an index outside 0 to SimpleVersion - 1 throws
			// ArgumentOutOfRangeException.
			return TokenScope[OverloadedData];
		}

		public UIUtilities GetLocals()
		{
			// Returns the most recently added entry; on an empty collection it hands
			// ErrInvalidIndex to FlxMessages.ThrowException ahead of indexing position -1.
			if (SimpleVersion == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidIndex);
			return GetPersistNull(SimpleVersion - 1);
		}
	}

	/// <summary>
	/// Wraps a four-byte array. A default value holds a null array, so FindWord3 is the way to get
	/// one with storage allocated before TimeDefault is used.
	/// </summary>
	internal struct FakeRoute
	{
		public byte[] ZeroPosition;
		public const int NiSource = 4;

		public static FakeRoute FindWord3()
		{
			FakeRoute result = new FakeRoute();
			result.ZeroPosition = new byte[NiSource];
			return result;
		}

		/// <summary>
		/// Reads and writes through AXmlContainer starting at offset 0, so the 32-bit value fills
		/// the whole NiSource-byte array.
		/// </summary>
		public uint TimeDefault
		{
			get { return (uint)AXmlContainer.Example(ZeroPosition, 0); }
			set { AXmlContainer.CreatePush(ZeroPosition, 0, value); }
		}
	}

	/// <summary>
	/// Decompresses deflate data from a source stream that other code may also move. It remembers
	/// where its own reading stopped and seeks back there before every read.
	/// </summary>
	internal class NullType : DeflateStream
	{
		private readonly long AddressDetails;
		private long XriScheme;
		private readonly Stream BinderTypeName;

		public NullType(Stream SourceFooValue, UIUtilities ResponseFlag)
			: base(SourceFooValue, CompressionMode.Decompress, true)
		{
			// Length reports this stored size, taken from OutlineWidth, where a plain
			// DeflateStream would throw NotSupportedException.
			AddressDetails = ResponseFlag.OutlineWidth;
			// Decompression starts from the position the source stream had at construction time.
			XriScheme = SourceFooValue.Position;
			BinderTypeName = SourceFooValue;
		}

		public override long Length { get { return AddressDetails; } }

		public override int Read(byte[] MyselfConst, int RefundAmount, int CommandRunner)
		{
			// Restores the saved position first because the shared source may have been moved
			// since the last read; after reading, it saves where the inflater left the source.
			if (BinderTypeName.Position != XriScheme) BinderTypeName.Position = XriScheme;
			int bytesRead = base.Read(MyselfConst, RefundAmount, CommandRunner);
			XriScheme = BinderTypeName.Position;
			return bytesRead;
		}
	}

	/// <summary>
	/// Resolves type codes and levels for one ordered set of holder positions. Errors lists the
	/// positions, EpochManager holds working copies of their types, Cached is the level at the
	/// first position, and Initialize and MaxBlobSize stand for the types just before and after the
	/// sequence.
	/// </summary>
	internal class AcceptJson
	{
		[Borrower]
		private HolderClass CommitSequence;
		private readonly int[] Errors;
		private readonly sbyte[] EpochManager;
		private sbyte[] ReaderId;
		private readonly int Threshold;
		private readonly sbyte Cached;
		private readonly sbyte Initialize;
		private readonly sbyte MaxBlobSize;

		private void AsInt64(HolderClass SourceType)
		{
			CommitSequence = SourceType;
		}

		public HolderClass LogOnProvider { get { return CommitSequence; } }

		public AcceptJson(HolderClass InvalidXri, int[] EndLine)
		{
			AsInt64(InvalidXri);
			Errors = EndLine;
			// Errors must hold at least one index, because the later reads of Errors[0] and
			// Errors[Threshold - 1] fail on an empty array.
			Threshold = Errors.Length;
			EpochManager = new sbyte[Threshold];
			for (int i = 0; i < Threshold; i++)
			{
				EpochManager[i] = LogOnProvider.ReadDouble[Errors[i]];
			}

			Cached = LogOnProvider.HasErrors[Errors[0]];

			// Walks back from the first position past every entry MakeConstant accepts; if none
			// remain, FubuFacility stands in for the preceding level. The higher of that level and
			// Cached goes through TestPullQuery to give Initialize.
			int prevChar = Errors[0] - 1;
			while (prevChar >= 0 && HolderClass.MakeConstant(LogOnProvider.LoopCondition[prevChar])) prevChar--;
			sbyte prevLevel = prevChar >= 0 ? LogOnProvider.HasErrors[prevChar] : LogOnProvider.FubuFacility;
			Initialize = HolderClass.TestPullQuery(Math.Max(prevLevel, Cached));

			sbyte lastType = EpochManager[Threshold - 1];
			sbyte succLevel;
			// When the last type is 19, 20 or 21, the level after the sequence is FubuFacility
			// rather than the next position's level.
			if (lastType == 19 || lastType == 20 || lastType == 21)
			{
				succLevel = LogOnProvider.FubuFacility;
			}
			else
			{
				// Otherwise the scan skips forward past entries MakeConstant accepts and stops at
				// SearchTextBox; if it reaches that bound, FubuFacility is used.
				int limit = Errors[Threshold - 1] + 1;
				while (limit < LogOnProvider.SearchTextBox && HolderClass.MakeConstant(LogOnProvider.LoopCondition[limit])) limit++;
				succLevel = limit < LogOnProvider.SearchTextBox ? LogOnProvider.HasErrors[limit] : LogOnProvider.FubuFacility;
			}
			MaxBlobSize = HolderClass.TestPullQuery(Math.Max(succLevel, Cached));
		}

		public void TryGetEntry()
		{
			// Replaces any earlier Escaped with a new FooModel fed the positions, the holder's
			// LoopCondition, AclMetaWrite and ClassToken arrays, the current types and the two
			// levels.
			LogOnProvider.Escaped = new FooModel();
			LogOnProvider.Escaped.AddDelegate(Errors, LogOnProvider.LoopCondition, EpochManager, LogOnProvider.AclMetaWrite, LogOnProvider.ClassToken, Initialize, Cached);
		}

		public void TestSet()
		{
			// Only these codes may be present before this pass; any other code makes Repeat throw.
			Repeat(new sbyte[] { 0, 3, 4, 8, 9, 10, 11, 12, 15, 16, 17, 18, 13, 19, 20, 21, 22 });

			// Each 13 takes the type before it, with Initialize before the first position. With
			// Initialize 0, [3, 13, 13] becomes [3, 3, 3] and [13] becomes [0].
			sbyte precedingType = Initialize;
			for (int i = 0; i < Threshold; i++)
			{
				sbyte t = EpochManager[i];
				if (t == 13) EpochManager[i] = precedingType;
				else precedingType = t;
			}

			// An 8 whose nearest earlier 0, 3 or 4 is a 4 becomes 11, so [4, 10, 8] gives [4, 10,
			// 11]. This must run before the next loop turns every 4 into 3.
			for (int i = 0; i < Threshold; i++)
			{
				if (EpochManager[i] == 8)
				{
					for (int j = i - 1; j >= 0; j--)
					{
						sbyte t = EpochManager[j];
						if (t == 0 || t == 3 || t == 4)
						{
							if (t == 4) EpochManager[i] = 11;
							break;
						}
					}
				}
			}

			for (int i = 0; i < Threshold; i++)
			{
				if (EpochManager[i] == 4) EpochManager[i] = 3;
			}

			// A single 9 or 12 between two 8s becomes 8, and a single 12 between two 11s becomes
			// 11. Only interior positions qualify because both neighbours are needed. Updates go
			// left to right, so [8, 9, 8, 12, 8] ends as all 8s.
			for (int i = 1; i < Threshold - 1; i++)
			{
				if (EpochManager[i] == 9 || EpochManager[i] == 12)
				{
					sbyte prevSepType = EpochManager[i - 1];
					sbyte succSepType = EpochManager[i + 1];
					if (prevSepType == 8 && succSepType == 8)
					{
						EpochManager[i] = 8;
					}
					else if (EpochManager[i] == 12 && prevSepType == 11 && succSepType == 11)
					{
						EpochManager[i] = 11;
					}
				}
			}

			// A run of 10s becomes 8 when the type just before it is 8, or failing that when the
			// type just after it is 8; Initialize and MaxBlobSize serve at the edges. [8, 10, 10,
			// 3] gives [8, 8, 8, 3]. Setting i to runLimit lands past the run, so no run is
			// visited twice.
			for (int i = 0; i < Threshold; i++)
			{
				if (EpochManager[i] == 10)
				{
					int runStart = i;
					int runLimit = PutStatus(runStart, Threshold, new sbyte[] { 10 });
					sbyte t = runStart == 0 ? Initialize : EpochManager[runStart - 1];
					if (t != 8) t = runLimit == Threshold ? MaxBlobSize : EpochManager[runLimit];
					if (t == 8) Homogenize(runStart, runLimit, 8);
					i = runLimit;
				}
			}

			// Any 9, 10 or 12 still left after the earlier loops becomes 18.
			for (int i = 0; i < Threshold; i++)
			{
				sbyte t = EpochManager[i];
				if (t == 9 || t == 10 || t == 12) EpochManager[i] = 18;
			}

			// An 8 becomes 0 when the nearest earlier 0 or 3 is 0, or when there is none and
			// Initialize is 0.
			for (int i = 0; i < Threshold; i++)
			{
				if (EpochManager[i] == 8)
				{
					sbyte prevStrongType = Initialize;
					for (int j = i - 1; j >= 0; j--)
					{
						sbyte t = EpochManager[j];
						if (t == 0 || t == 3)
						{
							prevStrongType = t;
							break;
						}
					}
					if (prevStrongType == 0) EpochManager[i] = 0;
				}
			}
		}

		public void GetClassLayout()
		{
			// Runs after TestSet, so codes 4, 9, 10, 12 and 13 must already be gone.
			Repeat(new sbyte[] { 0, 3, 8, 11, 15, 16, 17, 18, 20, 19, 21, 22 });

			// Each maximal run of codes 15 to 22 takes the type found on both sides when the two
			// match, reading 8 and 11 neighbours as 3; otherwise it takes TestPullQuery of Cached.
			// [0, 17, 18, 0] gives all 0s, and [3, 17, 8] gives all 3s. At the edges, Initialize
			// and MaxBlobSize are used without that mapping.
			for (int i = 0; i < Threshold; i++)
			{
				sbyte t = EpochManager[i];
				if (t == 17 || t == 18 || t == 15 || t == 16 || t == 20 || t == 19 || t == 21 || t == 22)
				{
					int runStart = i;
					int runLimit = PutStatus(runStart, Threshold, new sbyte[] { 15, 16, 17, 18, 20, 19, 21, 22 });

					sbyte leadingType;
					if (runStart == 0)
					{
						leadingType = Initialize;
					}
					else
					{
						leadingType = EpochManager[runStart - 1];
						if (leadingType == 11 || leadingType == 8) leadingType = 3;
					}

					sbyte trailingType;
					if (runLimit == Threshold)
					{
						trailingType = MaxBlobSize;
					}
					else
					{
						trailingType = EpochManager[runLimit];
						if (trailingType == 11 || trailingType == 8) trailingType = 3;
					}

					sbyte resolvedType;
					if (leadingType == trailingType) resolvedType = leadingType;
					else resolvedType = HolderClass.TestPullQuery(Cached);

					Homogenize(runStart, runLimit, resolvedType);
					i = runLimit;
				}
			}
		}

		public void GetBoolValue()
		{
			// Runs after GetClassLayout, when only 0, 3, 8 and 11 remain. The holder's QueryOnEmit
			// sets the starting levels for the new array from Cached.
			Repeat(new sbyte[] { 0, 3, 8, 11 });
			ReaderId = new sbyte[Threshold];
			LogOnProvider.QueryOnEmit(ReaderId, 0, Threshold, Cached);

			// With an even Cached, type 3 adds 1, types 8 and 11 add 2, and 0 is unchanged. With
			// an odd Cached, every type except 3 adds 1. If every starting level is 2, types [0,
			// 3, 8] end at [2, 3, 4].
			if ((Cached & 1) == 0)
			{
				for (int i = 0; i < Threshold; i++)
				{
					sbyte t = EpochManager[i];
					if (t == 0) continue;
					if (t == 3) ReaderId[i]++;
					else ReaderId[i] += 2;
				}
				return;
			}

			for (int i = 0; i < Threshold; i++)
			{
				if (EpochManager[i] != 3) ReaderId[i]++;
			}
		}

		public void GetColors()
		{
			// Copies the resolved types and levels back to the holder at the original positions.
			// ReaderId is only allocated in GetBoolValue, so calling this earlier fails.
			for (int i = 0; i < Threshold; i++)
			{
				int index = Errors[i];
				LogOnProvider.ReadDouble[index] = EpochManager[i];
				LogOnProvider.HasErrors[index] = ReaderId[i];
			}
		}

		/// <summary>
		/// Returns the first index from ServerVersion up to NotSerialized whose type is not in the
		/// set, or NotSerialized if all of them are; types [10, 10, 3] scanned from 0 with set {10}
		/// give 2.
		/// </summary>
		private int PutStatus(int ServerVersion, int NotSerialized, sbyte[] BackgroundFill)
		{
			while (ServerVersion < NotSerialized)
			{
				sbyte t = EpochManager[ServerVersion];
				bool found = false;
				for (int i = 0; i < BackgroundFill.Length; i++)
				{
					if (t == BackgroundFill[i])
					{
						found = true;
						break;
					}
				}
				if (!found) return ServerVersion;
				ServerVersion++;
			}
			return NotSerialized;
		}

		/// <summary>
		/// Sets every type in the half-open range [FilterChain, SecretLength) to one code.
		/// </summary>
		private void Homogenize(int FilterChain, int SecretLength, sbyte AccessCode)
		{
			for (int i = FilterChain; i < SecretLength; i++)
			{
				EpochManager[i] = AccessCode;
			}
		}

		private void Repeat(sbyte[] Substitution)
		{
			for (int i = 0; i < Threshold; i++)
			{
				sbyte t = EpochManager[i];
				bool valid = false;
				for (int j = 0; j < Substitution.Length; j++)
				{
					if (t == Substitution[j])
					{
						valid = true;
						break;
					}
				}
				if (!valid)
				{
					// The message names the code through HolderClass.PointerType and gives the
					// holder position from Errors, not the index into EpochManager.
					throw new Exception("invalid bidi code " + HolderClass.PointerType[t] + " present in assertOnly at position " + Errors[i].ToString());
				}
			}
		}
	}

	/// <summary>
	/// Stack of up to 126 entries kept as three parallel arrays. Bounds are checked only by the
	/// arrays themselves, so a 127th push, or a peek with no entries, throws
	/// IndexOutOfRangeException.
	/// </summary>
	internal class Inserter
	{
		private HolderClass Stopwatch;
		private int NLength;
		private sbyte[] XamlNamespace;
		private sbyte[] Sequence;
		private bool[] Strong;

		public Inserter(HolderClass DefaultLocator)
		{
			CustomProfile(DefaultLocator);
		}

		private void CustomProfile(HolderClass UserHeaders)
		{
			Stopwatch = UserHeaders;
			XamlNamespace = new sbyte[126];
			Sequence = new sbyte[126];
			Strong = new bool[126];
		}

		public HolderClass PackageId { get { return Stopwatch; } }

		public void IntConst()
		{
			// Resets the count only; old slots are overwritten by later pushes.
			NLength = 0;
		}

		public void LoopNameList(sbyte Exclude, sbyte EventFilter, bool NeedTime)
		{
			XamlNamespace[NLength] = Exclude;
			Sequence[NLength] = EventFilter;
			Strong[NLength] = NeedTime;
			NLength++;
		}

		public void ToFullPath()
		{
			// Pops by lowering the count; the slot's contents remain until a later push overwrites
			// them.
			NLength--;
		}

		public int TestMapIdField()
		{
			return NLength;
		}

		/// <summary>
		/// Each peek accessor reads the top slot of one of the three arrays.
		/// </summary>
		public sbyte RemoveBuffer1()
		{
			return XamlNamespace[NLength - 1];
		}

		public sbyte IsRLine()
		{
			return Sequence[NLength - 1];
		}

		public bool TestMaxValue()
		{
			return Strong[NLength - 1];
		}
	}

	/// <summary>
	/// Members are numbered explicitly from zero, so an uninitialised field equals IsRunningDebug.
	/// </summary>
	internal enum AttachedEvent
	{
		IsRunningDebug = 0,
		GlobalMsgId = 1,
		MainClass = 2,
	}

	internal enum AuthInfo
	{
		StdErrWriter = 0,
		BsonValueList = 1,
		DecimalCtor = 2,
		EmptyStream = 3,
		TimerThread = 4,
		Casesensitive = 5,
		NewlineStrings = 6,
	}

	internal enum ComplexEntity
	{
		ParameterName = 0,
		EpochTime = 1,
		Figures = 2,
	}

	internal struct JConstructor
	{
		public const TFlxFormulaErrorValue DefTag = (TFlxFormulaErrorValue)255;
	}

	/// <summary>
	/// Contract for a drawing target: callers pass pens, brushes, fonts, points, rectangles, images
	/// and streams. Parameters passed by ref, such as the double in AddRepository and VisitRepeat,
	/// can be changed by the implementation.
	/// </summary>
	internal interface OrderStatus
	{
		TUIRectangle CountChanged { get; }

		void GetEndRegion();
		void LookupIndexers();
		void MakeTypedRef(double Balance, double LastMessage, double CommandScript);
		void SafeGetTypes(double MaxHistory, double SubProperty1);
		void FromStrings(double IsEverAssigned, double WasSuccessful, double Deletions, double Nonces);

		TPointF AddPInvokeInfo([ThingDto] TPointF NavigatePage);

		TPointF CreateCaret(TPointF ReadCallCount, double[] Venues);

		double[] ToBigInteger();
		void GetHeaderBytes();

		void UpdateUserName();
		void AddRepository(NodeType InputLength, TUIFont AddReferences, TUITextDecoration GenderEncoder, TUIBrush AssertUser, ref double WriterSettings, double DetailKey, bool EndTag, double FieldDirection, EnumHelper RequestGender);
		void VisitRepeat(NodeType Sparkplugs, TUIFont ScrolledWindow, TUITextDecoration GrandChildInt, TUIPen LocalEndPoint, TUIBrush Queries, ref double Matchers, double HasInput, bool History, double IsBsonDocument, EnumHelper Surface);

		TUISize IsIPv6Loopback(NodeType InfoMessages, TUIFont SourceIds, TPointF IndentLengths, EnumHelper ActiveArgument);

		TUISize TestAddressOf(NodeType IsCharSetAnsi, TUIFont LockOnInsert, EnumHelper MyCookie);
		TUISize IsDigit2(NodeType TextViewState, TUIFont AuthorityUrl, EnumHelper TranslationKey);

		double RunTask(double EndpointFilter, TFlxReadingOrder Selection);

		double TestNormal(TUIFont ByteValue);
		double ReplaceWith(TUIFont EventParsing);

		void EnterRunning(TUIPen IsEditable, TPointF[] FrameworkName);

		void ResetFloatMode(TUIPen HadErrors, TPointF[] SelectedNodes);
		void IsClsCompliant(TUIPen MarkerColor, double ControlPoints, double AskForEndTime, double StartDateTime, double FontWeight);

		void ResetOptions(TUIPen InPath, [ThingDto] double Indexed, [ThingDto] double ConceptId, [ThingDto] double Gender, [ThingDto] double BaseAddress);
		void TraceTransfer(TUIBrush ErrorReporting, [ThingDto] TUIRectangle Implementation);
		void AsWrite(TUIBrush InitString, [ThingDto] TUIRectangle NoMatch, TClippingStyle PreviousLevel);
		void MediaDirective(TUIBrush CodeValue1, [ThingDto] double PrefSize, [ThingDto] double WriteEncoding, [ThingDto] double InstanceName, [ThingDto] double HttpSource);
		void GetReason(TUIPen UsedNamespaces, [ThingDto] double PopReceipt, [ThingDto] double FolderSize, [ThingDto] double AsBsonSymbol, [ThingDto] double DailyToken);

		void AssertPoint(TUIPen QueryUri, TUIBrush Summary, [ThingDto] double CustomerId, [ThingDto] double ChildrenTokens, [ThingDto] double ParameterCount, [ThingDto] double PreRequest);

		void Test1Chunk(TUIImage LuisServices, [ThingDto] TUIRectangle AsBsonArray, [ThingDto] TUIRectangle EventSourcing, long SpacePaths, int ShowLines, int TestStream, int AllRules, TUIColor HasRootClass, System.IO.Stream FormValues, System.IO.Stream ColorInLow);

		void SerializeArray(TUIPen OldNode, TUIBrush IsParams, TPointF[][] Denominator, bool[] IsByReference, TClippingStyle PostalCode);

		void Variable(TUIPen ClientCorrId, TUIBrush FirstExtent, TPointF[][] Backend, bool[] SubjectFormat, TClippingStyle SenderName);
		void ReadAsync(TUIPen TypeIsArray, TUIBrush PropertyList, TPointF[] RetryText, bool IsCollapsed, TClippingStyle Inventory);
		void GetILCode(TUIPen SubscriptionId, TUIBrush RootNamespace, TPointF[] CaseLabels, bool MenuBar);

		void SetReadRole(TUIPen ThisParameter, TUIBrush IsFire, TPointF[] BotServices, TClippingStyle ReferenceList);
		void GetTest(TUIPen LineId, TUIBrush PeopleList, TPointF[] LoginCommand);
		void JumpLine1([ThingDto] TUIRectangle LogUserName);
		void Create2DArray([ThingDto] TUIRectangle BodyString);

		void HashPublicKey();
		void ExceptionTest2();
		void AsNotFound();
		void UnclosedTest(double AnyElement, double LeftOperand, double SymbolWriter, double RemovePrefix, string IsInt64, string IndentLevel);
		void CheckBytes(double AdditionalInfo, double UserUrl, double FieldCount, double Confirm, int CurrentVal, double ADateTime, double Authorization);
		void ResolveCore(double InputBuilders, double EmailHash, double DefaultLabel, double HardwareId, string Antonym);
		void DrawChannel(TTokenCache NumberUpdated, string Levels);
		void InvocableRule2(int Extract, int Remove);
		void Accessors();
		void LocateCommand();

		void GetArguments(int Symbols, int VisibleFlag);
		int DoIndent { get; }

		TUIBrush Resolved { get; }

		TUIBrush DefaultKey { get; }

		bool IsRejected { get; }
	}

	internal enum ViewModel5
	{
		NullLogger = 0,
		FullSystemPath = 1,
		LeftNullLifted = 2,
		ReadRoles = 3,
		AfterStop = 4,
		KeyboardId = 5
	};
}
