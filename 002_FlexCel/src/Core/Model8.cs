/*
 * Pairs a TUserDefinedFunctionLocation with a TUserDefinedFunction in two fields filled by the
 * constructor.
 */
#nullable disable
namespace FlexCel.Core
{
    internal class Model8
    {
        internal TUserDefinedFunctionLocation Indent;
        internal TUserDefinedFunction TestData;
        internal Model8(TUserDefinedFunctionLocation UserDefinedFunctionLocation, TUserDefinedFunction UserDefinedFunction)
        {
            Indent = UserDefinedFunctionLocation;
            TestData = UserDefinedFunction;
        }
    }
}
