using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Declares a contract that maps a string argument to a DbUtil.
    /// </summary>
    internal interface ScopeWrapper
    {
		DbUtil UIntPrecision(string Comments);
    }
}
