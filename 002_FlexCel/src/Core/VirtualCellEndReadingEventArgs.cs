using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Arguments of <see cref="ExcelFile.VirtualCellEndReading"/>, which fires when a file read in virtual mode has
	/// no more cells.
	/// </summary>
	public class VirtualCellEndReadingEventArgs : EventArgs
	{
	}
}
