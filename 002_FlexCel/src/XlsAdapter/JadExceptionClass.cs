/*
 * Lays out several binary records as fixed offsets over a byte buffer, and defines TreeFlattener,
 * which holds a main expression plus two optional extra expressions. The small classes only get or
 * set values at set offsets through base-class helpers, except that TabStrip remaps its stored
 * index when copied. TreeFlattener writes a 2-byte header, a size buffer, the main expression, a
 * trailing buffer and then each extra expression that is present. Most of its overrides call the
 * base first and then do the same work on each extra expression. InitConnect and NodeToEnd build
 * new instances and fill the size buffer before returning them.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
    #region ErrorCode
    internal class JsonException : ThisIsNoJoke
    {
        internal JsonException(int RotationZ, byte[] LastExtentSize, Input1Checker MenuCategory)
            : base(RotationZ, LastExtentSize, MenuCategory)
        {
        }
    }
    #endregion

#region Jad401
    internal class Target2 : ThisIsNoJoke
    {
        internal Target2(int Counter4, byte[] PreviousLine, Input1Checker FilteredItems)
            : base(Counter4, PreviousLine, FilteredItems)
        {
        }
    }
    #endregion

#region NonStdNames
    internal class DifferentItem2 : GetMoreMessage
    {
        internal DifferentItem2(int ItemLayouts, byte[] LogOnMode, Input1Checker InsertMode)
            : base(ItemLayouts, LogOnMode, InsertMode)
        {
        }

        /// <summary>
        /// The four long fields sit four bytes apart, at offsets 0, 4, 8 and 12; they are read with
        /// SetCharBuffer and written with LoadFileData.
        /// </summary>
        internal long NumberOfHits
        {
            get
            {
                return this.SetCharBuffer(0);
            }
            set
            {
                this.LoadFileData(0, value);
            }
        }
        internal long ScopeCompleted
        {
            get
            {
                return this.SetCharBuffer(4);
            }
            set
            {
                this.LoadFileData(4, value);
            }
        }
        internal long ShouldValidate
        {
            get
            {
                return this.SetCharBuffer(8);
            }
            set
            {
                this.LoadFileData(8, value);
            }
        }
        internal long BTreeLocations
        {
            get
            {
                return this.SetCharBuffer(12);
            }
            set
            {
                this.LoadFileData(12, value);
            }
        }

        /// <summary>
        /// Read-only value taken with ChunkMessage at offset 10, which lies between the
        /// ShouldValidate offset (8) and the BTreeLocations offset (12).
        /// </summary>
        internal int IdentityInsert
        {
            get
            {
                return this.ChunkMessage(10);
            }
        }

      
      
       
        /// <summary>
        /// Read-only value taken with ChunkMessage at offset 14, after the BTreeLocations offset
        /// (12).
        /// </summary>
        internal int TranslationKey
        {
            get
            {
                return this.ChunkMessage(14);
            }
        }
    }
    #endregion

#region AutoFilter
    internal class TabStrip : GetMoreMessage
    {
        internal TabStrip(int CallZone, byte[] FavoriteTeams, Input1Checker EndRegexType)
            : base(CallZone, FavoriteTeams, EndRegexType)
        {
        }
       
        internal int HttpBadRequest
        {
            get
            {
                return this.ChunkMessage(0);
            }
        }

        /// <summary>
        /// Copies the record through the base and then rewrites the index at offset 0 so that it
        /// points at the same text in the destination's table. If the source and destination tables
        /// are the same object, or either is null, the copy keeps the original number.
        /// </summary>
        internal override MvxReference GetAcl(MiniNode SomeProperty, TDrawingGroupCache Verifier)
        {
            TabStrip ResourcePath = (TabStrip)base.GetAcl(SomeProperty, Verifier);
            SimpleJob2 StringList = Verifier.InSingleQuote;
            SimpleJob2 BlockBreakAfter = Verifier.Postfix;
            if (StringList != BlockBreakAfter)//Options may be the same
            {
                if (StringList != null && BlockBreakAfter != null)
                {
                    // The old index is turned into its text through the source table, and that
                    // text is looked up in the destination table. The resulting number is written
                    // into the copy as a 16-bit value at offset 0.
                    string CellText = StringList.EnableSsl.GetVirtualPath(this.ChunkMessage(0));
                    ResourcePath.ToUInt16(0, BlockBreakAfter.EnableSsl.ExecuteAsPost(CellText));
                }
            }
            
            return ResourcePath;
        }
    }
    #endregion

#region FExcelExtend
    internal class XFixupData : GetMoreMessage
    {
        internal XFixupData(int ConferenceName, byte[] FlushTimeout, Input1Checker HasRows)
            : base(ConferenceName, FlushTimeout, HasRows)
        {
            // The first 16 bytes are cleared, only bit 0 of byte 16 is kept, and byte 17 is
            // cleared; the second loop runs just once, for i = 17.
            for (int i = 0; i < 16; i++) this.TypeNamePrefix[i] = 0;
            this.TypeNamePrefix[16] &= 1;
            for (int i = 17; i < 18; i++) this.TypeNamePrefix[i] = 0;
        }

        internal bool ParameterName
        {
            get
            {
                // Only bit 0 of the value at offset 16 counts, which is the same bit the
                // constructor leaves untouched.
                return (this.ChunkMessage(16) & 1) == 1;
            }
        }


        internal int ToolLayer
        {
            get
            {
                return this.ChunkMessage(18);
            }
        }
    }
    #endregion

#region FTalk
    internal class ExpressionNode : BasePaintBrush
    {
        internal ExpressionNode(int TrueExpression, byte[] PositionTagger, Input1Checker MessageVersion)
            : base(TrueExpression, PositionTagger, MessageVersion)
        {
        }

        /// <summary>
        /// AutoLoggerName and MoveLayerUp are read with WriteEntity and written with ToUInt16, at
        /// offsets 0 and 2.
        /// </summary>
        internal int AutoLoggerName
        {
            get
            {
                return this.WriteEntity(0);
            }
            set
            {
                this.ToUInt16(0, value);
            }
        }

        internal int MoveLayerUp
        {
            get
            {
                return this.WriteEntity(2);
            }
            set
            {
                this.ToUInt16(2, value);
            }
        }


        /// <summary>
        /// The getter reads offset 4 with ChunkMessage, not WriteEntity as the two properties above
        /// do; the setter writes it with ToUInt16.
        /// </summary>
        internal int MTA2STA
        {
            get
            {
                return this.ChunkMessage(4);
            }
            set
            {
                this.ToUInt16(4, value);
            }
        }

      
    }
    #endregion

#region FSST
    internal class SsaBlock : GetMoreMessage
    {
        internal SsaBlock(int IsCData, byte[] RChevronToken, Input1Checker ParentNode)
            : base(IsCData, RChevronToken, ParentNode)
        {
        }

        internal int Uninstall()
        {
            return this.ChunkMessage(0);		
        }
    }
#endregion

#region Jad426
    /// <summary>
    /// Record built around a main expression (IsFolded) and two optional expressions, CallQueue and
    /// Importable, which may each be null. Every pass over the formulas must also visit the two
    /// optional expressions, so each override below repeats its work for whichever of them is
    /// present.
    /// </summary>
    internal class TreeFlattener : CustomResolver
    {
        private UrlContext CallQueue;
        private UrlContext Importable;
        private Configurations GoogleBase;

        /// <summary>
        /// The base receives the header value, the main expression, the size buffer and the
        /// trailing buffer; ReadList passes HasPredicate, IsFolded, NNumberOfLinks and FullyTrusted
        /// back in that same order.
        /// </summary>
        public TreeFlattener(UserController PointerAddress, UrlContext PolicyUrl, UrlContext AstNodes, UrlContext PageRanges, byte[] CounterName, byte[] ArgumentCount, Configurations Venues)
            : base(PointerAddress, PolicyUrl, CounterName, ArgumentCount)
        {
            this.CallQueue = AstNodes;
            this.Importable = PageRanges;
            this.GoogleBase = Venues;
        }


        internal Configurations ShowViewModel()
        {
            return this.GoogleBase;
        }
        /// <summary>
        /// True only when the main expression holds exactly one token and that token is a
        /// FieldGatherer or a WriteHtml. AddDetails then resolves the main expression instead of
        /// Importable.
        /// </summary>
        public bool RenewalDate
        {
            get
            {
                return IsFolded != null && IsFolded.NativeType != null && IsFolded.NativeType.ListDatabases == 1 &&
                    (IsFolded.NativeType.TestLengthNine(0) is FieldGatherer || IsFolded.NativeType.TestLengthNine(0) is WriteHtml);
            }
        }

        #region ICommand Members

        /// <summary>
        /// Writes the parts in the order that SetAssign counts them. BoolConst runs before the size
        /// buffer is written, so that the buffer holds the size of the expressions as they are now.
        /// </summary>
        internal override void GetSignature(DailyCalendar CanToggle, HttpHeader HttpService, int ImportPaths)
        {
            CanToggle.SetSummary((ushort)(int)this.HasPredicate);
            this.BoolConst(ImportPaths);
            if (this.NNumberOfLinks != null) CanToggle.RemoveField(this.NNumberOfLinks, NNumberOfLinks.Length);
            this.IsFolded.TestApply(CanToggle, HttpService);
            if (this.FullyTrusted != null) CanToggle.RemoveField(this.FullyTrusted, FullyTrusted.Length);
            if (this.CallQueue != null) CallQueue.TestApply(CanToggle, HttpService);
            if (this.Importable != null) Importable.TestApply(CanToggle, HttpService);
        }

        internal override int SetAssign()
        {
            // Total size is 2 for the header plus both buffers plus every expression present. For
            // example, a record made by InitConnect has a 2-byte size buffer and a 12-byte
            // trailing buffer, so with a main expression of size r and no extras the total is 2 +
            // 2 + 12 + r.
            int NIsInTab = this.NNumberOfLinks == null ? 0 : NNumberOfLinks.Length;
            int CheckRedirect = this.FullyTrusted == null ? 0 : FullyTrusted.Length;
            int MinPartNo = 2 + NIsInTab + CheckRedirect + IsFolded.RegexRange();
            if (CallQueue != null) MinPartNo += CallQueue.RegexRange();
            if (Importable != null) MinPartNo += Importable.RegexRange();

            return MinPartNo;
        }

        internal override SystemAccount ReadList()
        {
            // Makes a deep copy: each expression is cloned with OnEnter2, the buffers with
            // GetBottom, and the settings with FindFieldNode. This way the copy shares no mutable
            // parts with the original.
            UrlContext CallQueue = this.CallQueue == null ? null : this.CallQueue.OnEnter2();
            UrlContext Importable = this.Importable == null ? null : this.Importable.OnEnter2();

            return new TreeFlattener(HasPredicate, IsFolded.OnEnter2(), CallQueue, Importable,
                    SystemAccount.GetBottom(NNumberOfLinks), SystemAccount.GetBottom(FullyTrusted), this.FindFieldNode());
        }

        private Configurations FindFieldNode()
        {
            if (GoogleBase == null) return null;
            return GoogleBase.BeginSession();
        }

        internal override bool ParseTypeName()
        {
            // Returns true as soon as the base or either extra expression reports a match; later
            // checks are skipped.
            if (base.ParseTypeName()) return true;
            if (CallQueue != null && UIRequestTools.GetPrevious(CallQueue.NativeType, false)) return true;
            if (Importable != null && UIRequestTools.GetPrevious(Importable.NativeType, false)) return true;
            return false;
        }

        internal override void GetNameForSize(int SelectedNodes, int ModeKind, TDrawingGroupCache Decimal2)
        {
            base.GetNameForSize(SelectedNodes, ModeKind, Decimal2);
            // A range of (0, 0, -1, -1) is passed for each extra expression together with the
            // caller's two values and cache.
            if (CallQueue != null) UIRequestTools.Subscribe(CallQueue.NativeType, new TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, SelectedNodes, ModeKind, Decimal2, true, null);
            if (Importable != null) UIRequestTools.Subscribe(Importable.NativeType, new TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, SelectedNodes, ModeKind, Decimal2, true, null);
        }

        internal override void BaseAdd(TXlsCellRange AccessorRemove, int IntValue, int IsUnsafe, TDrawingGroupCache WrappedNode)
        {
            base.BaseAdd(AccessorRemove, IntValue, IsUnsafe, WrappedNode);
            // The caller's range and its two values are passed on, with zeros where GetNameForSize
            // passed its own values.
            if (CallQueue != null) UIRequestTools.Subscribe(CallQueue.NativeType, AccessorRemove, -1, -1, IntValue, IsUnsafe, 0, 0, WrappedNode, true, null);
            if (Importable != null) UIRequestTools.Subscribe(Importable.NativeType, AccessorRemove, -1, -1, IntValue, IsUnsafe, 0, 0, WrappedNode, true, null);
        }

        internal override void ScanGetter(TXlsCellRange ClosingBracket, int IsSharedKey, int Param2, TDrawingGroupCache MyList)
        {
            base.ScanGetter(ClosingBracket, IsSharedKey, Param2, MyList);
            if (CallQueue != null) UIRequestTools.TestInt32RefId(CallQueue.NativeType, ClosingBracket, -1, -1, IsSharedKey, Param2, MyList, null);
            if (Importable != null) UIRequestTools.TestInt32RefId(Importable.NativeType, ClosingBracket, -1, -1, IsSharedKey, Param2, MyList, null);
        }

        internal override void WriteReference(string ParentProperty, string AggregateId)
        {
            base.WriteReference(ParentProperty, AggregateId);
            if (CallQueue != null) CallQueue.NativeType.ProcessFile(ParentProperty, AggregateId);
            if (Importable != null) Importable.NativeType.ProcessFile(ParentProperty, AggregateId);
        }

        internal override void ReadScopedCode(TDrawingGroupCache HomePath)
        {
            base.ReadScopedCode(HomePath);
            if (CallQueue != null) UIRequestTools.VerifyAccess(CallQueue.NativeType, HomePath);
            if (Importable != null) UIRequestTools.VerifyAccess(Importable.NativeType, HomePath);
        }

        internal override void PopContext(ScanMode CanShutdown)
        {
            base.PopContext(CanShutdown);
            if (CallQueue != null) UIRequestTools.LoadPackage(CallQueue.NativeType, CanShutdown);
            if (Importable != null) UIRequestTools.LoadPackage(Importable.NativeType, CanShutdown);
        }
        #endregion

        /// <summary>
        /// Returns null when CallQueue is absent or holds no tokens; otherwise CallQueue resolves
        /// the address against the workbook.
        /// </summary>
        internal override TCellAddress ResolveCref(ExcelFile LastLine)
        {
            if (CallQueue == null || CallQueue.NativeType.ListDatabases == 0) return null;
            return CallQueue.DispatchTo(LastLine);
        }

        internal override TCellAddressRange AddDetails(ExcelFile Venues)
        {
            if (RenewalDate)
            {
                if (IsFolded == null) return null;
                return IsFolded.ResolveAll(Venues);
            }

            // When RenewalDate is false, Importable is used, with null returned if it is absent or
            // empty.
            if (Importable == null || Importable.NativeType.ListDatabases == 0) return null;
            return Importable.ResolveAll(Venues);
        }

        internal FlexCel.Core.LoggingLevel ExplicitUnsafe()
        {
            if (CallQueue == null) return null;
            return CallQueue.NativeType;
        }

        internal FlexCel.Core.LoggingLevel GetLog()
        {
            if (Importable == null) return null;
            return Importable.NativeType;
        }

        /// <summary>
        /// Replaces the tokens of CallQueue; nothing happens when that slot is null, so it cannot
        /// add a missing expression.
        /// </summary>
        internal void GetNames(FlexCel.Core.LoggingLevel FavoriteNumber)
        {
            if (CallQueue != null) CallQueue.AsyncStepOver(FavoriteNumber);
        }

        internal void PauseTrigger(FlexCel.Core.LoggingLevel Pooled)
        {
            if (Importable != null) Importable.AsyncStepOver(Pooled);
        }

        /// <summary>
        /// Stores in the size buffer the total size of everything written after it: the main
        /// expression, the trailing buffer and any extra expressions. The argument is not used.
        /// </summary>
        protected override void BoolConst(int CommitStamp)
        {
            int MinPartNo = 0;
            if (CallQueue != null) MinPartNo += CallQueue.RegexRange();
            if (Importable != null) MinPartNo += Importable.RegexRange();
            SparkleLink.ReadImage(NNumberOfLinks, 0, IsFolded.RegexRange() + MinPartNo + FullyTrusted.Length);
        }

        internal void TestEvalNoArgs(bool EventSourcing)
        {
            // A token list with no entries, used to empty one of the extra expressions. Importable
            // is emptied when EventSourcing is true, and CallQueue otherwise.
            FlexCel.Core.LoggingLevel FonlyCalcArgs = new FlexCel.Core.LoggingLevel(new GoogleGraph[0]);

            if (EventSourcing) this.PauseTrigger(FonlyCalcArgs);
            else this.GetNames(FonlyCalcArgs);
        }

        /// <summary>
        /// Builds a record whose main expression is a single ReadPage(0, 0) token. The extra bytes
        /// of that expression hold the encoded name when IsExtracted is not empty.
        /// </summary>
        internal static SystemAccount InitConnect(string IsExtracted, Configurations BigNumber, UrlContext CompletionTime, UrlContext PresetValues)
        {
            byte[] NoNamingConvention = null;
            if (!string.IsNullOrEmpty(IsExtracted))
            {
                OpenImagesPad NetworkBox = new OpenImagesPad(TNameUsageMap.ShortInlineI, IsExtracted, null, false);
                int ClrStits = NetworkBox.IsSwitchMode();

                // The length has to fit in the single byte that holds it, so more than 255 raises
                // an internal error.
                if (ClrStits > 255) WebApiConfig.BatchImpl(XlsErr.ErrInternal);
                int Mode2 = 3 + ClrStits;
                // The buffer is 3 header bytes plus the text, rounded up to an even count. For
                // example, a length of 4 gives 7, which becomes 8, while a length of 5 gives 8 and
                // stays 8.
                if (Mode2 % 2 != 0) Mode2++;

                NoNamingConvention = new byte[Mode2];
                // The text is written from offset 3. Byte 0 is set to 3 and byte 1 holds the
                // length, while byte 2 stays 0.
                NetworkBox.CreateBinding(NoNamingConvention, 3, false);
                NoNamingConvention[0] = 3;
                NoNamingConvention[1] = (byte)ClrStits;
            }

            UrlContext InquireTimeout = new UrlContext(new FlexCel.Core.LoggingLevel(new GoogleGraph[] { new ReadPage(0, 0) }), NoNamingConvention);
            // The trailing buffer is 12 zero bytes. The 2-byte size buffer is filled now with the
            // main expression's size plus 12; GetSignature recomputes it later through BoolConst.
            byte[] WorkingDirs = new byte[12];
            byte[] MyList = new byte[2];
            SparkleLink.ReadImage(MyList, 0, InquireTimeout.RegexRange() + WorkingDirs.Length);
            return new TreeFlattener(UserController.FIsAggregate, InquireTimeout, CompletionTime, PresetValues, MyList, WorkingDirs, BigNumber);
        }

        /// <summary>
        /// Wraps an existing expression with an empty trailing buffer and no extra expressions, so
        /// the size buffer holds just that expression's size.
        /// </summary>
        internal static SystemAccount NodeToEnd(UrlContext ClassOrder)
        {
            byte[] WorkingDirs = new byte[0];
            byte[] MyList = new byte[2];
            SparkleLink.ReadImage(MyList, 0, ClassOrder.RegexRange() + WorkingDirs.Length);
            return new TreeFlattener(UserController.FIsAggregate, ClassOrder, null, null, MyList, WorkingDirs, null);
        }
    }
    #endregion
}
