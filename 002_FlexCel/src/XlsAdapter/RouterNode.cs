/*
 * Offers two static helpers: one writes a record with code 96 and a size argument of 0 through a
 * JReMatcher, and the other maps a flag to 4 or 0.
 */
using FlexCel.Core;
using EDFXDocumentInformation = FlexCel.XlsAdapter.Biff8.DocumentInformation;
using LogonUser = FlexCel.XlsAdapter.Biff8.Logon;
using GenericDigest = FlexCel.XlsAdapter.Biff8.Digest;
using Digest63 = FlexCel.XlsAdapter.Biff8.Digest8;
using FlexCel.XlsAdapter.Biff8;
using FlexCel.XlsAdapter.Biff2;
using Name2 = FlexCel.XlsAdapter.Biff2.Name;
using FlexCel.XlsAdapter.Biff5;
using FlexCel.XlsAdapter.Biff3;
using System.Linq.Expressions;
using System.Security.Cryptography;








namespace FlexCel.XlsAdapter
{
    internal class RouterNode : BindingConfig
    {
        internal static void RepeatSimple(JReMatcher OpenFailed)
        {
            // The second argument is 0, so nothing follows this call in the record.
            OpenFailed.DeserializeId(96, 0);
        }

        internal static int SetAnchor(bool IsUnmanaged)
        {
            // Returns 4 when the flag is true and 0 when it is false.
            if (IsUnmanaged)
                return 4;

            return 0;
        }
    }
}
