/*
 * Immortal is a value type that packs a 14-bit number (FirstItem) and a 16-bit number
 * (OriginalPath) into one uint and pairs them with a LeafManaged payload. Most methods either
 * return a new Immortal with one part changed, copying the payload through
 * SetUpFixture.EmitEmbedded, or forward reads and writes to the payload, cast to KayakRegistry
 * where needed. Immortal.Weights, with zero bits and no payload, is the empty value that OnFound
 * detects. LeafManaged is the abstract payload base, with default sizes and a bounds helper.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{


	struct Immortal
	{
		private uint WordCharacter;
		private LeafManaged PageBlobValue; 

		public Immortal(int OutputProp, int StatusCode, LeafManaged EndDate)
		{
			unchecked
			{
				// FirstItem is masked to 14 bits in the upper half and StatusCode to 16 bits in
				// the lower half. Example: 3 and 10 give 0x0003000A, while 16384 masks to 0, so
				// larger values wrap without any error.
				WordCharacter = ((uint)OutputProp & 0x3fff) << 16 | ((uint)StatusCode & 0xffff);
			}
			PageBlobValue = EndDate;
		}

		public int FirstItem //0 based
		{
			get
			{
				unchecked
				{
					return (int)((WordCharacter >> 16) & 0x3FFF);
				}
			}
		}

		public int OriginalPath //jsut casting one to the other overcast to UInt16, showing us a negative number 65535 instead of 255 due to sign extension.
		{
			get
			{
				unchecked
				{
					return (int) ((WordCharacter) & 0xFFFF);
				}
			}
		}


		/// <summary>
		/// Keeps the packed bits unchanged and replaces only the payload, with its EmitEmbedded
		/// copy.
		/// </summary>
		internal Immortal DoInvoke(HorzJoinRec AdditionalKeys)
		{
			return new Immortal
					   {
						   WordCharacter = WordCharacter,
						   PageBlobValue = (LeafManaged)(SetUpFixture.EmitEmbedded(PageBlobValue, AdditionalKeys)) //should not have allocated anything so no need to downcast.
					   };
		}

		/// <summary>
		/// RegexType becomes the new FirstItem, OriginalPath is kept, and the payload is copied.
		/// </summary>
		internal Immortal SetRenderers(HorzJoinRec EmptyGuid, int RegexType)
		{
			return new Immortal(
				RegexType,
				OriginalPath, 
				(LeafManaged)SetUpFixture.EmitEmbedded(PageBlobValue, EmptyGuid));
		}
		
		internal Immortal TestAsObjectId(HorzJoinRec RotationZ, int CreatedType, int PingWindow)
		{
			return new Immortal(
				CreatedType,
				PingWindow, 
				(LeafManaged)SetUpFixture.EmitEmbedded(PageBlobValue, RotationZ));
		}
		internal static Immortal NotQuery(int VisibilityMask, int Bodytype)
		{
			return new Immortal(VisibilityMask, Bodytype, PingProcessor.Upgrading);
		}

		internal Immortal PrintMessage(int SitePrecedence)
		{
			return new Immortal(FirstItem, SitePrecedence, PageBlobValue);
		}

		internal Immortal AddTarget(int TabIndex)
		{
			return new Immortal(TabIndex, OriginalPath, PageBlobValue);
		}

		internal Immortal CachedVarName(int COMPLETED)
		{
			return new Immortal(FirstItem+COMPLETED, OriginalPath, PageBlobValue);
		}

		/// <summary>
		/// Writes this value to VersionFile. ShouldValidate goes into the low 16 bits of one 32-bit
		/// word and FirstItem into the high 16 bits. A BestFriend of 1 appends
		/// IsInProgress.EnumMethods(OriginalPath), -1 appends 0, and any other value appends
		/// nothing. Modifiable payloads take the ComputeStart layout instead.
		/// </summary>
		internal void StaticMembers(RenderStatus VersionFile, BsonInfo IsInProgress, int ShouldValidate, int BestFriend)
		{
			FoeList.Properties(ShouldValidate);
			FoeList.ToOwinApp(FirstItem);
			
			if (PageBlobValue.IsModifiable)
			{
				ComputeStart(VersionFile, IsInProgress, ShouldValidate, BestFriend);
				return;
			}

			unchecked
			{
				// The header is the payload's WaitingForLock followed by its IndexOf() size, both
				// truncated to 16 bits; the payload then writes its own body.
				VersionFile.ParseComment((ushort) PageBlobValue.WaitingForLock, (ushort) PageBlobValue.IndexOf());
				VersionFile.GetFolderValue((ushort) ShouldValidate + ((uint)(ushort) FirstItem << 16));

		
				if (BestFriend == 1) VersionFile.CalcChunkNum(IsInProgress.EnumMethods(OriginalPath));
				else if (BestFriend == -1) VersionFile.CalcChunkNum(0);
			}
			PageBlobValue.IsMinima(VersionFile, IsInProgress, ShouldValidate);
		}

		private void ComputeStart(RenderStatus Millisecond, BsonInfo PropertyFunc, int CurrentVal, int AppSecret)
		{
			unchecked
			{
				// On this path, fixed header values and the trailing 292 stand in for the
				// payload's header and body, and the payload writes nothing.
				Millisecond.ParseComment(517, 8);
				Millisecond.GetFolderValue((ushort) CurrentVal + ((uint)(ushort) FirstItem << 16));

				if (AppSecret == 1) Millisecond.CalcChunkNum(PropertyFunc.EnumMethods(OriginalPath));
				else if (AppSecret == -1) Millisecond.CalcChunkNum(0);

				Millisecond.CalcChunkNum(292);
			}
		}

		internal bool GetCtorTypes(int XOffset)
		{
			// Example: XOffset 16383 with FirstItem 255 passes, but XOffset 16384 or FirstItem 256
			// fails, and ParseAsset then writes nothing.
			return XOffset <= 16383 && FirstItem <= 255;
		}

		internal void ParseAsset(BackingField Expando, int ExampleText, InsertPosition RawJson, bool SchedulerName, int IsOver9000)
		{
			if (!GetCtorTypes(ExampleText)) return;

			// Class id 6 is handed to the payload as a StatusForDto, which writes itself using the
			// position and OriginalPath; every other id takes the generic path below.
			if (PageBlobValue.IsValueClass() == 6)
			{
				((StatusForDto)PageBlobValue).MakeShared(Expando, ExampleText, FirstItem, OriginalPath, RawJson);
				return;
			}

			Expando.ShowEmailList(PageBlobValue.IsValueClass());
			Expando.ValidateXml((ushort)ExampleText);
			if (SchedulerName) Expando.ShowEmailList((byte)FirstItem);

			if (IsOver9000 == 1) Expando.ValidateXml(RawJson.Dependency(OriginalPath));
			PageBlobValue.AddCandidates(Expando, ExampleText, RawJson);
		}

		internal bool InvokeDispose(Immortal OpenIdChannel, int UseCheckpoints)
		{
			unchecked
			{
				// True only when the other value comes directly after this one (FirstItem exactly
				// one greater), does not exceed UseCheckpoints, and both payloads are PairingHeap
				// or both are PingProcessor. Example: 4 then 5 with a limit of 10 passes, but 4
				// then 6 fails.
				if (OpenIdChannel.FirstItem != FirstItem + 1) return false;
				if (OpenIdChannel.FirstItem > UseCheckpoints) return false;

				return (ThreadPoolType && OpenIdChannel.ThreadPoolType) ||
					   (DisposingField && OpenIdChannel.DisposingField);
			}
		}

		internal void IsPluginLoaded(RenderStatus IntegralSets, BsonInfo NewStartDate, int InnerValidator, int ReferenceList)
		{
			ValidatorType.OpenConnection(IntegralSets, NewStartDate, InnerValidator, FirstItem, OriginalPath, ReferenceList);
		}

		internal void AsClose(RenderStatus BehaviorType, BsonInfo ZipFileName)
		{
			ValidatorType.CheckNumeric(BehaviorType, OriginalPath, ZipFileName);
		}

		internal void AddTest(RenderStatus ExternToken, BsonInfo OperatorToken)
		{
			ValidatorType.RawChildValues(ExternToken, FirstItem, OriginalPath, OperatorToken);
		}

		/// <summary>
		/// True iif this Immortal is set to NULL.
		/// </summary>
		public bool OnFound
		{
			get
			{
				// Both parts must be empty; a value with zero bits but a payload still counts as
				// set.
				return WordCharacter == 0 && PageBlobValue == null;
			}
		}

		public static Immortal Weights = new Immortal(0, 0, null);

		public bool ShouldCheckMap() {
			// Requires a payload; on an empty value, the member access throws
			// NullReferenceException.
			return PageBlobValue.WaitingForLock == 516;
		}

		internal void GetRwDataRVA(TXlsCellRange CurrentObject, int YieldToken, int PrevSibling, int OnlyInC, HorzJoinRec ResourceFiles)
		{
			PageBlobValue.IsCharacter(CurrentObject, YieldToken, PrevSibling, OnlyInC, ResourceFiles);
		}

		internal void EnumModuleRefs()
		{
			PageBlobValue.Substitute12();
		}

		internal int ShowNodes()
		{
			return PageBlobValue.OnEndRequest();
		}

		internal int DrawTriangles()
		{
			return PageBlobValue.IndexOf();
		}

		internal bool XOffset
		{
			get
			{
				return PageBlobValue.OsVersion;
			}
		}

		public bool Durable
		{
			get
			{
				return PageBlobValue != null;
			}
		}

		public bool MaxColor
		{
			get
			{
				return PageBlobValue == null;
			}
		}

		[return: Alias("TCellValue")]
		internal object AddSort(SoftEncoder TrueStatement, ref IgnoredRoute AllValues)
		{
			return ValidatorType.AppendIndexer(TrueStatement, ref AllValues);
		}

		internal double ToParseable(out TCellType MinHistory, out TFlxFormulaErrorValue ToDoSynonym)
		{
			return ValidatorType.LookupIndexers(out MinHistory, out ToDoSynonym);
		}

		internal void AddKeyToIndex(CtorDelegate PublishedDate, int ConditionType, FakeObject ColumnTemplate, WriteDelegate LBracketToken)
		{
			ValidatorType.NewAlpha(PublishedDate, ConditionType, ColumnTemplate, LBracketToken);
		}

		internal int ClearContent() {
			return ValidatorType.GetListRoot();
		}
		internal int UpdateMessage()
		{
			return ValidatorType.ValidateYear();
		}
		internal int RunTask()
		{
			return ValidatorType.ProcessScript();
		}
		
		/// <summary>
		/// This is a hard cast: members that go through it throw InvalidCastException when the
		/// payload is another LeafManaged kind. OnFirstWrite and IsProcessed below use as and
		/// return null instead.
		/// </summary>
		private KayakRegistry ValidatorType
		{
			get
			{
				return (KayakRegistry)PageBlobValue;
			}
		}

		public CaptureGui OnFirstWrite
		{
			get
			{
				return PageBlobValue as CaptureGui;
			}
		}

		public StatusForDto IsProcessed
		{
			get
			{
				return PageBlobValue as StatusForDto;
			}
		}

		public FooDto Caching
		{
			get
			{
				return (FooDto)PageBlobValue;
			}
		}

		public bool RegisterUrl
		{
			get
			{
				return PageBlobValue is KayakRegistry;
			}
		}

		public bool DisposingField
		{
			get
			{
				return PageBlobValue is PingProcessor;
			}
		}

		public bool ThreadPoolType
		{
			get
			{
				return PageBlobValue is PairingHeap;
			}
		}
	}


	/// <summary>
	/// Abstract payload base. Subclasses supply IsValueClass and may override the default IndexOf
	/// of 4.
	/// </summary>
	abstract class LeafManaged : SetUpFixture
	{
		internal abstract byte IsValueClass();
		internal virtual void Substitute12()
		{
		}

		/// <summary>
		/// Adds CustomerId to NumberTwo in place and checks that the result stays within
		/// 0..PrimaryKeySql, reporting 1-based values on failure. Example: 5 plus -7 gives -2,
		/// which reports -1 against PrimaryKeySql + 1.
		/// </summary>
		internal static void EndUpdate(ref int NumberTwo, int CustomerId, int PrimaryKeySql, XlsErr ParsedValue)
		{
			NumberTwo += CustomerId;
			if (NumberTwo < 0 || NumberTwo > PrimaryKeySql)
			{
				XlsMessages.ThrowException(ParsedValue, NumberTwo + 1, PrimaryKeySql + 1);
			}
		}

		internal virtual bool OsVersion
		{
			get
			{
				return false;
			}
		}

		internal virtual void IsCharacter(TXlsCellRange HasFiles, int RequestedSeats, int IsRoot, int MessageHandler, HorzJoinRec CharacterSet)
		{
		}

		protected override SetUpFixture NeedsDummy(HorzJoinRec SavePalette)
		{
			// Makes a shallow copy with MemberwiseClone, so reference fields stay shared with the
			// original.
			return (LeafManaged)MemberwiseClone();
		}

		internal override int OnEndRequest()
		{
			// The default is IndexOf() plus 4, which is 8 unless IndexOf is overridden.
			return IndexOf() + 4;
		}

		internal override int IndexOf()
		{
			return 4;
		}
	}
}
