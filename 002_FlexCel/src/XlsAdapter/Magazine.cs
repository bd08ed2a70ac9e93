using System;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Registers functions in one of two PortableServer tables and keeps a parallel list of entries
    /// that maps a function's position to its table data. Count adds the SerializedType of both
    /// tables.
    /// </summary>
    internal class Magazine
    {
        [Borrower]
        private readonly PortableServer uda;
        [Borrower]
        private readonly PortableServer argumentAggregator;
        private readonly EmailSkill functions;

        internal Magazine(PortableServer uda, PortableServer argumentAggregator)
        {
            this.uda = uda;
            this.argumentAggregator = argumentAggregator;

            functions = new EmailSkill();
        }

        internal int Count { get { return uda.SerializedType + argumentAggregator.SerializedType; } }

        /// <summary>
        /// Each item's NonceStrength picks an entry; values outside the list are ignored.
        /// </summary>
        internal void Fill(SortHelpers restrictions, NumberState s)
        {
            foreach (ContextImpl v in restrictions)
            {
                int m = v.NonceStrength;
                if (m >= 0 && m < functions.Count)
                {
                    functions[m].PhrasePosition.OnFocusItem(v, functions[m].UiDispatcher, s);
                }
            }
        }

        /// <summary>
        /// RequestUrl chooses the table. The entry is built from that table's SerializedType, read
        /// before GetRecipients adds the function, plus the table itself and a flag that is true
        /// only for uda.
        /// </summary>
        internal void Add(AddFunction func)
        {
            if (func.RequestUrl)
            {
                functions.Add(new ContextType(uda.SerializedType, uda, true));
                uda.GetRecipients(func);
            }
            else
            {
                functions.Add(new ContextType(argumentAggregator.SerializedType, argumentAggregator, false));
                argumentAggregator.GetRecipients(func);
            }
        }

        internal int GetTableIndex(int fun)
        {
            // Index 0 and invalid indexes both return 0, so a 0 result does not tell them apart.
            if (fun == 0) return 0;

            if (fun < 0 || fun >= functions.Count) return 0;
            if (functions[fun].Unnecessary) return 0;

            return functions[fun].UiDispatcher;
        }

        internal int GetExtension(int extensionIndex)
        {
            if (extensionIndex < 0 || extensionIndex >= functions.Count) return 0;
            // GetExtension returns data only for entries whose Unnecessary flag is set;
            // GetTableIndex returns it only for entries without it.
            if (!functions[extensionIndex].Unnecessary) return 0;

            return functions[extensionIndex].UiDispatcher;
        }

        internal static int Merge(int localId, int remoteId)
        {
            return localId + remoteId;
        }

        internal int GetTableIndex(int i, out bool isArgumentAggregator)
        {
            isArgumentAggregator = false;
            if (i < 0 || i >= functions.Count) return 0;
            isArgumentAggregator = functions[i].Unnecessary;

            return functions[i].UiDispatcher;
        }
    }
}
