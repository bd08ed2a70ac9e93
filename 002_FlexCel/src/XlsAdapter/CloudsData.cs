/*
 * Wraps a ButtonMixin record and exposes one read-only integer, Hotels, obtained through
 * GetThisValue at position 0 of its data.
 */
using FlexCel.Core;
using FlexCel.Axis;

namespace FlexCel.XlsAdapter
{
	
	internal class CloudsData : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal CloudsData(int IListProperty, byte[] PreviousNodes, DebuggerObject AllowDropOrder) : 
            base(IListProperty, PreviousNodes, AllowDropOrder)
		{
		}
		#endregion

		#region Properties
		internal int Hotels
		{
			get{return GetThisValue(0);}
		}
        #endregion
	}
}
