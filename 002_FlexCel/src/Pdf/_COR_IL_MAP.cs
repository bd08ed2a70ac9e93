/*
 * Prepares a picture for a PDF image XObject and writes it. The constructor routes the input to
 * one of two loaders. LoadFromArray parses PNG data into Flate bytes plus colour space, predictor
 * parameters and transparency; LoadFromTempFile keeps or produces JPEG bytes for DCTDecode.
 * VerifyInternal writes the resource name and reserves object numbers for the image and its mask,
 * so it must run before ToHttpUrl. ToHttpUrl writes the image object and, when alpha exists, a
 * second mask object. CompareTo lets identical images be recognised.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class _COR_IL_MAP : System.IComparable
    {
        /// <summary>
        /// Encoded image bytes written as the main object's stream; their length is the Length
        /// entry.
        /// </summary>
        byte[] IndentChar;
        /// <summary>
        /// Index appended to the image name prefix in content streams and resources.
        /// </summary>
        int SignalReset;
        /// <summary>
        /// Image width in pixels.
        /// </summary>
        int Exists;
        /// <summary>
        /// Image height in pixels.
        /// </summary>
        int SavedLocation;
        /// <summary>
        /// Bits per component; 16 is refused for PNG input, and the JPEG path sets 8.
        /// </summary>
        int TaggerFactory;

        /// <summary>
        /// ColorSpace value of the image.
        /// </summary>
        string ForceNewLine;
        /// <summary>
        /// Filter value, given to both the image and its mask.
        /// </summary>
        string DRightToLeft;
        /// <summary>
        /// DecodeParms for the image; null on the JPEG path.
        /// </summary>
        string FixedTo;
        /// <summary>
        /// DecodeParms for the 8-bit alpha mask.
        /// </summary>
        string StartLine;
        /// <summary>
        /// Mask array for colour-key transparency; null when there is none.
        /// </summary>
        string CronEx;
        /// <summary>
        /// Alpha bytes for the mask object; null when no alpha is kept.
        /// </summary>
        byte[] Running;
        /// <summary>
        /// When set, the image points to its mask with Mask instead of SMask, and these bytes
        /// become the mask stream.
        /// </summary>
        byte[] SassCompiler;
        /// <summary>
        /// Colour key packed with red in the low byte, or -1 for none; CompareTo also uses it.
        /// </summary>
        readonly long AllowMutiple;
        /// <summary>
        /// Object number of the image, taken on the first VerifyInternal.
        /// </summary>
        int OtherMethods;
        /// <summary>
        /// Object number of the mask object, taken only when alpha bytes exist.
        /// </summary>
        int EventId;

        public _COR_IL_MAP(FlexCel.Core.TUIImage OldPlan, int EscChar, System.IO.Stream FieldSelection, long FullNames, bool FloatProperty, bool LogFile, FlexCel.Core.TUIRectangle OtherIds)
        {
            SignalReset = EscChar;

            CronEx = null;
            Running = null;
            AllowMutiple = FullNames;

            // Input that TPdfPng.CancelAll accepts is parsed straight from the stream, without
            // decoding it into a TUIImage.
            if (FieldSelection != null && TPdfPng.CancelAll(FieldSelection))
            {
                FieldSelection.Position = 0;
                LoadFromArray(FieldSelection, LogFile);
                return;
            }

            FlexCel.Core.TUIImage persAlert = OldPlan;

            try
            {
                // With no image given, one is decoded from the stream. The finally block disposes
                // it, but never the caller's image.
                if (OldPlan == null && FieldSelection != null)
                {
                    FieldSelection.Position = 0;
                    persAlert = FlexCel.Core.TUIImage.FromStream(FieldSelection);
                }

                // JPEG sources, or any source when FloatProperty is set, take the JPEG path;
                // everything else is saved as PNG and parsed by LoadFromArray.
                if (FloatProperty || persAlert.RawFormat == FlexCel.Core.TXlsImgType.Jpeg)
                {
                    LoadFromTempFile(persAlert, FieldSelection, OtherIds);
                }
                else
                {
                    ReadNumber(persAlert, LogFile, OtherIds);
                }
            }
            finally
            {
                if (persAlert != null && persAlert != OldPlan) persAlert.Dispose();
            }
        }

        /// <summary>
        /// Re-encodes the picture as PNG in memory, so non-JPEG sources end in the same loader as
        /// direct PNG input.
        /// </summary>
        private void ReadNumber(FlexCel.Core.TUIImage SqlDbType, bool Multiply, FlexCel.Core.TUIRectangle AnotherThing)
        {
            using (System.IO.MemoryStream DeclareGlobTask = new System.IO.MemoryStream())
            {
                ConvertToSupportedFormat(SqlDbType, AnotherThing, DeclareGlobTask, FlexCel.Core.TXlsImgType.Png);
                DeclareGlobTask.Position = 0;
                LoadFromArray(DeclareGlobTask, Multiply);
            }
        }

        /// <summary>
        /// Metafiles are first rasterised to the given rectangle, and that temporary bitmap is
        /// disposed after saving.
        /// </summary>
        private static void ConvertToSupportedFormat(FlexCel.Core.TUIImage FriendlyDate, FlexCel.Core.TUIRectangle VersionMinor, System.IO.MemoryStream RuntimeVersion, FlexCel.Core.TXlsImgType HeadRevision)
        {
            if (FriendlyDate.IsMetafile)
            {
                using (FlexCel.Core.TUIImage trashCan = FriendlyDate.RasterMetafile(VersionMinor))
                {
                    trashCan.Save(RuntimeVersion, HeadRevision);
                }
            }
            else
            {
                FriendlyDate.Save(RuntimeVersion, HeadRevision);
            }
        }

        private void LoadFromTempFile(FlexCel.Core.TUIImage MockDatabase, System.IO.Stream AppVirtualPath, FlexCel.Core.TUIRectangle PreviousChar)
        {
            // A JPEG in a MemoryStream is embedded as-is; anything else is encoded again
            // as JPEG below.
            System.IO.MemoryStream eraser = AppVirtualPath as System.IO.MemoryStream;

            if (eraser != null && MockDatabase.RawFormat == FlexCel.Core.TXlsImgType.Jpeg)
            {
                IndentChar = eraser.ToArray();
            }
            else
            {
                IndentChar = null;
            }
            // This path always writes 8 bits per component and no DecodeParms.
            TaggerFactory = 8;
            FixedTo = null;
            StartLine = null;
            // 8-bit grayscale pictures keep a single channel; all others use DeviceRGB.
            if (MockDatabase.Is8bitGrayscale)
            {
                ForceNewLine = ConfirmOrder.GetResolver(TPdfToken.DeviceGrayName);
            }
            else
            {
                ForceNewLine = ConfirmOrder.GetResolver(TPdfToken.DeviceRGBName);
            }
            DRightToLeft = ConfirmOrder.GetResolver(TPdfToken.DCTDecodeName);

            Exists = (int)MockDatabase.Width;
            SavedLocation = (int)MockDatabase.Height;

            if (IndentChar == null)
            {
                using (System.IO.MemoryStream FormatColumn = new System.IO.MemoryStream())
                {
                    ConvertToSupportedFormat(MockDatabase, PreviousChar, FormatColumn, FlexCel.Core.TXlsImgType.Jpeg);
                    IndentChar = FormatColumn.ToArray();
                }
            }
            // Each channel gets a range of plus or minus 15, clamped to 0..255. For 0x0000FF the
            // ranges are 240 255 0 15 0 15.
            if (AllowMutiple != -1)
            {
                int r = (int)(AllowMutiple & 0xFF);
                int g = (int)((AllowMutiple >> 8) & 0xFF);
                int b = (int)((AllowMutiple >> 16) & 0xFF);
                CronEx = ConfirmOrder.GetResolver(TPdfToken.OpenArray) +
                    string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Math.Max(r - 15, 0), Math.Min(r + 15, 255), Math.Max(g - 15, 0), Math.Min(g + 15, 255), Math.Max(b - 15, 0), Math.Min(b + 15, 255)) + ConfirmOrder.GetResolver(TPdfToken.CloseArray);
            }
        }

        /// <summary>
        /// Runs the parser into a memory stream whose bytes become the image data, then reads size,
        /// bit depth, colour type and transparency from the parser's results.
        /// </summary>
        private void LoadFromArray(System.IO.Stream Enabled, bool IntValues)
        {
            using (System.IO.MemoryStream ReferenceFlags = new System.IO.MemoryStream())
            {
                Interface s = new Interface(ReferenceFlags);
                TPdfPng.HandleSkip(Enabled, s);


                IndentChar = ReferenceFlags.ToArray();
                Exists = (int)s.NextLabelIndex;
                SavedLocation = (int)s.Points;
                TaggerFactory = s.TagSet;
                // 16-bit samples are refused before any colour-space work.
                if (TaggerFactory == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

                // Colors in DecodeParms: 3 for RGB and RGBA, otherwise 1.
                int BytesPerPixel = 1;
                switch (s.HasWin32Caret)
                {
                    case 0: //Grayscale
                        ForceNewLine = ConfirmOrder.GetResolver(TPdfToken.DeviceGrayName);
                        // A gray colour key is two big-endian bytes used as both ends of the
                        // range; bytes 0x01 0x02 give "258 258".
                        if (s.FAddrTaken != null && s.FAddrTaken.Length >= 2)
                            CronEx = ConfirmOrder.GetResolver(TPdfToken.OpenArray) +
                                string.Format(CultureInfo.InvariantCulture, "{0} {0}", (s.FAddrTaken[0] << 8) + s.FAddrTaken[1]) + ConfirmOrder.GetResolver(TPdfToken.CloseArray);
                        break;
                    case 2: //RGB
                        ForceNewLine = ConfirmOrder.GetResolver(TPdfToken.DeviceRGBName);
                        BytesPerPixel = 3;
                        // Six bytes give three big-endian values, each repeated as a min and max
                        // pair.
                        if (s.FAddrTaken != null && s.FAddrTaken.Length >= 6)
                            CronEx = ConfirmOrder.GetResolver(TPdfToken.OpenArray) +
                                string.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", (s.FAddrTaken[0] << 8) + s.FAddrTaken[1], (s.FAddrTaken[2] << 8) + s.FAddrTaken[3], (s.FAddrTaken[4] << 8) + s.FAddrTaken[5]) + ConfirmOrder.GetResolver(TPdfToken.CloseArray);
                        break;
                    case 3: //Indexed
                        ForceNewLine = GetRedirect(s.SetOnly);
                        // For indexed images, the transparency bytes become an alpha mask built by
                        // TPdfPng.OutlineType from the pixel data, size and bit depth, instead of
                        // a Mask array.
                        if (s.FAddrTaken != null && s.FAddrTaken.Length != 0)
                        {
                            s.Snapshots = TPdfPng.OutlineType(IndentChar, Exists, SavedLocation, s.FAddrTaken, TaggerFactory);
                        }
                        break;
                    case 4: //Grayscale Alpha
                        ForceNewLine = ConfirmOrder.GetResolver(TPdfToken.DeviceGrayName);
                        break;
                    case 6: //RGBA
                        ForceNewLine = ConfirmOrder.GetResolver(TPdfToken.DeviceRGBName);
                        BytesPerPixel = 3;
                        break;
                    default:
                        PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                        break;
                }

                // Alpha is kept only when the caller asks for it; without it, no mask object is
                // written.
                if (IntValues) Running = s.Snapshots;
                SassCompiler = s.RemoveAccessor;
                if (s.SpySettings != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage); //No interlace support.
                DRightToLeft = ConfirmOrder.GetResolver(TPdfToken.FlateDecodeName);
                // Predictor 15 with Colors, BitsPerComponent and Columns lets a reader undo the
                // per-row filtering. A 100-pixel RGB image at 8 bits gives Colors 3,
                // BitsPerComponent 8 and Columns 100.
                FixedTo = ConfirmOrder.GetResolver(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, ConfirmOrder.GetResolver(TPdfToken.PredictorName) + " {0} ", 15) +
                    string.Format(CultureInfo.InvariantCulture, ConfirmOrder.GetResolver(TPdfToken.ColorsName) + " {0} ", BytesPerPixel) +
                    string.Format(CultureInfo.InvariantCulture, ConfirmOrder.GetResolver(TPdfToken.BitsPerComponentName) + " {0} ", TaggerFactory) +
                    string.Format(CultureInfo.InvariantCulture, ConfirmOrder.GetResolver(TPdfToken.ColumnsName) + " {0} ", Exists) +
                    ConfirmOrder.GetResolver(TPdfToken.EndDictionary);

                // The alpha mask uses the same predictor, but with one 8-bit channel.
                StartLine = ConfirmOrder.GetResolver(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, ConfirmOrder.GetResolver(TPdfToken.PredictorName) + " {0} ", 15) +
                    string.Format(CultureInfo.InvariantCulture, ConfirmOrder.GetResolver(TPdfToken.ColorsName) + " {0} ", 1) +
                    string.Format(CultureInfo.InvariantCulture, ConfirmOrder.GetResolver(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
                    string.Format(CultureInfo.InvariantCulture, ConfirmOrder.GetResolver(TPdfToken.ColumnsName) + " {0} ", Exists) +
                    ConfirmOrder.GetResolver(TPdfToken.EndDictionary);
            }
        }

        /// <summary>
        /// Builds an Indexed colour space over DeviceRGB with the palette as hex. The highest index
        /// is entries minus one, so a 6-byte palette gives 1 and 12 hex digits.
        /// </summary>
        private static string GetRedirect(byte[] HttpGone)
        {
            string s = ConfirmOrder.GetResolver(TPdfToken.OpenArray) + ConfirmOrder.GetResolver(TPdfToken.IndexedName) + " " + ConfirmOrder.GetResolver(TPdfToken.DeviceRGBName)
                + " " + string.Format(CultureInfo.InvariantCulture, "{0}", HttpGone.Length / 3 - 1) + " ";

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < HttpGone.Length; i++)
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", HttpGone[i]));

            return s + "<" + sb.ToString() + ">" + ConfirmOrder.GetResolver(TPdfToken.CloseArray);
        }

        /// <summary>
        /// Writes the name with a trailing space, then the image's object number, taking a number
        /// on first use. A mask number is taken only when alpha bytes exist; a value of zero or
        /// less means not yet assigned.
        /// </summary>
        public void VerifyInternal(LazyInit MaximumItems, CustomProfile1 Sensitive)
        {
            VBLexer.TestSelectMany(MaximumItems, ConfirmOrder.GetResolver(TPdfToken.ImgPrefix) + SignalReset.ToString(CultureInfo.InvariantCulture) + " ");
            if (OtherMethods <= 0) OtherMethods = Sensitive.RouteResolver();
            SymWriter.GetLookupName(MaximumItems, OtherMethods);
            if (Running != null && EventId <= 0) EventId = Sensitive.RouteResolver();
        }

        /// <summary>
        /// Writes the operator that paints this image by name in a content stream.
        /// </summary>
        public void FindCandidates(LazyInit GrantType)
        {
            VBLexer.OnErrorMethod(GrantType, ConfirmOrder.GetResolver(TPdfToken.ImgPrefix) + SignalReset.ToString(CultureInfo.InvariantCulture) + " " + ConfirmOrder.GetResolver(TPdfToken.CommandDo));
        }

        /// <summary>
        /// Writes the main image first, then the mask when alpha exists, each under the number
        /// VerifyInternal assigned.
        /// </summary>
        public void ToHttpUrl(LazyInit ThisName, CustomProfile1 InputType)
        {
            RestartEvery(ThisName, InputType, false, OtherMethods);
            if (Running != null)
            {
                RestartEvery(ThisName, InputType, true, EventId);
            }
        }

        /// <summary>
        /// Writes one image object: DBProvider false writes the picture, true writes its mask. The
        /// picture refers to the mask only when alpha bytes exist, under the key FinallyToken
        /// chooses.
        /// </summary>
        private void RestartEvery(LazyInit ExtraData, CustomProfile1 Configurates, bool DBProvider, int MergePolicy)
        {
            SymWriter.ExpectedLength(Configurates, ExtraData, MergePolicy);

            DelayedOption.VisitChildren(ExtraData);
            DelayedOption.YahooFinance(ExtraData, TPdfToken.TypeName, TPdfToken.XObjectName);
            DelayedOption.YahooFinance(ExtraData, TPdfToken.SubtypeName, TPdfToken.ImageName);
            DelayedOption.FindTool(ExtraData, TPdfToken.WidthName, Exists);
            DelayedOption.FindTool(ExtraData, TPdfToken.HeightName, SavedLocation);
            if (!DBProvider)
            {
                DelayedOption.FindTool(ExtraData, TPdfToken.BitsPerComponentName, TaggerFactory);
                if (Running != null)
                {
                    DelayedOption.Within(ExtraData, FinallyToken, SymWriter.ScheduleJobs(EventId));
                }
                if (CronEx != null)
                {
                    DelayedOption.Within(ExtraData, TPdfToken.MaskName, CronEx);
                }
                DelayedOption.FindTool(ExtraData, TPdfToken.LengthName, IndentChar.Length);
                DelayedOption.Within(ExtraData, TPdfToken.ColorSpaceName, ForceNewLine);

                if (FixedTo != null)
                {
                    DelayedOption.Within(ExtraData, TPdfToken.DecodeParmsName, FixedTo);
                }
            }
            else
            {
                // Mask bytes without a colour key become a 1-bit image mask; otherwise the mask is
                // an 8-bit DeviceGray image with the alpha predictor parameters.
                if (SassCompiler != null && CronEx == null)
                {
                    TryMasterJoin(ExtraData);
                }
                else
                {
                    DelayedOption.FindTool(ExtraData, TPdfToken.BitsPerComponentName, 8);
                    DelayedOption.FindTool(ExtraData, TPdfToken.LengthName, Running.Length);
                    DelayedOption.YahooFinance(ExtraData, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);

                    if (StartLine != null)
                    {
                        DelayedOption.Within(ExtraData, TPdfToken.DecodeParmsName, StartLine);
                    }
                }
            }
            // Both the picture and its mask get the same Filter value.
            DelayedOption.Within(ExtraData, TPdfToken.FilterName, DRightToLeft);
            DelayedOption.CloneContext(ExtraData);

            BsonChunk.ReadInt16(ExtraData);
            // Stream bytes are the image data for the picture; for the mask they are the
            // SassCompiler bytes when set, else the alpha bytes.
            if (!DBProvider)
            {
                ExtraData.RemoveFolding(IndentChar);
            }
            else
            {
                if (SassCompiler != null)
                {
                    ExtraData.RemoveFolding(SassCompiler);
                }
                else
                {
                    ExtraData.RemoveFolding(Running);
                }
            }
            BsonChunk.BogusReturn(ExtraData);
            SymWriter.CreateTagSpans(ExtraData);
        }

        /// <summary>
        /// Key the picture uses to point at its mask object.
        /// </summary>
        private TPdfToken FinallyToken
        {
            get
            {
                if (SassCompiler != null)
                    return TPdfToken.MaskName;

                return TPdfToken.SMaskName;
            }
        }
        /// <summary>
        /// Writes a 1-bit mask with ImageMask true; no ColorSpace is written on this path.
        /// </summary>
        private void TryMasterJoin(LazyInit ImplicitAuth)
        {
            DelayedOption.FindTool(ImplicitAuth, TPdfToken.BitsPerComponentName, 1);
            DelayedOption.FindTool(ImplicitAuth, TPdfToken.LengthName, SassCompiler.Length);

            DelayedOption.YahooFinance(ImplicitAuth, TPdfToken.ImageMaskName, TPdfToken.TrueText);
        }
        /// <summary>
        /// Compares image bytes, colour space, colour key and alpha, so identical pictures can be embedded only
        /// once.
        /// </summary>
        public int CompareTo(object ReadState)
        {
            // Anything that is not a _COR_IL_MAP, including null, yields 1.
            _COR_IL_MAP s = ReadState as _COR_IL_MAP;
            if (s == null) return 1;

            // Lengths are compared first, so the loop stays inside both arrays.
            int result = IndentChar.Length.CompareTo(s.IndentChar.Length);
            if (result != 0) return result;

            for (int i = 0; i < IndentChar.Length; i++)
            {
                result = IndentChar[i].CompareTo(s.IndentChar[i]);
                if (result != 0) return result;
            }

            result = String.CompareOrdinal(ForceNewLine, s.ForceNewLine);
            if (result != 0) return result;

            result = AllowMutiple.CompareTo(s.AllowMutiple);
            if (result != 0) return result;

            // An image without alpha ranks before one with alpha, and two without alpha are equal
            // at this point.
            if (Running == null)
            {
                if (s.Running != null) return -1;
                return 0;
            }

            if (s.Running == null) return 1;
            result = Running.Length.CompareTo(s.Running.Length);
            if (result != 0) return result;

            for (int i = 0; i < Running.Length; i++)
            {
                result = Running[i].CompareTo(s.Running[i]);
                if (result != 0) return result;
            }

            return 0;
        }
    }
}
