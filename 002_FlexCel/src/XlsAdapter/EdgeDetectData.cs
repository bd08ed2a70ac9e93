/*
 * Exposes seven read-only integers: two 24-bit values from RemoveFolding at positions 0 and 4, and
 * five from GetThisValue at positions 8 to 16. NoOtherStreams builds a solid line from the first
 * of these values.
 */
using FlexCel.Core;
using FlexCel.Axis;

namespace FlexCel.XlsAdapter
{
	internal class EdgeDetectData : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal EdgeDetectData(int PostField, byte[] PostProperty, DebuggerObject PreviewLink) : 
            base(PostField, PostProperty, PreviewLink)
		{
		}
		#endregion

		#region Properties
		internal int HasFields
		{
			// Keeps only the low 24 bits, so 0x12ABCDEF becomes 0xABCDEF.
			get{return (int)(RemoveFolding(0) & 0xffffff);}
		}

		internal int DummyParameter
		{
			get{return (int)(RemoveFolding(4) & 0xffffff);}
		}

		internal int Jobdatamap
		{
			get{return GetThisValue(8);}
		}

		internal int OpenDocuments
		{
			get{return GetThisValue(10);}
		}

		internal int IsUserDefined
		{
			get{return GetThisValue(12);}
		}

		internal int Unlucky
		{
			get{return GetThisValue(14);}
		}

		internal int IsUnix
		{
			get{return GetThisValue(16);}
		}

        #endregion

        public ChartLineOptions NoOtherStreams()
        {
			// The color comes from Input1CheckerA.BlockCopyChars applied to HasFields; the width
			// value is 12700 and the dashing is solid.
			return new ChartLineOptions(new TShapeLine(true, new TLineStyle(new TSolidFill(Input1CheckerA.BlockCopyChars(HasFields)), 12700, null, null, null, TLineDashing.Solid, null, null, null, null)));
		}
	}
}
