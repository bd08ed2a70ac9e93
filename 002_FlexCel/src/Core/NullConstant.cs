/*
 * A ReadingMode subclass whose member lookup never resolves names, returning them unchanged.
 */
namespace FlexCel.Core
{
    internal sealed class NullConstant : ReadingMode
    {
        #region Constructors

		internal NullConstant(ReadDirection direction, EmptyExpr empty)
            : base(direction, empty) 
		{
		}
		#endregion
        #region Private Methods

        protected override object TryGetMember(string s)
        {
            // A null input returns null.
            return s;
        }

        #endregion
    }
}
