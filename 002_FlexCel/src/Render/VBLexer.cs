/*
 * Value pair of a category number and a value number. Equals and == compare both fields, and the
 * hash is computed by ArrayChunk.WriteCharBytes from the same two fields. A default instance holds
 * 0 and 0. The operators compare the fields directly, with no boxing.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Represents a data series value.
	/// </summary>
	internal struct VBLexer
	{
		private int fCategory;
		private int fValue;

		public VBLexer(int Category, int Value)
		{
			fCategory = Category;
			fValue = Value;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is VBLexer)) return false;
			VBLexer v = (VBLexer)obj;
			return fCategory == v.fCategory && fValue == v.fValue;
		}

		public override int GetHashCode()
		{
			return ArrayChunk.WriteCharBytes(new int[] {fCategory, fValue});
		}

		public static bool operator ==(VBLexer Value1, VBLexer Value2)
		{
			return Value1.fCategory == Value2.fCategory && Value1.fValue == Value2.fValue;
		}

		public static bool operator !=(VBLexer Value1, VBLexer Value2)
		{
			return !(Value1 == Value2);
		}
	}
}
