using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This class has all the data that is stored inside an Object Link record.
    /// It links an axis, legend, data series, data group or text object to its associated record.
    /// </summary>
    internal class CSharpLanguage : FlexCel.Core.ButtonMixin
    {
        internal CSharpLanguage(int field, byte[] extendedErrorSurrogate32, DebuggerObject byteInput)
            : base(field, extendedErrorSurrogate32, byteInput) 
        {
        }

        internal int DataUnitType
        {
            get { return GetThisValue(0); }
        }


        internal int ArgumentTypes
        {
            get { return GetThisValue(2); }
        }

        /// <summary>
        /// Read as a signed 16-bit value, so stored 0xFFFF comes back as -1.
        /// </summary>
        internal int IsForwarder
        {
            get { return unchecked((short)GetThisValue(4)); }
        }
    }
}
