namespace FlexCel.Core
{
	/// <summary>
	/// Handler of <see cref="ExcelFile.VirtualCellEndReading"/>.
	/// </summary>
	public delegate void VirtualCellEndReadingEventHandler(object sender, VirtualCellEndReadingEventArgs e);
}
