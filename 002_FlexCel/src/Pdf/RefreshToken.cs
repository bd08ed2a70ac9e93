/*
 * Writes a composite (Type0) font and turns text into two-byte codes. Each code is recorded
 * through Substitute2 in NotFound (character mapping) and EmptyRecords (widths). Strings carrying
 * shaping data (DbBinaryType) go through RestClient when Creating allows it; ConvertPath then
 * splits the shaped glyphs into runs wherever positioning changes. Other strings go to
 * GoToNextNode. IsToken must run before DELETE: it reserves the object ids that DELETE uses to
 * write the Type0 dictionary, the CIDFont dictionary, the ToUnicode stream with its length, and
 * the descriptor through PerformPaste.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class RefreshToken : LeafNestTypeEx
    {
        #region Variables
        /// <summary>
        /// Collects code-to-character pairs; its text forms the ToUnicode stream body when
        /// ActualSmtpHost.Primitive is null.
        /// </summary>
        private NullAstType NotFound;

        private int HttpMethod;      //FontDescriptor indirect Reference
        private int Ldexception;            //DescendantFonts indirect Reference

        private int Require;          //ToUnicode reference
        private int RevealImage;          //ToUnicode stream length indirect reference
        /// <summary>
        /// IteratorClass and NamesBuilder are reserved only when WordSpan is true and are passed on
        /// to PerformPaste.
        /// </summary>
        private int IteratorClass;
        private int NamesBuilder;
        /// <summary>
        /// Collects code-to-width pairs, later written as the DW and W entries by TryCombine.
        /// </summary>
        private GsaslException EmptyRecords;
        private bool WordSpan;

        #endregion

        #region Constructors
        public RefreshToken(TUIFont tf, int w, TFontSubset subset, bool rtl, bool ek, TPairValueRecordComparer serverRole, TUIFontStyle aq, OAuthWorkflow readOnly)
            : base(tf, w, rtl, ek, serverRole, aq, readOnly)
        {
            EmptyRecords = new GsaslException();
            NotFound = new NullAstType(); 
            // WordSpan is true only for TFontSubset.Subset; it adds two ids in IsToken and is
            // passed to TestId and PerformPaste.
            WordSpan = subset == TFontSubset.Subset;
        }
        #endregion

        private static string GetDefinition()
        {
            return BarResolver.GetMethodInfo(TPdfToken.IdentityHName);
        }

        /// <summary>
        /// Stores the low 16 bits of w big-endian at i and i+1; w = 0x0123 gives 0x01, 0x23, and
        /// any higher bits are dropped.
        /// </summary>
        internal static void IsAssigned(byte[] output, int i, int w)
        {
            output[i + 1] = (byte)w;
            output[i + 0] = (byte)(w >> 8);
        }

        internal override WValue WriteDouble(MvxGeoLocation ch, int start, int count, bool RightToLeft)
        {
            // Strings with no shaping data, or when Creating.AddTypeMembers() is false, skip
            // shaping and use GoToNextNode.
            if (ch.DbBinaryType == null || ch.DbBinaryType.Length <= 0 || !Creating.AddTypeMembers())
            {
                return GoToNextNode(ch, start, count, RightToLeft);
            }

            GacInterop[] Chars = CanDeserialize(ch.CommentTags, start, count);
            return ConvertPath(Chars, ch.DbBinaryType, ch.MaxBackoff);
        }

        private WValue ConvertPath(GacInterop[] chars, BsonElement[] catIndices, BsonElement[] charIndices)
        {
            RestClient glyphIndices = ImportInt(chars, catIndices, charIndices);

            // The shaping steps run on the same RestClient in this fixed order before any glyph is
            // read from it.
            glyphIndices.SetOnlyIndexer();

            AsFile(glyphIndices);

            glyphIndices.FromNewFormat();

            int start = 0;
            // Two bytes per shaped glyph, filled by Substitute2 as the loop goes.
            byte[] testHex = new byte[glyphIndices.SerializeJson * 2];

            double wstart = 0;
            double wLow = 0;
            double wHigh = 0;
            double wFAfterBaseSpace = 0;
            double wFBeforeBaseSpace = 0;

            WValue b1 = new WValue();
			{
				int j = 0;
				while (j < glyphIndices.SerializeJson)
				{
					ushort glyphIndex = glyphIndices.OddPow(j);

					//Add the code and glyph to the hex. Widths will be computed later.
					Substitute2(testHex, j * 2, glyphIndices.SetScriptSite(j), glyphIndex);
					// A glyph starts a new run when ExecuteQuery sees a position change at j, or
					// when the previous glyph's ShortValue flag is set, so the glyph after a
					// flagged one is always split off.
					bool ChangeBase = ExecuteQuery(glyphIndices, j) || (j > 0 && glyphIndices.CreateIsTrue(j - 1).ShortValue);

					if (ChangeBase)
					{
						// Skips an empty run, which would otherwise be emitted when the first
						// glyph already starts a new run.
						if (start < j)
						{
							b1.CurrentState.Add(new SendOverHttp(StreamHelpers.ReferenceClass(testHex, false, start * 2, (j - start) * 2), wLow, wHigh, wstart, wFBeforeBaseSpace, 0, wFAfterBaseSpace));
						}
						// Offsets are scaled to thousandths of IsReuseSlot; for example 205 with
						// IsReuseSlot 2048 gives about 100.1.
						wLow = glyphIndices.CreateIsTrue(j).HeaderName * 1000.0 / Creating.IsReuseSlot;
						wHigh = glyphIndices.CreateIsTrue(j).FHasSetJmp * 1000.0 / Creating.IsReuseSlot;
						wstart = 0;
						wFBeforeBaseSpace = 0;
						wFAfterBaseSpace = 0;
						start = j;
					}

					// Each glyph adds its advance width and its scaled Offset and TrampType to the
					// current run's sums, which were reset when the run began.
					wstart += Creating.ReadBinary(glyphIndex);
					wFBeforeBaseSpace += glyphIndices.CreateIsTrue(j).Offset * 1000.0 / Creating.IsReuseSlot;
					wFAfterBaseSpace += glyphIndices.CreateIsTrue(j).TrampType * 1000.0 / Creating.IsReuseSlot;
					j++;
				}
			}

            // Flushes the last open run; with no glyphs, start and the count are both 0 and b1
            // stays empty.
            if (start < glyphIndices.SerializeJson)
            {
                int totsize = glyphIndices.SerializeJson;
                b1.CurrentState.Add(new SendOverHttp(StreamHelpers.ReferenceClass(testHex, false, start * 2, (totsize - start) * 2), wLow, wHigh, wstart, wFBeforeBaseSpace, 0, wFAfterBaseSpace));
            }

            return b1;
        }

        /// <summary>
        /// Glyph 0 reports its own IsObsolete flag; any later glyph reports true when its
        /// HeaderName or FHasSetJmp differs from the previous glyph's.
        /// </summary>
        public static bool ExecuteQuery(RestClient HRefType, int QueryOperators)
        {
            ParameterType c = HRefType.CreateIsTrue(QueryOperators);
            if (QueryOperators == 0)
            {
                return c.IsObsolete;
            }

            ParameterType prevC = HRefType.CreateIsTrue(QueryOperators - 1);
            return c.HeaderName != prevC.HeaderName || (c.FHasSetJmp != prevC.FHasSetJmp);
        }

        private RestClient ImportInt(GacInterop[] chars, BsonElement[] catIndices, BsonElement[] charIndices)
        {
            // Creating is prepared before the RestClient is built and handed it afterwards;
            // ConvertPath and CopyUpTo both rely on this order.
            Creating.CreateToolBar();

            RestClient glyphIndices = new RestClient(chars, catIndices, charIndices);
            Creating.HashAssemblies(glyphIndices);

            return glyphIndices;
        }

        /// <summary>
        /// Reserves two bytes per input character. When NullType.AddConstant reports a
        /// two-character code at c, AttachTokens yields one combined code, c advances by 2 and only
        /// two bytes are written. So 3 characters holding one such pair fill 4 bytes, and the array
        /// is resized from 6 to 4.
        /// </summary>
        protected override byte[] FindWord4(string text, int startIndex, int count)
        {
            byte[] testHex = new byte[count*2];
            int c = startIndex;
            int i=0;
            while (c < startIndex + count)
            {
                if (NullType.AddConstant(text, c))
                {
                    int cc = NullType.AttachTokens(text, c);
                    int glyph = Creating.MoveToRVA(cc, true, INTERFACE, Sizeof);
                    Substitute2(testHex, i, new Interceptor(cc), glyph);
                    i += 2;
                    c += 2;
                }
                else
                {
                    int glyph = Creating.MoveToRVA(text[c], true, INTERFACE, Sizeof);
                    Substitute2(testHex, i, new Interceptor(text[c]), glyph); 
                    i += 2;
                    c++;
                }
            }
            if (i < testHex.Length)
             {
                System.Array.Resize(ref testHex, i); 
            }
            return testHex;
        }

        /// <summary>
        /// Gets the final code from ActualSmtpHost.ParseImport, writes it into b at i, and records
        /// the code with its character and with the glyph's width for ToUnicode and W output.
        /// </summary>
        private void Substitute2(byte[] b, int i, Interceptor ch, int glyph)
        {
            int w = ActualSmtpHost.ParseImport(glyph, ch);
            IsAssigned(b, i, w);
            NotFound.GetRefValue(w, ch);
            EmptyRecords.ArrayConstant((ushort)w, Creating.ReadBinary(glyph));
        }

        private GacInterop[] CanDeserialize(string str, int startIndex, int count)
        {
            // Sized at twice the count although at most one entry per character is filled; the
            // array is trimmed to the number actually filled.
            GacInterop[] reversedChars = new GacInterop[count*2];
            int c = startIndex;
            int i = 0;
            while (c < startIndex + count)
            {
                if (NullType.AddConstant(str, c))
                {
                    int cc = NullType.AttachTokens(str, c);
                    int glyph = Creating.MoveToRVA(cc, true, INTERFACE, Sizeof);
                    reversedChars[i] = new GacInterop((ushort)glyph, cc);
                                
                    i++;c+=2;
                }
                else
                {
                    int glyph = Creating.MoveToRVA(str[c], true, INTERFACE, Sizeof);
                    reversedChars[i] = new GacInterop((ushort)glyph, (int)str[c]);
                
                    i++;c++;
                }
            }
            if (i < reversedChars.Length)
            {
                System.Array.Resize(ref reversedChars, i);
            }
            return reversedChars;
        }

        private void AsFile(RestClient glyphIndices)
        {
            Creating.ParseDateIso(glyphIndices);
        }

        /// <summary>
        /// Shaped strings drop the characters NullType.Disable flags, are shaped, and add the
        /// glyphs' scaled Offset sum to the width. Unshaped strings mark flagged characters
        /// undefined with glyph 0. Both paths finish with Creating.OnInlineDouble over the glyph
        /// list.
        /// </summary>
        public override double CopyUpTo(MvxGeoLocation ch, bool AllFolders, int start, int count)
        {
            bool[] undefined = new bool[count];
            int[] glyphs;
            double kernWidth = 0;
            if (ch.DbBinaryType != null && ch.DbBinaryType.Length != 0)
            {
                int k = 0;
                GacInterop[] chars = new GacInterop[count];
                for (int i = 0; i < count; i++)
                {
                    if (!NullType.Disable(ch.CommentTags, i, start))
                    {
                        int cc = NullType.AttachTokens(ch.CommentTags, start + i);
                        chars[k] = new GacInterop((ushort)Creating.MoveToRVA(cc, true, INTERFACE, Sizeof), cc);
                        k++;
                    }
                }
                if (k < chars.Length)
                {
                    System.Array.Resize(ref chars, k);
                }

                RestClient glyphIndices = ImportInt(chars, ch.DbBinaryType, ch.MaxBackoff);
                glyphIndices.SetOnlyIndexer();
                AsFile(glyphIndices);
                glyphIndices.FromNewFormat();

                for (int i = 0; i < glyphIndices.SerializeJson; i++)
                {
                    kernWidth += glyphIndices.CreateIsTrue(i).Offset * 1000.0 / Creating.IsReuseSlot;
                }

                glyphs = new int[glyphIndices.SerializeJson];
                for (int i = 0; i < glyphs.Length; i++)
                {
                    glyphs[i] = glyphIndices.OddPow(i);
                }
            }
            else
            {
                glyphs = new int[count];
                for (int i = 0; i < count; i++)
                {
                    if (NullType.Disable(ch.CommentTags, start + i, 0))
                    {
                        undefined[i] = true;
                        glyphs[i] = 0;
                    }
                    else
                    {
                        int cc = NullType.AttachTokens(ch.CommentTags, start + i);
                        glyphs[i] = Creating.MoveToRVA(cc, true, INTERFACE, Sizeof);
                    }
                }
            }

            return kernWidth + Creating.OnInlineDouble(glyphs, AllFolders, undefined);
        }

        #region Serialization
        public override void IsToken(CatchClause DataStream, XshdSpan xref)
        {
            base.IsToken(DataStream, xref);
            // Ids are reserved only on the first call, while HttpMethod is still 0. Later calls
            // keep the same references, and the order of the ConvertCast calls fixes which id each
            // object gets.
            if (HttpMethod <= 0)
            {
                HttpMethod = xref.ConvertCast();
                Ldexception = xref.ConvertCast();
                Require = xref.ConvertCast();
                RevealImage = xref.ConvertCast();
                if (WordSpan)
                {
                    IteratorClass = xref.ConvertCast();
                    NamesBuilder = xref.ConvertCast();
                }
            }
        }

        /// <summary>
        /// Writes the default width (DW) followed by the per-code width array (W), both taken from
        /// EmptyRecords.
        /// </summary>
        private void TryCombine(CatchClause DataStream)
        {
            SqlCeDialect.TryFindColumn(DataStream, TPdfToken.DWName, EmptyRecords.RemoveListener());
            SqlCeDialect.DetectFileType(DataStream, TPdfToken.WName, EmptyRecords.RecordedLog());
        }

        /// <summary>
        /// Uses the ids reserved by IsToken. The first object, at TypeMaps, is the Type0
        /// dictionary; it points to the CIDFont at Ldexception and the ToUnicode stream at Require.
        /// Then the CIDFont object is written, then the ToUnicode stream, then the descriptor via
        /// PerformPaste.
        /// </summary>
        public override void DELETE(CatchClause DataStream, XshdSpan xref)
        {
            DockedPane.Calculate(xref, DataStream, TypeMaps);
            SqlCeDialect.EvenPow(DataStream);
            SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.TypeName, TPdfToken.FontName);
            SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.SubtypeName, TPdfToken.Type0Name);
            SqlCeDialect.DetectFileType(DataStream, TPdfToken.BaseFontName, TestId(true, WordSpan));
            SqlCeDialect.DetectFileType(DataStream, TPdfToken.EncodingName, GetDefinition());
            SqlCeDialect.DetectFileType(DataStream, TPdfToken.DescendantFontsName, BarResolver.GetMethodInfo(TPdfToken.OpenArray) + DockedPane.SchemaChanged(Ldexception) + BarResolver.GetMethodInfo(TPdfToken.CloseArray));
            SqlCeDialect.DetectFileType(DataStream, TPdfToken.ToUnicodeName, DockedPane.SchemaChanged(Require));
            SqlCeDialect.AddUIElement(DataStream);
            DockedPane.MergeImpl(DataStream);

            DockedPane.Calculate(xref, DataStream, Ldexception);
            SqlCeDialect.EvenPow(DataStream);
            SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.TypeName, TPdfToken.FontName);
            // FooValueBar selects CIDFontType0; otherwise the descendant is CIDFontType2.
            TPdfToken CIDSubtype = FooValueBar ? TPdfToken.CIDFontType0Name : TPdfToken.CIDFontType2Name;
            SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.SubtypeName, CIDSubtype);
            SqlCeDialect.DetectFileType(DataStream, TPdfToken.BaseFontName, TestId(true, WordSpan));
            FancyReader.CreateDirsTest(DataStream, BarResolver.GetMethodInfo(TPdfToken.CIDSystemInfo));
            FancyReader.CreateDirsTest(DataStream, BarResolver.GetMethodInfo(TPdfToken.CIDToGIDMap));
            TryCombine(DataStream);
            SqlCeDialect.DetectFileType(DataStream, TPdfToken.FontDescriptorName, DockedPane.SchemaChanged(HttpMethod));
            SqlCeDialect.AddUIElement(DataStream);
            DockedPane.MergeImpl(DataStream);

            DataStream.WriteDateTime(xref);
            ForceAbort(DataStream, xref);
            PerformPaste(DataStream, HttpMethod, IteratorClass, NamesBuilder, xref, true, WordSpan);
        }

        /// <summary>
        /// Writes the ToUnicode stream at Require with its length held in a separate object,
        /// RevealImage. The length is the difference in UseInlinePath before and after the body. It
        /// is written once the stream is closed.
        /// </summary>
        private void ForceAbort(CatchClause DataStream, XshdSpan xref)
        {
            DockedPane.Calculate(xref, DataStream, Require);
            DispatchReader.NodeEnd(DataStream, RevealImage, NonExactMatch);
            long StreamStart = DataStream.UseInlinePath;
            bool SavedCompress = DataStream.LowerCase;
            try
            {
                // The stream's LowerCase setting is switched to NonExactMatch only for the body;
                // the finally block restores it even if writing throws.
                DataStream.LowerCase = NonExactMatch;
                ReadElements(DataStream);
            }
            finally
            {
                DataStream.LowerCase = SavedCompress;
            }
            long StreamEnd = DataStream.UseInlinePath;
            DispatchReader.Extend(DataStream);
            DockedPane.MergeImpl(DataStream);

            DockedPane.Calculate(xref, DataStream, RevealImage);
            FancyReader.CreateDirsTest(DataStream, (StreamEnd - StreamStart).ToString(CultureInfo.InvariantCulture));
            DockedPane.MergeImpl(DataStream);
        }

        private void ReadElements(CatchClause DataStream)
        {
            // Carriage returns are stripped from the fixed text so line breaks are plain line
            // feeds.
            string s = BarResolver.GetMethodInfo(TPdfToken.ToUnicodeData).Replace("\r", String.Empty);
            FancyReader.CreateDirsTest(DataStream, s);
            // With no ActualSmtpHost.Primitive, the mapping collected in NotFound is written;
            // otherwise Primitive.Tabbed supplies it.
            if (ActualSmtpHost.Primitive == null)
            {
                FancyReader.CreateDirsTest(DataStream, NotFound.IsKnownType());
            }
            else
            {
                FancyReader.CreateDirsTest(DataStream, ActualSmtpHost.Primitive.Tabbed.IsKnownType());
            }
            s = BarResolver.GetMethodInfo(TPdfToken.ToUnicodeData2).Replace("\r", String.Empty);
            FancyReader.CreateDirsTest(DataStream, s);
        }

        /// <summary>
        /// Returns a bit mask with the first GenerationId bits set, most significant bit first. For
        /// 10: 2 bytes, 0xFF then LastBits = 2, so 0xFF &lt;&lt; 6 cast to byte gives 0xC0. For 8:
        /// one byte, 0xFF. It needs Primitive non-null and GenerationId of at least 1.
        /// </summary>
        public override byte[] Because()
        {
            byte[] Result = new byte[(ActualSmtpHost.Primitive.GenerationId - 1) / 8 + 1];
            for (int i = 0; i < Result.Length - 1; i++)
            {
                Result[i] = 0xFF;
            }
            int LastBits = (ActualSmtpHost.Primitive.GenerationId - 1) % 8 + 1;
            Result[Result.Length - 1] = (byte)(0xFF << (8 - LastBits));
            return Result;
        }
        #endregion
    }
}
