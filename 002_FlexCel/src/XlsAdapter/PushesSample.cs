/*
 * Exposes one read-write integer, FireCount, at position 0. The getter reads through GetThisValue,
 * and the setter hands position 0 and the value to BuildTextMap.
 */
using FlexCel.Core;
using FlexCel.Axis;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	internal class PushesSample : FakeProcessor
	{
        #region Constructors
        internal PushesSample(int PingWindow, byte[] IsFull, DebuggerObject AsBsonSymbol) : 
            base(PingWindow, IsFull, AsBsonSymbol)
		{
		}
		#endregion

		#region Properties
		internal int FireCount
		{
			get{return GetThisValue(0);}
			set{BuildTextMap(0, value);}
		}
        #endregion
	}
}
