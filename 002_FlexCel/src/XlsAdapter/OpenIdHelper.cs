/*
 * Gives each requested name a stored name that no other entry uses, and remembers that mapping
 * with a boolean flag per requested name. EndPeekMessage tries the caller's reserved name first.
 * If another entry already stores it, EndPeekMessage falls back to GetFloat, which builds names
 * from a type prefix plus a shared counter. OpenStream reads the flag back.
 */
using System.Globalization;

using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class OpenIdHelper
    {
        public OpenIdHelper()
        {
        }

        /// <summary>
        /// Keyed by requested name. The stored names in the values stay distinct, because both
        /// EndPeekMessage and GetFloat check them before adding.
        /// </summary>
        readonly private Dictionary<string, Refund> Digested = new Dictionary<string, Refund>();

        /// <summary>
        /// Last number GetFloat tried. It only grows and is never reset, so later calls continue
        /// past numbers already used.
        /// </summary>
        private int AvgSentiment = 0;

        internal string EndPeekMessage(string type, string defaultname, string reservedName, bool defaultroleStack)
        {
            string retVal;

            Refund next;
            if (Digested.TryGetValue(defaultname, out next))
            {
                // A later call can raise the flag to true, but nothing here clears it.
                if (defaultroleStack) next.TryKeywordRole = defaultroleStack;
                return next.SasKeySetting;
            }

            foreach (Refund olr in Digested.Values)
            {
                // Another requested name already owns reservedName, so a generated name is used
                // instead.
                if (olr.SasKeySetting == reservedName)
                {
                    return GetFloat(type, defaultname, defaultroleStack);
                }
            }

            Digested.Add(defaultname, new Refund(reservedName, defaultroleStack));
            retVal = reservedName;

            return retVal;
        }

        internal bool OpenStream(string activestreamkey)
        {
            Refund next;

            if (Digested.TryGetValue(activestreamkey, out next))
            {
                return next.TryKeywordRole;
            }

            // Unknown keys report false.
            return false;
        }

        private bool StoredNameTaken(string storedName)
        {
            foreach (Refund olr in Digested.Values)
            {
                if (olr.SasKeySetting == storedName) return true;
            }
            return false;
        }

        internal string GetFloat(string type, string name, bool defaultroleStack)
        {
            Refund next;
            if (Digested.TryGetValue(name, out next))
            {
                if (defaultroleStack) next.TryKeywordRole = defaultroleStack;
                return next.SasKeySetting;
            }

            while (AvgSentiment < int.MaxValue)
            {
                AvgSentiment++;
                // Example: with type "T" and the counter at 0, this tries "T1"; if "T1" is already
                // stored, the next pass tries "T2".
                string newName = type + AvgSentiment.ToString(CultureInfo.InvariantCulture);
                if (!StoredNameTaken(newName))
                {
                    Digested.Add(name, new Refund(newName, defaultroleStack));
                    return newName;
                }
            }

            // Reached only when the counter hits int.MaxValue without finding a free name.
            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return "";
        }
    }
}
