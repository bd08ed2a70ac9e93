using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Declares a contract that exposes two read-only integer properties.
    /// </summary>
    internal interface PersonModel
    {
		int OptionalValue {get;}
		int ValueTwo { get;}
		
    }
}
