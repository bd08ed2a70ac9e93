/*
 * Wraps a 16-bit value in an immutable struct with value equality and an implicit conversion from
 * UInt16. PushNS returns a new, advanced value and leaves the original unchanged.
 */
#nullable disable


using System;

namespace FlexCel.XlsAdapter
{
    internal struct FixedTextChunk
    {
        private readonly UInt16 Id;

        public const int FilinfSize = UInt16.MaxValue - 1;

        public FixedTextChunk(UInt16 value)
        {
            Id = value;
        }

        public FixedTextChunk PushNS()
        {
            checked
            {
                // Example: 65533 becomes 65534, while 65534 or 65535 restarts at 1, so PushNS
                // never produces 0. The add runs only below the limit and cannot overflow.
                if (Id < FilinfSize) return new FixedTextChunk((UInt16)(Id + 1));
                else return new FixedTextChunk(1);
            }
        }

        public UInt16 QueueLimit => Id;

        public bool GetName(FixedTextChunk other)
        {
            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            // Null or any other boxed type gives false.
            if (!(obj is FixedTextChunk)) return false;
            return GetName((FixedTextChunk)obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public static bool operator ==(FixedTextChunk left, FixedTextChunk right)
        {
            return left.GetName(right);
        }

        public static bool operator !=(FixedTextChunk left, FixedTextChunk right)
        {
            return !left.GetName(right);
        }

        public static implicit operator FixedTextChunk(UInt16 value)
        {
            return new FixedTextChunk(value);
        }
    }
}
