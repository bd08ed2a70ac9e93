/*
 * Parses GrfStateBits once, the first time any accessor taking an ExcelFile runs. An integer at
 * offset 12 selects members of three enumerations. When enough bytes exist, a length at offset 20
 * bounds a nested block from index 24, which is read into a TObjectProperties. EmitCheck copies
 * the parsed line and fill onto marker options. CecilMdbAddin computes a table-driven value over a
 * byte array, which EnterBlock compares with a stored one.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
    internal class LeafSkip : SourceFoo
    {
        #region Private Methods
        /// <summary>
        /// Distribution is set first, so a short record, or one whose reading throws, is never
        /// parsed again; each early return keeps the values set so far.
        /// </summary>
        private void ParseValuePair(ExcelFile SmtpServer)
        {
            Distribution = true;

            // With fewer than 16 bytes, NamedValue stays 0 and both flags keep their false
            // defaults.
            if (GrfStateBits.Length < 16) return;
            NamedValue = CreateMatch(12);

            // Both flags are assumed true until a parsed block shows a fill or a line style; with
            // 16 to 24 bytes they stay true and IsDelete stays null.
            InvalidSecond = true;
            Username = true;
            IsDelete = null;

            if (GrfStateBits.Length < 25) return;

            // The block length is clamped to the bytes present after index 24; a 40-byte record
            // claiming 100 bytes yields only 16 bytes read.
            int LocalList = CreateMatch(20);
            using (System.IO.Stream CachePath = new System.IO.MemoryStream(GrfStateBits, 24, Math.Min(GrfStateBits.Length - 24, LocalList)))
            {
                using (IntParser LlmReader = IntParser.GetCachePath(CachePath, false))
                {
                    LlmReader.VisitBinary();
                    GenProxy ReadCSharpPe = new GenProxy(LlmReader, SmtpServer, null, null);

                    IsDelete = new TObjectProperties();
                    IsDelete.TypeReference = new TShapeProperties();
                    IsDelete.TypeReference.ShapeOptions = new TShapeOptionList();
                    ReadCSharpPe.GetStart(IsDelete, QueryCriteria.IpLeft);

                    // InvalidSecond is true when the block gave no fill style, and Username is
                    // true when it gave no line style; AppendResults and MoveThumb report these
                    // values.
                    InvalidSecond = (IsDelete.ShapeFill == null || IsDelete.ShapeFill.FillStyle == null);
                    Username = (IsDelete.PtMaxPosition == null || IsDelete.PtMaxPosition.LineStyle == null);
                }
            }
        }

        #endregion

        public LeafSkip(int HasFiles, byte[] StartYear, BindingInit ContinueToken)
            : base(HasFiles, StartYear, ContinueToken)
        {
        }

        bool Distribution = false;
        internal int NamedValue;
        bool InvalidSecond = false;
        bool Username = false;
        TObjectProperties IsDelete = null;

        public TimerScheduler BuildAttribute(ExcelFile TestClient)
        {
            // NamedValue is 0 when the record was shorter than 16 bytes, which gives ProgramStart;
            // unrecognised values give Neutral.
            if (!Distribution) ParseValuePair(TestClient);
            switch (NamedValue)
            {
                case 0:
                    return TimerScheduler.ProgramStart;

                case 1:
                    return TimerScheduler.ShowToDo;


                default:
                    return TimerScheduler.Neutral;
            }
        }
        public ReloadBehavior DoNotLog(ExcelFile CanTransform)
        {
            // Values 0 to 3 each map to their own member; anything else, including negatives, maps
            // to Bufbak.
            if (!Distribution) ParseValuePair(CanTransform);
            switch (NamedValue)
            {
                case 0:
                    return ReloadBehavior.InstanceField;

                case 1:
                    return ReloadBehavior.InEqualityRole;

                case 2:
                    return ReloadBehavior.InvalidMarker;

                case 3:
                    return ReloadBehavior.EventCreated;


                default:
                    return ReloadBehavior.Bufbak;
            }
        }
        public ComplexEntity DoLoadList(ExcelFile FormatMessage)
        {
            if (!Distribution) ParseValuePair(FormatMessage);
            switch (NamedValue)
            {
                case 0:
                    return ComplexEntity.DocKey;

                case 1:
                    return ComplexEntity.EscapePressed;

                case 2:
                    return ComplexEntity.DomainToken;

                case 3:
                    return ComplexEntity.ExternKeyword;

                default:
                    return ComplexEntity.GotoStatements;
            }
        }
        public bool AppendResults(ExcelFile CurrentSchemas)
        {
            if (!Distribution) ParseValuePair(CurrentSchemas);
            return InvalidSecond;
        }
        public bool MoveThumb(ExcelFile UserStateId)
        {
            if (!Distribution) ParseValuePair(UserStateId);
            return Username;
        }
        public TObjectProperties GivenAssetPath(ExcelFile CultureNames)
        {
            if (!Distribution) ParseValuePair(CultureNames);
            return IsDelete;
        }

        /// <summary>
        /// GivenAssetPath triggers parsing; a null IsDelete, PtMaxPosition or LineStyle yields
        /// null.
        /// </summary>
        internal TLineStyle SetPassword(ExcelFile NewEventStatus)
        {
            if (GivenAssetPath(NewEventStatus) == null) return null;

            if (IsDelete.PtMaxPosition == null) return null;
            if (IsDelete.PtMaxPosition.LineStyle == null) return null;
            return IsDelete.PtMaxPosition.LineStyle;
        }

        /// <summary>
        /// Unlike SetPassword, this does not return a stored style; it asks Readable for its fill
        /// through GetFill with the workbook.
        /// </summary>
        internal TFillStyle UniqueElements(ExcelFile IsCharSetAuto)
        {
            if (GivenAssetPath(IsCharSetAuto) == null) return null;
            if (IsDelete.Readable == null) return null;
            return IsDelete.Readable.GetFill(IsCharSetAuto);
        }

        /// <summary>
        /// Applies the parsed line style and then the fill to DeclaredKeys; a null target or an
        /// unparsed object leaves it untouched.
        /// </summary>
        internal void EmitCheck(ChartSeriesMarkerOptions DeclaredKeys, ExcelFile SUCCEEDED)
        {
            if (DeclaredKeys == null) return;
            if (GivenAssetPath(SUCCEEDED) == null) return;

            if (IsDelete.PtMaxPosition != null)
            {
                TLineStyle lineStyle = SetPassword(SUCCEEDED);
                if (lineStyle != null)
                    DeclaredKeys.LineFormat = new ChartLineOptions(new TShapeLine(lineStyle != null, lineStyle));
            }

            if (IsDelete.Readable != null && IsDelete.Readable.HasFill)
            {
                // When both the existing fill and the parsed fill are blips, the existing picture
                // and its Dpi are kept, while rotation, source rectangle and fill mode come from
                // the parsed fill.
                if (DeclaredKeys.Fill != null && DeclaredKeys.Fill.FillStyleType == TFillStyleType.Blip && IsDelete.Readable.FillStyle.FillStyleType == TFillStyleType.Blip)
                {
                    TBlipFill IsArguments = (TBlipFill)IsDelete.Readable.FillStyle;
                    TBlipFill SetBody = (TBlipFill)DeclaredKeys.Fill;
                    DeclaredKeys.Fill = new TBlipFill(SetBody.Dpi, IsArguments.RotateWithShape,
                        new TBlip(SetBody.Blip.CompressionState, SetBody.Blip.PictureData, SetBody.Blip.ImageFileName, SetBody.Blip.ContentType, SetBody.Blip.FillSelection, SetBody.Blip.Address2, SetBody.Blip.OpenMethods, SetBody.Blip.SVGBlip),
                        IsArguments.SourceRect, IsArguments.FillMode);
                    return;
                }

                // In every other case with a fill, the parsed fill style replaces the current fill
                // outright.
                DeclaredKeys.Fill = IsDelete.Readable.FillStyle;
            }
        }
        /// <summary>
        /// Runs DoesFileExist over the given bytes from a start value of 0 and compares the result
        /// with the low 32 bits of TestMapByte(16).
        /// </summary>
        public bool EnterBlock(byte[] IsAbsoluteUrl)
        {
            return (CecilMdbAddin.DoesFileExist(0, IsAbsoluteUrl) == (uint)TestMapByte(16));
        }
    }

    static class CecilMdbAddin
    {
        /// <summary>
        /// For each byte, the top byte of the running value XORed with the input byte picks a table
        /// entry; the value then shifts left by 8 and is XORed with that entry. An empty array
        /// returns DBHost unchanged.
        /// </summary>
        public static uint DoesFileExist(uint DBHost, byte[] ThreadId)
        {
            uint usernameHash = DBHost;
            int index;
            for (index = 0; index < ThreadId.Length; index++)
            {
                byte key = unchecked((byte)((((long)usernameHash) ^ (ThreadId[index] << 24)) >> 24));
                usernameHash <<= 8;
                usernameHash = usernameHash ^ NeedsIndent[key];
            }
            return usernameHash;
        }

        /// <summary>
        /// Each of the 256 indexes is moved into the top byte and shifted left eight times, XORing
        /// 175 after any shift whose prior top bit was set; only the low 16 bits are stored.
        /// </summary>
        private static uint[] TestAnd()
        {
            uint[] table = new uint[256];
            uint value;
            uint temp;
            int i;
            for (value = 0; value < 256; ++value)
            {
                temp = value << 24;
                for (i = 0; i < 8; i++)
                {
                    if ((temp & 0x80000000u) != 0)
                    {
                        temp <<= 1;
                        temp ^= 175;
                    }
                    else
                    {
                        temp <<= 1;
                    }
                }
                temp &= 65535;
                table[(int)value] = temp;
            }
            return table;
        }
        static readonly uint[] NeedsIndent = TestAnd();
    }
}
