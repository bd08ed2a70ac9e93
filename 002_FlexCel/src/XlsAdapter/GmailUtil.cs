/*
 * Holds a parsed formula together with optional trailing bytes, and moves them between a byte
 * buffer and a writer. WhileTrue writes the record, and DrawHandler reports its size. Both size it
 * through SaveToMemento, so they stay in step. NoCallback resolves the formula's token into a cell
 * range on a workbook.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class GmailUtil
    {
        private FlexCel.Core.ReadAllEvents RecoveryTimeout;
        private byte[] ClosedPath;

        /// <summary>
        /// Reads a size field and then a token length at Mapped. Mapped is left just past every
        /// byte consumed, so the caller can read the next record from there.
        /// </summary>
        public GmailUtil(byte[] MultiMedia, ref int Mapped, ReflectBlendOp DateRangeType, RouteParameter TileHeight)
        {
            int RecordSize = TableHeap.ResponseRead(MultiMedia, Mapped); 
            Mapped += 2;

            // A zero size means no formula. An empty formula is created, nothing past the size
            // field is read, and ClosedPath stays null.
            if (RecordSize == 0)
            {
                RecoveryTimeout = new FlexCel.Core.ReadAllEvents(CustomLanguage.AppendLabel<FlexCel.Core.Matcher>());
                return;
            }
            // Masking with 0x7FFF drops the top bit, so a stored 0x8005 gives a token length of 5.
            int FormulaLen = TableHeap.ResponseRead(MultiMedia, Mapped) & 0x7FFF;

            Mapped += 6; //2 extra bytes contain grbit and a reserved length in case of being an array.

            RecoveryTimeout = QnAMakerModule.TestBinaryRead(DateRangeType, 0, 0, MultiMedia, Mapped, FormulaLen, false, TileHeight);
            Mapped += FormulaLen;

            // Whatever the size covers beyond the tokens and six header bytes is kept as
            // ClosedPath. For example, a size of 20 with 10 token bytes leaves 4 bytes, while a
            // size of 16 leaves ClosedPath null.
            if (RecordSize > FormulaLen + 2 + 4) //4 is min cce size + cce len.
            {
                ClosedPath = new byte[RecordSize - (FormulaLen + 2 + 4)];
                Array.Copy(MultiMedia, Mapped, ClosedPath, 0, ClosedPath.Length);
                Mapped += ClosedPath.Length;
            }
        }

        public GmailUtil(FlexCel.Core.ReadAllEvents Manufacture)
        {
            RecoveryTimeout = Manufacture;
            ClosedPath = null;
        }

        public GmailUtil(FlexCel.Core.ReadAllEvents CanTransform, byte[] InnerScheduler)
        {
            RecoveryTimeout = CanTransform;
            ClosedPath = InnerScheduler;
        }

        public FlexCel.Core.ReadAllEvents BusinessPhones
        {
            get { return RecoveryTimeout; }
        }

        /// <summary>
        /// Writes the even-padded size. Only for a non-empty record does it then write the token
        /// length, a zero reserved field, the tokens, any ClosedPath bytes and a pad byte when the
        /// size is odd. The checked casts throw once a value exceeds 65535.
        /// </summary>
        internal void WhileTrue(ComponentDTO LParToken, OutputBehavior IsWildcard)
        {
            int TupleSize;
            byte[] Arr = TextType.BinaryRead(IsWildcard.ActiveEvals.IsMainAssembly, BusinessPhones, FuncBuilder.HandlerType, out TupleSize);

            int RecordSize = SaveToMemento(Arr, false);

            // For example, 7 token bytes and no ClosedPath give a size of 13. It is written as 14,
            // and one pad byte follows the tokens.
            LParToken.SlopesEqual(checked((ushort)(RecordSize + RecordSize % 2)));
            if (RecordSize > 0)
            {
                LParToken.SlopesEqual(checked((ushort)Arr.Length));

                LParToken.FindCandidates(0); //reserved
                LParToken.SetupBase(Arr, Arr.Length);
                if (ClosedPath != null)
                    LParToken.SetupBase(ClosedPath, ClosedPath.Length);


				if (RecordSize % 2 != 0) LParToken.SetupBase(new byte[1], 1);
            }
        }

        /// <summary>
        /// Returns SaveToMemento's size, rounded up to even, plus 2. It passes null as the first
        /// argument to BinaryRead.
        /// </summary>
        internal int DrawHandler()
        {
            int TupleSize;
            byte[] Arr = TextType.BinaryRead(null, BusinessPhones, FuncBuilder.HandlerType, out TupleSize);
            return SaveToMemento(Arr, true) + 2;
        }


        /// <summary>
        /// Adds 6 for the cce fields when there are tokens or extra data, so an empty formula with
        /// no extra data counts as zero.
        /// </summary>
        private int SaveToMemento(byte[] BottomFrames, bool EpochId)
        {
            // For example, no tokens and no ClosedPath give 0. No tokens with a 3-byte ClosedPath
            // give 6 + 3 = 9, which becomes 10 when EpochId is true.
            int RecordSize = BottomFrames.Length;
            if (RecordSize > 0 || (ClosedPath != null && ClosedPath.Length > 0))
                RecordSize += 6; //cce + anything on ptg grbit.

            if (ClosedPath != null)
                RecordSize += ClosedPath.Length;

            if (EpochId)
                RecordSize += RecordSize % 2;

            return RecordSize;
        }

        /// <summary>
        /// The initializer sets ClosedPath after the constructor runs, so it holds TestMethod1's
        /// result instead of null.
        /// </summary>
        internal GmailUtil TestHours()
        {
            return new GmailUtil(BusinessPhones.UpdateContents())
            {ClosedPath = PdbWriter.TestMethod1(ClosedPath) };
        }

        /// <summary>
        /// Replaces only the formula. ClosedPath is kept and is written out again with the new
        /// formula.
        /// </summary>
        internal void OrdinalTest(FlexCel.Core.ReadAllEvents ShowBaseTypes)
        {
            RecoveryTimeout = ShowBaseTypes;
        }

        internal TCellAddress OnSuspending(ExcelFile ValidatorType)
        {
            TCellAddressRange range = NoCallback(ValidatorType);
            if (range == null) return null;

            return range.TopLeft;
        }

        internal TCellAddressRange NoCallback(ExcelFile Detector)
        {
            BusinessPhones.NoPrefix();
            // The first token type that matches decides the result. Any other type returns null.
            object o = BusinessPhones.FindConditions();
            if (o is Derived)
            {
                Derived Ptg = (Derived)o;
                string SheetName;
                int MinSheet;
                int MaxSheet;
                // Only MinSheet is used, so the range lies on that one sheet. A MinSheet of 0 or
                // above SheetCount yields null. SheetName and MaxSheet are ignored.
                Ptg.CreatePartial(Detector, out SheetName, out MinSheet, out MaxSheet);
                if (MinSheet >0 && MinSheet <= Detector.SheetCount)
                {
                    string sheetName = Detector.GetSheetName(MinSheet);
                    // Stored coordinates are shifted up by one, and start and end are the same
                    // cell. So a stored row 0, column 0 becomes a one-cell range at 1, 1.
                    return new TCellAddressRange(new TCellAddress(sheetName, Ptg.StringToValue + 1, Ptg.ContentControl + 1, Ptg.WriteByte, Ptg.ImagePath), new TCellAddress(sheetName, Ptg.StringToValue + 1, Ptg.ContentControl + 1, Ptg.WriteByte, Ptg.ImagePath));
                }
                else
                    return null;
            }

            if (o is GuidList)
            {
                GuidList Ptg = (GuidList)o;
                string SheetName;
                int MinSheet;
                int MaxSheet;
                Ptg.CreatePartial(Detector, out SheetName, out MinSheet, out MaxSheet);
                if (MinSheet > 0 && MinSheet <= Detector.SheetCount)
                {
                    string sheetName = Detector.GetSheetName(MinSheet);
                    return new TCellAddressRange(new TCellAddress(sheetName, Ptg.HttpOnlyToken + 1, Ptg.AwaitingEtx + 1, Ptg.IdName, Ptg.JsClustered), new TCellAddress(sheetName, Ptg.SZARRAY + 1, Ptg.AsyncMethod + 1, Ptg.ContextMock, Ptg.EndTime));
                }
                else
                    return null;
            }

            if (o is LoggingRule)
            {
                LoggingRule Ptg = (LoggingRule)o;
                return new TCellAddressRange(new TCellAddress(Ptg.StringToValue + 1, Ptg.ContentControl + 1, Ptg.WriteByte, Ptg.ImagePath), new TCellAddress(Ptg.StringToValue + 1, Ptg.ContentControl + 1, Ptg.WriteByte, Ptg.ImagePath));
            }
            if (o is CSharp718)
            {
                CSharp718 Ptg = (CSharp718)o;
                return new TCellAddressRange(new TCellAddress(Ptg.HttpOnlyToken + 1, Ptg.AwaitingEtx + 1, Ptg.IdName, Ptg.JsClustered), new TCellAddress(Ptg.SZARRAY + 1, Ptg.AsyncMethod + 1, Ptg.ContextMock, Ptg.EndTime));
            }

            if (o is HeadersCache)
            {
                HeadersCache Name = (HeadersCache)o;
                TXlsNamedRange NamedRange = Detector.GetNamedRange(Name.RequestData);
                // A name with Top below 1, or with a sheet index outside 1..SheetCount, gives
                // null. Its corners are marked not absolute.
                if (NamedRange.Top < 1) return null;
                if (NamedRange.SheetIndex < 1 || NamedRange.SheetIndex > Detector.SheetCount) return null;
                string sheetName = Detector.GetSheetName(NamedRange.SheetIndex);

                return new TCellAddressRange(new TCellAddress(sheetName, NamedRange.Top, NamedRange.Left, false, false), new TCellAddress(sheetName, NamedRange.Bottom, NamedRange.Right, false, false));
            }

            return null;
        }
        internal bool GetLastLine1()
        {
            // True only when Weight is 1 and the item at index 0 has Memento equal to
            // OperationType.Product.
            return BusinessPhones.Weight == 1 && BusinessPhones.ValidateIndex(0).Memento == OperationType.Product;
        }
    }
}
