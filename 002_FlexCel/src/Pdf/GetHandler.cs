/*
 * Keeps a two-way index between integer keys and the dense positions 0..Count-1 they were given,
 * and can rebuild the key list in position order, report the largest key or pass every key to a
 * JsonModule.
 */
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class GetHandler
    {

        internal Dictionary<int, int> ScriptPacks = new Dictionary<int, int>();
        internal TriggerType HscalespinRed = new TriggerType();


        #region IIndexCollection Members

        internal int[] ScrollDown()
        {
            // Inverts the map by putting each key at its stored position, so positions must be
            // distinct and within 0..Count-1 or the write throws; {65→0, 70→1} yields [65, 70].
            int[] sortKeys = new int[ScriptPacks.Count];
            foreach (int child in ScriptPacks.Keys)
            {
                sortKeys[ScriptPacks[child]] = child;
            }

            return sortKeys;
        }

        internal bool NewNonceRow(int DBHost)
        {
            return ScriptPacks.ContainsKey(DBHost);
        }

        #endregion

        #region IIndexCollectionWriter Members


        public int HasParams
        {
            get { return ScriptPacks.Count; }
        }

        internal bool Release(int MessageLog, out int Hometown)
        {
            return ScriptPacks.TryGetValue(MessageLog, out Hometown);
        }

        internal void BindToType(int Mention, int AsGuid)
        {
            // Dictionary.Add throws when the key is already present.
            ScriptPacks.Add(Mention, AsGuid);
        }

        internal void FormatMessage(int Issuer, int CorrelationId, Attendee SigningHost)
        {
            BindToType(Issuer, CorrelationId);
            HscalespinRed.ReplaceItem(CorrelationId, SigningHost);
        }

        #endregion

        internal int GetEventLog()
        {
            // Starting at 0 means an empty map, or one with only negative keys, returns 0.
            int max = 0;
            foreach (int i in ScriptPacks.Keys)
            {
                if (i > max) max = i;
            }
            return max;
        }

        internal void TestIfContext(JsonModule Runner)
        {
            foreach (int i in ScriptPacks.Keys)
            {
                Runner.Add((uint)i);
            }
        }
    }
}
