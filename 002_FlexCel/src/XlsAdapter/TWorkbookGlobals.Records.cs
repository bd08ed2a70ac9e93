namespace FlexCel.XlsAdapter;

/// <summary>
/// The members of the workbook data that the xls records read under their own names.
/// </summary>
internal partial class TWorkbookGlobals
{
	/// <summary>
	/// The style formats (StyleFormats), under the name the save data reads them by: TSaveData.WriteRID
	/// places the cell formats after them (Settings.StrRun of them) in the xls XF list.
	/// </summary>
	internal TXFRecordList Settings => StyleFormats;
}
