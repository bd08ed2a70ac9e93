/*
 * Exposes three read-write integers at positions 0, 2 and 4. The first two are read with
 * ConvertFinally and the third with GetThisValue, while all three setters write through
 * BuildTextMap.
 */
using FlexCel.Core;
using FlexCel.Axis;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	internal class SC_ACTION_TYPE : FakeProcessor
	{
        #region Constructors
        internal SC_ACTION_TYPE(int SafeMode, byte[] QueueId, DebuggerObject InputCount) : 
            base(SafeMode, QueueId, InputCount)
		{
		}
		#endregion

		#region Properties
        internal int RootUsingScope
		{
			get{return ConvertFinally(0);}
			set{BuildTextMap(0, value);}
		}

        internal int InPath
		{
			get{return ConvertFinally(2);}
			set{BuildTextMap(2, value);}
		}

        internal int BookName
		{
			get{return GetThisValue(4);}
			set{BuildTextMap(4, value);}
		}
        #endregion
	}
}
