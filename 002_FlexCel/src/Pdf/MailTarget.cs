/*
 * Turns a raster image, a metafile or a PNG byte stream into a PDF image object and writes it out.
 * PNG input is read by UIntPrecision. Other images are either encoded as JPEG by ContaminationTest
 * or re-encoded as PNG by SetMaxAge and then read the same way. Both paths fill the same fields:
 * pixel data, size, bit depth, colour space, filter, decode parameters and optional mask data.
 * Callers then use LiteralTest to write the name and obtain object numbers, FloatToInteger to
 * paint the image, and VariadicArgs2 to emit the image stream and any second mask stream.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

using TByte = System.Byte;


namespace FlexCel.Pdf
{
    internal class MailTarget : IComparable
    {
        /// <summary>
        /// Transparent colour packed with red in the low byte, green in the next and blue in the
        /// third; -1 skips the colour-key mask built in ContaminationTest.
        /// </summary>
        private long NextInAEL;
        /// <summary>
        /// Bytes written as the main image stream: a copied or re-encoded JPEG, or the data
        /// produced by TPdfPng on the PNG path.
        /// </summary>
        private byte[] Additive;

        private byte[] PoolDisposed; //Null unless mask.
        #region Variables calculated by constructor
        /// <summary>
        /// Data for the secondary grayscale stream; only set on the PNG path when the constructor's
        /// Resize flag is true, and its presence decides whether a second stream is written.
        /// </summary>
        private byte[] XamlNamespace;
        private string Namespace;
        /// <summary>
        /// Index appended to the image name prefix, both where the name is declared and where it is
        /// painted.
        /// </summary>
        private int Rights;
        /// <summary>
        /// Object numbers of the main and secondary streams; they stay 0 until LiteralTest obtains
        /// them.
        /// </summary>
        private int ToggleButton;
        private int AssemblyLists;
        private int RandomLock;
        private int DbPathJson;
        /// <summary>
        /// Bits per component of the main stream; the JPEG path always uses 8.
        /// </summary>
        private int NewAlias;
        /// <summary>
        /// Mask array written under the Mask key, or null when there is no colour-key transparency.
        /// </summary>
        private string Senders;
        private string MinusAssign;
        /// <summary>
        /// Decode parameters for the main stream, with EnvVar2Value holding those of the secondary
        /// stream; both stay null on the JPEG path.
        /// </summary>
        private string IfRange;
        private string EnvVar2Value;
        #endregion
        /// <summary>
        /// Rights and NextInAEL are stored before branching because ContaminationTest reads
        /// NextInAEL. MyCookie may be null when Disposed is given; an image decoded here is
        /// disposed in the finally block, while a caller's image is left alone.
        /// </summary>
        public MailTarget(TUIImage MyCookie, int MethodTable, Stream Disposed, long TextWrapping, bool IsWin32, bool Resize, TUIRectangle CurrentVersion)
        {
            Rights = MethodTable;
            NextInAEL = TextWrapping;
            Senders = null;
            XamlNamespace = null;

            //PNG
            if (Disposed != null && TPdfPng.LookupBlock(Disposed))
            {
                // Rewinds so the PNG reader starts at the first byte, whatever position the check
                // left behind.
                Disposed.Position = 0;
                UIntPrecision(Disposed, Resize);
                return;
            }

            TUIImage image = MyCookie;
            try
            {
                if (MyCookie == null && Disposed != null)
                {
                    Disposed.Position = 0;
                    image = TUIImage.FromStream(Disposed);
                }

                // IsWin32 forces JPEG (DCT) output even for non-JPEG sources; otherwise only JPEG
                // sources take that path.
                if (IsWin32 || image.RawFormat == TXlsImgType.Jpeg)
                {
                    ContaminationTest(image, Disposed, CurrentVersion);
                }
                else
                {
                    SetMaxAge(image, Resize, CurrentVersion);
                }
            }
            finally
            {
                if (image != null && !ReferenceEquals(image, MyCookie)) image.Dispose();
            }
        }

        /// <summary>
        /// Re-encodes the image as PNG in memory and then parses it as a PNG stream, so non-JPEG
        /// images share one code path.
        /// </summary>
        private void SetMaxAge(TUIImage CurrentType, bool HasGetHashCode, TUIRectangle ReceivedEvents)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                NoLevelsTest(CurrentType, ReceivedEvents, ms, TXlsImgType.Png);
                ms.Position = 0;
                UIntPrecision(ms, HasGetHashCode);
            }
        }

        /// <summary>
        /// Metafiles are first rasterised into a temporary image using ModulePath, and that image
        /// is disposed after saving; raster images are saved as they are.
        /// </summary>
        private static void NoLevelsTest(TUIImage ResponseText, TUIRectangle ModulePath, MemoryStream ExpiresColumn, TXlsImgType DerivedPerson)
        {
            if (ResponseText.IsMetafile)
            {
                using (TUIImage temp = ResponseText.RasterMetafile(ModulePath))
                {
                    temp.Save(ExpiresColumn, DerivedPerson);
                }
            }
            else
            {
                ResponseText.Save(ExpiresColumn, DerivedPerson);
            }
        }

        ///<summary>This image can also be copied directly if it is a jpeg file.</summary>
        private void ContaminationTest(TUIImage OrderVersion, Stream LockOwners, TUIRectangle IsBsonNull)
        {
            // Only a MemoryStream holding a JPEG source is copied byte for byte. Any other source is re-encoded
            // below.
            MemoryStream sourceStream = LockOwners as MemoryStream;
            if (sourceStream != null && OrderVersion.RawFormat == TXlsImgType.Jpeg)
            {
                Additive = sourceStream.ToArray();
            }
            else
            {
                Additive = null;
            }

            // JPEG output always has 8 bits per component and no decode parameters; grayscale
            // sources keep a single channel.
            NewAlias = 8;
            IfRange = null;
            EnvVar2Value = null;

            if (OrderVersion.Is8bitGrayscale)
            {
                Namespace = KnownInfo.Handles(TPdfToken.DeviceGrayName);
            }
            else
            {
                Namespace = KnownInfo.Handles(TPdfToken.DeviceRGBName);
            }

            MinusAssign = KnownInfo.Handles(TPdfToken.DCTDecodeName);
            RandomLock = (int)OrderVersion.Width;
            DbPathJson = (int)OrderVersion.Height;

            if (Additive == null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    NoLevelsTest(OrderVersion, IsBsonNull, ms, TXlsImgType.Jpeg);
                    Additive = ms.ToArray();
                }
            }

            // Each channel gets a range of ±15 clamped to 0..255. For example, 0x00FF0A05 gives
            // red 5, green 10 and blue 255, which produces [0 20 0 25 240 255].
            if (NextInAEL != -1)
            {
                int red = (int)(NextInAEL & 0xFF);
                int green = (int)((NextInAEL >> 8) & 0xFF);
                int blue = (int)((NextInAEL >> 16) & 0xFF);

                Senders = KnownInfo.Handles(TPdfToken.OpenArray)
                    + String.Format(CultureInfo.InvariantCulture,"{0} {1} {2} {3} {4} {5}", Math.Max(red - 15, 0), Math.Min(red + 15, 255),
                    Math.Max(green - 15, 0), Math.Min(green + 15, 255),
                    Math.Max(blue - 15, 0), Math.Min(blue + 15, 255))
                    + KnownInfo.Handles(TPdfToken.CloseArray);
            }
        }

        /// <summary>
        /// Runs TPdfPng.MissingJson over the stream into a HeapNode, then copies its data, size and
        /// bit depth into the fields and builds the colour space, mask and decode parameters from
        /// the PNG colour type.
        /// </summary>
        private void UIntPrecision(Stream ExpiredMessage, bool ChunkNumber)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                HeapNode pngImg = new HeapNode(ms);

                TPdfPng.MissingJson(ExpiredMessage, pngImg);
                Additive = ms.ToArray();
                RandomLock = (int)pngImg.FlagOverride;
                DbPathJson = (int)pngImg.ConvertVisitor;
                NewAlias = pngImg.HasCancelled;
                // A bit depth of 16 is rejected.
                if (NewAlias == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

                int ColorsCount = 1;

                // Uses the PNG colour type values: 0 gray, 2 RGB, 3 palette, 4 gray with alpha, 6
                // RGB with alpha; any other value throws.
                switch ((int)pngImg.XmlMetadata)
                {
                    case 0: //Gray
                        Namespace = KnownInfo.Handles(TPdfToken.DeviceGrayName);
                        // Each transparency sample is a big-endian 16-bit value, so bytes 0x01
                        // 0x02 give 258 and the mask becomes [258 258].
                        if (pngImg.SpecialChars != null && pngImg.SpecialChars.Length >= 2)
                        {
                            Senders = KnownInfo.Handles(TPdfToken.OpenArray)
                                + String.Format(CultureInfo.InvariantCulture, "{0} {0}", (pngImg.SpecialChars[0] << 8) + pngImg.SpecialChars[1])
                                + KnownInfo.Handles(TPdfToken.CloseArray);
                        }
                        break;
                    case 2://RGB
                        Namespace = KnownInfo.Handles(TPdfToken.DeviceRGBName);
                        ColorsCount = 3;
                        // RGB transparency needs six bytes, one big-endian pair per channel, and
                        // each value becomes a min/max pair.
                        if (pngImg.SpecialChars != null && pngImg.SpecialChars.Length >= 6)
                        {
                            Senders = KnownInfo.Handles(TPdfToken.OpenArray)
                                + String.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}",
                                (pngImg.SpecialChars[0] << 8) + pngImg.SpecialChars[1],
                                (pngImg.SpecialChars[2] << 8) + pngImg.SpecialChars[3],
                                (pngImg.SpecialChars[4] << 8) + pngImg.SpecialChars[5])
                                + KnownInfo.Handles(TPdfToken.CloseArray);
                        }
                        break;
                    case 3://Indexed
                        // For palette images, HasBounds takes the pixel data, size, transparency
                        // entries and bit depth and fills pngImg.MaxCacheSize, which can later
                        // become the secondary stream.
                        Namespace = TestDBRef(pngImg.RunCount);
                        if ((pngImg.SpecialChars != null) && (pngImg.SpecialChars.Length > 0))
                        {
                            pngImg.MaxCacheSize = TPdfPng.HasBounds(this.Additive, this.RandomLock, this.DbPathJson, pngImg.SpecialChars, this.NewAlias);
                        }
                        break;
                    // Alpha types keep the default channel count for their colour space: 1 for
                    // gray, 3 for RGB.
                    case 4://GrayA
                        Namespace = KnownInfo.Handles(TPdfToken.DeviceGrayName);
                        break;
                    case 6://RGBA
                        Namespace = KnownInfo.Handles(TPdfToken.DeviceRGBName);
                        ColorsCount = 3;
                        break;
                    default:
                        PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                        break;
                }

                // When the flag is false, XamlNamespace stays null, so no secondary stream is
                // referenced or written.
                if (ChunkNumber)
                {
                    this.XamlNamespace = pngImg.MaxCacheSize;
                }
                this.PoolDisposed = pngImg.IsCommitted;
                // A nonzero RawMap is rejected after the masks are copied.
                if (pngImg.RawMap != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

                MinusAssign = KnownInfo.Handles(TPdfToken.FlateDecodeName);

                // Predictor 15 tells the reader that each row carries a PNG filter byte; Colors,
                // BitsPerComponent and Columns describe the row layout. For example, an 8-bit RGB
                // image 100 pixels wide gives Predictor 15 Colors 3 BitsPerComponent 8 Columns
                // 100.
                IfRange = KnownInfo.Handles(TPdfToken.StartDictionary)
                    + String.Format(CultureInfo.InvariantCulture, KnownInfo.Handles(TPdfToken.PredictorName) + " {0} ", 15)
                    + String.Format(CultureInfo.InvariantCulture, KnownInfo.Handles(TPdfToken.ColorsName) + " {0} ", ColorsCount)
                    + String.Format(CultureInfo.InvariantCulture, KnownInfo.Handles(TPdfToken.BitsPerComponentName) + " {0} ", NewAlias)
                    + String.Format(CultureInfo.InvariantCulture, KnownInfo.Handles(TPdfToken.ColumnsName) + " {0} ", RandomLock)
                    + KnownInfo.Handles(TPdfToken.EndDictionary);

                // The secondary stream is described as one 8-bit channel with the same width as
                // the main image.
                EnvVar2Value = KnownInfo.Handles(TPdfToken.StartDictionary)
                    + String.Format(CultureInfo.InvariantCulture, KnownInfo.Handles(TPdfToken.PredictorName) + " {0} ", 15)
                    + String.Format(CultureInfo.InvariantCulture, KnownInfo.Handles(TPdfToken.ColorsName) + " {0} ", 1)
                    + String.Format(CultureInfo.InvariantCulture, KnownInfo.Handles(TPdfToken.BitsPerComponentName) + " {0} ", 8)
                    + String.Format(CultureInfo.InvariantCulture, KnownInfo.Handles(TPdfToken.ColumnsName) + " {0} ", RandomLock)
                    + KnownInfo.Handles(TPdfToken.EndDictionary);
            }
        }

        private static string TestDBRef(byte[] IsInstance)
        {
            // The highest palette index is length/3 - 1, so a 768-byte palette gives 255; the
            // palette follows as a hex string with two uppercase digits per byte.
            string FuncName = KnownInfo.Handles(TPdfToken.OpenArray) + KnownInfo.Handles(TPdfToken.IndexedName) + " " +
                              KnownInfo.Handles(TPdfToken.DeviceRGBName) + " " + String.Format(CultureInfo.InvariantCulture, "{0}", (IsInstance.Length / 3) - 1) + " ";

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < IsInstance.Length; i++)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", IsInstance[i]));
            }

            return FuncName + "<" + sb.ToString() + ">" + KnownInfo.Handles(TPdfToken.CloseArray);
        }

        /// <summary>
        /// Object numbers are obtained only while still unassigned, so repeated calls reuse them.
        /// This must run before VariadicArgs2, which writes under these numbers.
        /// </summary>
        public void LiteralTest(GenClass RunningSince, DtoModel OAuthVersion)
        {
            BitSet.AddKeyAndValue(RunningSince, KnownInfo.Handles(TPdfToken.ImgPrefix) + Rights.ToString(CultureInfo.InvariantCulture) + " ");

            if (ToggleButton <= 0)
            {
                ToggleButton = OAuthVersion.GetCallstack();
            }

            LinearStraight.CreateModule(RunningSince, ToggleButton);

            if (XamlNamespace != null && AssemblyLists <= 0)
            {
                AssemblyLists = OAuthVersion.GetCallstack();
            }
        }

        /// <summary>
        /// Writes the same name as LiteralTest, followed by the Do token.
        /// </summary>
        public void FloatToInteger(GenClass Suspended)
        {
            BitSet.GetTextRun(Suspended, KnownInfo.Handles(TPdfToken.ImgPrefix) + Rights.ToString(CultureInfo.InvariantCulture) + " " + KnownInfo.Handles(TPdfToken.CommandDo));
        }

        /// <summary>
        /// The main stream is written first under ToggleButton; the secondary one follows under
        /// AssemblyLists only when XamlNamespace is set.
        /// </summary>
        public void VariadicArgs2(GenClass BeepCount, DtoModel Values6)
        {
            QueryImpl(BeepCount, Values6, false, this.ToggleButton);

            if (XamlNamespace != null)
            {
                QueryImpl(BeepCount, Values6, true, this.AssemblyLists);
            }
        }

        /// <summary>
        /// Writes one image object: shared Type, Subtype, Width and Height entries, then entries
        /// specific to the main or secondary stream (OptionalInt true selects secondary), then
        /// Filter and the stream bytes.
        /// </summary>
        private void QueryImpl(GenClass BlobString, DtoModel FubuRequest, bool OptionalInt, int IsPassive)
        {
            LinearStraight.RenameFile(FubuRequest, BlobString, IsPassive);
            RelationType.GetRouteInfo(BlobString);
            RelationType.MyHandler(BlobString, TPdfToken.TypeName, TPdfToken.XObjectName);
            RelationType.MyHandler(BlobString, TPdfToken.SubtypeName, TPdfToken.ImageName);
            RelationType.ClearImpl(BlobString, TPdfToken.WidthName, RandomLock);
            RelationType.ClearImpl(BlobString, TPdfToken.HeightName, DbPathJson);

            if (!OptionalInt)
            {
                RelationType.ClearImpl(BlobString, TPdfToken.BitsPerComponentName, NewAlias);
                if (XamlNamespace != null)
                {
                    // The main image refers to the secondary stream by its object number, under
                    // the key chosen by IsAccessor.
                    RelationType.TrySettingId(BlobString, IsAccessor, LinearStraight.OnClear(AssemblyLists));
                }

                if (Senders != null)
                {
                    RelationType.TrySettingId(BlobString, TPdfToken.MaskName, Senders);
                }
                RelationType.ClearImpl(BlobString, TPdfToken.LengthName, Additive.Length);
                RelationType.TrySettingId(BlobString, TPdfToken.ColorSpaceName, Namespace);
                if (IfRange != null)
                {
                    RelationType.TrySettingId(BlobString, TPdfToken.DecodeParmsName, IfRange);
                }
            }
            else
            {
                // When 1-bit mask data exists and there is no colour-key array, the secondary
                // stream is written as a stencil mask; otherwise it is written as an 8-bit
                // DeviceGray image.
                if (PoolDisposed != null && Senders == null)
                {
                    OutputJson2(BlobString);
                }
                else
                {
                    RelationType.ClearImpl(BlobString, TPdfToken.BitsPerComponentName, 8);
                    RelationType.ClearImpl(BlobString, TPdfToken.LengthName, XamlNamespace.Length);
                    RelationType.MyHandler(BlobString, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
                    if (EnvVar2Value != null)
                    {
                        RelationType.TrySettingId(BlobString, TPdfToken.DecodeParmsName, EnvVar2Value);
                    }
                }
            }

            // Both streams share one filter name.
            RelationType.TrySettingId(BlobString, TPdfToken.FilterName, MinusAssign);

            RelationType.DecompileEvent(BlobString);
            RemoveFlags.AssertConstant(BlobString);

            // The bytes chosen here follow the same branches as the header entries above them.
            if (!OptionalInt)
            {
                BlobString.CheckedResolve(Additive);
            }
            else if (PoolDisposed != null)
            {
                BlobString.CheckedResolve(PoolDisposed);
            }
            else
            {
                BlobString.CheckedResolve(XamlNamespace);
            }

            RemoveFlags.TakeShouldTake(BlobString);
            LinearStraight.ChooseNextTest(BlobString);
        }

        /// <summary>
        /// Mask when 1-bit mask data exists, otherwise SMask.
        /// </summary>
        private TPdfToken IsAccessor
        {
            get
            {
                if (PoolDisposed != null) return TPdfToken.MaskName;
                return TPdfToken.SMaskName;
            }
        }

        /// <summary>
        /// A stencil mask is written with 1 bit per component and ImageMask true, and gets no
        /// ColorSpace entry.
        /// </summary>
        private void OutputJson2(GenClass IsExtracted)
        {
            RelationType.ClearImpl(IsExtracted, TPdfToken.BitsPerComponentName, 1);
            RelationType.ClearImpl(IsExtracted, TPdfToken.LengthName, PoolDisposed.Length);
            RelationType.MyHandler(IsExtracted, TPdfToken.ImageMaskName, TPdfToken.TrueText);
        }

        /// <summary>
        /// Orders images by data length, then data bytes as unsigned values, then colour space, then
        /// transparent colour, then mask. Equal images compare as 0, which lets duplicates share one PDF
        /// object.
        /// </summary>
        public int CompareTo(object IsDecrement)
        {
            MailTarget CurrentAllocation = IsDecrement as MailTarget;
            if (CurrentAllocation == null) return 1; //We are all greater than null.

            int ReturnsString = Additive.Length.CompareTo(CurrentAllocation.Additive.Length);

            if (ReturnsString != 0)
            {
                return ReturnsString;
            }

            // The lengths are already equal, so every index is valid in both arrays.
            for (int i = 0; i < Additive.Length; i++)
            {
                int num = Additive[i].CompareTo(CurrentAllocation.Additive[i]);
                if (num != 0) return num;
            }

            ReturnsString = String.CompareOrdinal(Namespace, CurrentAllocation.Namespace);
            if (ReturnsString != 0) return ReturnsString;

            int TaskAwaiter = NextInAEL.CompareTo(CurrentAllocation.NextInAEL);
            if (TaskAwaiter != 0)
            {
                return TaskAwaiter;
            }

            // A null secondary stream sorts before a non-null one, and two nulls compare equal.
            if (XamlNamespace == null)
            {
                if (CurrentAllocation.XamlNamespace != null) return -1;
                return 0;
            }
            else
            {
                if (CurrentAllocation.XamlNamespace == null) return 1;
            }

            ReturnsString = XamlNamespace.Length.CompareTo(CurrentAllocation.XamlNamespace.Length);
            if (ReturnsString != 0)
            {
                return ReturnsString;
            }

            for (int AuthorIteratorRef = 0; AuthorIteratorRef < XamlNamespace.Length; AuthorIteratorRef++)
            {
                int at = XamlNamespace[AuthorIteratorRef].CompareTo(CurrentAllocation.XamlNamespace[AuthorIteratorRef]);
                if (at != 0) return at;
            }

            return 0;
        }
    }
}
