/*
 * Writes a Type0 font with one CIDFontType2 descendant, a ToUnicode stream, a descriptor and, for
 * subsets, a CIDSet. FromString and TryReadAt first record each used code into Writers and
 * NewText. Writers later supplies the DW and W entries, and NewText supplies the unicode map when
 * Registration.RemovePrefix is null. EmitLoad encodes text and OnEndRequest measures it.
 * NonJsonPartial must run before RemoveLeft, because it allocates the object ids that RemoveLeft
 * writes and references.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal class MongoDBRef: ContextImpl
	{
		private DateFormat NewText;

		/// <summary>
		/// Object ids are zero until NonJsonPartial sets them. QueryParam and OnNext, the CIDSet
		/// and its length, are set only in subset mode.
		/// </summary>
		int FullVersion;
		int MaxDaysInMonth;
		int Synchronous;
		int Accept;
		int QueryParam;
		int OnNext;

		TheConstructor Writers;
		bool MinRevision;

		public MongoDBRef(TUIFont RootElement, int LocalEndPoint, TFontSubset StartDate, bool AboutMe, bool TypeInstance, 
			ParentSource Member, TUIFontStyle CtorInfo, MethodTreeNode SourceId)
			:base(RootElement, LocalEndPoint, AboutMe, TypeInstance, Member, CtorInfo, SourceId)
		{
			Writers = new TheConstructor();
			NewText = new DateFormat();
			MinRevision = StartDate == TFontSubset.Subset;
		}

		private static string GetRoDataRVA()
		{
			return PdbLine.CloseInternal(TPdfToken.IdentityHName);
		}

		/// <summary>
		/// Stores UpdateDelay as two big-endian bytes at JobKey: 0x1234 gives 0x12 then 0x34. Bits
		/// above 16 are dropped.
		/// </summary>
		internal static void RemoveListener(byte[] Opener, int JobKey, int UpdateDelay)
		{
			Opener[JobKey + 1] = (byte)(UpdateDelay);
			Opener[JobKey] = (byte)(UpdateDelay >> 8);
		}

		/// <summary>
		/// Encodes each code as two bytes. A two-char unit that RequestImage detects becomes one
		/// code, so the output can be shorter than the buffer. For example, 'a' plus one such unit
		/// is 3 chars and 6 bytes allocated, but only 4 are used, so the array is resized to 4.
		/// </summary>
		internal override byte[] EmitLoad(string FontWeight)
		{
			byte[] Result = new byte[FontWeight.Length * 2];
			int i = 0;
			int j = 0;
			while (i < FontWeight.Length)
			{
				if (UrlRegistry.RequestImage(FontWeight, i))
				{
					int StyleDoodad = UrlRegistry.TestAllCount(FontWeight, i);
					int tagSize = NodeStatus.ContainsAll(StyleDoodad, true);
					RemoveListener(Result, j, Registration.ShouldBe(tagSize, StyleDoodad));

                    j += 2;
                    i += 2;
				}
				else
				{
					int tagSize = NodeStatus.ContainsAll(FontWeight[i], true);
					RemoveListener(Result, j, Registration.ShouldBe(tagSize, (char)FontWeight[i]));

                    j += 2;
                    i++;
				}
			}
			if (j < Result.Length) Array.Resize(ref Result, j);
			return Result;
		}

		/// <summary>
		/// Positions flagged by EndGetMessages add nothing here. Codes owned by another font are
		/// measured by that font and flagged. The rest become ids, which go with the flags to
		/// NodeStatus.MetadataHeaps, and its result is added.
		/// </summary>
		public override double OnEndRequest(string Quality)
		{
			double Result = 0;

			int[] ids = new int[Quality.Length];
			bool[] sub = new bool[Quality.Length];
			for (int i = 0; i < ids.Length; i++)
			{
				if (UrlRegistry.EndGetMessages(Quality, i))
				{
					sub[i] = true;
					ids[i] = 0;
				}
				else
				{
					int cid = UrlRegistry.TestAllCount(Quality, i);
					MimeType ff = GetJsonWrite(cid, 0);
					if (!ReferenceEquals(ff, this) && ff != null)
					{
						Result += ff.OnEndRequest(UrlRegistry.WriteRVA(cid));
						sub[i] = true;
						ids[i] = 0;
					}
					else ids[i] = NodeStatus.ContainsAll(cid, true);
				}
			}

			return Result + NodeStatus.MetadataHeaps(ids, sub);			
		}


		public override Associations[] ReadTypeSpec(string DetailColumn)
		{
			int[] cids = new int[DetailColumn.Length];
			for (int i = 0; i < cids.Length; i++)
			{
				cids[i] = NodeStatus.ContainsAll(DetailColumn[i], false);
			}
			return NodeStatus.DwordDiv(DetailColumn, cids);
		}

		public override void NonJsonPartial(MethodExpr Bipart, Notify ExtentCount)
		{
			base.NonJsonPartial(Bipart, ExtentCount);
			// The FullVersion guard keeps the first ids across repeated calls, and the call order
			// fixes which id each field receives.
			if (FullVersion <= 0)
			{
				FullVersion = ExtentCount.TestCount();
				MaxDaysInMonth = ExtentCount.TestCount();
				Synchronous = ExtentCount.TestCount();
				Accept = ExtentCount.TestCount();

				if (MinRevision)
				{
					QueryParam = ExtentCount.TestCount();
					OnNext = ExtentCount.TestCount();
				}
			}
		}

		private void GoHome(MethodExpr HasPublicKey)
		{
			ScopeFixture.EnableShutdown(HasPublicKey, TPdfToken.DWName, Writers.SetFlag());
            ScopeFixture.NotNullCheck(HasPublicKey, TPdfToken.WName, Writers.FindNextTool());
		}


		/// <summary>
		/// Writes the Type0 font with id BrokenBrowsers, pointing at descendant MaxDaysInMonth and
		/// ToUnicode Synchronous. It then writes that descendant, pointing at descriptor
		/// FullVersion, and finally the ToUnicode stream and the descriptor.
		/// </summary>
		public override void RemoveLeft(MethodExpr IsRetargetable, Notify FileID)
		{
			SeatQuantity.GenericUri(FileID, IsRetargetable, BrokenBrowsers);
			ScopeFixture.WriteChars(IsRetargetable);
			ScopeFixture.SetProperty(IsRetargetable, TPdfToken.TypeName, TPdfToken.FontName);
			ScopeFixture.SetProperty(IsRetargetable, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			ScopeFixture.NotNullCheck(IsRetargetable, TPdfToken.BaseFontName, SetUpProvider(true, MinRevision));
			ScopeFixture.NotNullCheck(IsRetargetable, TPdfToken.EncodingName, GetRoDataRVA());
			ScopeFixture.NotNullCheck(IsRetargetable, TPdfToken.DescendantFontsName, 
				PdbLine.CloseInternal(TPdfToken.OpenArray) + SeatQuantity.GuessHintType(MaxDaysInMonth) + PdbLine.CloseInternal(TPdfToken.CloseArray));
			ScopeFixture.NotNullCheck(IsRetargetable, TPdfToken.ToUnicodeName, SeatQuantity.GuessHintType(Synchronous));
			ScopeFixture.WrapMessage(IsRetargetable);
			SeatQuantity.AddReader(IsRetargetable);

			SeatQuantity.GenericUri(FileID, IsRetargetable, MaxDaysInMonth);
			ScopeFixture.WriteChars(IsRetargetable);
			ScopeFixture.SetProperty(IsRetargetable, TPdfToken.TypeName, TPdfToken.FontName);
			ScopeFixture.SetProperty(IsRetargetable, TPdfToken.SubtypeName, TPdfToken.CIDFontType2Name);
			ScopeFixture.NotNullCheck(IsRetargetable, TPdfToken.BaseFontName, SetUpProvider(true, MinRevision));
			QueueMessage.TestAsGuid(IsRetargetable, PdbLine.CloseInternal(TPdfToken.CIDSystemInfo));
			QueueMessage.TestAsGuid(IsRetargetable, PdbLine.CloseInternal(TPdfToken.CIDToGIDMap));

			GoHome(IsRetargetable);

			ScopeFixture.NotNullCheck(IsRetargetable, TPdfToken.FontDescriptorName, SeatQuantity.GuessHintType(FullVersion));
			ScopeFixture.WrapMessage(IsRetargetable);
			SeatQuantity.AddReader(IsRetargetable);

			IsRetargetable.JRawValue(FileID);
			GetDataForSpan(IsRetargetable, FileID);

			// The CIDSet ids are set only under MinRevision, which is the same flag that makes
			// ModeKindTest write the CIDSet.
			ModeKindTest(IsRetargetable, FullVersion, QueryParam, OnNext, FileID, true, MinRevision);
		}


		/// <summary>
		/// Follows WriteUInt64's pattern, with Synchronous as the stream id and Accept as the
		/// length object.
		/// </summary>
		private void GetDataForSpan(MethodExpr IsAtLineBegin, Notify IndexCount)
		{
			SeatQuantity.GenericUri(IndexCount, IsAtLineBegin, Synchronous);
			MvxRequestedBy.Start1(IsAtLineBegin, Accept, DelAndC1Table);
			long before = IsAtLineBegin.ModuleType; ;

			bool wasLocked = IsAtLineBegin.IsLocked;
			try
			{
				IsAtLineBegin.IsLocked = DelAndC1Table;
				TestMapUInt64(IsAtLineBegin);
			}
			finally
			{
				IsAtLineBegin.IsLocked = wasLocked;
			}

			long after = IsAtLineBegin.ModuleType;
			MvxRequestedBy.RemoveAll(IsAtLineBegin);

			SeatQuantity.AddReader(IsAtLineBegin);

			SeatQuantity.GenericUri(IndexCount, IsAtLineBegin, Accept);
			QueueMessage.TestAsGuid(IsAtLineBegin, (after - before).ToString(CultureInfo.InvariantCulture));
			SeatQuantity.AddReader(IsAtLineBegin);
		}

		private void TestMapUInt64(MethodExpr GivenName)
		{
			// Carriage returns are stripped, so only \n line breaks reach the stream and its
			// counted length.
			string Buf = PdbLine.CloseInternal(TPdfToken.ToUnicodeData).Replace("\r", "");
			QueueMessage.TestAsGuid(GivenName, Buf);

			if (Registration.RemovePrefix == null)
				QueueMessage.TestAsGuid(GivenName, NewText.ReconnectTo());
			else
				QueueMessage.TestAsGuid(GivenName, Registration.RemovePrefix.IdlePool.ReconnectTo());

			Buf = PdbLine.CloseInternal(TPdfToken.ToUnicodeData2).Replace("\r", "");
			QueueMessage.TestAsGuid(GivenName, Buf);
		}

		/// <summary>
		/// Sets ItemChanged bits, most significant bit first. For example, 20 gives 19 / 8 + 1 = 3
		/// bytes: 0xFF, 0xFF, then 0xFF &lt;&lt; 4 = 0xF0. Registration.RemovePrefix must be
		/// non-null here.
		/// </summary>
		public override byte[] GetGridFS()
		{
			int bufSize = (Registration.RemovePrefix.ItemChanged - 1) / 8 + 1;
			byte[] buf = new byte[bufSize];
			int i;
			for (i = 0; i < buf.Length - 1; i++)
			{
				buf[i] = 0xFF;
			}

			//limit to used codes, else it will fail in PDF-A.
			int bitToUse = ((Registration.RemovePrefix.ItemChanged - 1) % 8) + 1;
			buf[buf.Length - 1] = (byte)(0xFF << (8 - bitToUse));

			return buf;
		}

		/// <summary>
		/// Returns whether this font has the code; if not, fallbacks from level InputType down may
		/// claim it and return true. The code is recorded when this font has it or at level 0, so
		/// the top font still records codes no fallback covers, while returning false.
		/// </summary>
		public override bool TryReadAt(int SourceColumn, int InputType)
		{
			bool Result = NodeStatus.FindTable(SourceColumn);
			if (!Result)
			{
				MimeType ff = ExampleWith(InputType);
				if (ff != null && ff.TryReadAt(SourceColumn, InputType + 1)) return true;
			}

            if (Result || InputType == 0)
			{
				int tagSize = NodeStatus.ContainsAll(SourceColumn, true);
				int digit = Registration.ShouldBe(tagSize, SourceColumn);

				Writers.DoSearch((char)digit, NodeStatus.LoadString(tagSize));
				NewText.ListQueues(digit, SourceColumn);
			}

			return Result;
		}

		/// <summary>
		/// Walks the string the same way EmitLoad does, starting each lookup at fallback level 0.
		/// </summary>
		public override void FromString(string StartColumn)
		{
			int i = 0;
			while (i < StartColumn.Length)
			{
				if (UrlRegistry.RequestImage(StartColumn, i))
				{
					TryReadAt(UrlRegistry.TestAllCount(StartColumn, i), 0);
					i += 2;
				}
				else
				{
					TryReadAt(StartColumn[i], 0);
					i++;
				}
			}
		}


	}
}
