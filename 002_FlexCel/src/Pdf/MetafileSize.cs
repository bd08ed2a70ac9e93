/*
 * GetException returns Array.BinarySearch over the values set with GetYFromValue: the slot index
 * when found, and a negative number otherwise. The array must therefore be sized by TestNoLock and
 * filled in ascending order.
 */
using System;
using System.Data.Common;

namespace FlexCel.Pdf
{
    internal abstract class MockDbFactory
    {
        public abstract int GetException(ushort NullTwo);
        
    }
    internal class BulkInserter : MockDbFactory
    {
        private ushort[] ParseError;

        public void TestNoLock(int TokenUri)
        {
            ParseError = new ushort[TokenUri];
        }

        public void GetYFromValue(int IsSilhouette, ushort Nonces)
        {
            ParseError[IsSilhouette] = Nonces;
        }

        public override int GetException(ushort SmtpPassword)
        {
            return Array.BinarySearch<ushort>(ParseError, SmtpPassword);
        }
    }
}
