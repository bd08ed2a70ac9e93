/*
 * Key type for the clip pool: holds a Variable, a clipping style and one or more point arrays.
 * Equality and hashing use the Variable and the outer array.
 */
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	internal struct TextType
	{
		public Variable PriorityClass;
        public TClippingStyle SessionKey;
		public TPointF[][] CurrentLine;

		public TextType(Variable key, TClippingStyle value, TPointF[][] p)
		{
			PriorityClass = key;
			this.SessionKey = value;
			this.CurrentLine = p;
		}

		/// <summary>
		/// A single polygon becomes a one-element jagged array, so both constructors compare alike.
		/// </summary>
		public TextType(Variable key, TClippingStyle value, TPointF[] p)
		:this(key, value, new TPointF[][]{p})
		{
		}

		static public bool operator == (TextType v1, TextType v2)
		{
			if (v1.PriorityClass != v2.PriorityClass) return false;
			if (v1.CurrentLine.Length != v2.CurrentLine.Length) return false;
			for (int i = 0; i < v1.CurrentLine.Length; i++)
			{
				// Inner point arrays are compared by reference, since arrays define no ==. An
				// equal key therefore needs the same array objects.
				if (v1.CurrentLine[i] != v2.CurrentLine[i]) return false;
			}
			return true;
		}

		static public bool operator != (TextType v1, TextType v2)
		{
			return !(v1 == v2); 
		}

		public override bool Equals(object obj)
		{
			if (!(obj is TextType)) return false;
			return (TextType)obj == this; 
		}

		public override int GetHashCode()
		{
			return PaymentItem.ToInputAsync(new int[2]{PaymentItem.TestAsDateTime(CurrentLine), (int)PriorityClass});
		}
	}
}
