/*
 * Several independent internal helpers used by the adapter. SimpleServer keeps an active cell, an
 * active-range index and a list of ranges, and writes them either as one or more id 29 records or,
 * through Flipbit, as a compact single-range form. ProcessEntry32 is a CustomMod of sheet type
 * Other that reads records until its index drops to zero and writes NotOrdered followed by
 * CommandOffset. FakeNode and Summary1 hold record objects that are cloned, written and sized in
 * matching orders. Output1 derives bytes by repeated hashing, with the hash algorithm picked by
 * the name stored in Figure.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

using FlexCel.Pdf;


namespace FlexCel.XlsAdapter
{
    internal class FooValidator
    {
        /// <summary>
        /// Stores CanSeek under a key built from the two ints; the indexer overwrites any value
        /// already stored for an equal key instead of throwing.
        /// </summary>
        internal void TestGenerate(int NormalizedUri, int ThreadPoolSize, PdbWriter CanSeek)
        {
            Field0[new Attendee(NormalizedUri, ThreadPoolSize)] = CanSeek;
        }

        readonly Dictionary<Attendee, PdbWriter> Field0 = new Dictionary<Attendee, PdbWriter>();
    }

    internal class SimpleServer
    {
        private int DateOnly;
        private int LpszClass;
        private int TestFileInput; //which cell has the selection
        private TXlsCellRange[] Breakpoints; //each individual range of the selection.

        /// <summary>
        /// Returns null for null input; otherwise copies the active row and column and clones each
        /// range, so the copy shares no range object with the source.
        /// </summary>
        internal static SimpleServer FindOneById(SimpleServer MapPath)
        {
            if (MapPath == null) return null;
            SimpleServer result = new SimpleServer();
            result.DateOnly = MapPath.DateOnly;
            result.LpszClass = MapPath.LpszClass;
            if (MapPath.Breakpoints == null)
            {
                result.Breakpoints = null;
            }
            else
            {
                result.Breakpoints = new TXlsCellRange[MapPath.Breakpoints.Length];
                for (int i = 0; i < result.Breakpoints.Length; i++)
                {
                    result.Breakpoints[i] = (TXlsCellRange)(MapPath.Breakpoints[i].Clone());
                }
            }
            return result;
        }


        /// <summary>
        /// Bytes each range takes when written by ResolveTypeOf: two EndOfLine3 calls (Top, Bottom)
        /// and two Simplify calls (Left, Right), counted here as 4 + 2.
        /// </summary>
        private const int ByteCountPerRect = 4 + 2;

        /// <summary>
        /// Advances TrueStatement by up to MaxRects ranges and returns the byte size of the chunk
        /// covering them. With 3000 ranges, successive calls from 0 move the index to 1367, 2734
        /// and 3000, and return 8215, 8215 and 13 + 266 * 6 = 1609. Starting past the end is an
        /// internal error.
        /// </summary>
        private ushort Test3436(ref int TrueStatement) //Up to 1367 rects per record.
        {
            if (TrueStatement > Breakpoints.Length)
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            const int MaxRects = 1367;
            int CanAdd = MaxRects;
            
            // Move the index a full chunk ahead first; the check below pulls it back to the array
            // end and shrinks the count when fewer ranges remain.
            TrueStatement += CanAdd;

            int Modified = CanAdd;
            if (TrueStatement > Breakpoints.Length)
            {
                Modified = Breakpoints.Length - (TrueStatement - CanAdd);
                TrueStatement = Breakpoints.Length;                    
            }

            // 13 is the fixed part written once per chunk in ResolveTypeOf; ResolveTypeOf takes 4
            // off this value before passing it to AddSubClassMap.
            return (ushort)(13 + Modified * ByteCountPerRect);
        }


        /// <summary>
        /// Writes the selection as one or more id 29 records of at most 1367 ranges each. Every
        /// record repeats the Symbols byte, the active row and column and the active-range index,
        /// followed by its own range count and ranges. Nothing is written when there are no ranges
        /// or when the CellSelection bit is set in OriginalBounds.
        /// </summary>
        internal void ResolveTypeOf(FileActions Method1, InstanceProxy Locality, byte Symbols)
        {
            if(Breakpoints == null || Breakpoints.Length == 0) return; //no cell range defined, we do not add the range selection.
            if ((Locality.OriginalBounds & TExcludedRecords.CellSelection) != 0) return;

            byte[] Cell = { Symbols };

            int i = 0;
            do
            {
                int OldI = i;
                // Test3436 moves i to the end of this chunk, so OldI..i-1 are the ranges written
                // in this pass.
                ushort Size = Test3436(ref i);

                Method1.AddSubClassMap(29, (ushort)(Size - 4));
                Method1.DeleteFromSEL(Cell, Cell.Length);
                Method1.EndOfLine3(DateOnly);
                Method1.GetJobNames(LpszClass);

                Method1.TestFloat((ushort)TestFileInput);
                int RangeCount = i - OldI;
                Method1.TestFloat((ushort)RangeCount);
                for (int j = 0; j < RangeCount; j++)
                {
                    Method1.EndOfLine3(Breakpoints[OldI + j].Top);
                    Method1.EndOfLine3(OrderDao.VisitField(Breakpoints[OldI + j].Bottom));
                    Method1.Simplify(Breakpoints[OldI + j].Left);
                    Method1.Simplify(OrderDao.LineString(Breakpoints[OldI + j].Right));
                }
            }
            while (i < Breakpoints.Length);
        }

        /// <summary>
        /// Writes a compact selection form: code 29, one range, then the active cell. Nothing is
        /// written when the active row exceeds 16383 or the column exceeds 255.
        /// </summary>
        internal void Flipbit(OtherSource TraceType, RgbaFunction Category)
        {
            if (DateOnly > 16383) return;
            if (LpszClass > 255) return;

            // Fallback range is the active cell alone; it is replaced below only by a first range
            // that fits the same limits and has Top <= Bottom and Left <= Right.
            TXlsCellRange Cell = new TXlsCellRange(DateOnly, LpszClass, DateOnly, LpszClass);

            if (Breakpoints != null && Breakpoints.Length > 0)
            {
                TXlsCellRange Range = Breakpoints[0];

                if (Range.Left >= 0 && Range.Right <= 255
                    && Range.Left <= Range.Right
                    && Range.Top >= 0 && Range.Bottom <= 16383
                    && Range.Top <= Range.Bottom)
                    Cell = Range;
            }


            // Rows go out as UInt16 and columns as one byte, which the limit checks above keep
            // within range; the active-range index is not part of this form.
            TraceType.ParseCode(29);//Selection
            TraceType.ConvertToBson((UInt16)Cell.Top);
            TraceType.ParseCode((byte)Cell.Left);
            TraceType.ConvertToBson((UInt16)Cell.Bottom);
            TraceType.ParseCode((byte)Cell.Right);

            TraceType.ConvertToBson((UInt16)DateOnly);
            TraceType.ParseCode((byte)LpszClass);
        }

        /// <summary>
        /// Total bytes ResolveTypeOf writes, got by stepping Test3436 over the ranges in the same
        /// chunks; 0 when there are no ranges, matching the early return there.
        /// </summary>
        internal long FormatInteger()
        {
            long Result = 0;

            if (Breakpoints == null || Breakpoints.Length == 0) return Result;//no cell range defined, we do not count the range selection.
            int i = 0;
            do
            {
                Result += Test3436(ref i);
            } while (i < Breakpoints.Length);


            return Result;
        }

        /// <summary>
        /// Takes the active cell and active-range index from EffectiveName and appends its ranges
        /// after any already held, so repeated calls accumulate ranges rather than replacing them.
        /// </summary>
        internal void HtmlDecode(XrdsNode EffectiveName)
        {
            DateOnly = EffectiveName.FallbackValue;
            LpszClass = EffectiveName.ValidatorType;
            TXlsCellRange[] NewBreakPoints = EffectiveName.ImportPaths;
            if (Breakpoints == null)
            {
                Breakpoints = NewBreakPoints;
            }
            else
            {
                TXlsCellRange[] oldBreakPoints = Breakpoints;
                Breakpoints = new TXlsCellRange[oldBreakPoints.Length + NewBreakPoints.Length];
                Array.Copy(oldBreakPoints, 0, Breakpoints, 0, oldBreakPoints.Length);
                Array.Copy(NewBreakPoints, 0, Breakpoints, oldBreakPoints.Length, NewBreakPoints.Length);
            }
            TestFileInput = EffectiveName.ServiceBus;
        }

        internal TXlsCellRange[] SwitchMode7()
        {
            return Breakpoints;
        }

        /// <summary>
        /// Adds one to the stored row and column, e.g. stored (0, 0) becomes address (1, 1).
        /// </summary>
        internal TCellAddress CompareAndSet()
        {
            return new TCellAddress(DateOnly + 1, LpszClass + 1);
        }

        /// <summary>
        /// Active-range index, or 0 when there are no ranges or the stored index lies outside the
        /// array, so callers always get a usable index whenever ranges exist.
        /// </summary>
        internal int CreateBundle()
        {
            if (Breakpoints == null || TestFileInput >= Breakpoints.Length || TestFileInput < 0)
            {
                return 0;
            }

            return TestFileInput;
        }

        /// <summary>
        /// Replaces the whole selection with NewBreakPoints, stored by reference without copying. A
        /// negative row or column means the active cell takes the first range's Top or Left; a null
        /// or empty array leaves everything unchanged.
        /// </summary>
        internal void AddEventsRange(TXlsCellRange[] NewBreakPoints, int SetAttribute, int OfficeLocation, int MaxRedirects) 
        {
			if (NewBreakPoints == null || NewBreakPoints.Length == 0) return;
		
            if(SetAttribute < 0)
            {
				DateOnly = NewBreakPoints[0].Top;
			}
			else
			{
				DateOnly = SetAttribute;
			}

			if(OfficeLocation < 0)
			{
				LpszClass = NewBreakPoints[0].Left;
			}
			else
			{
				LpszClass = OfficeLocation;
			}

			

            TestFileInput = MaxRedirects;
            Breakpoints = NewBreakPoints;
        }


    }

    internal class ProcessEntry32 : CustomMod
    {
        /// <summary>
        /// Forwards all arguments to the base constructor, always passing false as its last
        /// argument.
        /// </summary>
        public ProcessEntry32(DockedPane JoinKeyword, bool RogueProperty, bool PackageVersion, Guid VisualElement)
            : base(JoinKeyword, RogueProperty, PackageVersion, VisualElement, false)
        {
        }

        /// <summary>
        /// Creates a new ProcessEntry32 from the given arguments; the base class decides when it is
        /// called.
        /// </summary>
        protected override CustomMod GetAdapter(DockedPane ReplaceMode, bool CorObjectValue, bool CheckpointData, Guid FailureReason)
        {
            return new ProcessEntry32(ReplaceMode, CorObjectValue, CheckpointData, FailureReason);
        }

        internal override TSheetType ConstructorMap { get { return TSheetType.Other; } }

        /// <summary>
        /// Reads into CommandOffset through OnTextEntered, starting the index at 1 and repeating
        /// until the call sets it to zero or below. It then runs DetectFileType and keeps
        /// WholeSalePrice for later writing.
        /// </summary>
        internal override void WriteStreamAcl(CalendarSkill NotAString, CircularList WholeSalePrice)
        {
            int CurDimIx = 1;

            do
            {
                NotAString.OnTextEntered(CommandOffset, ref CurDimIx);
            } 
            while (CurDimIx > 0);

            DetectFileType();

            NotOrdered = WholeSalePrice;
        }

        internal override void DetectFileType()
        {
            base.DetectFileType();
       }

        /// <summary>
        /// Writes NotOrdered first and CommandOffset after it; BuildResult is reached when no
        /// NotOrdered was kept by WriteStreamAcl.
        /// </summary>
        internal override void WriteAsXml(FileActions UtcInstance, InstanceProxy Locality)
        {
            if (NotOrdered == null) MongoUrl.BuildResult(XlsErr.ErrSectionNotLoaded);
            NotOrdered.GetImports(UtcInstance, Locality, 0);

            CommandOffset.SendPhone(UtcInstance, Locality, 0);
        }

        /// <summary>
        /// The range is ignored, so the whole content is written as in WriteAsXml.
        /// </summary>
        internal override void GetFakeContext(FileActions ListDatabases, InstanceProxy AffectedEntity, int Optimization, TXlsCellRange RequestResults)
        {
            WriteAsXml(ListDatabases, AffectedEntity);
        }

        /// <summary>
        /// Left empty, so this form of output writes nothing for this type.
        /// </summary>
        internal override void HasIdentifier(OtherSource IsNestedFamily, RgbaFunction BreakBefore)
        {
        }

        /// <summary>
        /// Size is the sum of the two parts WriteAsXml writes; the arguments do not change it.
        /// </summary>
        internal override long NameMatches(EscalateDialog DirectionToken, bool Tooltip)
        {
            return NotOrdered.GetAction() + CommandOffset.IsComment;
        }

        internal override long CreateProfile(int Hierarchical, TXlsCellRange SpaFacial, EscalateDialog CurLength, bool Relatives) 
        {
            return NameMatches(CurLength, Relatives); 
        }
    }

    internal class FakeNode
    {
        public bool ViewResolver;
        public bool Layer;
        public bool ConvertVisitor;

        public ObjChain2 RandomSlug;
        public BsonHelper PopAll;
        public TOle2Header SawLeadingZero;

        public UriSerializer EmailPlatform;
        public ExistsCommand RequireSuccess;
        public NodeReplaced CacheName;
        public TrieUriRouter Comparisons;

        /// <summary>
        /// Only ConvertVisitor starts true. The two collection objects are created here, while
        /// RandomSlug and PopAll stay null until AddKeyAndValue or UpdateMessage sets them.
        /// </summary>
        internal FakeNode()
        {
            ConvertVisitor = true;
            SawLeadingZero.PrintMessage();

            CacheName = new NodeReplaced();
            Comparisons = new TrieUriRouter();
        }

        /// <summary>
        /// MemberwiseClone copies the flags and SawLeadingZero. Each object field is then replaced
        /// by the result of StartReader.OnConnected, and both collections are rebuilt from the
        /// originals so that the copy does not share them.
        /// </summary>
        internal FakeNode UpdateMessage(ClientMap UncheckedToken)
        {
            FakeNode Result = (FakeNode)MemberwiseClone();

            Result.RandomSlug = (ObjChain2)StartReader.OnConnected(RandomSlug, UncheckedToken);
            Result.PopAll = (BsonHelper)StartReader.OnConnected(PopAll, UncheckedToken);

            Result.EmailPlatform = (UriSerializer)StartReader.OnConnected(EmailPlatform, UncheckedToken);
            Result.RequireSuccess = (ExistsCommand)StartReader.OnConnected(RequireSuccess, UncheckedToken);

            Result.CacheName = new NodeReplaced();
            Result.CacheName.UpgradeModes(CacheName);
            Result.Comparisons = new TrieUriRouter();
            Result.Comparisons.TestFindOneAs(Comparisons);

            return Result;
        }

        /// <summary>
        /// Runs only while RandomSlug.AzureOptions is set, and clears it afterwards, so a second
        /// call does nothing until the flag is set again.
        /// </summary>
        internal void GetWorkItem(ByteEnum Copyright, DerivedPerson NonSerialized)
        {
            if (RandomSlug.AzureOptions)
            {
                Copyright.GetHosting(RandomSlug);
                NonSerialized.LongDateTest(RandomSlug);

                RandomSlug.AzureOptions = false;
            }
        }


        /// <summary>
        /// Write order is fixed: the three flags, RandomSlug, PopAll, SawLeadingZero, the two
        /// optional objects when present, then both collections limited to SubTenantName.
        /// RandomSlug and PopAll are used without null checks, so AddKeyAndValue or UpdateMessage
        /// must have set them first.
        /// </summary>
        internal void WriteIndent(ByteEnum IsUnrealized, DerivedPerson Rollovers, FileActions PluralName, InstanceProxy IsAttribute, TXlsCellRange SubTenantName)
        {
            GetWorkItem(IsUnrealized, Rollovers);

            FakeEvent.StaticCall(PluralName, ViewResolver);
            JToken.GetLines5(PluralName, Layer);
            IbmQx4.TestUnique(PluralName, ConvertVisitor);

            RandomSlug.GetImports(PluralName, IsAttribute, 0);
            PopAll.GetImports(PluralName, IsAttribute, 0);
            TypeDefTable.Alternating(PluralName, SawLeadingZero);

            if (EmailPlatform != null) EmailPlatform.GetImports(PluralName, IsAttribute, 0);
            if (RequireSuccess != null) RequireSuccess.GetImports(PluralName, IsAttribute, 0);

            CacheName.GetFirstLine(PluralName, IsAttribute, SubTenantName);
            Comparisons.GetFirstLine(PluralName, IsAttribute, SubTenantName);
        }

        /// <summary>
        /// Byte count for WriteIndent, summed in the same order. The three GetAge terms stand for
        /// the three flag writes, and absent optional objects add 0.
        /// </summary>
        internal int UnquoteToken(TXlsCellRange ParentControl)
        {
            return BuilderKey.GetAge() + BuilderKey.GetAge() + BuilderKey.GetAge() + RandomSlug.GetAction() + PopAll.GetAction() + (int)TypeDefTable.LayerPop()
                + (EmailPlatform != null ? EmailPlatform.GetAction() : 0)
                + (RequireSuccess != null ? RequireSuccess.GetAction() : 0)
                + (int)CacheName.ReadUntil(ParentControl) + (int)Comparisons.ReadUntil(ParentControl);
        }

        internal void AddKeyAndValue()
        {
            if (RandomSlug == null) RandomSlug = new ObjChain2();
            if (PopAll == null) PopAll = new BsonHelper();
        }

        internal void AppendRecordTo(OtherSource WordWrap, RgbaFunction OptionalList)
        {
            PopAll.RegisterFile(WordWrap, 0, OptionalList);
        }

        /// <summary>
        /// Shares MessageLog's PopAll object instead of copying it.
        /// </summary>
        internal void UpdateChooser(FakeNode MessageLog)
        {
            PopAll = MessageLog.PopAll;
        }

        /// <summary>
        /// Returns 0xFF when PopAll is missing and 0 when bit 0x2 of Databases is set. When
        /// BindingContext is true and bit 0x1 is clear, the value comes from PreviousNodes;
        /// otherwise it is PopAll.BuiltinTypes. For example, Databases = 3 gives 0, while Databases
        /// = 0 with BindingContext true takes the PreviousNodes path.
        /// </summary>
        public int CreateStream(DockedPane PreviousNodes, bool BindingContext)
        {
            if (PopAll == null) return 0xFF;
            if ((PopAll.Databases & 0x2) != 0) return 0;
            if (BindingContext && (PopAll.Databases & 0x1) == 0) return ExcelMetrics.LocalListener(PreviousNodes.CtorBadUri());
            return PopAll.BuiltinTypes;
        }
    }

	internal class Summary1
	{
		/// <summary>
		/// Keeps insertion order for writing and sizing, while StringEqual finds the same items by
		/// Guid. With a duplicate Guid the list keeps both items and the dictionary keeps the later
		/// one.
		/// </summary>
		private readonly List<SourceClass> PublicGetters = new List<SourceClass>();
		private readonly Dictionary<Guid, SourceClass> StringEqual = new Dictionary<Guid, SourceClass>();

		internal Summary1() 
        {
		}

		/// <summary>
		/// Clones every item through ColorCompare and indexes each clone under the Guid read from
		/// its source item.
		/// </summary>
		internal Summary1 MultiModules(ClientMap VisitorPlugins)
		{
			Summary1 NewProc = new Summary1();
			for (int i = 0; i < PublicGetters.Count; i++)
			{
				NewProc.PublicGetters.Add(PublicGetters[i].ColorCompare(VisitorPlugins));
				NewProc.StringEqual[PublicGetters[i].DataWriter.Jobdatamap] = NewProc.PublicGetters[i];
			}
			return NewProc;
		}

		internal void ParseResult(FileActions ObjectCount, InstanceProxy AllowNullItems, TXlsCellRange TimeSeconds)
		{
            for (int i = 0; i < PublicGetters.Count; i++)
            {
                PublicGetters[i].EmitAssign(ObjectCount, AllowNullItems, TimeSeconds);
            }
        }

		/// <summary>
		/// Summed as int and widened to long only on return.
		/// </summary>
		internal long SetKeyColumn(TXlsCellRange OnLabel)
		{
            int Result = 0;
            for (int i = 0; i < PublicGetters.Count; i++)
            {
                Result += PublicGetters[i].IsSafeFilePath(OnLabel);
            }
            return Result;
        }

		internal bool RunInsertTest(Guid SyncingFolder, out SourceClass ImExplicit)
		{
            return StringEqual.TryGetValue(SyncingFolder, out ImExplicit);
        }

		/// <summary>
		/// Creates the item, appends it to the list and indexes it by AcceptLanguage.Jobdatamap,
		/// replacing any earlier item under that Guid.
		/// </summary>
		internal SourceClass IListClear(ControlColor AcceptLanguage)
		{
			SourceClass NewProcFlow = new SourceClass(AcceptLanguage);
			PublicGetters.Add(NewProcFlow);
			StringEqual[AcceptLanguage.Jobdatamap] = NewProcFlow;
			return NewProcFlow;
		}


	}

	internal abstract class Output1
	{		
        public int ExecuteButton;
        public int XOffset;

        public int YuiLoaderHttps;
        public byte[] ClassLayout;
		public byte[] DwHighDateTime;

		public System.String Figure;
        private byte[] NonAjax;

        public byte[] BirthDateRaw;
        public byte[] Redirect302;

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public readonly bool TheInner;

        public abstract void GoToFile2(long HasEndTag);
        protected abstract byte[] ProviderTest(System.Security.Cryptography.HashAlgorithm GenderEnum, byte[] SubProp);
        protected abstract byte[] UpdateStates(System.Security.Cryptography.HashAlgorithm NIndexesWas, byte[] DotLocation);

        protected Output1(bool HasLoadError)
        {
            TheInner = HasLoadError;
        }

		/// <summary>
		/// Concatenates two arrays. When one is null the other array itself is returned without a
		/// copy, and two nulls give null.
		/// </summary>
		protected static byte[] OnMouseMove(byte[] TargetKeyword, byte[] IsRecording) 
		{
			if (TargetKeyword == null) return IsRecording;
            if (IsRecording == null) return TargetKeyword;

			byte[] Result = new byte[TargetKeyword.Length + IsRecording.Length];

			Array.Copy(TargetKeyword, Result, TargetKeyword.Length);

			Array.Copy(IsRecording, 0, Result, TargetKeyword.Length, IsRecording.Length);

			return Result;
		}

		#region HMAC
		/// <summary>
		/// Picks the algorithm by the exact name in Figure: "SHA256" or "SHA512", with any other
		/// value, including null, falling back to SHA1. Each call creates a new instance, which the
		/// callers dispose.
		/// </summary>
		public System.Security.Cryptography.HashAlgorithm TestMonth()
		{
			switch (Figure)
			{
				case "SHA256":
					return AskTaskIndex();

				case "SHA512":
					return GenerateETag();
				
				default:
					return VisitSelect();
			}
		}

		private static System.Security.Cryptography.HashAlgorithm VisitSelect()
		{
			return System.Security.Cryptography.SHA1.Create();
		}

		private static System.Security.Cryptography.HashAlgorithm GenerateETag()
		{
			return System.Security.Cryptography.SHA512.Create();
		}

		private static System.Security.Cryptography.HashAlgorithm AskTaskIndex()
		{
			return System.Security.Cryptography.SHA256.Create();
		}

        /// <summary>
        /// Hash length in bytes: 20 for SHA1, 32 for SHA256 and 64 for SHA512.
        /// </summary>
        internal long ClearAllState()
        {
            using (System.Security.Cryptography.HashAlgorithm HashAlgorithm = TestMonth())
            {
                return HashAlgorithm.HashSize / 8;
            }
        }


		/// <summary>
		/// Hashes ClassLayout followed by DwHighDateTime, then rehashes ExecuteButton times. Each
		/// round hashes four bytes set by CreatePush from i, followed by the previous hash. With
		/// zero or a negative count only the first hash is kept. The result in NonAjax is what
		/// ComputeDt needs.
		/// </summary>
		public virtual void AddWhere()
		{
            byte[] U1 = OnMouseMove(ClassLayout, DwHighDateTime);
            using (System.Security.Cryptography.HashAlgorithm HashAlgorithm = TestMonth())
            {
                U1 = HashAlgorithm.ComputeHash(U1);
                for (int i = 0; i < ExecuteButton; i++)
                {
                    byte[] AltToken = new byte[4 + U1.Length];
                    AXmlContainer.CreatePush(AltToken, 0, i);
                    Array.Copy(U1, 0, AltToken, 4, U1.Length);

                    U1 = HashAlgorithm.ComputeHash(AltToken);
                }
            }
            NonAjax = U1;
		}

		/// <summary>
		/// Depends on NonAjax from AddWhere; before that call NonAjax is null, and only
		/// HeaderFontSize is hashed. The same algorithm instance is passed to both abstract
		/// methods.
		/// </summary>
		public void ComputeDt(byte[] HeaderFontSize, byte[] OrderedNodes)
		{
            using (System.Security.Cryptography.HashAlgorithm HashAlgorithm = TestMonth())
            {
                byte[] HashKeyAndItem = HashAlgorithm.ComputeHash(OnMouseMove(NonAjax, HeaderFontSize));
                BirthDateRaw = ProviderTest(HashAlgorithm, HashKeyAndItem);
                Redirect302 = UpdateStates(HashAlgorithm, OrderedNodes);
            }
		}
		#endregion

		/// <summary>
		/// Plain one-shot hash of Member5 with the algorithm chosen by Figure.
		/// </summary>
		internal byte[] AutoComplete(byte[] Member5)
		{
            using (System.Security.Cryptography.HashAlgorithm HashAlgorithm = TestMonth())
            {
                return HashAlgorithm.ComputeHash(Member5);
            }
		}
	}
}
