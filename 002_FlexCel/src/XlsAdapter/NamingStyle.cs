/*
 * Adds no behavior and passes all three arguments to SimpleJob1.
 */
namespace FlexCel.XlsAdapter
{
    internal class NamingStyle : SimpleJob1
    {
        internal NamingStyle(int FalseBool, byte[] LabelText, Input1Checker OriginalAssets) : base(FalseBool, LabelText, OriginalAssets) { }
    }
}
