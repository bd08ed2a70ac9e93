/*
 * Keeps a one-to-one map from original ids to new consecutive indexes, alongside a ToUnicode table
 * keyed by the new index. Entries come in through HandleCreated or TestDateUTC. ShowVars,
 * ReadLocals and InitCollection then read the map back as an inverse array, the largest key, or a
 * uint collection.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class AndConnector
    {
        internal Dictionary<int, int> NsSymbolPat = new Dictionary<int, int>();
        internal TToUnicodeMap OpenId11 = new TToUnicodeMap();

        /// <summary>
        /// Inverts the map so that slot v holds the key mapped to v. Values must be distinct and
        /// run from 0 to Count-1, and a larger value throws IndexOutOfRangeException. For {7→0,
        /// 3→1} it returns [7, 3].
        /// </summary>
        internal int[] ShowVars()
        {
            int[] Audition = new int[NsSymbolPat.Count];
            foreach (int k in NsSymbolPat.Keys)
            {
                Audition[NsSymbolPat[k]] = k;
            }
            return Audition;
        }

        internal bool ReadOperator(int AssemblyId)
        {
            return NsSymbolPat.ContainsKey(AssemblyId);
        }

        public int AddressType => NsSymbolPat.Count;

        internal bool NtlmEmailTest(int HasCookies, out int ReadEncoding)
        {
            return NsSymbolPat.TryGetValue(HasCookies, out ReadEncoding);
        }

        internal void HandleCreated(int RoleId, int LineId)
        {
            // Dictionary.Add throws ArgumentException if RoleId is already mapped.
            NsSymbolPat.Add(RoleId, LineId);
        }

        internal void TestDateUTC(int AssemblyList, int FormsService, TToUnicodeEntry IsHoisted)
        {
            HandleCreated(AssemblyList, FormsService);
            OpenId11.Add(FormsService, IsHoisted);
        }

        internal int ReadLocals()
        {
            var ReadLocals = 0;
            foreach (int i in NsSymbolPat.Keys)
            {
                if (i > ReadLocals)
                {
                    ReadLocals = i;
                }
            }

            return ReadLocals;
        }

        internal void InitCollection(InstanceOfExpr IsEmptyElement)
        {
            foreach (int i in NsSymbolPat.Keys)
            {
                IsEmptyElement.Add(checked((uint)i));
            }
        }
    }
}
