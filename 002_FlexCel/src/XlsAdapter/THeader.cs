namespace FlexCel.XlsAdapter
{
	#region File Parts
	internal class OpType: TChartDataRecord
	{
		internal TWorkbookGlobals FermionTerms;

		internal OpType(int offset, byte[] baseStream, TContinueRecord container): base(offset, baseStream, container)
		{
		}

		internal int Field6
		{
			get
			{
				return GenericEnum(6);
			}
		}


		internal int ItemIndex
		{
			get
			{
				return GenericEnum(8);
			}
			set
			{
				IsTable(8, value);
			}
		}
		

		/// <summary>
		/// The font the FBI record scales (the word at 8), under the name the chart reader (TChartRecords)
		/// reads it by.
		/// </summary>
		internal int OperatorIndex
		{
			get { return ItemIndex; }
		}

		internal override TBaseRecord RenameProject(TypeManager activeCell, TCopyContext oAuthWorkflow)
		{
         OpType ret = (OpType)base.RenameProject(activeCell, oAuthWorkflow);
			// When the workflow has no target TWorkbookGlobals, the source one is reused as the target.
			TWorkbookGlobals gb = oAuthWorkflow.ScssOption;
			if (gb == null) gb = FermionTerms;
			ret.NestedArray(FermionTerms, gb, oAuthWorkflow);
			ret.FermionTerms = gb;

			return ret;
		}

      /// <summary>
      /// Copies the entry picked by ItemIndex into the target list and then stores its new position
      /// back into ItemIndex.
      /// </summary>
      private void NestedArray(TWorkbookGlobals docUlData, TWorkbookGlobals gb, TCopyContext oAuthWorkflow)
		{

			int catalog = ItemIndex;
			// Stored values skip one slot. A stored 4 maps to 0 and values above 4 move down by
			// one, for example 6 becomes 5. Anything out of range also falls back to 0.
			if (catalog == 4) catalog = 0;
			if (catalog > 4) catalog--;
			if (catalog < 0 || catalog >= docUlData.FontList.h3afd4e0c73584368a0ef42f3ce351f21) catalog = 0;	
  		
			{
				TFontRecord ss = (TFontRecord)TBaseRecord.CopyOrNull(docUlData.FontList[catalog], oAuthWorkflow);
				ss.CommandVersion = false;
				// The copy is added to the target list, and ItemIndex takes the position it
				// receives there.
				ItemIndex = gb.FontList.LoadPackages(ss);
            // The source entry keeps the new position, presumably so that later lookups can find
            // the copy.
            docUlData.FontList[catalog].TheFolder = ItemIndex;
			}
		}
	}

	internal class ListBlobEntry: TChartDataRecord
	{
		internal ListBlobEntry(int offset, byte[] baseStream, TContinueRecord container): base(offset, baseStream, container)
		{
		}

		internal int Byte2
		{
			get
			{
				return RecordData[2];
			}
		}

		internal bool Bit4Clear
		{
			get
			{
				return ((RecordData[0] & 0x0010) == 0);
			}
		}

		internal bool Bit1Clear
		{
			get
			{
				return ((RecordData[0] & 0x0002) == 0);
			}

		}
	}

	internal class CompileLess: TChartDataRecord
	{
		internal CompileLess(int offset, byte[] baseStream, TContinueRecord container): base(offset, baseStream, container)
		{
		}

		internal int Word0
		{
			get
			{
				return GenericEnum(0);
			}
		}

		internal int Word2
		{
			get
			{
				return GenericEnum(2);
			}
		}
		internal int SignedWord4
		{
			get
			{
				// The word at offset 4 is read as a signed 16-bit value, so 0xFFFF gives -1.
				return (short)GenericEnum(4);
			}
		}

		#region Names the text record reads
		/// <summary>What the text is linked to (TLinkOption: title, an axis title or a data label), the word at 0.</summary>
		internal int LinkKind { get { return Word0; } }

		/// <summary>The series a data label belongs to, the word at 2.</summary>
		internal int SeriesIndex { get { return Word2; } }

		/// <summary>The point a data label belongs to, the signed word at 4 (-1 for the whole series).</summary>
		internal int OffsetFromStart { get { return SignedWord4; } }
		#endregion
	}
	#endregion
}
