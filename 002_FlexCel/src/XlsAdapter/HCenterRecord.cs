/*
 * Calls AddSubClassMap(131, 2) on the writer, then TestFloat with 1 when centering and 0
 * otherwise.
 */
namespace FlexCel.XlsAdapter
{
    internal class HCenterRecord : BuilderKey
    {
        internal static void SaveValue(FileActions writer, bool center)
        {
            writer.AddSubClassMap(131, 2);
            if (center)
            {
                writer.TestFloat(1);
                return;
            }
            writer.TestFloat(0);
        }
    }
}
