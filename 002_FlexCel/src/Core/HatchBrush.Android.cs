/*
 * Pairs two ints, with equality that uses both X and Y but ordering that uses X alone.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Repeated datatype for keys and indexes to make some internal functions easier to use.
	/// </summary>
	internal struct Indentation: IComparable, IComparable<Indentation>
	{
		public readonly int X;
		public readonly int Y;
		public Indentation(int x, int y)
		{
			X = x;
			Y = y;
		}

		public bool Equals(Indentation obj)
		{
			return (X == obj.X && Y == obj.Y);
		}

		public static bool operator ==(Indentation objL, Indentation objR)
		{
			return objL.Equals(objR);
		}

		public static bool operator !=(Indentation objL, Indentation objR)
		{
			return !objL.Equals(objR);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is Indentation)) return false;
			return Equals((Indentation)obj);
		}

		public int CompareTo(Indentation obj)
		{
			// Only X is compared. So (1, 5) and (1, 9) compare as 0 and neither is less than the
			// other, yet == returns false for them.
			if (this.X == obj.X) return 0;
			if (this.X < obj.X) return -1;

			return 1;
		}

		public int CompareTo(object obj)
		{
			// Any argument that is not an Indentation, null included, sorts before this one.
			if (!(obj is Indentation)) return -1;
			return CompareTo((Indentation)obj);
		}

		public static bool operator <(Indentation objL, Indentation objR)
		{
			return objL.CompareTo(objR) < 0;
		}

		public static bool operator >(Indentation objL, Indentation objR)
		{
			return objL.CompareTo(objR) > 0;
		}

		public override int GetHashCode()
		{
			int hashCode = X;
			// Multiplication binds before ^, so (1, 2) hashes to 397 ^ 2 = 399.
			hashCode = hashCode*397 ^ Y;
			return hashCode;
		}
	}
}
