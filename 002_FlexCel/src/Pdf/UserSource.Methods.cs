/*
 * Turns text into two-byte glyph codes and measures its width. Characters become glyph ids through
 * RpAssociations.TestOkFalse. When TheData holds entries and ShouldEndWith allows it, the glyph
 * list goes through a JsonTokenType layout, and BuildTextRuns splits the result into runs wherever
 * the per-glyph offsets change. Every emitted glyph passes through AddGlyph, which also records
 * its unicode mapping and width in unicodeMap and glyphWidths; WriteToUnicodeData and WriteWidths
 * later write those out.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal partial class UserSource
	{
		/// <summary>
		/// Stores i as two bytes, high byte first: 0x1234 gives data[pos] = 0x12 and data[pos+1] =
		/// 0x34. Bits above the low 16 are dropped, and pos+1 must be inside data.
		/// </summary>
		internal static void SetUri(byte[] data, int pos, int i)
		{
			data[pos + 1] = (byte)i;
			data[pos] = (byte)((i >>8) & 0xff);
		}

		internal override DummyTypes GetErrmsg(TypeRefProps itemWidths, int fontSize, int numGlyphs, bool pdfaCompliant)
		{
            // Falls back to DisposeScript when there is no layout data or when
            // RpAssociations.ShouldEndWith returns false; glyph runs are built only otherwise.
            if (itemWidths.TheData == null || itemWidths.TheData.Length == 0 || !RpAssociations.ShouldEndWith())
            {
                return DisposeScript(itemWidths, fontSize, numGlyphs, pdfaCompliant);
            }

            // GetGlyphs reads AllowContinue as the text, fontSize as the start index and numGlyphs
            // as the character count.
            Sentiment140[] offsets = GetGlyphs(itemWidths.AllowContinue, fontSize, numGlyphs);

            return BuildTextRuns(offsets, itemWidths.TheData, itemWidths.StringObj);
		}

		/// <summary>
		/// Lays out the glyphs, then cuts them into runs. A run ends where WriteJson sees the
		/// offsets change, or where the previous glyph has its rf1fff36ad74042bdac845e2303473bc2
		/// flag set. Each run becomes a Sequential holding its code string, its starting offsets,
		/// its summed advances and its summed heights.
		/// </summary>
		private DummyTypes BuildTextRuns(Sentiment140[] pos2, ParseException[] glyphCodes, ParseException[] heightToUnicode)
		{
			JsonTokenType fnb = CreateLayout(pos2, glyphCodes, heightToUnicode);
			// IoCConstruct, ProcessLayout and FromYaml run in this order, the same sequence
			// ExecuteAsPost uses; glyph count and attributes are read only after FromYaml.
			fnb.IoCConstruct();
			ProcessLayout(fnb);
			fnb.FromYaml();

            DummyTypes db = new();
            
			// Two bytes per laid-out glyph; an empty layout yields no runs and an empty result.
			byte[] fullGlyphData = new byte[2 * fnb.zbcde2645020b41618894783d7a3dbbb0];
            int first = 0;
            double width0 = 0;
            double height0 = 0;
            double width1 = 0;
            double height1 = 0;
            double maxHeight = 0;
			for (int i = 0; i < fnb.zbcde2645020b41618894783d7a3dbbb0; i++)
			{
                ushort gid = fnb.AddBlockMap(i);

				// The checked multiplication throws OverflowException rather than wrapping to a
				// wrong index.
				AddGlyph(fullGlyphData, checked(i*2), fnb.TypeDefField(i), gid);

                if (WriteJson(fnb, i) || (i > 0 && fnb.ForAttributes(i - 1).rf1fff36ad74042bdac845e2303473bc2))
                {
                    // Nothing is pending at i = 0, so no empty run is emitted there.
                    if (first < i)
                    {
                        // Bytes first*2 up to i*2 hold the pending run; for example, first = 2 and
                        // i = 5 converts 6 bytes, which is three glyphs.
                        string s = SparkleConfig.InvokeObject(fullGlyphData, false, first * 2, (i - first) * 2);
                        db.RepeatPattern.Add(new Sequential(s, width0, height0, width1, height1, 0, maxHeight));
                    }

                    // Layout values are scaled by 1000 over kbfa140eeb41e4ecbb90f4c1d6f776232;
                    // with a divisor of 2000, a raw value of 500 becomes 250.
                    width0 = fnb.ForAttributes(i).Hash2 * 1000d / RpAssociations.kbfa140eeb41e4ecbb90f4c1d6f776232;
                    height0 = fnb.ForAttributes(i).EndOfDocument * 1000d / RpAssociations.kbfa140eeb41e4ecbb90f4c1d6f776232;
                    width1 = 0;
                    height1 = 0;
                    maxHeight = 0;
                    first = i;
                }

                // The advance comes from the glyph width lookup, while the other two sums use
                // layout values scaled the same way as the offsets.
                width1 += RpAssociations.LocateOrder(gid);
                height1 += fnb.ForAttributes(i).MaskType * 1000d / RpAssociations.kbfa140eeb41e4ecbb90f4c1d6f776232;
                maxHeight += fnb.ForAttributes(i).EndEventNumber * 1000d / RpAssociations.kbfa140eeb41e4ecbb90f4c1d6f776232;
			}

            // Flushes the last run, which the loop itself never emits.
            if (first < fnb.zbcde2645020b41618894783d7a3dbbb0) 
            {
                int last = fnb.zbcde2645020b41618894783d7a3dbbb0;

                string s = SparkleConfig.InvokeObject(fullGlyphData, false, first * 2, (last - first) * 2);

                db.RepeatPattern.Add(new Sequential(s, width0, height0, width1, height1, 0, maxHeight));
            }

            return db;
		}
	
		/// <summary>
		/// For the first glyph the answer is its own m52d383de8ae140ab8142fec9df8e927c flag; a
		/// later glyph starts a run when its Hash2 or EndOfDocument differs from the previous
		/// glyph's.
		/// </summary>
		public static bool WriteJson(JsonTokenType glyphs, int j)
		{
			StopOption g = glyphs.ForAttributes(j);
            if (j == 0)
            {
                return g.m52d383de8ae140ab8142fec9df8e927c;
            }
            
            StopOption prevG = glyphs.ForAttributes(j - 1);
			return g.Hash2 != prevG.Hash2 || g.EndOfDocument != prevG.EndOfDocument;
		}

		private JsonTokenType CreateLayout(Sentiment140[] offsets, ParseException[] glyphCodes, ParseException[] heightToUnicode)
		{
			// NoMagic runs before the layout is built, and the new layout is then passed to
			// AddMethodLists.
			RpAssociations.NoMagic();

			JsonTokenType fnb = new JsonTokenType(offsets, glyphCodes, heightToUnicode);
            RpAssociations.AddMethodLists(fnb);

			return fnb;
		}

        /// <summary>
        /// Encodes len characters of s, starting at index str, as two-byte glyph codes. A position
        /// that WebChat accepts is read as one code by GetRules: it consumes two characters but
        /// writes only one code. The buffer is sized for the worst case of 2*len bytes and then
        /// trimmed, so len 3 with one such pair yields 4 bytes.
        /// </summary>
        protected override byte[] PreviousErrors(string s, int str, int len)
        {
            byte[] fullGlyphData = new byte[2 * len];
            int last = str;
            int index = 0;

            while (last < str + len)
            {
                if (Type1Point2.WebChat(s, last))
                {
                    int c = Type1Point2.GetRules(s, last);
                    int gid = RpAssociations.TestOkFalse(c, true, NodeContent, HttpHeader);
					AddGlyph(fullGlyphData, index, new Input3(c), gid);

                    index += 2;
                    last += 2;

                }
                else
                {
                    int gid = RpAssociations.TestOkFalse(s[last], true, NodeContent, HttpHeader);
					
                    AddGlyph(fullGlyphData, index, new Input3((int)s[last]), gid);

                    index += 2;
                    last += 1;
                }
            }

            if (index < fullGlyphData.Length) Array.Resize(ref fullGlyphData, index);
            return fullGlyphData;
        }

		/// <summary>
		/// The glyph is remapped by PtMaxSize.DropCollection before it is written, and the new id
		/// is the key in both unicodeMap and glyphWidths. The width, however, is looked up for the
		/// glyph before remapping. The checked cast throws OverflowException for ids outside 0 to
		/// 65535.
		/// </summary>
		private void AddGlyph(byte[] data, int pos, Input3 unicode, int glyph)
		{
			int gid = PtMaxSize.DropCollection(glyph, unicode);
			SetUri(data, pos, gid);
			unicodeMap.ClearOrderBy(gid, unicode);
			glyphWidths.ApplyCookies(checked((ushort)gid), RpAssociations.LocateOrder(glyph));
		}

		/// <summary>
		/// Same scan as PreviousErrors, but it yields one Sentiment140 per code. At most count
		/// entries are filled, so the 2*count array is always trimmed unless count is 0.
		/// </summary>
		private Sentiment140[] GetGlyphs(string text, int start, int count)
		{
            Sentiment140[] offsets = new Sentiment140[2 * count];
            int last = start;
            int index = 0;

            while (last < start + count)
			{
				if (Type1Point2.WebChat(text, last))
				{
					int c = Type1Point2.GetRules(text, last);
					int gid = RpAssociations.TestOkFalse(c, true, NodeContent, HttpHeader);
                    offsets[index] = new Sentiment140((ushort)gid, c);

                    index++;
					last += 2;

				}
				else
				{
					int gid = RpAssociations.TestOkFalse(text[last], true, NodeContent, HttpHeader);
                    offsets[index] = new Sentiment140((ushort)gid, text[last]);

                    index++;
					last += 1;
				}
			}

            if(index < offsets.Length) Array.Resize(ref offsets, index);
            return offsets;
        }

		private void ProcessLayout(JsonTokenType fnb)
		{
            RpAssociations.GenerateCode(fnb);
        }

		/// <summary>
		/// Returns a width. With layout data, it is the sum of the scaled MaskType values plus
		/// GetTextLine over the laid-out glyph ids. Without layout data, it is GetTextLine over ids
		/// looked up per character. The first useGlyph array is replaced in both branches.
		/// </summary>
		public override double ExecuteAsPost(TypeRefProps itemWidths, bool kerningCheck, int fontSize, int numGlyphs)
        {
            bool[] useGlyph = new bool[numGlyphs];
            int[] pos;

            double t = 0;
            if (itemWidths.TheData != null && itemWidths.TheData.Length > 0)
            {
                //Use real glyphs...
                int j = 0;
                Sentiment140[] offsets1 = new Sentiment140[numGlyphs];

                for (int i = 0; i < numGlyphs; i++)
                {

                    // Only characters for which DoCompare returns false are kept, so offsets1 can
                    // come out shorter than numGlyphs and is trimmed below.
                    if (!Type1Point2.DoCompare(itemWidths.AllowContinue, i, fontSize))
                    {
                        var c = Type1Point2.GetRules(itemWidths.AllowContinue, fontSize + i);
                        offsets1[j] = new Sentiment140((ushort)RpAssociations.TestOkFalse(c, true, NodeContent, HttpHeader), c);
                        j++;
                    }
                }

                if(j < offsets1.Length) Array.Resize(ref offsets1, j);

                JsonTokenType fnb = CreateLayout(offsets1, itemWidths.TheData, itemWidths.StringObj);
                fnb.IoCConstruct();
                ProcessLayout(fnb);
                fnb.FromYaml();

                // Adds the laid-out advance adjustments of every glyph.
                for (int i = 0; i < fnb.zbcde2645020b41618894783d7a3dbbb0; i++)
                {
                    t += fnb.ForAttributes(i).MaskType * 1000d / RpAssociations.kbfa140eeb41e4ecbb90f4c1d6f776232;
                }

                pos = new int[fnb.zbcde2645020b41618894783d7a3dbbb0];
                // Every flag stays false in this branch, since the layout supplies only glyph ids.
                useGlyph = new bool[fnb.zbcde2645020b41618894783d7a3dbbb0];

                for (int i = 0; i < pos.Length; i++)
                {
                    pos[i] = fnb.AddBlockMap(i);
                }
            }
            else
            {
                //Do not use real glyphs, just counts of number of glyphs...
                pos = new int[numGlyphs];
                useGlyph = new bool[numGlyphs];

                for (int i = 0; i < numGlyphs; i++)
                {
                    // Characters that DoCompare accepts are flagged in useGlyph and given id 0
                    // instead of being looked up.
                    if (Type1Point2.DoCompare(itemWidths.AllowContinue, fontSize + i, 0))
                    {
                        useGlyph[i] = true;
                        pos[i] = 0;
                        continue;
                    }

                    var c = Type1Point2.GetRules(itemWidths.AllowContinue, fontSize + i);
                    pos[i] = RpAssociations.TestOkFalse(c, true, NodeContent, HttpHeader);
                }
            }

            return t + RpAssociations.GetTextLine(pos, kerningCheck, useGlyph);
        }
	}
}
