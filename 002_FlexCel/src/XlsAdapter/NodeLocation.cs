/*
 * Layout record: four longs at offsets 0 to 12 form a rectangle scaled by 1/4000. A lazily found
 * StackFrameNode child supplies lines and a layout when present; when it is missing or has no
 * owner, NormalIf3 falls back to BadContentType.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class NodeLocation: FeedElement
	{
		[Borrower]
		private StackFrameNode rela;
		internal NodeLocation(int col, byte[] abrowTableChecksum, TFormulaChain versionFieldname): base(col, abrowTableChecksum, versionFieldname)
		{
		}

		/// <summary>
		/// Caches the StackFrameNode once found; a failed lookup is not cached, so later calls
		/// search again.
		/// </summary>
		private bool Except()
		{
			if (rela != null) return true;
			rela = this.TestAndInNotIn<StackFrameNode>();
			if (rela == null) return false;
			return true;
		}

		internal long NameList
		{
			get
			{
				return ParseLong(0);
			}
		}

		internal long InnerContent
		{
			get
			{
				return ParseLong(4);
			}
		}

		internal long DeviceId
		{
			get
			{
				return ParseLong(8);
			}
		}

		internal long GlobalSettings
		{
			get
			{
				return ParseLong(12);
			}
		}

		internal int NormalIf3(MethodEntry column)
		{
			if (!Except()) return BadContentType();

			if (!rela.HasOwner()) return BadContentType();

			return rela.CreateLines();
		}

		private byte BadContentType()
		{
			CultureInfoDTO isInDropZone = this.TestAndInNotIn<CultureInfoDTO>();
			if (isInDropZone != null)
			{
				// A CultureInfoDTO child with bit 0 of its value at offset 2 clear forces 7;
				// otherwise byte 16 of this record is returned.
				if ((isInDropZone.SendHelpPage() & 1) == 0) return 7;
			}
			return TextConvert[16];
		}

		internal bool QuoteWraps2(MethodEntry metaInterestedProperty)
		{

			// The first AsyncAction passing all four checks decides the result from byte 0x18;
			// without one, the result is true only when NormalIf3 returns 7.
			for (int i = 0; i < CacheEnabled.NumberUpdated; i++)
			{
				AsyncAction response1 = CacheEnabled[i] as AsyncAction;
				if (response1 != null)
				{
					if (response1.RequiredArity < 10) continue;

					if (response1.IsDefType != 15) continue;

					if (response1.TextConvert[0x14] != 0x02) continue;
					if (MergeResult.RunAndWait(response1.TextConvert, 0x16) != 47) continue;

					return response1.TextConvert[0x18] == 1;
				}
			}
			if (NormalIf3(metaInterestedProperty) != 7) return false;

			return true;
		}

		internal int OperationType
		{
			get
			{
				return Calculate(18);
			}
		}
		public int DBHost
		{
			get
			{
				// Returns 0 or 4, not a boolean; OpenDocuments likewise returns 0 or 8.
				return OperationType & 4;
			}
		}

		public int OpenDocuments
		{
			get
			{
				return OperationType & 8;
			}
		}

		public TChartRelativeRectangle IsMutable()
		{
			// E.g. a NameList of 2000 gives 0.5.
			return new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor,
				NameList / 4000.0, InnerContent / 4000.0, DeviceId / 4000.0, GlobalSettings / 4000.0);
		}

		public TChartRelativeRectangle? ParseStub()
		{
			if (!Except()) return null;
			return rela.CreateRuns();
		}
	}
}
