/*
 * Holds the stored name a requested name maps to, plus the flag OpenIdHelper may later raise.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Refund
    {
        public string SasKeySetting;

        public bool TryKeywordRole;

        public Refund(string saskeysetting, bool defaultRoleStack)
        {
            SasKeySetting = saskeysetting;
            TryKeywordRole = defaultRoleStack;
        }
    }
}
