using System.Security;

namespace FlexCel.Report
{
    /// <summary>
    /// Declares a four-value enumeration numbered 0 to 3, LineBottom first.
    /// </summary>
    internal enum SubKlass
	{
		LineBottom = 0,
		RowSize = 1,
		EmSize = 2,
		InputDatabase = 3,
	}
}
