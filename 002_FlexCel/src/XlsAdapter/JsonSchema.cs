/*
 * Writes binary values to a wrapped stream and reads the written bytes back. Integers go out byte
 * by byte, lowest byte first. The test constructor builds its own MemoryStream and marks it for
 * closing in Dispose. A stream passed to the other constructor is never closed here, so its caller
 * keeps ownership. SerializeTest works only when the wrapped stream is a MemoryStream.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter

{
    internal class JsonSchema: PlainStylizer, System.IDisposable
    {
        private readonly Stream Owner;
        private readonly GROUP_AFFINITY NormalSched;

        /// <summary>
        /// True only when the test constructor created the stream, so Dispose closes only the
        /// stream this object made.
        /// </summary>
        private readonly bool OldLineCount;

        ///<summary>
        /// Constructor used for Tests.
        ///</summary>
        internal JsonSchema():
            this(new MemoryStream())
        {
            // Set after the chained constructor has run, so the stream and NormalSched are already
            // assigned.
            OldLineCount = true;
        }

        internal JsonSchema(Stream ConnectTimeout)
        {
            NormalSched = new GROUP_AFFINITY(null);

            Owner = ConnectTimeout;
        }

        internal byte[] SerializeTest()
        {
            // Any other stream type throws an internal error, so this works only for in-memory
            // streams such as the one the test constructor makes.
            if (!(Owner is MemoryStream))  FlxMessages.ThrowException(FlxErr.ErrInternal);

            return ((MemoryStream)Owner).ToArray();
        }

        internal void ParseCondition(byte[] HoistedThis, int RBracketToken)
        {
            // Rewinds first, so the read always starts at byte zero whatever was written last.
            Owner.Position = 0;
            // The checked cast throws OverflowException if the stream is longer than int.MaxValue
            // bytes.
            Sh.Read(Owner, HoistedThis, RBracketToken, checked((int)Owner.Length));
        }

        internal long KeyValue
        {
            get
            {
                return Owner.Length;
            }
        }

        #region BiffSerializer Members

        /// <summary>
        /// Writes both values as 16-bit little-endian. For example, 0x1234 becomes 0x34 then 0x12.
        /// Masking with 0xff keeps each checked cast in range.
        /// </summary>
        public void InitAttributes(ushort DialogName, ushort CanvasSize)
        {
            Owner.WriteByte(checked((byte)(DialogName & 0xff)));
            Owner.WriteByte(checked((byte)(DialogName >> 8 & 0xff)));
            Owner.WriteByte(checked((byte)(CanvasSize & 0xff)));
            Owner.WriteByte(checked((byte)(CanvasSize >> 8 & 0xff)));
        }

        public void BreakLease(int MaximumValue)
        {
            OpenIdStrings.ForETag(MaximumValue);

            // Only the low 16 bits reach the stream. Higher bits are dropped by the unchecked
            // cast.
            MakeUsingScope((ushort)MaximumValue);
        }

        public void StringRepeat(int PropInt)
        {
            OpenIdStrings.AddTaskAsync(PropInt);
       
            MakeUsingScope((ushort)PropInt);
        }

        public void ParseAstType(int NeedLocation)
        {
            OpenIdStrings.AddTaskAsync(NeedLocation);
            // Only the low 8 bits are written.
            GetResponse((byte)NeedLocation);
        }
        public void GetResponse(byte IsDefType)
        {
            Owner.WriteByte(IsDefType);
        }

        public void MakeUsingScope(ushort IsEverAssigned)
        {
            Owner.WriteByte((byte)IsEverAssigned);
            Owner.WriteByte((byte)(IsEverAssigned >> 8));
        }

        /// <summary>
        /// Writes four bytes, lowest first. For example, 0x01020304 is written as 04 03 02 01.
        /// </summary>
        public void ParseLong(uint BaseDeleteTask)
        {
            Owner.WriteByte((byte)BaseDeleteTask);
            Owner.WriteByte((byte)(BaseDeleteTask >> 8));
            Owner.WriteByte((byte)(BaseDeleteTask >> 16));
            Owner.WriteByte((byte)(BaseDeleteTask >> 24));
        }

        public void TryResolve(int CommitCalled)
        {
            // The int is reinterpreted, not range-checked, so -1 is written as FF FF FF FF.
            ParseLong((uint)CommitCalled);
        }

        public void GetLastLine2(byte[] SpaPackage1, int ListItemValue)
        {
            Owner.Write(SpaPackage1, 0, ListItemValue);
        }

        public void AssertRegister(byte[] RegisterValue, int ShowLines, int HandlerName)
        {
            Owner.Write(RegisterValue, ShowLines, HandlerName);
        }

        public void ClearSkip(byte[] Evening, int Orientation)
        {
            Owner.Write(Evening, 0, Orientation);
        }

        public void GetAllCommits(byte[] Resident, int BlockStack, int AddressLine)
        {
            Owner.Write(Resident, BlockStack, AddressLine);
        }

        public long SampleSize
        {
            get { return Owner.Position; }
        }

        public string Endtime
        {
            get 
            { 
                // Returns the file name only for a FileStream. Any other stream type gives an
                // empty string.
                if (FlxUtils.IsType<FileStream>(Owner, out FileStream FStream))
                    return FStream.Name;

                return string.Empty;
            }
        }

        public GROUP_AFFINITY NullableDate
        {
            get { return NormalSched; }
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            if (OldLineCount)
                Owner.Close();

            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
