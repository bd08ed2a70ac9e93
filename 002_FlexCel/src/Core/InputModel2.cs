/*
 * Immutable record holding a MethodExpr, three integers and a string. All fields are set once by
 * the constructor and are readonly afterwards.
 */
namespace FlexCel.Core
{
    internal sealed class InputModel2
    {
        [Borrower]
        internal readonly MethodExpr CanExecute;
        internal readonly int AuthBasic401;
        internal readonly int Placed;
        internal readonly int CurrentTabPage;
        internal readonly string ResourceXslt;

        internal InputModel2(MethodExpr IndentChars, int ActualSize, int NtlmSupport, int Member4, string DefaultToken)
        {
            CanExecute = IndentChars;
            AuthBasic401 = ActualSize;
            Placed = NtlmSupport;
            CurrentTabPage = Member4;
            ResourceXslt = DefaultToken;
        }
    }
}
