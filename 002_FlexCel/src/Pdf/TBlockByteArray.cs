/*
 * Stores a byte array of any int length as 64 KB blocks, all full except possibly the last. It
 * reads, copies, streams and decodes ranges that may cross block boundaries. Every ranged
 * operation goes through ObjectParse, which splits a range into per-block pieces. Because the
 * struct holds only a reference to its blocks, copies of the struct share the same bytes.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// This struct implements a large byte array split in blocks of 64 KB.
    /// </summary>
    internal struct TBlockByteArray
    {
        #region Variables
        public const int NextRoleIndex = 65536;
        readonly int length;
        readonly byte[][] data;
        #endregion

        #region Public Methods
        /// <summary>
        /// Example: length 150000 gives 3 blocks, the last holding (149999 % 65536) + 1 = 18928
        /// bytes; length 0 gives a single empty block.
        /// </summary>
        public TBlockByteArray(int length1)
        {
            length = length1;
            int arrayCount = FileAcq(length1);
            data = new byte[arrayCount][];
            for (int i = 0; i < data.Length - 1; i++)
                data[i] = new byte[NextRoleIndex];
            data[data.Length - 1] = new byte[(length1 - 1) % NextRoleIndex + 1];
        }

        public TBlockByteArray(byte[] data1)
            : this(data1.Length)
        {
            for (int i = 0; i < data.Length - 1; i++)
                Array.Copy(data1, NextRoleIndex * i, data[i], 0, NextRoleIndex);
            Array.Copy(data1, NextRoleIndex * (data.Length - 1), data[data.Length - 1], 0, data[data.Length - 1].Length);
        }

        private static int FileAcq(int length1)
        {
            return (length1 - 1)/NextRoleIndex + 1;
        }

        public long ConverterType { get { return length; } }

        public byte this[long scriptId] 
        {
            // Example: index 70000 reads block 1 at offset 4464.
            get {return data[scriptId / NextRoleIndex][scriptId % NextRoleIndex];}
        }

        internal void PrettyPrint(Stream byteString, int documentId)
        {
            // A single Read call fills the start of block 0 only, with at most documentId bytes.
            byteString.Read(data[0], 0, documentId);
        }

        internal bool ReadJson(byte[] message)
        {
            return FlxUtils.CompareMem(message, data[0], 0);
        }

        public string GetOutput(int index1, int index2)
        {
            int firstArrayIndex = index1/NextRoleIndex;
            int firstRealIndex = index1 % NextRoleIndex;
            // Uses the fast path when the range fits in one block; otherwise the bytes are
            // gathered into a temporary array first. Example: index1 65530 and index2 10 take 6
            // bytes from block 0 and 4 from block 1.
            if (firstRealIndex + index2 <= data[firstArrayIndex].Length)
                return Encoding.BigEndianUnicode.GetString(data[firstArrayIndex], firstRealIndex, index2);
            byte[] ret = new byte[index2];
            RemoveStart(ret, index1, 0, index2);
            return Encoding.BigEndianUnicode.GetString(ret, 0, ret.Length);
        }

        /// <summary>
        /// Copies count bytes of this array, starting at index, into target starting at
        /// targetIndex.
        /// </summary>
        private void RemoveStart(byte[] target, int index, int targetIndex, int count)
        {
            ObjectParse(index, count, delegate(byte[] array1, int index1, int targetIndex1, int count1)
                                    {
                                        Array.Copy(array1, index1, target, targetIndex + targetIndex1, count1);
                                    });

        }

        internal void PushInstance(TBlockByteArray target, int index1, int count)
        {
            // Data flows from target into this array: count bytes of target starting at index1
            // land here starting at position 0.
            ObjectParse(0, count, delegate(byte[] array1, int index2, int targetIndex1, int count1)
            {
                target.RemoveStart(array1, index1 + targetIndex1, index2, count1);
            });
        }

        internal void CreateMe(Stream array1, int index, int count)
        {
            ObjectParse(index, count, delegate(byte[] base10, int index1, int targetIndex1, int count1)
            {
                int done = 0;
                // Stream.Read can return fewer bytes than asked, so each piece is read in a loop.
                // A zero or negative result ends only that piece, and the next piece is still
                // attempted.
                while (done < count1)
                {
                    int readNow = array1.Read(base10, index1 + done, count1 - done);
                    if (readNow <= 0) break;
                    done += readNow;
                }
            });
        }

        internal void IsRegexSegment(Stream target, int index1, int count)
        {
            ObjectParse(index1, count, delegate(byte[] base10, int index2, int targetIndex1, int count1)
            {
                target.Write(base10, index2, count1);
            });

        }

        private void ObjectParse(int index1, int count, Action<byte[], int, int, int> d)
        {
            int rem = count;
            int firstArrayIndex = index1 / NextRoleIndex;
            int firstRealIndex = index1 % NextRoleIndex;
            int targetIndex = 0;
            // Each pass hands d the block, the start within it, the offset within the whole range
            // and the piece length. Count 0 makes no call, and a range past the last block throws.
            // Example: 10 bytes from 65530 give (block 0, 65530, 0, 6) and then (block 1, 0, 6,
            // 4).
            while (rem > 0)
            {
                int toRead = Math.Min(rem, data[firstArrayIndex].Length - firstRealIndex);
                d(data[firstArrayIndex], firstRealIndex, targetIndex, toRead);
                targetIndex += toRead;
                firstRealIndex = 0;
                firstArrayIndex++;
                rem -= toRead;
            }
        }

        internal void DestroyCaret(Action<byte[]> action)
        {
            for (int i = 0; i < data.Length; i++)
                action(data[i]);
        }
        #endregion
    }
}
