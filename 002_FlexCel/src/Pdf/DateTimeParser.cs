/*
 * Abstract mapping from one ushort to another, implemented in KnownLayer and TreeTraversal.
 */
namespace FlexCel.Pdf
{
    internal abstract class DateTimeParser
    {
        #region Abstract Methods
        internal abstract ushort OnConnection(ushort IsoDateLocal);
        #endregion
    }
}
