/*
 * Writes a single-byte TrueType font and its font dictionary. While text is turned into bytes, the
 * class records the lowest and highest byte codes used. When embedding a subset, it also records a
 * bitmap of the codepoints seen. GetAppDomain must run before GetHeapSizes, because the dictionary
 * refers to fontFileIndex, and the FirstChar/LastChar/Widths entries come from the range collected
 * by earlier RetrieveData calls. ParseIndexer later returns the bitmap, padded so it reaches the
 * highest codepoint.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Drawing;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class CecilType: MethodTreeNode
	{
		private readonly bool Embedding;
		private readonly bool SubSetABC;

        protected int Pragma;
		protected int Iso8601;

        private int fontFileIndex;
        private int fontDescriptorIndex;
        private int cidMapIndex;
		
		/// <summary>
		/// Holds one bit per codepoint, most significant bit first, so codepoint n sits in byte
		/// n/8.
		/// </summary>
		private readonly List<byte> subsetInfo = new List<byte>();

		public CecilType(TUIFont font, int unitsPerEm, bool embedding, TFontSubset Subset, bool forceSubset, bool IncludeSymbolic, 
			IntervalUnit data, TUIFontStyle FontStyle, ConventionBase Metrics)
			: base(font, unitsPerEm, forceSubset, IncludeSymbolic, data, FontStyle, Metrics)
		{
			Embedding = embedding;
			SubSetABC = Subset == TFontSubset.Subset;
			
			Pragma = -1;
			Iso8601 = 0;

            // 128 sets the top bit of byte 0, which marks codepoint 0 as used from the start.
            subsetInfo.Add(128);
		}

        private static string WinAnsiEncoding()
        {
            return SizeOf.CreateMiniNode(TPdfToken.WinAnsiEncodingName);
        }
        private static string TypeTrueType()
        {
            return SizeOf.CreateMiniNode(TPdfToken.TrueTypeName);
        }

		private void WriteWidths(AddNoiseEffect DataStream)
		{
			DatabaseSchema.TestRgba(DataStream, SizeOf.CreateMiniNode(TPdfToken.WidthsName) + " " + SizeOf.CreateMiniNode(TPdfToken.OpenArray));

			int startAt = Pragma;

			if (startAt < 0) startAt = 0;

			for (int i = startAt; i <= Iso8601; i++)
			{
				// Each byte code is mapped back to a codepoint, then to a glyph, and its width is
				// rounded before writing.
				int codepoint = InsertedBlock.AssertRegister((byte)i);
				int temp = DateOnlyString.GetKeyword(codepoint, false, Handler1Mock, MainGrid);
				double w = EventModel.UsingNamespace(Math.Round(DateOnlyString.ExecuteLine(temp)));
				DatabaseSchema.TestRgba(DataStream, w);
			}

			DatabaseSchema.TestRgba(DataStream, SizeOf.CreateMiniNode(TPdfToken.CloseArray));
		}

		internal override Invocation ReadByName(InputTarget Operand, int BuildNumber, int SomeProp, bool TargetName)
		{
			return FindFiles(Operand, BuildNumber, SomeProp, TargetName);
		}

		protected override byte[] RetrieveData(string Text, int MessagesSent, int RunningVersion)
		{
			byte[] bytes = new byte[RunningVersion];
			for (int i = MessagesSent; i < MessagesSent + RunningVersion; i++)
			{
				int character = Text[i];
				byte value = InsertedBlock.IsThisAssigned(character);
				bytes[i - MessagesSent] = value;
				// Widens the used range so FirstChar, LastChar and Widths cover every byte
				// emitted.
				if (Pragma < 0 || value < Pragma) Pragma = value;
				if (value > Iso8601) Iso8601 = value;

				// The bitmap is only needed for an embedded subset, so other modes skip the
				// per-character work.
				if (Embedding && SubSetABC)
				{
					int codepoint = EventAction.TestTake2(character);
					AddToSubset(codepoint);
				}
			}
			return bytes;
		}

		private void AddToSubset(int data)
		{
			// For example, codepoint 65 gives byte 8 and bit 1, so the mask is 1 << 6 = 0x40; the
			// list first grows with zero bytes until byte 8 exists.
			int BytePos = data /8;
			for (int i = subsetInfo.Count; i <= BytePos; i++)
			{
				subsetInfo.Add(0);
			}
			int BitPos = data % 8;
			subsetInfo[BytePos] |= (byte)(1 << (7 - BitPos));
		}

		public override double SetCheckSum(InputTarget Collation, bool AcceptEncoding, int FullLength, int UserStateId)
		{
			// Each of the UserStateId characters starting at FullLength is turned into a glyph;
			// NewItem is passed in all false.
			int[] buffer = new int[UserStateId];
			bool[] NewItem = new bool[UserStateId];
			for (int i = 0; i < UserStateId; i++)
			{
				buffer[i] = DateOnlyString.GetKeyword(Collation.LineInput[FullLength + i], true, Handler1Mock, MainGrid);
			}
			return DateOnlyString.ParsePaths(buffer, AcceptEncoding, NewItem);
		}

		public override void GetAppDomain(AddNoiseEffect ActualPolicies, StringPair Languages)
		{
			base.GetAppDomain(ActualPolicies, Languages);
			// The indices are taken only once, so later calls reuse them; the descriptor and CID
			// map indices stay 0 unless the font is an embedded subset.
			if (fontFileIndex <= 0)
			{
				fontFileIndex= Languages.ConvertTime();
				
				if (SubSetABC && Embedding)
				{
					fontDescriptorIndex = Languages.ConvertTime();
					cidMapIndex = Languages.ConvertTime();
				}
			}
		}

		public override void GetHeapSizes(AddNoiseEffect AllLanguages, StringPair DocumentSize) 
		{
			MvxTraceLevel.FindAnyProject(DocumentSize, AllLanguages, MongoDefault);
			ForceParse.SetVisible(AllLanguages);
			ForceParse.MarkAsInvalid(AllLanguages, TPdfToken.TypeName, TPdfToken.FontName);
			ForceParse.IsNumericType(AllLanguages, TPdfToken.SubtypeName, TypeTrueType());
			ForceParse.IsNumericType(AllLanguages, TPdfToken.BaseFontName, DoMarkTask(Embedding, SubSetABC));

			if (!DateOnlyString.AddTest())
			{
				ForceParse.IsNumericType(AllLanguages, TPdfToken.EncodingName, WinAnsiEncoding());
			}

			// Clamped to 0 for the same no-text case as WriteWidths, so FirstChar matches the
			// first width written.
			long lminC = Pragma;
			if (lminC < 0) lminC = 0;
			ForceParse.IsNumericType(AllLanguages, TPdfToken.FirstCharName, EventModel.ClusterRecover(lminC));
			ForceParse.IsNumericType(AllLanguages, TPdfToken.LastCharName, EventModel.ClusterRecover(Iso8601));
			ForceParse.IsNumericType(AllLanguages, TPdfToken.FontDescriptorName, MvxTraceLevel.FromMember(fontFileIndex));
			WriteWidths(AllLanguages);
			ForceParse.GetTargetName(AllLanguages);
			MvxTraceLevel.TestDivideInt(AllLanguages);
			AllLanguages.ParseKeyword(DocumentSize);

			// Passes on all three indices, together with the embedding and subset flags, so the
			// font data objects are written after the dictionary.
			InAnyState(AllLanguages, fontFileIndex, fontDescriptorIndex, cidMapIndex, DocumentSize, Embedding, SubSetABC);
		}

		public override byte[] ParseIndexer()
		{
			// Pads the bitmap up to the value from EventAction.BeginChange(); for example, 300
			// gives byte 37, so the array has at least 38 bytes.
			int lastByte = EventAction.BeginChange() / 8;
			for (int i = subsetInfo.Count; i <= lastByte; i++)
			{
				subsetInfo.Add(0);
			}

			return subsetInfo.ToArray();
		}
	}
}
