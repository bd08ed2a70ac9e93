/*
 * Exposes one read-write integer at position 0, read with GetThisValue and written by passing
 * position 0 and the value to BuildTextMap.
 */
using FlexCel.Core;
using FlexCel.Axis;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	internal class MagicWandTool : FakeProcessor
	{
        #region Constructors
        internal MagicWandTool(int Symbols, byte[] NewImageWidth, DebuggerObject ImagePath) :
            base(Symbols, NewImageWidth, ImagePath)
		{
		}
		#endregion

		#region Properties
		internal int IntProperty
		{
			get{return GetThisValue(0);}
			set{BuildTextMap(0, value);}
		}
        #endregion
	}
}
