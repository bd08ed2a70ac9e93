/*
 * Writes a string as ASCII plus a newline via CurrentChain.TestSelectMany.
 */
namespace FlexCel.Pdf
{
    internal static class ReliefData
    {
        public static void FieldTests(Int32JsonToken LinkedId, string Minimum)
        {
            CurrentChain.TestSelectMany(LinkedId, Minimum);
        }
    }
}
