/*
 * Keeps two tables of SparkleChange entries, each 7 by 256, addressed by a LeafDimArray value and
 * a byte. A bool argument picks the table: DefaultValues when true, ClassWriter when false.
 * GetAccessToken stores an entry, and AddChildren reads it back from the same table.
 */
namespace FlexCel.Core
{
    internal class CronExpression
    {
        private readonly SparkleChange[,] ClassWriter = GetCtorArgs();

        private SparkleChange[,] DefaultValues = GetCtorArgs();

        private static SparkleChange[,] GetCtorArgs()
        {
            // The byte index always fits the 256 columns. The LeafDimArray value cast to int must
            // be 0 to 6, or the indexing throws IndexOutOfRangeException.
            return new SparkleChange[7, 256];
        }

        internal bool AddChildren(LeafDimArray Scheme, byte Append, bool SecondaryMail, out SparkleChange SubJoinQuery)
        {
            if (SecondaryMail)
            {
                if (this.DefaultValues == null) this.DefaultValues = GetCtorArgs();
                SubJoinQuery = this.DefaultValues[(int)Scheme, Append];
            }
            else
            {
                SubJoinQuery = this.ClassWriter[(int)Scheme, Append];
            }
            // True only when a non-null entry was stored at that slot.
            return SubJoinQuery != null;
        }

        internal void GetAccessToken(LeafDimArray FastDecode, byte Condition, bool Events, SparkleChange LastAccessDate)
        {
            if (Events)
            {
                if (this.DefaultValues == null) this.DefaultValues = GetCtorArgs();
                this.DefaultValues[(int)FastDecode, Condition] = LastAccessDate;
            }
            else
            {
                this.ClassWriter[(int)FastDecode, Condition] = LastAccessDate;
            }
        }
    }
}
