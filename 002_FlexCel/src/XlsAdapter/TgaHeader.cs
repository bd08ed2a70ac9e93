/*
 * Wraps a record whose body the base class holds and exposes numeric fields at fixed byte offsets
 * through Calculate and TestFloat. Before IsMinima or AddCandidates writes the record, the fields
 * at offsets 4 and 6 are written back through their properties, so each holds at least 1. HttpUrl
 * maps a sheet visibility value onto bits 1 and 4 of the field at offset 8.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TgaHeader : ToplevelBlock
	{
		internal TypeDefProps Stsfld;

		internal TgaHeader(int CurrentPath, byte[] PreviousChar, TFormulaChain WindowIsOpen)
			: base(CurrentPath, PreviousChar, WindowIsOpen)
		{
		}

		internal TgaHeader()
			: base(61, 
			new byte[] 
				{
				0, 0, //xWin
				0, 0, //yWin
				249, 81,
				71, 49, 56, 0, 0, 0, 0, 0,
				1, 0,
				88, 2
				},
				null)
		{
		}

		private int WaitForResult(int MarkerType)
		{
			int Result = Calculate(MarkerType);
			// Any result that is not above zero reads as 1; for example, a stored 0 becomes 1.
			if (Result > 0) return Result;
			return 1;
		}

		internal int IsBackground
		{
			// The (short) cast sign-extends, so a stored 0xFFFF reads as -1.
			get { return (short)Calculate(0); }
			set { TestFloat(0, (ushort)value); }
		}

		internal int MTA2STA
		{
			get { return (short)Calculate(2); }
			set { TestFloat(2, (ushort)value); }
		}

		internal int LineItems
		{
			get { return WaitForResult(4); }
			set { TestFloat(4, value); }
		}

		internal int CommandTimeout
		{
			get { return WaitForResult(6); }
			set { TestFloat(6, value); }
		}

		internal int OptionalInput
		{
			get { return Calculate(8); }
			set { TestFloat(8, value); }
		}

		internal int IndexSize
		{
			get { return Calculate(10); }
			set
			{
				// Setting this also resets offset 12 to 0 and offset 14 to 1.
				TestFloat(10, value);
				TestFloat(12, 0);
				TestFloat(14, 1);
			}
		}

		internal int RequiresAmount
		{
			get { return Calculate(12); }
			set { TestFloat(12, value); }
		}

		internal int HttpBadRequest
		{
			get { return Calculate(14); }
			set { TestFloat(14, value); }
		}

		internal int MapReduce
		{
			get { return Calculate(16); }
			set { TestFloat(16, value); }
		}

		internal override void IsMinima(RenderStatus JustAInt32, BsonInfo NavigateBack, int Employer)
		{
			// Nothing is written when the excluded-record flags include SheetSelected.
			if ((NavigateBack.ExitCode & TExcludedRecords.SheetSelected) != 0) return;

			// Each self-assignment writes back the value from WaitForResult, replacing a stored
			// value of zero or below with 1.
			LineItems = LineItems;
			CommandTimeout = CommandTimeout;
			
			TextConvert[9] = 0;
			
			base.IsMinima(JustAInt32, NavigateBack, Employer);
		}

	    internal override void AddCandidates(BackingField UniversalTime, int Occupied, InsertPosition CurrentResult)
		{
			LineItems = LineItems;
			CommandTimeout = CommandTimeout;

			base.AddCandidates(UniversalTime, Occupied, CurrentResult);
			UniversalTime.ShowEmailList(61);
			UniversalTime.ValidateXml(0);
			UniversalTime.ReadStringInfo(TextConvert, 10, 2);
	    }

		internal void IsModule(SparkleFetcher Street2)
		{
			TypeDefProps.GetViewFolder(ref Stsfld, Street2);
		}

		internal void HttpUrl(TXlsSheetVisible DnsSafeHost)
		{
			// Hidden sets bit 1 and clears bit 4, VeryHidden does the reverse, and Visible clears
			// both; any other value leaves the field unchanged.
			switch (DnsSafeHost)
			{
				case TXlsSheetVisible.Hidden:
					OptionalInput = (OptionalInput & ~4) | 1;
					break;
				case TXlsSheetVisible.VeryHidden:
					OptionalInput = (OptionalInput & ~(1)) | 4;
					break;
				case TXlsSheetVisible.Visible:
					OptionalInput &= ~5;
					break;
			}
		}
	}
}
