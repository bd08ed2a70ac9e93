/*
 * Writes a font as a composite Type0 font in PDF: a parent font dictionary, a descendant CIDFont,
 * a ToUnicode stream, and, through ToHexString, the descriptor and, for subsets, a CID set.
 * MiLightPurple reserves the object ids these parts point at, and GetFieldSetter writes the
 * objects that use them. Widths and unicode mappings come from glyphWidths and unicodeMap, which
 * are filled as glyphs are encoded, so only glyphs added before writing appear in those tables.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal partial class UserSource : SudoOption
	{
		private readonly SomeFormatter unicodeMap;
		private readonly bool isSubset;
		private readonly IotHubMonitor glyphWidths;
		/// <summary>
		/// Object ids reserved by MiLightPurple; 0 means nothing has been reserved yet, which is
		/// what its guard tests.
		/// </summary>
		private int fontDescriptorId;
		private int cidFontId;
		private int toUnicodeId;
		private int toUnicodeLengthId;
		/// <summary>
		/// These stay 0 unless the font is a subset and encDict.Dissoc is below 3.
		/// </summary>
		private int cidSetId;
		private int cidSetLengthId;

        public UserSource(TUIFont pUIFont, int nVersion, TFontSubset fontSubset, bool isUnicode, bool fEmbed, RouteAttribute routePolicy, TUIFontStyle pUIFontStyle, MvxStorePage pMvxStorePage)
            : base(pUIFont, nVersion, isUnicode, fEmbed, routePolicy, pUIFontStyle, pMvxStorePage)
		{
			glyphWidths = new IotHubMonitor();

			unicodeMap = new SomeFormatter();
			// Only TFontSubset.Subset counts as subsetting; it changes the base font name and
			// decides whether a CID set is reserved.
			isSubset = fontSubset == TFontSubset.Subset;
		}

		static string GetEncodingName()
		{
			return TPdfTokens.GetString(TPdfToken.IdentityHName);
		}

		private void WriteWidths(SecondChrome notationObject)
		{
			// Fills PDF's DW entry from RebuildTree and its W entry from SetSkip.
			NLogApiMerger.SetEnd(notationObject, TPdfToken.DWName, glyphWidths.RebuildTree());
			NLogApiMerger.Intercept(notationObject, TPdfToken.WName, glyphWidths.SetSkip());
		}

		public override void MiLightPurple(SecondChrome encDict, PopType pdfDocEncryptor)
		{
			base.MiLightPurple(encDict, pdfDocEncryptor);
			// Ids are reserved only on the first call, so later calls keep the same ids.
			if (fontDescriptorId <= 0)
			{
				fontDescriptorId = pdfDocEncryptor.TestFunctions();
				cidFontId = pdfDocEncryptor.TestFunctions();
				toUnicodeId = pdfDocEncryptor.TestFunctions();
				toUnicodeLengthId = pdfDocEncryptor.TestFunctions();
				if (isSubset && (int)encDict.Dissoc < 3)
				{
					cidSetId = pdfDocEncryptor.TestFunctions();
					cidSetLengthId = pdfDocEncryptor.TestFunctions();
				}
			}
		}

        public override void GetFieldSetter(SecondChrome dataStream, PopType xRef)
        {
            // Opens the Type0 font object under the id held in Lighting.
            BodyExpr.ErrorMessage4(xRef, dataStream, Lighting);

            NLogApiMerger.GetTokenSecret(dataStream);
            NLogApiMerger.HandleCreated(dataStream, TPdfToken.TypeName, TPdfToken.FontName);
            NLogApiMerger.HandleCreated(dataStream, TPdfToken.SubtypeName, TPdfToken.Type0Name);
            NLogApiMerger.Intercept(dataStream, TPdfToken.BaseFontName, Route4(true, isSubset));
            NLogApiMerger.Intercept(dataStream, TPdfToken.EncodingName, GetEncodingName());

            // DescendantFonts is an array holding a single reference to the CIDFont object.
            NLogApiMerger.Intercept(dataStream, TPdfToken.DescendantFontsName,
                TPdfTokens.GetString(TPdfToken.OpenArray) + BodyExpr.NameContains(cidFontId)
                + TPdfTokens.GetString(TPdfToken.CloseArray));

            NLogApiMerger.Intercept(dataStream, TPdfToken.ToUnicodeName, BodyExpr.NameContains(toUnicodeId));

            NLogApiMerger.AddFieldLayout(dataStream);
            BodyExpr.SetUnchecked(dataStream);

            //CIDFont

            BodyExpr.ErrorMessage4(xRef, dataStream, cidFontId);

            NLogApiMerger.GetTokenSecret(dataStream);
            NLogApiMerger.HandleCreated(dataStream, TPdfToken.TypeName, TPdfToken.FontName);

            // u35d8aab51fd24006bba92636e609e358 chooses between CIDFontType2 and CIDFontType0 as
            // the subtype.
            TPdfToken pdfToken = u35d8aab51fd24006bba92636e609e358 ? TPdfToken.CIDFontType2Name : TPdfToken.CIDFontType0Name;
            NLogApiMerger.HandleCreated(dataStream, TPdfToken.SubtypeName, pdfToken);
            NLogApiMerger.Intercept(dataStream, TPdfToken.BaseFontName, Route4(true, isSubset));

            HtmlOptions.AddUnwrapper(dataStream, TPdfTokens.GetString(TPdfToken.CIDSystemInfo));
            HtmlOptions.AddUnwrapper(dataStream, TPdfTokens.GetString(TPdfToken.CIDToGIDMap));
            WriteWidths(dataStream);

            NLogApiMerger.Intercept(dataStream, TPdfToken.FontDescriptorName, BodyExpr.NameContains(fontDescriptorId));

            NLogApiMerger.AddFieldLayout(dataStream);
            BodyExpr.SetUnchecked(dataStream);

            dataStream.AddEnvelope(xRef);

            WriteToUnicode(dataStream, xRef);

            // Writes the descriptor and the optional CID set; cidSetId is 0 when none was
            // reserved.
            ToHexString(dataStream, fontDescriptorId, cidSetId, cidSetLengthId, xRef, true, isSubset);
		}

        /// <summary>
        /// The stream length is known only after the data is written, so it goes into a separate
        /// object under toUnicodeLengthId. It is computed from the positions before and after
        /// WriteToUnicodeData.
        /// </summary>
        private void WriteToUnicode(SecondChrome cidFontDict, PopType fEnv)
		{
            BodyExpr.ErrorMessage4(fEnv, cidFontDict, toUnicodeId);
            GuidUtil.ImportInto(cidFontDict, toUnicodeLengthId, ClassLayouts);

            long start = cidFontDict.md091c0b49fd94816a8dee2afbc748fc1;
			bool oldFEmbed = cidFontDict.e7d59960ee3784305a23f9f3cd52f6254;
			// The e7d59960ee3784305a23f9f3cd52f6254 flag is set to ClassLayouts only while the
			// data is written, and the finally block restores it even if writing throws.
			try
			{
                cidFontDict.e7d59960ee3784305a23f9f3cd52f6254 = ClassLayouts;
                WriteToUnicodeData(cidFontDict);
			}
			finally
			{
                cidFontDict.e7d59960ee3784305a23f9f3cd52f6254 = oldFEmbed;
			}
			
			long end = cidFontDict.md091c0b49fd94816a8dee2afbc748fc1;

            GuidUtil.GetLambda(cidFontDict);
            BodyExpr.SetUnchecked(cidFontDict);

            BodyExpr.ErrorMessage4(fEnv, cidFontDict, toUnicodeLengthId);
            // Invariant culture keeps the length's digits independent of the current locale.
            HtmlOptions.AddUnwrapper(cidFontDict, (end - start).ToString(System.Globalization.CultureInfo.InvariantCulture));
            BodyExpr.SetUnchecked(cidFontDict);
		}

		private void WriteToUnicodeData(SecondChrome toUnicodeDict)
		{
			// Carriage returns are stripped from the fixed header text, so only line feeds remain.
			string emptyString = TPdfTokens.GetString(TPdfToken.ToUnicodeData).Replace("\r", "");
			HtmlOptions.AddUnwrapper(toUnicodeDict, emptyString);

			// The mapping comes from this object's unicodeMap unless PtMaxSize.MinorVersion is
			// set, in which case that object's GreenChannel supplies it.
			if (PtMaxSize.MinorVersion == null)
			{
                HtmlOptions.AddUnwrapper(toUnicodeDict, unicodeMap.CommandRan3());
            }
            else
            {
                HtmlOptions.AddUnwrapper(toUnicodeDict, PtMaxSize.MinorVersion.GreenChannel.CommandRan3());
            }

            emptyString = TPdfTokens.GetString(TPdfToken.ToUnicodeData2).Replace("\r", "");
            HtmlOptions.AddUnwrapper(toUnicodeDict, emptyString);
        }

		/// <summary>
		/// Builds a bit string whose first n bits are set, where n is
		/// eb26c75b7eb154c15b75246b0b66e332a. Full bytes are 0xFF and the last byte keeps only its
		/// top bits. For n = 10 there are two bytes, last = 2, and 0xFF &lt;&lt; 6 cast to byte
		/// gives 0xC0. For n = 0 the result is a single zero byte.
		/// </summary>
		public override byte[] BookmarkAdded()
		{
			byte[] nulls = new byte[((PtMaxSize.MinorVersion.eb26c75b7eb154c15b75246b0b66e332a - 1) / 8) + 1];
            for (int i = 0; i < nulls.Length - 1; i++) nulls[i] = 0xFF;
            
            int last = ((PtMaxSize.MinorVersion.eb26c75b7eb154c15b75246b0b66e332a - 1) % 8) + 1;
			nulls[nulls.Length-1] = (byte)(0xFF << (8 - last));
	
			return nulls;
		}
	}
}
