/*
 * Holds four ints and prints them rescaled to a 1000-unit scale.
 */
using System.Globalization;

namespace FlexCel.Pdf;

internal struct TextMap
{
	internal int FolderClosed;

	internal int MasTable;

	internal int SsaForm;

	internal int LengthTable;

	internal TextMap(int DateWithAllDay, int CancelCommand, int OldProxy, int FoldersPath)
	{
		FolderClosed = DateWithAllDay;
		SsaForm = OldProxy;
		MasTable = CancelCommand;
		LengthTable = FoldersPath;
	}

	/// <summary>
	/// Each value becomes value * 1000 / ReceiveCalls truncated toward zero, in constructor
	/// argument order; e.g. 100, -50, 900, 700 over 2048 give "48 -24 439 341".
	/// </summary>
	internal string Prepend(int ReceiveCalls)
	{
		return ((int)((double)FolderClosed * 1000.0 / (double)ReceiveCalls)).ToString(CultureInfo.InvariantCulture) + " " + ((int)((double)MasTable * 1000.0 / (double)ReceiveCalls)).ToString(CultureInfo.InvariantCulture) + " " + ((int)((double)SsaForm * 1000.0 / (double)ReceiveCalls)).ToString(CultureInfo.InvariantCulture) + " " + ((int)((double)LengthTable * 1000.0 / (double)ReceiveCalls)).ToString(CultureInfo.InvariantCulture);
	}
}
