/*
 * Declares report-side enums, an interface that returns a ChaserCaughtUp from a string, and a
 * struct that groups a string, a CMODType and a TOneCellValue.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	#region Report
	internal enum OutliningData
	{
		SuperClassMap,
		Cres3,
		Layouts,
		Visible
	}
	#endregion

	#region Variables

	/// <summary>
	/// The members are -1 and -2 and none is 0, so default(PersonalInfo) matches neither.
	/// </summary>
	internal enum PersonalInfo
	{
		IListOfT = -1,
		AppendLink = -2,
	}
	#endregion

	#region ExcelLinks
	internal interface GridFileStream
	{
		ChaserCaughtUp GetXML(string ShowVersion);
	}
	#endregion

	#region WorkbookStructs

	internal struct NodeEvent
	{
		public string OutputValues;
		public CMODType StartOffset;
		public TOneCellValue LoadCalled;
	}

	internal enum MD5Wrapper
	{
		Symwriter,
		TheLogs,
		Terminating,
	}

	internal enum StreamAcl
	{
		Objects,
		OutputStates,
		FnDo11,
		Overloads,
		AssemblyScope
	}
	#endregion
}
