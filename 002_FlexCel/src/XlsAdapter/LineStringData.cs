/*
 * Holds a parsed expression (a CodeMappings) plus optional trailing raw bytes, read from and
 * written back to a byte buffer. The byte-array constructor reads a size value, then a 6-byte
 * header that gives the expression length, then the expression bytes and any leftover bytes.
 * SaveToMemory writes the same layout, with VerifyAccess computing the sizes. AddLocal turns the
 * expression into a cell range when its single element is a cell, area or named-range reference.
 */
namespace FlexCel.XlsAdapter
{
    using FlexCel.Core;
    using System;

    internal class LineStringData
    {
        /// <summary>
        /// The parsed expression, returned by Compilation and replaced by AsWrite.
        /// </summary>
        private FlexCel.Core.CodeMappings TheHttpWriter;
        /// <summary>
        /// Bytes that follow the expression in the record but are not part of it. They are written
        /// back unchanged and stay null when none were read or given.
        /// </summary>
        private byte[] LastAccessed;

        /// <summary>
        /// Starts at SelectedIndex and leaves it just past everything consumed. A size of zero
        /// gives an empty CodeMappings and consumes only the 2 bytes of the size.
        /// </summary>
        public LineStringData(byte[] UnknownSender, ref int SelectedIndex, ListingContext RetryToolTip, CircularList DefaultClosed)
        {
            int num = StringPair.FromGammaValue(UnknownSender, SelectedIndex);
            SelectedIndex = checked(SelectedIndex + 2);
            if (num == 0)
            {
                this.TheHttpWriter = new FlexCel.Core.CodeMappings(ArraySeq.AddDeclarator<TNameUsageMap>());
            }
            else
            {
                // The mask clears the top bit, so the expression length is at most 0x7fff.
                int num2 = StringPair.FromGammaValue(UnknownSender, SelectedIndex) & 0x7fff;
                // This skips the 2 bytes just read plus 4 more, which make up the 6 header bytes
                // counted by VerifyAccess.
                SelectedIndex = checked(SelectedIndex + 6);
                this.TheHttpWriter = TypeSpecTable.RudeAbort(RetryToolTip, 0, 0, UnknownSender, SelectedIndex, num2, false, DefaultClosed);
                SelectedIndex = checked(SelectedIndex + num2);
                // Whatever the size covers beyond the header and the expression is kept as
                // trailing bytes. For example, a size of 20 with a length of 10 leaves 20 - 16 = 4
                // bytes.
                if (num > checked(num2 + 2 + 4))
                {
                    this.LastAccessed = new byte[checked(num - (num2 + 2 + 4))];
                    Array.Copy(UnknownSender, SelectedIndex, this.LastAccessed, 0, this.LastAccessed.Length);
                    SelectedIndex = checked(SelectedIndex + this.LastAccessed.Length);
                }
            }
        }

        public LineStringData(FlexCel.Core.CodeMappings UserFlags)
        {
            this.TheHttpWriter = UserFlags;
            this.LastAccessed = null;
        }

        public LineStringData(FlexCel.Core.CodeMappings ViewDispatcher, byte[] BirthdayDate)
        {
            this.TheHttpWriter = ViewDispatcher;
            this.LastAccessed = BirthdayDate;
        }

        public FlexCel.Core.CodeMappings Compilation
        {
            get
            {
                return this.TheHttpWriter;
            }
        }

        internal void SaveToMemory(ExistsCommand ChildPopup, FubuRuntime DuplicateLayer)
        {
            // A zero result writes only the size value and nothing else.
            byte[] bytes = AttributesBag.TestBlue(DuplicateLayer.Bipart.RealObject, this.Compilation, VenuesResponse.LpRebootMsg, out int _);
            int num = this.VerifyAccess(bytes, false);
            // The size written is rounded up to even, and a pad byte is added at the end to match.
            // For example, 9 expression bytes and no trailing bytes give 15, so 16 is written
            // followed by one zero byte.
            ChildPopup.TestNameUnique(checked((ushort)(num + (num % 2))));
            if (num > 0)
            {
                ChildPopup.TestNameUnique(checked((ushort)bytes.Length));
                ChildPopup.UnicodeTest(0);
                ChildPopup.WriteConstant(bytes, bytes.Length);
                if (this.LastAccessed != null)
                {
                    ChildPopup.WriteConstant(this.LastAccessed, this.LastAccessed.Length);
                }
                if ((num % 2) != 0)
                {
                    ChildPopup.WriteConstant(new byte[1], 1);
                }
            }
        }

        /// <summary>
        /// Returns the full written length: the padded body plus the 2-byte size value that
        /// SaveToMemory writes first.
        /// </summary>
        internal int NestedParens()
        {
            byte[] bytes = AttributesBag.TestBlue(null, this.Compilation, VenuesResponse.LpRebootMsg, out int _);
            return checked(this.VerifyAccess(bytes, true) + 2);
        }

        /// <summary>
        /// Computes the body size: the expression bytes, the 6-byte header and any trailing bytes.
        /// When Channels is true the total is rounded up to even.
        /// </summary>
        private int VerifyAccess(byte[] Extract, bool Channels)
        {
            int num = Extract.Length;
            // The 6-byte header is counted when there is a formula or trailing bytes, as it is
            // written then.
            if (num > 0 || (this.LastAccessed != null && this.LastAccessed.Length > 0))
            {
                num = checked(num + 6);
            }
            if (this.LastAccessed != null)
            {
                num = checked(num + this.LastAccessed.Length);
            }
            if (Channels)
            {
                num = checked(num + (num % 2));
            }
            return num;
        }

        internal LineStringData MatchThis()
        {
            // The copy gets the result of TestEditRed on the expression and BindText on the
            // trailing bytes.
            return new LineStringData(this.Compilation.TestEditRed()) { LastAccessed = RedEyeRemove.BindText(this.LastAccessed) };
        }

        /// <summary>
        /// Only the expression changes here; the trailing bytes are kept.
        /// </summary>
        internal void AsWrite(FlexCel.Core.CodeMappings FolderSize)
        {
            this.TheHttpWriter = FolderSize;
        }

        /// <summary>
        /// Returns null whenever AddLocal finds no range.
        /// </summary>
        internal TCellAddress MiLightRed(ExcelFile CurrentObject)
        {
            TCellAddressRange range = this.AddLocal(CurrentObject);
            if (range == null)
            {
                return null;
            }
            return range.TopLeft;
        }

        /// <summary>
        /// Returns null for any expression kind not handled below, and for a sheet index outside
        /// 1..SheetCount.
        /// </summary>
        internal TCellAddressRange AddLocal(ExcelFile ParentFolder)
        {
            // TestPassword runs before XmlInputIs reads the element that decides the case.
            this.Compilation.TestPassword();
            TNameUsageMap mType = this.Compilation.XmlInputIs();
            if (mType is ThrowStatement)
            {
                ThrowStatement mTypeSerie = (ThrowStatement) mType;
                mTypeSerie.MultiplyMethod(ParentFolder, out string __, out int num, out int num2);
                if ((num > 0) && (num <= ParentFolder.SheetCount))
                {
                    string sheetName = ParentFolder.GetSheetName(num);
                    // The stored row and column are zero-based, so each one gets +1. A stored row
                    // of 0 becomes row 1. A single cell yields a range whose two corners are the
                    // same.
                    return new TCellAddressRange(new TCellAddress(sheetName, checked(mTypeSerie.SizeFactor + 1), checked(mTypeSerie.JobsByGroup + 1), mTypeSerie.IsKeywordRole, mTypeSerie.Gender), new TCellAddress(sheetName, checked(mTypeSerie.SizeFactor + 1), checked(mTypeSerie.JobsByGroup + 1), mTypeSerie.IsKeywordRole, mTypeSerie.Gender));
                }
                return null;
            }
            if (mType is MvxRestRequest)
            {
                MvxRestRequest request = (MvxRestRequest) mType;
                request.MultiplyMethod(ParentFolder, out string __, out int num3, out int num4);
                if ((num3 > 0) && (num3 <= ParentFolder.SheetCount))
                {
                    string sheetName2 = ParentFolder.GetSheetName(num3);
                    return new TCellAddressRange(new TCellAddress(sheetName2, checked(request.Doctype + 1), checked(request.RelatedFinder + 1), request.DeleteFile, request.CurrentPos), new TCellAddress(sheetName2, checked(request.Substitution + 1), checked(request.Responding + 1), request.PtMaxSize, request.AssemblyTable));
                }
                return null;
            }
            if (mType is FlexCel.Core.HueFixture)
            {
                FlexCel.Core.HueFixture fixture = (FlexCel.Core.HueFixture) mType;
                // No sheet name is passed here, unlike the two sheet-qualified cases above.
                return new TCellAddressRange(new TCellAddress(checked(fixture.SizeFactor + 1), checked(fixture.JobsByGroup + 1), fixture.IsKeywordRole, fixture.Gender), new TCellAddress(checked(fixture.SizeFactor + 1), checked(fixture.JobsByGroup + 1), fixture.IsKeywordRole, fixture.Gender));
            }
            if (mType is PipelineItem)
            {
                PipelineItem item = (PipelineItem) mType;
                return new TCellAddressRange(new TCellAddress(checked(item.Doctype + 1), checked(item.RelatedFinder + 1), item.DeleteFile, item.CurrentPos), new TCellAddress(checked(item.Substitution + 1), checked(item.Responding + 1), item.PtMaxSize, item.AssemblyTable));
            }
            if (mType is QSimAssert)
            {
                // Named-range bounds are used as they are, with no +1, and both flags are set to
                // false.
                TXlsNamedRange rangeObj = ParentFolder.GetNamedRange(((QSimAssert) mType).Codec);
                // A Top below 1 returns null before the sheet index is checked.
                if (rangeObj.Top < 1)
                {
                    return null;
                }
                if ((rangeObj.SheetIndex < 1) || (rangeObj.SheetIndex > ParentFolder.SheetCount))
                {
                    return null;
                }
                string str3 = ParentFolder.GetSheetName(rangeObj.SheetIndex);
                return new TCellAddressRange(new TCellAddress(str3, rangeObj.Top, rangeObj.Left, false, false), new TCellAddress(str3, rangeObj.Bottom, rangeObj.Right, false, false));
            }
            return null;
        }

        internal bool DeleteTestCase()
        {
            // True only when the expression has exactly one element and that element's Creator is
            // ConditionType.SudoRequired.
            return ((this.Compilation.LastFinished == 1) && (this.Compilation.FakeUsers(0).Creator == ConditionType.SudoRequired));
        }
    }
}
