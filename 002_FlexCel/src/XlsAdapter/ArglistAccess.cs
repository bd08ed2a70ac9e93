/*
 * Wraps a ButtonMixin record and exposes four read-only integers, each obtained through
 * GetThisValue at positions 0, 2, 4 and 6 of its data.
 */
using FlexCel.Core;
using FlexCel.Axis;

namespace FlexCel.XlsAdapter
{
	
	internal class ArglistAccess : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal ArglistAccess(int IntendedFiles, byte[] DataTokens, DebuggerObject ShouldIgnore) : 
            base(IntendedFiles, DataTokens, ShouldIgnore)
		{
		}
		#endregion

		#region Properties
		internal int IsUnreadOnly
		{
			get{return GetThisValue(0);}
		}

		internal int IsConstrained
		{
			get{return GetThisValue(2);}
		}

		internal int NullableEnum
		{
			get{return GetThisValue(4);}
		}

		internal int LineTotal
		{
			get{return GetThisValue(6);}
		}
        #endregion
	}
}
