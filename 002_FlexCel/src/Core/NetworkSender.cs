/*
 * Abstract base for objects built from adapter data. Subclasses must implement Browser,
 * LoadComments and CreateLabel. BTreeMatches defaults to false and UpdateBookmark does nothing
 * unless overridden. The two protected static helpers pass their arguments straight to
 * SimpleAnchor.AsDynamic and TExcelTypes.ConvertToAllowedObject, so subclasses share those
 * routines.
 */
namespace FlexCel.Core
{
internal    abstract    class NetworkSender {
internal virtual  bool BTreeMatches { get { return false; } }
        internal abstract object Browser(AdoUtil Data, int Value1, int Value2, int Value3, int Value4, int Value5, int Value6, AssemblyInfo Info, VectorParent Parent);
        /// <summary>
        /// All six values are passed by reference, so whatever SimpleAnchor.AsDynamic writes to
        /// them reaches the caller's variables.
        /// </summary>
        protected static void ReadUTF8String(ref int Value1, ref int Value2, ref int Value3, ref int Value4, ref int Value5, ref int Value6)
        {
            SimpleAnchor.AsDynamic(ref Value1, ref Value2, ref Value3, ref Value4, ref Value5, ref Value6);
        }
        internal virtual  void UpdateBookmark(MixFixture Fixture, double Value) {
        }
        protected static object DoFind(object Value, bool Flag)
        {
            return TExcelTypes.ConvertToAllowedObject(Value, Flag);
        }
        internal abstract object LoadComments(object Value1, object Value2);

        internal abstract object CreateLabel(object[,] Values);
    }
}
