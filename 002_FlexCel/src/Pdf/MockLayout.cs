/*
 * Describes a font written to the PDF with TrueType subtype and WinAnsi encoding names, and
 * records which character codes the text uses. EntryPoint and FixHoleLinkage run over the text,
 * widening the FirstChar..LastChar range and, for embedded subsets, setting bits in UsedCharBits.
 * VerifyBlobMD5 then reserves object ids, and CanCutOrCopy writes the font dictionary from the
 * recorded range and hands those ids to Sequence.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region MockLayout

	internal class MockLayout : FloatAuto
	{
		#region Variables
		private bool Embedded;
		private bool IsSubset;
		protected int FirstChar;
		protected int LastChar;
		private int DescriptorObjId;
		private int SubsetObjId1;
		private int SubsetObjId2;
		/// <summary>
		/// Used-character bit set, most significant bit first within each byte; the constructor
		/// seeds byte 128 so bit 0 is marked, and bits are only ever ORed in.
		/// </summary>
		private List<byte> UsedCharBits = new List<byte>();
		#endregion

		#region Constructor
		public MockLayout(TUIFont font, int fontIndex, bool embed, TFontSubset subset, bool fontFlag, bool useKerning, ExitKind info, TUIFontStyle faux, MvxContentType fallbackFonts)
			: base(font, fontIndex, fontFlag, useKerning, info, faux, fallbackFonts)
		{
			Embedded = embed;
			IsSubset = subset == TFontSubset.Subset;
			
			// -1 means nothing recorded yet; readers clamp it to 0, so an unused font still writes
			// the one-entry range 0..0.
			FirstChar = -1;
			LastChar = 0;

			UsedCharBits.Add(128);
		}
		#endregion

		#region Private methods

		private static string GetEncoding() 
		{
			return IsExpression.EmitArrayNew(TPdfToken.WinAnsiEncodingName);
		}

		private static string GetSubtype() 
		{
			return IsExpression.EmitArrayNew(TPdfToken.TrueTypeName); 
		}

		private void WriteWidths(SpinLock2 dataStream)
		{
			SimpleProperty.IsString(dataStream, IsExpression.EmitArrayNew(TPdfToken.WidthsName) + " " + IsExpression.EmitArrayNew(TPdfToken.OpenArray));
			int r = FirstChar;
			if (r < 0) r = 0;
			// Walks the same clamped range that CanCutOrCopy writes as FirstChar and LastChar, so
			// the array holds LastChar - FirstChar + 1 widths; e.g. codes 32..126 give 95 entries.
			for (int k = r; k <= LastChar; k++)
			{
				int n = LeafProc.LeaseIdHeader((byte)k);
				SimpleProperty.IsString(dataStream, Direction.GetTreeHeight(Math.Round(Recurse.OnMouseHover(Recurse.OfEventType(n, false)))));
			}
			SimpleProperty.IsString(dataStream, IsExpression.EmitArrayNew(TPdfToken.CloseArray));
		}

		private void MarkCharUsed(int bitIndex)
		{
			// The list grows with zero bytes as needed; e.g. bitIndex 10 lands in byte 1 with mask
			// 1 << (7 - 2) = 0x20.
			int byteIndex = bitIndex / 8;
			while (UsedCharBits.Count <= byteIndex) UsedCharBits.Add(0);
			UsedCharBits[byteIndex] |= (byte)(1 << (7 - bitIndex % 8));
		}
		#endregion

		#region Overrides
		internal override byte[] TestBsonInt32(string s)
		{
			return LeafProc.FindElement(s);
		}


		public override double NotTest(string s)
		{
			double res = 0;
			int[] utf32 = new int[s.Length];
			bool[] specialLatin = new bool[s.Length];

			for (int i = 0; i < s.Length; i++)
			{
				PosMap font = MD5BigDataTest(s[i], 0);
				
				// A character that another font in the fallback chain supplies is measured with
				// that font and added to res; its slot is zeroed and flagged in specialLatin. A
				// null result is treated like this font.
				if (!object.ReferenceEquals(font, this) && font != null)
				{
					res += font.NotTest(new string(s[i], 1));
					specialLatin[i] = true;
					utf32[i] = 0;
					continue;
				}
				utf32[i] = Recurse.OfEventType(s[i], true);
			}

			return res + Recurse.CheckIdle(utf32, specialLatin);
		}

		public override AnyActionMatch[] PopContext(string s)
		{
			int[] utf32 = new int[s.Length];

			for (int i = 0; i < s.Length; i++)
			{
				// Unlike NotTest, no fallback lookup happens here, and the conversion flag is
				// false.
				utf32[i] = Recurse.OfEventType(s[i], false);
			}
			return Recurse.ToJson(s, utf32);
		}
		public override void VerifyBlobMD5(SpinLock2 dataStream, BlackBranchVal xRef)
		{
			base.VerifyBlobMD5(dataStream, xRef);
			// Ids are reserved only on the first call, and the two subset ids only for an embedded
			// subset. CanCutOrCopy writes DescriptorObjId and passes all three to Sequence, so
			// this has to run first.
			if (DescriptorObjId <= 0) 
			{ 
				DescriptorObjId = xRef.KeyDown6();
				if (IsSubset && Embedded)
				{
					SubsetObjId1 = xRef.KeyDown6();
					SubsetObjId2 = xRef.KeyDown6();
				}
			}
			
		}

		public override void CanCutOrCopy(SpinLock2 dataStream, BlackBranchVal xRef)
		{
			PdbLine.Exception2(xRef, dataStream, FontObjId);

			//font dictionary
			Printf.AsText(dataStream);		
			Printf.SetUiManager(dataStream, TPdfToken.TypeName, TPdfToken.FontName);
			Printf.MakeShared(dataStream, TPdfToken.SubtypeName, GetSubtype());
			
			Printf.MakeShared(dataStream, TPdfToken.BaseFontName, EvaluateAs(Embedded, IsSubset));
			// The Encoding entry is left out when Recurse.AsHandled() is true.
			if (!Recurse.AsHandled())	Printf.MakeShared(dataStream, TPdfToken.EncodingName, GetEncoding());

			long firstC = FirstChar;
			if (firstC < 0) firstC = 0;
			Printf.MakeShared(dataStream, TPdfToken.FirstCharName, Direction.SpecAbsTests(firstC));

			Printf.MakeShared(dataStream, TPdfToken.LastCharName, Direction.SpecAbsTests(LastChar));


			Printf.MakeShared(dataStream, TPdfToken.FontDescriptorName, PdbLine.AcquireLease(DescriptorObjId));

			WriteWidths(dataStream);
	
			Printf.TestSkip(dataStream);
			PdbLine.SetShouldRaise(dataStream);

			//end font dictionary

			dataStream.SelectTrigger(xRef);
			// After the dictionary closes, Sequence receives the ids reserved in VerifyBlobMD5
			// together with the embedding flags.
			Sequence(dataStream, DescriptorObjId, SubsetObjId1, SubsetObjId2, xRef, Embedded, IsSubset);
		}

		public override byte[] TranslateTake()
		{
			// Pads the bit set to at least ComputeFuture() / 8 + 1 bytes, e.g. 20 gives 3 bytes,
			// then returns a copy.
			for (int lastNeededByte = KnownTypeCache.ComputeFuture() / 8; UsedCharBits.Count <= lastNeededByte; ) UsedCharBits.Add(0);
			return UsedCharBits.ToArray();
		}

		public override bool FixHoleLinkage(int c, int index)
		{
			bool res = Recurse.SetTitle(c);
			// When this font rejects c, the fallback font at this depth is tried with index + 1;
			// if it accepts, c is recorded there and not here.
			if (!res)
			{
				PosMap fm = WriteChunk(index);
				if (fm != null)
				{
					if (fm.FixHoleLinkage(c, index + 1)) return true;
				}
			}

			// At index 0, c is recorded here even when no font accepted it, though false is
			// returned. ch is a byte, so the range stays within 0..255; e.g. a first ch of 65 sets
			// both FirstChar and LastChar to 65.
			if (res || index == 0)
			{
				byte ch = LeafProc.GetCellBox(c);
				if (FirstChar < 0 || ch < FirstChar) FirstChar = ch;
				if (ch > LastChar) LastChar = ch;

				if (Embedded && IsSubset)
				{
					int bitIndex = KnownTypeCache.MixinsArgs(c);
					MarkCharUsed(bitIndex);
				}
			}
			return res;
		}

		public override void EntryPoint(string s)
		{
			for (int i = 0; i < s.Length; i++)
			{
				int index = s[i];
				// Each UTF-16 code unit starts at the head of the fallback chain; the accept
				// result is ignored.
				FixHoleLinkage(index, 0);
			}
		}
		#endregion
	}
	
	#endregion
}
