/*
 * Holds a picture blob record in Hash2. Byte 0 selects the image type, bytes 2 to 17 are a 16-byte
 * key, offset 24 holds a 64-bit use counter, and byte 33 adds to a fixed 36-byte header to give
 * where the image data starts. Tiff and Gif images are converted once on demand, and the result is
 * cached in AppendLock. ParseThenBy and OnFirstStart then work on the converted record in place of
 * this one. GetMode strips the record headers and writes the bare image to a stream, adding a file
 * header for bitmaps.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{

	#region QueueItem
	internal class QueueItem : FakeObject
	{
		internal int Packages;
		internal TCellAddressRange AddValue;
		AssignExpr AppendLock;

		internal QueueItem(PosterizeData NullByte, ImageWriter OfficeDomains, MinimalCorlib ProjectType, WhenAnyMixin MessageTH) : 
            base(NullByte, OfficeDomains, ProjectType, MessageTH)
		{
		}

		/// <summary>
		/// Runs at most once per record while a conversion exists, since SetField stays set after
		/// it. Only Tiff and Gif data is extracted and passed to InitKeyAsync, which also fills
		/// AgeLabel.
		/// </summary>
		void TestTwoMinKeys()
		{
			if (AppendLock.SetField != null) return;

			if (DispatchRead() == TXlsImgType.Tiff || DispatchRead() == TXlsImgType.Gif)
			{
				using (MemoryStream NewXL = new MemoryStream())
				{
					TXlsImgType Discard;
					AddFile(Hash2, NewXL, out Discard);
					AppendLock.SetField = FlexCel.Core.ActionCallBase.InitKeyAsync(NewXL.ToArray(), out AppendLock.AgeLabel);
				}
			}
		}

		internal void CastToString()
		{
			TableHeap.EndExists(Hash2, 24, 1L);
		}

		/// <summary>
		/// Decrements the counter at offset 24. When it reaches 0 and a NodeProvider exists, the
		/// record is handed to GetCreator.
		/// </summary>
		internal void LoadFileData()
		{
			TableHeap.EndExists(Hash2, 24, -1L);
			if (FindCoffeeShop == 0 && RawImports.NodeProvider != null)
			{
				RawImports.NodeProvider.SegmentsCount.GetCreator(this);
			}
		}

		internal override void ParseThenBy(ComponentDTO Target, OutputBehavior Behavior, MethodGetter Getter)
		{
			TestTwoMinKeys();
			if (AppendLock.SetField != null)
			{
				QueueItem Converted = CecilLoader.CharNoCast(AppendLock.SetField, AppendLock.AgeLabel, RawImports, Interactivity);
				// The converted record must not need a conversion of its own. Otherwise this would
				// recurse, so it is raised as an internal error.
				if (Converted.AppendLock.SetField != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
				// Copies this record's use count into the converted copy before that copy does the
				// work.
				TableHeap.WriteFatHeader(Converted.Hash2, 24, FindCoffeeShop);
				Converted.ParseThenBy(Target, Behavior, Getter);
				return;
			}

			base.ParseThenBy(Target, Behavior, Getter);
		}

		internal override long OnFirstStart()
		{
			TestTwoMinKeys();
			if (AppendLock.SetField != null)
			{
				QueueItem Converted = CecilLoader.CharNoCast(AppendLock.SetField, AppendLock.AgeLabel, RawImports, Interactivity);
				if (Converted.AppendLock.SetField != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
				return Converted.OnFirstStart();
			}

			return base.OnFirstStart();
		}

		/// <summary>
		/// A clone starts with a use count of 0 and gets its own copy of the conversion state from
		/// GetItem.
		/// </summary>
		protected override GroupMatcher RegisterAsync(int Row, int Col, MinimalCorlib Corlib, ImageWriter Writer, SampleDialog Dialog)
		{
			QueueItem Result = (QueueItem)base.RegisterAsync(Row, Col, Corlib, Writer, Dialog);
			TableHeap.WriteFatHeader(Result.Hash2, 24, 0L);
			Result.AppendLock = AppendLock.GetItem();
			return Result;
		}
		
		
		internal long FindCoffeeShop
		{
			get
			{
				return TableHeap.UpdateTestPlan(Hash2, 24);
			}
		}

		/// <summary>
		/// Orders by Baseline first, then by the 16-byte key in bytes 2 to 17, then by the image
		/// data bytes.
		/// </summary>
		internal override int HttpUrl(GroupMatcher noChildrenList)
		{
			if (Baseline < noChildrenList.Baseline) return -1;
			if (Baseline > noChildrenList.Baseline) return 1;

			QueueItem o = (QueueItem)noChildrenList;

			for (int i = 2; i < (2 + 16); i++)
			{
				if (Hash2[i] < o.Hash2[i]) return -1;
				else if (Hash2[i] > o.Hash2[i]) return 1;
			}

			return AddDashes(Hash2, o.Hash2);
		}

		private static int AddDashes(byte[] ParsedValue, byte[] ProvenancePath)
		{
			// The start offset is read from the first array only. For example, if byte 33 is 0,
			// the comparison starts at offset 36.
			for (int i = 36 + PrintDouble(ParsedValue); i < ParsedValue.Length; i++)
			{
				if (ParsedValue[i] < ProvenancePath[i]) return -1;
				else if (ParsedValue[i] > ProvenancePath[i]) return 1;				
			}

			return 0;
		}

        internal void MediaBubbling3(byte[] PagePath, PosterizeData SearchPattern, Stream FindConsumer)
		{
            // Hash2 must already be sized exactly for the header, the extra block and the stream.
            // Any mismatch raises an internal error.
            if (36 + PrintDouble(Hash2) + FindConsumer.Length + SearchPattern.KeyString != Baseline) PartialInvoker.BinaryGcd(XlsErr.ErrInternal);
			PagePath.CopyTo(Hash2, 0);
            SearchPattern.ScrolledWindow.CopyTo(Hash2, 36 + PrintDouble(Hash2));
            VBLanguage.OffsetToString(FindConsumer, Hash2, (33 + 3 + PrintDouble(Hash2)) + SearchPattern.KeyString, (int)FindConsumer.Length);
			DiskName = Baseline;
		}

		internal void IllegalAsync(Stream GetIndexData, out TXlsImgType CacheClassProperties)
		{
			AddFile(Hash2, GetIndexData, out CacheClassProperties);
		}

		internal TXlsImgType DispatchRead()
		{
			return GetVirtualPath(Hash2);
		}

		public static void AddFile(byte[] EffectiveName, Stream Pixels, out TXlsImgType PingWindow)
		{
			PingWindow = GetVirtualPath(EffectiveName);
			GetMode(EffectiveName, 36 + PrintDouble(EffectiveName), Pixels, PingWindow);
		}

		private static byte PrintDouble(byte[] Partitions)
		{
			return Partitions[4 + 28 + 1];			
		}

		/// <summary>
		/// Any byte-0 value not listed here maps to Unknown.
		/// </summary>
		private static TXlsImgType GetVirtualPath(byte[] RotateCW)
		{
			switch ((MachineKeyUtil)RotateCW[0])
			{
				case MachineKeyUtil.Choice:
					return TXlsImgType.Emf;
				case MachineKeyUtil.MaxSpin:
					return TXlsImgType.Wmf;
				case MachineKeyUtil.PrevInAEL:
					return TXlsImgType.Jpeg;
				case MachineKeyUtil.LuisToDo:
					return TXlsImgType.Png;
				case MachineKeyUtil.FlagShadowing:
					return TXlsImgType.Bmp;
				case MachineKeyUtil.BlueChannel:
					return TXlsImgType.Gif;
				case MachineKeyUtil.MemStreams:
					return TXlsImgType.Tiff;
            }
			return TXlsImgType.Unknown;
		}

		public static void GetMode(byte[] StatusBarText, int ByKeyword, Stream IsDebugging, TXlsImgType KeysAsStrings)
		{
			if (IsDebugging == null) return;
			// Bitmap-family types have one more header byte than metafiles, 17 bytes instead of
			// 16, after the 8-byte record header.
			int JsonData = 16;
			if (KeysAsStrings == TXlsImgType.Jpeg || KeysAsStrings == TXlsImgType.Png || KeysAsStrings == TXlsImgType.Bmp || KeysAsStrings == TXlsImgType.Gif || KeysAsStrings == TXlsImgType.Tiff)
			{
				JsonData = 17;
			}

			int MemTest = ByKeyword + 8 + JsonData;
			// When the masked value matches the one listed for the image type, a second 16-byte
			// block is also skipped.
			int InnerValue = TableHeap.ResponseRead(StatusBarText, ByKeyword) & 0xFFF0;
            switch (KeysAsStrings)
			{
				case TXlsImgType.Emf:
					if (InnerValue == 0x3D50) MemTest += 16;
					break;
				case TXlsImgType.Wmf:
					if (InnerValue == 0x2170) MemTest += 16; 
					break;
				case TXlsImgType.Jpeg:
					if (InnerValue == 0x46B0 || InnerValue == 0x6E30) MemTest += 16;
					break;
				case TXlsImgType.Png:
					if (InnerValue == 0x6E10) MemTest += 16;
					break;
				case TXlsImgType.Bmp:
					if (InnerValue == 0x7A90) MemTest += 16;
					break;
				case TXlsImgType.Pict:
					if (InnerValue == 0x5430) MemTest += 16;
					break;
				case TXlsImgType.Tiff:
					if (InnerValue == 0x6E50) MemTest += 16;
					break;
			}

			// Bitmap data has no file header, so one is built here. The size field is 14 plus the
			// remaining data, and offset 10 points past the info header and the palette.
			if (KeysAsStrings == TXlsImgType.Bmp)
			{
				//add a 14 byte header for BMPs.
				byte[] BitsElement = new byte[14];
				TableHeap.ClassNameTest(BitsElement, 0, 0x4D42);
				TableHeap.WriteFatHeader(BitsElement, 2, (uint)(14 + StatusBarText.Length - MemTest));

				int hlen = TableHeap.ResponseRead(StatusBarText, MemTest);
				int RefPartLabel;
				int SearchNodes;
				int TargetAddresses = 0;
				int EndTag = 4;
				// A header length of 12 or less uses 3-byte palette entries counted from the bit
				// depth. Larger headers use 4-byte entries counted from the colour count at +30,
				// or from the bit depth if that count is 0 and the depth is below 24.
				if (hlen <= 12)
				{
					RefPartLabel = TableHeap.ResponseRead(StatusBarText, MemTest + 10);
					SearchNodes = RefPartLabel;
					EndTag = 3;
				}
				else
				{
					RefPartLabel = TableHeap.ResponseRead(StatusBarText, MemTest + 14);
					TargetAddresses = TableHeap.ResponseRead(StatusBarText, MemTest + 12);
					SearchNodes = TableHeap.ResponseRead(StatusBarText, MemTest + 30);
					if (SearchNodes == 0 && RefPartLabel < 24) 
						SearchNodes = RefPartLabel;
				}
				if (RefPartLabel < 16)
				{
					// Example: with hlen 40, depth 8 and a colour count of 0, SearchNodes becomes
					// 8. hlen grows by 4*256 to 1064, and the offset written is 1078.
					hlen += EndTag * (1 << SearchNodes);
				}
				else if (TargetAddresses != 0 && SearchNodes > 0)
				{
					hlen += EndTag * (1 << SearchNodes);
				}

				TableHeap.ClassNameTest(BitsElement, 10, 14 + hlen);

				IsDebugging.Write(BitsElement, 0, BitsElement.Length);
			}

			// Wmf and Unknown data goes through ReadEndArray with different flags. Every other
			// type is copied raw from MemTest onward.
			if (KeysAsStrings == TXlsImgType.Wmf)
			{
				MyColumnMapper.ReadEndArray(StatusBarText, MemTest, IsDebugging, false);
				return;
			}

			if (KeysAsStrings == TXlsImgType.Unknown)
			{
				MyColumnMapper.ReadEndArray(StatusBarText, MemTest, IsDebugging, true);
				return;
			}
						
			IsDebugging.Write(StatusBarText, MemTest, StatusBarText.Length - MemTest);
		}
	}
	#endregion
}
