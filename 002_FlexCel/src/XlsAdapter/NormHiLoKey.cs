/*
 * Exposes three read-write integers at positions 0, 2 and 4 of the record. The getters use
 * GetThisValue, and the setters hand the same position and the new value to BuildTextMap.
 */
using FlexCel.Core;
using FlexCel.Axis;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	internal class NormHiLoKey : FakeProcessor
	{
        #region Constructors
        internal NormHiLoKey(int DbAccessor, byte[] SlidingTimeout, DebuggerObject Bodychassis) : 
            base(DbAccessor, SlidingTimeout, Bodychassis)
		{
		}
		#endregion

		#region Properties
		internal int IndexSizes
		{
			get{return GetThisValue(0);}
			set{BuildTextMap(0, value);}
		}

		internal int NameFullPath
		{
			get{return GetThisValue(2);}
			set{BuildTextMap(2, value);}
		}

		internal int CurrentSchemas
		{
			get{return GetThisValue(4);}
			set{BuildTextMap(4, value);}
		}
        #endregion
	}
}
