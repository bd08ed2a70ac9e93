/*
 * An immutable pair of an int and a CopyState array, both set once in the constructor; the array
 * reference is stored as given.
 */
namespace FlexCel.Core
{
    internal class HtmlConstants
    {
        public readonly int CneHasValue;
        public readonly CopyState[] NewPassword;

        public HtmlConstants(int Deletejob, CopyState[] TypeParameter)
        {
            NewPassword = TypeParameter;
            CneHasValue = Deletejob;
        }
    }

}
