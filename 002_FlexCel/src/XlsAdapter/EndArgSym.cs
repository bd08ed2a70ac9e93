/*
 * Stores a byte table together with a hash of it, and EndResize later checks a hash freshly
 * computed from the stored table against the stored hash. The second constructor builds both
 * values itself, while the first takes them as given. EndResize runs the base check first and
 * fails at once if it fails.
 */
using System;
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
    internal class EndArgSym: GsaslException
    {
        public byte[] CurrentTable;
        public int Intrusive;
        public byte[] InterfaceImpl;

        internal EndArgSym(byte[] CompensationId, byte[] EmailLink)
        {
            this.CurrentTable = CompensationId;
            // The number of bytes compared in EndResize is the whole given array.
            this.Intrusive = EmailLink.Length;
            this.InterfaceImpl = EmailLink;
        }

        internal EndArgSym(DateTimeUtils IsCount) 
        {
            CurrentTable = APersistentMap.ReadNode(16);
            // Fixed at 20 compared bytes, whatever hash algorithm is chosen.
            Intrusive = 20;

            using (HashAlgorithm hash = IsCount.AsInt64Test()) 
            {
                InterfaceImpl = hash.ComputeHash(CurrentTable);
            }

            IsCount.VisitScalar(DocumentScript.Stderr, null);
            _Source c = new _Source();
            c.AddRows(IsCount.TokenLength, IsCount.ConstantValue);
            c.IsRequest(CurrentTable, 0, CurrentTable.Length);
            c.IsRequest(InterfaceImpl, 0, InterfaceImpl.Length);
        }

        internal override bool EndResize(string Reviews, BusyManager SourceTypes, DateTimeUtils VisualLength, int Siblings)
        {
            if (!base.EndResize(Reviews, SourceTypes, VisualLength, Siblings))
                return false;

            VisualLength.VisitScalar(DocumentScript.Stderr, null);
            // The calls on c get copies, so the stored fields stay unchanged for later checks.
            byte[] i = new byte[this.CurrentTable.Length];
            System.Array.Copy(this.CurrentTable, 0, i, 0, this.CurrentTable.Length);
            byte[] v = new byte[this.InterfaceImpl.Length];
            System.Array.Copy(this.InterfaceImpl, 0, v, 0, this.InterfaceImpl.Length);
            _Source c = new _Source();
            c.AddRows(VisualLength.TokenLength, VisualLength.ConstantValue);
            c.IsRequest(i, 0, i.Length);
            c.IsRequest(v, 0, v.Length);

            using (HashAlgorithm hash = VisualLength.AsInt64Test())
            {
                byte[] h = hash.ComputeHash(i);
                // Only the first Intrusive bytes of v and h are compared, and any mismatch returns
                // false.
                if (!FlexCel.Core.FlxUtils.CompareMem(v, 0, h, 0, Intrusive))
                    return false;
            }

            return true;
        }
    }
}
