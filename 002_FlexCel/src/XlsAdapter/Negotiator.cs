/*
 * Stores an embedded image record in the Startpoint byte buffer and copies its image data out to a
 * stream. Byte 0 selects the image type and byte 33 gives the length of a variable section after a
 * 36-byte fixed part. Offset 24 holds a count read through Restarted, and bytes 2 to 17 plus the
 * tail are used for ordering. Resume converts Tiff or Gif records into Surface on first use, after
 * which ConvertNodes and Concat delegate to a substitute record built from the converted data.
 * ReportMatch and TestIndexOf raise and lower the offset-24 count, and the lowering that leaves it
 * at zero notifies QuoteName.DerivedClass.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.IO;

namespace FlexCel.XlsAdapter
{
    internal class Negotiator: StopCore
    {
        internal int IsDestroyed;
        internal TCellAddressRange TheObject;
        /// <summary>
        /// Holds converted Tiff or Gif data. Resume fills NiSource only for those types, and a
        /// non-null NiSource is what sends ConvertNodes and Concat to the substitute path.
        /// </summary>
        private MatchMode Surface;

        internal Negotiator(OAuthToken HasNamed, NewDelegate KeepFileOpen, FileMetadata TestValue, ServiceRemoved BufferState)
            : base(HasNamed, KeepFileOpen, TestValue, BufferState)
        {
        }

        /// <summary>
        /// Once NiSource is set, this returns at once. For Tiff or Gif it extracts the raw image
        /// bytes into memory, and GetMemberList converts them while also filling
        /// Surface.LastUpdated. Other types leave Surface untouched, so the type check repeats on
        /// every call.
        /// </summary>
        void Resume()
        {
            if (Surface.NiSource != null) return;

            if (ReplaceWhere() == TXlsImgType.Tiff || ReplaceWhere() == TXlsImgType.Gif)
            {
                using (MemoryStream StrictClone = new MemoryStream())
                {
                    TXlsImgType GetImageFunction2;
                    GetClassLayout(Startpoint, StrictClone, out GetImageFunction2);
                    Surface.NiSource = DoubleClass.GetMemberList(StrictClone.ToArray(), out Surface.LastUpdated);
                }
                return;
            }
            return;
        }

        internal void ReportMatch()
        {
            // This is the +1 call on the offset-24 count, and TestIndexOf makes the matching -1
            // call.
            MergeResult.FindParents(this.Startpoint, 24, 1);
        }

        internal void TestIndexOf()
        {
            MergeResult.FindParents(this.Startpoint, 24, -1);
            // HeadAsync is called only when the count reads zero after lowering and a DerivedClass
            // exists.
            if (this.Restarted == 0 && this.QuoteName.DerivedClass != null)
            {
                this.QuoteName.DerivedClass.DumbName.HeadAsync(this);
            }
        }

        internal override void ConvertNodes(RenderStatus RefireCount, BsonInfo IntoIdentifier, OffOnConverter ModifierType)
        {
            Resume();
            if (Surface.NiSource != null)
            {
                // The substitute must come back without pending conversion data of its own. A
                // non-null NiSource on it throws ErrInternal.
                Negotiator Comparator = TwoEndpoint.FlushTests(Surface.NiSource, Surface.LastUpdated, this.QuoteName, this.EnumScope);
                if (Comparator.Surface.NiSource != null)
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                // The substitute takes over this record's offset-24 count before rendering.
                MergeResult.DeleteStream(Comparator.Startpoint, 24, Restarted);
                Comparator.ConvertNodes(RefireCount, IntoIdentifier, ModifierType);
                return;
            }

            base.ConvertNodes(RefireCount, IntoIdentifier, ModifierType);
        }

        internal override long Concat()
        {
            Resume();
            if (Surface.NiSource != null)
            {
                Negotiator Comparator = TwoEndpoint.FlushTests(Surface.NiSource, Surface.LastUpdated, this.QuoteName, this.EnumScope);
                if (Comparator.Surface.NiSource != null)
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                // The reported value comes from the substitute, so it reflects the converted data
                // rather than the stored bytes.
                return Comparator.Concat();
            }

            return base.Concat();
        }

        protected override VenuePage OnExpanding(int OnMono, int EventTimestamp, FileMetadata Chrome, NewDelegate UserID, HorzJoinRec ExtentCount)
        {
            Negotiator Comparator = (Negotiator)base.OnExpanding(OnMono, EventTimestamp, Chrome, UserID, ExtentCount);
            // An expanded copy starts with an offset-24 count of zero, and its Surface comes from
            // AddEnumMembers.
            MergeResult.DeleteStream(Comparator.Startpoint, 24, 0);
            Comparator.Surface = Surface.AddEnumMembers();
            return Comparator;
        }

        internal long Restarted
        {
            get
            {
                // Reads the count at offset 24 that ReportMatch and TestIndexOf change.
                return MergeResult.FindValueIndex(this.Startpoint, 24);
            }
        }

        /// <summary>
        /// A null argument returns -1, so this record sorts before null. Otherwise records order by
        /// StartVC, then by bytes 2 to 17 one at a time, then by the tail through WriteRsrc. The
        /// cast requires the argument to be a Negotiator whenever the StartVC values match. For
        /// example, with equal StartVC and a first difference at byte 5 of 0x10 against 0x20, the
        /// result is -1.
        /// </summary>
        internal override int BlockCreate(VenuePage IsEndTag)
        {
            if (IsEndTag == null) return -1;
            if (StartVC < IsEndTag.StartVC) return -1;
            if (StartVC > IsEndTag.StartVC) return 1;

            Negotiator Other = (Negotiator)IsEndTag;
            for (int i = 2; i < 18; i++)
            {
                if (Startpoint[i] < Other.Startpoint[i]) return -1;
                if (Startpoint[i] > Other.Startpoint[i]) return 1;
            }

            return WriteRsrc(Startpoint, Other.Startpoint);
        }

        /// <summary>
        /// Compares from 36 plus CustomMapper's byte 33 to the end of CustomMapper, which skips the
        /// fixed part and the variable section. Disposition is read at the same positions, so it
        /// must be at least as long. Equal tails return 0.
        /// </summary>
        static int WriteRsrc(byte[] CustomMapper, byte[] Disposition)
        {
            for (int i = 36 + PeekLast(CustomMapper); i < CustomMapper.Length; i++)
            {
                if (CustomMapper[i] < Disposition[i]) return -1;
                if (CustomMapper[i] > Disposition[i]) return 1;
            }

            return 0;
        }

        /// <summary>
        /// The size check requires 36 + byte 33 + stream length + SessionMode to equal StartVC, or
        /// ErrInternal is thrown. For example, byte 33 = 0, SessionMode = 8 and a 100-byte stream
        /// need StartVC 144, with Jobtype written at 36 and the stream at 44. Byte 33 is read again
        /// after IntoKeyword is copied, so the write offsets use the header's value.
        /// </summary>
        internal void GetAge(byte[] IntoKeyword, OAuthToken PublicBlobName, System.IO.Stream DBProvider)
        {
            if (36 + PeekLast(this.Startpoint) + DBProvider.Length + PublicBlobName.SessionMode != this.StartVC) XlsMessages.ThrowException(XlsErr.ErrInternal);
            IntoKeyword.CopyTo(this.Startpoint, 0);
            PublicBlobName.Jobtype.CopyTo(this.Startpoint, 36 + PeekLast(this.Startpoint));
            // Reads exactly DBProvider.Length bytes, the amount the size check counted.
            Sh.Read(DBProvider, this.Startpoint, 36 + checked((int)PeekLast(this.Startpoint)) + PublicBlobName.SessionMode, (int)DBProvider.Length);
            this.DefaultAccept = this.StartVC;
        }

        internal void TrySettingId(System.IO.Stream DefaultAccents, out TXlsImgType MediaBlocks)
        {
            GetClassLayout(this.Startpoint, DefaultAccents, out MediaBlocks);
        }

        internal TXlsImgType ReplaceWhere()
        {
            return GetCurrentOp(this.Startpoint);
        }

        /// <summary>
        /// The image data starts at 36 plus byte 33, and the type taken from byte 0 decides how
        /// much more CopyValue skips.
        /// </summary>
        public static void GetClassLayout(byte[] IsRecurContext, System.IO.Stream AllPlans, out TXlsImgType TopIntentScore)
        {
            TopIntentScore = GetCurrentOp(IsRecurContext);
            CopyValue(IsRecurContext, checked(36 + (int)PeekLast(IsRecurContext)), AllPlans, TopIntentScore);
        }

        static byte PeekLast(byte[] OnOverflow)
        {
            return OnOverflow[33];
        }

        /// <summary>
        /// Values outside the seven cases yield Unknown. Pict is never produced here, although
        /// CopyValue has a case for it.
        /// </summary>
        static TXlsImgType GetCurrentOp(byte[] NumberOfHits)
        {
            switch ((LeafChar)NumberOfHits[0])
            {
                case LeafChar.Dragging: return TXlsImgType.Emf;
                case LeafChar.Validator: return TXlsImgType.Wmf;
                case LeafChar.RouteValues: return TXlsImgType.Jpeg;
                case LeafChar.ConstantField: return TXlsImgType.Png;
                case LeafChar.XmlnsNamespace: return TXlsImgType.Bmp;
                case LeafChar.HalfAutomatic: return TXlsImgType.Gif;
                case LeafChar.SendPort: return TXlsImgType.Tiff;
                default:
                    return TXlsImgType.Unknown;
            }
        }

        /// <summary>
        /// Does nothing for a null stream. Image data starts after 8 plus 16 bytes, or 8 plus 17
        /// for Jpeg, Png, Bmp, Gif and Tiff, with 16 more when the masked value at LengthInMeters
        /// matches the constant for the type. For example, a Png at LengthInMeters 36 starts at 61,
        /// or at 77 if the masked value equals 0x6E10.
        /// </summary>
        public static void CopyValue(byte[] ItemIdPrompt, int LengthInMeters, Stream IsRetryable, TXlsImgType SchemaProvider)
        {
            if (IsRetryable == null) return;
            int MetaTagLength = 16;
            if (SchemaProvider == TXlsImgType.Jpeg || SchemaProvider == TXlsImgType.Png || SchemaProvider == TXlsImgType.Bmp ||
                SchemaProvider == TXlsImgType.Gif || SchemaProvider == TXlsImgType.Tiff)
                MetaTagLength = 17;

            int NewStreamLength = checked(LengthInMeters + 8 + MetaTagLength);

            // Dropping the low four bits means that, for example, every value from 0x6E10 to
            // 0x6E1F counts as the Png match.
            int TestRVA = MergeResult.RunAndWait(ItemIdPrompt, LengthInMeters) & 0xFFF0;
            switch (SchemaProvider)
            {
                case TXlsImgType.Emf:
                    if (TestRVA == 0x3D50)
                        NewStreamLength = checked(NewStreamLength + 16);
                    break;

                case TXlsImgType.Wmf:
                    if (TestRVA == 0x2170)
                        NewStreamLength = checked(NewStreamLength + 16);
                    break;

                case TXlsImgType.Jpeg:
                    if (TestRVA == 0x46B0 || TestRVA == 0x6E30)
                        NewStreamLength = checked(NewStreamLength + 16);
                    break;

                case TXlsImgType.Png:
                    if (TestRVA == 0x6E10)
                        NewStreamLength = checked(NewStreamLength + 16);
                    break;

                case TXlsImgType.Bmp:
                    if (TestRVA == 0x7A90)
                        NewStreamLength = checked(NewStreamLength + 16);
                    break;

                case TXlsImgType.Pict:
                    if (TestRVA == 0x5430)
                        NewStreamLength = checked(NewStreamLength + 16);
                    break;

                case TXlsImgType.Tiff:
                    if (TestRVA == 0x6E50)
                        NewStreamLength = checked(NewStreamLength + 16);
                    break;
            }

            // Bmp output gets a 14-byte header in front. Offset 2 holds 14 plus the number of
            // payload bytes, which is the total this call writes for Bmp.
            if (SchemaProvider == TXlsImgType.Bmp)
            {
                byte[] NewBmpHeader = new byte[14];
                MergeResult.EditColor(NewBmpHeader, 0, 0x4D42);
                MergeResult.DeleteStream(NewBmpHeader, 2, checked((uint)(14 + ItemIdPrompt.Length - NewStreamLength)));

                // The first payload value picks the layout of the reads below: 12 or less reads
                // offset 10, and anything larger reads offsets 12, 14 and 30.
                int BmpOfs = MergeResult.RunAndWait(ItemIdPrompt, NewStreamLength);

                int Width, BitCount;
                int CompressionType = 0;
                int Reserved = 0x4;
                if (BmpOfs <= 12)
                {
                    Width = MergeResult.RunAndWait(ItemIdPrompt, checked(NewStreamLength + 10));
                    BitCount = Width;
                    Reserved = 3;
                }
                else
                {
                    Width = MergeResult.RunAndWait(ItemIdPrompt, checked(NewStreamLength + 14));
                    CompressionType = MergeResult.RunAndWait(ItemIdPrompt, checked(NewStreamLength + 12));
                    BitCount = MergeResult.RunAndWait(ItemIdPrompt, checked(NewStreamLength + 30));
                    if (BitCount == 0 && Width < 24)
                        BitCount = Width;
                }
                // This adds Reserved × 2^BitCount to the offset. For example, BmpOfs 40, Width 8
                // and a zero at offset 30 give BitCount 8, so BmpOfs becomes 40 + 4×256 = 1064 and
                // header offset 10 receives 1078.
                if (Width < 16)
                {
                    BmpOfs = checked(BmpOfs + (Reserved * (1 << BitCount)));
                }
                else if (CompressionType != 0 && BitCount > 0)
                {
                    BmpOfs = checked(BmpOfs + (Reserved * (1 << BitCount)));
                }

                MergeResult.EditColor(NewBmpHeader, 0xa, checked(14 + BmpOfs));
                IsRetryable.Write(NewBmpHeader, 0, NewBmpHeader.Length);
            }

            // Wmf and Emf go through GetElementType, told apart by the last argument. Every other
            // type, Bmp included after its header, is copied unchanged from the data start to the
            // end of the buffer.
            if (SchemaProvider == TXlsImgType.Wmf)
            {
                TrieNode.GetElementType(ItemIdPrompt, NewStreamLength, IsRetryable, false);
            }
            else if (SchemaProvider == TXlsImgType.Emf)
            {
                TrieNode.GetElementType(ItemIdPrompt, NewStreamLength, IsRetryable, true);
            }
            else
            {
                IsRetryable.Write(ItemIdPrompt, NewStreamLength, checked(ItemIdPrompt.Length - NewStreamLength));
            }
        }
    }
}
