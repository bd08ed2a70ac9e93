/*
 * A string-keyed dictionary of DockingManager entries. Its LoadingState list stays null until
 * RemoveHwndHook replaces it with a new empty list.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class InMemoryBus : Dictionary<string, DockingManager>
    {
        internal List<string> LoadingState;

        public InMemoryBus()
        {
        }

        internal void RemoveHwndHook()
        {
            LoadingState = new List<string>();
        }
    }
}
