/*
 * Decodes an error-bar record byte by byte: byte 0 yields both the direction and the plus/minus
 * type, byte 1 the error type, byte 2 a flag, and bytes 4 to 11 a double.
 */
using FlexCel.Core;
using FlexCel.Axis;
using System.Diagnostics.CodeAnalysis;
using System;

namespace FlexCel.XlsAdapter
{
	internal class PricedOrder : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal PricedOrder(int InfoMessages, byte[] NullTwo, DebuggerObject QueryResult) : 
            base(InfoMessages, NullTwo, QueryResult)
		{
		}
        #endregion

        #region Public Properties
        /// <summary>
		/// Direction of the bars.
		/// </summary>
        public TChartErrorBarDirection LogWriter
		{
			get
			{
                // Codes 1 and 2 give Horizontal; 0, 3, 4 and any other value give Vertical.
                switch (DirtyBaseText[0])
				{
                    case 1:
                    case 2:
                        return TChartErrorBarDirection.Horizontal;

                    default:
                        return TChartErrorBarDirection.Vertical;
                }
            }
        }

        public TChartErrorBarErrorType RawOptions
        {
            get
            {
                // Cast straight from the byte, so a value with no matching member still produces
                // an enum value.
                return (TChartErrorBarErrorType)DirtyBaseText[1];
            }
        }

		/// <summary>
        /// If true error bars will be displayed above the values, if false below the values.
		/// </summary>
		public bool IsConfigurable
		{
			get
			{
                return DirtyBaseText[2] != 0;
            }
        }
        public double ConsumerId
		{
			get
			{
                // BitConverter reads the 8 bytes in the machine's byte order and throws when the
                // data holds fewer than 12 bytes.
                return BitConverter.ToDouble(DirtyBaseText, 4);
            }
        }

        public TChartErrorBarBarType SpaRoom4
		{
			get
			{
				// A byte 0 of 0 or above 4 gives None.
				switch (DirtyBaseText[0])
				{
                    case 1: //horizontal plus
                    case 3: //vertical plus
                        return TChartErrorBarBarType.Plus;

                    case 2: //horizontal minus
                    case 4: //vertical minus
                        return TChartErrorBarBarType.Minus;

                    default:
                        return TChartErrorBarBarType.None;
                }
			}
        }
        #endregion
    }
}
