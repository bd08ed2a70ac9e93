/*
 * Keeps a table of border sets in which each distinct value gets a small integer index. A
 * dictionary maps each value back to its index, and a per-index counter in Cookietype counts the
 * users of that index. Index 0 is reserved for a default TFlxBorders, which is stored by the first
 * CompileFile call. HandleEvent finds or adds a value, CreateTagCache changes the value behind an
 * index, and Adjust folds an index onto an equal value held elsewhere, moving counts as it goes.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This class is to store several TFlxBorders values, in order to save memory (a dictionary with same key and value),
    /// and to be able to have a small int as an key, so we can store a list instead of a dictionary, which is too slow.
    /// </summary>
    internal class QuitValue
    {
        readonly List<TFlxBorders> ProviderName;
        readonly MdbWriter Cookietype;
        readonly Dictionary<TFlxBorders, int> LastPrepareId;

        internal QuitValue()
        {
            ProviderName = new List<TFlxBorders>();
            LastPrepareId = new Dictionary<TFlxBorders, int>();
            Cookietype = new MdbWriter();
        }

        /// <summary>
        /// When the index is shared (counter above 1), it stays as it is and the value goes through
        /// HandleEvent, which takes one count off the old index if another index comes back.
        /// Otherwise the slot is overwritten in place and its counter is reset to 1. Index 0 gets
        /// no special case here.
        /// </summary>
        internal int CreateTagCache(int EqualsSign, TFlxBorders JoinVariable)
        {
            if (Cookietype[EqualsSign] > 1)
            {
                int Result = HandleEvent(JoinVariable);
                if (Result != EqualsSign) Cookietype[EqualsSign]--;
                return Result;
            }
            int Owner;
            // The dictionary changes only when its entry for the old value points at this slot; if
            // another index owns the old value, the new value gets no entry.
            if (LastPrepareId.TryGetValue(ProviderName[EqualsSign], out Owner) && Owner == EqualsSign)
            {
                LastPrepareId.Remove(ProviderName[EqualsSign]);
                LastPrepareId[JoinVariable] = EqualsSign;
            }
            ProviderName[EqualsSign] = JoinVariable;
            Cookietype[EqualsSign] = 1;
            return EqualsSign;
        }

        internal TFlxBorders this[int PublicBlobName]
        {
            get {return ProviderName[PublicBlobName];}
        }

        public int DrawChart
        {
            get{return ProviderName.Count;}
        }

        /// <summary>
        /// On an empty table the argument is ignored, and a default TFlxBorders becomes index 0.
        /// </summary>
        public void CompileFile(TFlxBorders Restarted)
        {
            if (ProviderName.Count == 0)
            {
                TFlxBorders Borders = new TFlxBorders();
                ProviderName.Add(Borders);
                LastPrepareId[Borders] = ProviderName.Count - 1;
            }
            else
            {
                ProviderName.Add(Restarted);
                LastPrepareId[Restarted] = ProviderName.Count - 1;
            }
            Cookietype.Add(1);
        }

        public int HandleEvent(TFlxBorders SendCalls)
        {
            int DupValue;
            if (LastPrepareId.TryGetValue(SendCalls, out DupValue))
            {
                Cookietype[DupValue]++;
                return DupValue;
            }
            TFlxBorders WriteCollection = (TFlxBorders)SendCalls.Clone();
            ProviderName.Add(WriteCollection);
            LastPrepareId[WriteCollection] = ProviderName.Count - 1;
            Cookietype.Add(1);
            return ProviderName.Count - 1;
        }

        /// <summary>
        /// Index 0 and negative indexes come back unchanged. Otherwise, an index whose value the
        /// dictionary assigns to another index is merged into that index. For example, Adjust(4)
        /// returns 2 when slots 2 and 4 hold equal borders and the dictionary points at 2.
        /// </summary>
        internal int Adjust(int BufferState)
        {
            if (BufferState <= 0) return BufferState;

            TFlxBorders Fb = ProviderName[BufferState];
            int DupValue;
            if (LastPrepareId.TryGetValue(Fb, out DupValue) && DupValue != BufferState)
            {
                if (Cookietype[BufferState] > 0) Cookietype[BufferState]--;
                Cookietype[DupValue]++;
                return DupValue;
            }
            return BufferState;
        }
    }
}
