using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    /// <summary>
    /// Takes no arguments and always returns #N/A.
    /// </summary>
    internal sealed class MyObject : BooksService
    {
        internal MyObject(MouseLLHook InMainThread, ThreadScope IsCSSHack) : base(0, InMainThread, IsCSSHack) { }

        internal override object ConsoleOutTest(BsonTypeMapper HasBeenSet, SimpleList CreateStream, TypeConverter CommandSuffix, 
            ModelDto3 SelectedFolder, Migration Value2fff)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }
    }
}
