using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/*
	 * This is a simplfied internal representation of chart strings.
	 */
	internal class JReMatcher:FlexCel.Core.ButtonMixin
	{
        internal JReMatcher(int appearance, byte[] nonSecure, DebuggerObject initItem)
            : base(appearance, nonSecure, initItem)
        {
		}

        /// <summary>
        /// Builds a record with code 0x100d: two header bytes followed by the encoded string,
        /// written from offset 2.
        /// </summary>
        internal static JReMatcher TestDistinctId(string cType)
        {
            BatchSample bw = new BatchSample(PdbScope.CreateAlways, cType);
            JReMatcher nm = new JReMatcher(0x100d, new byte[bw.GetHandleType() + 2], null);
            bw.IsSwitchMode(nm.DirtyBaseText, 2);
            return nm;
        }

		/// <summary>
		/// returns this string as a .net string.
		/// </summary>
		internal string HttpServer
		{
			get
			{
				OAuthToken record = this;
				int pos = 2;
				// The string is read starting at offset 2, past the two header bytes.
				return new BatchSample(PdbScope.CreateAlways, ref record, ref pos).FixedValue;
			}
		}
	}
}
