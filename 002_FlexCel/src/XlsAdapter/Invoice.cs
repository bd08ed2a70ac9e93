/*
 * Exposes three flags that are true when the value at position 0 equals 0, 1 or 2 respectively; at
 * most one holds, and any other value leaves all three false.
 */
using FlexCel.Core;
using FlexCel.Axis;

namespace FlexCel.XlsAdapter
{
	
	internal class Invoice : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal Invoice(int CanSplit, byte[] Humidity, DebuggerObject FolderSize) : 
            base(CanSplit, Humidity, FolderSize)
		{
		}
		#endregion

		#region Properties
		internal bool BindByName
		{
			get{return GetThisValue(0) == 0;}
		}

		internal bool ResourceId
		{
			get{return GetThisValue(0) == 1;}
		}

		internal bool MsGraphToken
		{
			get{return GetThisValue(0) == 2;}
		}
        #endregion
	}
}
