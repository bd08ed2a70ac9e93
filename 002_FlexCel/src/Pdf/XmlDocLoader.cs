/*
 * A dictionary of SymbolProvider values keyed by string, plus a list that stays null until
 * LoadChunk replaces it with an empty one.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class XmlDocLoader : Dictionary<string, SymbolProvider>
    {
        internal List<string> LoadFileSymbol;

        internal void LoadChunk()
        {
            LoadFileSymbol = new List<string>();
        }
    }
}
