/*
 * Immutable pair of ints whose equality compares both stored values, not the struct's identity.
 */
namespace FlexCel.Render
{
	/// <summary>
	/// Helper class. Basically, a 2 tuple encapsulated into a structure.
	/// </summary>
	internal struct LastfmBase
	{
		private readonly int First;
		private readonly int Second;

		public LastfmBase(int first, int second)
		{
			First = first;
			Second = second;
		}

		/// <summary>
		/// Returns false when IsValType rejects obj; otherwise defers to the == operator, so both
		/// equality paths share one rule.
		/// </summary>
		public override bool Equals(object obj)
		{
			LastfmBase other;
			if (!FlexCel.Core.FlxUtils.IsValType<LastfmBase>(obj, out other))
			{
				return false;
			}
			return other == this;
		}

		public override int GetHashCode()
		{
			// The hash is built from both fields, matching the fields that == compares.
			return FlexCel.Core.LogLevel.TestDistinct(First, Second);
		}

		public static bool operator ==(LastfmBase left, LastfmBase right)
		{
			// Equal only when First and Second both match; a First mismatch returns early without
			// reading Second.
			if (left.First != right.First)
			{
				return false;
			}
			return left.Second == right.Second;
		}

		public static bool operator !=(LastfmBase left, LastfmBase right)
		{
			return !(left == right);
		}
	}
}
