/*
 * Adds no members; construction forwards all three arguments unchanged to AccountStrings.
 */
namespace FlexCel.XlsAdapter
{
    internal class NullOptimizer : AccountStrings
    {
        internal NullOptimizer(int ScriptArgs, byte[] ZoomComboBox, OptionValue RequestEmail)
            : base(ScriptArgs, ZoomComboBox, RequestEmail)
        {
        }
    }
}
