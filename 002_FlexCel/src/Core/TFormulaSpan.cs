using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The cells that an array formula or a data table fills. A formula that takes a single cell
	/// has the default span, with <see cref="RowSpan"/> and <see cref="ColSpan"/> of 1.
	/// </summary>
	public struct TFormulaSpan: IEquatable<TFormulaSpan>
	{
		#region Variables
		// Stored minus one and negated, so the default value of the struct is a span of one cell that holds its formula.
		private readonly int FRowSpanMinus1;
		private readonly int FColSpanMinus1;
		private readonly bool FIsNotTopLeft;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a span.
		/// </summary>
		/// <param name="aRowSpan">Rows that the formula fills. Values below 1 mean 1.</param>
		/// <param name="aColSpan">Columns that the formula fills. Values below 1 mean 1.</param>
		/// <param name="aIsTopLeft">True for the top left cell of the span, the one that holds the formula.</param>
		public TFormulaSpan(int aRowSpan, int aColSpan, bool aIsTopLeft)
		{
			FRowSpanMinus1 = aRowSpan < 1 ? 0 : aRowSpan - 1;
			FColSpanMinus1 = aColSpan < 1 ? 0 : aColSpan - 1;
			FIsNotTopLeft = !aIsTopLeft;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Rows that the formula fills.
		/// </summary>
		public int RowSpan { get { return FRowSpanMinus1 + 1; } }

		/// <summary>
		/// Columns that the formula fills.
		/// </summary>
		public int ColSpan { get { return FColSpanMinus1 + 1; } }

		/// <summary>
		/// True for the top left cell of the span, the one that holds the formula. The other cells
		/// of the span only point to it.
		/// </summary>
		public bool IsTopLeft { get { return !FIsNotTopLeft; } }

		/// <summary>
		/// True when the formula takes a single cell.
		/// </summary>
		public bool IsOneCell { get { return FRowSpanMinus1 == 0 && FColSpanMinus1 == 0; } }
		#endregion

		#region Equality
		/// <inheritdoc />
		public bool Equals(TFormulaSpan other)
		{
			return FRowSpanMinus1 == other.FRowSpanMinus1 && FColSpanMinus1 == other.FColSpanMinus1 && FIsNotTopLeft == other.FIsNotTopLeft;
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return obj is TFormulaSpan && Equals((TFormulaSpan)obj);
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			return (FRowSpanMinus1 * 397 + FColSpanMinus1) * 2 + (FIsNotTopLeft ? 0 : 1);
		}

		/// <summary>Compares two spans.</summary>
		public static bool operator ==(TFormulaSpan a, TFormulaSpan b) { return a.Equals(b); }

		/// <summary>Compares two spans.</summary>
		public static bool operator !=(TFormulaSpan a, TFormulaSpan b) { return !a.Equals(b); }
		#endregion
	}
}
