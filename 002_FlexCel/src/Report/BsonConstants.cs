using System.Security;

namespace FlexCel.Report
{
    /// <summary>
    /// Declares a four-value enumeration numbered 0 to 3, ElseIf first.
    /// </summary>
    internal enum BsonConstants
	{
		ElseIf = 0,
		WExtra = 1,
        EmptyTypeArray = 2,
        Types = 3, 
	}
}
