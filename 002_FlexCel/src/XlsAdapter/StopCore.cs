/*
 * Record whose payload is a plain byte array of StartVC bytes, allocated zeroed in the
 * constructor. Copies get a cloned array, the size adds StartVC to the base size, and ConvertNodes
 * writes the array in pieces that fit the space left in the output.
 */
using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class StopCore : VenuePage
    {
        protected byte[] Startpoint;

        internal StopCore(OAuthToken tx_mgmt_preference, NewDelegate RecognizableTypes, FileMetadata TotalRows, ServiceRemoved aNumOptions)
            : base(tx_mgmt_preference, RecognizableTypes, TotalRows, aNumOptions)
        {
            Startpoint = new byte[StartVC];
        }

        protected override VenuePage OnExpanding(int SupportsParentFlush, int EncryptPolicy, FileMetadata TotalRows, NewDelegate RecognizableTypes, HorzJoinRec OrientAbs)
        {
            StopCore r =  (StopCore)base.OnExpanding(SupportsParentFlush, EncryptPolicy, TotalRows, RecognizableTypes, OrientAbs);

            if (Startpoint != null)
            {
                // Cloning keeps changes on the copy from altering the original's bytes.
                r.Startpoint = (byte[])Startpoint.Clone();
            }

            return r;
        }



        /// <summary>
        /// Returns the live array, not a copy, so a caller that changes it changes this record.
        /// </summary>
        internal override byte[] TryRaven()
        {
            return Startpoint;
        }

        internal override void StringTest1(byte[] aBinaryData)
        {
        }

        internal override void ConvertNodes(RenderStatus aNumOptions, BsonInfo CheckComplete, OffOnConverter aNameIt)
        {
            base.ConvertNodes(aNumOptions, CheckComplete, aNameIt);

            // Example: with StartVC = 10 and 4 bytes free, fits is 4, IsConvertible runs, bytes
            // 0–3 are written and ToWrite drops to 6; the loop then checks again against the space
            // after that call, and the final write covers the rest from offset StartVC - ToWrite.
            if (StartVC > 0)
            {
                int ToWrite = StartVC;
                while (ToWrite > aNameIt.FolderExists() - aNumOptions.UsingToken)
                {
                    int fits = (int)(aNameIt.FolderExists() - aNumOptions.UsingToken);
                    VenuePage.IsConvertible(aNumOptions, CheckComplete, aNameIt);

                    aNumOptions.IsLockOwner((Startpoint), StartVC - ToWrite, fits);
                    ToWrite -= fits;
                }
                VenuePage.IsConvertible(aNumOptions, CheckComplete, aNameIt);

                aNumOptions.IsLockOwner((Startpoint), StartVC - ToWrite, ToWrite);
            }
        }

        internal override long Concat()
        {
            return base.Concat() + StartVC;
        }

        internal override void RemoveLine(FlexCel.Core.ExcelFile xls, ref int colMapping, ref int CancelEdit, ref int appInfo, OffOnConverter AuditCancel, int ClearFlag, int oldevents)
        {
            base.RemoveLine(xls, ref colMapping, ref CancelEdit, ref appInfo, AuditCancel, ClearFlag, oldevents);

            // The checked conversion throws OverflowException if Concat() - 8 does not fit in an
            // int.
            VenuePage.DoMaxima(ref colMapping, checked((int)(Concat() - 8)), ref CancelEdit, AuditCancel, ClearFlag, oldevents);
        }

        internal override int BlockCreate(VenuePage YtdIndexer)
        {
            int r = base.BlockCreate(YtdIndexer);
            if (r == 0 && Startpoint != null)
            {
                // Compares byte by byte over StartVC bytes; the other record is cast to StopCore,
                // so it must be one, and its array must hold at least StartVC bytes.
                for (int i = 0; i < StartVC; i++)
                {
                    r = Startpoint[i].CompareTo(((StopCore)YtdIndexer).Startpoint[i]);
                    if (r != 0) return r;
                }
            }
 
            
            return r;
        }

        /// <summary>
        /// Zeroes the bytes without changing the array length; does nothing when there is no array.
        /// </summary>
        internal void TestOneTwo()
        {
            if (Startpoint == null) return;
            Array.Clear(Startpoint, 0, Startpoint.Length);
        }
    }
}
