/*
 * Exposes one read-only integer, SpaRoom10, obtained through GetThisValue at position 0 of the
 * record data.
 */
using FlexCel.Core;
using FlexCel.Axis;

namespace FlexCel.XlsAdapter
{
	
	internal class TableOperators : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal TableOperators(int IsReuseSlot, byte[] AcceptWildcard, DebuggerObject CanSeek) : 
            base(IsReuseSlot, AcceptWildcard, CanSeek)
		{
		}
		#endregion

		#region Properties
		internal int SpaRoom10
		{
			get{return GetThisValue(0);}
		}
        #endregion
	}
}
