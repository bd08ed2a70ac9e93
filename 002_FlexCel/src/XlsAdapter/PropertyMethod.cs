/*
 * Drawing records that hand out shape ids and hold shape options for a workbook's drawings.
 * PropertyMethod keeps a table of 8-byte slots, each a block of 1024 shape ids owned by one group
 * number, and gives out ids from it. EventLogTarget stores one shape's id and flag bits, and packs
 * its shape kind into the upper bits of IsAssigned. TypeTreeNode forwards calls to its child
 * records. PropertyMethod and TypeTreeNode each claim a single slot of their context on
 * construction and on copy, throw if that slot is already taken, and free it in Close2.
 * EventLogTarget instead registers with its context's lists and its parent, and unregisters in
 * Close2.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using FlexCel.Pdf;


namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Subscribed is laid out as follows. Offset 0 is one past the highest id CopyDivRem returned.
    /// Offset 4 starts at 1 and grows by one with each added slot. Offset 8 counts ids handed out,
    /// less those InitFromBundle gives back. Offset 12 is the group count (ImplName). From offset
    /// 16 there is one 8-byte slot per block, holding the owning group number (0 when free) and how
    /// many of the block's ids are used.
    /// </summary>
    internal class PropertyMethod : TDrawingDataRecord
    {


        /// <summary>
        /// Reading constructor: the base fills the record from the header, then the record claims
        /// the context's single slot.
        /// </summary>
        internal PropertyMethod(TDrawingRecordHeader method, TDrawingGroupCache block, TDrawingContext data, TContainerRecord parent)
            : base(method, block, data, parent)
        {

            OutputJson();





        }

        /// <summary>
        /// Makes this record the one held in NullRoleId.LazyCollection. A second such record in the
        /// same context raises ErrDggDuplicated, so only one can exist until Close2 frees the slot.
        /// </summary>
        private void OutputJson()
        {
            if (NullRoleId.LazyCollection == null) NullRoleId.LazyCollection = this;
            else
                XlsMessages.ThrowException(XlsErr.ErrDggDuplicated);
        }




        /// <summary>
        /// Builds a record with a 16-byte body and no slots yet.
        /// </summary>
        internal PropertyMethod(TDrawingGroupCache block, TDrawingContext data, TContainerRecord parent)
            : base(new TDrawingRecordHeader(0, 61446, 16), block, data, parent)
        {
            OutputJson();

            // Start values are: next free id 2, slot counter 1, no ids used and no groups.
            // ExtensionsOnly is kept equal to the body length, which is 16 here and grows by 8 per
            // slot.
            FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 0, 2);
            FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 4, 1);

            FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 8, 0);
            FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 12, 0);
            ExtensionsOnly = 16;

        }

        internal override void Close2()
        {
            base.Close2();
            // Freed after the base has closed, so another record of this kind can then be
            // registered in the context.
            NullRoleId.LazyCollection = null;
        }

        protected override TDrawingRecord GetTestBitmap(int deltaRow, int deltaCol, TDrawingContext data, TDrawingGroupCache block, TCopyContext new_data)
        {
            // The copy claims the slot just as a freshly read record does, so it throws if that
            // slot is already taken.
            PropertyMethod result = (PropertyMethod)base.GetTestBitmap(deltaRow, deltaCol, data, block, new_data);

            result.OutputJson();
            return result;
        }


        /// <summary>
        /// Group count: SetNewTime raises it, TestCopyTo lowers it and LoadMenu tests it.
        /// </summary>
        private long ImplName
        {
            get
            {
                return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 12);
            }
            set
            {
                FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 12, value);
            }
        }


        /// <summary>
        /// Finds or adds a slot, writes funcName and key into it, and returns through shapeId the
        /// first id of that slot's block. With arg set, funcName becomes a new group number one
        /// higher than any stored. Otherwise funcName is kept and the backward scan picks the slot.
        /// </summary>
        private void IsCandidate(ref int funcName, bool arg, long key, out long shapeId)
        {
            int freeOffset = -1;
            if (arg)
            {
                funcName = 1;
                // Example: slots holding groups 3, 0 and 5 give freeOffset 24 (the first zero) and
                // funcName 6. The checked cast throws if a stored number plus one exceeds int
                // range.
                for (int offset = 16; offset + 7 < Subscribed.Length; offset += 8)
                {
                    long value = FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, offset);
                    if (freeOffset < 0)
                        if (value == 0)
                            freeOffset = offset;
                    if (value >= funcName)
                        funcName = checked((int)(value + 1));
                }
            }
            else
            {
                // Scans down from the last slot, so the highest free slot wins. The break stops at
                // funcName's last slot, so a free slot below it is not chosen.
                for (int offset = Subscribed.Length - 8; offset >= 16; offset -= 8)
                {
                    long value = FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, offset);
                    if (freeOffset < 0)
                        if (value == 0)
                            freeOffset = offset;
                    if (value == funcName) break;

                }
            }



            // When no slot is free, the array grows by 8 bytes and the new slot goes at the old
            // end. Both length fields and the counter at offset 4 are kept in step.
            if (freeOffset < 0)
            {
                byte[] method = new byte[Subscribed.Length + 8];
                Array.Copy(Subscribed, 0, method, 0, Subscribed.Length);
                freeOffset = Subscribed.Length;
                Subscribed = method;
                OsFlavor = OsFlavor + 8;
                ExtensionsOnly = ExtensionsOnly + 8;
                FlexCel.Core.ByteArrayConverter.AddUInt32(Subscribed, 4, 1);
            }

            FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, freeOffset, funcName);
            FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, freeOffset + 4, key);
            // Slot n, counting from 0 at offset 16, owns the ids from (n+1)*1024. So offset 16
            // gives 1024 and offset 32 gives 3072; no block starts below 1024.
            shapeId = (((freeOffset - 16) / 8 + 1) * 1024);

        }


        /// <summary>
        /// Starts a new group. It takes a new group number and a slot whose used count is 0,
        /// returns that number and the block's first id, and counts the group. The -1 is replaced
        /// inside IsCandidate.
        /// </summary>
        internal void SetNewTime(out int funcName, out long shapeId)
        {
            funcName = -1;
            IsCandidate(ref funcName, true, 0, out shapeId);
            long old = ImplName;
            ImplName = old + 1;
        }

        /// <summary>
        /// Adds a block for an existing group, with its used count starting at key.
        /// </summary>
        private void MatchLdloca(int funcName, long key, out long shapeId)
        {
            IsCandidate(ref funcName, false, key, out shapeId);
        }

        /// <summary>
        /// Drops a group: every slot it owns is marked free for reuse by IsCandidate, and the group
        /// count falls by one. Ids already given out and the counters at offsets 0 and 8 stay as
        /// they are.
        /// </summary>
        internal void TestCopyTo(int source)
        {
            int offset;
            for (offset = 16; offset + 7 < Subscribed.Length; offset += 8)
            {
                if (FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, offset) == source)
                {
                    FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, offset, 0);
                }
            }

            long old = ImplName;
            ImplName = old - 1;
        }

        /// <summary>
        /// Returns the next id for group source, using the block that key falls in when that block
        /// still has room.
        /// </summary>
        internal long CopyDivRem(int source, long key)
        {
            long divFreq = -1;

            // key picks the slot: key 2050 gives cluster 1 and offset 24. Keys below 1024 give
            // cluster -1, which the range test rejects.
            int cluster = (int)(key / 1024) - 1;
            int clusterOffset = 16 + cluster * 8;

            // The slot must exist, belong to source and have fewer than 1024 ids used. If it holds
            // (source, 5), the id is 2048 + 5 = 2053 and the count becomes 6.
            if (clusterOffset >= 16 && clusterOffset <= Subscribed.Length - 8
                && FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, clusterOffset) == source
                && FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, clusterOffset + 4) < 1024)
            {
                divFreq = (cluster + 1) * 1024 + FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, clusterOffset + 4);
                FlexCel.Core.ByteArrayConverter.AddUInt32(Subscribed, clusterOffset + 4, 1);
            }


            // Otherwise a new block is added for source with count 1, because the block's first
            // id, returned here, is taken.
            if (divFreq < 0)
            {
                MatchLdloca(source, 1, out divFreq);

            }

            // Counts the id, then raises the value at offset 0 so it stays one past the largest id
            // returned.
            FlexCel.Core.ByteArrayConverter.AddUInt32(Subscribed, 8, 1);
            long num = FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 0);
            if (divFreq + 1 > num) FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 0, divFreq + 1);

            return divFreq;
        }

        /// <summary>
        /// Lowers by one the count at offset 8 that CopyDivRem raises. The per-slot used counts are
        /// left as they are.
        /// </summary>
        internal void InitFromBundle(int ldarga)
        {
            FlexCel.Core.ByteArrayConverter.AddUInt32(Subscribed, 8, -1);
        }

        /// <summary>
        /// True when ImplName is zero or less.
        /// </summary>
        internal bool LoadMenu()
        {
            return ImplName <= 0;
        }


    }

    /// <summary>
    /// A single shape's record. Its 8-byte body holds the shape id at offset 0 and flag bits at
    /// offset 4.
    /// </summary>
    internal class EventLogTarget : TDrawingDataRecord
    {
        internal EventLogTarget(TDrawingRecordHeader operandType, TDrawingGroupCache description, TDrawingContext type, TContainerRecord parent)
            : base(operandType, description, type, parent)
        {
            ImportAssembly();
        }

        /// <summary>
        /// When they exist, links the record to the context's IsHole list and to the parent
        /// TShapeContainer as its ActionIds. Close2 undoes both.
        /// </summary>
        private void ImportAssembly()
        {
            if (InlineField.IsHole != null)
            {
                InlineField.IsHole.TestRgbPercent(this);
            }
            if (TheContentType != null)
            {
                ((TShapeContainer)TheContentType).ActionIds = this;
            }
        }

        /// <summary>
        /// A bare record carrying only the id: no header, context or parent, and a 4-byte body, so
        /// nothing is registered.
        /// </summary>
        internal EventLogTarget(long root)
            : base((TDrawingRecordHeader)null, (TDrawingGroupCache)null, (TDrawingContext)null, (TContainerRecord)null)
        {
            Subscribed = new byte[4];
            StartStateName = root;
        }

        /// <summary>
        /// New shape record with delegateType as the header's first value and an 8-byte body. Each
        /// bool sets one flag bit.
        /// </summary>
        internal EventLogTarget(int delegateType, long key, TDrawingGroupCache description, TDrawingContext type, TContainerRecord parent, bool containsVariableAccess, bool removeSubImageType, bool convertUnresolvedExpressionsToOutput, bool convertTextToSequence, bool embedFonts, bool convertUnicodeText)
            : base(new TDrawingRecordHeader(delegateType, 61450, 8), description, type, parent)
        {
            ImportAssembly();
            StartStateName = key;
            // Example: containsVariableAccess and embedFonts give 1 | 512 = 513.
            int num = 0;
            if (containsVariableAccess)
            {
                num |= 1;
            }
            if (removeSubImageType)
            {
                num |= 2;
            }
            if (convertUnresolvedExpressionsToOutput)
            {
                num |= 4;
            }
            if (convertUnicodeText)
            {
                num |= 256;
            }
            if (embedFonts)
            {
                num |= 512;
            }
            if (convertTextToSequence)
            {
                num |= 2048;
            }
            FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 4, num);
            ExtensionsOnly = 8;
        }

        /// <summary>
        /// After the base closes, the shape is removed from each context list that exists.
        /// ListParent.WriteFile runs, and FirstQpcValue drops the children whose TestMapReduce
        /// accepts this shape. The index CalcMD5 finds is removed from IsHole, the parent's
        /// ActionIds is cleared, and FixedText receives the id.
        /// </summary>
        internal override void Close2()
        {
            base.Close2();
            if (InlineField.ListParent != null)
            {
                InlineField.ListParent.WriteFile();
            }
            if (InlineField.FirstQpcValue != null)
            {
                InlineField.FirstQpcValue.SetKeyColumns(this);
            }
            if (InlineField.IsHole != null)
            {
                int hashData;
                if (InlineField.IsHole.CalcMD5(StartStateName, out hashData))
                {
                    InlineField.IsHole.RemoveAt(hashData);
                }
            }
            if (TheContentType != null)
            {
                ((TShapeContainer)TheContentType).ActionIds = null;
            }
            if (InlineField.FixedText != null)
            {
                InlineField.FixedText.Export(StartStateName);
            }
        }

        protected override TDrawingRecord GetTestBitmap(int deltaRow, int deltaCol, TDrawingContext warmupDelay, TDrawingGroupCache description, TCopyContext isRandomProfile)
        {
            // The copy registers as a new shape does and takes a fresh id from
            // ListParent.AddRelease instead of the source's id.
            EventLogTarget eventLogTarget = (EventLogTarget)base.GetTestBitmap(deltaRow, deltaCol, warmupDelay, description, isRandomProfile);
            eventLogTarget.ImportAssembly();
            eventLogTarget.StartStateName = eventLogTarget.InlineField.ListParent.AddRelease();
            return eventLogTarget;
        }

        internal long StartStateName
        {
            get
            {
                return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 0);
            }
            set
            {
                FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 0, value);
            }
        }

        /// <summary>
        /// Flag bits, set by the long constructor and adjusted temporarily by TestAddGet while
        /// saving.
        /// </summary>
        internal long CastToRef
        {
            get
            {
                return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 4);
            }
            set
            {
                FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 4, value);
            }
        }

        /// <summary>
        /// The shape id, the flags and the shape kind, under the names the sheet's drawing, the
        /// anchor record (TShapeContainer) and the shape id list (EventA) use for them.
        /// </summary>
        internal long r3430c23f75754f02838a576e3661927a { get { return StartStateName; } set { StartStateName = value; } }
        /// <summary>
        /// Read-only aliases of the shape id.
        /// </summary>
        internal long VALUES => StartStateName;
        internal long StateMigration => StartStateName;
        internal long ShapeId => StartStateName;
        internal long Flags { get { return CastToRef; } set { CastToRef = value; } }
        internal TShapeType ShapeType { get { return ShapeKind; } set { ShapeKind = value; } }
        internal long k88ba954cfa8446509ea07703419336a0 { get { return CastToRef; } set { CastToRef = value; } }
        internal TShapeType kda3978fc51894d1a881ac14918298d08 { get { return ShapeKind; } set { ShapeKind = value; } }

        /// <summary>
        /// The kind sits above the low 4 bits of IsAssigned, and setting it keeps those bits. With
        /// IsAssigned 0x2A2 the kind reads 42; setting 5 makes it 0x52.
        /// </summary>
        internal TShapeType ShapeKind
        {
            get
            {
                return (TShapeType)(IsAssigned >> 4);
            }
            set
            {
                IsAssigned = ((int)value << 4) | (IsAssigned & 0xF);
            }
        }

        /// <summary>
        /// Writes the record with kinds numbered 1000 or more swapped in IsAssigned for lower ones.
        /// The finally block restores IsAssigned and CastToRef, so the object is unchanged even if
        /// the write throws.
        /// </summary>
        internal override void TestAddGet(IXlsStreamWriter hashBucketIndex, TSaveData result, DummyTool inputHandle)
        {
            int isAssigned = IsAssigned;
            long castToRef = CastToRef;
            try
            {
                TShapeType tShapeType = ShapeKind;
                if ((int)tShapeType >= 1000)
                {
                    switch (tShapeType)
                    {
                        // RightArrow is written as kind 13 (0xD0 >> 4).
                        case TShapeType.RightArrow:
                            IsAssigned = ((IsAssigned & 0xF) | 0xD0);
                            break;
                        // Trapezoid2007 is written as kind 8, with flag bit 128 flipped.
                        case TShapeType.Trapezoid2007:
                            IsAssigned = ((IsAssigned & 0xF) | 0x80);
                            if ((CastToRef & 0x80) == 0)
                            {
                                CastToRef |= 128;
                            }
                            else
                            {
                                CastToRef &= -129;
                            }
                            break;
                        // Any other such kind is written as kind 0, keeping the low 4 bits.
                        default:
                            IsAssigned &= 15;
                            break;
                    }
                }

                base.TestAddGet(hashBucketIndex, result, inputHandle);
            }
            finally
            {
                IsAssigned = isAssigned;
                CastToRef = castToRef;
            }
        }
    }

    /// <summary>
    /// A container that must be unique in its context, held in FirstQpcValue. It hands out numbers
    /// in steps of 2 through TestEvent and forwards calls to its child records.
    /// </summary>
    internal class TypeTreeNode : TContainerRecord
    {
        /// <summary>
        /// The last number IsCommandFor returned; GetUsing can only raise it.
        /// </summary>
        internal long TestEvent;
        internal TypeTreeNode(TDrawingRecordHeader pipeline, TDrawingGroupCache block, TDrawingContext polledState, TContainerRecord parent)
            : base(pipeline, block, polledState, parent)
        {
            EndSetMetadata();
        }



        /// <summary>
        /// A second container in the same context raises ErrSolverDuplicated.
        /// </summary>
        private void EndSetMetadata()
        {
            if (InlineField.FirstQpcValue == null)
            {
                InlineField.FirstQpcValue = this;
                return;
            }
            XlsMessages.ThrowException(XlsErr.ErrSolverDuplicated);
        }




        /// <summary>
        /// Frees the context slot before base.Close2 runs.
        /// </summary>
        internal override void Close2()
        {
            InlineField.FirstQpcValue = null;
            base.Close2();
        }

        protected override TDrawingRecord GetTestBitmap(int deltaRow, int deltaCol, TDrawingContext polledState, TDrawingGroupCache unexpected, TCopyContext greenPixel)
        {


            TypeTreeNode result = (TypeTreeNode)base.GetTestBitmap(deltaRow, deltaCol, polledState, unexpected, greenPixel);

            result.EndSetMetadata();
            return result;
        }

        internal override void TestAddGet(IXlsStreamWriter hashBucketIndex, TSaveData result, DummyTool inputHandle)
        {
            // All low 4 bits are set, with the child count above them: 3 children give 15 | 48 =
            // 63.
            IsAssigned = (15
                | (CommandCaches.Count << 4));

            base.TestAddGet(hashBucketIndex, result, inputHandle);
        }


        /// <summary>
        /// Steps by 2, so from 0 the calls return 2, 4, 6.
        /// </summary>
        internal long IsCommandFor()
        {
            TestEvent += 2;
            return TestEvent;
        }

        /// <summary>
        /// Raises TestEvent to index when it is lower, so after GetUsing(10) the next IsCommandFor
        /// returns 12. A lower index changes nothing.
        /// </summary>
        internal void GetUsing(long index)
        {
            if (TestEvent < index) TestEvent = index;
        }

        internal void SetKeyColumns(EventLogTarget TestCleanup)
        {
            // Runs from the last child down, so acting on index i leaves the indices still to
            // visit unchanged.
            for (int i = CommandCaches.Count - 1; i >= 0; i--)
            {
                if (((WhereClass)CommandCaches[i]).TestMapReduce(TestCleanup))
                    CommandCaches.SetIsEnabled(i);
            }
        }

        /// <summary>
        /// Each child is cast to WhereClass, here and in the next two loops; a child of another
        /// type throws InvalidCastException.
        /// </summary>
        internal void DoActivated()
        {
            for (int i = 0; i < CommandCaches.Count; i++)
            {
                ((WhereClass)CommandCaches[i]).PreOrder();
            }
        }

        internal void InOrder(TXlsxShapesById pipeline)
        {
            for (int i = 0; i < CommandCaches.Count; i++)
            {
                ((WhereClass)CommandCaches[i]).SetText(pipeline);
            }
        }
        internal void LineLeft(int maxTime, int minTime, TCopyContext msg)
        {
            for (int i = 0; i < CommandCaches.Count; i++)
            {
                ((WhereClass)CommandCaches[i]).GetLineIndent(maxTime, minTime, msg);
            }
        }
        /// <summary>
        /// Returns the first AlphaFixture child whose shape has id cacheData, skipping other
        /// children and fixtures without a shape. A negative id returns null at once.
        /// </summary>
        internal AlphaFixture ParseColor(long cacheData)
        {
            if (cacheData < 0) return null;
            for (int i = 0; i < CommandCaches.Count; i++)
            {
                AlphaFixture fixture = CommandCaches[i] as AlphaFixture;
                if (fixture != null && fixture.Shape != null && fixture.Shape.StartStateName == cacheData)
                    return fixture;
            }
            return null;
        }
    }

    /// <summary>
    /// Holds one shape option value of a single kind, named by CommandConfig. Only the field for
    /// that kind is filled, and each typed getter throws ErrValueIsNotOfType when asked for another
    /// kind.
    /// </summary>
    internal class DockToolButton
    {
        private readonly TShapeOptionKind CommandConfig;
        private readonly int ArgType;
        private readonly byte[] IndexerName;
        private readonly TBseRecord UnitNormalizer;

        /// <summary>
        /// True makes the FCVTCIL kind and false the NullHandle kind; neither carries a value.
        /// </summary>
        public DockToolButton(bool mayDropDups)
        {
            if (mayDropDups)
                CommandConfig = TShapeOptionKind.FCVTCIL;
            else
                CommandConfig = TShapeOptionKind.NullHandle;

        }

        public DockToolButton(int width)
        {
            CommandConfig = TShapeOptionKind.ImageWidth;

            ArgType = width;
        }

        public DockToolButton(TBseRecord onThemeMap)
        {
            CommandConfig = TShapeOptionKind.Regions;

            UnitNormalizer = onThemeMap;
        }

        /// <summary>
        /// Byte-array kind. The bool is stored as 1 or 0 in ArgType and read back by BoolValue, and
        /// the array reference is kept as given.
        /// </summary>
        public DockToolButton(bool keepContentType, byte[] mD5)
        {
            CommandConfig = TShapeOptionKind.Occurs;

            IndexerName = mD5;
            if (keepContentType)
            {
                ArgType = 1;
            }
            else
                ArgType = 0;

        }

        /// <summary>
        /// Copies the kind and values; the byte array gets a fresh copy, while the blip reference
        /// is shared.
        /// </summary>
        public DockToolButton(DockToolButton isFormulaType)
        {
            CommandConfig = isFormulaType.CommandConfig;
            ArgType = isFormulaType.ArgType;
            UnitNormalizer = isFormulaType.UnitNormalizer;


            if (isFormulaType.IndexerName != null)
            {
                IndexerName = new byte[isFormulaType.IndexerName.Length];
                isFormulaType.IndexerName.CopyTo(IndexerName, 0);
            }
        }

        private void OnTextChanged(TShapeOptionKind propertyKind)
        {
            // The message gets the requested kind's name, then the stored kind's name.
            if (CommandConfig != propertyKind)
                FlxMessages.ThrowException(FlxErr.ErrValueIsNotOfType, new object[] { BaseType.EnumGetName<TShapeOptionKind>(propertyKind), BaseType.EnumGetName<TShapeOptionKind>(CommandConfig) });
        }

        /// <summary>
        /// Each read builds a new FCVTCIL value.
        /// </summary>
        public static DockToolButton AppDomain
        {
            get
            {
                return new DockToolButton(true);
            }
        }

        public int TestSimpleProps
        {
            get
            {
                OnTextChanged(TShapeOptionKind.ImageWidth);
                return ArgType;
            }
        }

        public TBseRecord Add
        {
            get
            {
                OnTextChanged(TShapeOptionKind.Regions);
                return UnitNormalizer;
            }
        }

        public byte[] Bytes
        {
            get
            {
                OnTextChanged(TShapeOptionKind.Occurs);
                return IndexerName;
            }
        }


        public bool BoolValue
        {
            get
            {
                // Checks for the byte-array kind, since this flag belongs to it.
                OnTextChanged(TShapeOptionKind.Occurs);
                return ArgType != 0;
            }
        }


        public bool HasWidth
        {
            get
            {
                return CommandConfig == TShapeOptionKind.ImageWidth;
            }
        }


        public bool HasBigEvents
        {
            get
            {
                return CommandConfig == TShapeOptionKind.Regions;
            }
        }

        public bool TestMapReduce
        {
            get
            {
                return CommandConfig == TShapeOptionKind.Occurs;
            }
        }

        public bool TestLock
        {
            get
            {
                return CommandConfig == TShapeOptionKind.FCVTCIL;
            }
        }

        #region Members under the names the shape options record (TShapeOptionsRecord) reads them by
        public static DockToolButton EmptyBlip { get { return AppDomain; } }
        public int IntValue { get { return TestSimpleProps; } }
        public TBseRecord Blip { get { return Add; } }
        public byte[] BytesValue { get { return Bytes; } }
        public bool IsBlipId { get { return BoolValue; } }
        public bool IsInteger { get { return HasWidth; } }
        public bool HasBlip { get { return HasBigEvents; } }
        public bool IsComplex { get { return TestMapReduce; } }
        public bool IsEmptyBlip { get { return TestLock; } }
        #endregion

        /// <summary>
        /// Returns a copy made by the copy constructor, with its own byte array.
        /// </summary>
        public DockToolButton SetDropDups()
        {
            return new DockToolButton(this);
        }




        public override bool Equals(object other)
        {
            DockToolButton gr = other as DockToolButton;
            if (gr == null) return false;


            // The kind is compared first; for the int, blip and byte-array kinds the stored value
            // too, as GetHashCode uses it.
            if (CommandConfig != gr.CommandConfig) return false;
            // Within each case the kinds already match, so the result rests on the stored values.
            // Byte arrays are compared by reference.
            switch (CommandConfig)
            {
                case TShapeOptionKind.NullHandle:
                    return gr.CommandConfig == TShapeOptionKind.NullHandle;
                case TShapeOptionKind.ImageWidth:
                    return gr.HasWidth && ArgType == gr.ArgType;
                case TShapeOptionKind.Regions:
                    return gr.HasBigEvents && object.Equals(UnitNormalizer, gr.UnitNormalizer);
                case TShapeOptionKind.Occurs:
                    return gr.TestMapReduce && ArgType == gr.ArgType && IndexerName == gr.IndexerName;
                case TShapeOptionKind.FCVTCIL:
                    return gr.TestLock;
                default:
                    return false;
            }
        }



        /// <summary>
        /// Hashes only what Equals compares for the kind. The Occurs kind uses the array's
        /// reference hash, matching the reference comparison in Equals.
        /// </summary>
        public override int GetHashCode()
        {
            switch (CommandConfig)
            {
                case TShapeOptionKind.NullHandle:
                    return 0;
                case TShapeOptionKind.ImageWidth:
                    return FlexCel.Core.HashCombiner.SetProcedures(ArgType);
                case TShapeOptionKind.Regions:
                    return Add.GetHashCode();
                case TShapeOptionKind.Occurs:
                    return Bytes.GetHashCode();
                case TShapeOptionKind.FCVTCIL:
                    return 1;
                default:
                    return FlexCel.Core.HashCombiner.SetProcedures((int)CommandConfig);

            }
        }




    }

    /// <summary>
    /// Picture extras: a transform list, a value copied with MethodCalls, an SVG picture and a name
    /// list. Colorize gives a deep copy.
    /// </summary>
    internal struct WeirdType
    {
        public TBlipTransformList Editor;
        public FlexCel.Core.ULongConstant OnDecimalType;
        public TSVGBlip StrKey;
        public string[] Names;

        /// <summary>
        /// The SVG picture, under the name the sheet's drawing sets and reads it by.
        /// </summary>
        public TSVGBlip ChunkUpper { get { return StrKey; } set { StrKey = value; } }

        /// <summary>
        /// The picture's transforms, background effects and extensions, under the names the shape
        /// options record reads and sets them by.
        /// </summary>
        public TBlipTransformList ResizeCursorW { get { return Editor; } set { Editor = value; } }
        /// <summary>
        /// Aliases for the remaining two fields.
        /// </summary>
        public FlexCel.Core.ULongConstant BuiltInLibs { get { return OnDecimalType; } set { OnDecimalType = value; } }
        public string[] StatsSelector { get { return Names; } set { Names = value; } }

        /// <summary>
        /// Each non-null part is cloned and null parts stay null. The name array is copied, while
        /// its strings are shared.
        /// </summary>
        public WeirdType Colorize()
        {
            WeirdType clone;

            clone = new WeirdType();
            clone.Editor = null;

            if (Editor != null)
                clone.Editor = Editor.Clone();

            clone.OnDecimalType = null;
            if (OnDecimalType != null)
                clone.OnDecimalType = OnDecimalType.MethodCalls();

            clone.StrKey = StrKey == null ? null : StrKey.Clone();

            clone.Names = null;

            if (Names != null)
            {
                clone.Names = new string[Names.Length];
                Names.CopyTo(clone.Names, 0);
            }

            return clone;
        }
    }
}
