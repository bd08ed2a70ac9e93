using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class TPxlSaveData {

        [Borrower] internal TWorkbookGlobals Owner;

	    /// <summary>
	    /// Yields null while there is no Owner.
	    /// </summary>
	    internal IFlexCelPalette Palette {get { return Owner == null ? null: Owner.Xls;}}
		internal TPxlSaveData (TWorkbookGlobals owner)
		{
			Owner = owner;
		}

		/// <summary>
		/// Indices below zero or above the owner's bound map to 0; an in-range index above 65535
		/// makes the checked cast throw OverflowException.
		/// </summary>
		internal ushort ClampIndex(int index)
		{
		    if (index < 0 || index > Owner.CellFormats.h3afd4e0c73584368a0ef42f3ce351f21) 
		    {
				index = 0;
			}
			return checked((ushort)index);
		}

		/// <summary>
		/// The workbook data (Owner), under the name the cell and format writers read it by.
		/// </summary>
		internal TWorkbookGlobals Drvdcls { get { return Owner; } }

		/// <summary>
		/// The palette (Palette), under the name the format writers pass to the colour conversions.
		/// </summary>
		internal IFlexCelPalette ColorPalette { get { return Palette; } }

		/// <summary>
		/// The cell format index as written in a cell record (ClampIndex), under the name the cell
		/// writers call.
		/// </summary>
		internal ushort PromptToLogin(int index)
		{
			return ClampIndex(index);
		}
	}
}
