/*
 * Base for records that carry Indigo bytes of extra data, produced by the abstract EnableTimer
 * when saving. Those bytes are added to the record size and streamed after the base output in
 * chunks that fit the space left. From construction until GetLastLine1, an instance is registered
 * with Matchers.KeyServiceName and set as Inflight on NamespaceName. Subclasses get bounds-checked
 * little-endian reads at record offsets into data that begins at Narrowing.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using FlexCel.Core;
using FlexCel.XlsAdapter;

#pragma warning disable 1591 //Missing XML comment for publicly visible type or member - not used in dll version
namespace FlexCel.XlsAdapter
{
    abstract class WhenAnyMixin: Quoted
    {
        internal int DefaultPooled; 
        internal int MaximumAge;

		internal abstract byte[] EnableTimer(KeyUtil keyUtil);

        internal WhenAnyMixin(UriElement header, BoundedCache boundedCache, HintAttribute hintAttribute, SomeRegistry someRegistry): 
            base(header, boundedCache, hintAttribute, someRegistry) 
        {
            // Registering in the constructor makes each instance visible to both holders from
            // creation; GetLastLine1 undoes both steps.
            this.EmitArrayLoad();
        }

        protected void EmitArrayLoad()
        {
            if (Matchers.KeyServiceName != null) Matchers.KeyServiceName.ListBlobsImpl(this);
            if (NamespaceName != null) ((ByteArrayClass)NamespaceName).Inflight = this;
        }


        internal override void GetLastLine1()
        {
            base.GetLastLine1();
            if (Matchers.KeyServiceName != null) Matchers.KeyServiceName.MergeStatus(this);
            if (NamespaceName != null) ((ByteArrayClass)NamespaceName).Inflight = null;
        }

        /// <summary>
        /// Default hooks: the bool ones report false, and the void ones below do nothing unless a
        /// subclass overrides them.
        /// </summary>
        internal virtual bool VerifyName(bool flag, int value1, int value2, int value3, int value4, out bool result)
        {
            result = false;
            return false;
        }

        internal virtual bool ListOfT(int value1, int value2, int value3, int value4)
        {
            return false;
        }

        internal virtual void CountInCommon(KeyUtil keyUtil)
        {
        }

        internal virtual void AutoFormatter(KeyUtil keyUtil)
        {
        }

        #region Access to private data
        /// <summary>
        /// Reads two bytes little-endian and clamps to maxValue: bytes 0x10, 0x27 give 10000, which
        /// with maxValue 255 returns 255.
        /// </summary>
        private static int ReadUInt16Limited(byte[] data, int pos, int maxValue)
        {
            int flags = checked(data[pos] + (data[pos + 1] << 8));

            if (flags > maxValue) return maxValue;
            return flags;
        }

        private static UInt32 ReadUInt32Limited(byte[] data, int pos, UInt32 maxValue)
        {
            // The top byte is widened to Int64 before shifting, so values of 2^31 and above stay
            // positive before clamping.
            Int64 cbSize = checked(data[pos] + (data[pos + 1] << 8) + (data[pos + 2] << 16) + ((Int64)data[pos + 3] << 24));

            if (cbSize > maxValue) return maxValue;
            return (UInt32)cbSize;
        }

        /// <summary>
        /// pos is an offset in the whole record, while data starts at Narrowing. The value stays
        /// unchanged when pos is before that start or the two bytes would run past dataLength. With
        /// Narrowing 20 and pos 24 it reads data[4] and data[5] and needs dataLength of at least 6.
        /// </summary>
        protected void SetFlags(ref int value, byte[] data, int pos, int maxValue, int dataLength)
        {
            if (pos < Narrowing) return;
            if (checked(pos - Narrowing + 2) > dataLength) return;

            value = WhenAnyMixin.ReadUInt16Limited(data, checked(pos - Narrowing), maxValue);
        }

        protected void MoveNext(ref UInt32 value, byte[] data, int pos, UInt32 maxValue, int dataLength)
        {
            if (pos < Narrowing) return;
            if (checked(pos - Narrowing + 4) > dataLength) return;

            value = WhenAnyMixin.ReadUInt32Limited(data, checked(pos - Narrowing), maxValue);
        }
        #endregion

        internal override void WriteConstant(JReMatcher writer, CompletionData saveData, LeafCobol0 sizeInfo)
        {
            base.WriteConstant(writer, saveData, sizeInfo);

			byte[] data = EnableTimer(saveData.ShopVerb);
            if (this.Indigo > 0)
            {
                int written = this.Indigo;

                // While the remaining bytes exceed the free space, writes a chunk of exactly that
                // space, calling Quoted.WriteConsole before each chunk. With Indigo 10000 and 8000
                // free, the first pass writes bytes 0 to 7999, and the last 2000 go out once at
                // least 2000 are free.
                while (written > checked(sizeInfo.GetTaskType() - writer.VerticalRuler))
                {
                    int chunk = checked((int)(sizeInfo.GetTaskType() - writer.VerticalRuler));

                    Quoted.WriteConsole(writer, saveData, sizeInfo);
                    writer.FakeMessage(data, checked(Indigo - written), chunk);
                    written = checked(written - chunk);
                }

                Quoted.WriteConsole(writer, saveData, sizeInfo);
                writer.FakeMessage(data, checked(Indigo - written), written);
            }
        }

        #region Overrides for record size
        /// <summary>
        /// The record size includes the Indigo extra bytes so size totals match what WriteConstant
        /// emits.
        /// </summary>
        internal override long CombinedAsset()
        {
            return checked(base.CombinedAsset() + this.Indigo);
        }
		#endregion

		internal override void KeyDown6(ExcelFile workbook, ref int value1, ref int value2, ref int value3, LeafCobol0 sizeInfo, int value4, int value5)
		{
			base.KeyDown6(workbook, ref value1, ref value2, ref value3, sizeInfo, value4, value5);

			Retrieve(ref value1, this.Indigo, ref value2, sizeInfo, value4, value5);
		}

		virtual public bool DeleteBlobImpl() { return false; }
    }
}
#pragma warning restore 1591
