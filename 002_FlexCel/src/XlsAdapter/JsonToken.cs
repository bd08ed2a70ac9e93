/*
 * Exposes three read-write integers at positions 0, 2 and 4. Each getter reads through
 * GetThisValue, and each setter passes the same position and the new value to BuildTextMap.
 */
using FlexCel.Core;
using FlexCel.Axis;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	internal class JsonToken : FakeProcessor
	{
        #region Constructors
        internal JsonToken(int OnlyFor, byte[] IsDeferred, DebuggerObject IsDocumentType) : 
            base(OnlyFor, IsDeferred, IsDocumentType)
		{
		}
		#endregion

		#region Properties
		internal int LifetimeEvent
		{
			get{return GetThisValue(0);}
			set{BuildTextMap(0, value);}
		}

		internal int StreetNumber
		{
			get{return GetThisValue(2);}
			set{BuildTextMap(2, value);}
		}

		internal int MediaBlocks
		{
			get{return GetThisValue(4);}
			set{BuildTextMap(4, value);}
		}
        #endregion
	}
}
