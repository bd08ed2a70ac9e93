/*
 * Declares Compiler, a contract that maps one string argument to a TypeCast.
 */
namespace FlexCel.Report
{
    internal interface Compiler
    {
        TypeCast TestTrueTrue(string IsInCallback);

    }
}
