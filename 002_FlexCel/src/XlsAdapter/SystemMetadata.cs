/*
 * Exposes four independent flags from bits 1, 2, 16 and 32 of the value at position 0; for
 * example, 0x13 sets the first three and clears OptionName.
 */
using FlexCel.Core;
using FlexCel.Axis;

namespace FlexCel.XlsAdapter
{
	
	internal class SystemMetadata : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal SystemMetadata(int CopyMerged, byte[] DataType, DebuggerObject IsNonVariant) : 
            base(CopyMerged, DataType, IsNonVariant)
		{
		}
		#endregion

		#region Properties
		internal bool JoinConditions
		{
			get{return (GetThisValue(0) & 1) != 0;}
		}

		internal bool Quotes
		{
			get{return (GetThisValue(0) & 2) != 0;}
		}

		internal bool Downloadurl 
		{
			get{return (GetThisValue(0) & 16) != 0;}
		}

		internal bool OptionName
		{
			get{return (GetThisValue(0) & 32) != 0;}
		}
        #endregion
	}
}
