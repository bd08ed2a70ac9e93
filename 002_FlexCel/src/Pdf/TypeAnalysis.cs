/*
 * Writes a composite PDF font: a Type0 font with Identity-H encoding over a CIDFontType2
 * descendant, whose text codes are two-byte big-endian glyph ids. Characters are first registered
 * through CommandMode1 and UrlEscape, which fill the glyph width table and the glyph-to-Unicode
 * map or hand characters to fallback fonts. SourceFor then reserves object ids, which GetSomeValue
 * needs to write the Type0 and descendant dictionaries, the widths, and the ToUnicode stream with
 * its separately written length, then the descriptor through the base class. AddResources encodes
 * text with the same glyph mapping used by those tables, so codes line up.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	  internal class TypeAnalysis : HomeInputModel
	  {
			private Registrations toUnicodeMap;
			private int descendantFontId;
			private int fontDescriptorId;
			private int toUnicodeId;
			private int streamLengthId;
			private WhitespaceNode glyphWidths;
			private bool isSubset;
			
			public TypeAnalysis(TUIFont font, int fontId, TFontSubset subset, bool useKerning, bool embedded, IntRect boundingBox, TUIFontStyle style, ImageWriter writer)
				  : base(font, fontId, useKerning, embedded, boundingBox, style, writer)
			{
				  glyphWidths = new WhitespaceNode();
				  toUnicodeMap = new Registrations();
				  isSubset = subset == TFontSubset.Subset;
			}

			private static string GetEncodingName()
			{
				  return OrderStatus.CheckIt(TPdfToken.IdentityHName);
			}

			/// <summary>
			/// Stores the low 16 bits of value at pos in big-endian order: 0x1234 becomes 0x12
			/// followed by 0x34.
			/// </summary>
			internal static void Comparator(byte[] data, int pos, int value)
			{
				  data[pos + 1] = (byte)value;
				  data[pos] = (byte)(value >> 8);      //Big endian byte order.
			}

			/// <summary>
			/// Two bytes per char. Each glyph id goes through LastLeft.EventCallTest, the same
			/// mapping UrlEscape uses as the key for width and ToUnicode entries.
			/// </summary>
			internal override byte[] AddResources(string text)
			{
				  byte[] result = new byte[2 * text.Length];
				  for (int i = 0; i < text.Length; i++)
				  {
						int gid = CustomList.AddLabel(text[i], true);
						Comparator(result, i * 2, LastLeft.EventCallTest(gid));
				  }

				  return result;
			}


			/// <summary>
			/// Characters that a fallback font serves are measured by that font and flagged, with
			/// glyph id 0 as a placeholder. The rest are measured together by AddLayoutInfo, and
			/// the two totals are summed.
			/// </summary>
			public override double RemoveBuffer1(string text)
			{
				  double wOverflow = 0;
				  int[] gid = new int[text.Length];
				  bool[] isFallback = new bool[text.Length];

				  for (int i = 0; i < gid.Length; i++)
				  {
						UlongParser f = SetRawValue(text[i],0);
						if (f != null && f != this)
						{
							  wOverflow += f.RemoveBuffer1(text[i].ToString());
							  isFallback[i] = true;
							  gid[i] = 0;
						}
						else
						{
							  gid[i] = CustomList.AddLabel(text[i], true);
						}
				  }

				  return wOverflow + CustomList.AddLayoutInfo(gid, isFallback);
			}

			public override PropertyMethod[] AskUser(string text)
			{
				  int[] gid = new int[text.Length];

				  for (int i = 0; i < gid.Length; i++)
				  {
						gid[i] = CustomList.AddLabel(text[i], false);
				  }

				  return CustomList.ResolveCurrent(text, gid);
			}

			public override void SourceFor(PersonModel pdfDoc, Identifier pageResources)
			{
				  base.SourceFor(pdfDoc, pageResources);

				  // These ids are reserved after the base ones and must exist before GetSomeValue
				  // refers to them.
				  fontDescriptorId = pageResources.AddToSelf(pdfDoc);
				  descendantFontId = pageResources.AddToSelf(pdfDoc);
				  toUnicodeId = pageResources.AddToSelf(pdfDoc);
				  streamLengthId = pageResources.AddToSelf(pdfDoc);
			}


			private void WriteWidths(PersonModel pdfDoc)
			{
				  pdfDoc.IsNamespace(TPdfToken.DWName, glyphWidths.GetFieldValue());
				  pdfDoc.LoadResources(TPdfToken.WName, glyphWidths.ParseEmptyText());
			}


			public override void GetSomeValue(PersonModel pdfDoc, Identifier pageResources)
			{
				  pageResources.MatchReference(INTERNAL, pdfDoc);

				  pdfDoc.HasView(INTERNAL);
				  pdfDoc.TestJoinConfig();
				  pdfDoc.LoadResources(TPdfToken.TypeName, OrderStatus.CheckIt(TPdfToken.FontName));
				  pdfDoc.LoadResources(TPdfToken.SubtypeName, OrderStatus.CheckIt(TPdfToken.Type0Name));
				  pdfDoc.LoadResources(TPdfToken.BaseFontName, OnEndClose(true, isSubset));
				  pdfDoc.LoadResources(TPdfToken.EncodingName, GetEncodingName());
				  pageResources.MatchReference(descendantFontId, pdfDoc);
				  pdfDoc.LoadResources(TPdfToken.DescendantFontsName, OrderStatus.CheckIt(TPdfToken.OpenArray) + Manifest.WithBehavior(descendantFontId)
						+ OrderStatus.CheckIt(TPdfToken.CloseArray));
				  pdfDoc.LoadResources(TPdfToken.ToUnicodeName, Manifest.WithBehavior(toUnicodeId));
				  pdfDoc.CompleteItem();
				  pdfDoc.PrintString();


				  pageResources.MatchReference(descendantFontId, pdfDoc);
				  pdfDoc.HasView(descendantFontId);
				  pdfDoc.TestJoinConfig();
				  pdfDoc.LoadResources(TPdfToken.TypeName, OrderStatus.CheckIt(TPdfToken.FontName));
				  pdfDoc.LoadResources(TPdfToken.SubtypeName, OrderStatus.CheckIt(TPdfToken.CIDFontType2Name));
				  pdfDoc.LoadResources(TPdfToken.BaseFontName, OnEndClose(true, isSubset));
				  // CIDSystemInfo and CIDToGIDMap are written as raw text, not as name/value
				  // pairs.
				  pdfDoc.OpenWriteAsync(OrderStatus.CheckIt(TPdfToken.CIDSystemInfo));
				  pdfDoc.OpenWriteAsync(OrderStatus.CheckIt(TPdfToken.CIDToGIDMap));

				  WriteWidths(pdfDoc);

				  pageResources.MatchReference(fontDescriptorId, pdfDoc);
				  pdfDoc.LoadResources(TPdfToken.FontDescriptorName, Manifest.WithBehavior(fontDescriptorId));
				  pdfDoc.CompleteItem();
				  pdfDoc.PrintString();


				  WriteToUnicode(pdfDoc, pageResources);
				  base.ReadField(pdfDoc, fontDescriptorId, pageResources, true, isSubset);
			}

			
			private void WriteToUnicode(PersonModel pdfDoc, Identifier pageResources)
			{
				  pageResources.MatchReference(toUnicodeId, pdfDoc);
				  pdfDoc.HasView(toUnicodeId);
				  pageResources.MatchReference(streamLengthId, pdfDoc);
				  // The stream's length is only known after writing, so BaseString is read before
				  // and after the data and the difference is written later as object
				  // streamLengthId. For example, readings of 1000 and 1450 give 450.
				  pdfDoc.IsAsynchronous(streamLengthId, CodeEditor);
				 
				  long beforeCIDToGIDMap = pdfDoc.BaseString;
				  bool oldEnableEncryption = pdfDoc.Rulers;
				  try
				  {
						// The finally block restores Rulers even if writing the data throws.
						pdfDoc.Rulers = CodeEditor;
						WriteToUnicodeData(pdfDoc);
				  }
				  finally
				  {
						pdfDoc.Rulers = oldEnableEncryption;
				  }
				  long afterCIDToGIDMap = pdfDoc.BaseString;
				  pdfDoc.GetNamespaces();
				  pdfDoc.PrintString();


				  pageResources.MatchReference(streamLengthId, pdfDoc);
				  pdfDoc.HasView(streamLengthId);
				  pdfDoc.OpenWriteAsync((afterCIDToGIDMap - beforeCIDToGIDMap).ToString(System.Globalization.CultureInfo.InvariantCulture));
				  pdfDoc.PrintString();
			}

			
			private void WriteToUnicodeData(PersonModel pdfDoc)
			{
				// Carriage returns are removed from both template parts, and the map entries are
				// written between them.
				string data = OrderStatus.CheckIt(TPdfToken.ToUnicodeData).Replace("\r", "");
				pdfDoc.OpenWriteAsync(data);
				pdfDoc.OpenWriteAsync(toUnicodeMap.FormatType());
				data = OrderStatus.CheckIt(TPdfToken.ToUnicodeData2).Replace("\r", "");
				pdfDoc.OpenWriteAsync(data);
			}

			public override bool UrlEscape(int ch, int level)
			{
				  bool result = CustomList.GetTypeKind(ch);

				  // When this font lacks ch, fallbacks are tried in turn at a rising level. One
				  // that has the character takes it, and this font records nothing.
				  if (!result)
				  {
						UlongParser next = Collation(level);
						if (next != null)
						{
							  if (next.UrlEscape(ch, level + 1)) return true;
						}
				  }

				  // At level 0, a character that no font has is still recorded here, so it gets a
				  // width and a Unicode entry in the primary font. If neither the primary nor any
				  // fallback has 'x', it is recorded here and the result is false.
				  if (result || level == 0)
				  {
						int glyphId = CustomList.AddLabel(ch, true);

						int glyph2 = LastLeft.EventCallTest(glyphId);
						glyphWidths.TogglePause((char)glyph2, CustomList.DoSquare(glyphId));
						toUnicodeMap.ParseIndexer(glyph2, ch);
				  }

				  return result;
			}


			public override void CommandMode1(string text)
			{
				  for (int i = 0; i < text.Length; i++)
				  {
						UrlEscape(text[i], 0);
				  }
			}
	  }
}
