/*
 * Wraps a fixed 22-byte buffer and exposes typed fields at fixed offsets. Each property reads or
 * writes its slice of Writer through ErrorDialog helpers, so the struct and its buffer always stay
 * in step. Fields sit at offsets 0 (32-bit), 4, 6, 8 and 10 (16-bit), 12 and 16 (32-bit), and 20
 * (16-bit), filling the buffer exactly.
 */
using System;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    internal struct UnquoteReader
    {
        public byte[] Writer;

        /// <summary>
        /// Buffer length in bytes: the last field starts at offset 20 and takes 2 bytes, ending at
        /// 22.
        /// </summary>
        public const int ErrorCodeQuery = 22;

        /// <summary>
        /// Create instances here so that Writer is allocated; a default-constructed struct leaves
        /// Writer null. The new buffer starts zeroed, so every field reads 0.
        /// </summary>
        public static UnquoteReader WriteJson()
        {
            return new UnquoteReader() { Writer = new byte[ErrorCodeQuery] };
        }

        public UInt32 Scheme
        {
            get { return (UInt32)ErrorDialog.IsTableChain(Writer, 0); }
            set { ErrorDialog.LogOff(Writer, 0, value); }
        }

        public UInt16 ConcreteType
        {
            get { return (UInt16)ErrorDialog.Substitute7(Writer, 4); }
            set { ErrorDialog.IsWhiteSpace(Writer, 4, value); }
        }

        public UInt16 IsRejected
        {
            get { return (UInt16)ErrorDialog.Substitute7(Writer, 6); }
            set { ErrorDialog.IsWhiteSpace(Writer, 6, value); }
        }

        public UInt16 CurrentOS
        {
            get { return (UInt16)ErrorDialog.Substitute7(Writer, 8); }
            set { ErrorDialog.IsWhiteSpace(Writer, 8, value); }
        }

        public UInt16 LockToken
        {
            get { return (UInt16)ErrorDialog.Substitute7(Writer, 10); }
            set { ErrorDialog.IsWhiteSpace(Writer, 10, value); }
        }

        public UInt32 IsRuntime
        {
            get { return (UInt32)ErrorDialog.IsTableChain(Writer, 12); }
            set { ErrorDialog.LogOff(Writer, 12, value); }
        }

        public UInt32 IntProperty2
        {
            get { return (UInt32)ErrorDialog.IsTableChain(Writer, 16); }
            set { ErrorDialog.LogOff(Writer, 16, value); }
        }

        public UInt16 TypeParsers
        {
            get { return (UInt16)ErrorDialog.Substitute7(Writer, 20); }
            set { ErrorDialog.IsWhiteSpace(Writer, 20, value); }
        }
    }
}
