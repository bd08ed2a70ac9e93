using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class ActivityBase
    {
        /// <summary>
        /// Nesting limit for lookups that call other lookups; deeper recursion throws instead of
        /// overflowing the stack.
        /// </summary>
        public const int Shipped = 100; //If we have that many nested containers, something is very wrong somewhere. One of the containers is probably corrupt.
        /// <summary>
        /// Default subtables never apply, so unsupported kinds return false and the next subtable
        /// is tried.
        /// </summary>
        public virtual bool PrepareAsync(RegistryImport Hamiltonian, ArrayForeach SymbolFile, int IsParams, NotNullAdapter AllDay, ushort Defines)
        {
            return false;
        }

        public virtual bool DequeueAsync(RegistryImport LogDate, ArrayForeach RequestResults, int SpaRoom10, int[] LoadPalette, int PagePos, NotNullAdapter DocumentHeight, ushort NavigateToData)
        {
            return false;
        }
    }
}
