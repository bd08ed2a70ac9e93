/*
 * Wraps a ushort in a value type that compares, hashes and converts by that number, and can step
 * to the next value in a cycle running from 1 to ContactName.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal struct CecilType
    {
        readonly ushort HostMetaLink;

        public CecilType(ushort ResultUrl)
        {
            HostMetaLink = ResultUrl;
        }

        public CecilType IsByRefImpl()
        {
            // Example: 65533 steps to 65534, while 65534 and 65535 both step to 1, so stepping
            // never yields 0 or 65535; 0 also steps to 1.
            if (HostMetaLink < ContactName) return (CecilType)checked((ushort)(HostMetaLink + 1));
            return (CecilType)(ushort)1;
        }

        public UInt16 IsSpecialName { get { return HostMetaLink; } }

        public bool GetStore(CecilType AddDupTask)
        {
            return HostMetaLink == AddDupTask.HostMetaLink;
        }

        public override bool Equals(object NewScreenshot)
        {
            if (!(NewScreenshot is CecilType)) return false;
            return GetStore((CecilType)NewScreenshot);
        }

        public override int GetHashCode()
        {
            return HostMetaLink.GetHashCode();
        }

        public static bool operator ==(CecilType FinalValue, CecilType RotateZoom)
        {
            return FinalValue.GetStore(RotateZoom);
        }

        public static bool operator !=(CecilType FinalValue, CecilType RotateZoom)
        {
            return !FinalValue.GetStore(RotateZoom);
        }

        public static implicit operator CecilType(ushort PostComments)
        {
            return new CecilType(PostComments);
        }

        /// <summary>
        /// Highest value IsByRefImpl reaches before it wraps back to 1.
        /// </summary>
        public const int ContactName = 65534;
    }
}
