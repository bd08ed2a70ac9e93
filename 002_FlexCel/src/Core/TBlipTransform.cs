using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A change applied to the picture of a drawing, such as a change of opacity or of a color.
	/// Transforms are immutable.
	/// </summary>
	public abstract class TBlipTransform : IComparable<TBlipTransform>
	{
		/// <summary>Kind of this change.</summary>
		public abstract TBlipTransformType TransformType { get; }

		/// <summary>Returns a copy of this transform.</summary>
		public TBlipTransform Clone()
		{
			return (TBlipTransform)MemberwiseClone();
		}

		/// <summary>
		/// Compares the values of two transforms of the same kind.
		/// </summary>
		protected abstract int CompareValues(TBlipTransform other);

		/// <summary>
		/// Orders transforms by kind, then by their values. A null transform sorts first.
		/// </summary>
		public int CompareTo(TBlipTransform other)
		{
			if (other == null) return 1;
			int i = TransformType.CompareTo(other.TransformType);
			if (i != 0) return i;
			return CompareValues(other);
		}

		/// <summary>Two transforms are equal when they are of the same kind with the same values.</summary>
		public override bool Equals(object obj)
		{
			TBlipTransform o = obj as TBlipTransform;
			return o != null && o.GetType() == GetType() && CompareTo(o) == 0;
		}

		/// <summary>Hash code of the transform.</summary>
		public override int GetHashCode()
		{
			return TransformType.GetHashCode();
		}
	}
}
