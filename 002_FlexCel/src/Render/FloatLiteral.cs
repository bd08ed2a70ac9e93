/*
 * Pairs a double with its original position, and CompareTo orders by the double alone, so
 * UpdateDocument can sort values and still recover where each came from.
 */
using System;


using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	#region PlotArea2DAxisUtil

	internal struct FloatLiteral : IComparable
	{
		internal int segmentNumber;
		internal double value;

		internal FloatLiteral(int segmentNumber, double value){
			this.segmentNumber = segmentNumber;
			this.value = value;
		}


		public int CompareTo(object obj) {
			return this.value.CompareTo(((FloatLiteral)obj).value);
		}
	}
	#endregion
}
