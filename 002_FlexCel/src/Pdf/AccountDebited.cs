/*
 * Emits a TrueType font with one-byte codes. EmitReadField turns each text character into one byte
 * and tracks the lowest and highest byte used. For compressed subsets it also sets one bit for
 * each value that ASCENDING.GetFieldNames returns. ReadInt64 must run before SimpleIntTest,
 * because it reserves the object numbers that SimpleIntTest writes into the font dictionary along
 * with FirstChar/LastChar and the Widths array for that byte range. GenTypedArg returns the
 * collected bit set, padded to the length ASCENDING.RefreshHandler() asks for.
 */
using System.Collections.Generic;
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class AccountDebited: ATransientMap
	{
		private readonly bool Compressed;
		private readonly bool MasterBus;
		/// <summary>
		/// Lowest byte emitted so far. It stays -1 until the first character arrives, so that 0 can
		/// count as a real minimum.
		/// </summary>
		protected int Features;
		/// <summary>
		/// Highest byte emitted so far; starts at 0.
		/// </summary>
		protected int RetryNoSubject;
		/// <summary>
		/// Object number reserved by ReadInt64 and written as the FontDescriptor reference; 0 means
		/// it is not reserved yet.
		/// </summary>
		private int NameContainer;
		private int Initializers;
		private int PhrasePosition;
		/// <summary>
		/// Bit set filled by MatchStFld, with the most significant bit first in each byte.
		/// </summary>
		private readonly List<byte> FoldData = new List<byte>();

		protected override byte[] EmitReadField(string FontHeight, int AliasToken, int OldNode)
		{
			byte[] ret = new byte[OldNode];
			for (int i = AliasToken; i < AliasToken + OldNode; i++)
			{
				int ch = FontHeight[i];
				byte b = InsertedNode.MergeLiterals(ch);
				ret[i - AliasToken] = b;
				if (Features < 0 || b < Features){Features = b;}
				if (b > RetryNoSubject){RetryNoSubject = b;}
				// Bits are recorded only when the font is both compressed and a subset. This is
				// the same case in which ReadInt64 reserves two extra object numbers.
				if (Compressed && MasterBus)
				{
					int oldNode = ASCENDING.GetFieldNames(ch);
					MatchStFld(oldNode);
				}
			}
			return ret;
		}

		private void MatchStFld(int ChildNodes)
		{
			// Example: value 10 lands in byte 1 (10 / 8) as bit 0x20 (1 << (7 - 2)). Zero bytes
			// are appended until that index exists.
			int i = ChildNodes / 8;
			while (FoldData.Count <= i)
			{
				FoldData.Add(0);
			}
			int mod = ChildNodes % 8;
			FoldData[i] |= unchecked((byte) (1 << (7 - mod)));
		}

		public AccountDebited(TUIFont RouteIterator, int ReturnLabel, bool ExtentCount, TFontSubset MaxColor, bool NewEndTime, bool SkipFinally, CacheHit UrlCategory, TUIFontStyle AllEndpoints, Substitute ViewBag)
			: base(RouteIterator, ReturnLabel, NewEndTime, SkipFinally, UrlCategory, AllEndpoints, ViewBag)
		{
			this.Compressed = ExtentCount;
			this.MasterBus = MaxColor == TFontSubset.Subset;
			Features = -1;
			RetryNoSubject = 0;

			// Byte 0 starts as 0x80, so value 0 is always marked.
			FoldData.Add(0x80);
		}

		private static string FillCollection()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}

		private static string ScaffoldAction()
		{
			return TPdfTokens.GetString(TPdfToken.TrueTypeName);
		}


		private void DeleteUser(ModuleWriter Symbols)
		{
			ListComparer.UpdateRelease(Symbols, TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));

			// If no character was emitted, Features is still -1, so the loop writes a single
			// width, for byte 0.
			int from = Features;
			if (from < 0)
			{
				from = 0;
			}
			for (int i = from; i <= RetryNoSubject; i++)
			{
				byte b = checked((byte) i);
				int fromB = InsertedNode.GetNextReply(b);
				ListComparer.UpdateRelease(Symbols, OtherDest.DoAsserts(Math.Round(InstanceId.AsJson(InstanceId.FlattenImage(fromB, false, ColumnStrProp3, NullableOf)))));
			}
			ListComparer.UpdateRelease(Symbols, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		internal override TFChunkReader GuidToString(SparkleKeys SchemaProvider, int LastReading, int Int64N, bool TimeMinutes)
		{
			return UpdateAll(SchemaProvider, LastReading, Int64N, TimeMinutes);
		}

		public override double ColumnText(SparkleKeys Script, bool Numerator, int IsOnProvider, int ComboBox)
		{
			int[] v = new int[ComboBox];
			bool[] round = new bool[ComboBox];
			for (int i = 0; i < ComboBox; i++)
			{
				v[i] = InstanceId.FlattenImage(Script.HandlePackage[IsOnProvider + i], true, ColumnStrProp3, NullableOf);
			}

			return InstanceId.OnCodeChanged(v, Numerator, round);
		}

		public override void ReadInt64(ModuleWriter LocalEndPoint, ActivityDay ConsumedData)
		{
			base.ReadInt64(LocalEndPoint, ConsumedData);
			if (NameContainer <= 0)
			{
				// Numbers are reserved only once, so repeated calls keep referring to the same
				// objects.
				NameContainer = ConsumedData.Redefine();
				if (MasterBus && Compressed)
				{
					Initializers = ConsumedData.Redefine();
					PhrasePosition = ConsumedData.Redefine();
				}
			}
		}

		public override void SimpleIntTest(ModuleWriter OtherIds, ActivityDay TestRegister)
		{
			LogRecordType.InSearch1(TestRegister, OtherIds, LastRead);
			DefaultSource.Invert(OtherIds);
			DefaultSource.TestOneMinute(OtherIds, TPdfToken.TypeName, TPdfToken.FontName);
			DefaultSource.InitResolver(OtherIds, TPdfToken.SubtypeName, ScaffoldAction());
			DefaultSource.InitResolver(OtherIds, TPdfToken.BaseFontName, ConfirmtName(Compressed, MasterBus));
			// The WinAnsi Encoding entry is left out when InstanceId.WhatNext() is true.
			if (!InstanceId.WhatNext())
			{
				DefaultSource.InitResolver(OtherIds, TPdfToken.EncodingName, FillCollection());       
			}
            
			long firstChar = Features;
			if (firstChar < 0)
			{
				firstChar = 0;
			}

			DefaultSource.InitResolver(OtherIds, TPdfToken.FirstCharName, OtherDest.EmitSideEffect(firstChar));
			DefaultSource.InitResolver(OtherIds, TPdfToken.LastCharName, OtherDest.EmitSideEffect(RetryNoSubject));
	
			DefaultSource.InitResolver(OtherIds, TPdfToken.FontDescriptorName, LogRecordType.RemoveBuffer2(NameContainer));
			DeleteUser(OtherIds);

			DefaultSource.ProcessSend(OtherIds);
			LogRecordType.TestInt64RefId(OtherIds);
			OtherIds.TryHandleCopy(TestRegister);
			AddOrdered(OtherIds, NameContainer, Initializers, PhrasePosition, TestRegister, Compressed, MasterBus);
		}

		public override byte[] GenTypedArg()
		{
			// Pads the list to at least maxLength + 1 bytes; for example, RefreshHandler()
			// returning 20 gives at least 3 bytes.
			int maxLength = ASCENDING.RefreshHandler() / 8;
			for (int i = FoldData.Count; i <= maxLength; i++)
			{
				FoldData.Add(0);
			}

			return FoldData.ToArray();
		}
	}
}
