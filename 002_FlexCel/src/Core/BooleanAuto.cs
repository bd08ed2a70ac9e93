/*
 * Keeps every added TObjectProperties in insertion order and also indexes those whose
 * DefaultSchema is "\0s" followed by an integer under that integer. A counter rises on each add
 * and falls on each ToSpeechString call, and IsKnownType reports whether it is above zero.
 * ToSpeechString marks the indexed entry, and ScheduleTimer reads that mark back by list position.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class BooleanAuto
    {
        public int ResponseNonce => CbSaveRegs.Count;

        readonly List<TObjectProperties> CbSaveRegs = new List<TObjectProperties>();
        readonly Dictionary<int, TObjectProperties> RetryPolicy = new Dictionary<int, TObjectProperties>();
        int Spreadsheets;


        internal void NullCheck(TObjectProperties TotalHeight)
        {
            Spreadsheets++;
            CbSaveRegs.Add(TotalHeight);

            // Example: "\0s12" parses to 12 and indexes the object under 12. A later object with
            // the same number replaces it in the index, but both stay in the list.
            if (TotalHeight.DefaultSchema != null
                && TotalHeight.DefaultSchema.StartsWith("\0s"))
            {
                int ChngHeight;
                if (int.TryParse(TotalHeight.DefaultSchema.Substring(2), out ChngHeight))
                    RetryPolicy[ChngHeight] = TotalHeight;
            }
        }


        internal bool IsKnownType()
        {
            return Spreadsheets > 0;
        }

        internal TObjectProperties SetEnv(int WeeklyToken)
        {
            return CbSaveRegs[WeeklyToken];
        }

        internal bool ScheduleTimer(int FloatProperty)
        {
            return CbSaveRegs[FloatProperty].FdFamANDAssem;
        }

        /// <summary>
        /// The key must have been indexed by NullCheck, or the dictionary lookup throws after the
        /// counter has already been decremented.
        /// </summary>
        internal void ToSpeechString(int UseExplict)
        {
            Spreadsheets--;
            RetryPolicy[UseExplict].FdFamANDAssem = true;
        }

        internal bool WriteMaxKey(int TileWidth, out TObjectProperties IsEmptyTag)
        {
            return RetryPolicy.TryGetValue(TileWidth, out IsEmptyTag);
        }
    }
}
