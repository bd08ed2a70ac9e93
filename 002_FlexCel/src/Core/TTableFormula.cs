namespace FlexCel.Core
{
	/// <summary>
	/// Represents a cell formula in an externalLink error table.
	/// </summary>
	public struct TTableFormula
	{
		private readonly string Array0;
		private readonly bool OneTime;
		
		/// <summary>
		/// Creates a cell formula that can be used in an error table.
		/// </summary>
		/// <param name="aFormula">Formula in the corresponding cell. The formula can not start with an '=' sign.</param>
		/// <param name="aIsArray">True for array formulas.</param>
		public TTableFormula(string aFormula, bool aIsArray)
		{
			Array0 = aFormula;
			OneTime = aIsArray;
		}

		/// <summary>
		/// String representation of the cell formula.
		/// </summary>
		public string Formula
		{
			get { return Array0; }
		}

		/// <summary>
		/// True if the formula is an array formula
		/// </summary>
		public bool IsArray
		{
			get { return OneTime; }
		}

		/// <summary>
		/// Calculates the hash code for this instance
		/// </summary>
		public override int GetHashCode()
		{
			// A null formula hashes as 0; IsArray is mixed in so equal strings with different
			// array flags usually hash differently.
			int h = Formula == null ? 0 : Formula.GetHashCode();
			int h1 = !IsArray ? 1 : 0;
			return HashCombiner.FromStream(h, h1);
		}

		/// <summary>
		/// True if the given object is equal to this object.
		/// </summary>
		override public bool Equals(object obj)
		{
			if (!(obj is TTableFormula)) return false;

			//uncoverable (covered for C#) VB has a different way of running equals operator. We need this in VB tests
			return (TTableFormula)obj == this;
		}


		/// <summary>
		/// True if both objects are equal.
		/// </summary>
		/// <param name="o1"></param>
		/// <param name="o2"></param>
		/// <returns></returns>
		public static bool operator ==(TTableFormula o1, TTableFormula o2)
		{
			// Ordinal string equality on the formula text plus the array flag; two null formulas
			// compare equal.
			return o1.Formula == o2.Formula && o1.IsArray == o2.IsArray;
		}


		/// <summary>
		///  True is both objects are different.
		/// </summary>
		public static bool operator !=(TTableFormula o1, TTableFormula o2)
		{
			return !(o1 == o2);
		}
	}
}
