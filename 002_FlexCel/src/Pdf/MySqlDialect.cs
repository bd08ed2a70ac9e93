/*
 * Immutable pair of an int and a long, set only through the constructor.
 */
namespace FlexCel.Pdf
{
    internal struct MySqlDialect
    {
        public readonly int FrontModel;
        public readonly long SmartPolicy;

        public MySqlDialect(int param, long value)
        {
            FrontModel = param;
            SmartPolicy = value;
        }
    }
}
