using FlexCel.Core;
using FlexCel.Render;
using System.Resources;
using System.Diagnostics;

namespace FlexCel.XlsAdapter
{
	///<summary>
	///6.2.2 CF - Conditional Formatting Rule
	///This record specifies conditional formatting information for a cell or a range of cells.  
	///</summary>
	internal class TimeReporter: AppBase
	{
		#region Constructors
		internal TimeReporter(int id, byte[] data, Facebook cFile): base(id, data, cFile){}
		#endregion
	}
}
